/*
 * Represents the fill-then-stroke operators B and B*, distinguished only by filling rule. Two
 * shared instances are the only objects of this type because the constructor is private. Create
 * chooses one by rule, and ToString writes the matching uppercase operator.
 */
using System;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Fills and then strokes the path using the nonzero winding number rule or the even-odd rule to determine the region to fill.
    /// </summary>
    internal sealed class PathFillAndStrokeOperator : PageContentOperator
    {
        private PathFillAndStrokeOperator( FillingRule fillingRule )
        {
            this.FillingRule = fillingRule;
        }

        internal FillingRule FillingRule { get; }

        internal static readonly PathFillAndStrokeOperator NonZeroWindingNumber = new PathFillAndStrokeOperator( FillingRule.NonZeroWindingNumber );
        internal static readonly PathFillAndStrokeOperator EvenOdd = new PathFillAndStrokeOperator( FillingRule.EvenOdd );

        public override string ToString()
        {
            // EvenOdd writes B*, and every other rule writes B.
            if( this.FillingRule == FillingRule.EvenOdd )
                return "B*";

            return "B";
        }

        /// <summary>
        /// Returns the shared instance for the rule instead of allocating a new one. Any rule other
        /// than the two handled cases raises NotSupportedException.
        /// </summary>
        internal static PathFillAndStrokeOperator Create( FillingRule fillingRule )
        {
            switch( fillingRule )
            {
                case FillingRule.NonZeroWindingNumber:
                    return NonZeroWindingNumber;

                case FillingRule.EvenOdd:
                    return EvenOdd;

                default:
                    throw new NotSupportedException();
            }
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitPathFillAndStrokeOperator( this );
        }
    }
}
