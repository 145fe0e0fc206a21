/*
 * Represents the fill operators f and f*, which select the nonzero winding number rule or the
 * even-odd rule. Two shared instances are the only objects of this type because the constructor is
 * private. Create chooses one by rule, and ToString writes the matching operator.
 */
using System;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Fills the path using the nonzero winding number rule or the even-odd rule to determine the region to fill.
    /// Any subpaths that is open is implicitly closed before being filled.
    /// </summary>
    internal sealed class PathFillOperator : PageContentOperator
    {
        private PathFillOperator( FillingRule fillingRule )
        {
            this.FillingRule = fillingRule;
        }

        internal FillingRule FillingRule { get; }

        internal static readonly PathFillOperator NonZeroWindingNumber = new PathFillOperator( FillingRule.NonZeroWindingNumber );
        internal static readonly PathFillOperator EvenOdd = new PathFillOperator( FillingRule.EvenOdd );

        public override string ToString()
        {
            // EvenOdd writes f*, and every other rule writes f.
            if( this.FillingRule == FillingRule.EvenOdd )
                return "f*";

            return "f";
        }

        /// <summary>
        /// Returns the shared instance for the rule instead of allocating a new one. Any rule other
        /// than the two handled cases raises NotSupportedException.
        /// </summary>
        internal static PathFillOperator Create( FillingRule fillingRule )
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
            visitor.VisitPathFillOperator( this );
        }
    }
}
