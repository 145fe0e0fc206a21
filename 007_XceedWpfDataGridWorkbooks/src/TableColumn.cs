/*
 * Models one column of a table: its header cell at StartCell, its totals cell at EndCell, and the
 * totals-row settings. Setting the name, function, formula or label calls ValidateCanModify,
 * writes straight into those cells and marks the column dirty. Read and Write map these settings
 * to and from a tableColumn XML element, and the dirty state combines the column's own flag with
 * those of its two cells.
 */
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class TableColumn : WorksheetElement
  {
    private TotalRowFunction m_totalRowFunction;
    private string m_totalRowLabel;
    private string m_totalRowFormula;
    /// <summary>
    /// Copied from the parent table at construction and updated by UpdateHeaderRow; decides whether
    /// Name is written into StartCell.
    /// </summary>
    private bool m_showHeaderRow;
    private string m_name;
    private Table m_parentTable;
    private bool m_isDirty;

    internal TableColumn( Worksheet worksheet, Table parentTable, string tableName, Cell startCell, Cell endCell )
      : base( worksheet )
    {
      m_parentTable = parentTable;
      // The header flag and both cells must be set before Name, because the Name setter calls
      // UpdateHeaderRow, which writes into StartCell.
      m_showHeaderRow = parentTable.ShowHeaderRow;

      this.StartCell = startCell;
      this.EndCell = endCell;

      this.Name = tableName;
    }


    public Cell EndCell { get; internal set; }

    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        if( m_name != value )
        {
          this.ValidateCanModify( null );
          m_name = value;
          m_isDirty = true;
          // Passing the new value as nameOverride makes it replace whatever the header cell held.
          this.UpdateHeaderRow( m_showHeaderRow, value );
          if( ( m_totalRowFunction != TotalRowFunction.None ) && ( m_totalRowFunction != TotalRowFunction.CustomFormula ) )
            this.EndCell.Formula = "=SUBTOTAL(" + ( (int)m_totalRowFunction ) + "," + m_parentTable.Name + "[" + value.Replace( "#", "'#" ) + "])";
        }
      }
    }

    public Cell StartCell { get; internal set; }

    public TotalRowFunction TotalRowFunction
    {
      get
      {
        return m_totalRowFunction;
      }
      set
      {
        if( m_totalRowFunction != value )
        {
          this.ValidateCanModify( null );
          m_totalRowFunction = value;
          m_isDirty = true;
          // A function other than None or CustomFormula becomes a SUBTOTAL formula whose first
          // argument is the enum's integer value and whose second is a structured reference with
          // each # written as '#, so column "Qty#" of Table1 yields Table1[Qty'#]. CustomFormula
          // uses the stored TotalRowFormula, and None clears the formula.
          this.EndCell.Formula = ( ( m_totalRowFunction == TotalRowFunction.CustomFormula ) ? this.TotalRowFormula : ( m_totalRowFunction != TotalRowFunction.None ) ? "=SUBTOTAL(" + ( (int)m_totalRowFunction ) + "," + m_parentTable.Name + "[" + this.Name.Replace( "#", "'#" ) + "])" : string.Empty );
          // The label shows only when there is no function, so it never sits in the same cell as a
          // formula.
          this.EndCell.Value = ( m_totalRowFunction == TotalRowFunction.None ) ? this.TotalRowLabel : null;
        }
      }
    }

    public string TotalRowFormula
    {
      get
      {
        return m_totalRowFormula;
      }
      set
      {
        if( m_totalRowFormula != value )
        {
          this.ValidateCanModify( null );
          m_totalRowFormula = value;
          m_isDirty = true;
          // The function setter also reads the stored formula, so a custom formula and the
          // CustomFormula function can be set in either order and end with the same cell formula.
          if( m_totalRowFunction == TotalRowFunction.CustomFormula )
            this.EndCell.Formula = m_totalRowFormula;
          else if( m_totalRowFunction == TotalRowFunction.None )
            this.EndCell.Formula = string.Empty;
        }
      }
    }

    public string TotalRowLabel
    {
      get
      {
        return m_totalRowLabel;
      }
      set
      {
        if( m_totalRowLabel != value )
        {
          this.ValidateCanModify( null );
          m_totalRowLabel = value;
          m_isDirty = true;
          // A label set while a function is active is stored and appears once the function goes
          // back to None.
          this.EndCell.Value = ( m_totalRowFunction == TotalRowFunction.None ) ? m_totalRowLabel : null;
        }
      }
    }

    internal Table ParentTable
    {
      get
      {
        return m_parentTable;
      }
    }

    /// <summary>
    /// Reads the attributes of the current tableColumn element and then, when the element is not
    /// empty, walks forward to its end tag, picking up any totalsRowFormula child. The function is
    /// read before the label because the label is accepted only when the function is None.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      // Only read the custom name if one is asked
      // don't forget that the column name will be read in the parent element (Tablecolumns)
      var name = xmlReader.GetAttribute( "name" );
      if( !string.IsNullOrEmpty( name ) )
        this.Name = name;

      // The TotalsRowFunction is valid and won't cause trouble when read before the "TableColumn" element is actually read.
      // This only serves in the case we don't have the TotalRowFormulaElement but the TotalRowFunction is set to custom.
      var totalsRowFunctionAttributeValue = xmlReader.GetAttribute( "totalsRowFunction" );
      // An unknown value makes GetTotalRowFunctionFromString throw InvalidDataException.
      if( !string.IsNullOrEmpty( totalsRowFunctionAttributeValue ) )
        this.TotalRowFunction = GetTotalRowFunctionFromString( totalsRowFunctionAttributeValue );

      // The TotalsRowLabel is only valid if the TotalsRowFunction value is "none".
      var totalRowLabelAttributeValue = xmlReader.GetAttribute( "totalsRowLabel" );
      if( !string.IsNullOrEmpty( totalRowLabelAttributeValue ) && ( this.TotalRowFunction == TotalRowFunction.None ) )
        this.TotalRowLabel = totalRowLabelAttributeValue;

      // Only read the TotalRowFormula child element if the TableColumn element is not empty (<tableColumn id="1">)
      if( !xmlReader.IsEmptyElement )
      {
        while( xmlReader.Read() )
        {
          if( xmlReader.Name == "totalsRowFormula" )
            this.TotalRowFormula = xmlReader.ReadElementContentAsString();

          if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "tableColumn" ) )
            break;
        }
      }
    }

    /// <summary>
    /// Writes a label only for None and a function attribute otherwise. A CustomFormula with an
    /// empty formula writes neither the function nor the formula child.
    /// </summary>
    internal void Write( XmlWriter xmlWriter, int columnId )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "tableColumn", Workbook.SpreadsheetMLNamespaceElementName );
      xmlWriter.WriteAttributeString( "id", columnId.ToString() ); // mandatory attribute (index)
      if( !string.IsNullOrEmpty( this.Name ) )
        xmlWriter.WriteAttributeString( "name", this.Name );

      if( this.TotalRowFunction == TotalRowFunction.None )
      {
        if( !string.IsNullOrEmpty( this.TotalRowLabel ) )
          xmlWriter.WriteAttributeString( "totalsRowLabel", this.TotalRowLabel );
      }
      else if( this.TotalRowFunction == TotalRowFunction.CustomFormula )
      {
        // Only write the customFormula element if, as expected, there is a formula set
        if( !string.IsNullOrEmpty( this.TotalRowFormula ) )
        {
          xmlWriter.WriteAttributeString( "totalsRowFunction", GetStringFromTotalRowFunction( this.TotalRowFunction ) );
          xmlWriter.WriteStartElement( "totalsRowFormula", Workbook.SpreadsheetMLNamespaceElementName );
          xmlWriter.WriteValue( this.TotalRowFormula );
          xmlWriter.WriteEndElement();
        }
      }
      else
      {
        xmlWriter.WriteAttributeString( "totalsRowFunction", GetStringFromTotalRowFunction( this.TotalRowFunction ) );
      }

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Empties the totals cell while keeping the stored function, formula and label.
    /// </summary>
    internal void ClearEndCellContent()
    {
      this.EndCell.Value = null;
      this.EndCell.Formula = null;
    }

    /// <summary>
    /// When shown, the header cell takes nameOverride, else its current value as text, else Name.
    /// When hidden, a string header is passed through HelperFunctions.GetValueFromString and stored
    /// back.
    /// </summary>
    internal void UpdateHeaderRow( bool showHeaderRow, string nameOverride = null )
    {
      m_showHeaderRow = showHeaderRow;
      if( m_showHeaderRow )
      {
        this.StartCell.Value = nameOverride ?? ( ( this.StartCell.Value != null ) ? this.StartCell.Value.ToString() : this.Name );
      }
      else
      {
        // Thanks to conversion functions, we don't need to delete the value of "nameOverride" since it's already handled in StartCell.Value
        if( this.StartCell.Value is string str )
          this.StartCell.Value = HelperFunctions.GetValueFromString( str );
      }
    }

    internal TableColumn Clone( Table parentTable, Cell cellStart, Cell cellEnd )
    {
      // The initializer sets formula, then function, then label, so the function picks up the
      // copied formula and the label is applied only when the copied function is None.
      return new TableColumn( parentTable.Worksheet, parentTable, this.Name, cellStart, cellEnd )
      {
        TotalRowFormula = this.TotalRowFormula,
        TotalRowFunction = this.TotalRowFunction,
        TotalRowLabel = this.TotalRowLabel,
        m_parentTable = parentTable
      };
    }

    internal bool IsDirty()
    {
      // A null cell counts as clean.
      return ( m_isDirty || ( this.EndCell?.IsDirty() ?? false ) || ( this.StartCell?.IsDirty() ?? false ) );
    }

    internal void SetIsDirty( bool newValue )
    {
      m_isDirty = newValue;

      if( this.EndCell != null )
        this.EndCell.SetIsDirty( newValue );

      if( this.StartCell != null )
        this.StartCell.SetIsDirty( newValue );
    }

    /// <summary>
    /// Both "stdDev" and "sdtDev" map to StandardDeviation, while GetStringFromTotalRowFunction
    /// writes only "stdDev"; any other unlisted text throws.
    /// </summary>
    private static TotalRowFunction GetTotalRowFunctionFromString( string input )
    {
      switch( input )
      {
        case "none":
          return TotalRowFunction.None;
        case "average":
          return TotalRowFunction.Average;
        case "count":
          return TotalRowFunction.Count;
        case "countNums":
          return TotalRowFunction.CountNumbers;
        case "max":
          return TotalRowFunction.Maximum;
        case "min":
          return TotalRowFunction.Minimum;
        case "stdDev":
        case "sdtDev":
          return TotalRowFunction.StandardDeviation;
        case "sum":
          return TotalRowFunction.Sum;
        case "var":
          return TotalRowFunction.Variance;
        case "custom":
          return TotalRowFunction.CustomFormula;

        default:
          throw new System.IO.InvalidDataException( "Unknown tableColumn TotalRowFunction." );
      }
    }

    private static string GetStringFromTotalRowFunction( TotalRowFunction input )
    {
      switch( input )
      {
        case TotalRowFunction.None:
          return "none";
        case TotalRowFunction.Average:
          return "average";
        case TotalRowFunction.Count:
          return "count";
        case TotalRowFunction.CountNumbers:
          return "countNums";
        case TotalRowFunction.Maximum:
          return "max";
        case TotalRowFunction.Minimum:
          return "min";
        case TotalRowFunction.StandardDeviation:
          return "stdDev";
        case TotalRowFunction.Sum:
          return "sum";
        case TotalRowFunction.Variance:
          return "var";
        case TotalRowFunction.CustomFormula:
          return "custom";

        default:
          throw new System.IO.InvalidDataException( "Unknown tableColumn TotalRowFunction." );
      }
    }
  }
}
