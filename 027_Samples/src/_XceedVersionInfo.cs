/// <summary>
/// Holds two compile-time version strings; the full Version begins with BaseVersion.
/// </summary>
internal class _XceedVersionInfo
{
  public const string BaseVersion = "3.8"; 
  public const string Version = "3.8.8516.10220"; 
} 
