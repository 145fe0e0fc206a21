/*
 * Defines the placeholder names that can appear in captions, messages and paths. Each public
 * angle-bracket token is paired with an internal two-character code of the same name plus a ForSfx
 * suffix. The class holds only constants, so its public constructor yields an instance with no
 * state.
 */
namespace Xceed.Zip.Sfx
{
  public sealed class Variables
  {
    #region Contant declarations

    // Public declarations (used by the user).
    public const string ErrorNumber = "<ErrorNumber>";
    /// <summary>
    /// Each internal ForSfx code sits directly after its public token. Public tokens such as
    /// ErrorNumber are the exact text used in DialogMessageList's default messages.
    /// </summary>
    internal const string ErrorNumberForSfx = "%e";
    public const string ErrorDescription = "<ErrorDescription>";
    internal const string ErrorDescriptionForSfx = "%c";
    public const string DiskNumber = "<DiskNumber>";
    internal const string DiskNumberForSfx = "%n";
    public const string DestinationFile = "<DestinationFile>";
    internal const string DestinationFileForSfx = "%f";
    public const string DestinationFolder = "<DestinationFolder>";
    internal const string DestinationFolderForSfx = "%d";
    public const string SfxFolder = "<SfxFolder>";
    internal const string SfxFolderForSfx = "%e";
    public const string WindowsFolder = "<WindowsFolder>";
    internal const string WindowsFolderForSfx = "%w";
    public const string SystemFolder = "<SystemFolder>";
    internal const string SystemFolderForSfx = "%s";
    public const string TempFolder = "<TempFolder>";
    internal const string TempFolderForSfx = "%t";
    public const string RandomFolder = "<RandomFolder>";
    internal const string RandomFolderForSfx = "%r";
    public const string ProgramFilesFolder = "<ProgramFilesFolder>";
    internal const string ProgramFilesFolderForSfx = "%p";
    public const string SystemDrive = "<SystemDrive>";
    internal const string SystemDriveForSfx = "%v";
    #endregion Constant declarations

    /// <summary>
    /// Instances carry nothing; the constants are reached through the class name.
    /// </summary>
    public Variables()
    {
    }
  }
}
