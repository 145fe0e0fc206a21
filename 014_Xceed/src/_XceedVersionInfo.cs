/*
 * Holds the product version strings and two-part byte version pairs as constants and static
 * fields, with Version extending BaseVersion.
 */
using System;

internal class _XceedVersionInfo
{
  public static readonly byte[] DMSMinVersion = new byte[] { 7, 4 };

  public const string BaseVersion = "7.4";
  public const string Version = "7.4.26614.9283";

  public static readonly byte[] UploadLatestVersion = new byte[] { 3, 1 };
  public static readonly byte[] UploadMinVersion = new byte[] { 3, 1 };
}
