/*
 * Annotation flag bits, each a distinct power of two so they combine with OR; for example, Print |
 * Locked gives 132.
 */
namespace Xceed.PdfLibrary.NET
{
  // See section 8.4.2, in "PDF Reference, fifth edition, version 1.6".
  public enum AnnotationFlags
  {
    None = 0,
    Invisible = 1,
    Hidden = 2,
    Print = 4,
    NoZoom = 8,
    NoRotate = 16,
    NoView = 32,
    ReadOnly = 64,
    Locked = 128,
    ToggleNoView = 256,
    LockedContents = 512,
  }
}
