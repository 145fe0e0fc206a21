/*
 * Text content model written from its callers (TextObjectBuilder, TextFormatter, TextObjectTransformer,
 * ShowTextWithPositioningOperator, PageContentOperatorGenerator): a TextObject is one BT..ET block
 * holding text segments and marked-content points in stream order; a TextSegmentObject is one show
 * operator with the text matrices and style in force before it; a TextStringObject is one string
 * of font character codes with the optional TJ offset that precedes it.
 */
using System;
using System.Collections.ObjectModel;

namespace Xceed.PdfLibrary.NET
{
  internal interface ITextItem
  {
  }

  internal sealed class TextObject : IGraphicsObject, IContentItem
  {
    internal TextObject( Matrix pageTransform, MarkedContentScope markedContentScope, ClippingPath clippingPath, ReadOnlyCollection<ITextItem> segments )
    {
      if( segments == null )
        throw new ArgumentNullException( "segments" );

      this.PageTransform = pageTransform;
      this.MarkedContentScope = markedContentScope;
      this.ClippingPath = clippingPath ?? ClippingPath.Empty;
      this.Segments = segments;
    }

    internal Matrix PageTransform { get; }
    internal MarkedContentScope MarkedContentScope { get; }
    internal ClippingPath ClippingPath { get; }
    internal ReadOnlyCollection<ITextItem> Segments { get; }

    ClippingPath IGraphicsObject.ClippingPath => this.ClippingPath;
    MarkedContentScope IContentItem.MarkedContentScope => this.MarkedContentScope;
  }

  internal sealed class TextSegmentObject : ITextItem, IContentItem
  {
    internal TextSegmentObject( Matrix textLineMatrix, Matrix textMatrix, TextStyle textStyle, MarkedContentScope markedContentScope, ReadOnlyCollection<TextStringObject> textStrings )
    {
      if( textStyle == null )
        throw new ArgumentNullException( "textStyle" );
      if( textStrings == null )
        throw new ArgumentNullException( "textStrings" );

      this.TextLineMatrix = textLineMatrix;
      this.TextMatrix = textMatrix;
      this.TextStyle = textStyle;
      this.MarkedContentScope = markedContentScope;
      this.TextStrings = textStrings;
    }

    internal Matrix TextLineMatrix { get; }
    internal Matrix TextMatrix { get; }
    internal TextStyle TextStyle { get; }
    internal MarkedContentScope MarkedContentScope { get; }
    internal ReadOnlyCollection<TextStringObject> TextStrings { get; }

    MarkedContentScope IContentItem.MarkedContentScope => this.MarkedContentScope;
  }

  internal sealed class TextStringObject
  {
    internal TextStringObject( FontCharacterCodes characterCodes, double? offset = null )
    {
      this.CharacterCodes = characterCodes;
      this.Offset = offset;
    }

    // An offset-only entry, as TJ writes for a trailing number: it carries no codes.
    internal TextStringObject( double? offset )
      : this( FontCharacterCodes.Empty, offset )
    {
    }

    internal FontCharacterCodes CharacterCodes { get; }
    internal double? Offset { get; }

    internal static TextStringObject Create( Font font, string text, double? offset = null )
    {
      if( font == null )
        throw new ArgumentNullException( "font" );
      if( text == null )
        throw new ArgumentNullException( "text" );

      return new TextStringObject( StringHelper.Encode( text, font ), offset );
    }
  }
}
