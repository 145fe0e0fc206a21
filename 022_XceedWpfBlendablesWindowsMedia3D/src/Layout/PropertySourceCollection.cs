/*
 * Holds the property sources of a layout, with at most one entry per DependencyProperty when items
 * arrive through Add. A user source replaces the earlier entry for its property, while a
 * DefaultPropertySource gives way to any entry already present. The non-generic IList members
 * check that the value is a PropertySource and then forward to the generic members, so they follow
 * the same rules. Insert and the indexer setters store the item as given, without the per-property
 * check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
  public class PropertySourceCollection : IList< PropertySource >, ICollection< PropertySource >, IEnumerable< PropertySource >, IEnumerable, IList, ICollection
  {
    private readonly List<PropertySource> _list = new List<PropertySource>();
    /// <summary>
    /// Handed out by SyncRoot for callers that lock externally; the collection itself takes no
    /// lock.
    /// </summary>
    private readonly object _syncRoot = new object();

    internal PropertySourceCollection()
    {
    }

    /// <exception cref = "ArgumentException">Thrown if <paramref name = "item" /> is not of type PropertySource.</exception>
    private static void VerifyType( object item )
    {
      // A null value also fails this test, because the is operator returns false for null.
      if( !( item is PropertySource ) )
      {
        throw new ArgumentException( Xceed.Wpf.Blendables.Windows.Media3D.StringResources.ExMsg.GetMessage( "InvalidTypeForPropertySourceCollection" ) );
      }
    }

    public void Add( PropertySource item )
    {
      // A null item throws NullReferenceException here, when its Property is read.
      int existingIndex;
      if( this.AlreadyContainsProperty( item.Property, out existingIndex ) )
      {
        // The new item is a default property, simply ignore it (so that user defined sources
        // using the same DP as a default source keep priority.
        if( item is DefaultPropertySource )
          return;
        
        // The replaced entry is removed and the new one is appended, so its position moves to the
        // end; for example, with [A(p1), B(p2)], adding a user C(p1) gives [B, C], while adding a
        // default D(p2) leaves the list unchanged.
        _list.RemoveAt( existingIndex );
      }
      _list.Add( item );
    }

    /// <summary>
    /// Scans linearly and reports the first entry whose Property is the same as the given one by
    /// ==; existingIndex is 0 when nothing matches, so it only means something when the result is
    /// true.
    /// </summary>
    private bool AlreadyContainsProperty( DependencyProperty property, out int existingIndex )
    {
      int count = _list.Count;
      existingIndex = 0;
      for( int i = 0; i < count; i++ )
      {
        if( _list[i].Property == property )
        {
          existingIndex = i;
          return true;
        }
      }
      return false;
    }

    public void Clear()
    {
      _list.Clear();
    }

    public bool Contains( PropertySource item )
    {
      return _list.Contains( item );
    }

    public void CopyTo( PropertySource[] array, int arrayIndex )
    {
      _list.CopyTo( array, arrayIndex );
    }

    public int Count
    {
      get
      {
        return _list.Count;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    public bool Remove( PropertySource item )
    {
      return _list.Remove( item );
    }

    public IEnumerator< PropertySource > GetEnumerator()
    {
      return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _list.GetEnumerator();
    }

    public int IndexOf( PropertySource item )
    {
      return _list.IndexOf( item );
    }

    public void Insert( int index, PropertySource item )
    {
      _list.Insert( index, item );
    }

    public void RemoveAt( int index )
    {
      _list.RemoveAt( index );
    }

    public PropertySource this[ int index ]
    {
      get
      {
        return _list[ index ];
      }
      set
      {
        _list[ index ] = value;
      }
    }

    /// <summary>
    /// Goes through the generic Add, so the replacement rule applies, and the returned value is the
    /// last position of the list.
    /// </summary>
    public int Add( object value )
    {
      PropertySourceCollection.VerifyType( value );
      this.Add( ( PropertySource )value );
      return this._list.Count - 1;
    }

    public bool Contains( object value )
    {
      PropertySourceCollection.VerifyType( value );
      return this.Contains( ( PropertySource )value );
    }

    public int IndexOf( object value )
    {
      PropertySourceCollection.VerifyType( value );
      return this.IndexOf( ( PropertySource )value );
    }

    public void Insert( int index, object value )
    {
      PropertySourceCollection.VerifyType( value );
      this.Insert( index, ( PropertySource )value );
    }

    public bool IsFixedSize
    {
      get
      {
        return false;
      }
    }

    public void Remove( object value )
    {
      PropertySourceCollection.VerifyType( value );
      this.Remove( ( PropertySource )value );
    }

    object IList.this[ int index ]
    {
      get
      {
        return this._list[ index ];
      }
      // Only the setter checks the type; the getter returns the stored PropertySource as object.
      set
      {
        PropertySourceCollection.VerifyType( value );
        this._list[ index ] = ( PropertySource )value;
      }
    }

    public void CopyTo( Array array, int index )
    {
      ( ( ICollection )_list ).CopyTo( array, index );
    }

    public bool IsSynchronized
    {
      get
      {
        return false;
      }
    }

    public object SyncRoot
    {
      get
      {
        return this._syncRoot;
      }
    }
  }
}
