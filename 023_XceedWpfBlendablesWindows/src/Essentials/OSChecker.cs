/*
 * Reports the running Windows version through a read-only attached dependency property that XAML
 * can read on any element. GetOSVersion computes the value once, while the type initialises, and
 * that value becomes the property's default. The key is private, so no code outside this class can
 * set the property. Most versions come from Environment.OSVersion. Only version 5.2 needs the
 * native GetVersionEx call to tell workstation from server.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Essentials {
	[System.Security.SuppressUnmanagedCodeSecurity]
	public sealed class OSChecker {
		#region GetVersionExWrapper method

		/// <summary>
		/// The native call reads dwOSVersionInfoSize to tell which struct layout it was given, so
		/// callers must set that field first.
		/// </summary>
		[DllImport( "kernel32.dll" )]
		private static extern bool GetVersionEx( ref OSVERSIONINFOEX osVersionInfo );

		// The struct containing OS version information
		[StructLayout( LayoutKind.Sequential )]
		private struct OSVERSIONINFOEX {
			public int dwOSVersionInfoSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformId;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 128 )]
			public string szCSDVersion;
			public short wServicePackMajor;
			public short wServicePackMinor;
			public short wSuiteMask;
			public byte wProductType;
			public byte wReserved;
		}
		#endregion GetVersionExWrapper method

		// Summary:
		//     Using a private key to prevent value setting
		private static readonly DependencyPropertyKey VersionPropertyKey = DependencyProperty.RegisterAttachedReadOnly( "Version",
																														typeof( OSVersion ),
																														typeof( OSChecker ),
																														new FrameworkPropertyMetadata( GetOSVersion() ) );
		// Summary:
		//     Identifies the OSChecker.Version attached read-only dependency property. 
		public static readonly DependencyProperty VersionProperty = VersionPropertyKey.DependencyProperty;

		// Summary:
		//     Initializes the OSChecker Class
		static OSChecker() {
			// Runs once, when the type is initialised.
			LicensingHelper licenseHelper = new LicensingHelper();
			licenseHelper.VerifyLicense();
		}

		/// <summary>
		/// Accepts any DependencyObject, and each one returns the default computed at type
		/// initialisation.
		/// </summary>
		public static OSVersion GetVersion( DependencyObject d ) {
			return ( OSVersion )d.GetValue( VersionProperty );
		}

		#region OSVersion property (computed)
		/// <summary>
		/// Get the current operating system version.
		/// </summary>
		public static OSVersion GetOSVersion() {
			OperatingSystem info = Environment.OSVersion;
			if( info.Platform == PlatformID.Win32NT ) {
				return GetWin32NTOSVersion( info );
			}
			return OSVersion.Unknown;
		}

		private static OSVersion GetWin32NTOSVersion( OperatingSystem info ) {
			int majorVersion = info.Version.Major;
			int minorVersion = info.Version.Minor;
			// For example, version 6.1 reaches case 6 with minor 1 and returns Windows7. Versions
			// such as 5.0 or 6.3 fall through to Unknown.
			switch( majorVersion ) {
				// Windows XP or 2003
				case 5:
					if( minorVersion == 1 ) {
						// Platform SDK is required to distinguish Windows XP 64-bit
						return OSVersion.WindowsXP;
					} else if( minorVersion == 2 ) {
						// Version 5.2 covers both workstation and server editions, so the native
						// product type decides. If code access security denies the native call,
						// WindowsXP is assumed.
						try {
							return GetOSVersionUnmanaged();
						} catch( System.Security.SecurityException ) {
							return OSVersion.WindowsXP;
						}
					}
					break;
				// Windows Vista, Windows 7 or Windows 8
				case 6:
					if( minorVersion == 0 ) {
						return OSVersion.WindowsVista;
					} else if( minorVersion == 1 ) {
						return OSVersion.Windows7;
					} else if( minorVersion == 2 ) {
						return OSVersion.Windows8;
					}
					break;
			}
			return OSVersion.Unknown;
		}

		[SecuritySafeCritical]
		private static OSVersion GetOSVersionUnmanaged() {
			OSVERSIONINFOEX osVersionInfo = new OSVERSIONINFOEX();
			// Marshal.SizeOf gives the unmanaged size of the struct, which is the layout
			// GetVersionEx checks.
			osVersionInfo.dwOSVersionInfoSize = Marshal.SizeOf( osVersionInfo );

			// Get the OSVersionInfo from kernel32.dll
			GetVersionEx( ref osVersionInfo );

			// Check the wProductType to distinguish Server from Non-Server
			if( osVersionInfo.wProductType == 1 /*IsNTWorkstation*/ ) {
				// A product type of 1, the workstation value named inline, means WindowsXP, and
				// any other value is treated as a server edition.
				return OSVersion.WindowsXP;
			} else {
				return OSVersion.WindowsServer2003;
			}
		}
		#endregion OSVersion property (computed)
	}
}
