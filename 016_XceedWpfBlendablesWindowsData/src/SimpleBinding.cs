/*
 * Turns a resolved path description into the settings of a standard WPF binding, and adds a shared
 * value converter that applies a user converter and an optional forced target type.
 * InitializeBindingWithSimplePath first clears any earlier source and path through non-public
 * Binding members, then copies the source, path and XPath, and finally wraps the converter.
 * Converter, ConverterParameter and Typecast are packed into one argument object that is stored as
 * the binding's ConverterParameter, next to a single shared converter instance. The public
 * properties unwrap that object, and each setter rebuilds it from the other two current values.
 * When caching is on, each conversion's result is written back to the owning binding.
 */
using System;
using System.Text;
using Xceed.Wpf.Blendables;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;
using Xceed.Wpf.Blendables.Utils;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Reflection;
using System.Collections.Generic;
using RS = Xceed.Wpf.Blendables.Windows.StringResources.ErrorMessages;
using System.Globalization;

namespace Xceed.Wpf.Blendables.Windows.Data
{
  [ContentProperty( "SimplePath" )]
  [MarkupExtensionReturnType( typeof( BindingExpressionBase ) )]
  public class SimpleBinding : Binding
  {
    public SimpleBinding()
      : this( null )
    {
      // The default constructor passes null to the single-argument constructor, which also runs
      // the licence check.
      this.VerifyLicense();
    }

    public SimpleBinding( SimplePath simplePath )
    {
      this.VerifyLicense();
      this.SimplePath = simplePath;
    }

    /// <summary>
    /// Sets the caching flag before assigning the path, because SetSimplePathConverter reads the
    /// flag when it builds the argument object. Only an object built while the flag is on carries a
    /// link back to this binding.
    /// </summary>
    internal SimpleBinding( SimplePath simplePath, bool cacheConvertedResult )
    {
      _cacheConvertedResult = cacheConvertedResult;
      this.SimplePath = simplePath;
    }

    /// <summary>
    /// Reads Debugger.IsAttached on first access only, so a debugger attached later is not seen.
    /// The result gates TraceOutput.
    /// </summary>
    internal static bool IsDebuggerAttached
    {
      get
      {
        if( !_isDebuggerAttached.HasValue )
        {
          _isDebuggerAttached = Debugger.IsAttached;
        }
        return _isDebuggerAttached.Value;
      }
    }

    private static bool IsInDesignMode
    {
      get
      {
        // The value is read from a new, unparented object, so it gives the attached property's
        // default rather than the value of any element.
        return (bool)( new DependencyObject() ).GetValue( System.ComponentModel.DesignerProperties.IsInDesignModeProperty );
      }
    }

    public new IValueConverter Converter
    {
      get
      {
        IValueConverter converter = base.Converter;

        SimpleBindingConverterArgs sbca = base.ConverterParameter as SimpleBindingConverterArgs;

        // Unwraps only when the base converter is the shared wrapper and the base parameter is an
        // argument object; otherwise the base value is returned as is.
        if( ( converter is SimpleBindingConverter ) && ( sbca != null ) )
        {
          converter = sbca.Converter;
        }

        return converter;
      }
      set
      {
        this.ThrowIfSealed();
        // Rebuilds the wrapper from the new converter plus the current unwrapped parameter and
        // typecast, so the other two settings are kept.
        SimpleBinding.SetSimplePathConverter( this, value, this.ConverterParameter, this.Typecast );
      }
    }

    public new object ConverterParameter
    {
      get
      {
        object converterParameter = base.ConverterParameter;

        // Returns the user's parameter, hiding the argument object stored on the base binding.
        if( converterParameter is SimpleBindingConverterArgs )
        {
          converterParameter = ( converterParameter as SimpleBindingConverterArgs ).ConverterParameter;
        }

        return converterParameter;
      }
      set
      {
        this.ThrowIfSealed();
        SimpleBinding.SetSimplePathConverter( this, this.Converter, value, this.Typecast );
      }
    }


