/*
 * View settings of a worksheet (the sheetView element): frozen and split panes. Frozen rows and
 * columns are kept at the top and left of the sheet; in the file they are a pane with state
 * "frozen" whose xSplit/ySplit hold the counts.
 */
using System.Globalization;
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  /// <summary>
  /// Holds the frozen and split counts of a worksheet view. Clone copies all four counts onto a new
  /// view bound to the given worksheet.
  /// </summary>
  internal class SheetView
  {
    internal SheetView( Worksheet worksheet )
    {
      this.Worksheet = worksheet;
    }

    public int FrozenColumns { get; set; }

    public int FrozenRows { get; set; }

    public int SplitColumns { get; set; }

    public int SplitRows { get; set; }

    internal Worksheet Worksheet { get; private set; }

    internal SheetView Clone( Worksheet worksheet )
    {
      return new SheetView( worksheet )
      {
        FrozenColumns = this.FrozenColumns,
        FrozenRows = this.FrozenRows,
        SplitColumns = this.SplitColumns,
        SplitRows = this.SplitRows
      };
    }

    // A frozen pane splits the sheet where it is frozen.
    internal void UpdateSplitColumnsRows()
    {
      // A count of 0 leaves the split value as it is, so a split-only view keeps its split when
      // nothing is frozen.
      if( this.FrozenColumns > 0 )
        this.SplitColumns = this.FrozenColumns;
      if( this.FrozenRows > 0 )
        this.SplitRows = this.FrozenRows;
    }

    internal void Read( XmlReader xmlReader )
    {
      // An empty sheetView has no children and no end tag. Reading on would consume the node that
      // follows it.
      if( xmlReader.IsEmptyElement )
        return;

      int depth = xmlReader.Depth;
      // The loop stops at the first node that is not deeper than sheetView, which is normally its
      // end tag. If several pane elements appear, the last one read sets the counts.
      while( xmlReader.Read() && ( xmlReader.Depth > depth ) )
      {
        if( ( xmlReader.NodeType != XmlNodeType.Element ) || ( xmlReader.Name != "pane" ) )
          continue;

        int xSplit = ReadInt( xmlReader.GetAttribute( "xSplit" ) );
        int ySplit = ReadInt( xmlReader.GetAttribute( "ySplit" ) );
        this.SplitColumns = xSplit;
        this.SplitRows = ySplit;
        string state = xmlReader.GetAttribute( "state" );
        // Any other state, or no state at all, sets only the split counts. The frozen counts keep
        // their earlier values.
        if( ( state == "frozen" ) || ( state == "frozenSplit" ) )
        {
          this.FrozenColumns = xSplit;
          this.FrozenRows = ySplit;
        }
      }
    }

    internal void Write( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "sheetView" );
      xmlWriter.WriteAttributeString( "workbookViewId", "0" );

      // Only the frozen counts reach the file. SplitColumns and SplitRows are not written, so a
      // view with nothing frozen writes a bare sheetView.
      if( ( this.FrozenColumns > 0 ) || ( this.FrozenRows > 0 ) )
      {
        xmlWriter.WriteStartElement( "pane" );
        if( this.FrozenColumns > 0 )
          xmlWriter.WriteAttributeString( "xSplit", this.FrozenColumns.ToString( CultureInfo.InvariantCulture ) );
        if( this.FrozenRows > 0 )
          xmlWriter.WriteAttributeString( "ySplit", this.FrozenRows.ToString( CultureInfo.InvariantCulture ) );
        xmlWriter.WriteAttributeString( "topLeftCell", HelperFunctions.CreateCellAddress( this.FrozenRows, this.FrozenColumns ) );
        // Frozen columns and rows give bottomRight, columns only give topRight, and rows only give
        // bottomLeft. Example: FrozenRows 1 with FrozenColumns 0 gives bottomLeft.
        string activePane = ( this.FrozenColumns > 0 ) ? ( ( this.FrozenRows > 0 ) ? "bottomRight" : "topRight" ) : "bottomLeft";
        xmlWriter.WriteAttributeString( "activePane", activePane );
        xmlWriter.WriteAttributeString( "state", "frozen" );
        xmlWriter.WriteEndElement();
      }

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// The value is parsed as a double in the invariant culture and cast, so "2.7" gives 2. A null
    /// or unparsable value gives 0.
    /// </summary>
    private static int ReadInt( string value )
    {
      double result;
      if( double.TryParse( value, NumberStyles.Float, CultureInfo.InvariantCulture, out result ) )
        return ( int )result;
      return 0;
    }
  }
}
