/// <summary>
/// Version string constants; Version spells out BaseVersion followed by Build.
/// </summary>
internal static class _XceedVersionInfoCommon
{
  public const string Build = ".8516.10220";
}
  
internal class _XceedVersionInfo
{
  public const string BaseVersion = "3.8";
  public const string Version = "3.8.8516.10220";
  
  public _XceedVersionInfo()
  {
  }
} 
