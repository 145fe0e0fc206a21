using System;
using System.ComponentModel;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using Xceed.Wf;
using Xceed.Wf.Ftp;
using Xceed.Wf.Tar;
using Xunit;

public class WfTests
{
  private static string[] Errors( Activity activity )
  {
    new CompositeActivity().Add( activity );
    return ActivityValidator.ValidateActivity( activity ).Select( e => e.PropertyName ).ToArray();
  }

  [Fact]
  public void ExecuteIsRefusedByTheLicence()
  {
    Assert.Throws<LicenseException>( () => new TarArchiveQuickActivity { FileName = "a.tar", FileFilters = new[] { "*" } }.RunExecute() );
    Assert.Throws<LicenseException>( () => new FtpSendQuickActivity { Hostname = "localhost" }.RunExecute() );
  }

  [Fact]
  public void TarArchiveValidatorReportsFileNameAndFilters()
  {
    Assert.Equal( new[] { "FileName", "FileFilters" }, Errors( new TarArchiveQuickActivity() ) );
    Assert.Empty( Errors( new TarArchiveQuickActivity { FileName = "a.tar", FileFilters = new[] { "*.txt" } } ) );
  }

  [Fact]
  public void FtpSendValidatorReportsMissingSettings()
  {
    var activity = new FtpSendQuickActivity { Username = "", Port = 70000 };
    Assert.Equal( new[] { "Hostname", "Username", "Port", "DestinationFolder", "FileFilters" }, Errors( activity ) );
    Assert.Empty( Errors( new FtpSendQuickActivity { Hostname = "h", DestinationFolder = "/in", FileFilters = new[] { "*" } } ) );
  }

  [Fact]
  public void FtpProxyWithoutHostIsReported()
  {
    var activity = new FtpGetContentsQuickActivity { Hostname = "h", UseProxyClient = true };
    Assert.Equal( new[] { "ProxyClientConfiguration" }, Errors( activity ) );
  }

  private class Probe : AbstractQuickActivity
  {
    public void Bytes() { ByteProgressionCallback( "f", 5, 10, 50, 5, 20, 25, null ); }
    public bool Item( bool abort ) { ItemProgressionCallback( "f", 1, 2, 50, ref abort, null ); return abort; }
  }

  [Fact]
  public void CallbacksRaiseTheirEvents()
  {
    var probe = new Probe();
    QuickByteProgressionEventArgs bytes = null;
    probe.QuickByteProgression += ( s, e ) => bytes = e;
    probe.QuickItemProgression += ( s, e ) => e.Abort = true;
    probe.Bytes();
    Assert.Equal( 50, bytes.CurrentItemPercent );
    Assert.Equal( 25, bytes.AllItemsTotalPercent );
    Assert.True( probe.Item( false ) );
  }
}
