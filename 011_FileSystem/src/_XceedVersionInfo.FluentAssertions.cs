/*
 * Sets the assembly's identity attributes and holds the version constants they read, combining a
 * local base version with the shared build suffix.
 */
using System;
using System.Reflection;

[assembly: AssemblyCompany("Xceed Software Inc.")]
[assembly: AssemblyTrademark("Xceed")]

[assembly: AssemblyCulture("")]
[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyVersion(_XceedVersionInfo.BaseVersion + _XceedVersionInfoCommon.BuildRevision)]
[assembly: AssemblyFileVersion(_XceedVersionInfo.Version)]
[assembly: AssemblyInformationalVersion(_XceedVersionInfo.Version)]

// [assembly: AssemblyKeyFile("XceedCommercial.snk")] -- key file not in repo
[assembly: AssemblyDescription("Xceed FileSystem Library for FluentAssertions")]

internal class _XceedVersionInfo
{
    public const string BaseVersion = "7.4";
    public const string Version = BaseVersion + _XceedVersionInfoCommon.BuildRevision;

    public static readonly byte[] DMSMinVersion = new byte[2] { 7, 4 };
    public static readonly byte[] UploadLatestVersion = new byte[2] { 3, 1 };
    public static readonly byte[] UploadMinVersion = new byte[2] { 3, 1 };
}
