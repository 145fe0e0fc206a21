/*
 * The wizard's steps, in order; pages combine them as flags for their available steps.
 */
using System;

namespace Xceed.Installer.UI
{
  [Flags]
  public enum InstallationSteps
  {
    Welcome = 1,
    LicenseAgreement = 2,
    CustomizeInstallation = 4,
    Notices = 8,
    InstallationProgression = 16,
    InstallationCompleted = 32,
    InstallationCompletedWithErrors = 64,
    InstallationFailed = 128,
    InstallationCancelled = 256
  }
}
