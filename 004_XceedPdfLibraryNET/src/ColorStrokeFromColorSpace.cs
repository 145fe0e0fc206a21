/*
 * Defines the stroke-color operators SC and SCN. Each takes a non-null operand list and keeps a
 * read-only copy of the tokens without checking their count or types. ToString joins the token
 * strings with spaces and appends the operator name, and Accept hands the operator to the matching
 * visitor method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Same as sc except that it applies to stroking operations using stroking color space.
    /// </summary>
    internal sealed class ColorStrokeFromColorSpace : PageContentOperator
    {
        internal ColorStrokeFromColorSpace( IList<IToken> parameters )
        {
            if( parameters == null )
                throw new ArgumentNullException( "parameters" );

            // Copying into a new read-only list keeps the stored operands fixed even if the
            // caller's list changes later.
            this.Tokens = parameters.ToList().AsReadOnly();
        }

        internal IList<IToken> Tokens { get; }

        public override string ToString()
        {
            var pParams = this.Tokens.Select( p => p.ToString() );
            // An empty token list yields " SC", with a leading space, because string.Join returns
            // an empty string.
            return string.Join( " ", pParams ) + " SC";
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitColorStrokeFromColorSpace( this );
        }
    }

    /// <summary>
    /// Same as SC but also supports Pattern, Separation, DeviceN and ICCBased color spaces.
    /// </summary>
    internal sealed class ColorStrokeFromColorSpaceComplex : PageContentOperator
    {
        internal ColorStrokeFromColorSpaceComplex( IList<IToken> parameters )
        {
            if( parameters == null )
                throw new ArgumentNullException( "parameters" );

            // Unlike scn, this constructor rejects null explicitly before copying the tokens into
            // a read-only list.
            this.Tokens = parameters.ToList().AsReadOnly();
        }

        internal IList<IToken> Tokens { get; }

        public override string ToString()
        {
            var pParams = this.Tokens.Select( p => p.ToString() );
            // Same formatting as SC with the SCN operator name.
            return string.Join( " ", pParams ) + " SCN";
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitColorStrokeFromColorSpaceComplex( this );
        }
    }
}
