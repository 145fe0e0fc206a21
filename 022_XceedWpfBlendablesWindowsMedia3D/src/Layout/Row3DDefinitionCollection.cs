/*
 * Holds the row definitions of a GridLayout3D in a plain list. Both Add overloads, both Insert
 * overloads and the indexer setters set each new row's OwnerLayout to that grid, so rows know their
 * layout; removal does not clear it. Apart from Add(object), which validates through
 * Definition3DBase.ValidateValue, the non-generic members cast directly, so a value of another
 * type raises InvalidCastException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;


namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
  public class Row3DDefinitionCollection: IList< Row3DDefinition >, ICollection< Row3DDefinition >, IEnumerable< Row3DDefinition >, IList, ICollection
  {
    private readonly List< Row3DDefinition > _definitions;
    /// <summary>
    /// The grid that owns these rows; it is assigned to every row that comes in through Add.
    /// </summary>
    private readonly GridLayout3D _ownerLayout;

    // used to setup _ownerLayout, which is readonly.
    internal Row3DDefinitionCollection( GridLayout3D grid3d )
    {
      _ownerLayout = grid3d;
      _definitions = new List< Row3DDefinition >();
    }

    private Row3DDefinitionCollection()
    {
        
    }
    #region IList<Row3DDefinition> Members

    public int IndexOf( Row3DDefinition item )
    {
      return _definitions.IndexOf( item );
    }

    public void Insert( int index, Row3DDefinition item )
    {
      item.OwnerLayout = _ownerLayout;
      _definitions.Insert( index, item );
    }

    public void RemoveAt( int index )
    {
      _definitions.RemoveAt( index );
    }

    public Row3DDefinition this[ int index ]
    {
      get
      {
        return _definitions[ index ];
      }
      set
      {
        value.OwnerLayout = _ownerLayout;
        _definitions[ index ] = value;
      }
    }
    #endregion

    #region ICollection<Row3DDefinition> Members

    public void Add( Row3DDefinition item )
    {
      // Setting the owner comes before storing, so a null item throws NullReferenceException here
      // and the list stays unchanged.
      item.OwnerLayout = _ownerLayout;
      _definitions.Add( item );
    }

    public void Clear()
    {
      _definitions.Clear();
    }

    public bool Contains( Row3DDefinition item )
    {
      return _definitions.Contains( item );
    }

    public void CopyTo( Row3DDefinition[] array, int arrayIndex )
    {
      _definitions.CopyTo( array, arrayIndex );
    }

    public int Count
    {
      get
      {
        return _definitions.Count;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    public bool Remove( Row3DDefinition item )
    {
      return _definitions.Remove( item );
    }

    #endregion
    #region IEnumerable<Row3DDefinition> Members

    public IEnumerator< Row3DDefinition > GetEnumerator()
    {
      return _definitions.GetEnumerator();
    }

    #endregion
    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _definitions.GetEnumerator();
    }

    #endregion
    #region IList Members

    public int Add( object value )
    {
      // Validation happens first, so a rejected value never reaches the list; the owner is set
      // before the row is stored, so a row owned by another grid throws and is not stored, and the
      // returned Count - 1 is the new row's index because Add appends.
      Row3DDefinition validatedValue = Definition3DBase.ValidateValue< Row3DDefinition >( value );
      validatedValue.OwnerLayout = _ownerLayout;
      _definitions.Add( validatedValue );
      return _definitions.Count - 1;
    }

    public bool Contains( object value )
    {
      // A direct cast: null passes and is looked up normally, while any non-row value throws
      // instead of returning false.
      return _definitions.Contains((Row3DDefinition)value );
    }

    public int IndexOf( object value )
    {
      return _definitions.IndexOf((Row3DDefinition)value );
    }

    public void Insert( int index, object value )
    {
      this.Insert( index, ( Row3DDefinition )value );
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
      _definitions.Remove( ( Row3DDefinition )value );
    }

    object IList.this[ int index ]
    {
      get
      {
        return _definitions[ index ];
      }
      set
      {
        this[ index ] = ( Row3DDefinition )value;
      }
    }

    #endregion
    #region ICollection Members

    public void CopyTo( Array array, int index )
    {
      // Elements are copied one by one with Array.SetValue starting at index; a wrong element type
      // or a too-short array throws partway, after the earlier elements have already been written.
      int arrayIndex = index;
      for( int i = 0; i < _definitions.Count; i++ )
      {
        array.SetValue( _definitions[ i ], arrayIndex++ );
      }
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
        // The collection itself serves as the lock object.
        return this;
      }
    }

    #endregion
  }
}
