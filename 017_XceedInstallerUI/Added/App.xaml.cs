/*
 * Start of the installer: shows MainWindow at the first step with an installer context on the
 * configuration read from InstallConfiguration.xml beside the program, or at the progression when
 * restarted with elevated privileges and handed the serialized installer context.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Windows;
using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public partial class App : Application
  {
    public const int RestartingWithElevatedPriviledges = 1;
    /// <summary>
    /// The text after this prefix is the path of a file holding a binary-serialized
    /// InstallerContext; surrounding double quotes are trimmed, and the prefix matches in any
    /// letter case.
    /// </summary>
    private const string SerializedInstallerContextArgument = "SerializedInstallerContextFilename=";
    private const string ConfigurationFilename = "InstallConfiguration.xml";

    public bool IsAdmin
    {
      // Checked afresh on each read, against the current Windows identity's membership in the
      // built-in Administrators role.
      get { return new WindowsPrincipal( WindowsIdentity.GetCurrent() ).IsInRole( WindowsBuiltInRole.Administrator ); }
    }

    protected override void OnStartup( StartupEventArgs e )
    {
      base.OnStartup( e );

      InstallerContext installerContext = null;

      // Every matching argument is handled, so if several are passed, the last file read supplies
      // the context.
      foreach( string arg in e.Args )
      {
        if( arg.StartsWith( SerializedInstallerContextArgument, StringComparison.OrdinalIgnoreCase ) )
        {
          string filename = arg.Substring( SerializedInstallerContextArgument.Length ).Trim( '"' );

          using( FileStream stream = File.OpenRead( filename ) )
          {
            installerContext = ( InstallerContext )new BinaryFormatter().Deserialize( stream );
          }

          // The file is deleted only after the using block has closed the stream; if reading or
          // deserializing throws, the file is left in place and the exception leaves OnStartup.
          File.Delete( filename );
        }
      }

      bool startAtProgress = ( installerContext != null );

      if( !startAtProgress )
        installerContext = new InstallerContext( InstallConfigurationData.Load( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, ConfigurationFilename ) ) );

      new MainWindow( installerContext ).Show( startAtProgress );
    }

    public void EmailSupport( string subject, string body, bool showErrorOnFailure )
    {
      try
      {
        // Subject and body are percent-encoded so spaces, ampersands and line breaks stay inside
        // their query values; no recipient is given.
        Process.Start( new ProcessStartInfo( "mailto:?subject=" + Uri.EscapeDataString( subject ) + "&body=" + Uri.EscapeDataString( body ) ) );
      }
      catch( Exception exception )
      {
        // When showErrorOnFailure is false, the failure is swallowed silently.
        if( showErrorOnFailure )
          WpfMessageBox.Show( this.MainWindow, exception.Message, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );
      }
    }
  }
}
