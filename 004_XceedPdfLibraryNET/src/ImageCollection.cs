/*
 * Ordered list of the Image objects on one page. Public removal also calls Page.RemoveImage so
 * that the list and the page stay in step. LoadRange fills the list without notifying the
 * document, while Add also invalidates the document-wide image list. Write saves each distinct
 * ImageDefinition once, even when several images share it, and the dirty helpers let the page test
 * and reset the images' change flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class ImageCollection : IEnumerable<Image>, IEnumerable
  {
    private Page m_page;
    private List<Image> m_images;

    internal ImageCollection( Page page )
    {
      m_page = page ?? throw new ArgumentNullException( "page" );
      m_images = new List<Image>();
    }

    public int Count
    {
      get
      {
        return m_images.Count;
      }
    }

    public Image this[ int index ]
    {
      get
      {
        if( index < 0 || index >= Count )
          throw new ArgumentOutOfRangeException( "index" );

        return m_images[ index ];
      }
    }

    public bool Remove( Image image )
    {
      if( image == null )
        throw new ArgumentNullException( "image" );

      // Matching is by reference, so an equal but separate Image is not found.
      int index = m_images.FindIndex( x => ReferenceEquals( x, image ) );
      if( index < 0 )
        return false;

      RemoveAt( index );
      return true;
    }

    public void RemoveAt( int index )
    {
      // The indexer validates the index before the list or the page is touched.
      var image = this[ index ];
      m_images.RemoveAt( index );
      m_page.RemoveImage( image );
    }

    public void Clear()
    {
      if( m_images.Count > 0 )
      {
        // Every image is removed from the page before the list is emptied.
        m_images.ForEach( image => m_page.RemoveImage( image ) );
        m_images.Clear();
      }
    }

    public IList<string> Export( string folderPath )
    {
      if( folderPath == null )
        throw new ArgumentNullException( "folderPath" );

      if( folderPath == string.Empty )
        throw new ArgumentException( "folderPath" );

      if( !Directory.Exists( folderPath ) )
        Directory.CreateDirectory( folderPath );

      var result = new List<string>();
      for( int i = 0; i < m_images.Count; i++ )
      {
        // Files are named image-1, image-2 and so on without an extension; Image.Export appends
        // the right one, and the returned paths follow the collection order.
        var path = System.IO.Path.Combine( folderPath, string.Format( "image-{0}", i + 1 ) );
        var extractedPath = m_images[ i ].Export( path );
        result.Add( extractedPath );
      }

      return result;
    }

    internal void Add( Image image )
    {
      AddCore( image );
      m_page.Document.Images.Invalidate();
    }

    internal void LoadRange( IEnumerable<Image> images )
    {
      if( images == null )
        throw new ArgumentNullException( "images" );

      foreach( Image image in images )
        AddCore( image );

    }

    internal IList<ObjectToken> Write( Stream stream, Page page, SaveOptions saveOptions )
    {
      var objects = new List<ObjectToken>();

      // Keeping only the first occurrence of each definition instance makes sure a definition shared by several images is written only once.
      ImageDefinition[] imageDefinitions = m_images.Select( x => x.Source ).Where( ( x, i ) => m_images.FindIndex( y => ReferenceEquals( y.Source, x ) ) == i ).ToArray();
      foreach( ImageDefinition definition in imageDefinitions )
        objects.AddRange( definition.Write( stream, page, saveOptions ) );

      return objects;
    }

    internal bool IsAnyImageDirty()
    {
      return m_images.Any( image => image.IsDirty() );
    }

    internal void ClearDirtyFlag()
    {
      foreach( Image image in m_images )
        image.SetIsDirty( false );
    }

    internal bool RemoveContent( Rectangle area, PartialElementHandling partialElementHandling )
    {
      bool modified = false;

      // Walking backwards means RemoveAt never shifts an index that is still to be visited.
      for( int i = m_images.Count - 1; i >= 0; i-- )
      {
        var image = m_images[ i ];
        // The non-short-circuit |= makes every image run RemoveContent even after an earlier one
        // reported a change.
        modified |= image.RemoveContent( area, m_page, partialElementHandling, out bool removeImage );

        if( removeImage )
          RemoveAt( i );
      }

      return modified;
    }

    private void AddCore( Image image )
    {
      if( image == null )
        throw new ArgumentNullException( "image" );

      m_images.Add( image );
    }

    #region IEnumerable<Image> Members

    public IEnumerator<Image> GetEnumerator()
    {
      return m_images.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    #endregion
  }
}
