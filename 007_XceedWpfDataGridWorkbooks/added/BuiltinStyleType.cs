/*
 * The built-in named cell styles a Style can be tagged with (the builtinId of the style's entry in
 * the workbook's cell styles); Normal is builtinId 0.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum BuiltinStyleType
  {
    Normal = 0
  }
}
