/*
 * Represents a cubic Bézier segment given with both control points and the end point, built either
 * from six numeric operand tokens or from three points. ToString writes the three points followed
 * by the operator name c, using Point's own text form, and Accept routes the object to the
 * visitor's matching method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PathBezierCurveWithDualControlPointOperator : PageContentOperator
  {
    internal PathBezierCurveWithDualControlPointOperator( IList<IToken> parameters )
    {
      // A null list or any count other than six throws InvalidDataException before any token is
      // read.
      if( ( parameters == null ) || ( parameters.Count != 6 ) )
        throw new InvalidDataException( String.Format( "A {0} PathBezierCurveWithDualControlPointOperator must have 6 parameters, ex : 100 200 300 400 500 600 {0}.", "c" ) );

      // Operands pair up in order: the first two give the first control point, the next two the
      // second, the last two the end point.
      this.Point1 = new Point( NumberToken.ReadNumber( parameters[ 0 ] ), NumberToken.ReadNumber( parameters[ 1 ] ) );
      this.Point2 = new Point( NumberToken.ReadNumber( parameters[ 2 ] ), NumberToken.ReadNumber( parameters[ 3 ] ) );
      this.Point3 = new Point( NumberToken.ReadNumber( parameters[ 4 ] ), NumberToken.ReadNumber( parameters[ 5 ] ) );
    }

    internal PathBezierCurveWithDualControlPointOperator( Point point1, Point point2, Point point3 )
    {
      this.Point1 = point1;
      this.Point2 = point2;
      this.Point3 = point3;
    }

    internal Point Point1
    {
      get;
    }

    internal Point Point2
    {
      get;
    }

    internal Point Point3
    {
      get;
    }

    public override String ToString()
    {
      return String.Format( "{0} {1} {2} {3}", this.Point1, this.Point2, this.Point3, "c" );
    }

    [DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitPathBezierCurveWithDualControlPointOperator( this );
    }
  }
}
