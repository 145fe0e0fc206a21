/*
 * STAND-IN for the maker's Blendables math helpers (Xceed.Wpf.Blendables.Utils.MathUtils), not among the parts:
 * the angle conversions callers use.
 */
using System;

namespace Xceed.Wpf.Blendables.Utils
{
  public static class MathUtils
  {
    public static double DegreesToRadians( double degrees )
    {
      return degrees * Math.PI / 180d;
    }

    public static double RadiansToDegrees( double radians )
    {
      return radians * 180d / Math.PI;
    }
  }
}
