/// <summary>
/// Holds version constants: a full and a base version string, plus two-byte arrays naming minimum
/// and latest versions.
/// </summary>
internal class _XceedVersionInfo
{
	public const string BaseVersion = "7.4";

	public const string Version = "7.4.26614.9283";

	public static readonly byte[] DMSMinVersion = new byte[2]
	{
		7,
		4
	};

	public static readonly byte[] UploadLatestVersion = new byte[2]
	{
		3,
		1
	};

	public static readonly byte[] UploadMinVersion = new byte[2]
	{
		3,
		1
	};
}
