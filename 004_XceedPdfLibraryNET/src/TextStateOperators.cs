/*
 * Text state operators (Tz, Tr, Ts and ") missing from the part, written from their callers
 * (PageContentOperatorExtractor, PageContentOperatorWriter, PdfAFontOperatorRewriter) in the style of
 * TextLeadingOperator and CharacterSpacingOperator.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Keeps the Tz operand exactly as read, so ToString writes back the same percentage; the Scale
  /// getter is the only place that divides by 100.
  /// </summary>
  internal sealed class HorizontalScalingOperator : PageContentOperator
  {
    /// <summary>
    /// The operand list must hold exactly one NumberToken: a null list, an empty or longer list, or
    /// a non-number operand each throw InvalidDataException.
    /// </summary>
    internal HorizontalScalingOperator( IList<IToken> parameters )
    {
      if( ( parameters == null ) || ( parameters.Count != 1 ) )
        throw new InvalidDataException( "A Tz HorizontalScalingOperator must have 1 parameter, ex : 100 Tz." );

      NumberToken numberToken = parameters[ 0 ] as NumberToken;
      if( numberToken == null )
        throw new InvalidDataException( "A Tz HorizontalScalingOperator must have 1 number parameter, ex : 100 Tz." );

      this.Value = numberToken.Data;
    }

    /// <summary>
    /// Value constructor for writing; any double is taken, zero and negative scales included, with
    /// no check.
    /// </summary>
    internal HorizontalScalingOperator( double value )
    {
      this.Value = value;
    }

    internal double Value
    {
      get;
    }

    /// <summary>
    /// Value is a percentage (100 Tz is normal width); the graphics state keeps it as a fraction.
    /// </summary>
    internal double Scale
    {
      get { return this.Value / 100.0; }
    }

    /// <summary>
    /// The operand comes first, as in the content stream, so a Value of 80 gives "80 Tz".
    /// </summary>
    public override string ToString()
    {
      return string.Format( "{0} {1}", this.Value, "Tz" );
    }

    /// <summary>
    /// Double dispatch: the visitor gets this operator through its Tz method, and
    /// DebuggerStepThrough stops the debugger from pausing inside this one call.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitHorizontalScalingOperator( this );
    }
  }

  internal sealed class TextRenderingModeOperator : PageContentOperator
  {
    internal TextRenderingModeOperator( IList<IToken> parameters )
    {
      if( ( parameters == null ) || ( parameters.Count != 1 ) )
        throw new InvalidDataException( "A Tr TextRenderingModeOperator must have 1 parameter, ex : 0 Tr." );

      NumberToken numberToken = parameters[ 0 ] as NumberToken;
      if( numberToken == null )
        throw new InvalidDataException( "A Tr TextRenderingModeOperator must have 1 number parameter, ex : 0 Tr." );

      // The cast drops any fraction toward zero before the range test, so 2.7 would be read as
      // mode 2 and -0.5 as mode 0, while 8 or -1 are rejected.
      int mode = ( int )numberToken.Data;
      if( ( mode < 0 ) || ( mode > 7 ) )
        throw new InvalidDataException( "A Tr TextRenderingModeOperator must have a mode between 0 and 7." );

      // All eight values from 0 to 7 are defined TextRenderingMode members, so every mode that
      // passes the test maps to a named member.
      this.Mode = ( TextRenderingMode )mode;
    }

    /// <summary>
    /// Takes the enum as given, with no 0 to 7 check.
    /// </summary>
    internal TextRenderingModeOperator( TextRenderingMode mode )
    {
      this.Mode = mode;
    }

    internal TextRenderingMode Mode
    {
      get;
    }

    public override string ToString()
    {
      // The byte cast writes the number, not the member name; aliases share a number, so Invisible
      // writes "3 Tr" and FillAndStroke writes "2 Tr".
      return string.Format( "{0} {1}", ( byte )this.Mode, "Tr" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitTextRenderingModeOperator( this );
    }
  }

  /// <summary>
  /// Holds the Ts text rise; any value is accepted, negative ones included, and ToString writes it
  /// back, for example "-2 Ts".
  /// </summary>
  internal sealed class TextRiseOperator : PageContentOperator
  {
    internal TextRiseOperator( IList<IToken> parameters )
    {
      if( ( parameters == null ) || ( parameters.Count != 1 ) )
        throw new InvalidDataException( "A Ts TextRiseOperator must have 1 parameter, ex : 3 Ts." );

      NumberToken numberToken = parameters[ 0 ] as NumberToken;
      if( numberToken == null )
        throw new InvalidDataException( "A Ts TextRiseOperator must have 1 number parameter, ex : 3 Ts." );

      this.Rise = numberToken.Data;
    }

    internal TextRiseOperator( double rise )
    {
      this.Rise = rise;
    }

    internal double Rise
    {
      get;
    }

    public override string ToString()
    {
      return string.Format( "{0} {1}", this.Rise, "Ts" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitTextRiseOperator( this );
    }
  }

  /// <summary>
  /// The " operator's operands come in the order word spacing, character spacing, text, so 1 2
  /// (Data) " sets word spacing 1 and character spacing 2.
  /// </summary>
  internal sealed class MoveToNextLineShowTextWithCharacterAndWordSpacingOperator : PageContentOperator
  {
    internal MoveToNextLineShowTextWithCharacterAndWordSpacingOperator( IList<IToken> parameters )
    {
      // Unlike the other three operators here, bad operands throw ArgumentNullException or
      // ArgumentException, not InvalidDataException.
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 3 )
        throw new ArgumentException( @"A "" operator must have 3 parameters, ex : 1 2 (Data) "".", "parameters" );

      NumberToken wordSpacing = parameters[ 0 ] as NumberToken;
      NumberToken characterSpacing = parameters[ 1 ] as NumberToken;
      if( ( wordSpacing == null ) || ( characterSpacing == null ) )
        throw new ArgumentException( @"A "" operator must have two NumberTokens for the spacings.", "parameters" );

      this.WordSpacing = wordSpacing.Data;
      this.CharacterSpacing = characterSpacing.Data;

      // The text may be a literal string or a hexadecimal string; either one is wrapped in
      // FontCharacterCodes, and any other token type throws.
      StringToken stringToken = parameters[ 2 ] as StringToken;
      if( stringToken != null )
      {
        this.CharacterCodes = new FontCharacterCodes( stringToken );
        return;
      }

      HexadecimalToken hexadecimalToken = parameters[ 2 ] as HexadecimalToken;
      if( hexadecimalToken != null )
      {
        this.CharacterCodes = new FontCharacterCodes( hexadecimalToken );
        return;
      }

      throw new ArgumentException( @"A "" operator must have a StringToken or a HexadecimalToken for the text." );
    }

    /// <summary>
    /// Value constructor for writing; the spacings and character codes are stored as given, with no
    /// checks.
    /// </summary>
    internal MoveToNextLineShowTextWithCharacterAndWordSpacingOperator( double wordSpacing, double characterSpacing, FontCharacterCodes characterCodes )
    {
      this.WordSpacing = wordSpacing;
      this.CharacterSpacing = characterSpacing;
      this.CharacterCodes = characterCodes;
    }

    internal double WordSpacing
    {
      get;
    }

    internal double CharacterSpacing
    {
      get;
    }

    internal FontCharacterCodes CharacterCodes
    {
      get;
    }

    public override string ToString()
    {
      // The operands are written back in the order they were read; the text operand is whatever
      // FontCharacterCodes.ToString produces.
      return string.Format( "{0} {1} {2} {3}", this.WordSpacing, this.CharacterSpacing, this.CharacterCodes, "\"" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitMoveToNextLineShowTextWithCharacterAndWordSpacingOperator( this );
    }
  }
}
