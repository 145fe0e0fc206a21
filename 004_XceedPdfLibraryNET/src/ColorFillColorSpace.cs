/*
 * Holds the name of the color space selected for fill operations. It is built either from the
 * operands parsed out of a content stream or directly from a name. ToString writes it back as the
 * name followed by cs, and Accept hands the operator to the visitor's VisitColorFillColorSpace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Sets the current color space to use for filling (nonstroking operations).
    /// </summary>
    internal sealed class ColorFillColorSpace : PageContentOperator
    {
        /// <summary>
        /// Parsing constructor that needs exactly one operand, and that operand must be a
        /// NameToken. For example, the operand of "CS0 cs" gives ColorSpaceName CS0.
        /// </summary>
        internal ColorFillColorSpace( IList<IToken> parameters )
        {
            if( parameters == null )
                throw new ArgumentNullException( "parameters" );

            if( parameters.Count != 1 )
                throw new ArgumentException( "A cs ColorFillColorSpace should have 1, ex : CS0 cs.", "parameters" );

            NameToken nameParameter = parameters[ 0 ] as NameToken;
            if( nameParameter == null )
                throw new ArgumentException( "A cs ColorFillColorSpace should have a NameToken parameter.", "parameters" );

            ColorSpaceName = nameParameter.Data;
        }

        internal ColorFillColorSpace( string colorSpaceName )
        {
            // The null check comes first, so null raises ArgumentNullException while an empty
            // string raises ArgumentException.
            if( colorSpaceName == null )
                throw new ArgumentNullException( "colorSpaceName" );

            if( string.IsNullOrEmpty( colorSpaceName ) )
                throw new ArgumentException( "The color space name must be non-empty", "colorSpaceName" );

            ColorSpaceName = colorSpaceName;
        }

        internal string ColorSpaceName { get; }

        public override string ToString()
        {
            // Serializes as the stored name, a space and the cs operator.
            return ColorSpaceName + " cs";
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitColorFillColorSpace( this );
        }
    }
}
