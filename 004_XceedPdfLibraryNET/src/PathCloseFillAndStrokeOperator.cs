/*
 * Represents the close-fill-and-stroke operators b and b*, which differ only in filling rule. Two
 * shared instances, one per rule, are the only objects of this type because the constructor is
 * private. Create picks between them, and ToString writes the operator that matches the rule.
 */
using System;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Closes the path, fills it and then strokes the path.
    /// </summary>
    internal sealed class PathCloseFillAndStrokeOperator : PageContentOperator
    {
        private PathCloseFillAndStrokeOperator( FillingRule fillingRule )
        {
            this.FillingRule = fillingRule;
        }

        internal FillingRule FillingRule { get; }

        internal static readonly PathCloseFillAndStrokeOperator NonZeroWindingNumber = new PathCloseFillAndStrokeOperator( FillingRule.NonZeroWindingNumber );
        internal static readonly PathCloseFillAndStrokeOperator EvenOdd = new PathCloseFillAndStrokeOperator( FillingRule.EvenOdd );

        public override string ToString()
        {
            // EvenOdd maps to b*, and any other rule, including NonZeroWindingNumber, writes b.
            if( this.FillingRule == FillingRule.EvenOdd )
                return "b*";

            return "b";
        }

        /// <summary>
        /// Returns one of the two shared instances rather than allocating a new one. Any
        /// FillingRule value other than the two handled cases raises NotSupportedException.
        /// </summary>
        internal static PathCloseFillAndStrokeOperator Create( FillingRule fillingRule )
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
            visitor.VisitPathCloseFillAndStrokeOperator( this );
        }
    }
}
