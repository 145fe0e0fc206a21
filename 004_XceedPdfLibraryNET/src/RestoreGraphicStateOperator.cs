/*
 * Represents the Q instruction, which restores the graphics state saved by the matching q. It has
 * no operands, so it is used only through the shared Instance.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class RestoreGraphicStateOperator : PageContentOperator
  {
    private RestoreGraphicStateOperator()
    {
    }

    public override string ToString()
    {
      return "Q";
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitRestoreGraphicStateOperator( this );
    }

    internal static readonly RestoreGraphicStateOperator Instance = new RestoreGraphicStateOperator();
  }
}
