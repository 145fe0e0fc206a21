/*
 * Shows a Windows Forms message box owned by a WPF window.
 */
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Xceed.Installer.UI
{
  public static class WpfMessageBox
  {
    public static DialogResult Show( Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon )
    {
      // DialogResult.None matches no case below, so the first button is the default.
      return WpfMessageBox.Show( owner, text, buttons, icon, DialogResult.None );
    }

    public static DialogResult Show( Window owner, string text, MessageBoxButtons buttons, MessageBoxIcon icon, DialogResult defaultResult )
    {
      MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1;

      // Maps the wanted result to its button position: Retry is second only in AbortRetryIgnore,
      // and Cancel is second except in YesNoCancel. For example, YesNoCancel with Cancel falls to
      // the next branch and gets Button3.
      if( ( defaultResult == DialogResult.No ) || ( defaultResult == DialogResult.Retry && buttons == MessageBoxButtons.AbortRetryIgnore )
        || ( defaultResult == DialogResult.Cancel && buttons != MessageBoxButtons.YesNoCancel ) )
        defaultButton = MessageBoxDefaultButton.Button2;
      else if( ( defaultResult == DialogResult.Cancel ) || ( defaultResult == DialogResult.Ignore ) )
        defaultButton = MessageBoxDefaultButton.Button3;

      string caption = ( owner != null ) ? owner.Title : string.Empty;

      if( owner == null )
        return System.Windows.Forms.MessageBox.Show( text, caption, buttons, icon, defaultButton );

      // Wraps the WPF window's handle as an IWin32Window, so the Forms box is owned by the window
      // and modal to it.
      NativeWindow ownerWindow = new NativeWindow();
      ownerWindow.AssignHandle( new WindowInteropHelper( owner ).Handle );

      try
      {
        return System.Windows.Forms.MessageBox.Show( ownerWindow, text, caption, buttons, icon, defaultButton );
      }
      finally
      {
        // Detaches the wrapper without destroying the WPF window, even when Show throws.
        ownerWindow.ReleaseHandle();
      }
    }
  }
}
