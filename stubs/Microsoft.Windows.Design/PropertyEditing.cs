/*
 * Stand-in for Microsoft.Windows.Design.PropertyEditing (Visual Studio / Blend designer
 * framework): property value editors and the attributes naming them.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Microsoft.Windows.Design.PropertyEditing
{
  public class PropertyValueEditor
  {
    public PropertyValueEditor()
    {
    }

    public PropertyValueEditor( DataTemplate inlineEditorTemplate )
    {
      this.InlineEditorTemplate = inlineEditorTemplate;
    }

    public DataTemplate InlineEditorTemplate { get; set; }

    public static EditorAttribute CreateEditorAttribute( Type editorType )
    {
      if( editorType == null )
        throw new ArgumentNullException( "editorType" );

      return new EditorAttribute( editorType, typeof( PropertyValueEditor ) );
    }
  }

  [AttributeUsage( AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true )]
  public sealed class NewItemTypesAttribute : Attribute
  {
    public NewItemTypesAttribute( params Type[] types )
    {
      this.Types = types;
    }

    public Type[] Types { get; private set; }
  }
}
