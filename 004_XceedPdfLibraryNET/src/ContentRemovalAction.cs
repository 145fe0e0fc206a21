/*
 * Tells content processing whether to do nothing, to clip while operators are being processed, or
 * to drop elements in a later removal pass.
 */
namespace Xceed.PdfLibrary.NET
{
  // None: we do nothing at all; 
  // Clip: during ProcessContentOperator(.)-time, we clip elements being drawn wholly inside a hole, and all elements
  //       that hit the removal region.
  // Remove: during RemoveElements(.)-time, we remove elements as needed (usually it's used in conjension with None).
  internal enum ContentRemovalAction
  {
    None,
    Clip,
    Remove,
  }
}
