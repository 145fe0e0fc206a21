/*
 * Flashes a WPF window's caption and taskbar button to draw the user's attention.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Xceed.Installer.UI
{
  internal static class FlashWindowInterop
  {
    private const uint FLASHW_ALL = 3;
    /// <summary>
    /// Combined with FLASHW_ALL (3 | 12 = 15), this flashes both the caption and the taskbar button
    /// and keeps flashing until the window comes to the foreground.
    /// </summary>
    private const uint FLASHW_TIMERNOFG = 12;

    [StructLayout( LayoutKind.Sequential )]
    private struct FLASHWINFO
    {
      public uint cbSize;
      public IntPtr hwnd;
      public uint dwFlags;
      public uint uCount;
      public uint dwTimeout;
    }

    [DllImport( "user32.dll" )]
    private static extern bool FlashWindowEx( ref FLASHWINFO pwfi );

    public static bool FlashWindow( Window window, uint count )
    {
      FLASHWINFO info = new FLASHWINFO();
      // Win32 requires cbSize to hold the structure's own size.
      info.cbSize = ( uint )Marshal.SizeOf( typeof( FLASHWINFO ) );
      // The handle is zero if the window has no native handle yet.
      info.hwnd = new WindowInteropHelper( window ).Handle;
      info.dwFlags = FLASHW_ALL | FLASHW_TIMERNOFG;
      // dwTimeout stays 0, so the system's default blink rate is used.
      info.uCount = count;

      return FlashWindowEx( ref info );
    }
  }
}
