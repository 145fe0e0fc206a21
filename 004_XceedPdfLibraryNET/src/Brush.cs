/*
 * Pairs a paint with an opacity as an immutable fill brush. Every construction path rejects a null
 * paint and passes the opacity through GraphicsState.ValidateAlpha. SetPaint and SetOpacity return
 * the same instance when nothing changes and a new brush otherwise. Equality and hashing both
 * combine the paint and the opacity.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public sealed class Brush : IEquatable<Brush>
  {
    public static readonly Brush Default = new Brush( GraphicsState.DefaultPaint, 1.0 );

    public Paint Paint
    {
      get;
    }

    public double Opacity
    {
      get;
    }

    internal Brush( Paint paint, double opacity )
    {
      if( paint == null )
        throw new ArgumentNullException( "paint" );

      GraphicsState.ValidateAlpha( opacity );

      Paint = paint;
      Opacity = opacity;
    }

    public static Brush FromColor( Color color ) => new Brush( new RGBPaint( color ), 1.0 );

    public static Brush FromColor( Color color, double opacity ) => new Brush( new RGBPaint( color ), opacity );

    public static Brush FromPaint( Paint paint ) => new Brush( paint, 1.0 );

    public static Brush FromPaint( Paint paint, double opacity ) => new Brush( paint, opacity );

    public static bool operator ==( Brush brush1, Brush brush2 ) => Equals( brush1, brush2 );

    public static bool operator !=( Brush brush1, Brush brush2 ) => !Equals( brush1, brush2 );

    public static bool Equals( Brush brush1, Brush brush2 )
    {
      // The reference check makes two nulls equal, and after it a single null is unequal. Paint is
      // compared with the == operator available for Paint, so its meaning follows that type.
      if( ReferenceEquals( brush1, brush2 ) ) return true;
      if( ( brush1 is null ) || ( brush2 is null ) ) return false;
      return ( brush1.Paint == brush2.Paint ) && ( brush1.Opacity == brush2.Opacity );
    }

    public bool Equals( Brush other ) => Equals( this, other );

    public override bool Equals( object obj ) => obj is Brush other && Equals( this, other );

    /// <summary>
    /// Mixes the two hashes with seed 17 and multiplier 31. unchecked lets the products wrap
    /// instead of throwing if the build enables overflow checks.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        int hash = 17;

        hash = ( hash * 31 ) + this.Paint.GetHashCode();
        hash = ( hash * 31 ) + Opacity.GetHashCode();

        return hash;
      }
    }

    public Brush SetPaint( Paint value )
    {
      if( value == null )
        throw new ArgumentNullException( "value" );

      return ReturnSameOrCreateNew( value, this.Opacity );
    }

    public Brush SetOpacity( double value )
    {
      GraphicsState.ValidateAlpha( value );

      return ReturnSameOrCreateNew( this.Paint, value );
    }

    private Brush ReturnSameOrCreateNew( Paint paint, double opacity )
    {
      // Handing back this when both values already match avoids an allocation and keeps reference
      // identity for unchanged brushes. Callers validate the new value before reaching here.
      if( ( this.Paint == paint ) && ( this.Opacity == opacity ) )
        return this;

      return new Brush( paint, opacity );
    }
  }

}
