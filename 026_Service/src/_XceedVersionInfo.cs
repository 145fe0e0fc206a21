/*
 * Builds the product version string from a base number and the shared build suffix.
 */
using System.Diagnostics.CodeAnalysis;

internal class _XceedVersionInfo
{
#region Constants

  public const string BaseVersion = "4.2";

  public const string Version = BaseVersion + _XceedVersionInfoCommon.Build;

#endregion
}
