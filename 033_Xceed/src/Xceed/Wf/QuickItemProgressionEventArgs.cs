/*
 * Carries per-item progress to QuickItemProgression handlers. Every value is read-only except
 * Abort, which ItemProgressionCallback copies back to its ref abort parameter after all handlers
 * have run.
 */
using System;

namespace Xceed.Wf
{
  public class QuickItemProgressionEventArgs : EventArgs
  {
    private string m_currentItemName = string.Empty;
    private long m_itemsProcessed;
    private long m_itemsTotalCount;
    private byte m_itemsProcessedPercent;
    private bool m_abort;

    public QuickItemProgressionEventArgs(
        string currentItemName,
        long itemsProcessed,
        long itemsTotalCount,
        byte itemsProcessedPercent,
        bool abort )
    {
      m_currentItemName = currentItemName;
      m_itemsProcessed = itemsProcessed;
      m_itemsTotalCount = itemsTotalCount;
      m_itemsProcessedPercent = itemsProcessedPercent;
      m_abort = abort;
    }

    public string CurrentItemName
    {
      get
      {
        return m_currentItemName;
      }
    }

    /// <summary>
    /// One instance is shared by every handler of a callback, so the last value written is the one
    /// returned.
    /// </summary>
    public bool Abort
    {
      get
      {
        return m_abort;
      }
      set
      {
        m_abort = value;
      }
    }

    public long ItemsProcessed
    {
      get
      {
        return m_itemsProcessed;
      }
    }
        
    public long ItemsTotalCount
    {
      get
      {
        return m_itemsTotalCount;
      }
    }

    public long ItemsProcessedPercent
    {
      get
      {
        return m_itemsProcessedPercent;
      }
    }
  }
}
