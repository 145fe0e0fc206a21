/// <summary>
/// Holds the base and full version strings as compile-time constants.
/// </summary>
internal class _XceedVersionInfo
{
    public const string BaseVersion = "3.8";
    public const string Version = "3.8.8516.10220";
}
