/*
 * Tests FluentAssertions extensions for file, folder and archive objects, and a BZip2 file round
 * trip. It also tests a design-time converter and a regular expression entry. Each test instance
 * gets a unique temporary folder that the constructor creates and Dispose deletes recursively, so
 * files written by one test never reach another.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using FluentAssertions;
using Xceed.BZip2;
using Xceed.FileSystem;
using Xceed.Validation.Design;
using Xceed.Zip;
using Xunit;

public class ZipTests : IDisposable
{
  /// <summary>
  /// The N format gives a GUID without hyphens, so each test instance gets its own folder name.
  /// </summary>
  private readonly string m_dir = Path.Combine( Path.GetTempPath(), "xzt" + Guid.NewGuid().ToString( "N" ) );

  public ZipTests() { Directory.CreateDirectory( m_dir ); }
  public void Dispose() { Directory.Delete( m_dir, true ); }

  /// <summary>
  /// Writes the text into the temporary folder and returns the full path.
  /// </summary>
  private string Write( string name, string text ) { var p = Path.Combine( m_dir, name ); File.WriteAllText( p, text ); return p; }

  [Fact]
  public void FileAssertions_PassOnMatch_FailWithMessage()
  {
    var file = new DiskFile( Write( "a.txt", "abc" ) );
    file.Should().Exist().And.NotBeEmpty();
    // HaveSize is a property that returns an assertion on the size, so Be is called on it
    // directly.
    file.Should().HaveSize.Be( 3 );
    file.Should().BeDirectChildOf( new DiskFolder( m_dir ) );

    // Failure messages are matched by substring, so the rest of the wording can change without
    // breaking the test.
    var ex = Assert.ThrowsAny<Exception>( () => file.Should().BeEmpty() );
    Assert.Contains( "to be empty, but it has a size of 3", ex.Message );
    ex = Assert.ThrowsAny<Exception>( () => new DiskFile( Path.Combine( m_dir, "none.txt" ) ).Should().Exist() );
    Assert.Contains( "DiskFile representing non-existing file", ex.Message );
  }

  [Fact]
  public void FolderAssertions_ChildOfWalksUpAndRootFails()
  {
    var sub = Directory.CreateDirectory( Path.Combine( m_dir, "x", "y" ) ).FullName;
    // BeChildOf walks up from x/y past x to reach the temporary folder, and Which yields that
    // ancestor for a further check.
    new DiskFolder( sub ).Should().BeChildOf( new DiskFolder( m_dir ) ).Which.Should().BeEquivalentTo( new DiskFolder( m_dir ) );
    // A null parent means sub is expected to be a root folder, which it is not.
    var ex = Assert.ThrowsAny<Exception>( () => new DiskFolder( sub ).Should().BeChildOf( null ) );
    Assert.Contains( "to be a root folder", ex.Message );
    ex = Assert.ThrowsAny<Exception>( () => new DiskFolder( sub ).Should().BeEquivalentTo( null ) );
    Assert.Contains( "Can't assert a", ex.Message );
  }

  [Fact]
  public void ZipArchiveAssertions_ExistingAndMissingArchive()
  {
    var zip = Path.Combine( m_dir, "z.zip" );
    // The archive is built with the framework's own zip classes and holds one empty entry.
    using( var a = System.IO.Compression.ZipFile.Open( zip, ZipArchiveMode.Create ) )
      a.CreateEntry( "f.txt" );
    new Xceed.Zip.ZipArchive( new DiskFile( zip ) ).Should().Exist();

    var ex = Assert.ThrowsAny<Exception>( () => new Xceed.Zip.ZipArchive( new DiskFile( Path.Combine( m_dir, "no.zip" ) ) ).Should().Exist() );
    // The message for a missing archive says folder, and the test pins that exact text.
    Assert.Contains( "ZipArchive representing non-existing folder", ex.Message );
  }

  [Fact]
  public void BZip2File_RoundTripsAndRefusesAppend()
  {
    var bz = new BZip2File( new DiskFile( Path.Combine( m_dir, "d.bz2" ) ) );
    // Disposing the writer closes the compressed stream before the file is read back.
    using( var w = new StreamWriter( bz.CreateWrite() ) )
      w.Write( "hello bzip2" );
    using( var r = new StreamReader( bz.OpenRead() ) )
      Assert.Equal( "hello bzip2", r.ReadToEnd() );

    Assert.Equal( BZip2File.DefaultCompressionLevel, bz.CompressionLevel );
    // OpenWrite with false is expected to be refused.
    Assert.Throws<FileSystemNotSupportedException>( () => bz.OpenWrite( false ) );
  }

  [Fact]
  public void DesignConverterAndRegexEntry()
  {
    var converter = new BlankExpandableObjectConverter();
    Assert.False( converter.GetStandardValuesSupported( null ) );
    // With a context, conversion to string gives an empty string; with a null context it gives the
    // value's plain text.
    Assert.Equal( string.Empty, converter.ConvertTo( new Context(), null, 5, typeof( string ) ) );
    Assert.Equal( "5", converter.ConvertTo( null, null, 5, typeof( string ) ) );
    // ToString joins the name and the sample as "name ( sample ) ", with a trailing space.
    Assert.Equal( "Zip ( 12345 ) ", new PreconfiguredRegularExpression( "Zip", @"\d{5}", "12345" ).ToString() );
  }

  /// <summary>
  /// A minimal context whose members return null or do nothing, so the converter sees only that a
  /// context was passed.
  /// </summary>
  private class Context : ITypeDescriptorContext
  {
    public IContainer Container => null;
    public object Instance => null;
    public PropertyDescriptor PropertyDescriptor => null;
    public void OnComponentChanged() { }
    public bool OnComponentChanging() => true;
    public object GetService( Type serviceType ) => null;
  }
}