    /// <summary>
    /// Write-only; a null path only runs the sealing check and changes nothing.
    /// </summary>
    public SimplePath SimplePath
    {
      set
      {
        SimpleBinding.InitializeBindingWithSimplePath( this, value );
      }
    }

    public Type Typecast
    {
      get
      {
        Type typecast = null;

        SimpleBindingConverterArgs sbca = base.ConverterParameter as SimpleBindingConverterArgs;

        // Null means no forced type, so conversion uses the target type that WPF supplies.
        if( ( base.Converter is SimpleBindingConverter ) && ( sbca != null ) )
        {
          typecast = sbca.Typecast;
        }

        return typecast;
      }

      set
      {
        this.ThrowIfSealed();
        SimpleBinding.SetSimplePathConverter( this, this.Converter, this.ConverterParameter, value );
      }
    }

    public bool CacheConvertedResult
    {
      get
      {
        return _cacheConvertedResult;
      }

      set
      {
        _cacheConvertedResult = value;
      }
    }

    /// <summary>
    /// Holds DependencyProperty.UnsetValue until the first Convert call on a caching binding stores
    /// a result here.
    /// </summary>
    internal object CachedResult
    {
      get
      {
        return _cachedResult;
      }

      set
      {
        _cachedResult = value;
      }
    }

    /// <summary>
    /// Value of a non-public static field on Binding, read once; it stays null if the field cannot
    /// be found.
    /// </summary>
    private static readonly object UnsetSource = GetValueOfUnsetSourceField();

    public static void InitializeBindingWithSimplePath( Binding binding, SimplePath simplePath )
    {
      SimpleBinding.ThrowIfBindingIsSealed( binding );

      if( simplePath != null )
      {
        // In a designer an unresolved path blanks the source and XPath and returns instead of
        // throwing, so design surfaces still load.
        if( !simplePath.IsResolved )
        {
          if( SimpleBinding.IsInDesignMode )
          {
            binding.Source = null;
            binding.XPath = string.Empty;
            return;
          }
          else
          {
            throw new SimplePathException( RS.GetMessage( "SimplePathNotSuccessfullyResolved" ) );
          }
        }

        // The public Source, RelativeSource and ElementName setters throw when a different source
        // kind is already set, so all of them are reset first.
        SimpleBinding.ClearSourceAndPathProperties( binding );

        if( ( simplePath.Path != null ) && ( ( (object)simplePath.Path ) != null ) )
        {
          binding.Path = simplePath.Path;
        }

        if( simplePath.XPath != null )
        {
          binding.XPath = simplePath.XPath;
        }

        if( simplePath.SourceKind != SimpleBindingSourceKind.None )
        {
          switch( simplePath.SourceKind )
          {
            case SimpleBindingSourceKind.Source:
              binding.Source = simplePath.Source;
              break;

            case SimpleBindingSourceKind.RelativeSource:
              binding.RelativeSource = simplePath.Source as RelativeSource;
              break;

            case SimpleBindingSourceKind.ElementName:
              binding.ElementName = simplePath.Source as string;
              break;

            case SimpleBindingSourceKind.DataContext:
              // With no path and no XPath, an empty PropertyPath makes the binding target the
              // DataContext object itself.
              if( ( binding.Path == null ) && ( string.IsNullOrEmpty( simplePath.XPath ) ) )
              {
                binding.Path = new PropertyPath( "" );
              }
              break;                                     
          }
        }

        // Skipped entirely when the path brings no converter, parameter or type, leaving any
        // converter already on the binding untouched.
        if( ( simplePath.Converter != null ) || ( simplePath.ConverterParameter != null ) || ( simplePath.Typecast != null ) )
        {
          // A converter or parameter missing from the path falls back to the binding's current
          // Converter and ConverterParameter values; the typecast always comes from the path.
          SimpleBindingConverterArgs currentArgs = ( binding.Converter is SimpleBindingConverter ) ? binding.ConverterParameter as SimpleBindingConverterArgs : null;
          IValueConverter converter = ( simplePath.Converter == null ) ? ( ( currentArgs != null ) ? currentArgs.Converter : binding.Converter ) : simplePath.Converter;
          object parameter = ( simplePath.ConverterParameter == null ) ? ( ( currentArgs != null ) ? currentArgs.ConverterParameter : binding.ConverterParameter ) : simplePath.ConverterParameter;
          Type type = simplePath.Typecast;

          SimpleBinding.SetSimplePathConverter( binding, converter, parameter, type );
        }
      }
    }

