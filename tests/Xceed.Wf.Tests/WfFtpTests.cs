/*
 * Tests the FTP quick activities against a real local FTP server. FtpServer is an xUnit class
 * fixture shared by all WfFtpTests. It picks a free loopback port, starts pyftpdlib there with a
 * writable account rooted at Folder/server, and waits until the server accepts connections;
 * Dispose kills it and deletes the folder. Ftp fills in connection settings and file filters, and
 * the Send, GetContents, Receive and Delete helpers pass an activity's properties straight to the
 * matching QuickFtp method. The tests check results by reading the server's folder directly on
 * disk.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xceed.Ftp;
using Xceed.Wf.Ftp;
using Xunit;

// A local FTP server (Debian's python3-pyftpdlib) on a free port of 127.0.0.1, serving Folder/server.
public class FtpServer : IDisposable
{
  /// <summary>
  /// Each fixture gets a unique temp folder: its server subfolder is the FTP root, and the other
  /// subfolders are the local side.
  /// </summary>
  public readonly string Folder = Path.Combine( Path.GetTempPath(), "wfftp" + Guid.NewGuid().ToString( "N" ) );
  public readonly int Port;
  private readonly Process m_process;

  public FtpServer()
  {
    Directory.CreateDirectory( Path.Combine( Folder, "server" ) );
    // Binding port 0 lets the system choose a free port. The listener stops at once so that
    // pyftpdlib can bind the same port.
    var listener = new TcpListener( IPAddress.Loopback, 0 );
    listener.Start();
    Port = ( (IPEndPoint)listener.LocalEndpoint ).Port;
    listener.Stop();
    // -w gives the account write access, which sends and deletes need, and -d sets the folder that
    // is served.
    m_process = Process.Start( new ProcessStartInfo( "/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + Port + " -u user -P pass -w -d " + Path.Combine( Folder, "server" ) )
                               { UseShellExecute = false, RedirectStandardError = true } );
    // Standard error is redirected and read in the background, so the server's log neither reaches
    // the test output nor fills the pipe.
    m_process.BeginErrorReadLine();
    // Polls by connecting every 100 ms. After 100 retries, about 10 seconds, the when filter stops
    // catching, so the SocketException escapes and the fixture fails.
    for( int i = 0; ; i++ )
    {
      try
      {
        new TcpClient( "127.0.0.1", Port ).Close();
        return;
      }
      catch( SocketException ) when( i < 100 )
      {
        Thread.Sleep( 100 );
      }
    }
  }

  public void Dispose()
  {
    // Kill is followed by WaitForExit so that the server has ended before its folder is deleted.
    m_process.Kill();
    m_process.WaitForExit();
    Directory.Delete( Folder, true );
  }
}

public class WfFtpTests : IClassFixture<FtpServer>
{
  private readonly FtpServer m_server;

  public WfFtpTests( FtpServer server ) { m_server = server; }

  /// <summary>
  /// Points the activity at the fixture's server and account, sets its filters and returns the same
  /// activity, so calls can be nested.
  /// </summary>
  private T Ftp<T>( T activity, params string[] filters ) where T : AbstractFtpQuickActivity
  {
    activity.Hostname = "127.0.0.1";
    activity.Port = m_server.Port;
    activity.Username = "user";
    activity.Password = "pass";
    activity.FileFilters = filters;
    return activity;
  }

  // A local folder and the remote one of the same name.
  private string Folders( string name )
  {
    // The remote folder is made directly on disk under the server root; the full path of the local
    // folder is returned.
    Directory.CreateDirectory( Path.Combine( m_server.Folder, "server", name ) );
    return Directory.CreateDirectory( Path.Combine( m_server.Folder, name ) ).FullName;
  }

  // Each hands QuickFtp what the activity's Execute does once past the licence check.
  private static void Send( FtpSendQuickActivity a )
  {
    // Arguments are positional and must follow QuickFtp.Send's parameter order exactly; each
    // helper below does the same for its own QuickFtp method.
    QuickFtp.Send( a.Hostname, a.Port, a.Username, a.Password, a.AuthenticationMethod, a.VerificationFlags, a.m_certificate, a.DataChannelProtection, a.Implicit,
      a.DestinationFolder, a.ReplaceExistingFiles, a.Recursive, a.PreservePaths, a.m_proxyClient, a.Timeout, a.PassiveTransfer, a.RepresentationType, a.TraceWriter,
      a.SynchronizingObject, null, null, a.ByteProgressionCallback, a.ItemProgressionCallback, a.UserParams, a.TransferMode, a.FileFilters );
  }

  private static QuickFtpItem[] GetContents( FtpGetContentsQuickActivity a )
  {
    return QuickFtp.GetFtpContents( a.Hostname, a.Port, a.Username, a.Password, a.AuthenticationMethod, a.VerificationFlags, a.m_certificate, a.DataChannelProtection,
      a.Implicit, a.m_proxyClient, a.Timeout, a.PassiveTransfer, a.RepresentationType, a.TraceWriter, a.SourceFolder, a.Recursive, a.SynchronizingObject, null, null,
      a.TransferMode, a.FileFilters );
  }

  private static void Receive( FtpReceiveQuickActivity a )
  {
    QuickFtp.Receive( a.Hostname, a.Port, a.Username, a.Password, a.AuthenticationMethod, a.VerificationFlags, a.m_certificate, a.DataChannelProtection, a.Implicit,
      a.DestinationFolder, a.ReplaceExistingFiles, a.Recursive, a.PreservePaths, a.m_proxyClient, a.Timeout, a.PassiveTransfer, a.RepresentationType, a.TraceWriter,
      a.SynchronizingObject, null, null, a.ByteProgressionCallback, a.ItemProgressionCallback, a.UserParams, a.TransferMode, a.FileFilters );
  }

  private static void Delete( FtpDeleteFilesQuickActivity a )
  {
    QuickFtp.Delete( a.Hostname, a.Port, a.Username, a.Password, a.AuthenticationMethod, a.VerificationFlags, a.m_certificate, a.DataChannelProtection, a.Implicit,
      a.Recursive, a.m_proxyClient, a.Timeout, a.PassiveTransfer, a.RepresentationType, a.TraceWriter, a.SynchronizingObject, null, null, a.UserParams, a.TransferMode,
      a.FileFilters );
  }

  [Fact]
  public void QuickFtpRunsWithTheActivitiesArguments()
  {
    // remote is where a.txt lands on the server's disk, so uploads can be checked without FTP.
    string local = Folders( "jobs" ), remote = Path.Combine( m_server.Folder, "server", "jobs", "a.txt" );
    File.WriteAllText( Path.Combine( local, "a.txt" ), "alpha" );
    // The filter is a local path with a wildcard, so only .txt files in local are sent, into
    // /jobs.
    var send = Ftp( new FtpSendQuickActivity { DestinationFolder = "/jobs" }, Path.Combine( local, "*.txt" ) );
    string item = null;
    long bytes = 0;
    // The handlers keep the last item name and the running total of bytes from the progress events
    // raised during Send.
    send.QuickItemProgression += ( s, e ) => item = Path.GetFileName( e.CurrentItemName );
    send.QuickByteProgression += ( s, e ) => bytes = e.AllItemsBytesProcessed;
    Send( send );
    Assert.Equal( "a.txt", item );
    // "alpha" is five bytes, so the total over all items is 5.
    Assert.Equal( 5, bytes );
    Assert.Equal( "alpha", File.ReadAllText( remote ) );

    // ReplaceExistingFiles is false: the server's file stays as it was.
    File.WriteAllText( Path.Combine( local, "a.txt" ), "changed" );
    Send( send );
    Assert.Equal( "alpha", File.ReadAllText( remote ) );

    // Listing takes a bare pattern with SourceFolder set and returns full remote paths, while
    // receive and delete take remote paths with wildcards.
    Assert.Equal( new[] { "/jobs/a.txt" }, GetContents( Ftp( new FtpGetContentsQuickActivity { SourceFolder = "/jobs" }, "*.txt" ) ).Select( i => i.Name ) );
    // The in folder is not created beforehand, so Receive has to create DestinationFolder.
    Receive( Ftp( new FtpReceiveQuickActivity { DestinationFolder = Path.Combine( local, "in" ) }, "/jobs/*.txt" ) );
    Assert.Equal( "alpha", File.ReadAllText( Path.Combine( local, "in", "a.txt" ) ) );
    Delete( Ftp( new FtpDeleteFilesQuickActivity(), "/jobs/a.txt" ) );
    Assert.False( File.Exists( remote ) );
  }

  [Fact]
  public void RecursiveJobsKeepTheSubfolders()
  {
    string local = Folders( "tree" ), remote = Path.Combine( m_server.Folder, "server", "tree" );
    File.WriteAllText( Path.Combine( local, "top.txt" ), "alpha" );
    File.WriteAllText( Path.Combine( Directory.CreateDirectory( Path.Combine( local, "sub" ) ).FullName, "b.txt" ), "beta" );
    // With Recursive on, the *.txt filter also matches files in sub, and PreservePaths recreates
    // sub under /tree.
    Send( Ftp( new FtpSendQuickActivity { DestinationFolder = "/tree", Recursive = true, PreservePaths = true }, Path.Combine( local, "*.txt" ) ) );
    Assert.Equal( "beta", File.ReadAllText( Path.Combine( remote, "sub", "b.txt" ) ) );

    var items = GetContents( Ftp( new FtpGetContentsQuickActivity { SourceFolder = "/tree", Recursive = true } ) );
    // The unfiltered recursive listing includes the sub folder itself, flagged as a folder;
    // OrderBy makes the comparison independent of listing order.
    Assert.Equal( new[] { "/tree/sub True", "/tree/sub/b.txt False", "/tree/top.txt False" }, items.Select( i => i.Name + " " + i.IsFolder ).OrderBy( n => n ) );

    Receive( Ftp( new FtpReceiveQuickActivity { DestinationFolder = Path.Combine( local, "in" ), Recursive = true, PreservePaths = true }, "/tree/*.txt" ) );
    Assert.Equal( "beta", File.ReadAllText( Path.Combine( local, "in", "sub", "b.txt" ) ) );
    Delete( Ftp( new FtpDeleteFilesQuickActivity { Recursive = true }, "/tree/*.txt" ) );
    // The recursive delete with *.txt removes files in subfolders too. Only files are checked, so
    // the sub folder may remain.
    Assert.Empty( Directory.GetFiles( remote, "*", SearchOption.AllDirectories ) );
  }
}
