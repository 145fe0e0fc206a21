/*
 * Added from the callers (SimplePath): the resolution context of a SimplePath. It wraps the XAML service
 * provider of the object being set (or, used as a markup extension on a root element and read back
 * through the inherited SimplePath.Parser property, that root's provider) and the ResolutionDictionary
 * carrying the cache and the attribute table of the path being parsed. It resolves static resources
 * and type names through the provider's services and reports the XAML language prefix in use.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Xaml;

namespace Xceed.Wpf.Blendables.Windows.Data
{
  [MarkupExtensionReturnType( typeof( SimplePathParser ) )]
  public sealed class SimplePathParser : MarkupExtension
  {
    private const string XamlLanguageNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

    public SimplePathParser()
    {
    }

    internal SimplePathParser( IServiceProvider provider, SimplePath.ResolutionDictionary resolutionDictionary )
    {
      _provider = provider;
      _resolutionDictionary = resolutionDictionary;
    }

    public override object ProvideValue( IServiceProvider serviceProvider )
    {
      // Keeps the services of the element it is set on, for paths below it resolved later.
      _provider = serviceProvider;
      return this;
    }

    internal IServiceProvider Provider
    {
      get
      {
        return _provider;
      }
    }

    internal SimplePath.ResolutionDictionary ResolutionDictionary
    {
      get
      {
        return _resolutionDictionary;
      }
    }

    internal SimplePath.SimplePathAttributeDictionary BindingAttributes
    {
      get
      {
        return _resolutionDictionary.BindingAttributes;
      }
    }

    internal DependencyObject TargetObject
    {
      get
      {
        IProvideValueTarget target = this.GetService<IProvideValueTarget>();
        return ( target == null ) ? null : target.TargetObject as DependencyObject;
      }
    }

    // The prefix mapped to the XAML language namespace, with its colon ("x:"), or empty when it is the default namespace.
    internal string XamlNamespacePrefix
    {
      get
      {
        IXamlNamespaceResolver resolver = this.GetService<IXamlNamespaceResolver>();
        if( resolver != null )
        {
          foreach( NamespaceDeclaration declaration in resolver.GetNamespacePrefixes() )
          {
            if( declaration.Namespace == XamlLanguageNamespace )
              return string.IsNullOrEmpty( declaration.Prefix ) ? string.Empty : declaration.Prefix + ":";
          }
        }
        return "x:";
      }
    }

    internal DependencyObject GetRootElement()
    {
      IRootObjectProvider rootProvider = this.GetService<IRootObjectProvider>();
      return ( rootProvider == null ) ? null : rootProvider.RootObject as DependencyObject;
    }

    internal void Reinitialize( SimplePath.ResolutionDictionary resolutionDictionary )
    {
      _resolutionDictionary = resolutionDictionary;
    }

    // Null when the resource is not reachable from this provider (yet).
    internal object ResolveStaticResource( object resourceKey )
    {
      if( _provider == null )
        return null;

      try
      {
        return new StaticResourceExtension( resourceKey ).ProvideValue( _provider );
      }
      catch( Exception )
      {
        return null;
      }
    }

    // Null when the provider cannot resolve the (possibly prefixed) type name.
    internal Type ResolveType( string typeName )
    {
      IXamlTypeResolver resolver = this.GetService<IXamlTypeResolver>();
      if( resolver == null )
        return null;

      try
      {
        return resolver.Resolve( typeName );
      }
      catch( Exception )
      {
        return null;
      }
    }

    private T GetService<T>() where T : class
    {
      return ( _provider == null ) ? null : _provider.GetService( typeof( T ) ) as T;
    }

    private IServiceProvider _provider;
    private SimplePath.ResolutionDictionary _resolutionDictionary;
  }
}
