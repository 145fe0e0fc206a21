/*
 * The twelve colour slots of a theme colour scheme, in the scheme's index order, and the read-only
 * view shared by theme colour references and resolved theme colours.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum ThemeColorType
  {
    Background1,
    Text1,
    Background2,
    Text2,
    Accent1,
    Accent2,
    Accent3,
    Accent4,
    Accent5,
    Accent6,
    Hyperlink,
    FollowedHyperlink
  }

  internal interface IReadonlyThemeColor
  {
    ThemeColorType Type { get; }
  }
}
