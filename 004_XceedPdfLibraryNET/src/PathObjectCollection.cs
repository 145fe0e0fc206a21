/*
 * Presents the path objects of every page as one list. The list is built on first read by
 * appending each page's paths in page order and is kept until Invalidate discards it. Remove and
 * Clear are delegated to each page's collection, which updates the page content.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  public class PathObjectCollection : IEnumerable<PathObject>
  {
    private PdfDocument m_pdfDoc;
    private List<PathObject> m_pathObjects;

    internal PathObjectCollection(PdfDocument pdfDoc)
    {
      m_pdfDoc = pdfDoc ?? throw new ArgumentNullException("pdfDoc");
    }

    public int Count
    {
      get
      {
        EnsureInitialized();

        return m_pathObjects.Count;
      }
    }

    public PathObject this[int index]
    {
      get
      {
        EnsureInitialized();

        if ((index < 0) || (index >= m_pathObjects.Count))
        {
          throw new ArgumentOutOfRangeException("index");
        }

        return m_pathObjects[index];
      }
    }

    public bool Remove(PathObject pathObject)
    {
      if (pathObject == null)
      {
        throw new ArgumentNullException("pathObject");
      }

      bool removed = false;

      foreach (Page page in m_pdfDoc.Pages)
      {
        // Every page is tried, so an object listed on several pages is removed from each one; the
        // result is true if any page held it.
        if (page.Paths.Remove(pathObject))
        {
          removed = true;
        }
      }

      return removed;
    }

    public void RemoveAt(int index)
    {
      // The index is looked up in the cached list, and removal then goes by object across all
      // pages.
      Remove(this[index]);
    }

    public void Clear()
    {
      foreach (Page page in m_pdfDoc.Pages)
      {
        page.Paths.Clear();
      }
    }

    internal void Invalidate()
    {
      if (m_pathObjects != null)
      {
        m_pathObjects.Clear();
      }

      // Setting the list to null makes the next Count, indexer call or enumeration rebuild it from
      // the pages.
      m_pathObjects = null;
    }

    private void EnsureInitialized()
    {
      if (m_pathObjects != null)
      {
        return;
      }

      m_pathObjects = new List<PathObject>();

      foreach (Page page in m_pdfDoc.Pages)
      {
        m_pathObjects.AddRange(page.Paths);
      }
    }

    public IEnumerator<PathObject> GetEnumerator()
    {
      EnsureInitialized();

      return m_pathObjects.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
