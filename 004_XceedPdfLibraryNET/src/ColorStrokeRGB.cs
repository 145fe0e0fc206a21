/*
 * Represents the RG instruction that sets the stroking colour from three device RGB numbers, as in
 * 0.8 0.6 1 RG. Parsed tokens and plain doubles both go through
 * DeviceRGBColorSpace.ColorFromParameters into a Color. Every constructor then reads the red,
 * green and blue components back from that Color, so the properties and Color agree. ToString
 * writes the components back as instruction text.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class ColorStrokeRGB : PageContentOperator
  {
    internal ColorStrokeRGB( System.Collections.Generic.IList<IToken> parameters )
    {
      if( parameters == null )
        throw new System.ArgumentNullException( "parameters" );

      if( parameters.Count != 3 )
        throw new System.ArgumentException( "A RG ColorStrokeRGB must have 3 parameters, ex : 0.8 0.6 1 RG.", "parameters" );

      // The count is checked first, so this sees exactly three tokens. Any non-number, such as a
      // name, rejects the whole instruction before a cast below can fail.
      if( !System.Linq.Enumerable.All<IToken>( parameters, p => p is NumberToken ) )
        throw new System.ArgumentException( "A RG ColorStrokeRGB must have 3 NumberToken parameters.", "parameters" );

      Color color = DeviceRGBColorSpace.ColorFromParameters( ( ( NumberToken )parameters[ 0 ] ).Data, ( ( NumberToken )parameters[ 1 ] ).Data, ( ( NumberToken )parameters[ 2 ] ).Data );

      double red;
      double green;
      double blue;
      // The stored components are the ones read back from the Color, not the raw token values.
      Color.GetRGBFromColor( color, out red, out green, out blue );

      this.Red = red;
      this.Green = green;
      this.Blue = blue;
      this.Color = color;
    }

    internal ColorStrokeRGB( double red, double green, double blue )
      : this( DeviceRGBColorSpace.ColorFromParameters( red, green, blue ) )
    {
    }

    internal ColorStrokeRGB( Color color )
    {
      double red;
      double green;
      double blue;
      Color.GetRGBFromColor( color, out red, out green, out blue );

      this.Red = red;
      this.Green = green;
      this.Blue = blue;
      this.Color = color;
    }

    internal double Red
    {
      get;
    }

    internal double Green
    {
      get;
    }

    internal double Blue
    {
      get;
    }

    internal Color Color
    {
      get;
    }

    public override string ToString()
    {
      return string.Format( "{0} {1} {2} {3}", this.Red, this.Green, this.Blue, "RG" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitColorStrokeRGB( this );
    }
  }
}
