/// <summary>
/// Groups static version data: two-element byte arrays for the minimum and upload versions, and the
/// base and full product version as string constants.
/// </summary>
internal class _XceedVersionInfo
{
    #region Min versions

    public static readonly byte[] DMSMinVersion = new byte[] { 7, 4 };

    #endregion

    #region Upload versions

    public static readonly byte[] UploadLatestVersion = new byte[] { 3, 1 };
    public static readonly byte[] UploadMinVersion = new byte[] { 3, 1 };

    #endregion

    #region product version

    public const string BaseVersion = "7.4";
    public const string Version = "7.4.26614.9283";

    #endregion

}
