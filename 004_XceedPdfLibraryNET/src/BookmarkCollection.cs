/*
 * Keeps an ordered list of bookmarks: either the document's top-level outline items, loaded from
 * the catalog's bookmarks dictionary at construction, or the children of one parent bookmark. Add,
 * Remove, RemoveAt and Clear go through AddCore and RemoveCore, which require a title, set the
 * parent link and mark neighbouring siblings dirty, while the public methods also raise the
 * collection's own dirty flag. Write asks each bookmark to write itself and, for the top-level
 * collection only, rewrites the outline dictionary when dirty or on a full rewrite. Write reads
 * the first and last bookmarks' ObjectReference, which EnsureAllBookmarksHaveObjReference fills in
 * wherever it is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
	public class BookmarkCollection : IEnumerable<Bookmark>, IEnumerable
	{
		#region Members

		/// <summary>
		/// Order here is the sibling order: Write takes the outline's First and Last from the two
		/// ends of this list.
		/// </summary>
		private List<Bookmark> m_bookmarks;
		/// <summary>
		/// Null for the document's top-level collection, which is the only case where Write emits
		/// the outline dictionary; copied into each added bookmark's ParentBookmark.
		/// </summary>
		private Bookmark m_parentBookmark;
		/// <summary>
		/// Raised by Add, Remove and Clear but not by the loading constructor, so bookmarks just
		/// read from the file don't force the outline dictionary to be rewritten.
		/// </summary>
		private Boolean m_isDirty;

		#endregion Members

		#region Constructors

		internal BookmarkCollection( PdfDocument pdfDoc )
		{
			if( pdfDoc == null )
				throw new ArgumentNullException( "pdfDoc" );

			m_bookmarks = new List<Bookmark>();

			var bookmarks = BookmarkExtractor.ExtractBookmarksFromDocument( pdfDoc, pdfDoc.Catalog.BookmarksDictionary );
			foreach( var bookmark in bookmarks )
			{
				// AddCore rather than Add keeps m_isDirty false while loading; an extracted
				// bookmark with an empty title still throws here.
				this.AddCore( bookmark );
			}
		}

		internal BookmarkCollection( Bookmark parentBookmark )
		{
			m_parentBookmark = parentBookmark;
			m_bookmarks = new List<Bookmark>();
		}

		#endregion Constructors

		#region Public methods

		public Int32 Count
		{
			get
			{
				return m_bookmarks.Count;
			}
		}

		public Bookmark this[ Int32 index ]
		{
			get
			{
				if( index >= this.Count )
					throw new ArgumentOutOfRangeException( "You are trying to get bookmark index " + index.ToString() + " from a BookmarkCollection containing " + this.Count.ToString() + " bookmarks." );

				if( index < 0 )
					throw new ArgumentOutOfRangeException( "You are trying to get bookmark index " + index.ToString() + ". The index must be greater than or equal to 0." );

				return m_bookmarks[ index ];
			}
		}

		public void Add( Bookmark bookmark )
		{
			if( bookmark == null )
				throw new InvalidOperationException( "Can't add a null bookmark." );

			this.AddCore( bookmark );
			m_isDirty = true;
		}

		public Boolean Remove( Bookmark bookmark )
		{
			Boolean isRemoved = RemoveCore( bookmark );
			if( isRemoved )
				m_isDirty = true;

			return isRemoved;
		}

		public void RemoveAt( Int32 index )
		{
			// With Count 3 the valid indexes are 0 to 2, so RemoveAt(3) throws here before Remove
			// is reached.
			if( index < 0 || ( index >= this.Count ) )
				throw new ArgumentOutOfRangeException( String.Format( "Removing a bookmark can only be done between index 0 and the Bookmarks.Count - 1, and bookmark count is currently {0}.", this.Count ) );

			this.Remove( this[ index ] );
		}

		public void Clear()
		{
			if( m_bookmarks.Count > 0 )
			{
				// ToList takes a copy because RemoveCore removes items from m_bookmarks during the
				// loop.
				foreach( var bookmark in m_bookmarks.ToList() )
				{
					RemoveCore( bookmark );
				}

				// Only raised when something was removed; clearing an empty collection leaves the
				// flag as it was.
				m_isDirty = true;
			}
		}

		#endregion Public methods

		#region Internal methods

		internal Boolean IsDirty()
		{
			return m_isDirty;
		}

		internal Boolean IsAnyBookmarkDirty()
		{
			return m_bookmarks.Any( bookmark => bookmark.IsDirty() );
		}

		internal IList<ObjectToken> Write( Stream stream, PdfDocument pdfDocument, SaveOptions saveOptions )
		{
			var result = new List<ObjectToken>();
			foreach( var bookmark in this )
			{
				result.AddRange( bookmark.Write( stream, pdfDocument, saveOptions ) );
			}

			// Child collections only return their bookmarks' tokens; the outline dictionary
			// belongs to the top level.
			if( ( m_parentBookmark == null ) && ( m_isDirty || saveOptions.FullRewrite() ) )
			{
				// Starts from a copy of the existing dictionary so other keys from the file
				// survive, or from an empty one when the catalog has none.
				var dictionary = new Dictionary<NameToken, IToken>( pdfDocument.Catalog.BookmarksDictionary ?? new Dictionary<NameToken, IToken>() );

				dictionary[ NameToken.Type ] = NameToken.Outlines;

				if( this.Count > 0 )//Top level outline items level
				{
					// Counts top-level items only: three top-level bookmarks with nested children
					// give Count 3.
					dictionary[ NameToken.Count ] = new NumberToken( this.Count, null );
					dictionary[ NameToken.First ] = new IndirectObjectReferenceToken( this.First().ObjectReference );
					dictionary[ NameToken.Last ] = new IndirectObjectReferenceToken( this.Last().ObjectReference );
				}
				else
				{
					//If there's no bookmarks apparently in the pdf file we must remove values
					//fortunately if these keys are on the catalog dictionary by removing it PDF files without bookmarks are possible
					dictionary.Remove( NameToken.Count );
					dictionary.Remove( NameToken.First );
					dictionary.Remove( NameToken.Last );
				}

				// Reusing the existing object reference keeps the catalog's link to the outline
				// valid; a new reference is allocated only when none exists.
				var catalogPreviousObjRef = pdfDocument.Catalog.BookmarksObjReference ?? pdfDocument.GetNewIndirectObjectReference();
				var objectToken = WriterHelper.WriteObjectToken( stream, catalogPreviousObjRef, new DictionaryToken( dictionary ), saveOptions.WriteContext );
				result.Add( objectToken );

				// Reset so a later save without changes skips the dictionary unless a full rewrite
				// is asked for.
				this.m_isDirty = false;
			}

			return result;
		}

		internal void EnsureAllBookmarksHaveObjReference( PdfDocument pdfDoc )
		{
			foreach( var bookmark in this )
			{
				if( bookmark.ObjectReference == null )
				{
					bookmark.SetObjectReference( pdfDoc.GetNewIndirectObjectReference() );
				}

				// Recurses so nested children at every depth also get a reference.
				if( bookmark.Children.Count > 0 )
				{
					bookmark.Children.EnsureAllBookmarksHaveObjReference( pdfDoc );
				}
			}
		}

		#endregion Internal methods

		#region Private methods

		internal void AddCore( Bookmark newBookmark )
		{
			if( newBookmark == null )
				throw new InvalidOperationException( "Can't add a null Bookmark." );

			// Null or empty titles are rejected, including for bookmarks read from the file.
			if( String.IsNullOrEmpty( newBookmark.Title ) )
				throw new InvalidOperationException( "Can't add a bookmark which doesn't have a title." );

			m_bookmarks.Add( newBookmark );
			newBookmark.ParentBookmark = m_parentBookmark;
		}

		private Boolean RemoveCore( Bookmark bookmark )
		{
			if( bookmark == null )
				return false;

			var index = m_bookmarks.IndexOf( bookmark );

			if( index >= 0 ) //In the m_bookmark list
			{
				// Neighbours are marked dirty because removing this bookmark changes which
				// siblings they link to.
				if( index > 0 ) //There is a previous sibling that we have to set dirty
				{
					var previousSibling = this[ index - 1 ];
					previousSibling.SetIsDirty( true );

				}

				if( index < ( this.Count - 1 ) ) //There is a next bookmark;
				{
					var nextBookmark = this[ index + 1 ];
					nextBookmark.SetIsDirty( true );
				}

				m_bookmarks.Remove( bookmark );
				// Clear runs RemoveCore on each child, so the removed bookmark's whole subtree is
				// emptied too.
				bookmark.Children.Clear();
				return true;
			}

			return false;
		}

		#endregion Private methods

		#region IEnumerable<Bookmark> Members
		public IEnumerator<Bookmark> GetEnumerator()
		{
			foreach( var bookmark in m_bookmarks )
			{
				yield return bookmark;
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Depth-first, parent before children: A with children A1 and A2, then B, yields A, A1,
		/// A2, B.
		/// </summary>
		internal IEnumerable<Bookmark> EnumerateAll()
		{
			foreach( var bookmark in m_bookmarks )
			{
				foreach( var bookmarkChild in EnumerateAllCore( bookmark ) )
				{
					yield return bookmarkChild;
				}
			}
		}

		private static IEnumerable<Bookmark> EnumerateAllCore( Bookmark bookmark )
		{
			if( bookmark != null )
			{
				yield return bookmark;

				var bookmarkCollection = bookmark.Children;
				if( bookmarkCollection != null )
				{
					foreach( var bookmarkChild in bookmarkCollection )
					{
						foreach( var bookmarkChildChild in EnumerateAllCore( bookmarkChild ) )
						{
							yield return bookmarkChildChild;
						}
					}
				}
			}
		}

		//Enumerates Bookmark whose title is the bookmarkTitle found in the Bookmarks collection.
		public IEnumerable<Bookmark> FindByTitle( String bookmarkTitle )
		{
			// Looks only at this level, not at nested children, using an exact case-sensitive
			// string comparison.
			foreach( var bookmark in m_bookmarks )
			{
				if( bookmark.Title == bookmarkTitle )
				{
					yield return bookmark;
				}
			}
		}
		#endregion
	}
}
