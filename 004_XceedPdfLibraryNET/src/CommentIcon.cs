/*
 * Icon names a text annotation can show, matching the standard Name values.
 */
namespace Xceed.PdfLibrary.NET
{
  // See section 8.4.5, table 8.23, in "PDF Reference, fifth edition, version 1.6".
  public enum CommentIcon
  {
    Comment,
    Note,
    Key,
    Help,
    NewParagraph,
    Paragraph,
    Insert
  }
}
