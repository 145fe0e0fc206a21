/*
 * Works out where rotated text and images sit and how much room they take when drawn as form
 * XObjects. Text width from CalculateTextWidth feeds CreateTextMatrix, which rotates a text box
 * about its centre and moves it to a top-left offset. CalculateTextBounds and TryGetBounds push
 * four corners through such a matrix and let GetTransformedBounds take their envelope. The
 * GetLoaded* helpers run the other way, turning text or images already on a page back into an
 * offset or bounds. Offsets measure Y downward, so Y is negated wherever they meet the matrices'
 * Y-up space.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class FormXObjectGeometry
  {
    /// <summary>
    /// Adds character spacing for each gap between characters and word spacing for each space to
    /// the base width from Page.CalculateTextWidth, then scales the sum by HorizontalScaling as a
    /// percentage. For "a b" with a base of 10, CharacterSpacing 1, WordSpacing 2 and scaling 50:
    /// (10 + 2×1 + 1×2) × 50 / 100 = 7. Null or empty text throws ArgumentNullException.
    /// </summary>
    internal static double CalculateTextWidth( string text, TextStyle textStyle )
    {
      if( string.IsNullOrEmpty( text ) )
        throw new ArgumentNullException( "text" );
      if( textStyle == null )
        throw new ArgumentNullException( "textStyle" );

      var baseWidth = Page.CalculateTextWidth( text.ToList(), textStyle );
      int characterGaps = Math.Max( 0, text.Length - 1 );
      int spaceCount = text.Count( ch => ch == ' ' );

      return ( baseWidth
        + ( characterGaps * textStyle.CharacterSpacing )
        + ( spaceCount * textStyle.WordSpacing ) )
        * textStyle.HorizontalScaling / 100;
    }

    /// <summary>
    /// Returns the Y-up axis-aligned box around the text once it is rotated by CreateTextMatrix for
    /// the same offset and width. The unrotated box runs from 0 to textWidth across and from
    /// descent to ascent up, both raised by TextRise, so a rise moves the box away from the centre
    /// the matrix rotates about.
    /// </summary>
    internal static PdfRectangle CalculateTextBounds( Point offset, double textWidth, TextStyle textStyle )
    {
      if( textStyle == null )
        throw new ArgumentNullException( "textStyle" );

      int unitsPerEm = textStyle.Font.GetUnitsPerEm();
      var ascent = ( textStyle.Font.Ascent / unitsPerEm ) * textStyle.FontSize;
      var descent = ( textStyle.Font.Descent / unitsPerEm ) * textStyle.FontSize + textStyle.TextRise;
      var toRise = ascent + textStyle.TextRise;
      var matrix = CreateTextMatrix( offset, textWidth, textStyle );

      var bounds = GetTransformedBounds( matrix.Multiply( new Point( 0.0, descent ) ),
                                         matrix.Multiply( new Point( textWidth, descent ) ),
                                         matrix.Multiply( new Point( 0.0, toRise ) ),
                                         matrix.Multiply( new Point( textWidth, toRise ) ) );

      // A stroke straddles the glyph outline, so half the pen thickness is added on all four
      // sides; a pen of thickness 2 grows the box by 1 each way.
      if( textStyle.Pen != null )
      {
        var hPadding = textStyle.Pen.Thickness / 2;
        bounds = bounds.Inflate( hPadding, hPadding, hPadding, hPadding );
      }

      return bounds;
    }

    /// <summary>
    /// Composes three steps: move the centre of the unrotated box, (textWidth/2,
    /// (ascent+descent)/2), to the origin, rotate by RotationAngle, then move it to the centre
    /// given by offset with Y negated. With width 100, ascent 8, descent -2 and offset (10, 20),
    /// the first shift is (-50, -3), the height is 10 and the final shift goes to (60, -25), so
    /// offset is the top-left corner of the unrotated box in Y-down terms. TextRise is not part of
    /// the matrix; callers add it to the points they transform.
    /// </summary>
    internal static Matrix CreateTextMatrix( Point offset, double textWidth, TextStyle textStyle )
    {
      if( textStyle == null )
        throw new ArgumentNullException( "textStyle" );

      int unitsPerEm = textStyle.Font.GetUnitsPerEm();
      var ascent = ( textStyle.Font.Ascent / unitsPerEm ) * textStyle.FontSize;
      var descent = ( textStyle.Font.Descent / unitsPerEm ) * textStyle.FontSize;

      var horizontalMargin = textWidth / 2;
      var verticalMargin = ( ascent + descent ) / 2;

      var height = ascent - descent;
      var left = offset.X + ( textWidth / 2 );
      var top = -( offset.Y + ( height / 2 ) );

      return ( Matrix.Translate( -horizontalMargin, -verticalMargin ) )
        .Multiply( Matrix.Rotate( textStyle.RotationAngle ) )
        .Multiply( Matrix.Translate( left, top ) );
    }

    /// <summary>
    /// Uses the same centring idea for images: the centre of imageBounds, with Y negated, goes to
    /// Matrix.CreateCenteredTransform with the size and angle. Bounds at left 10, top 20, 100 wide
    /// and 50 high give a centre of (60, -45); GetLoadedImageBounds maps that centre back to the
    /// same top-left corner.
    /// </summary>
    internal static Matrix CreateImageMatrix( Rectangle imageBounds, double rotationAngle )
    {
      double left = imageBounds.Left + ( imageBounds.Width / 2 );
      double top = -( imageBounds.Top + ( imageBounds.Height / 2 ) );

      return Matrix.CreateCenteredTransform( imageBounds.Width,
                                             imageBounds.Height,
                                             rotationAngle,
                                             left,
                                             top );
    }

    /// <summary>
    /// The four points may come in any order. The result is their envelope as (left, bottom, width,
    /// height) with Y up, so width and height are never negative.
    /// </summary>
    internal static PdfRectangle GetTransformedBounds( Point point1, Point point2, Point point3, Point point4 )
    {
      double left = Math.Min( Math.Min( point1.X, point2.X ), Math.Min( point3.X, point4.X ) );
      double right = Math.Max( Math.Max( point1.X, point2.X ), Math.Max( point3.X, point4.X ) );
      double bottom = Math.Min( Math.Min( point1.Y, point2.Y ), Math.Min( point3.Y, point4.Y ) );
      double top = Math.Max( Math.Max( point1.Y, point2.Y ), Math.Max( point3.Y, point4.Y ) );

      return new PdfRectangle( left, bottom, right - left, top - bottom );
    }

    /// <summary>
    /// Finds the offset that, passed to CreateTextMatrix with this text and style, puts the text's
    /// centre on the centre of the given characters. It lays the text out at Point.Origin and
    /// subtracts that layout's centre from the characters' centre. Y is subtracted the other way
    /// round because offsets grow downward while both centres are Y-up.
    /// </summary>
    internal static Point GetLoadedTextOffset( IEnumerable<PageCharacter> pageCharacters, Page page, string text, TextStyle textStyle )
    {
      if( pageCharacters == null )
        throw new ArgumentNullException( "pageCharacters" );
      if( page == null )
        throw new ArgumentNullException( "page" );
      if( string.IsNullOrEmpty( text ) )
        throw new ArgumentNullException( "text" );
      if( textStyle == null )
        throw new ArgumentNullException( "textStyle" );

      // Starting from Rectangle.Empty means a sequence with no characters leaves the union empty,
      // and it is then rejected below.
      Rectangle textBounds = Rectangle.Empty;
      foreach( PageCharacter character in pageCharacters )
      {
        textBounds = textBounds.Union( character.Bounds );
      }

      if( textBounds.IsEmpty )
        throw new ArgumentException( "The collection contains no characters.", "pageCharacters" );

      // Converts the centre of the union into the page's user space before it is compared with the
      // laid-out text.
      Point textCenter = new Point( textBounds.Left + ( textBounds.Width / 2 ), textBounds.Top + ( textBounds.Height / 2 ) ).ToUserSpace( page.UserSpace );
      double textWidth = CalculateTextWidth( text, textStyle );
      PdfRectangle textTransformBounds = CalculateTextBounds( Point.Origin, textWidth, textStyle );
      Point cropBoxTextCenter = new Point( textTransformBounds.Left + ( textTransformBounds.Width / 2 ), textTransformBounds.Bottom + ( textTransformBounds.Height / 2 ) );

      return new Point( textCenter.X - cropBoxTextCenter.X, cropBoxTextCenter.Y - textCenter.Y );
    }

    /// <summary>
    /// A coordinate transformer over the unit square from x 0 to 1 and y -1 to 0, going by the
    /// PdfRectangle arguments (left, bottom, width, height).
    /// </summary>
    internal static readonly PageCoordTransformer LocalSpace = new PageCoordTransformer( new PdfRectangle( 0.0, -1.0, 1.0, 1.0 ) );

    /// <summary>
    /// Recovers a top-left rectangle, in the Y-down convention CreateImageMatrix takes, from an
    /// image already placed on a page. The centre is the point (0.5, 0.5) of the image's unit
    /// square taken through its page transform in user space. The size is displaySize when given,
    /// else the image's own size. A centre of (60, -45) and a size of 100×50 give a top-left of
    /// (10, 20).
    /// </summary>
    internal static Rectangle GetLoadedImageBounds( Image image, IUserSpace userSpace, Size? displaySize = null )
    {
      if( image == null )
        throw new ArgumentNullException( "image" );
      if( userSpace == null )
        throw new ArgumentNullException( "userSpace" );

      Size size = ( displaySize != null ) ? displaySize.GetValueOrDefault() : image.Bounds.Size;
      Point center = image.PageTransform.ToUserSpace( userSpace ).Multiply( new Point( 0.5, 0.5 ) );

      return new Rectangle( new Point( center.X - ( size.Width / 2 ), -center.Y - ( size.Height / 2 ) ), size );
    }

    /// <summary>
    /// Succeeds only when the stream dictionary has a BBox that is an array of exactly four
    /// numbers, read as left, bottom, right, top. Anything else returns false and leaves bBox as
    /// PdfRectangle.Empty.
    /// </summary>
    internal static bool TryGetBBox( XObject xObject, out PdfRectangle bBox )
    {
      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      bBox = PdfRectangle.Empty;
      IToken token;
      ArrayToken bBoxArray;

      if( xObject.StreamToken.StreamDictionary.TryGetValue( NameToken.BBox, out token ) && ( ( bBoxArray = token as ArrayToken ) != null ) && ( bBoxArray.Length == 4 ) && bBoxArray.Data.All( item => item is NumberToken ) )
      {
        double left, bottom, right, top;
        left = ( ( NumberToken )bBoxArray.Data[0] ).Data;
        bottom = ( ( NumberToken )bBoxArray.Data[1] ).Data;
        right = ( ( NumberToken )bBoxArray.Data[2] ).Data;
        top = ( ( NumberToken )bBoxArray.Data[3] ).Data;

        bBox = new PdfRectangle( left, bottom, right - left, top - bottom );
        return true;
      }

      return false;
    }

    /// <summary>
    /// Returns false with empty bounds when the XObject has no usable BBox. placementMatrix is
    /// checked for null only once a BBox has been found.
    /// </summary>
    internal static bool TryGetBounds( XObject xObject, Matrix placementMatrix, IPageSpace pageSpace, out Rectangle bounds )
    {
      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      PdfRectangle bBox;

      if( !TryGetBBox( xObject, out bBox ) )
      {
        bounds = Rectangle.Empty;
        return false;
      }

      return TryGetBounds( bBox, placementMatrix, pageSpace, out bounds );
    }

    /// <summary>
    /// Pushes the four BBox corners through placementMatrix, takes their envelope and converts it
    /// to page space. An empty BBox returns false with Rectangle.Empty.
    /// </summary>
    internal static bool TryGetBounds( PdfRectangle bBox, Matrix placementMatrix, IPageSpace pageSpace, out Rectangle bounds )
    {
      if( placementMatrix == null )
        throw new ArgumentNullException( "placementMatrix" );

      bounds = Rectangle.Empty;

      if( bBox.IsEmpty )
        return false;

      var bBoxBounds = GetTransformedBounds( placementMatrix.Multiply( bBox.BottomLeft ),
                                             placementMatrix.Multiply( bBox.BottomRight ),
                                             placementMatrix.Multiply( bBox.TopLeft ),
                                             placementMatrix.Multiply( bBox.TopRight ) );
      bounds = bBoxBounds.ToPageSpace( pageSpace );

      return true;
    }

    /// <summary>
    /// Finds the offset that starts the text's baseline at baseline. With a zero offset the matrix
    /// sends the text-space point (0, TextRise) somewhere, and shifting by the difference moves
    /// that point onto baseline, with Y reversed for the downward offset convention.
    /// CalculateTextWidth rejects null or empty text and a null style.
    /// </summary>
    internal static Point GetTextOffsetFromBaseline( Point baseline, string text, TextStyle textStyle )
    {
      double textWidth = CalculateTextWidth( text, textStyle );
      Matrix matrix = CreateTextMatrix( Point.Origin, textWidth, textStyle );
      Point originPointRise = matrix.Multiply( new Point( 0.0, textStyle.TextRise ) );
      return new Point( baseline.X - originPointRise.X, originPointRise.Y - baseline.Y );
    }
  }
}
