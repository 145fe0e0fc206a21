/*
 * Holds the watermark definitions that apply to every page of a document and keeps them in step
 * with each page's own watermark collection. The list is built on demand from the pages
 * themselves: a definition counts when page 0 has it and every other page has a watermark with the
 * same source. Add and ApplyToPage push definitions onto pages that lack them through each page's
 * Watermarks.Add, while Remove and Clear strip matching watermarks from every page. Definitions
 * are compared by reference throughout. A separate dictionary, keyed by object reference, records
 * definitions created while loading, so a later lookup of an XObject with the same reference
 * returns the definition recorded first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class WatermarkDefinitionCollection : IEnumerable<WatermarkDefinition>, IEnumerable
  {
    /// <summary>
    /// Filled only during loading; the first definition recorded for an object reference wins and
    /// later ones are ignored.
    /// </summary>
    private readonly Dictionary<IndirectObjectReference, WatermarkDefinition> m_loadedWatermarkDefinitions = new Dictionary<IndirectObjectReference, WatermarkDefinition>();
    private PdfDocument m_pdfDoc;
    /// <summary>
    /// Null until first needed; EnsureInitialized, Count, the indexer and enumeration each build it
    /// on demand.
    /// </summary>
    private List<WatermarkDefinition> m_watermarkDefinitions;

    internal WatermarkDefinitionCollection( PdfDocument pdfDoc )
    {
      if( pdfDoc == null )
        throw new ArgumentNullException( "pdfDoc" );

      m_pdfDoc = pdfDoc;
    }

    /// <summary>
    /// Gets the number of WatermarkDefintion in this WatermarkCollectionDefinition.
    /// </summary>
    public int Count
    {
      get
      {
        if( m_watermarkDefinitions == null )
          InitWatermarkDefinitions();

        return m_watermarkDefinitions.Count;
      }
    }

    /// <summary>
    /// Gets the WatermarkDefinition at the specified index.
    /// </summary>
    public WatermarkDefinition this[ int index ]
    {
      get
      {
        if( m_watermarkDefinitions == null )
          InitWatermarkDefinitions();

        if( index < 0 )
          throw new ArgumentOutOfRangeException( string.Format( "You are trying to get WatermarkDefinition index {0}. The index must be >= 0.", index ) );

        if( index >= m_watermarkDefinitions.Count )
          throw new ArgumentOutOfRangeException( string.Format( "You are trying to get WatermarkDefinition index {0} from a WatermarkDefinitionCollection containing {1} WatermarkDefinitions.", index, m_watermarkDefinitions.Count ) );

        return m_watermarkDefinitions[ index ];
      }
    }

    /// <summary>
    /// Adds to this WatermarkCollectionDefinition an instance of WatermarkDefinition. This method is immediately available in all the
    /// PDF Document's pages. This method is a not Lazy Init. method.
    /// </summary>
    public void Add( WatermarkDefinition watermarkDefinition )
    {
      if( watermarkDefinition == null )
        throw new ArgumentNullException( "Can't add a null watermarkDefinition." );

      // Builds the list from the pages if it is still null, so existing document-wide definitions
      // are kept alongside the new one.
      this.EnsureInitialized();

      // Do not add the same WatermarkDefinition twice.
      if( m_watermarkDefinitions.Any( x => object.ReferenceEquals( x, watermarkDefinition ) ) )
        return;

      m_watermarkDefinitions.Add( watermarkDefinition );

      // Pages that already report the definition are skipped; WatermarkCollection.Add would also
      // return the existing watermark instead of adding a second one.
      foreach( Page page in m_pdfDoc.Pages )
      {
        if( !page.ContainsWatermarkDefinition( watermarkDefinition ) )
          page.Watermarks.Add( watermarkDefinition );
      }
    }

    /// <summary>
    /// Removes from this WatermarkCollectionDefinition the specific WatermarkDefinition and all its corresponding WatermarkDefinitions on the document pages.
    /// </summary>
    public bool Remove( WatermarkDefinition watermarkDefinition )
    {
      // A null argument returns false rather than throwing, unlike Add.
      if( watermarkDefinition == null )
        return false;

      this.EnsureInitialized();

      int index = m_watermarkDefinitions.FindIndex( x => object.ReferenceEquals( x, watermarkDefinition ) );
      // A definition not in the document-level list returns false and no page is touched, even if
      // some pages hold watermarks built from it.
      if( index < 0 )
        return false;

      // Remove it from the WatermarkDefinitionCollection
      m_watermarkDefinitions.RemoveAt( index );

      // Remove it from all the document pages.
      foreach( Page page in m_pdfDoc.Pages )
      {
        // We run through the list because Page object's pageDefinitionCollection may be empty if Document object's pageDefinitionCollection is never initialized. 
        // However, the Page object's pageDefinitionCollection may contain some data if the Page was viewed in Document Viewer WPF control since reading a page
        // triggers the Page Object's pageDefinitionCollection to be lazy initialized.
        foreach( Watermark watermark in page.Watermarks.Where( x => object.ReferenceEquals( x.Source, watermarkDefinition ) ).ToList() )
        {
          // Goes through WatermarkCollection.Remove, which detaches the watermark from the page
          // and marks that page's list dirty; the ToList snapshot above is needed because this
          // changes the page collection.
          page.Watermarks.Remove( watermark );
        }
      }

      return true;
    }

    /// <summary>
    /// Removes from this WatermarkCollectionDefinition the WatermarkDefinition with a certain index. The method uses WatermarkDefinitionCollection.Remove(WatermarkDefinition watermarkDefinition).
    /// </summary>
    public void RemoveAt( int index )
    {
      // Reading Count triggers lazy initialization, so the range check is made against the built
      // list.
      if( index < 0 || index >= this.Count )
        throw new ArgumentOutOfRangeException( string.Format( "Removing a WatermarkDefinition can only be done between index 0 and the WatermarkDefinitionCollection.Count - 1, and WatermarkCollectionDefinition count is currently {0}.", this.Count ) );

      this.Remove( this[ index ] );
    }

    /// <summary>
    /// Removes all the WatermarkDefinition from this WatermarkCollectionDefinition and all the corresponding Watermarks in the document's pages.
    /// </summary>
    public void Clear()
    {
      this.EnsureInitialized();

      // Copy taken before clearing so that page watermarks can still be matched against the old
      // definitions.
      List<WatermarkDefinition> watermarkDefinitions = m_watermarkDefinitions.ToList();
      m_watermarkDefinitions.Clear();

      foreach( Page page in m_pdfDoc.Pages )
      {
        // We run through the list because Page object's pageDefinitionCollection may be empty if Document object's pageDefinitionCollection is never initialized. 
        // However, the Page object's pageDefinitionCollection may contain some data if the Page was viewed in Document Viewer WPF control since reading a page
        // triggers the Page Object's pageDefinitionCollection to be lazy initialized.
        foreach( Watermark watermark in page.Watermarks.Where( x => watermarkDefinitions.Any( y => object.ReferenceEquals( y, x.Source ) ) ).ToList() )
        {
          // Only watermarks whose source was a document-level definition are removed; definitions
          // added to single pages stay.
          page.Watermarks.Remove( watermark );
        }
      }
    }

    /// <summary>
    /// Lazy Init. the Document's WatermarkDefinitionCollection.
    /// </summary>
    internal void EnsureInitialized()
    {
      if( m_watermarkDefinitions == null )
        this.InitWatermarkDefinitions();
    }

    /// <summary>
    /// Gives the page every document-level definition it does not already report.
    /// </summary>
    internal void ApplyToPage( Page page )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      this.EnsureInitialized();

      foreach( WatermarkDefinition watermarkDefinition in m_watermarkDefinitions )
      {
        if( !page.ContainsWatermarkDefinition( watermarkDefinition ) )
          page.Watermarks.Add( watermarkDefinition );
      }
    }

    /// <summary>
    /// Sets to false the WatermarkDefinitionCollection's dirty flag and
    /// all its WatermarkDefinition's dirty flags.
    /// </summary>
    internal void ClearDirtyFlag()
    {
      // One list is created here and handed to every page's call, so all pages share it;
      // m_watermarkDefinitions itself is not touched.
      List<WatermarkDefinition> watermarkCollection = new List<WatermarkDefinition>();
      foreach( Page page in m_pdfDoc.Pages )
      {
        page.ClearInitializedWatermarkDefinitionDirtyFlags( watermarkCollection );
      }
    }

    internal void AddLoadedWatermarkDefinition( XObject xObject, WatermarkDefinition watermarkDefinition )
    {
      if( xObject == null )
        throw new ArgumentNullException( "xObject" );
      if( watermarkDefinition == null )
        throw new ArgumentNullException( "watermarkDefinition" );

      // XObjects without an object reference are not recorded, and TryGetLoadedWatermarkDefinition
      // returns false for them.
      if( xObject.ObjectReference == null )
        return;
      if( !m_loadedWatermarkDefinitions.ContainsKey( xObject.ObjectReference ) )
      {
        m_loadedWatermarkDefinitions.Add( xObject.ObjectReference, watermarkDefinition );
      }
    }

    internal bool TryGetLoadedWatermarkDefinition( XObject xObject, out WatermarkDefinition watermarkDefinition )
    {
      watermarkDefinition = null;
      if( xObject == null || xObject.ObjectReference == null )
        return false;

      return m_loadedWatermarkDefinitions.TryGetValue( xObject.ObjectReference, out watermarkDefinition );
    }

    internal bool Contains( WatermarkDefinition watermarkDefinition )
    {
      if( watermarkDefinition == null )
        return false;

      this.EnsureInitialized();

      // Only document-level definitions count; a definition added to a single page is not
      // contained.
      return m_watermarkDefinitions.Any( x => object.ReferenceEquals( x, watermarkDefinition ) );
    }

    /// <summary>
    /// Method called by EnsureInitialized() method which is called only once
    /// everytime one a WatermarkDefinitionCollection method or method needing the 
    /// WatermarkDefinitionCollection data is called. 
    /// </summary>
    private void InitWatermarkDefinitions()
    {
      m_watermarkDefinitions = new List<WatermarkDefinition>();
      List<Page> pages = m_pdfDoc.Pages.ToList();

      // With no pages the list stays empty but non-null, so initialization does not repeat.
      if( pages.Count == 0 )
        return;

      // Get a list of unique watermarks.  These can be compared by reference, since the definition's image, 
      // text style, and opacity are all read-only.
      foreach( Watermark watermark in pages[ 0 ].Watermarks )
      {
        var watermarkDefinition = watermark.Source;
        // Example: page 0 holds A and B and page 1 holds only A, giving [A]; a duplicate A on page
        // 0 is added once. Definitions found only on later pages are never considered, since page
        // 0 alone supplies candidates.
        if( !m_watermarkDefinitions.Any( x => object.ReferenceEquals( x, watermarkDefinition ) )  //not already existing in list of watermark definition
            && pages.Skip( 1 ).All( page => page.Watermarks.Any( x => object.ReferenceEquals( x.Source, watermarkDefinition ) ) ) ) // all the other pages have that watermark def?
        {
          m_watermarkDefinitions.Add( watermarkDefinition );
        }

      }
    }

    #region Enumerable Implementation

    /// <summary>
    /// Yields from the live list, so adding or removing definitions while enumerating makes List's
    /// enumerator throw.
    /// </summary>
    public IEnumerator<WatermarkDefinition> GetEnumerator()
    {
      if( m_watermarkDefinitions == null )
        InitWatermarkDefinitions();

      foreach( WatermarkDefinition watermarkDefinition in m_watermarkDefinitions )
      {
        yield return watermarkDefinition;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion

  }
}
