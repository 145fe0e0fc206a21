/*
 * STAND-IN for the maker's Xceed.Utils.Collections.ListBase: an IList whose List* helpers run the
 * OnValidate / On*Complete / OnClear hooks that derived lists override.
 */
using System;
using System.Collections;

namespace Xceed.Utils.Collections
{
  public abstract class ListBase : IList
  {
    protected ListBase()
    {
    }

    protected ListBase( ListBase template )
    {
      m_list.AddRange( template.m_list );
    }

    protected object[] Array => m_list.ToArray();

    public int Count => m_list.Count;
    public virtual bool IsFixedSize => false;
    public virtual bool IsReadOnly => false;
    bool ICollection.IsSynchronized => false;
    object ICollection.SyncRoot => m_list.SyncRoot;

    protected virtual void OnValidate( object value ) { }
    protected virtual void OnInsertComplete( int index, object value ) { }
    protected virtual void OnRemoveComplete( int index, object value ) { }
    protected virtual void OnSetComplete( int index, object oldValue, object newValue ) { }
    protected virtual void OnClear( ref bool cancel ) { }

    protected int ListAdd( object value )
    {
      int index = m_list.Count;
      this.ListInsert( index, value );
      return index;
    }

    protected void ListInsert( int index, object value )
    {
      this.CheckGrow();
      this.OnValidate( value );
      m_list.Insert( index, value );
      this.OnInsertComplete( index, value );
    }

    protected void ListRemoveAt( int index )
    {
      this.CheckGrow();
      object value = m_list[ index ];
      m_list.RemoveAt( index );
      this.OnRemoveComplete( index, value );
    }

    protected void ListRemove( object value )
    {
      int index = m_list.IndexOf( value );
      if( index >= 0 )
        this.ListRemoveAt( index );
    }

    protected void ListClear()
    {
      this.CheckGrow();
      bool cancel = false;
      this.OnClear( ref cancel );
      if( !cancel )
        m_list.Clear();
    }

    /// <summary>Fills a list, fixed-size ones included, without running the hooks.</summary>
    protected void InternalAdd( object value ) => m_list.Add( value );

    protected object ListGetItem( int index ) => m_list[ index ];

    protected void ListSetItem( int index, object value )
    {
      if( this.IsReadOnly )
        throw new NotSupportedException( "The list is read-only." );
      this.OnValidate( value );
      object oldValue = m_list[ index ];
      m_list[ index ] = value;
      this.OnSetComplete( index, oldValue, value );
    }

    protected bool ListContains( object value ) => m_list.Contains( value );
    protected int ListIndexOf( object value ) => m_list.IndexOf( value );

    public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    void ICollection.CopyTo( System.Array array, int index ) => m_list.CopyTo( array, index );

    object IList.this[ int index ] { get => this.ListGetItem( index ); set => this.ListSetItem( index, value ); }
    int IList.Add( object value ) => this.ListAdd( value );
    void IList.Clear() => this.ListClear();
    bool IList.Contains( object value ) => this.ListContains( value );
    int IList.IndexOf( object value ) => this.ListIndexOf( value );
    void IList.Insert( int index, object value ) => this.ListInsert( index, value );
    void IList.Remove( object value ) => this.ListRemove( value );
    void IList.RemoveAt( int index ) => this.ListRemoveAt( index );

    private void CheckGrow()
    {
      if( this.IsReadOnly || this.IsFixedSize )
        throw new NotSupportedException( "The list is read-only or has a fixed size." );
    }

    private ArrayList m_list = new ArrayList();
  }
}
