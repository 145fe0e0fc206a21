/*
 * Represents the operandless n operator through a single shared Instance. ToString yields "n", and
 * Accept calls VisitPathNoStrokeNoFillOperator.
 */
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Ends the path object without stroking or filling it.
    /// </summary>
    internal sealed class PathNoStrokeNoFillOperator : PageContentOperator
    {
        private PathNoStrokeNoFillOperator()
        {
        }

        internal static readonly PathNoStrokeNoFillOperator Instance = new PathNoStrokeNoFillOperator();

        public override string ToString()
        {
            return "n";
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitPathNoStrokeNoFillOperator( this );
        }
    }
}
