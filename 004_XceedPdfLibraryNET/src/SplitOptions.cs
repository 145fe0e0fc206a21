/*
 * Shared output settings for every split: a path or a list of streams, exactly one of which must
 * be given. Both setters are internal, so the subclasses' factories choose the target. UsesStreams
 * tells which target applies, and ValidateOutput enforces the exactly-one rule.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.IO;

  #endregion

  /// <summary>
  /// Base class for split operation options.
  /// </summary>
  public abstract class SplitOptions {
    #region Public Properties

    /// <summary>
    /// Output directory path. If set, split results are saved as files.
    /// </summary>
    public string OutputPath { get; internal set; }

    /// <summary>
    /// List of output streams. If set, split results are saved to these streams.
    /// </summary>
    public IList<Stream> OutputStreams { get; internal set; }

    #endregion

    #region Non-Public Properties

    internal bool UsesStreams {
      // An empty list counts as having no streams.
      get { return this.OutputStreams != null && this.OutputStreams.Count > 0; }
    }

    #endregion

    #region Non-Public Methods

    /// <summary>
    /// Example: SplitByBookmarkOptions.ToPath has a path and an empty stream list, so it passes.
    /// ToStreams with an empty dictionary has neither and fails the first check.
    /// </summary>
    internal void ValidateOutput() {
      bool hasPath = !string.IsNullOrEmpty(this.OutputPath);
      bool hasStreams = this.OutputStreams != null && this.OutputStreams.Count > 0;

      if (!hasPath && !hasStreams)
        throw new ArgumentException("Either OutputPath or OutputStreams must be specified.");

      if (hasPath && hasStreams)
        throw new ArgumentException("Cannot specify both OutputPath and OutputStreams. Choose one output method.");
    }

    #endregion
  }
}
