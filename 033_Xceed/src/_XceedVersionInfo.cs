/*
 * Version strings kept as compile-time constants; the full Version extends BaseVersion.
 */
using System;

internal class _XceedVersionInfo
{
  public const string BaseVersion = "1.2";
  public const string Version = "1.2.8516.10220";
}
