/*
 * Added from the callers (Evaluation, EvalBinding): the errors attached to one element, one entry per failed
 * evaluation, removable per binding; Empty is the shared read-only view used while there is none.
 */
using System.Collections.ObjectModel;
using Xceed.Wpf.Blendables.Windows.Data;

namespace Xceed.Wpf.Blendables.Utils.Data
{
  internal sealed class EvaluationErrorCollection : ObservableCollection<EvaluationError>
  {
    internal static readonly ReadOnlyObservableCollection<EvaluationError> Empty =
      new ReadOnlyObservableCollection<EvaluationError>( new ObservableCollection<EvaluationError>() );

    internal void ClearErrorForBinding( EvalBinding evalBinding )
    {
      for( int i = this.Count - 1; i >= 0; i-- )
      {
        if( this[ i ]._evalBinding == evalBinding )
          this.RemoveAt( i );
      }
    }
  }
}
