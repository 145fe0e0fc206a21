/*
 * Forwards each evaluation, with the values array and the unrestricted flag, to one static
 * ExpressionEvaluator shared by all instances, so every EvalBinding uses the same evaluator.
 */
using Xceed.Wpf.Blendables.Windows.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Data
{
  internal sealed class Evaluator
  {
    #region Members

    internal object Evaluate( string unescapedExpression, object[] values, bool unrestricted )
    {
      return JScriptEvaluator.Evaluate( unescapedExpression, values, unrestricted );
    }

    #endregion
    #region Fields

    private static readonly ExpressionEvaluator JScriptEvaluator = new ExpressionEvaluator();

    #endregion
  }
}
