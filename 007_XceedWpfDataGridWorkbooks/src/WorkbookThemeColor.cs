/*
 * Pairs a fixed theme colour slot with the concrete colour read for it; the colour can be
 * replaced, the slot cannot.
 */
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class WorkbookThemeColor : IReadonlyThemeColor
  {
    internal WorkbookThemeColor( ThemeColorType type, Color color )
    {
      this.Type = type;
      this.Color = color;
    }

    //*****************************************
    // IReadonlyThemeColor

    public Color Color { get; set; }

    public ThemeColorType Type { get; }
  }
}
