/*
 * How a numeric form field shows negative values; the implicit values 0 to 3 follow declaration
 * order.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines the available styles to display negative numbers, as per section 12.7.4.2, table 226,
  // in "PDF 32000-1:2008". Warning: order matters.
  public enum NegativeNumbersStyle
  {
    Dash, // UI shows "-1.23 $"
    Red, // UI shows 1.23 $ in Red 
    Parenthesis, // UI shows (1.23 $)
    RedAndParenthesis // UI (1.23 $) in Red
  }
}
