/*
 * STAND-IN for the maker's Blendables double helpers (Xceed.Wpf.Blendables.Utils.DoubleHelper), not among the
 * parts: the NaN test and the near-equality of two doubles (within a few units of the last place) callers use.
 */
using System;

namespace Xceed.Wpf.Blendables.Utils
{
  public static class DoubleHelper
  {
    public static bool IsNaN( double value )
    {
      return double.IsNaN( value );
    }

    public static bool AreVirtuallyEqual( double d1, double d2 )
    {
      if( d1 == d2 )
        return true;

      double tolerance = ( Math.Abs( d1 ) + Math.Abs( d2 ) + 10d ) * 2.2204460492503131e-016;
      double delta = d1 - d2;
      return ( -tolerance < delta ) && ( tolerance > delta );
    }
  }
}
