/*
 * Property-grid value editor that the attribute table assigns to flags-enum properties.
 */
using Microsoft.Windows.Design.PropertyEditing;

namespace Xceed.Utils.Wpf.Design
{
  internal class FlagsEnumExtendedEditor : PropertyValueEditor
  {
  }
}
