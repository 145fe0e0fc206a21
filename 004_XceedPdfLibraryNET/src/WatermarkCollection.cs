/*
 * Keeps the watermarks placed on one page, each tied to its source definition, and records whether
 * that list has changed since the last save. Add resolves the definition's placement against the
 * page into bounds, wraps it in a Watermark and registers a content item with the page. Remove by
 * definition, RemoveAt and RemoveContent all go through Remove(Watermark), which also detaches the
 * watermark from the page. Most changing calls first make the document-wide definition collection
 * initialize itself, so its lazy scan of page watermarks runs before this page changes. Write
 * emits every watermark's XObjects only when something is dirty or a full rewrite is requested,
 * while LoadRange fills the list during loading without marking it dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Xceed.PdfLibrary.NET
{
  public class WatermarkCollection:IEnumerable<Watermark>, IEnumerable
  {
    /// <summary>
    /// Owning page, used to resolve placements, manage content items and reach the document's
    /// definition collection.
    /// </summary>
    private readonly Page m_page;

    private readonly List<Watermark> m_watermarks;
    /// <summary>
    /// Set by Add, Remove and Clear and reset only by Write; LoadRange leaves it alone so freshly
    /// loaded watermarks do not force a rewrite.
    /// </summary>
    private bool m_isDirty = false;

    internal WatermarkCollection( Page page ) : base()
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      m_page = page;

      m_watermarks = new List<Watermark>();
    }

    /// <summary>
    /// Gets the number of Watermarks in this WatermarkCollection.
    /// </summary>
    public int Count
    {
      get
      {
        return m_watermarks.Count;
      }
    }

    /// <summary>
    /// Gets the Watermark at the specified index.
    /// </summary>
    public Watermark this[ int index ]
    {
      get
      {
        if( index >= this.Count )
          throw new ArgumentOutOfRangeException( "You are trying to get Watermark index " + index.ToString() + " from a WatermarkCollection containing " + this.Count.ToString() + " Watermarks." );

        if( index < 0 )
          throw new ArgumentOutOfRangeException( "You are trying to get Watermark index " + index.ToString() + ". The index must be greater than or equal to 0." );

        return m_watermarks[ index ];
      }
    }

    /// <summary>
    /// Adds to this WatermarkCollection an instance of Watermark based on the passed in WatermarkDefinition.
    /// </summary>
    public Watermark Add( WatermarkDefinition watermarkDefinition )
    {
      if( watermarkDefinition == null )
        throw new ArgumentNullException( "watermarkDefinition" );

      // Build the document-level definitions now, because their lazy scan reads every page's
      // watermarks and would otherwise be computed from an already changed page.
      m_page.Document.Watermarks.EnsureInitialized();

      // Do not add the same WatermarkDefinition twice.
      Watermark watermark = m_watermarks.FirstOrDefault( x => object.ReferenceEquals( x.Source, watermarkDefinition ) );
      // Adding a definition already on this page returns the existing Watermark and leaves the
      // dirty flag unchanged.
      if( watermark != null )
        return watermark;

      // Example: a Center placement of 200x100 content on a 600x800 page resolves to a 200x100
      // rectangle at (200, 350).
      var bounds = watermarkDefinition.Placement.Resolve( m_page, watermarkDefinition );
      var newWatermark = new Watermark( watermarkDefinition, bounds );
      AddCore( newWatermark );

      m_page.AddNewContentItemIfMissing( newWatermark );

      m_isDirty = true;

      return newWatermark;
    }

    /// <summary>
    /// Removes the Watermarks built using the specified WatermarkDefinition from this WatermarkCollection.
    /// </summary>
    public bool Remove( WatermarkDefinition watermarkDefinition )
    {
      if( watermarkDefinition == null )
        throw new ArgumentNullException( "watermarkDefinition" );

      // Snapshot with ToList because each Remove(Watermark) call below changes m_watermarks during
      // the loop; the result is true when at least one watermark matched.
      List<Watermark> watermarksToRemove = m_watermarks.Where( x => object.ReferenceEquals( x.Source, watermarkDefinition ) ).ToList();
      foreach( Watermark watermark in watermarksToRemove )
      {
        Remove( watermark );
      }

      return watermarksToRemove.Count > 0;
    }

    /// <summary>
    /// Removes a Watermark from this WatermarkCollection.
    /// </summary>
    public bool Remove( Watermark watermark )
    {
      if( watermark == null )
        throw new ArgumentNullException( "watermark" );

      m_page.Document.Watermarks.EnsureInitialized();

      var index = m_watermarks.FindIndex( x => x == watermark );
      // A watermark not in this list returns false without touching the page or the dirty flag.
      if( index < 0 )
        return false;

      m_watermarks.RemoveAt( index );

      m_page.RemoveWatermark( watermark );
      m_isDirty = true;
      return true;
    }

    /// <summary>
    /// Removes a Watermark from this WatermarkCollection with a certain index.
    /// </summary>
    public void RemoveAt( int index )
    {
      if( index < 0 || index >= this.Count )
        throw new ArgumentOutOfRangeException( string.Format( "Removing a Watermark can only be done between index 0 and the Watermarks.Count - 1, and Watermark count is currently {0}.", this.Count ) );

      // Delegates so that page cleanup and the dirty flag are handled in one place.
      Remove( this[ index ] );
    }

    /// <summary>
    /// Removes all the watermarks from this WatermarkCollection.
    /// </summary>
    public void Clear()
    {
      m_page.Document.Watermarks.EnsureInitialized();

      // An empty list returns early, so clearing a page with no watermarks does not mark it dirty.
      if( m_watermarks.Count == 0 )
        return;

      // Each watermark is detached from the page before the list itself is emptied.
      m_watermarks.ForEach( watermark => m_page.RemoveWatermark( watermark ) );
      m_watermarks.Clear();
      m_isDirty = true;
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal bool IsAnyWatermarkDirty()
    {
      return m_watermarks.Any( watermark => watermark.IsDirty() );
    }

    internal IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      List<ObjectToken> objectTokens = new List<ObjectToken>();

      // A clean list whose watermarks are all clean writes nothing and returns an empty token
      // list, unless a full rewrite is requested.
      if( this.IsDirty() || this.IsAnyWatermarkDirty() || saveOptions.FullRewrite() )
      {
        foreach( Watermark watermark in this )
        {
          IList<ObjectToken> watermarkTokens = watermark.Source.WriteXObject( stream, m_page, saveOptions );
          objectTokens.AddRange( watermarkTokens );

          m_page.AddXObject();
          m_page.AddNewContentItemIfMissing( watermark );
        }

        // Only the collection's flag is reset here; the watermarks' own dirty flags are left as
        // they are.
        m_isDirty = false;
      }

      return objectTokens;
    }

    /// <summary>
    /// Adds directly to the Watermark collection without flagging IsDirty as true.
    /// This method should be used only when loading the file.
    /// </summary>
    internal void LoadRange( IEnumerable<Watermark> watermarks )
    {
      if( watermarks == null )
        throw new ArgumentNullException( "watermarks" );

      foreach( Watermark watermark in watermarks )
      {
        // Goes through AddCore so an instance already in the list is skipped.
        AddCore( watermark );
      }
    }

    internal bool RemoveContent( Rectangle area, ContentRemovalOptions options )
    {
      // Empty or zero-size areas remove nothing.
      if( area.IsEmpty || area.Width <= 0 || area.Height <= 0)
        return false;

      m_page.Document.Watermarks.EnsureInitialized();

      bool removed = false;
      // Walks backward because Remove can delete the current entry, which keeps the earlier
      // indices valid.
      for( int i = m_watermarks.Count - 1; i >= 0; i-- )
      {
        var watermark = m_watermarks[i];
        bool removeDefinition;
        // The watermark reports whether it removed content in the area and whether its whole
        // definition should go; only in that second case is it taken off the list and the page,
        // but either way the result becomes true.
        if(watermark.RemoveContent( m_page, area, options, out removeDefinition) )
        {
          if(removeDefinition)
          {
            Remove( watermark );
          }

          removed = true;
        }
      }

      return removed;
    }

    private void AddCore( Watermark watermark )
    {
      // Duplicate guard by instance, unlike Add, which matches by source definition.
      if( m_watermarks.Any( x => x == watermark ) )
        return;

      m_watermarks.Add( watermark );
    }

    /// <summary>
    /// Yields straight from the live list, so changing the collection while enumerating makes
    /// List's enumerator throw.
    /// </summary>
    public IEnumerator<Watermark> GetEnumerator()
    {
      foreach( var watermark in m_watermarks )
      {
        yield return watermark;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
