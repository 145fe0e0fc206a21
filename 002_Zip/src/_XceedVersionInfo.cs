/*
 * Holds the product's version constants. Version appends the shared build and revision numbers.
 */
using System;

internal class _XceedVersionInfo {
	public _XceedVersionInfo() {
	}
	public const string BaseVersion = "7.4";
	/// <summary>
	/// Evaluates to "7.4.26614.9283".
	/// </summary>
	public const string Version = BaseVersion + _XceedVersionInfoCommon.BuildRevision;
	public static readonly byte[] DMSMinVersion = { 7, 4 };
	public static readonly byte[] UploadLatestVersion = { 3, 1 };
	public static readonly byte[] UploadMinVersion = { 3, 1 };
}
