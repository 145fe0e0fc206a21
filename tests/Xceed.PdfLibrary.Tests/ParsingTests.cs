using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xceed.PdfLibrary.NET;
using Xunit;

public class ParsingTests
{
  private static IToken Scan( string text )
  {
    long position = 0;
    IToken token;
    Assert.True( TokenScanner.TryMoveNext( Encoding.ASCII.GetBytes( text ), ref position, out token ) );
    return token;
  }

  [Fact]
  public void TokenScannerReadsEachObjectKind()
  {
    var dictionary = (DictionaryToken)Scan( "<< /Type /Pa#67e /Kids [ 4 0 R 5 1 R ] /N -.5 /S (a\\(b\\)\\101\\n) /H <FEFF0041> /B true /Z null >>" );
    Assert.Equal( "Page", ( (NameToken)dictionary.Data[ new NameToken( "Type" ) ] ).Data );
    IList<IToken> kids = ( (ArrayToken)dictionary.Data[ new NameToken( "Kids" ) ] ).Data;
    Assert.Equal( new long[] { 4, 5 }, kids.Cast<IndirectObjectReferenceToken>().Select( kid => kid.Data.ObjectNumber ) );
    Assert.Equal( 1, ( (IndirectObjectReferenceToken)kids[ 1 ] ).Data.Generation );
    Assert.Equal( -0.5, ( (NumberToken)dictionary.Data[ new NameToken( "N" ) ] ).Data );
    Assert.Equal( "a(b)A\n", ( (StringToken)dictionary.Data[ new NameToken( "S" ) ] ).Data );
    // A hexadecimal string starting with the FE FF mark is UTF-16BE.
    Assert.Equal( "A", ( (HexadecimalToken)dictionary.Data[ new NameToken( "H" ) ] ).Data );
    Assert.True( ( (BooleanToken)dictionary.Data[ new NameToken( "B" ) ] ).Data );
    Assert.IsType<NullToken>( dictionary.Data[ new NameToken( "Z" ) ] );
  }

  [Fact]
  public void TokenScannerRefusesTooDeepNesting()
  {
    string deep = new string( '[', 70 ) + new string( ']', 70 );
    Assert.Throws<InvalidDataException>( () => Scan( deep ) );
  }

  [Fact]
  public void FiltersDecode()
  {
    var noParameters = new StreamToken( new Dictionary<NameToken, IToken>(), null );
    // Whitespace is skipped and a last odd digit is followed by an implied 0.
    Assert.Equal( Encoding.ASCII.GetBytes( "Hellop" ), new AsciiHexFilter().Decode( Encoding.ASCII.GetBytes( "48 65\n6c6C 6f 7>" ), null ) );
    Assert.Equal( Encoding.ASCII.GetBytes( "Hello" ), new Ascii85Filter().Decode( Encoding.ASCII.GetBytes( "87cURDZ~>" ), null ) );
    // Run length: a literal run of 3 bytes, then 'z' repeated 4 times (257 - 253), then the end mark.
    Assert.Equal( Encoding.ASCII.GetBytes( "abczzzz" ), new RunLengthFilter().Decode( new byte[] { 2, 97, 98, 99, 253, 122, 128 }, null ) );
    // The LZW example of the PDF reference; only Flate also encodes.
    Assert.Equal( Encoding.ASCII.GetBytes( "-----A---B" ), new LZWFilter().Decode( new byte[] { 0x80, 0x0B, 0x60, 0x50, 0x22, 0x0C, 0x0C, 0x85, 0x01 }, noParameters ) );
    byte[] hello = Encoding.ASCII.GetBytes( "Hello, hello, hello world" );
    Assert.Equal( hello, new FlateFilter().Decode( new FlateFilter().Encode( hello ), noParameters ) );
  }

  [Fact]
  public void FlateDecodeUndoesPngUpPredictor()
  {
    // Two rows of 3 bytes, each with the PNG "Up" filter type (2): the second row adds to the first.
    byte[] predicted = { 2, 1, 2, 3, 2, 1, 1, 1 };
    var parameters = new Dictionary<NameToken, IToken> { { new NameToken( "Predictor" ), new NumberToken( 12 ) }, { new NameToken( "Columns" ), new NumberToken( 3 ) } };
    var dictionary = new Dictionary<NameToken, IToken> { { NameToken.Filter, new NameToken( "FlateDecode" ) }, { new NameToken( "DecodeParms" ), new DictionaryToken( parameters ) } };
    var stream = new StreamToken( dictionary, new FlateFilter().Encode( predicted ) );
    Assert.Equal( new byte[] { 1, 2, 3, 2, 3, 4 }, stream.Decode() );
  }

  [Fact]
  public void UnknownFilterIsRefused()
  {
    var stream = new StreamToken( new Dictionary<NameToken, IToken> { { NameToken.Filter, new NameToken( "NoSuchDecode" ) } }, new byte[ 0 ] );
    Assert.Throws<ArgumentException>( () => stream.Decode() );
  }

