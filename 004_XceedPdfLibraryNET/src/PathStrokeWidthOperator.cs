/*
 * Represents the w operator, which sets the stroke line width. It is parsed from one numeric
 * operand or built from a double, and both constructors clamp negative widths to zero. ToString
 * writes the width followed by w.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Sets the line width in user space units to be used when stroking operations.
    /// </summary>
    internal sealed class PathStrokeWidthOperator : PageContentOperator
    {
        internal PathStrokeWidthOperator( IList<IToken> parameters )
        {
            // Exactly one operand is required. A null list raises the same InvalidDataException as
            // a wrong count.
            if( ( parameters == null ) || ( parameters.Count != 1 ) )
                throw new InvalidDataException( "A w PathStrokeWidthOperator must have 1 parameter, ex : 0.5 w." );

            NumberToken numberParameter = parameters[ 0 ] as NumberToken;
            if( numberParameter == null )
                throw new InvalidDataException( "A w PathStrokeWidthOperator must contain a NumberToken for the width." );

            // Negative values clamp to 0. For example, "-2 w" gives Width 0, while 0.5 stays 0.5.
            this.Width = Math.Max( 0, numberParameter.Data );
        }

        internal PathStrokeWidthOperator( double width )
        {
            // Uses the same clamping as the parsing constructor, so Width is never negative.
            this.Width = Math.Max( 0, width );
        }

        internal double Width { get; }

        public override string ToString()
        {
            return string.Format( "{0} {1}", Width, "w" );
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitPathStrokeWidthOperator( this );
        }
    }
}
