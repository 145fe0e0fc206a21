/*
 * Reports how much of a paragraph was written to a page and keeps what is needed to write the rest
 * elsewhere: the unwritten continuation, the paragraph style and the owning document.
 * ContentFlowLayout calls ContinueOn on successive new pages until HasRemainingText is false.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Encapsulates the result of writing a paragraph to a page.
  /// </summary>
  public sealed class ParagraphLayoutResult : LayoutResult
  {
    private readonly TextFormatter.ParagraphContinuation m_remainingText;
    private readonly ParagraphStyle m_paragraphStyle;
    private readonly PdfDocument m_document;

    internal ParagraphLayoutResult( int numberOfLinesWritten, double textHeight,
      Point endTextPosition,
      TextFormatter.ParagraphContinuation remainingText,
      ParagraphStyle paragraphStyle,
      PdfDocument document, double endVerticalPosition )
      : base( numberOfLinesWritten, textHeight, endTextPosition )
    {
      m_remainingText = remainingText;
      m_paragraphStyle = paragraphStyle;
      m_document = document;
      EndVerticalPosition = endVerticalPosition;
    }

    /// <summary>
    /// Indicates whether there is remaining text.
    /// </summary>
    public bool HasRemainingText
    {
      get
      {
        // A null continuation is the only sign that the paragraph is complete.
        return ( m_remainingText != null );
      }
    }

    /// <summary>
    /// Gets the vertical position reached by this operation in top-left document units.
    /// </summary>
    internal double EndVerticalPosition
    {
      get;
    }

    /// <summary>
    /// Resumes layout of the unwritten paragraph text on another page.
    /// </summary>
    public ParagraphLayoutResult ContinueOn( Page page )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      // The continuation can only resume in the document that produced it; a page from another
      // document throws.
      if( !ReferenceEquals( page.Document, m_document ) )
        throw new ArgumentException( "The page must belong to the same document.", "page" );

      // Writing resumes at vertical position 0 of the given page with the original paragraph
      // style.
      return page.AddParagraphCore( m_remainingText, 0.0, m_paragraphStyle, true, true );
    }
  }
}
