/*
 * Represents the l operator, which appends a straight segment to the current path. It is parsed
 * from two numeric operands or built from a Point. ToString writes the point followed by l, and
 * Accept calls VisitPathLineToOperator.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Appends a straight line segment from the current point to the point (x, y).
    /// </summary>
    internal sealed class PathLineToOperator : PageContentOperator
    {
        internal PathLineToOperator( IList<IToken> parameters )
        {
            // Exactly two operands are required, x first and then y. A null list raises the same
            // InvalidDataException as a wrong count.
            if( ( parameters == null ) || ( parameters.Count != 2 ) )
                throw new InvalidDataException( "A m PathLineToOperator must have 2 parameters, ex : 100 200 l." );

            NumberToken x = parameters[ 0 ] as NumberToken;
            if( x == null )
                throw new InvalidDataException( "A m PathLineToOperator must contain a NumberToken for the x." );

            NumberToken y = parameters[ 1 ] as NumberToken;
            if( y == null )
                throw new InvalidDataException( "A m PathLineToOperator must contain a NumberToken for the y." );

            // For example, the operands of "100 200 l" give Position (100, 200).
            this.Position = new Point( x.Data, y.Data );
        }

        internal PathLineToOperator( Point position )
        {
            this.Position = position;
        }

        internal Point Position { get; }

        public override string ToString()
        {
            // The coordinate text comes from the ToString of Point.
            return string.Format( "{0} {1}", Position, "l" );
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitPathLineToOperator( this );
        }
    }
}
