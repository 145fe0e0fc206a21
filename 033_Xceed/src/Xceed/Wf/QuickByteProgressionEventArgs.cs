/*
 * Read-only carrier for byte progress: the current item's name, bytes processed, total bytes and
 * percent, plus the same three figures across all items.
 */
using System;

namespace Xceed.Wf
{
  public class QuickByteProgressionEventArgs : EventArgs
  {
    /// <summary>
    /// The constructor always overwrites this empty default, so a null name argument gives a null
    /// CurrentItemName.
    /// </summary>
    private string m_currentItemName = string.Empty;
    private long m_currentItemBytesProcessed;
    private long m_currentItemTotalBytes;
    private byte m_currentItemPercent;
    private long m_allItemsBytesProcessed;
    private long m_allItemsTotalBytes;
    private byte m_allItemsPercent;

    public QuickByteProgressionEventArgs(
        string currentItemName,
        long currentItemBytesProcessed,
        long currentItemTotalBytes,
        byte currentItemPercent,
        long allItemsBytesProcessed,
        long allItemsTotalBytes,
        byte allItemsPercent )
    {
      m_currentItemName = currentItemName;
      m_currentItemBytesProcessed = currentItemBytesProcessed;
      m_currentItemPercent = currentItemPercent;
      m_currentItemTotalBytes = currentItemTotalBytes;
      m_allItemsBytesProcessed = allItemsBytesProcessed;
      m_allItemsTotalBytes = allItemsTotalBytes;
      m_allItemsPercent = allItemsPercent;
    }

    public string CurrentItemName
    {
      get
      {
        return m_currentItemName;
      }
    }

    public long CurrentItemBytesProcessed
    {
      get
      {
        return m_currentItemBytesProcessed;
      }
    }

     public long CurrentItemTotalBytes
    {
      get
      {
        return m_currentItemTotalBytes;
      }
    }

    /// <summary>
    /// Percents are stored as byte, so they are limited to 0 to 255, and are widened to long when
    /// read.
    /// </summary>
    public long CurrentItemPercent
    {
      get
      {
        return m_currentItemPercent;
      }
    }

    public long AllItemsBytesProcessed
    {
      get
      {
        return m_allItemsBytesProcessed;
      }
    }

    public long AllItemsTotalBytes
    {
      get
      {
        return m_allItemsTotalBytes;
      }
    }

    /// <summary>
    /// Returns the all-items percent given to the constructor, not a byte count.
    /// </summary>
    public long AllItemsTotalPercent
    {
      get
      {
        return m_allItemsPercent;
      }
    }
  }
}
