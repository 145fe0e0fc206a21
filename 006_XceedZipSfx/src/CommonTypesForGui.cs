/*
 * Declares the build constants, and the public enums and delegate that the dialog code of a
 * self-extracting zip shares: button choices, message and text slots, and the policy for files
 * that already exist. None of it holds state or needs any call order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Xceed.FileSystem;
using Xceed.Zip;

internal static class _XceedVersionInfoCommon {
  public const string Build = "26614";
  public const string Revision = "9283";
  /// <summary>
  /// Written as a literal that matches Build and Revision joined with leading dots, so 26614 and
  /// 9283 give ".26614.9283"; changing either constant means editing this one by hand.
  /// </summary>
  public const string BuildRevision = ".26614.9283";
  public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";
}

namespace Xceed.Zip.Sfx
{
  public enum Buttons
  {
    Ok = 0,
    Cancel = 1,
    Abort = 2,
    Skip = 3,
    AlwaysSkip = 4,
    Yes = 5,
    No = 6,
    OverwriteAll = 7,
    OverwriteNone = 8,
    Continue = 9,
    Exit = 10,
    Agree = 11,
    Refuse = 12
  }

  /// <summary>
  /// Has the same parameters as the standard EventHandler, so any method of that shape can
  /// subscribe.
  /// </summary>
  public delegate void ConfigurationChangedEventsHandler( object sender, EventArgs e );

  /// <summary>
  /// Every member has an explicit value, so reordering members keeps their numbers.
  /// </summary>
  public enum DialogMessages
  {
    Success = 0,
    Error = 1,
    ErrorCreatingFolder = 2,
    Introduction = 3,
    License = 4,
    DestinationFolder = 5,
    Password = 6,
    InsertLastDisk = 7,
    InsertDisk = 8,
    AbortUnzip = 9,
    CreateFolder = 10,
    Overwrite = 11,
    Progress = 12
  }

  public enum DialogStrings
  {
    ProgressBar = 0,
    Title = 1,
    CurrentFolder = 2
  }

  /// <summary>
  /// Prompt is 0, so a field of this type left at its default asks the user.
  /// </summary>
  public enum ExistingFileBehavior
  {
    Prompt = 0,
    SkipAlways = 1,
    OverwriteAlways = 2,
    OverwriteOlderOnly = 3
  }
}
