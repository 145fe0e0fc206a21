/*
 * Length units accepted where sizes are given; sizes are stored in EMU (English Metric Units:
 * 360000 per cm, 914400 per inch, 12700 per point).
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum Units
  {
    Cm,
    Mm,
    Inch,
    Point
  }
}
