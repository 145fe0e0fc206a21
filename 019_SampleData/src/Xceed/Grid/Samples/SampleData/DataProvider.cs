/*
 * Loads Northwind sample data from resources embedded in this assembly into a new DataSet and
 * returns it; the schema is read before the data so the tables already exist when rows arrive.
 */
using System.IO;
using System.Reflection;
using System.Data;
using System.Globalization;

using System.Runtime.CompilerServices;


namespace Xceed.Grid.Samples.SampleData
{
  public class DataProvider
  {
    public static DataSet GetNorthwindDataSet()
    {
      DataSet dataSet = new DataSet();
      Assembly assembly = typeof( DataProvider ).Assembly;

      using( Stream schemaStream = assembly.GetManifestResourceStream( "Xceed.Grid.Samples.northwindSchema.xml" ) )
      {
        dataSet.ReadXmlSchema( schemaStream );
      }

      using( Stream xmlStream = assembly.GetManifestResourceStream( "Xceed.Grid.Samples.northwind.xml" ) )
      {
        dataSet.ReadXml( xmlStream, XmlReadMode.Auto );
      }

      // Sets en-US rules for culture-sensitive sorting, filtering and comparison.
      dataSet.Locale = new CultureInfo( "en-US" );
      return dataSet;
    }
  }
}
