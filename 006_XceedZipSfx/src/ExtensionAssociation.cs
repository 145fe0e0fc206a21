/*
 * Describes one file-extension association as three strings: the extension, the application and a
 * description. Each property setter stores its value and then raises the explicitly implemented
 * INotifyChanges.Changed event, which is how an ExtensionAssociationList holding the item learns
 * of the edit. The constructor stores its arguments without raising anything.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class ExtensionAssociation : INotifyChanges
  {
    #region Members

    string m_extension = string.Empty;
    string m_application = string.Empty;
    string m_description = string.Empty;

    #endregion Members

    #region Constructors

    public ExtensionAssociation( string extension, string application, string description )
    {
      m_extension = extension;
      m_application = application;
      m_description = description;
    }

    #endregion Constructors

    #region Public properties

    public string Extension
    {
      get
      {
        return m_extension;
      }

      set
      {
        m_extension = value;
        // Changed is raised even when the new value equals the old one. Null is stored without a
        // check.
        this.OnChanged();
      }
    }

    public string Application
    {
      get
      {
        return m_application;
      }

      set
      {
        m_application = value;
        this.OnChanged();
      }
    }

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

    #endregion Public properties

    #region Private methods

    #endregion Private methods

    #region INotifyChanges Members

    /// <summary>
    /// This is implemented explicitly, so a subscriber must cast to INotifyChanges before
    /// attaching, as NotifyListBase does.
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
    /// Raises Changed with this object as sender and a new EventArgs. With no subscribers it does
    /// nothing.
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
