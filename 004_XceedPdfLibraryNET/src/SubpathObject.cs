/*
 * Immutable public subpath: a closed flag and a read-only list of segment objects, both set once.
 * Resizing in PathObject builds replacement instances instead of editing existing ones.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives

  using System;
  using System.Collections.ObjectModel;

  #endregion

  public sealed class SubpathObject {
    #region Constructors: Internal

    /// <summary>
    /// A null list throws. An empty list is accepted and adds no points to the path's bounds.
    /// </summary>
    internal SubpathObject(bool isClosed, ReadOnlyCollection<SegmentObject> segments) {
      if (segments == null) {
        throw new ArgumentNullException("segments");
      }

      this.IsClosed = isClosed;
      this.Segments = segments;
    }

    #endregion

    #region Public Members

    public bool IsClosed { get; }
    public ReadOnlyCollection<SegmentObject> Segments { get; }

    #endregion
  }
}
