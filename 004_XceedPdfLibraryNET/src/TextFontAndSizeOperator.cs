/*
 * Represents the Tf instruction, which selects a font by its resource name and sets the size, as
 * in F1 24 Tf. The name and size come either from a NameToken and a NumberToken or from plain
 * values. ToString writes the name, the size and Tf in that order.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class TextFontAndSizeOperator : PageContentOperator
  {
    internal TextFontAndSizeOperator( System.Collections.Generic.IList<IToken> parameters )
    {
      if( ( parameters == null ) || ( parameters.Count != 2 ) )
        throw new System.IO.InvalidDataException( "A Tf TextFontAndSizeOperator must have 2 parameters, ex : F1 24 Tf." );

      // Order matters: the name must come first and the number second, so 24 F1 Tf is rejected.
      NameToken nameToken = parameters[ 0 ] as NameToken;
      if( nameToken == null )
        throw new System.IO.InvalidDataException( "A Tf TextFontAndSizeOperator must start with a NameToken for the font Identifier." );

      NumberToken numberToken = parameters[ 1 ] as NumberToken;
      if( numberToken == null )
        throw new System.IO.InvalidDataException( "A Tf TextFontAndSizeOperator must contain a NumberToken for the font size." );

      this.FontObjectName = nameToken.Data;
      this.FontSize = numberToken.Data;
    }

    /// <summary>
    /// The size is not range-checked, so zero or negative values are kept as given.
    /// </summary>
    internal TextFontAndSizeOperator( string fontObjectName, double fontSize )
    {
      if( fontObjectName == null )
        throw new System.ArgumentNullException( "fontObjectName" );

      if( string.IsNullOrEmpty( fontObjectName ) )
        throw new System.ArgumentException( "The object name must be non-empty", "fontObjectName" );

      this.FontObjectName = fontObjectName;
      this.FontSize = fontSize;
    }

    internal string FontObjectName
    {
      get;
    }

    internal double FontSize
    {
      get;
    }

    public override string ToString()
    {
      return string.Format( "{0} {1} {2}", this.FontObjectName, this.FontSize, "Tf" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitTextFontAndSizeOperator( this );
    }
  }
}
