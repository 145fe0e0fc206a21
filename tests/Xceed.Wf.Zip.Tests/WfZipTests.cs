/*
 * Tests the zip workflow activities and the self-extractor configuration. Each test instance gets
 * its own temporary folder, which the constructor creates and Dispose deletes with its contents
 * after the test. The activities' Execute must fail the licence check. Archive work therefore goes
 * through the Zip and Unzip helpers, which feed an activity's properties to QuickZip. Results are
 * then checked with QuickZip, System.IO.Compression and a raw scan of the zip central directory.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using ICSharpCode.SharpZipLib;
using Xceed.Compression;
using Xceed.Wf.Zip;
using Xceed.Wf.Zip.Sfx;
using Xceed.Zip;
using Xceed.Zip.Sfx;
using Xunit;

public class WfZipTests : IDisposable
{
  /// <summary>
  /// xUnit builds a new instance for each test, so the Guid gives every test a folder of its own.
  /// </summary>
  private readonly string m_folder = Path.Combine( Path.GetTempPath(), "wfzip" + Guid.NewGuid().ToString( "N" ) );

  public WfZipTests() { Directory.CreateDirectory( m_folder ); }
  public void Dispose() { Directory.Delete( m_folder, true ); }

  private static string[] Errors( Activity activity )
  {
    // The parent exists only so the activity is validated inside a composite; the error names come
    // back in the validator's order.
    new CompositeActivity().Add( activity );
    return ActivityValidator.ValidateActivity( activity ).Select( e => e.PropertyName ).ToArray();
  }

  [Fact]
  public void ExecuteIsRefusedByTheLicence()
  {
    Assert.Throws<LicenseException>( () => new ZipCompressQuickActivity { FileName = "a.zip", FileFilters = new[] { "*" } }.RunExecute() );
    Assert.Throws<LicenseException>( () => new ZipDecompressQuickActivity { FileName = "a.zip" }.RunExecute() );
    Assert.Throws<LicenseException>( () => new ZipGetContentsQuickActivity { FileName = "a.zip" }.RunExecute() );
    Assert.Throws<LicenseException>( () => new ZipRemoveFilesQuickActivity { FileName = "a.zip" }.RunExecute() );
  }

  [Fact]
  public void ValidatorsReportMissingSettings()
  {
    Assert.Equal( new[] { "FileName", "FileFilters" }, Errors( new ZipCompressQuickActivity() ) );
    // Decompress requires a DestinationFolder instead of file filters.
    Assert.Equal( new[] { "FileName", "DestinationFolder" }, Errors( new ZipDecompressQuickActivity() ) );
    Assert.Equal( new[] { "FileName", "FileFilters" }, Errors( new ZipRemoveFilesQuickActivity() ) );
    Assert.Empty( Errors( new ZipCompressQuickActivity { FileName = "a.zip", FileFilters = new[] { "*" } } ) );
    Assert.Empty( Errors( new ZipDecompressQuickActivity { FileName = "a.zip", DestinationFolder = "out" } ) );
  }

  [Fact]
  public void CompressValidatorChecksTheSfxModule()
  {
    // With UseSfx on, the compress validator also checks the nested SourceModulePath and reports
    // the error under that property's own name.
    var activity = new ZipCompressQuickActivity { FileName = "a.zip", FileFilters = new[] { "*" }, UseSfx = true };
    activity.SfxConfiguration.SourceModulePath = Path.Combine( m_folder, "missing.bin" );
    Assert.Equal( new[] { "SourceModulePath" }, Errors( activity ) );

    activity = new ZipCompressQuickActivity { FileName = "a.zip", FileFilters = new[] { "*" }, UseSfx = true };
    // A two-byte file beginning with "MZ" is accepted as the module; Write returns its full path.
    activity.SfxConfiguration.SourceModulePath = this.Write( "sfx.bin", "MZ" );
    Assert.Empty( Errors( activity ) );
  }

  [Fact]
  public void SfxConfigurationBuildsItsPrefix()
  {
    // CreateSfxPrefix copies each nested configuration into the matching member of the prefix, as
    // the asserts below check.
    var configuration = new SfxConfiguration { SourceModulePath = this.Write( "sfx.bin", "MZ" ), DefaultDestinationFolderPath = @"D:\out" };
    configuration.ButtonCaptionsConfiguration.Ok = "Go";
    configuration.FilesToCopy.Add( new FileCopyConfiguration { SourceFileName = "a", DestinationFileName = "b" } );
    configuration.ProgramGroupConfiguration.Title = "Group";

    XceedSfxPrefix prefix = configuration.CreateSfxPrefix();

    Assert.Equal( "Go", prefix.ButtonCaptions[ Buttons.Ok ] );
    Assert.Equal( @"D:\out", prefix.DefaultDestinationFolder );
    Assert.Equal( "b", prefix.FilesToCopy[ 0 ].DestinationFileName );
    Assert.Equal( "Group", prefix.ProgramGroup.Title );

    configuration.SourceModulePath = Path.Combine( m_folder, "missing.bin" );
    // Once the module file is gone, CreateSfxPrefix refuses with an ArgumentException whose
    // message carries the path in parentheses.
    var error = Assert.Throws<ArgumentException>( () => configuration.CreateSfxPrefix() );
    Assert.Equal( "Source module file does not exist (" + configuration.SourceModulePath + ")", error.Message );
  }

  [Fact]
  public void DiskRequiredCallbackRaisesItsEvent()
  {
    var activity = new ZipDecompressQuickActivity();
    // Both handlers get the same event args object, so the UserParams set by the first is what the
    // second sees.
    activity.QuickDiskRequired += ( s, e ) => e.UserParams = "first";
    QuickDiskRequiredEventArgs seen = null;
    activity.QuickDiskRequired += ( s, e ) => seen = e;

    // The callback returns true in this setup, and the disk number and user params reach the event
    // unchanged.
    Assert.True( activity.DiskRequiredCallback( "a.zip", 2, null ) );
    Assert.Equal( 2, seen.DiskNumber );
    Assert.Equal( "first", seen.UserParams );
  }

  [Fact]
  public void QuickZipRunsWithTheActivitiesArguments()
  {
    this.Write( "a.txt", "alpha" );
    this.Write( "b.log", "beta" );
    var compress = new ZipCompressQuickActivity { FileName = Path.Combine( m_folder, "out.zip" ), FileFilters = new[] { Path.Combine( m_folder, "*.txt" ) } };
    string items = null;
    // Names are concatenated, so exactly "a.txt" means one item event for a.txt and none for
    // b.log, which the *.txt filter leaves out.
    QuickZip.ItemProgressionCallback itemProgression = ( string name, long done, long total, byte percent, ref bool abort, object user ) => items += Path.GetFileName( name );

    Zip( compress, itemProgression );

    Assert.Equal( "a.txt", items );
    Assert.Equal( "alpha", this.Unzip( compress.FileName, compress.Password ) );
    // Recursive true with the "*" filter lists the one entry, stored under its bare name.
    Assert.Equal( new[] { "a.txt" }, QuickZip.GetZipContents( compress.FileName, true, "*" ).Select( i => i.FullName ) );
    QuickZip.Remove( compress.FileName, true, "a.txt" );
    Assert.Empty( QuickZip.GetZipContents( compress.FileName, true, "*" ) );
  }

  [Fact]
  public void PasswordArchivesReadBackOnlyWithTheirPassword()
  {
    this.Write( "a.txt", "alpha" );
    foreach( EncryptionMethod method in new[] { EncryptionMethod.Standard, EncryptionMethod.WinZipAes } )
    {
      // The archive is named after the enum value, so each method writes its own file in the
      // shared folder.
      var compress = new ZipCompressQuickActivity { FileName = Path.Combine( m_folder, method + ".zip" ), FileFilters = new[] { Path.Combine( m_folder, "a.txt" ) },
        Password = "pw", EncryptionMethod = method };
      Zip( compress, null );

      Assert.Equal( "alpha", this.Unzip( compress.FileName, "pw" ) );
      // ThrowsAny also accepts exceptions derived from SharpZipBaseException, which is how a wrong
      // password is expected to fail.
      Assert.ThrowsAny<SharpZipBaseException>( () => this.Unzip( compress.FileName, "wrong" ) );
    }
  }

  [Fact]
  public void StoredArchiveEntriesAreStored()
  {
    // 8400 repeats of one ASCII letter would compress to far fewer bytes, so a compressed length
    // of 8400 shows the entry was stored.
    this.Write( "b.txt", new string( 'b', 8400 ) );
    var compress = new ZipCompressQuickActivity { FileName = Path.Combine( m_folder, "out.zip" ), FileFilters = new[] { Path.Combine( m_folder, "b.txt" ) },
      CompressionMethod = CompressionMethod.Stored };
    Zip( compress, null );

    // System.IO.Compression reads the archive with no help from QuickZip.
    using( var zip = System.IO.Compression.ZipFile.OpenRead( compress.FileName ) )
      Assert.Equal( 8400, zip.GetEntry( "b.txt" ).CompressedLength );
  }

  [Fact]
  public void SfxArchiveCountsItsOffsetsFromTheFileStartAndIsUpdatedBehindItsPrefix()
  {
    this.Write( "a.txt", "alpha" );
    this.Write( "b.log", "beta" );
    // The module is the two bytes "MZ", so the zip data in the SFX files starts at byte 2.
    var configuration = new SfxConfiguration { SourceModulePath = this.Write( "sfx.bin", "MZ" ) };
    var compress = new ZipCompressQuickActivity { FileName = Path.Combine( m_folder, "out.exe" ), FileFilters = new[] { Path.Combine( m_folder, "a.txt" ) } };
    // Passing a prefix makes QuickZip write the module ahead of the archive; its offsets must
    // already count from byte 0.
    Zip( compress, null, configuration.CreateSfxPrefix() );
    AssertOffsetsCountFromTheFileStart( compress.FileName );

    // The same archive with the offsets counted from the prefix's end, as a plain zip appended to a module gives.
    var appended = new ZipCompressQuickActivity { FileName = Path.Combine( m_folder, "appended.exe" ), FileFilters = compress.FileFilters };
    Zip( new ZipCompressQuickActivity { FileName = Path.Combine( m_folder, "plain.zip" ), FileFilters = compress.FileFilters }, null );
    // The module's bytes are put in front of plain.zip's, so each offset stored in appended.exe is
    // two bytes short of the file start.
    File.WriteAllBytes( appended.FileName, File.ReadAllBytes( configuration.SourceModulePath ).Concat( File.ReadAllBytes( Path.Combine( m_folder, "plain.zip" ) ) ).ToArray() );

    // Each archive is updated twice, by adding b.log and then removing a.txt. After each update
    // the offsets must count from the file start, so QuickZip has to rewrite appended.exe's
    // offsets.
    foreach( ZipCompressQuickActivity archive in new[] { compress, appended } )
    {
      archive.FileFilters = new[] { Path.Combine( m_folder, "b.log" ) };
      Zip( archive, null );
      AssertOffsetsCountFromTheFileStart( archive.FileName );
      QuickZip.Remove( archive.FileName, true, "a.txt" );
      AssertOffsetsCountFromTheFileStart( archive.FileName );

      // The module must survive both updates at the front of the file.
      Assert.StartsWith( "MZ", File.ReadAllText( archive.FileName ) );
      Assert.Equal( new[] { "b.log" }, QuickZip.GetZipContents( archive.FileName, true, "*" ).Select( i => i.FullName ) );
    }
  }

  /// <summary>Each central directory entry's offset, and the directory's own, point at their records from the start of the file.</summary>
  private static void AssertOffsetsCountFromTheFileStart( string fileName )
  {
    byte[] data = File.ReadAllBytes( fileName );
    // Under the zip format, the end-of-central-directory record is 22 bytes when the archive has
    // no comment, so it is read from the last 22 bytes.
    int end = data.Length - 22;
    Assert.Equal( 0x06054b50u, BitConverter.ToUInt32( data, end ) );
    // At 16 in the end record is the directory's start offset and at 12 its size; the directory
    // must end exactly where the end record begins.
    int at = BitConverter.ToInt32( data, end + 16 );
    Assert.Equal( end, at + BitConverter.ToInt32( data, end + 12 ) );
    // Each central header is 46 fixed bytes followed by the name, extra field and comment, whose
    // lengths sit at 28, 30 and 32.
    for( ; at < end; at += 46 + BitConverter.ToUInt16( data, at + 28 ) + BitConverter.ToUInt16( data, at + 30 ) + BitConverter.ToUInt16( data, at + 32 ) )
    {
      Assert.Equal( 0x02014b50u, BitConverter.ToUInt32( data, at ) );
      // The local header offset at 42 must land on a local file header signature.
      Assert.Equal( 0x04034b50u, BitConverter.ToUInt32( data, BitConverter.ToInt32( data, at + 42 ) ) );
    }
  }

  private static void Zip( ZipCompressQuickActivity compress, QuickZip.ItemProgressionCallback itemProgression, SfxPrefix sfxPrefix = null )
  {
    // Arguments follow QuickZip.Zip's order; sfxPrefix defaults to null for a plain archive.
    QuickZip.Zip( compress.FileName, compress.Password, compress.EncryptionMethod, compress.CompressionMethod, compress.ReplaceExistingFiles,
      compress.Recursive, compress.PreservePaths, compress.SplitSize, compress.SplitNameFormat, sfxPrefix, null, null, itemProgression,
      compress.UserParams, compress.FileFilters );
  }

  /// <summary>Decompresses through the activity's arguments into a fresh folder; returns a.txt's text.</summary>
  private string Unzip( string fileName, string password )
  {
    // Each call extracts into a new Guid-named folder, so unzipping one archive twice never meets
    // files from the previous run.
    var decompress = new ZipDecompressQuickActivity { FileName = fileName, DestinationFolder = Path.Combine( m_folder, Guid.NewGuid().ToString( "N" ) ),
      Password = password, FileFilters = new[] { "*.*" } };
    QuickZip.Unzip( decompress.FileName, decompress.DestinationFolder, decompress.Password, decompress.ReplaceExistingFiles, decompress.Recursive,
      decompress.PreservePaths, null, null, null, null, decompress.FileFilters );
    // Throws if a.txt was not extracted, so a missing entry also fails the calling test.
    return File.ReadAllText( Path.Combine( decompress.DestinationFolder, "a.txt" ) );
  }

  private string Write( string name, string text )
  {
    string path = Path.Combine( m_folder, name );
    File.WriteAllText( path, text );
    return path;
  }

  [Fact]
  public void SfxListsRelayTheirItemsChanges()
  {
    var group = new ProgramGroup( "Tools" );
    int changes = 0;
    ( ( INotifyChanges )group ).Changed += ( sender, e ) => changes++;
    var item = new ProgramGroupItem( "Read me", "readme.txt" );
    group.Items.Add( item );
    item.Description = "Read me first";
    // One change for adding the item and one for editing it while it is in the group gives 2.
    Assert.Equal( 2, changes );

    group.Items.Remove( item );
    item.Description = "gone";
    // Removing the item raises one more change, and the later edit is no longer relayed, so the
    // count stops at 3.
    Assert.Equal( 3, changes );
  }
}
