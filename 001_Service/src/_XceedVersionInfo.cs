/// <summary>
/// Holds the base and full version strings as compile-time constants.
/// </summary>
class _XceedVersionInfo
{
  public const string BaseVersion = "4.4";

  public const string Version = "4.4.19073.19480";

  public _XceedVersionInfo()
  {
  }
}
