/*
 * Recognizes the CalGray color space by name only: the constructor keeps nothing from its data,
 * and every GetPaint call returns a black RGB paint whatever the operands.
 */
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class CalGrayColorSpace : ColorSpace
  {
    #region Constants
    internal const string Name = "CalGray";
    #endregion

    #region Constructors

    internal CalGrayColorSpace( IList<IToken> data )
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
