/*
 * Defines the fill-color operators sc and scn. Each keeps its operand tokens as given, without
 * checking their count or types. ToString joins the token strings with spaces and appends the
 * operator name, and Accept hands the operator to the matching visitor method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Sets the color to use for filling, using a single value operand that must be valid
    /// with respect to the current color space (nonstroking operations).
    /// </summary>
    internal sealed class ColorFillFromColorSpace : PageContentOperator
    {
        internal ColorFillFromColorSpace( IList<IToken> parameters )
        {
            if( parameters == null )
                throw new ArgumentNullException( "parameters" );

            // Copies the operands into a new list wrapped as read-only, so later changes to the
            // caller's list do not reach this operator.
            this.Tokens = parameters.ToList().AsReadOnly();
        }

        internal IList<IToken> Tokens { get; }

        public override string ToString()
        {
            var colors = this.Tokens.Select( p => p.ToString() );
            // An empty token list yields " sc", with a leading space, because string.Join returns
            // an empty string.
            return string.Join( " ", colors ) + " sc";
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitColorFillFromColorSpace( this );
        }
    }

    /// <summary>
    /// Same as sc but also supports Pattern color spaces.
    /// </summary>
    internal sealed class ColorFillFromColorSpaceComplex : PageContentOperator
    {
        internal ColorFillFromColorSpaceComplex( IList<IToken> parameters )
        {
            // There is no explicit null check here, so a null list makes ToList throw
            // ArgumentNullException. The tokens are copied into a read-only list as sc does.
            this.Tokens = parameters.ToList().AsReadOnly();
        }

        internal IList<IToken> Tokens { get; }

        public override string ToString()
        {
            var colors = this.Tokens.Select( p => p.ToString() );
            // Same formatting as sc with the scn operator name, so an empty token list gives "
            // scn".
            return string.Join( " ", colors ) + " scn";
        }

        [DebuggerStepThrough]
        internal override void Accept( IPageContentOperatorVisitor visitor )
        {
            visitor.VisitColorFillFromColorSpaceComplex( this );
        }
    }
}
