/*
 * Keeps evaluation errors as attached properties on elements. EvalBinding writes an internal
 * collection through PrivateErrors. Its change callback mirrors that collection into the read-only
 * Errors property as a ReadOnlyObservableCollection and sets HasError, or clears both when the
 * collection is null or empty. Failures are also announced by the bubbling EvaluationError routed
 * event, whose handlers are attached and removed through the two helper methods.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Xceed.Wpf.Blendables.Utils.Data;
using System.Windows.Threading;

namespace Xceed.Wpf.Blendables.Windows.Data
{
  public static class Evaluation
  {
    #region Errors Readonly DependencyProperty

    /// <summary>
    /// Defaults to EvaluationErrorCollection.Empty rather than null, so an element without failures
    /// still reports a collection.
    /// </summary>
    private static readonly DependencyPropertyKey ErrorsPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
      "Errors", typeof( ReadOnlyObservableCollection<EvaluationError> ), typeof( Evaluation ), new FrameworkPropertyMetadata( EvaluationErrorCollection.Empty, FrameworkPropertyMetadataOptions.NotDataBindable ) );
    public static readonly DependencyProperty ErrorsProperty = ErrorsPropertyKey.DependencyProperty;
    public static ReadOnlyObservableCollection<EvaluationError> GetErrors( DependencyObject d )
    {
      return ( ReadOnlyObservableCollection<EvaluationError> )d.GetValue( ErrorsProperty );
    }

    #endregion

    #region PrivateErrors DependencyProperty

    /// <summary>
    /// Writable only inside the assembly; public readers see its contents through Errors and
    /// HasError.
    /// </summary>
    private static readonly DependencyProperty PrivateErrorsProperty = DependencyProperty.RegisterAttached(
      "PrivateErrors", typeof( EvaluationErrorCollection ), typeof( Evaluation ), new FrameworkPropertyMetadata( null, new PropertyChangedCallback( OnPrivateErrorsChanged ) ) );

    private static void OnPrivateErrorsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      EvaluationErrorCollection newValue = e.NewValue as EvaluationErrorCollection;

      // Clearing, rather than setting false, returns both properties to their defaults: false and
      // the empty collection.
      if( ( newValue == null ) || ( newValue.Count == 0 ) )
      {
        d.ClearValue( HasErrorPropertyKey );
        d.ClearValue( ErrorsPropertyKey );
      }
      else
      {
        // The wrapper is created only when a new collection is attached; errors added to that same
        // collection later appear through it.
        d.SetValue( ErrorsPropertyKey, new ReadOnlyObservableCollection<EvaluationError>( newValue ) );
        d.SetValue( HasErrorPropertyKey, true );
      }
    }

    internal static EvaluationErrorCollection GetPrivateErrors( DependencyObject target )
    {
      return ( EvaluationErrorCollection )target.GetValue( PrivateErrorsProperty );
    }

    internal static void SetPrivateErrors( DependencyObject target, EvaluationErrorCollection value )
    {
      target.SetValue( PrivateErrorsProperty, value );
    }

    #endregion

    #region HasError Readonly DependencyProperty

    /// <summary>
    /// Read-only for callers; only OnPrivateErrorsChanged sets it, through the key.
    /// </summary>
    private static readonly DependencyPropertyKey HasErrorPropertyKey = DependencyProperty.RegisterAttachedReadOnly(
      "HasError", typeof( bool ), typeof( Evaluation ), new FrameworkPropertyMetadata( false, FrameworkPropertyMetadataOptions.NotDataBindable ) );
    public static readonly DependencyProperty HasErrorProperty = HasErrorPropertyKey.DependencyProperty;
    public static bool GetHasError( DependencyObject d )
    {
      return ( bool )d.GetValue( HasErrorProperty );
    }

    #endregion

    #region Routed Events

    public static readonly RoutedEvent EvaluationErrorEvent = EventManager.RegisterRoutedEvent(
      "EvaluationError", RoutingStrategy.Bubble, typeof( EventHandler<EvaluationErrorEventArgs> ), typeof( Evaluation ) );

    /// <summary>
    /// Handlers can be attached only to a UIElement or ContentElement; other objects are ignored
    /// without an error, and removal below follows the same rule.
    /// </summary>
    public static void AddEvaluationErrorHandler( DependencyObject element, EventHandler<EvaluationErrorEventArgs> handler )
    {
      if( element is UIElement )
        ( element as UIElement ).AddHandler( Evaluation.EvaluationErrorEvent, handler );
      else if( element is ContentElement )
        ( element as ContentElement ).AddHandler( Evaluation.EvaluationErrorEvent, handler );
    }

    public static void RemoveEvaluationErrorHandler( DependencyObject element, EventHandler<EvaluationErrorEventArgs> handler )
    {
      if( element is UIElement )
        ( element as UIElement ).RemoveHandler( Evaluation.EvaluationErrorEvent, handler );
      else if( element is ContentElement )
        ( element as ContentElement ).RemoveHandler( Evaluation.EvaluationErrorEvent, handler );
    }

    #endregion
  }
}
