/*
 * Plain settings for a split by text: the search text, a text style and a count of occurrences to
 * skip. Unlike the other option classes, it has an implicit public constructor and does no
 * validation, and SkipOccurrences starts at 0.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives


  #endregion

  /// <summary>
  /// Specifies how to split PDF by text search.
  /// </summary>
  public class SplitByTextOptions : SplitOptions {
    #region Public Properties

    /// <summary>
    /// The text to search for.
    /// </summary>
    public string Text {
      get; set;
    }

    /// <summary>
    /// The text style for searching.
    /// </summary>
    public TextStyle TextStyle {
      get; set;
    }

    /// <summary>
    /// Number of occurrences to skip before splitting.
    /// </summary>
    public int SkipOccurrences {
      get; set;
    }

    #endregion
  }
}
