/*
 * Describes one program-menu entry as a description and the file it opens. Each setter stores its
 * value and raises the explicitly implemented INotifyChanges.Changed event, so the
 * ProgramGroupItemList holding it, and through that the ProgramGroup, is told of the edit.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class ProgramGroupItem : INotifyChanges
  {
    #region Members

    string m_description = string.Empty;
    string m_fileName = string.Empty;

    #endregion Members

    #region Constructors

    public ProgramGroupItem( string description, string fileToOpen )
    {
      m_description = description;
      m_fileName = fileToOpen;
    }

    #endregion Constructors

    #region Public properties

    public string Description
    {
      get
      {
        return m_description;
      }

      set
      {
        m_description = value;
        this.OnChanged();
      }
    }

    public string FileToOpen
    {
      get
      {
        return m_fileName;
      }

      set
      {
        m_fileName = value;
        // Changed is raised on every assignment, whether or not the value differs, and null is not
        // checked.
        this.OnChanged();
      }
    }

    #endregion Public properties

    #region Private methods

    #endregion Private methods

    #region INotifyChanges Members

    /// <summary>
    /// Explicit implementation; attach through an INotifyChanges cast.
    /// </summary>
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

    /// <summary>
    /// Raises Changed with this item as sender. With no subscribers it does nothing.
    /// </summary>
    void OnChanged( )
    {
      if( m_changedDelegate != null )
        m_changedDelegate( this, new EventArgs() );
    }

    private ChangedEventHandler m_changedDelegate;

    #endregion
  }
}