    internal static void TraceOutput( string msg )
    {
      SimpleBinding.TraceOutput( msg, false );
    }

    /// <summary>
    /// Without force, messages are written only when a debugger was attached at first check.
    /// </summary>
    internal static void TraceOutput( string msg, bool force )
    {
      if( SimpleBinding.IsDebuggerAttached || force )
      {
        System.Diagnostics.Trace.WriteLine( msg );
      }
    }

    protected void ThrowIfSealed()
    {
      SimpleBinding.ThrowIfBindingIsSealed( this );
    }

    private static MethodInfo CheckSealedMethod = ReflectionHelper.GetNonPublicMethod( typeof( BindingBase ), "CheckSealed" );
    private static MemberInfo ElementSourceField = ReflectionHelper.GetNonPublicMember( typeof( Binding ), MemberTypes.Field, "_elementSource" );
    private static MemberInfo ObjectSourceField = ReflectionHelper.GetNonPublicMember( typeof( Binding ), MemberTypes.Field, "_objectSource" );
    private static MemberInfo RelativeSourceField = ReflectionHelper.GetNonPublicMember( typeof( Binding ), MemberTypes.Field, "_relativeSource" );
    private static MemberInfo SourceReferenceProperty = ReflectionHelper.GetNonPublicMember( typeof( Binding ), MemberTypes.Property, "SourceReference" );

    private static void ClearSourceAndPathProperties( Binding binding )
    {
      // Stores a weak reference to UnsetValue instead of null, marking the object source as not
      // set.
      ReflectionHelper.SetValueOfNonPublicMember( ObjectSourceField, binding, new WeakReference( DependencyProperty.UnsetValue ) );
      ReflectionHelper.SetValueOfNonPublicMember( RelativeSourceField, binding, null );
      ReflectionHelper.SetValueOfNonPublicMember( ElementSourceField, binding, null );

      // The source reference is reset only when the sentinel was found by reflection.
      if( SimpleBinding.UnsetSource != null )
      {
        ReflectionHelper.SetValueOfNonPublicMember( SourceReferenceProperty, binding, SimpleBinding.UnsetSource );
      }

      binding.Path = null;
      binding.XPath = null;
    }

    private static object GetValueOfUnsetSourceField()
    {
      object value = null;
      ReflectionHelper.GetValueOfNonPublicMember( ReflectionHelper.GetNonPublicMember( typeof( Binding ), MemberTypes.Field, "UnsetSource" ), null, out value );
      return value;
    }

    /// <summary>
    /// For example, Typecast typeof(double) and no converter give Converter = the shared instance
    /// and ConverterParameter = an argument object holding (double, null, null). Only a
    /// SimpleBinding with caching on gets its own, un-cached argument object that points back to
    /// it; every other binding shares pooled arguments.
    /// </summary>
    private static void SetSimplePathConverter( Binding binding, IValueConverter converter, object converterParameter, Type typecast )
    {
      binding.Converter = (IValueConverter)SimpleBindingConverter.Instance;

      if ((binding is SimpleBinding) && ((binding as SimpleBinding).CacheConvertedResult))
        binding.ConverterParameter = new SimpleBindingConverterArgs( typecast, converter, converterParameter, (binding as SimpleBinding) ); //this is the instance of the binding (still need to set the value).
      else
        binding.ConverterParameter = SimpleBindingConverterArgs.GetCachedArgs( typecast, converter, converterParameter ); //simplepath created so use cached version
    }

