/// <summary>
/// Holds the base version and the full four-part version as compile-time string constants.
/// </summary>
internal class _XceedVersionInfo
{
  public const string BaseVersion = "1.2";
  public const string Version = "1.2.8516.10220";
}
