/*
 * Represents the operandless h operator through a single shared Instance; ToString yields "h" and
 * Accept calls VisitPathCloseOperator.
 */
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Closes the current subpath by appending a straight line segment from the current point to the starting point of the subpath.
    /// </summary>
    internal sealed class PathCloseOperator : PageContentOperator
    {
        private PathCloseOperator()
        {
        }

        internal static readonly PathCloseOperator Instance = new PathCloseOperator();

        public override string ToString()
        {
            return "h";
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitPathCloseOperator( this );
        }
    }
}
