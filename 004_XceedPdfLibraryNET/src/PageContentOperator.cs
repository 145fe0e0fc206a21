/*
 * Base for page instructions; subclasses override Accept to call their matching visitor method.
 */
namespace Xceed.PdfLibrary.NET
{
  internal abstract class PageContentOperator
  {

    // Methods
    [System.Diagnostics.DebuggerStepThrough]
    internal abstract void Accept( IPageContentOperatorVisitor visitor );

    protected PageContentOperator()
    {
    }
  }



}
