/*
 * Holds the name of the color space selected for stroking operations. It is built either from one
 * parsed NameToken operand or directly from a non-empty name. ToString writes it back as the name
 * followed by CS, and Accept hands the operator to the visitor's VisitColorStrokeColorSpace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Sets the current color space to use for stroking operations.
    /// </summary>
    internal sealed class ColorStrokeColorSpace : PageContentOperator
    {
        /// <summary>
        /// Parsing constructor that needs exactly one operand, and that operand must be a
        /// NameToken. For example, the operand of "CS0 CS" gives ColorSpaceName CS0.
        /// </summary>
        internal ColorStrokeColorSpace( IList<IToken> parameters )
        {
            if( parameters == null )
                throw new ArgumentNullException( "parameters" );

            if( parameters.Count != 1 )
                throw new ArgumentException( "A CS ColorStrokeColorSpace should have 1, ex : CS0 CS.", "parameters" );

            NameToken nameParameter = parameters[ 0 ] as NameToken;
            if( nameParameter == null )
                throw new ArgumentException( "A CS ColorStrokeColorSpace should have a NameToken parameter.", "parameters" );

            ColorSpaceName = nameParameter.Data;
        }

        internal ColorStrokeColorSpace( string colorSpaceName )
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
            // Serializes as the stored name, a space and the uppercase CS operator, which
            // distinguishes it from the fill form cs.
            return ColorSpaceName + " CS";
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitColorStrokeColorSpace( this );
        }
    }
}
