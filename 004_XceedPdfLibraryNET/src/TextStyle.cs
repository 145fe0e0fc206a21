/*
 * Immutable set of text drawing settings: font and size, stroke pen and fill brush, character and
 * word spacing, horizontal scaling, leading, rotation, rise and knockout. Instances start from
 * GetDefault, WithFont or WithFontAndBrush. Each Set method returns a style that differs in one
 * value, and all of them funnel into ReturnSameOrCreateNew, which hands back the same instance
 * when nothing would change. HasExplicitLeading records whether SetLeading was used, and the other
 * Set methods carry it over unchanged.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public sealed class TextStyle : IEquatable<TextStyle>
  {
    private TextStyle( Font font, double fontSize, Pen pen, Brush brush,
      double characterSpacing, double wordSpacing, double horizontalScaling,
      double leading, double rotationAngle, double textRise, bool textKnockout, bool hasExplicitLeading = false)
    {
      // Only the font and the font size are validated. A Set call passing a null font reaches this
      // check whenever a new instance is built.
      if( font == null )
        throw new ArgumentNullException( "font" );

      // Only NaN and infinite sizes are rejected here.
      if( double.IsNaN( fontSize ) || double.IsInfinity( fontSize ) )
        throw new ArgumentException( "The font size must be finite.", "fontSize" );

      this.Brush = brush;
      this.CharacterSpacing = characterSpacing;
      this.Font = font;
      this.FontSize = fontSize;
      this.HorizontalScaling = horizontalScaling;
      this.Leading = leading;
      this.Pen = pen;
      this.RotationAngle = rotationAngle;
      this.TextKnockout = textKnockout;
      this.TextRise = textRise;
      this.WordSpacing = wordSpacing;
      this.HasExplicitLeading = hasExplicitLeading;
    }

    public Brush Brush
    {
      get;
    }

    public double CharacterSpacing
    {
      get;
    }

    public Font Font
    {
      get;
    }

    public double FontSize
    {
      get;
    }

    public double HorizontalScaling
    {
      get;
    }

    public double Leading
    {
      get;
    }

    public Pen Pen
    {
      get;
    }

    public double RotationAngle
    {
      get;
    }

    public double TextRise
    {
      get;
    }

    public double WordSpacing
    {
      get;
    }

    internal bool HasExplicitLeading
    {
      get;
    }

    internal bool TextKnockout
    {
      get;
    }

    public static TextStyle GetDefault( PdfDocument document )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      // Times Roman at 11 points, with the WithFont defaults below.
      const double DefaultFontSize = 11;
      var font = document.Fonts.GetStandardFont( StandardFontType.TimesRoman );
      return TextStyle.WithFont( font, DefaultFontSize );
    }

    public static TextStyle WithFont( Font font, double fontSize )
    {
      // Defaults to a black brush and a null pen.
      return TextStyle.WithFontAndBrush( font, fontSize, null, Brushes.Black );
    }

    public static TextStyle WithFontAndBrush( Font font, double fontSize, Brush brush )
    {
      return TextStyle.WithFontAndBrush( font, fontSize, null, brush );
    }

    public static TextStyle WithFontAndBrush( Font font, double fontSize, Pen pen, Brush brush )
    {
      // Starting values are: no extra character or word spacing, horizontal scaling 100, leading
      // equal to the font size, no rotation or rise, knockout on, and leading marked as not
      // explicit. For a size of 12, the leading is 12.
      return new TextStyle( font, fontSize, pen, brush, 0, 0, 100, fontSize, 0, 0, true, false );
    }

    public static bool operator ==( TextStyle textStyle1, TextStyle textStyle2 )
    {
      return TextStyle.Equals( textStyle1, textStyle2 );
    }

    public static bool operator !=( TextStyle textStyle1, TextStyle textStyle2 )
    {
      return !( textStyle1 == textStyle2 );
    }

    public static bool Equals( TextStyle textStyle1, TextStyle textStyle2 )
    {
      // The reference check covers both the same instance and two nulls; the object casts below
      // keep this type's == operator from being called again.
      if( object.ReferenceEquals( textStyle1, textStyle2 ) )
        return true;

      if( ( (object)textStyle1 == null ) || ( (object)textStyle2 == null ) )
        return false;

      // Font, Pen and Brush are compared with their own == operators. HasExplicitLeading is not
      // compared, so two styles that differ only in it are equal and hash alike.
      return
          ( textStyle1.FontSize == textStyle2.FontSize ) &&
          ( textStyle1.Font == textStyle2.Font ) &&
          ( textStyle1.Pen == textStyle2.Pen ) &&
          ( textStyle1.Brush == textStyle2.Brush ) &&
          ( textStyle1.Leading == textStyle2.Leading ) &&
          ( textStyle1.CharacterSpacing == textStyle2.CharacterSpacing ) &&
          ( textStyle1.WordSpacing == textStyle2.WordSpacing ) &&
          ( textStyle1.HorizontalScaling == textStyle2.HorizontalScaling ) &&
          ( textStyle1.TextRise == textStyle2.TextRise ) &&
          ( textStyle1.RotationAngle == textStyle2.RotationAngle ) &&
          ( textStyle1.TextKnockout == textStyle2.TextKnockout );
    }

    public bool Equals( TextStyle other )
    {
      return TextStyle.Equals( this, other );
    }

    public override bool Equals( object obj )
    {
      var textStyle = obj as TextStyle;
      return ( (object)textStyle != null ) && TextStyle.Equals( this, textStyle );
    }

    public override int GetHashCode()
    {
      // The hash combines the same eleven values as Equals in a 17/31 scheme, with a null pen,
      // brush or font contributing 0; unchecked lets the multiplications wrap.
      unchecked
      {
        int hash = 17;
        hash = ( 31 * hash ) + ( ( this.Brush == null ) ? 0 : this.Brush.GetHashCode() );
        hash = ( 31 * hash ) + this.CharacterSpacing.GetHashCode();
        hash = ( 31 * hash ) + ( ( this.Font == null ) ? 0 : this.Font.GetHashCode() );
        hash = ( 31 * hash ) + this.FontSize.GetHashCode();
        hash = ( 31 * hash ) + this.HorizontalScaling.GetHashCode();
        hash = ( 31 * hash ) + this.Leading.GetHashCode();
        hash = ( 31 * hash ) + ( ( this.Pen == null ) ? 0 : this.Pen.GetHashCode() );
        hash = ( 31 * hash ) + this.RotationAngle.GetHashCode();
        hash = ( 31 * hash ) + this.TextKnockout.GetHashCode();
        hash = ( 31 * hash ) + this.TextRise.GetHashCode();
        hash = ( 31 * hash ) + this.WordSpacing.GetHashCode();

        return hash;
      }
    }

    /// <summary>
    /// Every pen and brush change goes through SetPenAndBrush, which keeps whichever of the two is
    /// not being set.
    /// </summary>
    public TextStyle SetBrush( Brush brush )
    {
      return this.SetPenAndBrush( this.Pen, brush );
    }

    public TextStyle SetCharacterSpacing( double value )
    {
      return this.ReturnSameOrCreateNew(
        brush: this.Brush,
        characterSpacing: value,
        font: this.Font,
        fontSize: this.FontSize,
        horizontalScaling: this.HorizontalScaling,
        leading: this.Leading,
        pen: this.Pen,
        rotationAngle: this.RotationAngle,
        textKnockout: this.TextKnockout,
        textRise: this.TextRise,
        wordSpacing: this.WordSpacing );
    }

    /// <summary>
    /// SetFont leaves Leading unchanged even when the size changes, unlike SetFontSize.
    /// </summary>
    public TextStyle SetFont( Font value )
    {
      return this.SetFont( value, this.FontSize );
    }

    public TextStyle SetFont( Font font, double fontSize )
    {
      return this.ReturnSameOrCreateNew(
        brush: this.Brush,
        characterSpacing: this.CharacterSpacing,
        font: font,
        fontSize: fontSize,
        horizontalScaling: this.HorizontalScaling,
        leading: this.Leading,
        pen: this.Pen,
        rotationAngle: this.RotationAngle,
        textKnockout: this.TextKnockout,
        textRise: this.TextRise,
        wordSpacing: this.WordSpacing );
    }

    public TextStyle SetFontSize( double value )
    {
      // Leading follows the size only while it still equals the old size. At size 11 with leading
      // 11, SetFontSize(14) gives leading 14, while a leading of 13 stays 13.
      var leading = ( this.Leading == this.FontSize ) ? value : this.Leading;

      // SetLeadingCore runs on the result of SetFont, so the new size is kept, and it passes the
      // current explicit-leading flag through unchanged.
      return this.SetFont( this.Font, value )
        .SetLeadingCore( leading, hasExplicitLeading: this.HasExplicitLeading );
    }

    public TextStyle SetHorizontalScaling( double value )
    {
      return this.ReturnSameOrCreateNew(
        brush: this.Brush,
        characterSpacing: this.CharacterSpacing,
        font: this.Font,
        fontSize: this.FontSize,
        horizontalScaling: value,
        leading: this.Leading,
        pen: this.Pen,
        rotationAngle: this.RotationAngle,
        textKnockout: this.TextKnockout,
        textRise: this.TextRise,
        wordSpacing: this.WordSpacing );
    }

    public TextStyle SetLeading( double value )
    {
      // Marks leading as explicit. ReturnSameOrCreateNew also compares this flag, so setting the
      // current leading value on a style whose leading was implicit still yields a new instance.
      return this.SetLeadingCore( value, hasExplicitLeading: true );
    }

    public TextStyle SetPen( Pen pen )
    {
      return this.SetPenAndBrush( pen, this.Brush );
    }

    public TextStyle SetRotationAngle( double value )
    {
      // Normalize the rotation angle having the angle between [0, 360) without changing the effective angle.
      value = MathUtils.NormalizeRotationAngle( value );

      // Because the angle is normalized before the comparison, an input equivalent to the current
      // angle returns this instance.
      return this.ReturnSameOrCreateNew(
        brush: this.Brush,
        characterSpacing: this.CharacterSpacing,
        font: this.Font,
        fontSize: this.FontSize,
        horizontalScaling: this.HorizontalScaling,
        leading: this.Leading,
        pen: this.Pen,
        rotationAngle: value,
        textKnockout: this.TextKnockout,
        textRise: this.TextRise,
        wordSpacing: this.WordSpacing );
    }

    public TextStyle SetTextRise( double value )
    {
      return this.ReturnSameOrCreateNew(
        brush: this.Brush,
        characterSpacing: this.CharacterSpacing,
        font: this.Font,
        fontSize: this.FontSize,
        horizontalScaling: this.HorizontalScaling,
        leading: this.Leading,
        pen: this.Pen,
        rotationAngle: this.RotationAngle,
        textKnockout: this.TextKnockout,
        textRise: value,
        wordSpacing: this.WordSpacing );
    }

    public TextStyle SetWordSpacing( double value )
    {
      return this.ReturnSameOrCreateNew(
        brush: this.Brush,
        characterSpacing: this.CharacterSpacing,
        font: this.Font,
        fontSize: this.FontSize,
        horizontalScaling: this.HorizontalScaling,
        leading: this.Leading,
        pen: this.Pen,
        rotationAngle: this.RotationAngle,
        textKnockout: this.TextKnockout,
        textRise: this.TextRise,
        wordSpacing: value );
    }

    internal TextStyle SetPenAndBrush( Pen pen, Brush brush )
    {
      return this.ReturnSameOrCreateNew(
        brush: brush,
        characterSpacing: this.CharacterSpacing,
        font: this.Font,
        fontSize: this.FontSize,
        horizontalScaling: this.HorizontalScaling,
        leading: this.Leading,
        pen: pen,
        rotationAngle: this.RotationAngle,
        textKnockout: this.TextKnockout,
        textRise: this.TextRise,
        wordSpacing: this.WordSpacing );
    }

    internal TextStyle SetTextKnockout( bool value )
    {
      return this.ReturnSameOrCreateNew(
        brush: this.Brush,
        characterSpacing: this.CharacterSpacing,
        font: this.Font,
        fontSize: this.FontSize,
        horizontalScaling: this.HorizontalScaling,
        leading: this.Leading,
        pen: this.Pen,
        rotationAngle: this.RotationAngle,
        textKnockout: value,
        textRise: this.TextRise,
        wordSpacing: this.WordSpacing );
    }

    private TextStyle SetLeadingCore( double value, bool hasExplicitLeading )
    {
      return this.ReturnSameOrCreateNew(
        brush: this.Brush,
        characterSpacing: this.CharacterSpacing,
        font: this.Font,
        fontSize: this.FontSize,
        horizontalScaling: this.HorizontalScaling,
        leading: value,
        pen: this.Pen,
        rotationAngle: this.RotationAngle,
        textKnockout: this.TextKnockout,
        textRise: this.TextRise,
        wordSpacing: this.WordSpacing,
        hasExplicitLeading: hasExplicitLeading );
    }

    private TextStyle ReturnSameOrCreateNew(
      Brush brush, double characterSpacing, Font font, double fontSize, double horizontalScaling,
      double leading, Pen pen, double rotationAngle,
      bool textKnockout, double textRise, double wordSpacing, bool? hasExplicitLeading = null )
    {
      // A null flag means keep the current one; only SetLeadingCore, used by SetLeading and
      // SetFontSize, passes an explicit value.
      bool newHasExplicitLeading = hasExplicitLeading ?? HasExplicitLeading;

      // When every value, including the explicit-leading flag, matches this instance, it is
      // returned as is. A Set call that changes nothing therefore allocates nothing and keeps
      // reference identity.
      if( ( this.FontSize == fontSize ) &&
          ( this.Font == font ) &&
          ( this.Pen == pen ) &&
          ( this.Brush == brush ) &&
          ( this.Leading == leading ) &&
          ( this.CharacterSpacing == characterSpacing ) &&
          ( this.WordSpacing == wordSpacing ) &&
          ( this.HorizontalScaling == horizontalScaling ) &&
          ( this.TextRise == textRise ) &&
          ( this.RotationAngle == rotationAngle ) &&
          ( this.TextKnockout == textKnockout ) &&
          HasExplicitLeading == newHasExplicitLeading)
        return this;

      // The constructor's argument order differs from this method's: it takes the font first, and
      // word spacing before horizontal scaling.
      return new TextStyle( font, fontSize, pen, brush, characterSpacing, wordSpacing, horizontalScaling, leading, rotationAngle, textRise, textKnockout, newHasExplicitLeading );
    }
  }
}
