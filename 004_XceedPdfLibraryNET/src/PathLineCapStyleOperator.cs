/*
 * Represents the J operator, which sets the line cap style. It is parsed from one numeric operand
 * or built from a LineCapStyle value. ToString writes the style followed by J, and Accept calls
 * VisitPathLineCapStyleOperator.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Sets the shape to be used at the ends of open subpaths when they are stroked
    /// </summary>
    internal sealed class PathLineCapStyleOperator : PageContentOperator
    {
        internal PathLineCapStyleOperator( IList<IToken> parameters )
        {
            // Exactly one operand is required. A null list raises the same InvalidDataException as
            // a wrong count.
            if( ( parameters == null ) || ( parameters.Count != 1 ) )
                throw new InvalidDataException( "A J PathLineCapStyleOperator must have 1 parameter, ex : 1 J." );

            NumberToken numberParameter = parameters[ 0 ] as NumberToken;
            if( numberParameter == null )
                throw new InvalidDataException( "A J PathLineCapStyleOperator must contain a NumberToken for the lineCap." );

            double lineCap = numberParameter.Data;

            // The operand is compared exactly as a double: 0, 1 and 2 map to Butt, Round and
            // ProjectingSquare. A value such as 1.5 or 3 raises InvalidDataException.
            if( lineCap == 0 )
                this.LineCapStyle = LineCapStyle.Butt;
            else if( lineCap == 1 )
                this.LineCapStyle = LineCapStyle.Round;
            else if( lineCap == 2 )
                this.LineCapStyle = LineCapStyle.ProjectingSquare;
            else
                throw new InvalidDataException( "A J PathLineCapStyleOperator must have a value of 0, 1 or 2 for the lineCap style." );
        }

        /// <summary>
        /// Takes the style directly, with no range check.
        /// </summary>
        internal PathLineCapStyleOperator( LineCapStyle lineCapStyle )
        {
            this.LineCapStyle = lineCapStyle;
        }

        internal LineCapStyle LineCapStyle { get; }

        public override string ToString()
        {
            // Formatting an enum writes the member name, so Round gives "Round J".
            return string.Format( "{0} {1}", LineCapStyle, "J" );
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitPathLineCapStyleOperator( this );
        }
    }
}
