/*
 * Stand-in for the Microsoft.Windows.Design root namespace (Visual Studio / Blend designer
 * framework, not served as a package): editing context with its services and context items, and
 * the toolbox visibility attribute.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.Windows.Design
{
  [AttributeUsage( AttributeTargets.Class )]
  public sealed class ToolboxBrowsableAttribute : Attribute
  {
    public static readonly ToolboxBrowsableAttribute Yes = new ToolboxBrowsableAttribute( true );
    public static readonly ToolboxBrowsableAttribute No = new ToolboxBrowsableAttribute( false );

    public ToolboxBrowsableAttribute( bool browsable )
    {
      this.Browsable = browsable;
    }

    public bool Browsable { get; private set; }
  }

  public delegate void SubscribeContextCallback<TContextItemType>( TContextItemType item ) where TContextItemType : ContextItem;

  /// <summary>
  /// This stub lacks the abstract ItemType property of the real ContextItem. The manager below
  /// therefore keys items by their runtime type, so an item of a derived type is not found when
  /// asked for by its base type.
  /// </summary>
  public abstract class ContextItem
  {
  }

  public class EditingContext
  {
    public EditingContext()
    {
      this.Items = new ContextItemManager();
      this.Services = new ServiceManager();
    }

    public ContextItemManager Items { get; private set; }

    public ServiceManager Services { get; private set; }
  }

  /// <summary>
  /// Context item listing the assemblies the designed project references.
  /// </summary>
  public sealed class AssemblyReferences : ContextItem
  {
    public AssemblyReferences()
      : this( new System.Reflection.AssemblyName[ 0 ] )
    {
    }

    public AssemblyReferences( IEnumerable<System.Reflection.AssemblyName> referencedAssemblies )
    {
      this.ReferencedAssemblies = new List<System.Reflection.AssemblyName>( referencedAssemblies );
    }

    public IEnumerable<System.Reflection.AssemblyName> ReferencedAssemblies { get; private set; }
  }

  public class ContextItemManager
  {
    /// <summary>
    /// The item of the given type that was set, or a new default one when none was.
    /// </summary>
    public ContextItem GetValue( Type itemType )
    {
      ContextItem item;
      if( !m_items.TryGetValue( itemType, out item ) )
        return ( ContextItem )Activator.CreateInstance( itemType );

      return item;
    }

    public TItemType GetValue<TItemType>() where TItemType : ContextItem, new()
    {
      ContextItem item;
      if( !m_items.TryGetValue( typeof( TItemType ), out item ) )
        return new TItemType();

      return ( TItemType )item;
    }

    public void SetValue( ContextItem value )
    {
      m_items[ value.GetType() ] = value;

      Delegate callback;
      if( m_callbacks.TryGetValue( value.GetType(), out callback ) && ( callback != null ) )
        callback.DynamicInvoke( value );
    }

    public void Subscribe<TContextItemType>( SubscribeContextCallback<TContextItemType> callback ) where TContextItemType : ContextItem
    {
      Delegate existing;
      m_callbacks.TryGetValue( typeof( TContextItemType ), out existing );
      m_callbacks[ typeof( TContextItemType ) ] = Delegate.Combine( existing, callback );
    }

    public void Unsubscribe<TContextItemType>( SubscribeContextCallback<TContextItemType> callback ) where TContextItemType : ContextItem
    {
      Delegate existing;
      if( m_callbacks.TryGetValue( typeof( TContextItemType ), out existing ) )
        m_callbacks[ typeof( TContextItemType ) ] = Delegate.Remove( existing, callback );
    }

    private readonly Dictionary<Type, ContextItem> m_items = new Dictionary<Type, ContextItem>();
    private readonly Dictionary<Type, Delegate> m_callbacks = new Dictionary<Type, Delegate>();
  }

  public class ServiceManager
  {
    /// <summary>
    /// Publishing a type that is already present overwrites the stored service here. The real
    /// ServiceManager throws ArgumentException for a duplicate publish.
    /// </summary>
    public void Publish<TServiceType>( TServiceType serviceInstance ) where TServiceType : class
    {
      m_services[ typeof( TServiceType ) ] = serviceInstance;
    }

    public TServiceType GetService<TServiceType>() where TServiceType : class
    {
      object service;
      m_services.TryGetValue( typeof( TServiceType ), out service );
      return service as TServiceType;
    }

    public TServiceType GetRequiredService<TServiceType>() where TServiceType : class
    {
      TServiceType service = this.GetService<TServiceType>();
      if( service == null )
        throw new NotSupportedException( "The service " + typeof( TServiceType ).Name + " is not published." );

      return service;
    }

    private readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();
  }
}
