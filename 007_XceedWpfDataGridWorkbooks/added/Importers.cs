/*
 * Importers used by Worksheet.ImportData: each lays its data out as rows of values written from
 * the first cell of the sheet, one record per row, and returns the number of rows written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal abstract class DataImporter
  {
    /// <summary>
    /// Writes each row from GetRows into consecutive sheet rows starting at row 0 and column 0. The
    /// return value is the number of rows written, so an empty source returns 0. A row shorter than
    /// an earlier one leaves the cells to its right untouched.
    /// </summary>
    internal int Import( Worksheet worksheet, ImportOptions options )
    {
      int rowId = 0;
      foreach( IList<object> values in this.GetRows() )
      {
        for( int columnId = 0; columnId < values.Count; columnId++ )
        {
          // Null values are written as they are. This goes through the Cells indexer, which gives
          // the cell at that address.
          worksheet.Cells[ rowId, columnId ].Value = values[ columnId ];
        }
        rowId++;
      }
      return rowId;
    }

    protected abstract IEnumerable<IList<object>> GetRows();
  }

  // One row per item, as for any collection.
  internal class ArrayListImporter : CollectionImporter
  {
    internal ArrayListImporter( ArrayList array )
      : base( array )
    {
    }
  }

  // data[ row, column ] goes to the cell of the same row and column.
  internal class TwoDimensionsArrayImporter : DataImporter
  {
    private readonly Array m_array;

    internal TwoDimensionsArrayImporter( Array array )
    {
      m_array = array;
    }

    protected override IEnumerable<IList<object>> GetRows()
    {
      // The array may have non-zero lower bounds, but its rows still land from sheet row 0. For
      // example, in an array whose bounds start at [1,1], element [1,1] goes to A1 and element
      // [2,3] goes to C2.
      int rowStart = m_array.GetLowerBound( 0 );
      int columnStart = m_array.GetLowerBound( 1 );
      for( int i = rowStart; i <= m_array.GetUpperBound( 0 ); i++ )
      {
        var values = new List<object>();
        for( int j = columnStart; j <= m_array.GetUpperBound( 1 ); j++ )
          values.Add( m_array.GetValue( i, j ) );
        yield return values;
      }
    }
  }

  // One row per entry: key, then value.
  internal class DictionaryImporter : DataImporter
  {
    private readonly IDictionary m_dictionary;

    internal DictionaryImporter( IDictionary dictionary )
    {
      m_dictionary = dictionary;
    }

    protected override IEnumerable<IList<object>> GetRows()
    {
      // Rows follow the dictionary's own enumeration order, with the key in column 0 and the value
      // in column 1.
      foreach( DictionaryEntry entry in m_dictionary )
        yield return new object[] { entry.Key, entry.Value };
    }
  }

  // A header row with the column names, then one row per data row.
  internal class DataTableImporter : DataImporter
  {
    private readonly DataTable m_table;

    internal DataTableImporter( DataTable table )
    {
      m_table = table;
    }

    protected override IEnumerable<IList<object>> GetRows()
    {
      var header = new List<object>();
      foreach( DataColumn column in m_table.Columns )
        header.Add( column.ColumnName );
      // The header row is yielded even when the table has no rows, so an empty table still imports
      // 1 row.
      yield return header;

      foreach( DataRow row in m_table.Rows )
      {
        var values = new List<object>();
        foreach( object value in row.ItemArray )
          values.Add( ( value == DBNull.Value ) ? null : value );
        yield return values;
      }
    }
  }

  // One row per item.
  internal class CollectionImporter : DataImporter
  {
    private readonly ICollection m_collection;

    internal CollectionImporter( ICollection collection )
    {
      m_collection = collection;
    }

    protected override IEnumerable<IList<object>> GetRows()
    {
      // Each item fills only column 0 of its row.
      foreach( object item in m_collection )
        yield return new object[] { item };
    }
  }

  // Comma separated lines; fields may be double-quoted ("" inside quotes is one quote).
  internal class CSVImporter : DataImporter
  {
    private readonly string m_path;
    private readonly Stream m_stream;

    internal CSVImporter( string path )
    {
      m_path = path;
    }

    internal CSVImporter( Stream stream )
    {
      m_stream = stream;
    }

    protected override IEnumerable<IList<object>> GetRows()
    {
      // The reader is created only when enumeration starts, because GetRows is an iterator. Lines
      // are then read one at a time as Import consumes them.
      TextReader reader = ( m_stream != null ) ? new StreamReader( m_stream ) : new StreamReader( m_path );
      try
      {
        string line;
        while( ( line = reader.ReadLine() ) != null )
          yield return ParseLine( line );
      }
      finally
      {
        // A caller-supplied stream is left open, and only the reader this method opened from a
        // path is disposed.
        if( m_stream == null )
          reader.Dispose();
      }
    }

    /// <summary>
    /// Every field comes out as a string, and an empty line yields one empty field. For example,
    /// a,"b ""c""", gives "a", then b "c" (the doubled quotes become one), then an empty last
    /// field. Commas inside quotes stay in the field.
    /// </summary>
    private static IList<object> ParseLine( string line )
    {
      var values = new List<object>();
      var field = new StringBuilder();
      bool inQuotes = false;
      for( int i = 0; i < line.Length; i++ )
      {
        char c = line[ i ];
        if( inQuotes )
        {
          if( c == '"' )
          {
            if( ( i + 1 < line.Length ) && ( line[ i + 1 ] == '"' ) )
            {
              field.Append( '"' );
              i++;
            }
            else
              inQuotes = false;
          }
          else
            field.Append( c );
        }
        else if( c == '"' )
          inQuotes = true;
        else if( c == ',' )
        {
          values.Add( field.ToString() );
          field.Clear();
        }
        else
          field.Append( c );
      }
      // The text after the last comma is always added as a field, which is why a trailing comma
      // produces an empty final value.
      values.Add( field.ToString() );
      return values;
    }
  }
}
