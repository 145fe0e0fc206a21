/*
 * Builds the designer attribute table for the grid control. Metadata helpers first mark properties
 * as browsable and register adorners and a context menu, then a feature attribute is attached that
 * sets up newly created grids. The AttributeTable getter rebuilds the table on every read, so each
 * access returns a new instance.
 */
using System;
using Microsoft.Windows.Design.Metadata;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Features;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Wpf.DataGrid.Views.Card;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Print;
using Xceed.Wpf.DataGrid.Markup;
using Xceed.Wpf.DataGrid.Export;
using Xceed.Wpf.DataGrid.Serialization;
using Xceed.Wpf.DataGrid.Settings;

[assembly: ProvideMetadata( typeof( Xceed.Wpf.DataGrid.VisualStudio.Design.DataGridAttributesTable ) )]

namespace Xceed.Wpf.DataGrid.VisualStudio.Design{
	public class DataGridAttributesTable : IProvideAttributeTable {
		public DataGridAttributesTable() {
		}

		#region AttributeTable Property

		public AttributeTable AttributeTable {
			get { return this.BuildAttributeTable(); }
		}

		private AttributeTable BuildAttributeTable(){
			// Create the builder.
			AttributeTableBuilder builder = new AttributeTableBuilder();

			#region Attribute Metadata

			// Attributes metadata.
			DataGridAttributesMetadata.SetBrowsableAttribute( builder );
			DataGridAttributesMetadata.SetAdorners( builder );
			DataGridAttributesMetadata.SetContextMenu( builder );

			#endregion //Attribute Metadata

			// This FeatureAttribute makes the designer run DataGridControlDefaultInitializer when
			// a DataGridControl is created on the design surface.
			builder.AddCustomAttributes( typeof( DataGridControl ),
			  new Attribute[]{ new FeatureAttribute( typeof( DataGridControlDefaultInitializer ) )} );
			// Attribute table creation.
			return builder.CreateTable();
		}

		#endregion
	}
}
