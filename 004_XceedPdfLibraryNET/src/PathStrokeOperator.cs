/*
 * Parameterless stroke operator "S", shared as the single Instance because it carries no state;
 * the private constructor keeps other instances from being made.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class PathStrokeOperator : PageContentOperator
  {
    internal static readonly PathStrokeOperator Instance = new PathStrokeOperator();
    private PathStrokeOperator()
    {
    }

    public override string ToString()
    {
      return "S";
    }
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitPathStrokeOperator( this );
    }
  }
}
