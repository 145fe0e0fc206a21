/*
 * Separator used when formatting a form field's numbers: 0 for a period, 1 for a comma.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines the decimal separator to used when formatting numbers for a FormField.
  // See section 6.1.1 (G.2.3), in "Acrobat JavaScript Scripting Reference, version 8.0".
  public enum DecimalSeparator
  {
    Period,
    Comma
  }
}
