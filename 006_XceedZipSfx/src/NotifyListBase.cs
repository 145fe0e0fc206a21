/*
 * Adds change notification to the ListBase collection from Xceed.Utils.Collections. Its insert,
 * remove, set and clear overrides attach OnItemChanged to each element that implements
 * INotifyChanges, and detach it when the element leaves. Each of these overrides then raises the
 * list's own Changed event. An edit inside an element is therefore reported as the list's Changed
 * event, and lists held inside items, as in ProgramGroup, pass it further up.
 */
using System;

using Xceed.Utils.Collections;

namespace Xceed.Zip.Sfx
{
  public class NotifyListBase : ListBase, INotifyChanges
  {
    internal NotifyListBase() : base()
    {
    }

    internal NotifyListBase( NotifyListBase template ) : base( template )
    {
    }

    #region INotifyChanges Members

    event ChangedEventHandler INotifyChanges.Changed
    {
      add
      {
        m_changedDelegate += value;
      }
      remove
      {
        m_changedDelegate -= value;
      }
    }

    void OnChanged()
    {
      if( m_changedDelegate != null )
        m_changedDelegate( this, new EventArgs() );
    }

    #endregion INotifyChanges Members

    private ChangedEventHandler m_changedDelegate;

    /// <summary>
    /// Relays any element's Changed as this list's Changed, with the list, not the element, as
    /// sender.
    /// </summary>
    internal void OnItemChanged( object sender, EventArgs e )
    {
      this.OnChanged();
    }

    protected override void OnInsertComplete( int index, object value )
    {
      INotifyChanges item = value as INotifyChanges;
      if( item != null )
      {
        item.Changed += new ChangedEventHandler( OnItemChanged );
      }

      this.OnChanged();
    }

    protected override void OnRemoveComplete( int index, object value )
    {
      INotifyChanges item = value as INotifyChanges;
      if( item != null )
      {
        // Removing with a new delegate works because delegates compare equal when they share
        // target and method, so the handler added on insert is the one removed.
        item.Changed -= new ChangedEventHandler( OnItemChanged );
      }

      this.OnChanged();
    }

    protected override void OnClear( ref bool cancel )
    {
      // We need to unregister all the existing handlers.
      foreach( object item in base.Array )
      {
        INotifyChanges notifiedItem = item as INotifyChanges;
        if( notifiedItem != null )
        {
          notifiedItem.Changed -= new ChangedEventHandler( OnItemChanged );
        }
      }

      this.OnChanged();
    }

    protected override void OnSetComplete( int index, object oldValue, object newValue )
    {
      // The replaced element is detached before the new one is attached. If both are the same
      // object, it ends with exactly one subscription, as before.
      INotifyChanges itemToRemove = oldValue as INotifyChanges;
      if( itemToRemove != null )
      {
        itemToRemove.Changed -= new ChangedEventHandler( OnItemChanged );
      }

      INotifyChanges itemToAdd = newValue as INotifyChanges;
      if( itemToAdd != null )
      {
        itemToAdd.Changed += new ChangedEventHandler( OnItemChanged );
      }

      this.OnChanged();
    }
  }
}
