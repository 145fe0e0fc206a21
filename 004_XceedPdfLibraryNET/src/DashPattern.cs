/*
 * Describes a line dash pattern as an array of dash and gap lengths plus a non-negative starting
 * phase, with value equality over both. The static Equals compares the phase first and then the
 * arrays element by element. The operators and both instance Equals overloads all route to it, and
 * GetHashCode folds the same values so equal patterns hash alike. Solid is the pattern with no
 * dashes.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  [Serializable]
  public readonly struct DashPattern : IEquatable<DashPattern>
  {
    internal DashPattern( double[] array, double phase )
    {
      if( array == null )
        throw new ArgumentNullException( "array" );

      if( phase < 0 )
        throw new ArgumentOutOfRangeException( "phase", phase, "The phase must be non-negative." );

      // The caller's array reference is stored as is, not copied.
      Array = array;
      Phase = phase;
    }

    public double[] Array
    {
      get;
    }

    public double Phase
    {
      get;
    }

    public static bool operator ==( DashPattern dash1, DashPattern dash2 )
    {
      // object.Equals boxes both values and ends in the overridden Equals(object), so it reaches
      // the static comparison below.
      return object.Equals( dash1, dash2 );
    }

    public static bool operator !=( DashPattern dash1, DashPattern dash2 )
    {
      return !( dash1 == dash2 );
    }

    public static bool Equals( DashPattern dash1, DashPattern dash2 )
    {
      if( dash1.Phase != dash2.Phase )
        return false;

      var array1 = dash1.Array;
      var array2 = dash2.Array;

      // The same array reference, including two nulls as in a default value, counts as equal
      // without looping.
      if( array1 == array2 )
        return true;
      if( array1 == null || array2 == null || array1.Length != array2.Length )
        return false;

      for( int i = 0; i < array1.Length; i++ )
      {
        if( array1[ i ] != array2[ i ] )
          return false;
      }

      return true;
    }

    public bool Equals( DashPattern other )
    {
      return Equals( this, other );
    }

    public override bool Equals( object obj )
    {
      if( obj is DashPattern )
      {
        var dash = (DashPattern)obj;
        return Equals( this, dash );
      }

      return false;
    }

    public override int GetHashCode()
    {
      // Combines the phase and each element in a 17/31 scheme; unchecked lets the multiplications
      // wrap instead of throwing.
      unchecked
      {
        int hash = 17;
        hash = ( 31 * hash ) + this.Phase.GetHashCode();

        var array = this.Array;
        if( array != null )
        {
          for( int i = 0; i < array.Length; ++i )
            hash = ( 31 * hash ) + array[ i ].GetHashCode();
        }
        return hash;
      }
    }

    public override string ToString()
    {
      // The "N" format in the invariant culture gives two decimals and comma grouping, so { 3, 2 }
      // with phase 0 prints "[3.00 2.00] 0".
      var arrayString = string.Join( " ", this.Array.Select( x => x.ToString( "N", CultureInfo.InvariantCulture ) ) );
      return "[" + arrayString + "] " + this.Phase.ToString( CultureInfo.InvariantCulture );
    }

    public static readonly DashPattern Solid = new DashPattern( new double[ 0 ], 0.0 );
  }
}
