/*
 * Represents the q instruction, which saves the graphics state until a matching Q. The private
 * constructor makes Instance the only object of this type.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class SaveGraphicStateOperator : PageContentOperator
  {
    private SaveGraphicStateOperator()
    {
    }

    public override string ToString()
    {
      return "q";
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitSaveGraphicStateOperator( this );
    }

    internal static readonly SaveGraphicStateOperator Instance = new SaveGraphicStateOperator();
  }
}
