/*
 * STAND-IN for the maker's Blendables collection-change helper (Xceed.Wpf.Blendables.Utils.Data.CollectionChangeHelper),
 * not among the parts. It keeps the items a collection held when created; the changes incorporated since
 * then are read by comparing that snapshot with the collection: the items removed, the items new (with
 * their index), the items remaining (in the collection's current order) and whether a move reordered them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Xceed.Wpf.Blendables.Utils.Data
{
  public sealed class NewItemInfo
  {
    public NewItemInfo( object item, int index )
    {
      this.Item = item;
      this.Index = index;
    }

    public object Item { get; private set; }
    public int Index { get; private set; }
  }

  public sealed class CollectionChangeHelper
  {
    public CollectionChangeHelper( IEnumerable collection )
    {
      _collection = collection;
      if( collection != null )
      {
        foreach( object item in collection )
          _originalItems.Add( item );
      }
    }

    public void IncorporateChange( NotifyCollectionChangedEventArgs e )
    {
      if( e.Action == NotifyCollectionChangedAction.Move )
        _moveActionOccured = true;

      _isComputed = false;
    }

    public List<object> RemovedItems
    {
      get
      {
        this.Compute();
        return _removedItems;
      }
    }

    public List<NewItemInfo> NewItems
    {
      get
      {
        this.Compute();
        return _newItems;
      }
    }

    public List<object> RemainingItems
    {
      get
      {
        this.Compute();
        return _remainingItems;
      }
    }

    public bool MoveOccured
    {
      get
      {
        this.Compute();
        return _moveOccured;
      }
    }

    private void Compute()
    {
      if( _isComputed )
        return;

      _isComputed = true;
      _removedItems = new List<object>();
      _newItems = new List<NewItemInfo>();
      _remainingItems = new List<object>();

      HashSet<object> originals = new HashSet<object>( _originalItems );
      HashSet<object> currents = new HashSet<object>();
      int index = 0;

      if( _collection != null )
      {
        foreach( object item in _collection )
        {
          currents.Add( item );
          if( originals.Contains( item ) )
            _remainingItems.Add( item );
          else
            _newItems.Add( new NewItemInfo( item, index ) );
          index++;
        }
      }

      // The remaining items kept their order unless they now stand in another sequence than before.
      List<object> remainingInOriginalOrder = new List<object>();
      foreach( object item in _originalItems )
      {
        if( currents.Contains( item ) )
          remainingInOriginalOrder.Add( item );
        else
          _removedItems.Add( item );
      }

      _moveOccured = _moveActionOccured;
      for( int i = 0; !_moveOccured && i < _remainingItems.Count; i++ )
        _moveOccured = !object.Equals( _remainingItems[ i ], remainingInOriginalOrder[ i ] );
    }

    private readonly IEnumerable _collection;
    private readonly List<object> _originalItems = new List<object>();
    private bool _moveActionOccured;
    private bool _isComputed;
    private bool _moveOccured;
    private List<object> _removedItems;
    private List<NewItemInfo> _newItems;
    private List<object> _remainingItems;
  }
}
