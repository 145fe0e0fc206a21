/*
 * Turns a sequence of page content operators into PDF content-stream text by visiting each one and
 * writing its operands, then its operator keyword, onto one stream. WriteAll and Write drive the
 * traversal. Each operator's Accept call dispatches back to the matching explicit interface method
 * here, which writes through WriterHelper. Every visit method first rejects a null operator and
 * writes its operands separated by single spaces, then its keyword and a newline, so operators
 * appear in exactly the order supplied. The stream and the PDF version are the only shared state,
 * and both are fixed at construction. The version only changes how inline image dictionaries are
 * written.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Keeps no per-operator state between calls, so one instance can write any number of operators
  /// in sequence, and the output order is exactly the order of the Write calls.
  /// </summary>
  internal sealed class PageContentOperatorWriter : IPageContentOperatorVisitor
  {
    /// <summary>
    /// Target of every write. This class never closes or flushes it, so the caller keeps control of
    /// its lifetime.
    /// </summary>
    private readonly Stream m_stream;
    /// <summary>
    /// Read only in VisitInlineImageOperator. A value of 2.0 or higher switches inline image
    /// dictionaries to the InlineImageLength entry; anything lower writes them as given.
    /// </summary>
    private readonly double m_pdfVersion;

    /// <summary>
    /// The default of 1.7 keeps the older inline image form. A null stream is rejected here, so the
    /// visit methods never need to check it.
    /// </summary>
    internal PageContentOperatorWriter( Stream stream, double pdfVersion = 1.7 )
    {
      if( stream == null )
        throw new System.ArgumentNullException( "stream" );

      m_stream = stream;
      m_pdfVersion = pdfVersion;
    }

    /// <summary>
    /// DebuggerStepThrough makes the debugger step over this helper and into the visit methods that
    /// do the writing.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal static void WriteAll( IEnumerable<PageContentOperator> ops, Stream stream, double pdfVersion = 1.7 )
    {
      var writer = new PageContentOperatorWriter( stream, pdfVersion );
      writer.WriteAll( ops );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal void Write( PageContentOperator op )
    {
      op.Accept( this );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal void WriteAll( IEnumerable<PageContentOperator> ops )
    {
      foreach( var op in ops )
      {
        this.Write( op );
      }
    }

    /// <summary>
    /// Generic so each visit method can pass its own operator type without casting. It only guards
    /// against null and throws ArgumentNullException naming "op".
    /// </summary>
    private void CheckOperator<T>( T op ) where T : PageContentOperator
    {
      if( op == null )
        throw new System.ArgumentNullException( "op" );
    }

    #region IPageContentOperatorVisitor Members

    /// <summary>
    /// Writes the tag followed by BMC, which opens a marked-content sequence that an EMC from
    /// VisitEndMarkedContentOperator must close later. This writer does not check that pairing.
    /// </summary>
    void IPageContentOperatorVisitor.VisitBeginMarkedContentOperator( BeginMarkedContentOperator op )
    {
      this.CheckOperator( op );
      WriterHelper.WriteName( m_stream, op.Name );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "BMC" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Writes the tag, the properties operand and BDC. The operand is written inline when it is a
    /// DictionaryToken, or as a name referring to the page's property resources when it is a
    /// NameToken.
    /// </summary>
    void IPageContentOperatorVisitor.VisitBeginPropertiesMarkedContentOperator( BeginPropertiesMarkedContentOperator op )
    {
      this.CheckOperator( op );
      WriterHelper.WriteName( m_stream, op.Name );
      WriterHelper.WriteSpace( m_stream );
      DictionaryToken dictionaryToken = op.Properties as DictionaryToken;
      if( dictionaryToken != null )
      {
        WriterHelper.WriteDictionary( m_stream, dictionaryToken.Data );
      }
      else
      {
        NameToken nameToken = op.Properties as NameToken;
        if( nameToken != null )
        {
          WriterHelper.WriteName( m_stream, nameToken.Data );
        }
      }
      // When Properties is neither a DictionaryToken nor a NameToken, nothing is written for it,
      // and this space directly follows the one after the tag.
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "BDC" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// BT opens a text object. The text operators written below (Tf, Td, Tj, TJ and the rest)
    /// belong between it and the ET from VisitEndTextOperator.
    /// </summary>
    void IPageContentOperatorVisitor.VisitBeginTextOperator( BeginTextOperator op )
    {
      this.CheckOperator( op );
      WriterHelper.WriteText( m_stream, "BT" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Tc adds this spacing after every glyph, in unscaled text space units. Zero is the normal
    /// spacing.
    /// </summary>
    void IPageContentOperatorVisitor.VisitCharacterSpacingOperator( CharacterSpacingOperator op )
    {
      this.CheckOperator( op );
      WriterHelper.WriteNumber( m_stream, op.Spacing );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "Tc" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Lowercase k sets the fill colour in DeviceCMYK. The components go in C, M, Y, K order and
    /// normally lie between 0 and 1; nothing here clamps them.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorFillCMYK( ColorFillCMYK op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Cyan );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.Magenta );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.Yellow );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.Black );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteText( m_stream, "k" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// cs selects the fill colour space by resource name. Later sc and scn values are read in that
    /// space, so this must come before them.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorFillColorSpace( ColorFillColorSpace op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteName( m_stream, op.ColorSpaceName );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "cs" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// sc writes each stored component token followed by a space, in stored order. Their count must
    /// match the current fill colour space, which is not checked here.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorFillFromColorSpace( ColorFillFromColorSpace op )
    {
      this.CheckOperator( op );

      foreach( var token in op.Tokens )
      {
        token.Write( m_stream );
        WriterHelper.WriteSpace( m_stream );
      }
      WriterHelper.WriteText( m_stream, "sc" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// scn may also end with a pattern name, which is why each token writes itself instead of being
    /// written as a number.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorFillFromColorSpaceComplex( ColorFillFromColorSpaceComplex op )
    {
      this.CheckOperator( op );

      foreach( var token in op.Tokens )
      {
        token.Write( m_stream );
        WriterHelper.WriteSpace( m_stream );
      }
      WriterHelper.WriteText( m_stream, "scn" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// g sets a DeviceGray fill, where 0 is black and 1 is white.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorFillGray( ColorFillGray op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Gray );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "g" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// rg sets a DeviceRGB fill, with components in R, G, B order.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorFillRGB( ColorFillRGB op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Red );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.Green );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.Blue );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "rg" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Stroking twin of the CMYK fill above; only the uppercase K keyword differs.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorStrokeCMYK( ColorStrokeCMYK op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Cyan );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.Magenta );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.Yellow );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.Black );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteText( m_stream, "K" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// CS selects the stroking colour space; later SC and SCN values are read in it.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorStrokeColorSpace( ColorStrokeColorSpace op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteName( m_stream, op.ColorSpaceName );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "CS" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// SC is the stroking form of sc, with the same token-by-token output.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorStrokeFromColorSpace( ColorStrokeFromColorSpace op )
    {
      this.CheckOperator( op );

      foreach( var token in op.Tokens )
      {
        token.Write( m_stream );
        WriterHelper.WriteSpace( m_stream );
      }
      WriterHelper.WriteText( m_stream, "SC" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// SCN is the stroking form of scn and may likewise carry a pattern name.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorStrokeFromColorSpaceComplex( ColorStrokeFromColorSpaceComplex op )
    {
      this.CheckOperator( op );

      foreach( var token in op.Tokens )
      {
        token.Write( m_stream );
        WriterHelper.WriteSpace( m_stream );
      }
      WriterHelper.WriteText( m_stream, "SCN" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// G sets a DeviceGray stroke colour, from 0 black to 1 white.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorStrokeGray( ColorStrokeGray op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Gray );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "G" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// RG sets a DeviceRGB stroke colour in R, G, B order.
    /// </summary>
    void IPageContentOperatorVisitor.VisitColorStrokeRGB( ColorStrokeRGB op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Red );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.Green );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.Blue );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "RG" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// cm multiplies the current transformation matrix by this one. The six values follow the PDF
    /// order a b c d e f, which maps to ScaleX, SkewY, SkewX, ScaleY, TranslateX, TranslateY. A
    /// move of 10 right and 20 up writes the values 1 0 0 1 10 20 before cm. Swapping the two skews
    /// would shear along the wrong axis.
    /// </summary>
    void IPageContentOperatorVisitor.VisitConcatenateMatrixOperator( ConcatenateMatrixOperator op )
    {
      this.CheckOperator( op );

      Matrix matrix = op.Matrix;
      WriterHelper.WriteNumber( m_stream, matrix.ScaleX );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, matrix.SkewY );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, matrix.SkewX );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, matrix.ScaleY );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, matrix.TranslateX );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, matrix.TranslateY );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteText( m_stream, "cm" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Do paints the named XObject, such as an image or form, so the name must exist in the page
    /// resources.
    /// </summary>
    void IPageContentOperatorVisitor.VisitDrawObjectOperator( DrawObjectOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteName( m_stream, op.DrawObjectName );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "Do" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// EMC closes the innermost open BMC or BDC sequence.
    /// </summary>
    void IPageContentOperatorVisitor.VisitEndMarkedContentOperator( EndMarkedContentOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteText( m_stream, "EMC" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// ET closes the text object opened by BT; text operators must not follow it until the next BT.
    /// </summary>
    void IPageContentOperatorVisitor.VisitEndTextOperator( EndTextOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteText( m_stream, "ET" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// gs applies the named graphics state parameter resource (ExtGState) from the page resources.
    /// </summary>
    void IPageContentOperatorVisitor.VisitGraphicsStateParameterOperator( GraphicsStateParameterOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteName( m_stream, op.Name );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "gs" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Tz scales glyph widths horizontally in percent, so 100 is normal width and 50 halves it.
    /// </summary>
    void IPageContentOperatorVisitor.VisitHorizontalScalingOperator( HorizontalScalingOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Value );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "Tz" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Writes the image dictionary and bytes directly in the content stream instead of as a named
    /// XObject. From version 2.0 on, the dictionary is copied first, so the operator's own
    /// dictionary stays unchanged. The Length entry is then dropped and InlineImageLength is set to
    /// the byte count. A 300-byte image gets InlineImageLength 300, whatever the original entries
    /// held.
    /// </summary>
    void IPageContentOperatorVisitor.VisitInlineImageOperator( InlineImageOperator op )
    {
      this.CheckOperator( op );

      var dictionary = op.Dictionary;
      var imageBytes = op.Data;

      if( m_pdfVersion >= 2.0 )
      {
        dictionary = new Dictionary<NameToken, IToken>( dictionary );
        dictionary.Remove( NameToken.Length );
        dictionary[ NameToken.InlineImageLength ] = new NumberToken( imageBytes.Length );
      }

      //============================================= Begin Image write
      WriterHelper.WriteText( m_stream, WriterHelper.BeginImage );
      // The begin-image marker comes first, then the dictionary entries, then the data marker. A
      // reader depends on this order to find where the binary data starts.
      WriterHelper.WriteNewLine( m_stream );

      //============================================= Write Dictionary
      if( dictionary != null )
      {
        // Each entry goes on its own line as key, space, value, in the dictionary's enumeration
        // order.
        foreach( KeyValuePair<NameToken, IToken> entry in dictionary )
        {
          entry.Key.Write( m_stream );
          WriterHelper.WriteSpace( m_stream );
          entry.Value.Write( m_stream );
          WriterHelper.WriteNewLine( m_stream );
        }
      }

      //============================================= Write Bytes
      WriterHelper.WriteText( m_stream, WriterHelper.ImageData );
      // One space separates the data marker from the raw bytes. The bytes are written unencoded,
      // and the space after them keeps the end marker from running into the binary data.
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteBytes( m_stream, imageBytes );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteText( m_stream, WriterHelper.EndImage );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// MP marks a single point in the content, with a tag and no properties.
    /// </summary>
    void IPageContentOperatorVisitor.VisitMarkedContentPointOperator( MarkedContentPointOperator op )
    {
      this.CheckOperator( op );
      WriterHelper.WriteName( m_stream, op.Name );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "MP" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// TD moves to the start of the next line by (X, Y) and also sets the leading to minus Y, so 0
    /// -14 TD moves down 14 units and makes the leading 14.
    /// </summary>
    void IPageContentOperatorVisitor.VisitMoveTextPositionAndSetLeadingOperator( MoveTextPositionAndSetLeadingOperator op )
    {
      this.CheckOperator( op );

      Point translation = op.Translation;
      WriterHelper.WriteNumber( m_stream, translation.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, translation.Y );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "TD" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Td moves the line start by (X, Y) like TD but leaves the leading unchanged.
    /// </summary>
    void IPageContentOperatorVisitor.VisitMoveTextPositionOperator( MoveTextPositionOperator op )
    {
      this.CheckOperator( op );

      Point translation = op.Translation;
      WriterHelper.WriteNumber( m_stream, translation.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, translation.Y );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "Td" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// T* moves down by the current leading, which TL or TD set earlier.
    /// </summary>
    void IPageContentOperatorVisitor.VisitMoveToNextLineOperator( MoveToNextLineOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteText( m_stream, "T*" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// The apostrophe operator acts as T* followed by Tj with these codes, so it depends on the
    /// leading already set.
    /// </summary>
    void IPageContentOperatorVisitor.VisitMoveToNextLineShowTextOperator( MoveToNextLineShowTextOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteFontCharacterCodes( m_stream, op.CharacterCodes );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteText( m_stream, "'" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// The quote operator takes word spacing, then character spacing, then the string. It sets both
    /// spacings, moves to the next line and shows the text, so the two numbers must not be swapped.
    /// </summary>
    void IPageContentOperatorVisitor.VisitMoveToNextLineShowTextWithCharacterAndWordSpacingOperator( MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.WordSpacing );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.CharacterSpacing );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteFontCharacterCodes( m_stream, op.CharacterCodes );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteText( m_stream, "\"" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// c appends a cubic Bézier curve from the current point to Point3, with Point1 and Point2 as
    /// control points.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathBezierCurveWithDualControlPointOperator( PathBezierCurveWithDualControlPointOperator op )
    {
      this.CheckOperator( op );

      var point1 = op.Point1;
      var point2 = op.Point2;
      var point3 = op.Point3;

      WriterHelper.WriteNumber( m_stream, point1.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point1.Y );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point2.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point2.Y );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point3.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point3.Y );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteText( m_stream, "c" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// v uses the current point as the first control point, so only Point2 and Point3 are written.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathBezierCurveWithEndControlPointOperator( PathBezierCurveWithEndControlPointOperator op )
    {
      this.CheckOperator( op );

      var point2 = op.Point2;
      var point3 = op.Point3;

      WriterHelper.WriteNumber( m_stream, point2.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point2.Y );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point3.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point3.Y );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteText( m_stream, "v" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// y uses Point3 as the second control point as well, so only Point1 and Point3 are written.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathBezierCurveWithStartControlPointOperator( PathBezierCurveWithStartControlPointOperator op )
    {
      this.CheckOperator( op );

      var point1 = op.Point1;
      var point3 = op.Point3;

      WriterHelper.WriteNumber( m_stream, point1.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point1.Y );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point3.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, point3.Y );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteText( m_stream, "y" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// W (non-zero winding) or W* (even-odd) intersects the clipping path with the current path.
    /// The clip takes effect after the next path-painting operator, often n. Any other rule value
    /// throws before anything is written for this operator.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathClippingOperator( PathClippingOperator op )
    {
      this.CheckOperator( op );

      switch( op.FillingRule )
      {
        case FillingRule.NonZeroWindingNumber:
          WriterHelper.WriteText( m_stream, "W" );
          break;
        case FillingRule.EvenOdd:
          WriterHelper.WriteText( m_stream, "W*" );
          break;
        default:
          throw new System.NotSupportedException();
      }

      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// s closes the current subpath, then strokes it.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathCloseAndStrokeOperator( PathCloseAndStrokeOperator op )
    {
      this.CheckOperator( op );
      WriterHelper.WriteText( m_stream, "s" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// b or b* closes, fills by the chosen rule and strokes. An unknown rule throws before any
    /// output.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathCloseFillAndStrokeOperator( PathCloseFillAndStrokeOperator op )
    {
      this.CheckOperator( op );

      switch( op.FillingRule )
      {
        case FillingRule.NonZeroWindingNumber:
          WriterHelper.WriteText( m_stream, "b" );
          break;
        case FillingRule.EvenOdd:
          WriterHelper.WriteText( m_stream, "b*" );
          break;
        default:
          throw new System.NotSupportedException();
      }
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// h closes the current subpath with a straight line back to its start point.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathCloseOperator( PathCloseOperator op )
    {
      this.CheckOperator( op );
      WriterHelper.WriteText( m_stream, "h" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// B or B* fills by the chosen rule and then strokes, without closing the subpath.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathFillAndStrokeOperator( PathFillAndStrokeOperator op )
    {
      this.CheckOperator( op );

      switch( op.FillingRule )
      {
        case FillingRule.NonZeroWindingNumber:
          WriterHelper.WriteText( m_stream, "B" );
          break;
        case FillingRule.EvenOdd:
          WriterHelper.WriteText( m_stream, "B*" );
          break;
        default:
          throw new System.NotSupportedException();
      }
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// f fills by the non-zero winding rule and f* by even-odd. Other rule values throw
    /// NotSupportedException.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathFillOperator( PathFillOperator op )
    {
      this.CheckOperator( op );

      switch( op.FillingRule )
      {
        case FillingRule.NonZeroWindingNumber:
          WriterHelper.WriteText( m_stream, "f" );
          break;
        case FillingRule.EvenOdd:
          WriterHelper.WriteText( m_stream, "f*" );
          break;
        default:
          throw new System.NotSupportedException();
      }
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// J writes the enum's numeric value directly, so its members must keep the PDF numbering: 0
    /// butt, 1 round, 2 projecting square.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathLineCapStyleOperator( PathLineCapStyleOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, (int) op.LineCapStyle );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "J" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// d writes the dash array, then the phase. A pattern of {3, 2} with phase 0 writes [3 2] 0 d,
    /// which draws 3 units on and 2 off. An empty array gives a solid line.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathLineDashPatternOperator( PathLineDashPatternOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteArray( m_stream, op.Pattern.Array.Select( item => new NumberToken( item ) ) );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteNumber( m_stream, op.Pattern.Phase );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "d" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// j likewise writes the enum number: 0 miter, 1 round, 2 bevel.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathLineJoinStyleOperator( PathLineJoinStyleOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, (int) op.LineJoinStyle );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "j" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// M sets the miter limit, which decides when a miter join is drawn as a bevel instead.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathLineMiterLimitOperator( PathLineMiterLimitOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.MiterLimit );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "M" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// l appends a straight segment from the current point to Position.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathLineToOperator( PathLineToOperator op )
    {
      this.CheckOperator( op );

      var position = op.Position;
      WriterHelper.WriteNumber( m_stream, position.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, position.Y );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "l" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// m starts a new subpath at Position. Segment operators need a current point, so m must come
    /// first.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathMoveToOperator( PathMoveToOperator op )
    {
      this.CheckOperator( op );

      var position = op.Position;
      WriterHelper.WriteNumber( m_stream, position.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, position.Y );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "m" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// n ends the path without painting it. It is typically placed after W or W* to apply a clip.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathNoStrokeNoFillOperator( PathNoStrokeNoFillOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteText( m_stream, "n" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// re appends a closed rectangle subpath, with the operands written as x, y, width, height.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathRectOperator( PathRectOperator op )
    {
      this.CheckOperator( op );

      PdfRectangle rect = op.Rect;
      WriterHelper.WriteNumber( m_stream, rect.X );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, rect.Y );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, rect.Width );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, rect.Height );
      WriterHelper.WriteSpace( m_stream );

      WriterHelper.WriteText( m_stream, "re" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// S strokes the current path with the current stroke colour and line settings.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathStrokeOperator( PathStrokeOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteText( m_stream, "S" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// w sets the line width. Zero asks for the thinnest line the device can draw.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPathStrokeWidthOperator( PathStrokeWidthOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Width );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "w" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// DP is the single-point form of BDC, with the same choice between an inline dictionary and a
    /// name operand.
    /// </summary>
    void IPageContentOperatorVisitor.VisitPropertiesMarkedContentPointOperator( PropertiesMarkedContentPointOperator op )
    {
      this.CheckOperator( op );
      WriterHelper.WriteName( m_stream, op.Name );
      WriterHelper.WriteSpace( m_stream );
      DictionaryToken dictionaryToken = op.Properties as DictionaryToken;
      if( dictionaryToken != null )
      {
        WriterHelper.WriteDictionary( m_stream, dictionaryToken.Data );
      }
      else
      {
        NameToken nameToken = op.Properties as NameToken;
        if( nameToken != null )
        {
          WriterHelper.WriteName( m_stream, nameToken.Data );
        }
      }
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "DP" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Q restores the state saved by the matching q. Every Q must pair with an earlier q.
    /// </summary>
    void IPageContentOperatorVisitor.VisitRestoreGraphicStateOperator( RestoreGraphicStateOperator op )
    {
      this.CheckOperator( op );
      WriterHelper.WriteText( m_stream, "Q" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// q pushes a copy of the graphics state so that later changes can be undone by Q.
    /// </summary>
    void IPageContentOperatorVisitor.VisitSaveGraphicStateOperator( SaveGraphicStateOperator op )
    {
      this.CheckOperator( op );
      WriterHelper.WriteText( m_stream, "q" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Tj shows the character codes with the current font, which an earlier Tf must have set.
    /// </summary>
    void IPageContentOperatorVisitor.VisitShowTextOperator( ShowTextOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteFontCharacterCodes( m_stream, op.CharacterCodes );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "Tj" );
      WriterHelper.WriteNewLine( m_stream );
    }

    void IPageContentOperatorVisitor.VisitShowTextWithPositioningOperator( ShowTextWithPositioningOperator op )
    {
      this.CheckOperator( op );
      // Each text string adds its offset, if it has one, before its characters. In TJ a number
      // shifts the next glyph by that many thousandths of the font size, and positive values move
      // it left. An item with offset -120 and codes "AB" adds -120, then (AB).
      List<IToken> tokens = new List<IToken>();
      foreach( var item in op.TextStrings )
      {
        var characters = item.CharacterCodes;
        var offset = item.Offset;

        if( offset != null )
          tokens.Add( new NumberToken( offset.Value ) );

        // Empty codes add nothing, so an item that holds only an offset still contributes its
        // number.
        if( !characters.IsEmpty )
        {
          string stringValue;
          // Codes that convert to a string become a literal string token. All others become a
          // hexadecimal token built from the raw bytes, so codes with no string form still reach
          // the output.
          if( characters.TryGetString( out stringValue ) )
          {
            tokens.Add( new StringToken( stringValue ) );
          }
          else
          {
            tokens.Add( new HexadecimalToken( WriterHelper.ToHexAsciiBytes( characters.Data ) ) );
          }
        }
      }

      WriterHelper.WriteArray( m_stream, tokens );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "TJ" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Tf selects a font resource by name and sets its size. It must come before text is shown
    /// inside the BT block.
    /// </summary>
    void IPageContentOperatorVisitor.VisitTextFontAndSizeOperator( TextFontAndSizeOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteName( m_stream, op.FontObjectName );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, op.FontSize );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "Tf" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// TL sets the leading that T*, the apostrophe and the quote operator move down by.
    /// </summary>
    void IPageContentOperatorVisitor.VisitTextLeadingOperator( TextLeadingOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Leading );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "TL" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Tm replaces the text matrix and line matrix instead of multiplying them, and uses the same
    /// six-value order as cm.
    /// </summary>
    void IPageContentOperatorVisitor.VisitTextMatrixOperator( TextMatrixOperator op )
    {
      this.CheckOperator( op );

      Matrix matrix = op.Matrix;
      WriterHelper.WriteNumber( m_stream, matrix.ScaleX );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, matrix.SkewY );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, matrix.SkewX );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, matrix.ScaleY );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, matrix.TranslateX );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteNumber( m_stream, matrix.TranslateY );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "Tm" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// The mode is cast to byte, so the enum's number is written, such as 0 fill, 1 stroke, 3
    /// invisible or 7 clip.
    /// </summary>
    void IPageContentOperatorVisitor.VisitTextRenderingModeOperator( TextRenderingModeOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, (byte) op.Mode );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "Tr" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Ts raises the baseline by this amount for superscripts, or lowers it when the value is
    /// negative.
    /// </summary>
    void IPageContentOperatorVisitor.VisitTextRiseOperator( TextRiseOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Rise );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "Ts" );
      WriterHelper.WriteNewLine( m_stream );
    }

    /// <summary>
    /// Tw adds this spacing to each single-byte space character (code 32) and does not affect other
    /// codes.
    /// </summary>
    void IPageContentOperatorVisitor.VisitWordSpacingOperator( WordSpacingOperator op )
    {
      this.CheckOperator( op );

      WriterHelper.WriteNumber( m_stream, op.Spacing );
      WriterHelper.WriteSpace( m_stream );
      WriterHelper.WriteText( m_stream, "Tw" );
      WriterHelper.WriteNewLine( m_stream );
    }

    #endregion
  }
}
