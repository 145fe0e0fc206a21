/*
 * Passes the zip file name and disk number to a disk-required handler, along with a
 * caller-supplied object that the handler can replace through the UserParams setter.
 */
using System;

namespace Xceed.Wf.Zip
{
  public class QuickDiskRequiredEventArgs : EventArgs
  {
    public QuickDiskRequiredEventArgs( string zipFileName, int diskNumber, object userParams )
    {
      m_zipFileName = zipFileName;
      m_diskNumber = diskNumber;
      m_userParams = userParams;
    }

    public string ZipFileName
    {
      get
      {
        return m_zipFileName;
      }
    }

    public int DiskNumber
    {
      get
      {
        return m_diskNumber;
      }
    }

    public object UserParams
    {
      get
      {
        return m_userParams;
      }

      set
      {
        m_userParams = value;
      }
    }

    /// <summary>
    /// The constructor always overwrites this field, so a null argument replaces the empty default.
    /// </summary>
    private string m_zipFileName = string.Empty;
    private int m_diskNumber;
    private object m_userParams;
  }
}
