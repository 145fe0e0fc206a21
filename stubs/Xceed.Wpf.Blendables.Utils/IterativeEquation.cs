/*
 * STAND-IN for the maker's Blendables animation equations (Xceed.Wpf.Blendables.Windows.Media.Animation:
 * IterativeEquation<T>, PennerEquations), not among the parts: an equation gives the value at a time of a
 * change from one value to another over a duration; Linear moves at a constant rate.
 */
using System;

namespace Xceed.Wpf.Blendables.Windows.Media.Animation
{
  public delegate T IterativeEquationDelegate<T>( TimeSpan currentTime, T from, T to, TimeSpan duration );

  public class IterativeEquation<T>
  {
    public IterativeEquation( IterativeEquationDelegate<T> equation )
    {
      _equation = equation;
    }

    public T Evaluate( TimeSpan currentTime, T from, T to, TimeSpan duration )
    {
      return _equation( currentTime, from, to, duration );
    }

    private readonly IterativeEquationDelegate<T> _equation;
  }

  public static class PennerEquations
  {
    public static readonly IterativeEquation<double> Linear = new IterativeEquation<double>(
      ( t, b, c, d ) => ( d.Ticks == 0 ) ? c : b + ( c - b ) * t.TotalSeconds / d.TotalSeconds );
  }
}
