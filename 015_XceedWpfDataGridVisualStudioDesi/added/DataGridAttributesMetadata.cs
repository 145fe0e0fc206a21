/*
 * Metadata steps the design assembly's attribute table runs for the grid control: keep the
 * properties the configuration surface works on visible in the property grid, attach the design
 * surface adorner provider and attach the Configure/About context menu.
 */
using System.ComponentModel;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Metadata;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  internal static class DataGridAttributesMetadata
  {
    public static void SetBrowsableAttribute( AttributeTableBuilder builder )
    {
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), BrowsableAttribute.Yes,
          DataGridControl.ColumnsProperty,
          DataGridControl.ViewProperty );
    }

    public static void SetAdorners( AttributeTableBuilder builder )
    {
      builder.AddCustomAttributes( typeof( DataGridControl ), new FeatureAttribute( typeof( DesignTimeSurfaceProvider ) ) );
    }

    public static void SetContextMenu( AttributeTableBuilder builder )
    {
      builder.AddCustomAttributes( typeof( DataGridControl ), new FeatureAttribute( typeof( CustomContextMenuProvider ) ) );
    }
  }
}
