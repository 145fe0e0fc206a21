/*
 * Represents the T* instruction that moves to the start of the next text line. It takes no
 * operands, so all uses share the single Instance.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class MoveToNextLineOperator : PageContentOperator
  {
    private MoveToNextLineOperator()
    {
    }

    public override string ToString()
    {
      return "T*";
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitMoveToNextLineOperator( this );
    }

    internal static readonly MoveToNextLineOperator Instance = new MoveToNextLineOperator();
  }
}
