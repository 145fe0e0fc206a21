/*
 * Represents the j operator, which sets the line join style. It is parsed from one numeric operand
 * or built from a LineJoinStyle value. ToString writes the style followed by j, and Accept calls
 * VisitPathLineJoinStyleOperator.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Sets the shape to be used at the corners of paths that are stroked.
    /// </summary>
    internal sealed class PathLineJoinStyleOperator : PageContentOperator
    {
        internal PathLineJoinStyleOperator( IList<IToken> parameters )
        {
            // Exactly one operand is required. A null list raises the same InvalidDataException as
            // a wrong count.
            if( ( parameters == null ) || ( parameters.Count != 1 ) )
                throw new InvalidDataException( "A j PathLineJoinStyleOperator must have 1 parameter, ex : 1 j." );

            NumberToken numberParameter = parameters[ 0 ] as NumberToken;
            if( numberParameter == null )
                throw new InvalidDataException( "A j PathLineJoinStyleOperator must contain a NumberToken for the lineJoin." );

            double lineJoin = numberParameter.Data;

            // The operand is compared exactly as a double: 0, 1 and 2 map to Miter, Round and
            // Bevel. Any other value, such as 0.5 or 3, raises InvalidDataException.
            if( lineJoin == 0 )
                this.LineJoinStyle = LineJoinStyle.Miter;
            else if( lineJoin == 1 )
                this.LineJoinStyle = LineJoinStyle.Round;
            else if( lineJoin == 2 )
                this.LineJoinStyle = LineJoinStyle.Bevel;
            else
                throw new InvalidDataException( "A j PathLineJoinStyleOperator must have a value of 0, 1 or 2 for the lineJoin style." );
        }

        /// <summary>
        /// Takes the style directly, with no range check.
        /// </summary>
        internal PathLineJoinStyleOperator( LineJoinStyle lineJoinStyle )
        {
            this.LineJoinStyle = lineJoinStyle;
        }

        internal LineJoinStyle LineJoinStyle { get; }

        public override string ToString()
        {
            // Formatting an enum writes the member name, so Bevel gives "Bevel j".
            return string.Format( "{0} {1}", LineJoinStyle, "j" );
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitPathLineJoinStyleOperator( this );
        }
    }
}
