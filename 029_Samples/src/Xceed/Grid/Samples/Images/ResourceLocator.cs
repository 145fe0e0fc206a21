namespace Xceed.Grid.Samples.Images
{
  /// <summary>
  /// Locates advanced demo images resources (to avoid compile-time namespace dependencies).
  /// </summary>
  internal sealed class ResourceLocator
  {
    /// <summary>
    /// Private constructor, so no instance can be created outside this class.
    /// </summary>
    private ResourceLocator()
    {
    }
  }
}
