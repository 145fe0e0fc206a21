/*
 * Describes a split by zero-based page range, with output to one stream, a list of streams, a file
 * or a directory. From and To are checked in their internal setters, so a factory given a negative
 * or reversed range throws ArgumentOutOfRangeException. ToStreams and the one-argument ToPath
 * leave both bounds unset. The constructor is private, so instances come only from the factories.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.IO;

  #endregion

  /// <summary>
  /// Specifies how to split PDF pages.
  /// </summary>
  public class SplitByPageOptions : SplitOptions {
    #region Constructors: Private

    /// <summary>
    /// OutputStreams stays null unless a stream factory sets it.
    /// </summary>
    private SplitByPageOptions() {
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The starting page index (0-based).
    /// </summary>
    public int? From {
      get { return this.m_from; }
      // Null is allowed; any negative value throws.
      internal set {
        if (value.HasValue && value.Value < 0)
          throw new ArgumentOutOfRangeException("value", value, "From value cannot be negative. Value must be 0 or greater.");
        this.m_from = value;
      }
    }

    /// <summary>
    /// The ending page index (0-based).
    /// </summary>
    public int? To {
      get { return this.m_to; }
      // To is compared with the current m_from, but From's setter never checks To. The rule
      // therefore holds only if From is assigned first, as every factory's object initializer
      // does. Example: From = 5 then To = 3 throws "To (3) cannot be less than From (5)."
      internal set {
        if (value.HasValue && value.Value < 0)
          throw new ArgumentOutOfRangeException("value", value, "To value cannot be negative. Value must be 0 or greater.");
        if (value.HasValue && this.m_from.HasValue && value.Value < this.m_from.Value)
          throw new ArgumentOutOfRangeException("value", value, string.Format("To ({0}) cannot be less than From ({1}).", value.Value, this.m_from.Value));
        this.m_to = value;
      }
    }

    #endregion

    #region Factory Methods

    /// <summary>
    /// Creates options to split a single page and save to a Stream.
    /// </summary>
    /// <param name="pageIndex">The page index (0-based).</param>
    /// <param name="stream">The output stream to save to.</param>
    /// <returns>A SplitByPageOptions instance.</returns>
    public static SplitByPageOptions ToStream(int pageIndex, Stream stream) {
      if (stream == null)
        throw new ArgumentNullException("stream");
      // A single page is a range with equal ends; page index 2 gives From = 2 and To = 2.
      return new SplitByPageOptions { From = pageIndex, To = pageIndex, OutputStreams = new List<Stream> { stream } };
    }

    /// <summary>
    /// Creates options to split a page range and save to a Stream.
    /// </summary>
    /// <param name="from">The starting page index (0-based).</param>
    /// <param name="to">The ending page index (0-based).</param>
    /// <param name="stream">The output stream to save to.</param>
    /// <returns>A SplitByPageOptions instance.</returns>
    public static SplitByPageOptions ToStream(int from, int to, Stream stream) {
      if (stream == null)
        throw new ArgumentNullException("stream");
      return new SplitByPageOptions { From = from, To = to, OutputStreams = new List<Stream> { stream } };
    }

    /// <summary>
    /// Creates options to split all pages into individual streams.
    /// </summary>
    /// <param name="streams">The list of streams (one per page).</param>
    /// <returns>A SplitByPageOptions instance.</returns>
    public static SplitByPageOptions ToStreams(IList<Stream> streams) {
      if (streams == null)
        throw new ArgumentNullException("streams");
      // An empty list is rejected here, before ValidateOutput would reject it anyway.
      if (streams.Count == 0)
        throw new ArgumentException("At least one stream must be provided.", "streams");
      // The caller's list is stored by reference, so later changes to it are seen by these
      // options.
      return new SplitByPageOptions { OutputStreams = streams };
    }

    /// <summary>
    /// Creates options to split a single page and save to a file path.
    /// </summary>
    /// <param name="pageIndex">The page index (0-based).</param>
    /// <param name="outputPath">The output file path.</param>
    /// <returns>A SplitByPageOptions instance.</returns>
    public static SplitByPageOptions ToPath(int pageIndex, string outputPath) {
      // A null or an empty path both raise ArgumentException.
      if (string.IsNullOrEmpty(outputPath))
        throw new ArgumentException("Output path cannot be null or empty.", "outputPath");
      return new SplitByPageOptions { From = pageIndex, To = pageIndex, OutputPath = outputPath };
    }

    /// <summary>
    /// Creates options to split a page range and save to a file path.
    /// </summary>
    /// <param name="from">The starting page index (0-based).</param>
    /// <param name="to">The ending page index (0-based).</param>
    /// <param name="outputPath">The output directory path.</param>
    /// <returns>A SplitByPageOptions instance.</returns>
    public static SplitByPageOptions ToPath(int from, int to, string outputPath) {
      if (string.IsNullOrEmpty(outputPath))
        throw new ArgumentException("Output path cannot be null or empty.", "outputPath");
      return new SplitByPageOptions { From = from, To = to, OutputPath = outputPath };
    }

    /// <summary>
    /// Creates options to split all pages into individual files.
    /// </summary>
    /// <param name="outputPath">The output directory path.</param>
    /// <returns>A SplitByPageOptions instance.</returns>
    public static SplitByPageOptions ToPath(string outputPath) {
      if (string.IsNullOrEmpty(outputPath))
        throw new ArgumentException("Output path cannot be null or empty.", "outputPath");
      // No range is set; only the output directory is recorded.
      return new SplitByPageOptions { OutputPath = outputPath };
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Both start null, meaning unset.
    /// </summary>
    private int? m_from;
    private int? m_to;

    #endregion
  }
}
