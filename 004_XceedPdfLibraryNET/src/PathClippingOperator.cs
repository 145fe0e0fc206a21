/*
 * Represents the clipping operators W and W*, which differ only in their filling rule. The
 * constructor is private, so the only instances are the two shared ones below, reached directly or
 * through Create.
 */
using System;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PathClippingOperator : PageContentOperator
  {
    private PathClippingOperator( FillingRule fillingRule )
    {
      this.FillingRule = fillingRule;
    }

    internal FillingRule FillingRule
    {
      get;
    }

    public override String ToString()
    {
      return this.FillingRule == FillingRule.EvenOdd ? "W*" : "W";
    }

    /// <summary>
    /// Maps a filling rule to its shared instance; any other enum value throws
    /// NotSupportedException.
    /// </summary>
    internal static PathClippingOperator Create( FillingRule fillingRule )
    {
      switch( fillingRule )
      {
        case FillingRule.NonZeroWindingNumber:
          return PathClippingOperator.NonZeroWindingNumber;

        case FillingRule.EvenOdd:
          return PathClippingOperator.EvenOdd;

        default:
          throw new NotSupportedException();
      }
    }

    internal static readonly PathClippingOperator NonZeroWindingNumber = new PathClippingOperator( FillingRule.NonZeroWindingNumber );
    internal static readonly PathClippingOperator EvenOdd = new PathClippingOperator( FillingRule.EvenOdd );

    [DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitPathClippingOperator( this );
    }
  }
}
