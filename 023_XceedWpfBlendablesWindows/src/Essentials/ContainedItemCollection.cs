/*
 * Keeps items in an ArrayList and raises CollectionChanged after each change. It runs in one of
 * two modes, fixed at construction. With no source, the IList members edit the list and then
 * report the edit. With a source, the list is filled by copying the source. Change notifications
 * from the source arrive through ReceiveWeakEvent, are applied to the list and are then re-raised
 * unchanged. In this mode every editing member throws NotSupportedException. Editing members first
 * check that the caller is on the object's dispatcher thread, while reading members do not check.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Threading;

using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
  /// Represents a collection of items.
  public sealed class ContainedItemCollection : DispatcherObject, IList, ICollection, IEnumerable, INotifyCollectionChanged, IWeakEventListener
  {
    #region Internal Constructors

    /// <summary>
    /// The standalone form: _hasItemsSource stays false, so the editing members are allowed.
    /// </summary>
    internal ContainedItemCollection( DependencyObject ownerContainer )
    {
      _ownerContainer = ownerContainer;

      _internalList = new ArrayList();
    }

    /// <summary>
    /// The chained constructor creates the list first. The listener is added before the copy is
    /// made. Sources that do not implement INotifyCollectionChanged are copied once and never
    /// followed afterwards.
    /// </summary>
    internal ContainedItemCollection( DependencyObject ownerContainer, IEnumerable itemsSource )
      : this( ownerContainer )
    {
      _ownerContainer = ownerContainer;
      _itemsSource = itemsSource;
      _hasItemsSource = true;

      INotifyCollectionChanged observableImplementation = itemsSource as INotifyCollectionChanged;
      if( observableImplementation != null )
      {
        CollectionChangedEventManager.AddListener( observableImplementation, this );
      }

      CloneItemsSource();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Move item at the specified index to the new specified index.
    /// </summary>
    /// <param name="oldIndex">The item's old index</param>
    /// <param name="newIndex">The item's new index</param>
    public void Move( int oldIndex, int newIndex )
    {
      // newIndex counts positions after the removal. For example, with [a,b,c], Move(0,2) removes
      // a to give [b,c] and then inserts it at 2, giving [b,c,a].
      VerifyAccessAndHasItemsSource();

      object value = _internalList[ oldIndex ];

      _internalList.RemoveAt( oldIndex );
      _internalList.Insert( newIndex, value );

      NotifyCollectionMove( value, oldIndex, newIndex );
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Used at construction and on a Reset from the source. It raises no event itself.
    /// </summary>
    private void CloneItemsSource()
    {
      _internalList.Clear();

      foreach( object item in _itemsSource )
      {
        PrivateAdd( item );
      }
    }

    /// <summary>
    /// The list is updated before the event is forwarded, so listeners that read this collection
    /// during the event see the new state. The source's event args are passed on as they are, so
    /// their indexes are the source's positions.
    /// </summary>
    private void HandleItemsSourceCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      // To handle batch processing.
      SynchronizeInternalList( e );

      if( this.CollectionChanged != null )
      {
        this.CollectionChanged( this, e );
      }
    }

    /// <summary>
    /// ArrayList.Add returns the new item's position, which is the old Count.
    /// </summary>
    private int PrivateAdd( object item )
    {
      return _internalList.Add( item );
    }

    /// <summary>
    /// Each Notify helper builds event args only when there is at least one subscriber.
    /// </summary>
    private void NotifyCollectionReset()
    {
      if( this.CollectionChanged != null )
      {
        NotifyCollectionChangedEventArgs eventArgs = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset );
        this.CollectionChanged( this, eventArgs );
      }
    }

    private void NotifyCollectionAdd( object value, int position )
    {
      if( this.CollectionChanged != null )
      {
        NotifyCollectionChangedEventArgs eventArgs = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Add, value, position );
        this.CollectionChanged( this, eventArgs );
      }
    }

    private void NotifyCollectionMove( object value, int oldIndex, int newIndex )
    {
      if( this.CollectionChanged != null )
      {
        // The constructor takes the new index before the old one.
        NotifyCollectionChangedEventArgs eventArgs = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Move, value, newIndex, oldIndex );
        this.CollectionChanged( this, eventArgs );
      }
    }

    private void NotifyCollectionRemove( object value, int position )
    {
      if( this.CollectionChanged != null )
      {
        NotifyCollectionChangedEventArgs eventArgs = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Remove, value, position );
        this.CollectionChanged( this, eventArgs );
      }
    }

    private void NotifyCollectionReplace( object oldItem, object newItem )
    {
      if( this.CollectionChanged != null )
      {
        // The Replace args carry no index, only the old item and the new item.
        NotifyCollectionChangedEventArgs eventArgs = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Replace, newItem, oldItem );
        this.CollectionChanged( this, eventArgs );
      }
    }

    private void SynchronizeInternalList( NotifyCollectionChangedEventArgs e )
    {
      switch( e.Action )
      {
        // The new items go to consecutive positions. For example, two items at NewStartingIndex 3
        // land at 3 and 4.
        case NotifyCollectionChangedAction.Add:
          for( int i = 0; i < e.NewItems.Count; i++ )
          {
            _internalList.Insert( e.NewStartingIndex + i, e.NewItems[ i ] );
          }
          break;
        case NotifyCollectionChangedAction.Move:
          // The old block is removed, then the new items are inserted at NewStartingIndex.
          for( int i = 0; i < e.OldItems.Count; i++ )
          {
            _internalList.RemoveAt( e.OldStartingIndex );
          }
          for( int i = 0; i < e.NewItems.Count; i++ )
          {
            _internalList.Insert( e.NewStartingIndex + i, e.NewItems[ i ] );
          }
          break;
        case NotifyCollectionChangedAction.Remove:
          // RemoveAt always uses the same index because later items shift down. For example,
          // removing 3 items from index 1 takes out original positions 1, 2 and 3.
          for( int i = 0; i < e.OldItems.Count; i++ )
          {
            _internalList.RemoveAt( e.OldStartingIndex );
          }
          break;
        case NotifyCollectionChangedAction.Replace:
          for( int i = 0; i < e.OldItems.Count; i++ )
          {
            // Items are overwritten in place, so Count is unchanged.
            _internalList[ e.OldStartingIndex + i ] = e.NewItems[ i ];
          }
          break;
        // A Reset carries no items, so the whole source is copied again.
        case NotifyCollectionChangedAction.Reset:
          CloneItemsSource();
          break;
        default:
          break;
      }
    }

    private void VerifyAccessAndHasItemsSource()
    {
      // For a DispatcherObject, this throws InvalidOperationException when called from a thread
      // other than its dispatcher's.
      this.VerifyAccess();

      if( _hasItemsSource )
      {
        throw new NotSupportedException( ExMsg.GetMessage( "ContainedItemCollectionHasItemsSource" ) );
      }
    }

    #endregion

    #region Public Events

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    #endregion //Public Events

    #region IList Members

    /// <summary>
    /// Returns the position reported by the list, which is also the one sent in the Add event.
    /// </summary>
    public int Add( object value )
    {
      VerifyAccessAndHasItemsSource();
      int addedPosition = PrivateAdd( value );

      NotifyCollectionAdd( value, addedPosition );

      return addedPosition;
    }

    public void Clear()
    {
      VerifyAccessAndHasItemsSource();
      _internalList.Clear();

      // A single Reset is raised, not one Remove per item.
      NotifyCollectionReset();
    }

    public bool Contains( object value )
    {
      return _internalList.Contains( value );
    }

    public int IndexOf( object value )
    {
      return _internalList.IndexOf( value );
    }

    public void Insert( int index, object value )
    {
      VerifyAccessAndHasItemsSource();
      _internalList.Insert( index, value );

      NotifyCollectionAdd( value, index );
    }

    public bool IsFixedSize
    {
      get
      {
        return false;
      }
    }

    public bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    public void Remove( object value )
    {
      VerifyAccessAndHasItemsSource();

      // The index is found before removing so that the event can carry it. ArrayList.Remove takes
      // out the first match, which is the same item IndexOf found.
      int index = _internalList.IndexOf( value );

      // If the value is absent, nothing changes and no event is raised.
      if( index != -1 )
      {
        _internalList.Remove( value );

        NotifyCollectionRemove( value, index );
      }
    }

    public void RemoveAt( int index )
    {
      VerifyAccessAndHasItemsSource();

      // The value is read before removal so that the Remove event can include it.
      object value = _internalList[ index ];

      _internalList.RemoveAt( index );

      NotifyCollectionRemove( value, index );
    }

    public object this[ int index ]
    {
      get
      {
        return _internalList[ index ];
      }
      set
      {
        VerifyAccessAndHasItemsSource();

        // The old value is kept so that the Replace event can report both items.
        object oldValue = _internalList[ index ];
        _internalList[ index ] = value;

        NotifyCollectionReplace( oldValue, value );
      }
    }
    #endregion

    #region ICollection Members
    public void CopyTo( Array array, int index )
    {
      throw new Exception( StringResources.ErrorMessages.GetMessage( "MethodNotImplemented" ) );
    }

    public int Count
    {
      get
      {
        return _internalList.Count;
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
        return _internalList.SyncRoot;
      }
    }
    #endregion

    #region IEnumerable Members

    public IEnumerator GetEnumerator()
    {
      return _internalList.GetEnumerator();
    }

    #endregion

    #region IWeakEventListener Members

    /// <summary>
    /// Returning true tells the weak event manager that the event was handled. Events from any
    /// other manager are refused with false.
    /// </summary>
    public bool ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      if( managerType == typeof( CollectionChangedEventManager ) )
      {
        HandleItemsSourceCollectionChanged( sender, ( NotifyCollectionChangedEventArgs )e );
        return true;
      }
      else
      {
        return false;
      }
    }

    #endregion

    #region Private Instance Fields

    /// <summary>
    /// _hasItemsSource is set only by the source constructor, and _internalList holds the items
    /// that every member reads and changes.
    /// </summary>
    private readonly DependencyObject _ownerContainer;
    private readonly bool _hasItemsSource;
    private readonly IList _internalList;
    private readonly IEnumerable _itemsSource;

    #endregion //Private Instance Fields
  }
}
