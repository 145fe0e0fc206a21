/*
 * Exposes the distinct image definitions used across a document's pages as a list built on demand,
 * and keeps a separate cache from indirect object references to image definitions loaded from the
 * file. The list is built on the first Count, indexer or enumeration call by scanning every page's
 * images and keeping each Source once, compared by reference; Invalidate drops the list so that
 * the next access rebuilds it. Removal acts on the pages: removing a definition removes every page
 * image whose Source is that definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class ImageDefinitionCollection : IEnumerable<ImageDefinition>
  {
    internal ImageDefinitionCollection(PdfDocument pdfDoc)
    {
      if(pdfDoc == null)
        throw new ArgumentNullException("pdfDoc");

      m_pdfDoc = pdfDoc;
      m_imageDefinitions = null;
    }

    public int Count
    {
      get
      {
        EnsureInitialized();
        return m_imageDefinitions.Count;
      }
    }

    public ImageDefinition this[int index]
    {
      get
      {
        EnsureInitialized();
        if(index < 0 || index >= m_imageDefinitions.Count)
          throw new ArgumentOutOfRangeException("index");

        return (m_imageDefinitions[index]);
      }
    }

    public bool Remove(ImageDefinition imageDefinition)
    {
      if(imageDefinition == null)
        return false;

      bool removed = false;
      foreach(Page page in m_pdfDoc.Pages)
      {
        // ToList takes a snapshot so that page.Images can be modified while the loop runs.
        foreach(Image image in page.Images.ToList())
        {
          if(!object.ReferenceEquals(image.Source, imageDefinition))
            continue;

          if(page.Images.Remove(image))
            removed = true;
        }
      }

      // The built list is updated only when it exists and at least one page image was actually
      // removed.
      if(removed && m_imageDefinitions != null)
      {
        m_imageDefinitions.RemoveAll(x => object.ReferenceEquals(x, imageDefinition));
      }

      return removed;
    }

    public void RemoveAt(int index)
    {
      // The indexer builds the list and checks the range before the removal.
      this.Remove(this[index]);
    }

    /// <summary>
    /// Empties every page's image collection and drops the built list.
    /// </summary>
    public void Clear()
    {
      foreach(Page page in m_pdfDoc.Pages)
      {
        page.Images.Clear();
      }

      this.Invalidate();
    }

    internal void Invalidate()
    {
      if(m_imageDefinitions != null)
      {
        m_imageDefinitions.Clear();
      }
      m_imageDefinitions = null;
    }

    internal bool TryGetLoadedImageDefinition(XObject xObject, out ImageDefinition imageDefinition)
    {
      imageDefinition = null;
      if(xObject == null || xObject.ObjectReference == null)
        return (false);

      // Images without an object reference are never found here, matching the skip in
      // AddLoadedImageDefinition.
      return (m_loadedImageDefinitions.TryGetValue(xObject.ObjectReference, out imageDefinition));
    }

    internal void AddLoadedImageDefinition(XObject xObject, ImageDefinition imageDefinition)
    {
      if(xObject == null)
        throw new ArgumentNullException("xObject");
      if(imageDefinition == null)
        throw new ArgumentNullException("imageDefinition");

      // Inline XObject images do not have an object reference and cannot be
      // cached reliably for reuse.
      if(xObject.ObjectReference == null)
        return;

      // The first definition recorded for a reference is kept, and later ones for the same
      // reference are ignored.
      if(!m_loadedImageDefinitions.ContainsKey(xObject.ObjectReference))
        m_loadedImageDefinitions.Add(xObject.ObjectReference, imageDefinition);
    }

    internal void ClearDirtyFlag()
    {
      if(m_imageDefinitions != null)
      {
        foreach(ImageDefinition imageDefinition in m_imageDefinitions)
        {
          imageDefinition.SetIsDirty(false);
        }
      }

      // Distinct is used because several references can map to the same definition.
      foreach(ImageDefinition imageDefinition in m_loadedImageDefinitions.Values.Distinct())
      {
        imageDefinition.SetIsDirty(false);
      }
    }

    private void EnsureInitialized()
    {
      if(m_imageDefinitions != null)
        return;

      m_imageDefinitions = new List<ImageDefinition>();

      foreach(Page page in m_pdfDoc.Pages)
      {
        foreach(Image image in page.Images)
        {
          // Duplicates are detected by reference, and definitions keep the order in which they
          // first appear across the pages.
          if(!m_imageDefinitions.Any(x => object.ReferenceEquals(x, image.Source)))
            m_imageDefinitions.Add(image.Source);
        }
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    public IEnumerator<ImageDefinition> GetEnumerator()
    {
      EnsureInitialized();
      return m_imageDefinitions.GetEnumerator();
    }

    PdfDocument m_pdfDoc;
    List<ImageDefinition> m_imageDefinitions;
    readonly Dictionary<IndirectObjectReference, ImageDefinition> m_loadedImageDefinitions = new Dictionary<IndirectObjectReference, ImageDefinition>();
  }
}
