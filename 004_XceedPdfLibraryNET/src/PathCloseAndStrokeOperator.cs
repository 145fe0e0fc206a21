/*
 * Represents the operandless s operator. The private constructor leaves the static Instance as the
 * only object of this type. ToString yields "s", and Accept calls VisitPathCloseAndStrokeOperator.
 */
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Closes the current subpath (appending a straight line segment from the current point to the starting point of the subpath) and strokes the path.
    /// </summary>
    internal sealed class PathCloseAndStrokeOperator : PageContentOperator
    {
        private PathCloseAndStrokeOperator()
        {
        }

        /// <summary>
        /// Shared singleton, so every occurrence of s in a content stream can refer to this one
        /// object.
        /// </summary>
        internal static readonly PathCloseAndStrokeOperator Instance = new PathCloseAndStrokeOperator();

        public override string ToString()
        {
            return "s";
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitPathCloseAndStrokeOperator( this );
        }
    }
}
