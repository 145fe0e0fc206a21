/*
 * Immutable margins for the four sides of a page, each checked when built to be zero or more and
 * finite. The shorter constructors fill all four sides from one or two lengths, and each Set
 * method returns a new copy with one side changed, so every instance passes the same validation.
 * Horizontal and Vertical are the sums of opposite sides, and equality compares the four sides
 * exactly.
 */
using System;
using System.Globalization;

namespace Xceed.PdfLibrary.NET
{
  [Serializable]
  public readonly struct Margins : IEquatable<Margins>
  {
    public static Margins Empty
    {
      get
      {
        return new Margins( 0.0 );
      }
    }

    /// <summary>
    /// All four sides are 28; this one is internal, unlike Empty.
    /// </summary>
    internal static Margins Default
    {
      get
      {
        return new Margins( Page.DefaultMargin );
      }
    }

    public Margins( double uniformLength )
      : this( uniformLength, uniformLength, uniformLength, uniformLength )
    {
    }

    /// <summary>
    /// horizontal sets left and right, and vertical sets top and bottom. Margins(10, 5) is left 10,
    /// top 5, right 10, bottom 5, so Horizontal is 20 and Vertical is 10.
    /// </summary>
    public Margins( double horizontal, double vertical )
      : this( horizontal, vertical, horizontal, vertical )
    {
    }

    public Margins( double left, double top, double right, double bottom )
    {
      ValidateMargin( left, "left" );
      ValidateMargin( top, "top" );
      ValidateMargin( right, "right" );
      ValidateMargin( bottom, "bottom" );

      Left = left;
      Top = top;
      Right = right;
      Bottom = bottom;
    }

    public double Bottom
    {
      get;
    }

    public double Left
    {
      get;
    }

    public double Right
    {
      get;
    }

    public double Top
    {
      get;
    }

    public double Horizontal
    {
      get
      {
        return Left + Right;
      }
    }

    public double Vertical
    {
      get
      {
        return Top + Bottom;
      }
    }

    public static bool operator ==( Margins margin1, Margins margin2 )
    {
      return Equals( margin1, margin2 );
    }

    public static bool operator !=( Margins margin1, Margins margin2 )
    {
      return ! ( margin1 == margin2 );
    }

    /// <summary>
    /// Uses exact double comparison. Validation rules out NaN, so equal sides always compare equal.
    /// </summary>
    public static bool Equals( Margins margin1, Margins margin2 )
    {
      return ( margin1.Left == margin2.Left ) &&
        ( margin1.Top == margin2.Top ) &&
        ( margin1.Right == margin2.Right ) &&
        ( margin1.Bottom == margin2.Bottom );
    }

    public bool Equals( Margins other )
    {
      return Equals( this, other );
    }

    public override bool Equals( object obj )
    {
      if( obj is Margins )
        return Equals( this, ( Margins )obj );

      return false;
    }

    /// <summary>
    /// Mixes the sides in left, top, right, bottom order with a multiply-by-31-and-add step.
    /// unchecked lets the product wrap instead of throwing.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = 17;
      hash = unchecked( hash * 31 + Left.GetHashCode() );
      hash = unchecked( hash * 31 + Top.GetHashCode() );
      hash = unchecked( hash * 31 + Right.GetHashCode() );
      hash = unchecked( hash * 31 + Bottom.GetHashCode() );

      return hash;
    }

    /// <summary>
    /// Goes through the full constructor, so a negative or non-finite value throws here just as it
    /// would when building new margins.
    /// </summary>
    public Margins SetLeft( double value )
    {
      return new Margins( value, Top, Right, Bottom );
    }

    public Margins SetTop( double value )
    {
      return new Margins( Left, value, Right, Bottom );
    }

    public Margins SetRight( double value )
    {
      return new Margins( Left, Top, value, Bottom );
    }

    public Margins SetBottom( double value )
    {
      return new Margins( Left, Top, Right, value );
    }

    /// <summary>
    /// Invariant culture keeps the decimal separator a period whatever the thread culture, for
    /// example "1.5, 0, 1.5, 0".
    /// </summary>
    public override string ToString()
    {
      return string.Format(
        CultureInfo.InvariantCulture,
        "{0}, {1}, {2}, {3}",
        Left,
        Top,
        Right,
        Bottom );
    }

    /// <summary>
    /// The first check already catches negative infinity as a negative value, so the second only
    /// needs positive infinity and NaN. Negative values raise ArgumentOutOfRangeException and
    /// non-finite ones raise ArgumentException.
    /// </summary>
    static void ValidateMargin( double value, string paramName )
    {
      if( value < 0.0 )
        throw new ArgumentOutOfRangeException( paramName, "The margin must be non-negative." );

      if( Double.IsPositiveInfinity( value ) || Double.IsNaN( value ) )
        throw new ArgumentException( "The margin must be finite.", paramName );
    }
  }
}
