/*
 * Exception for license-key failures; its message is a default reading-error text, a caller's
 * message (optionally with an inner exception), or the name of a LicenseErrorCode value.
 */
using System;

namespace Xceed.Utils.Licensing
{
  internal class XceedLicenseManagerException : ApplicationException
  {
    public XceedLicenseManagerException() : base( "Error reading the license key" ) { }

    public XceedLicenseManagerException( string message )
      : base( message )
    {
    }

    public XceedLicenseManagerException( string message, Exception inner )
      : base( message, inner )
    {
    }

    /// <summary>
    /// The message is the enum member's name as given by ToString, not a longer description.
    /// </summary>
    public XceedLicenseManagerException( LicenseErrorCode errorCode )
      : base( errorCode.ToString() )
    {
    }
  }
}
