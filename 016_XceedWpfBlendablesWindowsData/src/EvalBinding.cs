/*
 * Builds a MultiBinding from a script expression in which bracketed paths such as "[A] + [B]" name
 * bound values, so the expression is evaluated again whenever any of those values changes. On the
 * first ProvideValue, each bracketed path is rewritten into a numbered variable "{n}" and
 * registered with a SimplePath. Once every path is resolved, one one-way SimpleBinding per
 * variable is created, in number order, and an EvalBindingConverter is attached. The converter
 * swaps each "{n}" for "values[i]", evaluates through the shared Evaluator and converts the result
 * to the target type. When TrackErrors is set, it also records or clears errors on the target
 * element. Declared and parsed paths share _variableIndex, so with distinct paths a path's
 * position in SimplePaths equals its variable number.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;
using Xceed.Wpf.Blendables.Windows.StringResources;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Xaml;

namespace Xceed.Wpf.Blendables.Windows.Data
{
  [ContentProperty("SimplePaths")]
  [MarkupExtensionReturnType(typeof(BindingExpressionBase))]
  public class EvalBinding : MarkupExtension, IAddChild
  {
    /// <summary>
    /// Starts with an empty path list; SimplePath children given as XAML content are appended
    /// through IAddChild.
    /// </summary>
    public EvalBinding()
    {
      _simplePaths = new List<SimplePath>();

      new LicensingHelper().VerifyLicense();
    }

    public EvalBinding( string expression )
      : this()
    {
      _expression = expression;
    }

    #region Expression

    /// <summary>
    /// Holds the expression as written until the first ProvideValue, which overwrites it with the
    /// parsed form using "{n}" variables; Convert and the error messages read that parsed form.
    /// </summary>
    private string _expression;

    [ConstructorArgument("expression")]
    public string Expression
    {
      get
      {
        return _expression;
      }
      set
      {
        // Null is rejected here, but an empty string is accepted and makes ProvideValue return
        // DependencyProperty.UnsetValue.
        if( value == null )
          throw new ArgumentNullException( "Expression" );

        _expression = value;
      }
    }

    #endregion

    #region SimplePaths

    /// <summary>
    /// Holds the paths declared as XAML content plus, after parsing, every new path found in the
    /// expression, appended in variable-number order.
    /// </summary>
    private List<SimplePath> _simplePaths;

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public List<SimplePath> SimplePaths
    {
      get
      {
        return _simplePaths;
      }
    }

    #endregion

    #region TrackErrors

    /// <summary>
    /// When true, results are traced and errors are written to the target element's Evaluation
    /// errors and raised as events; when false, failures are traced only while a debugger is
    /// attached.
    /// </summary>
    private bool _trackErrors;

    public bool TrackErrors
    {
      get
      {
        return _trackErrors;
      }
      set
      {
        _trackErrors = value;
      }
    }

    #endregion

    #region IsInDesignMode

    /// <summary>
    /// Reads the designer flag from a fresh DependencyObject, so the value comes from the
    /// property's default rather than from any element in a tree.
    /// </summary>
    private bool IsInDesignMode
    {
      get
      {
        return ( bool )new DependencyObject().
          GetValue( DesignerProperties.IsInDesignModeProperty );
      }
    }

    #endregion

    #region ProvideValue( IServiceProvider sp )

    /// <summary>
    /// At run time this returns the extension itself, not a value, whenever the binding cannot be
    /// built yet; in a designer it returns DependencyProperty.UnsetValue instead.
    /// </summary>
    public override object ProvideValue( IServiceProvider sp )
    {
      // Without a service provider there is no target or context to resolve paths against.
      if( sp == null )
      {
        if( !IsInDesignMode )
          return this;
        else
          return DependencyProperty.UnsetValue;
      }
      if( String.IsNullOrEmpty( _expression ) )
        return DependencyProperty.UnsetValue;

      // The dictionary doubles as a first-call flag: parsing and target capture happen once, and
      // later calls only retry resolving paths.
      if( _simplePathDictionary == null )
      {
        _simplePathDictionary = new SimplePathDictionary();

        // Declared paths take variables first, so with paths A and B declared they become "{0}"
        // and "{1}", and a bracketed path in the expression whose SPath matches A's reuses "{0}".
        foreach( SimplePath simplePath in this.SimplePaths )
          _simplePathDictionary[ simplePath.SPath ] = new SimplePathVariablePair( simplePath, GetVarName( _variableIndex++ ) );

        _expression = this.ParseExpression( _expression, sp );

        // The target is held weakly, so the binding does not keep the element alive; it is used
        // only to record evaluation errors.
        IProvideValueTarget ipvt = sp.GetService( typeof( IProvideValueTarget ) ) as IProvideValueTarget;
        if( ipvt != null && ipvt.TargetObject is DependencyObject )
          _targetObject = new WeakReference( ipvt.TargetObject as DependencyObject );
      }
      else
      {
        // Paths left unresolved by an earlier call are given the new provider; if one still fails,
        // the extension is returned again for a later attempt.
        foreach( SimplePath simplePath in this.SimplePaths )
        {
          if( !simplePath.IsResolved )
          {
            simplePath.ProvideValue( sp );
            if( !simplePath.IsResolved )
              return this.IsInDesignMode ? DependencyProperty.UnsetValue : this;
          }
        }
      }

      BindingVariableDictionary bindings = new BindingVariableDictionary();
      foreach( SimplePathVariablePair pair in _simplePathDictionary.Values )
      {
        // A path parsed from the expression on the first call may itself be unresolved, so every
        // pair is checked before any binding is built.
        if( !pair.SimplePath.IsResolved )
          return this.IsInDesignMode ? DependencyProperty.UnsetValue : this;

        // Each variable gets its own one-way binding; the converter's ConvertBack never writes a
        // source value in any case.
        SimpleBinding simpleBinding = new SimpleBinding( pair.SimplePath, true );
        simpleBinding.Mode = BindingMode.OneWay;

        bindings[ pair.Variable ] = simpleBinding;
      }

      // Bindings are added in variable order, so values[i] in Convert carries the value of "{i}";
      // for "{0} + {1}", values[0] comes from the first binding.
      MultiBinding multiBinding = new MultiBinding();
      for( int i = 0; i < _variableIndex; i++ )
        multiBinding.Bindings.Add( bindings[ this.GetVarName( i ) ] );

      multiBinding.Converter =
        new EvalBindingConverter( this, bindings, multiBinding );

      // For a Setter, ProvideValue(null) hands back the MultiBinding object itself, which the
      // style then applies to each element, instead of an expression bound to the Setter.
      IProvideValueTarget provideValueTarget = ( IProvideValueTarget )sp.GetService( typeof( IProvideValueTarget ) );
      if( ( provideValueTarget != null ) && ( provideValueTarget.TargetObject is Setter ) )
      {
        return multiBinding.ProvideValue( null );
      }
      else
      {
        return multiBinding.ProvideValue( sp );
      }
    }

    #endregion

    #region string ParseExpression(...)

    /// <summary>
    /// Builds the placeholder for an index, so 3 gives "{3}"; the closing brace keeps "{1}" from
    /// matching inside "{10}" when Convert replaces variables.
    /// </summary>
    private string GetVarName( int index )
    {
      return ( "{" + index.ToString() + "}" );
    }

    /// <summary>
    /// Rewrites bracketed paths recursively: at depth 0, text outside brackets is kept; at depth
    /// above 0, text with no further brackets becomes a SimplePath and is replaced by its variable.
    /// For "[A] + [B]" with nothing declared, "A" becomes "{0}", then the loop finds "[B]" and
    /// yields "{0} + {1}".
    /// </summary>
    private string ParseExpression( string expression, int bindingDepth, IServiceProvider sp )
    {
      string parsedExpr = expression;

      if( parsedExpr.Contains( "[" ) )
      {
        while( parsedExpr.Contains( "[" ) )
        {
          // Each pass replaces the leftmost bracket group, so the loop ends once the rewritten
          // text holds no '['.
          int startIndex = parsedExpr.IndexOf( '[' );
          int endIndex = SimplePath.FindClosingParentheticalMarker( '[', startIndex, parsedExpr );

          //Check for an escaped '['
          if( parsedExpr[ startIndex + 1 ] == '[' && parsedExpr[ endIndex - 1 ] == ']' )
          {
            // A doubled bracket is an escape: "[[x]]" becomes "{(}x{)}", which hides the brackets
            // from the loop; they turn back into "[x]" at the end, or just before the path is
            // built when nested inside another group.
            parsedExpr = parsedExpr.Substring( 0, startIndex ) + "{(}"
              + parsedExpr.Substring( startIndex + 2, endIndex - startIndex - 3 ) + "{)}"
              + parsedExpr.Substring( endIndex + 1, parsedExpr.Length - endIndex - 1 );
            // The rewritten text is parsed again at the same depth, so for "[b[[0]]]" the inner
            // text "b[[0]]" becomes "b{(}0{)}" and this call still reaches the path-building
            // branch.
            parsedExpr = this.ParseExpression( parsedExpr, bindingDepth, sp );

          }
          else
          {
            // A plain group is replaced by the result of parsing its inside one level deeper,
            // which at that depth is a variable name.
            parsedExpr = parsedExpr.Substring( 0, startIndex ) +
            this.ParseExpression(
            parsedExpr.Substring( startIndex + 1, endIndex - startIndex - 1 ),
              bindingDepth + 1, sp ) +
            parsedExpr.Substring( endIndex + 1, parsedExpr.Length - endIndex - 1 );
          }
        }
      }
      else if( bindingDepth > 0 )
      {
        try
        {
          // Escapes are restored so the path sees literal brackets; "b{(}0{)}" becomes "b[0]".
          expression = expression.Replace( "{(}", "[" ).Replace( "{)}", "]" );
          SimplePath path = new SimplePath( expression ).ProvideValue( sp ) as SimplePath;

          // Paths are keyed by SPath, so a path written twice in the expression, or one already
          // declared, shares one variable and one binding.
          if( _simplePathDictionary.ContainsKey( path.SPath ) )
          {
            parsedExpr = _simplePathDictionary[ path.SPath ].Variable;
          }
          else
          {
            // A new path is also appended to SimplePaths, keeping list position equal to variable
            // number for the error report built in Convert.
            parsedExpr = GetVarName( _variableIndex++ );
            _simplePaths.Add( path );
            _simplePathDictionary[ path.SPath ] = new SimplePathVariablePair( path, parsedExpr );
          }
        }
        catch( SimplePathException )
        {
          // A path that fails to parse is traced, and its inner text is returned in place of a
          // variable.
          string message = String.Format( ErrorMessages.GetMessage( "FailedToParseSPath" ), expression, _expression );
          SimpleBinding.TraceOutput( message );
        }
      }

      return parsedExpr;
    }

    private string ParseExpression( string expression, IServiceProvider sp )
    {
      // This is the entry point at depth 0; remaining escapes become literal brackets, so "[[x]]"
      // at top level ends as the text "[x]".
      return ParseExpression( expression, 0, sp ).
        Replace( "{(}", "[" ).Replace( "{)}", "]" );
    }

    #endregion

    #region IAddChild Members

    /// <summary>
    /// XAML content children must be SimplePath objects; anything else throws, naming its type.
    /// </summary>
    void IAddChild.AddChild( object value )
    {
      SimplePath simplePath = value as SimplePath;
      if( simplePath == null )
        throw new ArgumentException( String.Format( ErrorMessages.GetMessage( "EvalBindingDoesNotHaveSimplePath" ), value.GetType().FullName ) );

      this.SimplePaths.Add( simplePath );
    }

    /// <summary>
    /// Whitespace between child elements is ignored; any other text throws.
    /// </summary>
    void IAddChild.AddText( string text )
    {
      if( !String.IsNullOrEmpty( text ) )
      {
        for( int i = 0; i < text.Length; i++ )
        {
          if( !char.IsWhiteSpace( text[ i ] ) )
          {
            throw new ArgumentException( String.Format( ErrorMessages.GetMessage( "TextContentNotAllowed" ), text ) );
          }
        }
      }
    }

    #endregion

    #region Fields

    private WeakReference _targetObject;
    private SimplePathDictionary _simplePathDictionary;
    /// <summary>
    /// Next free variable number, shared by declared and parsed paths; after parsing it equals the
    /// number of variables, which bounds the MultiBinding loop.
    /// </summary>
    private int _variableIndex = 0;

    #endregion

    #region Nested Types

    /// <summary>
    /// Bridges the MultiBinding to the evaluator: on each update it rebuilds the runnable
    /// expression, evaluates it and converts the result.
    /// </summary>
    private sealed class EvalBindingConverter : IMultiValueConverter
    {
      private readonly EvalBinding _evalBinding;
      private readonly BindingVariableDictionary _bindings;
      private readonly MultiBinding _multiBinding;
      /// <summary>
      /// One Evaluator is shared by every converter through this static field.
      /// </summary>
      private static readonly Evaluator _evaluator;

      static EvalBindingConverter()
      {
        _evaluator = new Evaluator();
      }

      public EvalBindingConverter( EvalBinding evalBinding, BindingVariableDictionary bindings, MultiBinding multiBinding )
      {
        _evalBinding = evalBinding;
        _bindings = bindings;
        _multiBinding = multiBinding;
      }

      public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
      {
        // For "{0} * {1}" with bindings at positions 0 and 1, the text evaluated is "values[0] *
        // values[1]"; positions come from IndexOf, not from the numbers in the names.
        string unescapedExpression = _evalBinding.Expression;
        foreach( string key in _bindings.Keys )
        {
          int index = _multiBinding.Bindings.IndexOf( _bindings[ key ] );
          if( index > -1 )
            unescapedExpression = unescapedExpression.Replace( key, "values[" + index.ToString() + "]" );
        }
        for( int i = 0; i < values.Length; i++ )
        {
          // A cached converted result, when present, replaces the raw value for that position.
          SimpleBinding simpleBinding = _multiBinding.Bindings[ i ] as SimpleBinding;
          if( simpleBinding != null && simpleBinding.CacheConvertedResult && simpleBinding.CachedResult != DependencyProperty.UnsetValue )
            values[ i ] = simpleBinding.CachedResult;

          // Unset values become a placeholder whose ToString is empty; a placeholder returned as
          // the result is mapped back to UnsetValue below.
          if( values[ i ] == DependencyProperty.UnsetValue )
            values[ i ] = new UnsetValue();
        }

        object ret = DependencyProperty.UnsetValue;
        try
        {
          ret = _evaluator.Evaluate( unescapedExpression, values, true );

          // A successful evaluation clears any error this binding recorded earlier on the target.
          if( _evalBinding._trackErrors && _evalBinding._targetObject != null )
            UpdateEvaluationError( _evalBinding._targetObject.Target as DependencyObject, null );
          if( _evalBinding._trackErrors )
            SimpleBinding.TraceOutput( _evalBinding.Expression + " = " + ( ret == null ? "{null}" : ret.ToString() ), true );
        }
        catch( Exception e )
        {
          // Failure details are built only when they will be used, for error tracking or for trace
          // output under a debugger; in every case ret stays UnsetValue.
          if( _evalBinding._trackErrors || SimpleBinding.IsDebuggerAttached )
          {
            //Trace expression with settings.
            List<KeyValuePair<string, object>> errorArgs = new List<KeyValuePair<string, object>>( values.Length );
            // Each value is paired by position with its path, written as "[SPath]"; values beyond
            // the count of SimplePaths are left out.
            for( int i = 0; i < values.Length; i++ )
            {
              if( i < _evalBinding.SimplePaths.Count )
                errorArgs.Add( new KeyValuePair<string, object>( "[" + ( ( SimplePath )_evalBinding.SimplePaths[ i ] ).SPath + "]", values[ i ] ) );
            }

            if( _evalBinding._trackErrors && _evalBinding._targetObject != null )
              UpdateEvaluationError( _evalBinding._targetObject.Target as DependencyObject, new EvaluationError( _evalBinding, errorArgs, e ) );

            // The trace lists each value after the message, for example "{0} = [A] = 5".
            string message = String.Format( ErrorMessages.GetMessage( "JScriptException" ), e.Message, _evalBinding.Expression );

            int ix = 0;
            foreach( KeyValuePair<string, object> pair in errorArgs )
            {
              message += "\n{" + ix + "} = " + pair.Key + " = " + ( pair.Value == null ? "{null}" : pair.Value );
              ix++;
            }

            SimpleBinding.TraceOutput( message, true );
          }
        }

        try
        {
          // If the result is not already of the target type, the converters named by the type's
          // TypeConverterAttribute are tried in turn, and the first output of that type wins. With
          // no attribute, Convert.ChangeType is used; a string "5" for a Thickness target goes
          // through ThicknessConverter. Any failure leaves ret as the evaluator returned it.
          if( ret is UnsetValue )
            ret = DependencyProperty.UnsetValue;
          else if( ret != null && ret != DependencyProperty.UnsetValue && !targetType.IsInstanceOfType( ret ) )
          {
            TypeConverterAttribute[] tca = targetType.GetCustomAttributes( typeof( TypeConverterAttribute ), true ) as TypeConverterAttribute[];
            if( tca == null || tca.Length == 0 )
              ret = System.Convert.ChangeType( ret, targetType );
            else
              foreach( TypeConverterAttribute a in tca )
              {
                // The attribute names the converter by type name, so the type is looked up and
                // then created through its parameterless constructor.
                Type converterType = Type.GetType( a.ConverterTypeName );
                if( converterType != null )
                {
                  TypeConverter c = converterType.GetConstructor( new Type[ 0 ] ).Invoke( null ) as TypeConverter;
                  if( c != null )
                  {
                    object tmp = c.ConvertFrom( ret );
                    if( targetType.IsInstanceOfType( tmp ) )
                    {
                      ret = tmp;
                      break;
                    }
                  }
                }
              }
          }
        }
        catch( Exception )
        {
        }

        return ret;
      }

      public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
      {
        // Every source gets UnsetValue, so no bound value is written back; with no bindings the
        // result is null.
        if( _bindings.Count > 0 )
        {
          object[] ret = new object[ _bindings.Count ];
          for( int i = 0; i < ret.Length; i++ )
            ret[ i ] = DependencyProperty.UnsetValue;

          return ret;
        }

        return null;
      }

      #region Private Methods

      /// <summary>
      /// Only UIElement and ContentElement can raise routed events; for other targets the error is
      /// stored but no event is raised.
      /// </summary>
      private static void RaiseEvaluationError( DependencyObject source, EvaluationError evaluationError )
      {
        EvaluationErrorEventArgs e = new EvaluationErrorEventArgs( evaluationError );

        if( source is ContentElement )
          ( ( ContentElement )source ).RaiseEvent( e );
        else if( source is UIElement )
          ( ( UIElement )source ).RaiseEvent( e );
      }

      /// <summary>
      /// A null error clears this binding's entries and drops the collection once it is empty; a
      /// non-null error is added and then raised as a bubbling event from the element.
      /// </summary>
      private void UpdateEvaluationError( DependencyObject targetElement, EvaluationError error )
      {
        if( targetElement == null )
          return;

        Xceed.Wpf.Blendables.Utils.Data.EvaluationErrorCollection errorView = Evaluation.GetPrivateErrors( targetElement );
        if( ( errorView != null ) && ( error == null ) )
        {
          errorView.ClearErrorForBinding( _evalBinding );
          if( errorView.Count == 0 )
            Evaluation.SetPrivateErrors( targetElement, null );

          return;
        }

        if( error != null )
        {
          if( errorView == null )
          {
            // The error is added before the collection is attached, so the change callback in
            // Evaluation sees a non-empty collection and sets HasError and Errors. Later additions
            // to an attached collection show through its read-only wrapper without another
            // callback.
            errorView = new Xceed.Wpf.Blendables.Utils.Data.EvaluationErrorCollection();
            errorView.Add( error );
            Evaluation.SetPrivateErrors( targetElement, errorView );
          }
          else
          {
            errorView.Add( error );
          }

          RaiseEvaluationError( targetElement, error );
        }

        GC.KeepAlive( targetElement );
      }

      #endregion
    }

    /// <summary>
    /// Links a path to the "{n}" variable it was given.
    /// </summary>
    private sealed class SimplePathVariablePair
    {
      private readonly SimplePath _simplePath;
      private readonly string _variable;

      public SimplePathVariablePair( SimplePath simplePath, string variable )
      {
        _simplePath = simplePath;
        _variable = variable;
      }

      public SimplePath SimplePath
      {
        get
        {
          return ( _simplePath );
        }
      }

      public string Variable
      {
        get
        {
          return ( _variable );
        }
      }
    }

    /// <summary>
    /// Maps a path's SPath to the path and its variable.
    /// </summary>
    private sealed class SimplePathDictionary : Dictionary<string, SimplePathVariablePair>
    {
    }

    /// <summary>
    /// Maps a variable name to the binding that supplies its value.
    /// </summary>
    private sealed class BindingVariableDictionary : Dictionary<string, Binding>
    {
    }

    /// <summary>
    /// Applies a wrapped converter, passing the cast type as target type when one is set; without a
    /// converter it casts with Convert.ChangeType. ConvertBack defers to the wrapped converter or
    /// returns the value unchanged.
    /// </summary>
    private sealed class BindingConverter : IValueConverter
    {
      private  readonly Type _typecast;
      private readonly IValueConverter _converter;

      public BindingConverter( Type typecast, IValueConverter converter )
      {
        _typecast = typecast;
        _converter = converter;
      }

      public Type Typecast
      {
        get
        {
          return _typecast;
        }
      }

      public IValueConverter Converter
      {
        get
        {
          return _converter;
        }
      }

      public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
      {
        object ret = value;
        if( _converter == null )
        {
          if( _typecast != null )
            ret = System.Convert.ChangeType( value, _typecast );
        }
        else
          ret = _converter.Convert( value, _typecast == null ? targetType : _typecast, parameter, culture );

        return ret;
      }

      public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
      {
        if( _converter != null )
          return _converter.ConvertBack( value, targetType, parameter, culture );

        return value;
      }
    }

    /// <summary>
    /// Stands in for DependencyProperty.UnsetValue while an expression runs; its ToString returns
    /// an empty string.
    /// </summary>
    private sealed class UnsetValue
    {
      #region ToString

      public override string ToString()
      {
        return String.Empty;
      }

      #endregion
    }

    #endregion
  }
}