    private static void ThrowIfBindingIsSealed( Binding binding )
    {
      if( binding == null )
        return;

      // CheckSealed will throw when there are change on a sealed binding
      if( !ReflectionHelper.InvokeNonPublicMethod( CheckSealedMethod, binding, null ) )
      {
        // Assigning ConverterCulture to itself runs the public setter, which throws if the binding
        // is sealed, in place of the reflective check.
        binding.ConverterCulture = binding.ConverterCulture;
      }
    }

    /// <summary>
    /// Runs a new LicensingHelper's VerifyLicense each time it is called.
    /// </summary>
    private void VerifyLicense()
    {
      LicensingHelper licenseHelper = new LicensingHelper();
      licenseHelper.VerifyLicense();
    }

    private sealed class SimpleBindingConverter : IValueConverter
    {
      /// <summary>
      /// Created on first access and shared by every binding; all per-binding data travels in the
      /// parameter.
      /// </summary>
      private static SimpleBindingConverter _instance;

      public static SimpleBindingConverter Instance
      {
        get
        {
          if( _instance == null )
          {
            _instance = new SimpleBindingConverter();
          }

          return _instance;
        }
      }

      #region IValueConverter Members

      public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
      {
        object returnValue = value;

        SimpleBindingConverterArgs sbca = parameter as SimpleBindingConverterArgs;

        if( sbca != null )
        {
          // A forced typecast replaces the target type for both the user converter and the
          // follow-up conversion.
          Type type = ( sbca.Typecast == null ) ? targetType : sbca.Typecast;

          try
          {
            object result = returnValue;
            if( sbca.Converter != null )
            {
              // The user converter receives its own parameter, not the argument object.
              result = sbca.Converter.Convert( returnValue, type, sbca.ConverterParameter, culture );
            }

            SimplePath.TryAdvancedConversionIfNecessary( result, out returnValue, type, type, true );
          }
          catch( Exception e )
          {
            SimpleBinding.TraceOutput( String.Format( RS.GetMessage( "TypeConversionFailed" ), type.FullName, e.ToString() ) );
          }
        }

        // Pooled arguments carry no binding, so only caching bindings record results.
        if( ( sbca != null ) && ( sbca.SimpleBinding != null ) )
          sbca.SimpleBinding.CachedResult = returnValue;
        
        return returnValue;
      }

      public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
      {
        object returnValue = value;
        SimpleBindingConverterArgs sbca = parameter as SimpleBindingConverterArgs;
        
        if( sbca != null )
        {
          Type type = ( sbca.Typecast == null ) ? targetType : sbca.Typecast;

          try
          {
            object result = returnValue;
            if( sbca.Converter != null )
            {
              // Unlike Convert, the user converter here gets WPF's targetType, and the typecast is
              // passed as a separate argument to the follow-up conversion.
              result = sbca.Converter.ConvertBack( returnValue, targetType, sbca.ConverterParameter, culture );
            }

            SimplePath.TryAdvancedConversionIfNecessary( result, out returnValue, targetType, type, true );
          }
          catch( Exception e )
          {
            SimpleBinding.TraceOutput( String.Format( RS.GetMessage( "TypeConversionFailed" ), type.FullName, e.ToString() ) );
          }
        }

        return returnValue;
      }

      #endregion

    }

    /// <summary>
    /// Immutable bundle of typecast, user converter, user parameter and an optional owning binding.
    /// Identity and hashing compare every field by reference.
    /// </summary>
    private sealed class SimpleBindingConverterArgs
    {
      private readonly IValueConverter _converter;
      private readonly object _converterParameter;
      private readonly Type _typecast;
      private readonly SimpleBinding _simpleBinding;

      internal SimpleBindingConverterArgs( Type typecast, IValueConverter converter, object converterParameter, SimpleBinding simpleBinding )
        : this( typecast, converter, converterParameter )
      {
        _simpleBinding = simpleBinding;
      }

