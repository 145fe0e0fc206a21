/*
 * Property-grid value editor that the attribute table assigns to flags-enum properties. Its inline
 * template edits the property's value as text: a text box bound two-way to the StringValue of the
 * designer's property value, which goes through the property's enum converter, so combined flags
 * read and write as "A, B".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Windows.Design.PropertyEditing;

namespace Xceed.Utils.Wpf.Design
{
  internal class FlagsEnumExtendedEditor : PropertyValueEditor
  {
    public FlagsEnumExtendedEditor()
    {
      FrameworkElementFactory textBox = new FrameworkElementFactory( typeof( TextBox ) );
      textBox.SetBinding( TextBox.TextProperty, new Binding( "StringValue" ) { Mode = BindingMode.TwoWay } );

      this.InlineEditorTemplate = new DataTemplate { VisualTree = textBox };
    }
  }
}
