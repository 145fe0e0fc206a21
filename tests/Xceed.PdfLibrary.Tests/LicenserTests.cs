/*
 * Checks that setting Licenser.LicenseKey rejects a sample key with LicenseException and rejects
 * null with ArgumentNullException.
 */
using System;
using System.ComponentModel;
using Xceed.PdfLibrary.NET;
using Xunit;

public class LicenserTests
{
  [Fact]
  public void AnyLicenseKeyIsRefused()
  {
    Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "PDN10-AAAAA-BBBBB-CCCC" );
  }

  [Fact]
  public void NullLicenseKeyThrows()
  {
    Assert.Throws<ArgumentNullException>( () => Licenser.LicenseKey = null );
  }
}
