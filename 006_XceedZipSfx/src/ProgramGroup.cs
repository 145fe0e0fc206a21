/*
 * Models a program-menu group: a title plus a ProgramGroupItemList that the group creates and
 * owns. The constructor subscribes ListChanged to the list's Changed event. As a result, adding,
 * removing or editing an item raises the group's own Changed, just as setting Title does, and a
 * list holding groups hears about edits two levels down.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class ProgramGroup : INotifyChanges
  {
    #region Members

    private string m_title = string.Empty;
    private ProgramGroupItemList m_itemList = new ProgramGroupItemList();

    #endregion Members

    #region Constructors

    /// <summary>
    /// The subscription is made once on the owned list. Items has no setter, so the list is never
    /// swapped out and this subscription stays in effect for the group.
    /// </summary>
    public ProgramGroup( string title )
    {
      m_title = title;
      ( ( INotifyChanges )m_itemList ).Changed += new ChangedEventHandler( ListChanged );
    }

    #endregion Constructors

    #region Public properties

    public string Title
    {
      get
      {
        return m_title;
      }

      set
      {
        m_title = value;
        this.OnChanged();
      }
    }

    public ProgramGroupItemList Items
    {
      get
      {
        return m_itemList;
      }
    }

    #endregion Public properties

    #region Private methods

    /// <summary>
    /// Forwards any change in the item list as the group's Changed, with the group as sender.
    /// </summary>
    private void ListChanged( object sender, EventArgs e )
    {
      this.OnChanged();
    }

    #endregion Private methods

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

    private ChangedEventHandler m_changedDelegate;

    #endregion
  }
}
