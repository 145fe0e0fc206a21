namespace Xceed.PdfLibrary.NET
{
  // Defines the border look for a PdfAnnotation. See "PDF Reference, fifth edition",
  // section 8.4.2, table 8.11.
  public enum BorderStyle
  {
    Solid,
    Dashed,
    Beveled,
    Inset,
    Underline,
  }
}
