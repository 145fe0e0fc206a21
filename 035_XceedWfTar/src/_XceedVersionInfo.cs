#pragma warning disable 1591
internal class _XceedVersionInfo
{
  /// <summary>
  /// BaseVersion repeats the major.minor of Version, so change both together.
  /// </summary>
  public const string BaseVersion = "1.2";
  public const string Version = "1.2.8516.10220";
}
