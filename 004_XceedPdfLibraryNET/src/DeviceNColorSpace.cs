/*
 * Recognizes the DeviceN color space without reading its data; GetPaint always returns a black RGB
 * paint, and GetExpectedColorOperandCount defines no count for it.
 */
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class DeviceNColorSpace : ColorSpace
  {
    #region Constants
    internal const string Name = "DeviceN";
    #endregion

    #region Constructors

    internal DeviceNColorSpace( IList<IToken> data )
    {
    }

    #endregion

    #region Methods

    internal override string GetName()
    {
      return Name;
    }

    internal override Paint GetPaint( IList<IToken> parameters )
    {
      return new RGBPaint( Color.Black );
    }

    #endregion
  }
}
