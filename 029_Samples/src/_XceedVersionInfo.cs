/// <summary>
/// Holds version strings as constants: a two-part base version and the full four-part version.
/// </summary>
internal class _XceedVersionInfo
{
  public const string BaseVersion = "3.8";
  public const string Version = "3.8.8516.10220";
}
