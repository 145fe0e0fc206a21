/*
 * Represents a cubic Bézier segment whose second control point coincides with its end point, so
 * only the first control point and the end point are stored. It is built from four numeric tokens
 * or from two points, and ToString writes them followed by y.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PathBezierCurveWithStartControlPointOperator : PageContentOperator
  {
    internal PathBezierCurveWithStartControlPointOperator( IList<IToken> parameters )
    {
      // A null list or any count other than four throws InvalidDataException; tokens 0 and 1 give
      // Point1, tokens 2 and 3 give Point3.
      if( ( parameters == null ) || ( parameters.Count != 4 ) )
        throw new InvalidDataException( String.Format( "A {0} PathBezierCurveWithStartControlPointOperator must have 4 parameters, ex : 100 200 300 400 {0}.", "y" ) );

      this.Point1 = new Point( NumberToken.ReadNumber( parameters[ 0 ] ), NumberToken.ReadNumber( parameters[ 1 ] ) );
      this.Point3 = new Point( NumberToken.ReadNumber( parameters[ 2 ] ), NumberToken.ReadNumber( parameters[ 3 ] ) );
    }

    internal PathBezierCurveWithStartControlPointOperator( Point point1, Point point3 )
    {
      this.Point1 = point1;
      this.Point3 = point3;
    }

    internal Point Point1
    {
      get;
    }

    internal Point Point3
    {
      get;
    }

    public override String ToString()
    {
      return String.Format( "{0} {1} {2}", this.Point1, this.Point3, "y" );
    }

    [DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitPathBezierCurveWithStartControlPointOperator( this );
    }
  }
}
