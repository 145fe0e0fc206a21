/*
 * Keeps one page's path objects in a list and keeps the page in step with it. Each public removal
 * also calls the page's RemovePathObject for every object taken out. Add marks the document-wide
 * path list stale so it is rebuilt on its next read. RemoveContent clips each path against an area
 * and drops any path lying wholly inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class PagePathObjectCollection : IEnumerable<PathObject>
  {
    private Page m_page;
    private List<PathObject> m_pagePathObjects;

    internal PagePathObjectCollection(Page page)
    {
      m_page = page ?? throw new ArgumentNullException("page");

      m_pagePathObjects = new List<PathObject>();
    }

    public int Count => m_pagePathObjects.Count;

    public PathObject this[int index]
    {
      get
      {
        if ( ( index < 0 ) || ( index >= Count ) )
        {
          throw new ArgumentOutOfRangeException("index");
        }

        return m_pagePathObjects[index];
      }
    }

    public bool Remove (PathObject pathObject)
    {
      if (pathObject == null)
      {
        throw new ArgumentNullException("pathObject");
      }

      var removed = m_pagePathObjects.Remove(pathObject);

      if (removed)
      {
        // The page is told only when the object was actually in this list.
        m_page.RemovePathObject(pathObject);
      }

      return removed;
    }

    public void RemoveAt (int index)
    {
      // Going through the indexer range-checks the index before anything is removed.
      var pathObject = this[index];

      m_pagePathObjects.RemoveAt(index);

      m_page.RemovePathObject(pathObject);
    }

    public void Clear()
    {
      if (m_pagePathObjects.Count > 0)
      {
        // Every object is detached from the page before the list is emptied; an empty list does
        // nothing.
        m_pagePathObjects.ForEach(pathObject => m_page.RemovePathObject(pathObject));

        m_pagePathObjects.Clear();
      }
    }

    internal void Add(PathObject pathObject)
    {
      m_pagePathObjects.Add(pathObject);

      // Drops the cached document-wide list so its next read includes this object.
      m_page.Document.Paths.Invalidate();
    }

    internal void AddRange(IEnumerable<PathObject> pathObjects)
    {
      m_pagePathObjects.AddRange(pathObjects);
    }

    internal bool IsAnyPathObjectDirty()
    {
      return m_pagePathObjects.Any(pathObject => pathObject.IsDirty());
    }

    internal void ClearDirtyFlag()
    {
      foreach ( var pthObj in m_pagePathObjects )
      {
        pthObj.SetIsDirty(false);
      }
    }

    internal bool RemoveContent(Rectangle area, PartialElementHandling partialElementHandling)
    {
      bool didRemoveContent = false;

      // Walks backwards so that RemoveAt(i) does not shift the indices still to be visited. The |=
      // keeps the result true once any object reports removed content.
      for (int i = m_pagePathObjects.Count - 1; i >= 0; i-- )
      {
        PathObject pathObject = m_pagePathObjects[i];

        didRemoveContent |= pathObject.RemoveContent( area, m_page, partialElementHandling, out var pathObjectFullyContainedInArea );

        if (pathObjectFullyContainedInArea)
        {
          RemoveAt(i);
        }
      }

      return didRemoveContent;
    }

    public IEnumerator<PathObject> GetEnumerator()
    {
      return m_pagePathObjects.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
