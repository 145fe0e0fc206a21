/*
 * Holds constant version strings and the full strong name of the design assembly.
 */
using System;

internal class _XceedVersionInfo
{
	public const string BaseVersion = "1.2";
	public const string Version = "1.2.8516.10220";
	public const string DesignFullName = "Xceed.Validation.Design,Version=1.2.8516.10220,Culture=neutral,PublicKeyToken=ba83ff368b7563c6";
}
