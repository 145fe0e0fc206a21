/*
 * Tests the tar and FTP workflow quick activities in three ways. Validation runs by placing each
 * activity under a fresh CompositeActivity and collecting the PropertyName of each reported error.
 * Execute must throw a LicenseException. The protected progress callbacks must raise the
 * activity's public events. Because Execute stops at the licence check, the tar work is done by
 * passing an activity's own properties straight to QuickTar and reading the archive back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using Xceed.Wf;
using Xceed.Wf.Ftp;
using Xceed.Tar;
using Xceed.Wf.Tar;
using Xunit;

public class WfTests
{
  /// <summary>
  /// Adds the activity to a new CompositeActivity so it is validated with a parent, then returns
  /// the PropertyName of every reported error in the validator's order.
  /// </summary>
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
    // The empty Username and the port above 65535 are reported alongside the three settings left
    // unset. The expected array fixes both the names and their order.
    var activity = new FtpSendQuickActivity { Username = "", Port = 70000 };
    Assert.Equal( new[] { "Hostname", "Username", "Port", "DestinationFolder", "FileFilters" }, Errors( activity ) );
    Assert.Empty( Errors( new FtpSendQuickActivity { Hostname = "h", DestinationFolder = "/in", FileFilters = new[] { "*" } } ) );
  }

  [Fact]
  public void FtpWithoutUserNameIsOnlyWarnedOfAnAnonymousConnection()
  {
    // All required settings are given here, so the empty Username yields exactly one result, and
    // Single fails if anything else is reported.
    var activity = new FtpSendQuickActivity { Hostname = "h", Username = "", DestinationFolder = "/in", FileFilters = new[] { "*" } };
    new CompositeActivity().Add( activity );
    Assert.True( ActivityValidator.ValidateActivity( activity ).Single().IsWarning );
  }

  [Fact]
  public void FtpProxyWithoutHostIsReported()
  {
    // With UseProxyClient on and no proxy settings given, ProxyClientConfiguration is the only
    // error, so this activity needs no destination or filters to pass.
    var activity = new FtpGetContentsQuickActivity { Hostname = "h", UseProxyClient = true };
    Assert.Equal( new[] { "ProxyClientConfiguration" }, Errors( activity ) );
  }

  /// <summary>
  /// Exposes the protected callbacks so the test can call them with fixed arguments and no transfer
  /// running.
  /// </summary>
  private class Probe : AbstractQuickActivity
  {
    /// <summary>
    /// The 50 and 25 arguments are the values the test reads back as CurrentItemPercent and
    /// AllItemsTotalPercent.
    /// </summary>
    public void Bytes() { ByteProgressionCallback( "f", 5, 10, 50, 5, 20, 25, null ); }
    /// <summary>
    /// abort goes in by ref and is returned afterwards, so a handler that sets Abort turns false
    /// into true.
    /// </summary>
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

  // Hands QuickTar what Execute does once past the licence check.
  private class Archive : TarArchiveQuickActivity
  {
    /// <summary>
    /// Passes the activity's own callbacks, so QuickTar's progress reaches QuickItemProgression and
    /// QuickByteProgression.
    /// </summary>
    public void Run() { QuickTar.Tar( FileName, Recursive, PreservePaths, ByteProgressionCallback, ItemProgressionCallback, UserParams, FileFilters ); }
  }

  [Fact]
  public void QuickTarRunsWithTheActivitiesArguments()
  {
    // A new Guid in the folder name keeps parallel or repeated runs from sharing files.
    string folder = Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), "wftar" + Guid.NewGuid().ToString( "N" ) ) ).FullName;
    File.WriteAllText( Path.Combine( folder, "a.txt" ), "alpha" );
    File.WriteAllText( Path.Combine( folder, "b.txt" ), "beta" );
    var archive = new Archive { FileName = Path.Combine( folder, "out.tar" ), FileFilters = new[] { Path.Combine( folder, "*.txt" ) } };
    var items = new List<string>();
    long bytes = 0;
    archive.QuickItemProgression += ( s, e ) => items.Add( Path.GetFileName( e.CurrentItemName ) );
    archive.QuickByteProgression += ( s, e ) => bytes = e.AllItemsBytesProcessed;
    archive.Run();
    // Items are sorted before comparing, because the order in which QuickTar visits the files is
    // not asserted.
    Assert.Equal( new[] { "a.txt", "b.txt" }, items.OrderBy( n => n ) );
    // The last AllItemsBytesProcessed is the total: "alpha" is 5 bytes and "beta" 4, so 9.
    Assert.Equal( 9, bytes );

    var contents = new TarGetContentsQuickActivity { FileName = archive.FileName, FileFilters = new[] { "*" } };
    // Entries are listed by bare file name, not by the full path used as the filter when
    // archiving.
    Assert.Equal( new[] { "a.txt", "b.txt" }, QuickTar.GetTarContents( contents.FileName, contents.FileFilters ).OrderBy( n => n ) );
    var extract = new TarExtractQuickActivity { FileName = archive.FileName, DestinationFolder = Path.Combine( folder, "out" ), FileFilters = new[] { "a.txt" } };
    // The progress callbacks and user params are null, and the filter "a.txt" extracts only that
    // entry.
    QuickTar.Untar( extract.FileName, extract.DestinationFolder, extract.ReplaceExistingFiles, extract.PreservePaths, null, null, null, extract.FileFilters );
    Assert.Equal( "alpha", File.ReadAllText( Path.Combine( extract.DestinationFolder, "a.txt" ) ) );
    var remove = new TarRemoveFilesQuickActivity { FileName = archive.FileName, FileFilters = new[] { "a.txt" } };
    QuickTar.Remove( remove.FileName, remove.FileFilters );
    // Called without filters, GetTarContents still lists the one entry left after the removal.
    Assert.Equal( new[] { "b.txt" }, QuickTar.GetTarContents( archive.FileName ) );
    Directory.Delete( folder, true );
  }
}
