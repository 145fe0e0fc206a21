/*
 * Records one failed evaluation: the binding's expression, the exception, and the values in use,
 * each paired with its path. EvaluationErrorEventArgs carries such a record through the bubbling
 * EvaluationError event raised from the target element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Xceed.Wpf.Blendables.Utils.Data;
using Xceed.Wpf.Blendables.Windows.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Data
{
  public sealed class EvaluationError
  {
    #region Constructors

    internal EvaluationError( EvalBinding evalBinding, List<KeyValuePair<string, object>> arguments, Exception exception )
    {
      _evalBinding = evalBinding;
      _arguments = arguments;
      _exception = exception;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Pairs such as "[A]" with its value, listed in variable order.
    /// </summary>
    public List<KeyValuePair<string, object>> Arguments
    {
      get
      {
        return ( _arguments );
      }
    }

    public Exception Exception
    {
      get
      {
        return ( _exception );
      }
    }

    public string Expression
    {
      get
      {
        return ( _evalBinding.Expression );
      }
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Expression reads the binding's current expression, which is the parsed form with "{n}"
    /// variables.
    /// </summary>
    internal readonly EvalBinding _evalBinding;
    private readonly List<KeyValuePair<string, object>> _arguments;
    private readonly Exception _exception;

    #endregion

    #region Public Methods

    /// <summary>
    /// Produces the exception message, the expression and one line per argument, for example "{0} =
    /// [A] = {null}" for a null value.
    /// </summary>
    public override string ToString()
    {
      string ret = "EvaluationError: " + _exception.Message + "\nExpression: " + _evalBinding.Expression;
      int i = 0;
      foreach( KeyValuePair<string, object> pair in _arguments )
      {
        ret += "\n{" + i + "} = " + pair.Key + " = " + ( pair.Value == null ? "{null}" : pair.Value );
        i++;
      }

      return ret;
    }

    #endregion
  }

  public sealed class EvaluationErrorEventArgs : RoutedEventArgs
  {
    #region Constructors

    internal EvaluationErrorEventArgs( EvaluationError error )
    {
      // Setting the event here lets RaiseEvent route these arguments without the caller naming the
      // event.
      this.RoutedEvent = Evaluation.EvaluationErrorEvent;
      _error = error;
    }

    #endregion

    #region Public Properties

    public EvaluationError Error
    {
      get
      {
        return ( _error );
      }
    }

    #endregion

    #region Private Fields

    private readonly EvaluationError _error;

    #endregion
  }
}
