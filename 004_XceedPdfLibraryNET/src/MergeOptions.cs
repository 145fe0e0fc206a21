/*
 * Describes a merge: the source documents, an optional insertion page index and, for a single
 * source, an optional From–To page range. Every setter rejects negative values, and the To setter
 * also compares against the stored From, so From must be assigned first.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  public class MergeOptions
  {

    /// <summary>
    /// Null means "not set"; MergeHelper then uses the whole document or appends at the end.
    /// </summary>
    private int? m_from;
    private int? m_to;
    private int? m_pageIndex;

    public int? PageIndex
    {
      get
      {
        return m_pageIndex;
      }
      set
      {
        if( value.HasValue && value.Value < 0 )
          throw new ArgumentOutOfRangeException( "value", value, "PageIndex value cannot be negative. Value must be 0 or greater." );

        m_pageIndex = value;
      }
    }

    /// <summary>
    /// Read-only after construction; the enumerable is stored as passed, without copying.
    /// </summary>
    public IEnumerable<PdfDocument> Documents
    {
      get;
      // Note: Documents is always initialized by one of the constructors.
    }

    public int? From
    {
      get
      {
        return m_from;
      }
      internal set
      {
        if( value.HasValue && value.Value < 0 )
          throw new ArgumentOutOfRangeException( "value", value, "From value cannot be negative. Value must be 0 or greater." );

        m_from = value;
      }
    }

    public int? To
    {
      get
      {
        return m_to;
      }
      internal set
      {
        if( value.HasValue && value.Value < 0 )
          throw new ArgumentOutOfRangeException( "value", value, "To value cannot be negative. Value must be 0 or greater." );

        // This check only has an effect when From was set earlier; with From unset, any
        // non-negative To passes.
        if( value.HasValue && m_from.HasValue && value.Value < m_from.Value )
          throw new ArgumentOutOfRangeException( "value", value, string.Format( "To ({0}) cannot be less than From ({1}).", value.Value, m_from.Value ) );

        m_to = value;
      }
    }

    public MergeOptions( PdfDocument document )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      Documents = new PdfDocument[] { document };
    }

    /// <summary>
    /// Upper bounds are checked here against the page count; the setters reject negative values and
    /// a To below From.
    /// </summary>
    public MergeOptions( PdfDocument document, int from, int to )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      if( document.Pages.Count == 0 )
        throw new ArgumentException( "At least one page must be provided.", "Pages" );

      if( document.Pages.Count <= from )
        throw new ArgumentOutOfRangeException( "from", from, string.Format( "From ({0}) cannot be more than document Pages.Count ({1}).", from, document.Pages.Count ) );

      if( document.Pages.Count <= to )
        throw new ArgumentOutOfRangeException( "to", to, string.Format( "To ({0}) cannot be more than document Pages.Count ({1}).", to, document.Pages.Count ) );

      Documents = new PdfDocument[] { document };
      // From is assigned before To so that the To setter's ordering check can see it.
      this.From = from;
      this.To = to;
    }

    public MergeOptions( IEnumerable<PdfDocument> documents )
    {
      if( documents == null )
        throw new ArgumentNullException( "documents" );

      // May be empty or contain nulls; MergeHelper skips null entries.
      Documents = documents;
    }
  }
}
