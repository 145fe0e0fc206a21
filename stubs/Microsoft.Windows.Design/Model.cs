/*
 * Stand-in for Microsoft.Windows.Design.Model (Visual Studio / Blend designer framework): the
 * editable model of the designed XAML. Here a model item wraps a live object; its properties read
 * and write the object's CLR properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Windows.Design.Metadata;

namespace Microsoft.Windows.Design.Model
{
  public class ModelItem
  {
    internal ModelItem( EditingContext context, object instance )
    {
      this.Context = context;
      m_instance = instance;
      this.Properties = new ModelPropertyCollection( this );
    }

    public EditingContext Context { get; private set; }

    public ModelPropertyCollection Properties { get; private set; }

    public Type ItemType
    {
      get { return m_instance.GetType(); }
    }

    public string Name
    {
      get { return ( m_instance is FrameworkElement ) ? ( ( FrameworkElement )m_instance ).Name : null; }
      set { if( m_instance is FrameworkElement ) ( ( FrameworkElement )m_instance ).Name = value; }
    }

    public ModelItem Parent { get; internal set; }

    public ModelProperty Content
    {
      get
      {
        ContentPropertyAttribute attribute = ( ContentPropertyAttribute )TypeDescriptor.GetAttributes( m_instance )[ typeof( ContentPropertyAttribute ) ];
        return ( ( attribute == null ) || string.IsNullOrEmpty( attribute.Name ) ) ? null : this.Properties[ attribute.Name ];
      }
    }

    public ViewItem View
    {
      get { return ( m_instance is UIElement ) ? new ViewItem( ( UIElement )m_instance ) : null; }
    }

    public object GetCurrentValue()
    {
      return m_instance;
    }

    public ModelEditingScope BeginEdit( string description )
    {
      return new ModelEditingScope( description );
    }

    public override bool Equals( object obj )
    {
      ModelItem item = obj as ModelItem;
      return ( item != null ) && object.ReferenceEquals( item.m_instance, m_instance );
    }

    public override int GetHashCode()
    {
      return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode( m_instance );
    }

    internal static ModelItem Wrap( EditingContext context, object instance, ModelItem parent )
    {
      if( instance == null )
        return null;

      ModelItem item = instance as ModelItem;
      if( item != null )
        return item;

      if( instance is IDictionary )
        item = new ModelItemDictionary( context, instance );
      else if( ( instance is IList ) && !( instance is string ) )
        item = new ModelItemCollection( context, instance );
      else
        item = new ModelItem( context, instance );

      item.Parent = parent;
      return item;
    }

    private readonly object m_instance;
  }

  public class ModelItemCollection : ModelItem, IEnumerable<ModelItem>
  {
    internal ModelItemCollection( EditingContext context, object list )
      : base( context, list )
    {
    }

    private IList List
    {
      get { return ( IList )this.GetCurrentValue(); }
    }

    public int Count
    {
      get { return this.List.Count; }
    }

    public ModelItem this[ int index ]
    {
      get { return ModelItem.Wrap( this.Context, this.List[ index ], this ); }
    }

    public ModelItem Add( object value )
    {
      ModelItem item = ModelItem.Wrap( this.Context, value, this );
      this.List.Add( item.GetCurrentValue() );
      return item;
    }

    public ModelItem Insert( int index, object value )
    {
      ModelItem item = ModelItem.Wrap( this.Context, value, this );
      this.List.Insert( index, item.GetCurrentValue() );
      return item;
    }

    public bool Remove( object value )
    {
      int index = this.IndexOf( value );
      if( index < 0 )
        return false;

      this.List.RemoveAt( index );
      return true;
    }

    public void RemoveAt( int index )
    {
      this.List.RemoveAt( index );
    }

    public int IndexOf( object value )
    {
      ModelItem item = value as ModelItem;
      return this.List.IndexOf( ( item != null ) ? item.GetCurrentValue() : value );
    }

    public void Move( int fromIndex, int toIndex )
    {
      object value = this.List[ fromIndex ];
      this.List.RemoveAt( fromIndex );
      this.List.Insert( toIndex, value );
    }

    public void Clear()
    {
      this.List.Clear();
    }

    public IEnumerator<ModelItem> GetEnumerator()
    {
      foreach( object value in this.List )
        yield return ModelItem.Wrap( this.Context, value, this );
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }

  public class ModelItemDictionary : ModelItem, IEnumerable<KeyValuePair<ModelItem, ModelItem>>
  {
    internal ModelItemDictionary( EditingContext context, object dictionary )
      : base( context, dictionary )
    {
    }

    private IDictionary Dictionary
    {
      get { return ( IDictionary )this.GetCurrentValue(); }
    }

    public int Count
    {
      get { return this.Dictionary.Count; }
    }

    public ModelItem this[ object key ]
    {
      get { return ModelItem.Wrap( this.Context, this.Dictionary[ ModelItemDictionary.Unwrap( key ) ], this ); }
      set { this.Dictionary[ ModelItemDictionary.Unwrap( key ) ] = ( value != null ) ? value.GetCurrentValue() : null; }
    }

    /// <summary>
    /// Adds the pair and returns the key's model item, through which the value can be fetched.
    /// </summary>
    public ModelItem Add( object key, object value )
    {
      object rawKey = ModelItemDictionary.Unwrap( key );
      this.Dictionary.Add( rawKey, ModelItemDictionary.Unwrap( value ) );
      return ModelItem.Wrap( this.Context, rawKey, this );
    }

    public bool ContainsKey( object key )
    {
      return this.Dictionary.Contains( ModelItemDictionary.Unwrap( key ) );
    }

    public bool Remove( object key )
    {
      object rawKey = ModelItemDictionary.Unwrap( key );
      bool contained = this.Dictionary.Contains( rawKey );
      this.Dictionary.Remove( rawKey );
      return contained;
    }

    public IEnumerator<KeyValuePair<ModelItem, ModelItem>> GetEnumerator()
    {
      foreach( DictionaryEntry entry in this.Dictionary )
        yield return new KeyValuePair<ModelItem, ModelItem>( ModelItem.Wrap( this.Context, entry.Key, this ), ModelItem.Wrap( this.Context, entry.Value, this ) );
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    private static object Unwrap( object value )
    {
      ModelItem item = value as ModelItem;
      return ( item != null ) ? item.GetCurrentValue() : value;
    }
  }

  public class ModelPropertyCollection : IEnumerable<ModelProperty>
  {
    internal ModelPropertyCollection( ModelItem parent )
    {
      m_parent = parent;
    }

    public ModelProperty this[ string propertyName ]
    {
      get { return this.Find( propertyName ); }
    }

    public ModelProperty this[ PropertyIdentifier value ]
    {
      get { return this.Find( value.Name ); }
    }

    public ModelProperty this[ DependencyProperty value ]
    {
      get { return this.Find( value.Name ); }
    }

    public ModelProperty Find( PropertyIdentifier identifier )
    {
      return this.Find( identifier.Name );
    }

    public ModelProperty Find( string propertyName )
    {
      PropertyDescriptor descriptor = TypeDescriptor.GetProperties( m_parent.GetCurrentValue() )[ propertyName ];
      return ( descriptor == null ) ? null : new ModelProperty( m_parent, descriptor );
    }

    public IEnumerator<ModelProperty> GetEnumerator()
    {
      foreach( PropertyDescriptor descriptor in TypeDescriptor.GetProperties( m_parent.GetCurrentValue() ) )
        yield return new ModelProperty( m_parent, descriptor );
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    private readonly ModelItem m_parent;
  }

  public class ModelProperty
  {
    internal ModelProperty( ModelItem parent, PropertyDescriptor descriptor )
    {
      this.Parent = parent;
      m_descriptor = descriptor;
    }

    public ModelItem Parent { get; private set; }

    public string Name
    {
      get { return m_descriptor.Name; }
    }

    public Type PropertyType
    {
      get { return m_descriptor.PropertyType; }
    }

    /// <summary>
    /// The value the property has when it is not set: the dependency property's metadata default
    /// where there is one, else the DefaultValueAttribute's value, else null.
    /// </summary>
    public object DefaultValue
    {
      get
      {
        DependencyPropertyDescriptor dpDescriptor = DependencyPropertyDescriptor.FromProperty( m_descriptor );
        if( dpDescriptor != null )
          return dpDescriptor.Metadata.DefaultValue;

        DefaultValueAttribute attribute = ( DefaultValueAttribute )m_descriptor.Attributes[ typeof( DefaultValueAttribute ) ];
        return ( attribute != null ) ? attribute.Value : null;
      }
    }

    public bool IsSet
    {
      get { return m_descriptor.ShouldSerializeValue( this.Parent.GetCurrentValue() ); }
    }

    public object ComputedValue
    {
      get { return m_descriptor.GetValue( this.Parent.GetCurrentValue() ); }
      set { this.SetValue( value ); }
    }

    public ModelItem Value
    {
      get { return ModelItem.Wrap( this.Parent.Context, this.ComputedValue, this.Parent ); }
    }

    public bool IsCollection
    {
      get { return typeof( IList ).IsAssignableFrom( this.PropertyType ) && ( this.PropertyType != typeof( string ) ); }
    }

    public bool IsDictionary
    {
      get { return typeof( IDictionary ).IsAssignableFrom( this.PropertyType ); }
    }

    public ModelItemCollection Collection
    {
      get { return this.Value as ModelItemCollection; }
    }

    public ModelItemDictionary Dictionary
    {
      get { return this.Value as ModelItemDictionary; }
    }

    public ModelItem SetValue( object value )
    {
      ModelItem item = value as ModelItem;
      m_descriptor.SetValue( this.Parent.GetCurrentValue(), ( item != null ) ? item.GetCurrentValue() : value );
      return this.Value;
    }

    public void ClearValue()
    {
      m_descriptor.ResetValue( this.Parent.GetCurrentValue() );
    }

    private readonly PropertyDescriptor m_descriptor;
  }

  /// <summary>
  /// Feature that the designer runs on an item when it is created from the toolbox.
  /// </summary>
  public class DefaultInitializer : Microsoft.Windows.Design.Features.FeatureProvider
  {
    public virtual void InitializeDefaults( ModelItem item )
    {
    }
  }

  public class ModelEditingScope : IDisposable
  {
    internal ModelEditingScope( string description )
    {
      this.Description = description;
    }

    public string Description { get; set; }

    public void Complete()
    {
    }

    public void Revert()
    {
    }

    public void Dispose()
    {
    }
  }

  public static class ModelFactory
  {
    public static ModelItem CreateItem( EditingContext context, object item )
    {
      return ModelItem.Wrap( context, item, null );
    }

    public static ModelItem CreateItem( EditingContext context, Type itemType, params object[] arguments )
    {
      return ModelItem.Wrap( context, Activator.CreateInstance( itemType, arguments ), null );
    }
  }

  public class ViewItem
  {
    internal ViewItem( UIElement element )
    {
      m_element = element;
    }

    public ViewItem VisualParent
    {
      get
      {
        UIElement parent = System.Windows.Media.VisualTreeHelper.GetParent( m_element ) as UIElement;
        return ( parent == null ) ? null : new ViewItem( parent );
      }
    }

    public override bool Equals( object obj )
    {
      ViewItem item = obj as ViewItem;
      return ( item != null ) && object.ReferenceEquals( item.m_element, m_element );
    }

    public override int GetHashCode()
    {
      return m_element.GetHashCode();
    }

    public static bool operator ==( ViewItem a, ViewItem b )
    {
      return object.Equals( a, b );
    }

    public static bool operator !=( ViewItem a, ViewItem b )
    {
      return !object.Equals( a, b );
    }

    private readonly UIElement m_element;
  }
}