      private SimpleBindingConverterArgs( Type typecast, IValueConverter converter, object converterParameter )
      {
        _typecast = typecast;
        _converter = converter;
        _converterParameter = converterParameter;
      }

      public IValueConverter Converter
      {
        get
        {
          return _converter;
        }
      }

      public object ConverterParameter
      {
        get
        {
          return _converterParameter;
        }
      }

      public Type Typecast
      {
        get
        {
          return _typecast;
        }
      }

      internal SimpleBinding SimpleBinding
      {
        get
        {
          return _simpleBinding;
        }
      }

      public static SimpleBindingConverterArgs GetCachedArgs( Type typecast, IValueConverter converter, object converterParameter )
      {
        SimpleBindingConverterArgs sbca = null;
        // The hash is computed with a null binding, matching the hash of the args created below.
        // For example, all-null inputs give 1^1^1^1 = 0.
        int hash = GetHashCode( typecast, converter, converterParameter, null );
        WeakReference wr = null;
        if( _cachedArgs.TryGetValue( hash, out wr ) && ( wr != null ) )
        {
          sbca = wr.Target as SimpleBindingConverterArgs;
          // A hit is reused only if it is still alive and holds the very same references. A boxed
          // parameter of equal value but a different instance misses and replaces the entry under
          // the same key.
          if( !wr.IsAlive ||
              ( sbca._typecast != typecast ) ||
              ( sbca._converter != converter ) ||
              ( sbca._converterParameter != converterParameter ) )
          {
            sbca = null;
          }
        }
        if( sbca == null )
        {
          sbca = new SimpleBindingConverterArgs( typecast, converter, converterParameter );
          // Entries are weak, so pooled args live only while some binding still references them; a
          // hash collision overwrites the older entry.
          _cachedArgs[ sbca.GetHashCode() ] = new WeakReference( sbca );
        }

        return sbca;
      }

      public static bool operator ==( SimpleBindingConverterArgs sbc1, SimpleBindingConverterArgs sbc2 )
      {
        // If both are null, or both are same instance, return true.
        if( System.Object.ReferenceEquals( sbc1, sbc2 ) )
        {
          return true;
        }

        // If one is null, but not both, return false.
        if( ( (object)sbc1 == null ) || ( (object)sbc2 == null ) )
        {
          return false;
        }
        return sbc1.Equals( sbc2 );
      }

      public static bool operator !=( SimpleBindingConverterArgs sbc1, SimpleBindingConverterArgs sbc2 )
      {
        return !( sbc1 == sbc2 );
      }

      public override int GetHashCode()
      {
        return GetHashCode( _typecast, _converter, _converterParameter, _simpleBinding );
      }

      private static int GetHashCode( Type typecast, IValueConverter converter, object converterParameter, SimpleBinding simpleBinding )
      {
        return ( ( typecast == null ) ? 1 : typecast.GetHashCode() ) ^ ( ( simpleBinding == null ) ? 1 : (int) simpleBinding.GetHashCode() ) ^ ( ( converter == null ) ? 1 : converter.GetHashCode() ) ^ ( ( converterParameter == null ) ? 1 : converterParameter.GetHashCode() );
      }

      public override bool Equals( object o )
      {
        SimpleBindingConverterArgs sbca = o as SimpleBindingConverterArgs;
        // Parameters are compared with the object == operator, i.e. by reference, consistent with
        // the pooling check above.
        return ( sbca != null ) && ( sbca._typecast == this._typecast ) && ( (object)sbca._simpleBinding == (object)this._simpleBinding ) && ( (object)sbca._converter == (object)this._converter ) && ( sbca._converterParameter == this._converterParameter );
      }

      private static Dictionary<int, WeakReference> _cachedArgs = new Dictionary<int, WeakReference>();
    }

    private static bool? _isDebuggerAttached;

    bool _cacheConvertedResult;
    /// <summary>
    /// Starts as UnsetValue so "no result yet" differs from a converted null.
    /// </summary>
    private object _cachedResult = DependencyProperty.UnsetValue;
  }
}
