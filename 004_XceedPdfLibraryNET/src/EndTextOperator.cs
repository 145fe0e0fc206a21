/*
 * Represents the ET instruction that closes a text block. It takes no operands, so the private
 * constructor leaves Instance as the one shared object.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class EndTextOperator : PageContentOperator
  {
    private EndTextOperator()
    {
    }

    public override string ToString()
    {
      return "ET";
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitEndTextOperator( this );
    }

    internal static readonly EndTextOperator Instance = new EndTextOperator();
  }
}