  [Fact]
  public void EncodingsMapCodesToUnicode()
  {
    string unicode;
    Assert.True( WinAnsiEncoding.Instance.TryGetUnicode( 0x80, out unicode ) );
    Assert.Equal( "\u20AC", unicode );
    Assert.True( MacRomanEncoding.Instance.TryGetUnicode( 0x80, out unicode ) );
    Assert.Equal( "\u00C4", unicode );
    // Differences replace the base entry for code 65 and keep the others.
    var differences = new DifferencesEncoding( new IndirectObjectReference( 9, 0 ), WinAnsiEncoding.Instance, new Dictionary<ushort, string> { { 65, "bullet" } } );
    Assert.True( differences.TryGetUnicode( 65, out unicode ) );
    Assert.Equal( "\u2022", unicode );
    Assert.True( differences.TryGetUnicode( 66, out unicode ) );
    Assert.Equal( "B", unicode );
  }

  // A one-page document whose text is "Hand made", with a classic cross-reference table in two
  // subsections or with a cross-reference stream.
  internal static byte[] HandMadePdf( bool useXRefStream, string trailerExtra = "", string content = "BT /F1 12 Tf 50 700 Td (Hand made) Tj ET" )
  {
    string[] objects =
    {
      "<< /Type /Catalog /Pages 2 0 R >>",
      "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
      "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
      "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
      "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
    };
    var pdf = new MemoryStream();
    Action<string> write = text => { byte[] bytes = Encoding.ASCII.GetBytes( text ); pdf.Write( bytes, 0, bytes.Length ); };
    write( "%PDF-1.5\n" );
    var offsets = new List<long>();
    for( int i = 0; i < objects.Length; i++ )
    {
      offsets.Add( pdf.Position );
      write( ( i + 1 ) + " 0 obj\n" + objects[ i ] + "\nendobj\n" );
    }
    long xref = pdf.Position;
    if( useXRefStream )
    {
      // W [1 4 2]: type, offset, generation; object 6 is the stream itself.
      offsets.Add( xref );
      var entries = new List<byte> { 0, 0, 0, 0, 0, 0xFF, 0xFF };
      foreach( long offset in offsets )
        entries.AddRange( new byte[] { 1, (byte)( offset >> 24 ), (byte)( offset >> 16 ), (byte)( offset >> 8 ), (byte)offset, 0, 0 } );
      write( "6 0 obj\n<< /Type /XRef /Size 7 /W [1 4 2] /Root 1 0 R /Length " + entries.Count + trailerExtra + " >>\nstream\n" );
      pdf.Write( entries.ToArray(), 0, entries.Count );
      write( "\nendstream\nendobj\n" );
    }
    else
    {
      write( "xref\n0 1\n0000000000 65535 f \n1 5\n" );
      foreach( long offset in offsets )
        write( offset.ToString( "D10" ) + " 00000 n \n" );
      write( "trailer\n<< /Size 6 /Root 1 0 R" + trailerExtra.Replace( "{xref}", xref.ToString() ) + " >>\n" );
    }
    write( "startxref\n" + xref + "\n%%EOF\n" );
    return pdf.ToArray();
  }

  [Theory]
  [InlineData( false )]
  [InlineData( true )]
  public void CrossReferenceTableAndStreamLoad( bool useXRefStream )
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Load( new MemoryStream( HandMadePdf( useXRefStream ) ) ) )
    {
      Assert.Equal( 1, doc.Pages.Count );
      Assert.Contains( "Hand made", doc.Pages[ 0 ].Text );
    }
  }

  [Fact]
  public void LineAfterClosedSubpathStartsANewSubpath()
  {
    Licenser.Unlock();
    // After h, the l starts a new subpath at the closed triangle's start point.
    using( var doc = PdfDocument.Load( new MemoryStream( HandMadePdf( false, "", "10 10 m 100 10 l 100 100 l h 150 150 l S" ) ) ) )
      Assert.Single( doc.Pages[ 0 ].Paths );
  }

  [Fact]
  public void ObjectStreamsFromQpdfLoad()
  {
    string input = System.IO.Path.GetTempFileName();
    string output = input + ".pdf";
    File.WriteAllBytes( input, HandMadePdf( false ) );
    try
    {
      // qpdf moves the dictionaries into an object stream, so the cross-reference stream holds type 2 entries.
      if( LoadJobTests.Run( "qpdf", "--object-streams=generate \"" + input + "\" \"" + output + "\"" ) == null )
        return; // qpdf is not installed here.
      Assert.Contains( "/ObjStm", Encoding.ASCII.GetString( File.ReadAllBytes( output ) ) );
      Licenser.Unlock();
      using( var doc = PdfDocument.Load( output ) )
        Assert.Contains( "Hand made", doc.Pages[ 0 ].Text );
    }
    finally
    {
      File.Delete( input );
      File.Delete( output );
    }
  }

  [Fact]
  public void BrokenCrossReferencesAreRefused()
  {
    Licenser.Unlock();
    // No startxref at the end, and a Prev that points back to the same table.
    byte[] pdf = HandMadePdf( false );
    byte[] noStartXRef = Encoding.ASCII.GetBytes( Encoding.ASCII.GetString( pdf ).Replace( "startxref", "startxxxx" ) );
    Assert.Throws<InvalidDataException>( () => PdfDocument.Load( new MemoryStream( noStartXRef ) ) );
    Assert.Throws<InvalidDataException>( () => PdfDocument.Load( new MemoryStream( HandMadePdf( false, " /Prev {xref}" ) ) ) );
  }
}
