/*
 * Builds a sample product view for previews: it loads an embedded schema and XML into a DataSet,
 * fills each product's Photo column from bitmap resources, and wraps the Products table's default
 * view in a DataGridCollectionView. Callers may ask for initial grouping by supplier;
 * auto-filtering combines filters with And and computes distinct values only for three columns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Data;
using System.Windows;
using Xceed.Wpf.DataGrid.VisualStudio.Design.Properties;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design.SampleData
{
  public class DataProvider
  {
    public static DataGridCollectionView GetNorthwindCollectionView( bool initialGrouping )
    {
      DataSet northwindDataSet = new DataSet();
      Assembly assembly = typeof( DataProvider ).Assembly;

      // The schema is read before the data so the rows follow its columns and types, such as the
      // int ProductID cast later.
      using( Stream xsdStream = assembly.GetManifestResourceStream( "Xceed.Wpf.DataGrid.VisualStudio.Design.SampleData.northwindSchema.xml" ) )
      {
        northwindDataSet.ReadXmlSchema( xsdStream );
      }
      using( Stream xmlStream = assembly.GetManifestResourceStream( "Xceed.Wpf.DataGrid.VisualStudio.Design.SampleData.northwind.xml" ) )
      {
        northwindDataSet.ReadXml( xmlStream, System.Data.XmlReadMode.Auto );
      }

      northwindDataSet.Locale = new CultureInfo( "en-US" );

      FillProductPhotos( northwindDataSet );

      DataGridCollectionView dataSource = new DataGridCollectionView( northwindDataSet.Tables[ "Products" ].DefaultView );

      if( initialGrouping == true )
      {
        dataSource.GroupDescriptions.Add( new DataGridGroupDescription( "SupplierName" ) );
      }

      dataSource.AutoFilterMode = AutoFilterMode.And;
      // Only SupplierName, CategoryName and ReorderDate keep calculating distinct values; every
      // other item property has it turned off.
      DeactivateFilter( dataSource, new List<String>() { "SupplierName", "CategoryName", "ReorderDate" } );

      return dataSource;
    }

    private static void DeactivateFilter( DataGridCollectionView dataSource, List<String> excludedFieldNames )
    {
      foreach( DataGridItemProperty itemProperty in dataSource.ItemProperties )
      {
        if( excludedFieldNames.Contains( itemProperty.Name ) == false )
        {
          itemProperty.CalculateDistinctValues = false;
        }
      }
    }

    private static void FillProductPhotos( DataSet northwindDataSet )
    {
      DataTable productsTable = northwindDataSet.Tables[ "Products" ];

      foreach( DataRow row in productsTable.Rows )
      {
        int productId = (int)row[ "ProductID" ];
        // The "0#" format pads to two digits, so ProductID 9 maps to resource _09 and 45 to _45.
        string resourceName = String.Format( "_{0}", productId.ToString( "0#" ) );

        using( Image image  = (Image)Resources.ResourceManager.GetObject( resourceName ) )
        {
          using( MemoryStream memoryStream = new MemoryStream() )
          {
            // Each bitmap is re-encoded as JPEG bytes for the Photo column.
            image.Save( memoryStream, ImageFormat.Jpeg );

            row[ "Photo" ] = memoryStream.ToArray();
          }
        }
      }

      // AcceptChanges marks the filled rows unchanged, so the sample data holds no pending edits.
      productsTable.AcceptChanges();
    }
  }
}
