/*
 * Models the EMC operator, which takes no operands, as one shared Instance behind a private
 * constructor; ToString emits "EMC" and Accept dispatches to the visitor.
 */
using System.Diagnostics;
namespace Xceed.PdfLibrary.NET
{
	internal sealed class EndMarkedContentOperator : PageContentOperator
	{
		private EndMarkedContentOperator()
		{
		}

		public override string ToString()
		{
			return "EMC";
		}

		[DebuggerStepThrough()]
		internal override void Accept(IPageContentOperatorVisitor visitor)
		{
			visitor.VisitEndMarkedContentOperator(this);
		}

		internal static readonly EndMarkedContentOperator Instance = new EndMarkedContentOperator();
	}
}
