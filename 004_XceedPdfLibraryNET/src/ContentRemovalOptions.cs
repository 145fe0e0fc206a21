/*
 * Holds the settings for removing content that overlaps an area: which kinds of page content are
 * eligible, all of them by default, and how partly overlapping text and images are treated. The
 * two constants are preset type sets, one of which adds paths to text and images.
 */
namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Controls how content overlapping a removal area is handled.
  /// </summary>
  public sealed class ContentRemovalOptions
  {
    internal const PageContentTypes HeaderFooterTypes
      = PageContentTypes.Text | PageContentTypes.Images | PageContentTypes.Paths;
    internal const PageContentTypes WatermarkTypes
      = PageContentTypes.Text | PageContentTypes.Images;

    /// <summary>
    /// Gets or sets how text and images containing at least one
    /// foreground pixel overlapping the area are handled.
    /// </summary>
    public PartialElementHandling PartialElementHandling
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the types of page content eligible for removal.
    /// </summary>
    public PageContentTypes ContentTypes
    {
      get;
      set;
    } = PageContentTypes.All;
  }
}
