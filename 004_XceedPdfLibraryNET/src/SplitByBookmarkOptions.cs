/*
 * Describes a split at bookmarks of one level, optionally below one given bookmark, with output to
 * a directory or to streams matched by bookmark title. Instances come only from the factory
 * methods, since the constructor is private. Path factories leave the stream list empty, so
 * ValidateOutput sees a path alone. Stream factories fill the list and a title-to-index map side
 * by side.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.IO;

  #endregion

  /// <summary>
  /// Specifies how to split bookmarks by level and destination.
  /// </summary>
  public class SplitByBookmarkOptions : SplitOptions {
    #region Constructors: Private

    /// <summary>
    /// OutputStreams starts as an empty list, so the stream factories can append to it and it is
    /// never null here.
    /// </summary>
    private SplitByBookmarkOptions() {
      this.OutputStreams = new List<Stream>();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The level of the bookmarks to split on. Default is 1 (top-level bookmarks).
    /// </summary>
    public int Level {
      get { return this.m_level; }
      // Factories assign Level through this setter, so a level below 1 throws ArgumentException
      // while the options are being created.
      set {
        if (value < 1)
          throw new ArgumentException("Level must be greater than or equal to 1.");
        this.m_level = value;
      }
    }

    /// <summary>
    /// The specific bookmark to split from.
    /// </summary>
    public Bookmark Bookmark { get; set; }

    #endregion

    #region Factory Methods

    /// <summary>
    /// Creates options to split bookmarks at a specific level and save to path.
    /// </summary>
    /// <param name="level">The bookmark level to split on (1 = top level).</param>
    /// <param name="outputPath">The output directory path.</param>
    /// <returns>A SplitByBookmarkOptions instance.</returns>
    public static SplitByBookmarkOptions ToPath(int level, string outputPath) {
      // A null or an empty path both raise ArgumentNullException here.
      if (string.IsNullOrEmpty(outputPath))
        throw new ArgumentNullException("outputPath");
      return new SplitByBookmarkOptions { Level = level, OutputPath = outputPath };
    }

    /// <summary>
    /// Creates options to split a specific bookmark and save to path.
    /// </summary>
    /// <param name="bookmark">The specific bookmark to split from.</param>
    /// <param name="level">The level of sub-bookmarks to extract.</param>
    /// <param name="outputPath">The output directory path.</param>
    /// <returns>A SplitByBookmarkOptions instance.</returns>
    public static SplitByBookmarkOptions ToPath(Bookmark bookmark, int level, string outputPath) {
      // The bookmark is checked before the path.
      if (bookmark == null)
        throw new ArgumentNullException("bookmark");
      if (string.IsNullOrEmpty(outputPath))
        throw new ArgumentNullException("outputPath");
      return new SplitByBookmarkOptions { Bookmark = bookmark, Level = level, OutputPath = outputPath };
    }

    /// <summary>
    /// Creates options to split bookmarks by level and save each to a Stream.
    /// </summary>
    /// <param name="level">The bookmark level to split on.</param>
    /// <param name="outputStreams">Dictionary of bookmark titles to output streams.</param>
    /// <returns>A SplitByBookmarkOptions instance.</returns>
    public static SplitByBookmarkOptions ToStreams(int level, Dictionary<string, Stream> outputStreams) {
      // No count check: an empty dictionary produces no streams, and ValidateOutput later rejects
      // options that have neither streams nor a path.
      if (outputStreams == null)
        throw new ArgumentNullException("outputStreams");
      var result = new SplitByBookmarkOptions { Level = level };
      // Each title maps to the position of its stream in OutputStreams, in the dictionary's
      // enumeration order. Example: {"Intro": s1, "Ch1": s2} gives OutputStreams [s1, s2] with
      // Intro → 0 and Ch1 → 1.
      result.BookmarkTitleToStreamIndex = new Dictionary<string, int>();
      var index = 0;
      foreach (var kvp in outputStreams) {
        result.OutputStreams.Add(kvp.Value);
        result.BookmarkTitleToStreamIndex[kvp.Key] = index;
        index++;
      }
      return result;
    }

    /// <summary>
    /// Creates options to split a specific bookmark and save to Streams.
    /// </summary>
    /// <param name="bookmark">The specific bookmark to split from.</param>
    /// <param name="level">The level of sub-bookmarks to extract.</param>
    /// <param name="outputStreams">Dictionary of bookmark titles to output streams.</param>
    /// <returns>A SplitByBookmarkOptions instance.</returns>
    public static SplitByBookmarkOptions ToStreams(Bookmark bookmark, int level, Dictionary<string, Stream> outputStreams) {
      if (bookmark == null)
        throw new ArgumentNullException("bookmark");
      if (outputStreams == null)
        throw new ArgumentNullException("outputStreams");
      // Same as the overload above, plus the starting bookmark.
      var result = new SplitByBookmarkOptions { Bookmark = bookmark, Level = level };
      result.BookmarkTitleToStreamIndex = new Dictionary<string, int>();
      var index = 0;
      foreach (var kvp in outputStreams) {
        result.OutputStreams.Add(kvp.Value);
        result.BookmarkTitleToStreamIndex[kvp.Key] = index;
        index++;
      }
      return result;
    }

    #endregion

    #region Internal Fields

    /// <summary>
    /// Stays null for options built by the ToPath factories.
    /// </summary>
    internal Dictionary<string, int> BookmarkTitleToStreamIndex { get; set; }

    #endregion

    #region Private Fields

    /// <summary>
    /// Default 1, meaning top-level bookmarks.
    /// </summary>
    private int m_level = 1;

    #endregion
  }
}
