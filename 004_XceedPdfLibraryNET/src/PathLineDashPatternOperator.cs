/*
 * Represents the d operator, which sets the dash pattern used when stroking. It can be parsed from
 * two operands, a number array and a phase, or built from an existing DashPattern. ToString writes
 * the array, the phase and d, and Accept calls VisitPathLineDashPatternOperator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Sets the line dash pattern to use when stroking paths.
    /// </summary>
    internal sealed class PathLineDashPatternOperator : PageContentOperator
    {
        internal PathLineDashPatternOperator( IList<IToken> parameters )
        {
            // Exactly two operands are required. A null list is reported with the same
            // InvalidDataException as a wrong count.
            if( ( parameters == null ) || ( parameters.Count != 2 ) )
                throw new InvalidDataException( "A d PathLineDashPatternOperator must have 2 parameters, ex : [2 1] 0 d." );

            ArrayToken arrayParameter = parameters[ 0 ] as ArrayToken;
            // Every element of the array must be a NumberToken. An empty array passes this check
            // because All is true on an empty sequence.
            if( ( arrayParameter == null ) || !arrayParameter.Data.All( data => data is NumberToken ) )
                throw new InvalidDataException( "A d PathLineDashPatternOperator must contain an ArrayToken of NumberToken for the first parameter." );

            NumberToken phaseParameter = parameters[ 1 ] as NumberToken;
            if( phaseParameter == null )
                throw new InvalidDataException( "A d PathLineDashPatternOperator must contain a NumberToken for the second parameter." );

            // For example, the operands of "[2 1] 0 d" become the dash array {2, 1} with phase 0.
            this.Pattern = new DashPattern( arrayParameter.Data.Select( p => ( ( NumberToken )p ).Data ).ToArray(), phaseParameter.Data );
        }

        /// <summary>
        /// Stores the given pattern as is, with no validation.
        /// </summary>
        internal PathLineDashPatternOperator( DashPattern pattern )
        {
            this.Pattern = pattern;
        }

        internal DashPattern Pattern { get; }

        public override string ToString()
        {
            // The array part is rendered by the ToString of Pattern.Array.
            return string.Format( "{0} {1} {2}", Pattern.Array, Pattern.Phase, "d" );
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitPathLineDashPatternOperator( this );
        }
    }
}
