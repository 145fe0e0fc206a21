/*
 * A cell address such as "B3" split into zero-based ids (RowId 2, ColumnId 1). The FormulaEngine
 * uses it to tell references from constants and to shift references when rows or columns move.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class CellAddressObject
  {
    private CellAddressObject( int rowId, int columnId )
    {
      this.RowId = rowId;
      this.ColumnId = columnId;
    }

    internal int RowId { get; set; }

    internal int ColumnId { get; set; }

    /// <summary>
    /// Returns null unless the text is letters followed by a row number of 1 or more, so constants
    /// such as "2.5" or names such as "TRUE" are not addresses.
    /// </summary>
    internal static CellAddressObject Create( string address )
    {
      if( string.IsNullOrEmpty( address ) )
        return null;

      int index = 0;
      while( ( index < address.Length ) && char.IsLetter( address[ index ] ) )
      {
        index++;
      }

      if( ( index == 0 ) || ( index == address.Length ) )
        return null;

      int columnId = CellHelper.ConvertLetterToNumber( address.Substring( 0, index ) );
      int rowNumber;
      if( ( columnId < 0 ) || !int.TryParse( address.Substring( index ), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out rowNumber ) || ( rowNumber < 1 ) )
        return null;

      return new CellAddressObject( rowNumber - 1, columnId );
    }
  }
}
