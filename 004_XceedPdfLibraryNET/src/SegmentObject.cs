/*
 * Abstract base for the public segment types; the private protected constructor keeps all
 * subclasses inside this assembly.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives


  #endregion

  public abstract class SegmentObject {
    #region Constructors: Non-Public

    private protected SegmentObject() {
    }

    #endregion
  }
}
