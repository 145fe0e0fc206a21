/*
 * Describes one file to copy as a source name and a destination name. Each setter stores its value
 * and then raises the explicitly implemented INotifyChanges.Changed event so a containing
 * FileCopyList hears of the edit. The constructor stores its arguments without notifying.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class FileCopy : INotifyChanges
  {
    #region Members

    string m_sourceFileName = string.Empty;
    string m_destFileName = string.Empty;

    #endregion Members

    #region Constructors

    public FileCopy( string sourceFileName, string destinationFileName )
    {
      m_sourceFileName = sourceFileName;
      m_destFileName = destinationFileName;
    }

    #endregion Constructors

    #region Public properties

    public string SourceFileName
    {
      get
      {
        return m_sourceFileName;
      }

      set
      {
        m_sourceFileName = value;
        // Changed fires on every assignment, even an unchanged or null value.
        this.OnChanged();
      }
    }

    public string DestinationFileName
    {
      get
      {
        return m_destFileName;
      }

      set
      {
        m_destFileName = value;
        this.OnChanged();
      }
    }

    #endregion Public properties

    #region Private methods

    #endregion Private methods

    #region INotifyChanges Members

    /// <summary>
    /// This is explicit, so subscribers must cast to INotifyChanges to attach.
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
    /// Raises Changed with this FileCopy as sender. With no subscribers it does nothing.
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
