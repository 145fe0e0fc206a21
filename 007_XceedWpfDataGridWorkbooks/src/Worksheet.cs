/*
 * Holds one sheet's cells, rows, columns, tables, pictures, links, notes and merged cells, and
 * loads and saves them as the sheet's XML part inside the workbook package. Read walks the sheet
 * XML and sends each known element to a private reader, some of which open related package parts
 * (tables, drawings, notes) through the sheet part's relationships. Write emits the elements in a
 * fixed order and then writes the relationships collected for the sheet. Read and Write set
 * IgnoreValidationProtections for their duration, so ValidateCanModify lets changes through while
 * a protected sheet is loading or saving. Conditional formatting and extension lists are not
 * modelled: their raw XML is kept between Read and Write and replayed unchanged.
 */
using System.IO;
using System.IO.Packaging;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;
using System.Data;
using System;
using System.Linq;
using System.Collections;
using System.Windows;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  /// <summary>
  /// One sheet of a workbook. Public editing methods first pass through ValidateCanModify, which
  /// throws on a protected sheet unless the matching Allow flag of Protection permits the action.
  /// </summary>
  internal class Worksheet : WorkbookElement
  {
    #region Private members
    /// <summary>
    /// Action names passed to ValidateCanModify so it can pick the matching Allow flag of the
    /// protection for a worksheet-level change.
    /// </summary>
    private const string InsertColumnsFunction = "InsertColumns";
    private const string DeleteColumnsFunction = "DeleteColumns";
    private const string InsertRowsFunction = "InsertRows";
    private const string DeleteRowsFunction = "DeleteRows";
    /// <summary>
    /// Upper bound on the name length checked by the Name setter; the lower bound is 1.
    /// </summary>
    private static int MaxSheetNameCharacters = 31;

    private CellCollection m_cells;
    private ColumnCollection m_columns;
    private RowCollection m_rows;
    private SheetView m_sheetView;
    private TableCollection m_tables;
    private List<WorksheetRelationshipData> m_relationshipsData;
    /// <summary>
    /// Outer XML of each conditionalFormatting element met by Read, written back verbatim by
    /// WriteConditionalFormatting on every save.
    /// </summary>
    private List<string> m_tempConditionnalFormatting;
    /// <summary>
    /// Outer XML of each extLst element met by Read, replayed by WriteExtLst in the same way.
    /// </summary>
    private List<string> m_tempExtLst;
    private PictureCollection m_pictures;
    private HyperlinkCollection m_hyperlinks;
    /// <summary>
    /// Created lazily by the Annotations getter or by ReadAnnotation; Clone, WriteAnnotations and
    /// WriteThreadComments test this field directly so they don't create an empty collection.
    /// </summary>
    private AnnotationCollection m_annotations;
    /// <summary>
    /// Created lazily by the MergedCells getter; WriteMergeCells and Clone test the field so an
    /// unused sheet writes no mergeCells element.
    /// </summary>
    private MergedCellCollection m_mergedCells;
    private string m_name;
    /// <summary>
    /// An explicit tab color and a theme tab color are kept apart; each setter clears the other, so
    /// at most one is set after a change.
    /// </summary>
    private Color? m_tabColor;
    private ThemeColor m_tabThemeColor;
    private WorksheetVisibility m_worksheetVisibility;
    #endregion

    #region Constructor
    /// <summary>
    /// Builds every eager collection with this sheet as owner before assigning Name, because the
    /// Name setter consults the workbook and registers the sheet. Annotations and merged cells are
    /// left null until first needed.
    /// </summary>
    internal Worksheet( Workbook workbook, string worksheetName, int id, WorksheetVisibility visibility )
      : base( workbook )
    {
      m_rows = new RowCollection( this );
      m_columns = new ColumnCollection( this );
      m_cells = new CellCollection( this );
      m_sheetView = new SheetView( this );
      m_tables = new TableCollection( this );
      m_pictures = new PictureCollection( this );
      m_hyperlinks = new HyperlinkCollection( this );
      m_relationshipsData = new List<WorksheetRelationshipData>();
      m_tempConditionnalFormatting = new List<string>();
      m_tempExtLst = new List<string>();

      // Goes through the validating setter, so a bad, too long or duplicate name makes the
      // constructor throw; m_name is still null here, so UpdateDictionary receives null as the old
      // name.
      this.Name = worksheetName;
      this.Id = id;
      this.Visibility = visibility;
    }
    #endregion

    #region Public properties
    public AnnotationCollection Annotations
    {
      get
      {
        if( m_annotations == null )
          m_annotations = new AnnotationCollection( this );

        return m_annotations;
      }
    }

    public CellCollection Cells
    {
      get
      {
        return m_cells;
      }
    }

    public ColumnCollection Columns
    {
      get
      {
        return m_columns;
      }
    }

    public HyperlinkCollection Hyperlinks
    {
      get
      {
        return m_hyperlinks;
      }
    }

    public int Id { get; private set; }

    /// <summary>
    /// Protection is set only by Protect or by reading a sheetProtection element with sheet="1",
    /// and cleared by Unprotect.
    /// </summary>
    public bool IsProtected
    {
      get
      {
        return Protection != null;
      }
    }

    public MergedCellCollection MergedCells
    {
      get
      {
        if( m_mergedCells == null )
          m_mergedCells = new MergedCellCollection( this );

        return m_mergedCells;
      }
    }

    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        Workbook.ValidateCanModify();

        // An empty name (length 0) and a 32-character name both throw; a 31-character name passes.
        if( ( value.Length <= 0 ) || ( value.Length > MaxSheetNameCharacters ) )
        {
          throw new InvalidDataException( "The worksheet named " + value + " must be between 1 and " + MaxSheetNameCharacters.ToString() + " characters." );
        }

        if( value.IndexOfAny( new char[] { '\\', '/', '?', '*', '[', ']' } ) != -1 )
        {
          throw new InvalidDataException( "The worksheet named " + value + " must not contain the following characters: \\ / ? * [ or ]." );
        }

        if( Workbook.Worksheets.Contains( value ) )
        {
          throw new InvalidDataException( "The worksheet named " + value + " already exists. Try a different one." );
        }

        // The old name is captured before the assignment so the workbook's lookup can drop the old
        // key and add the new one.
        string oldName = m_name;
        m_name = value;
        Workbook.Worksheets.UpdateDictionary( oldName, m_name, this );
      }
    }

    public PictureCollection Pictures
    {
      get
      {
        return m_pictures;
      }
    }

    public IReadonlyWorksheetProtection Protection
    {
      get;
      private set;
    }

    public RowCollection Rows
    {
      get
      {
        return m_rows;
      }
    }

    public SheetView SheetView
    {
      get
      {
        return m_sheetView;
      }
    }

    public Color? TabColor
    {
      get
      {
        return m_tabColor;
      }
      set
      {
        Workbook.ValidateCanModify();

        // Only a different value clears the theme color; assigning the same value, including null
        // when no explicit color is set, leaves the theme color untouched.
        if( m_tabColor != value )
        {
          m_tabColor = value;
          m_tabThemeColor = null;
        }
      }
    }

    public ThemeColor TabThemeColor
    {
      get
      {
        return m_tabThemeColor;
      }
      set
      {
        Workbook.ValidateCanModify();

        // Mirror of TabColor: setting a different theme color drops any explicit color.
        if( m_tabThemeColor != value )
        {
          m_tabThemeColor = value;
          m_tabColor = null;
        }
      }
    }

    public TableCollection Tables
    {
      get
      {
        return m_tables;
      }
    }

    public WorksheetVisibility Visibility
    {
      get
      {
        return m_worksheetVisibility;
      }
      set
      {
        Workbook.ValidateCanModify();

        m_worksheetVisibility = value;
      }
    }
    #endregion

    #region Internal properties
    /// <summary>
    /// While true, ValidateCanModify returns without checking protection; Read and Write set it at
    /// their start and clear it at their end.
    /// </summary>
    internal bool IgnoreValidationProtections
    {
      get;
      set;
    }

    internal ushort InitialColumnCount
    {
      get;
      set;
    }

    /// <summary>
    /// Created on demand by ReadDrawing when the sheet references a drawing part, or by
    /// WriteDrawing when the sheet has pictures.
    /// </summary>
    internal Drawing Drawing
    {
      get;
      set;
    }

    /// <summary>
    /// Relationships of the sheet part; Write hands them to HelperFunctions.WriteRelationships
    /// after the XML is written, and only when the list is not empty.
    /// </summary>
    internal List<WorksheetRelationshipData> RelationshipsData
    {
      get
      {
        return m_relationshipsData;
      }
    }

    /// <summary>
    /// Path of this sheet's part in the package, used to fetch the part when reading tables,
    /// drawings, links and notes and when writing relationships; ReplaceId and Clone set it.
    /// </summary>
    internal string UriString
    {
      get;
      set;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Evaluates every formula cell through the workbook's formula engine and stores the numeric
    /// result as the cell value. The first failure stops the loop: cells already visited keep their
    /// new values and later cells are not evaluated.
    /// </summary>
    public void CalculateFormulas()
    {
      ValidateCanModify( this );

      foreach( Cell cell in Cells )
      {
        if( cell.IsFormula() )
        {
          try
          {
            double? result = Workbook.FormulaEngine.Evaluate( this, cell.Formula );
            // A null result is thrown here and caught just below, so the final message joins this
            // text with the cell address.
            if( result == null )
              throw new InvalidDataException( "The formula " + cell.Formula + " contains unrecognized text." );

            cell.Value = result;
          }
          catch( Exception e )
          {
            // Any exception from the engine, including the one above, is rethrown as
            // InvalidDataException carrying the cell address; the original exception is not
            // attached.
            throw new InvalidDataException( e.Message + " Formula in cell " + cell.Address + " can't be evaluated either because syntax is wrong or function is not supported. Please refer to documentation for supported formula functions." );
          }
        }
      }
    }

    /// <summary>
    /// Picks an importer from the runtime type of data and returns the importer's result. The
    /// checks run from most to least specific: ArrayList, two-dimensional Array and DataView all
    /// implement ICollection, so each must be tested before the general ICollection case or it
    /// would take the wrong importer.
    /// </summary>
    public int ImportData( object data, ImportOptions options = null )
    {
      ValidateCanModify( this );

      // Null data imports nothing and returns 0 without creating options.
      if( data == null )
        return 0;

      if( options == null )
        options = new ImportOptions();

      ArrayList array = data as ArrayList;
      if( array != null )
        return ( new ArrayListImporter( array ) ).Import( this, options );
      else
      {
        Array data2DArray = data as Array;
        // A one-dimensional array fails the rank test and is later handled by the ICollection
        // branch, since arrays implement ICollection.
        if( ( data2DArray != null ) && ( data2DArray.Rank == 2 ) )
          return ( new TwoDimensionsArrayImporter( data2DArray ) ).Import( this, options );
        else
        {
          IDictionary dictionary = data as IDictionary;
          // Dictionaries are also collections, which is why this test comes before the ICollection
          // branch.
          if( dictionary != null )
            return ( new DictionaryImporter( dictionary ) ).Import( this, options );
          else
          {
            DataTable dataTable = data as DataTable;
            if( dataTable != null )
              return new DataTableImporter( dataTable ).Import( this, options );
            else
            {
              DataView dataView = data as DataView;
              // Only the view's underlying Table is passed on, not the view object itself.
              if( dataView != null )
                return new DataTableImporter( dataView.Table ).Import( this, options );
              else
              {
                ICollection collection = data as ICollection;
                if( collection != null )
                  return ( new CollectionImporter( collection ) ).Import( this, options );
                else
                {
                  string path = data as string;
                  // A string is not an ICollection, so it reaches this branch and is treated as
                  // the path of a CSV file.
                  if( path != null )
                    return ( new CSVImporter( path ) ).Import( this, options );
                  else
                  {
                    Stream stream = data as Stream;
                    if( stream != null )
                      return ( new CSVImporter( stream ) ).Import( this, options );
                    else
                      throw new InvalidOperationException( "Can't import this data format. Supported data formats are: Array, 2D-Array, ArrayList, ICollection, IDictionary, DataTable, DataView or CSV path/stream. " );
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Shifts columns from columnId onward by count and copies the style of the column before the
    /// insertion point onto the new ones. Two bounds are checked: the insertion point plus count,
    /// and the last active column plus count, must both stay below Column.MaxColumnCount, so no
    /// existing column is pushed off the sheet. Count itself is not checked for being positive.
    /// </summary>
    public void InsertColumns( int columnId, int count = 1 )
    {
      ValidateCanModify( this, InsertColumnsFunction );

      if( columnId < 0 )
        throw new ArgumentOutOfRangeException( "Can't insert columns. ColumnId " + columnId.ToString() + " must be greater than or equal to 0." );
      if( ( columnId + count ) >= Column.MaxColumnCount )
        throw new ArgumentOutOfRangeException( "Can't insert columns. ColumnId " + columnId.ToString() + " must be less than " + Column.MaxColumnCount.ToString() );
      if( Columns.GetLastActiveColumnId() + count >= Column.MaxColumnCount )
        throw new ArgumentOutOfRangeException( "Can't insert columns because some Columns will be shifted outside the boundries of the worksheet." );

      // The same UpdateColumnIds call with a negative count serves DeleteColumns.
      Columns.UpdateColumnIds( columnId, count );
      Columns.CopyStyleFrom( columnId - 1, columnId, count );
    }

    /// <summary>
    /// Letter form: the column letters are turned into an index by CellHelper, then the numeric
    /// overload does the checks.
    /// </summary>
    public void InsertColumns( string columnId, int count = 1 )
    {
      InsertColumns( CellHelper.ConvertLetterToNumber( columnId ), count );
    }

    /// <summary>
    /// Row counterpart of InsertColumns: both the insertion point plus count and the last active
    /// row plus count must stay below Row.MaxRowCount, then rows are shifted and styled from the
    /// row before.
    /// </summary>
    public void InsertRows( int rowId, int count = 1 )
    {
      ValidateCanModify( this, InsertRowsFunction );

      if( rowId < 0 )
        throw new ArgumentOutOfRangeException( "Can't insert rows. RowId " + rowId.ToString() + " must be greater than or equal to 0." );
      if( rowId + count >= Row.MaxRowCount )
        throw new ArgumentOutOfRangeException( "Can't insert rows. RowId " + rowId.ToString() + "  must be less than " + Row.MaxRowCount.ToString() );
      if( Rows.GetLastActiveRowId() + count >= Row.MaxRowCount )
        throw new ArgumentOutOfRangeException( "Can't insert rows because some rows will be shifted outside the boundries of the worksheet." );

      Rows.UpdateRowIds( rowId, count );
      Rows.CopyStyleFrom( rowId - 1, rowId, count );
    }

    /// <summary>
    /// Removes count columns starting at columnId by shifting ids with a negative count. A count
    /// running past the sheet end is clamped rather than rejected: with columnId =
    /// Column.MaxColumnCount - 2 and count 5, the sum exceeds MaxColumnCount - 1, so count becomes
    /// 2.
    /// </summary>
    public void DeleteColumns( int columnId, int count = 1 )
    {
      ValidateCanModify( this, DeleteColumnsFunction );

      if( columnId < 0 )
        throw new ArgumentOutOfRangeException( "Can't delete columns. ColumnId " + columnId.ToString() + " must be greater than or equal to 0." );
      if( columnId >= Column.MaxColumnCount )
        throw new ArgumentOutOfRangeException( "Can't delete columns. ColumnId " + columnId.ToString() + " must be less than " + Column.MaxColumnCount.ToString() );
      if( ( columnId + count ) > Column.MaxColumnCount - 1 )
        count = Column.MaxColumnCount - columnId;

      Columns.UpdateColumnIds( columnId, -count );
    }

    /// <summary>
    /// Letter form of DeleteColumns; the letters are converted to an index first.
    /// </summary>
    public void DeleteColumns( string columnId, int count = 1 )
    {
      DeleteColumns( CellHelper.ConvertLetterToNumber( columnId ), count );
    }

    /// <summary>
    /// Row counterpart of DeleteColumns, with the same clamping against Row.MaxRowCount.
    /// </summary>
    public void DeleteRows( int rowId, int count = 1 )
    {
      ValidateCanModify( this, DeleteRowsFunction );

      if( rowId < 0 )
        throw new ArgumentOutOfRangeException( "Can't delete rows. RowId " + rowId.ToString() + " must be greater than or equal to 0." );
      if( rowId >= Row.MaxRowCount )
        throw new ArgumentOutOfRangeException( "Can't delete rows. RowId " + rowId.ToString() + " must be less than " + Row.MaxRowCount.ToString() );
      if( ( rowId + count ) > Row.MaxRowCount - 1 )
        count = Row.MaxRowCount - rowId;

      Rows.UpdateRowIds( rowId, -count );
    }

    /// <summary>
    /// Empties the rectangle, then closes the gap by moving the neighbouring cells up or left. The
    /// ids are re-read from the CellRange so the shift uses the range's own starting and ending
    /// corners rather than the raw arguments. Clearing comes first so the deleted content is gone
    /// before other cells move into those positions.
    /// </summary>
    public void DeleteRange( int startingRowId, int startingColumnId, int endingRowId, int endingColumnId, DeleteRangeShiftType shiftType )
    {
      ValidateCanModify( this );

      CellRange cellRange = new CellRange( this, startingRowId, startingColumnId, endingRowId, endingColumnId );
      startingRowId = cellRange.StartingElement.RowId;
      startingColumnId = cellRange.StartingElement.ColumnId;
      endingRowId = cellRange.EndingElement.RowId;
      endingColumnId = cellRange.EndingElement.ColumnId;

      cellRange.Clear( ClearOptions.All );

      // ShiftCellsUp is carried out by the row collection, ShiftCellsLeft by the column
      // collection; false marks a deletion, where InsertRange passes true.
      if( shiftType == DeleteRangeShiftType.ShiftCellsUp )
        Rows.UpdateCellIds( startingRowId, endingRowId, startingColumnId, endingColumnId, false );
      else if( shiftType == DeleteRangeShiftType.ShiftCellsLeft )
        Columns.UpdateCellIds( startingRowId, endingRowId, startingColumnId, endingColumnId, false );
      else
        throw new NotSupportedException( "This shift type is not supported." );
    }

    /// <summary>
    /// Address form: the corner cells are fetched from Cells by address and their row and column
    /// ids are passed to the numeric overload.
    /// </summary>
    public void DeleteRange( string startingCellAddress, string endingCellAddress, DeleteRangeShiftType shiftType )
    {
      Cell startingCell = Cells[ startingCellAddress ];
      Cell endingCell = Cells[ endingCellAddress ];

      DeleteRange( startingCell.RowId, startingCell.ColumnId, endingCell.RowId, endingCell.ColumnId, shiftType ); ;
    }

    /// <summary>
    /// Opens a gap of the range's size by moving existing cells down or right, then gives the new
    /// cells the styles of the row above or the column to the left. Nothing is cleared, since the
    /// shift itself vacates the rectangle.
    /// </summary>
    public void InsertRange( int startingRowId, int startingColumnId, int endingRowId, int endingColumnId, InsertRangeShiftType shiftType )
    {
      ValidateCanModify( this );

      CellRange cellRange = new CellRange( this, startingRowId, startingColumnId, endingRowId, endingColumnId );
      startingRowId = cellRange.StartingElement.RowId;
      startingColumnId = cellRange.StartingElement.ColumnId;
      endingRowId = cellRange.EndingElement.RowId;
      endingColumnId = cellRange.EndingElement.ColumnId;

      if( shiftType == InsertRangeShiftType.ShiftCellsDown )
      {
        Rows.UpdateCellIds( startingRowId, endingRowId, startingColumnId, endingColumnId, true );
        Rows.CopyCellStylesFromPrecedingRow( startingRowId, endingRowId, startingColumnId, endingColumnId );
      }
      else if( shiftType == InsertRangeShiftType.ShiftCellsRight )
      {
        Columns.UpdateCellIds( startingRowId, endingRowId, startingColumnId, endingColumnId, true );
        Columns.CopyCellStylesFromPrecedingColumn( startingRowId, endingRowId, startingColumnId, endingColumnId );
      }
      else
      {
        throw new NotSupportedException( "This shift type is not supported." );
      }
    }

    /// <summary>
    /// Address form of InsertRange; the corner cells' ids are passed to the numeric overload.
    /// </summary>
    public void InsertRange( string startingCellAddress, string endingCellAddress, InsertRangeShiftType shiftType )
    {
      Cell startingCell = Cells[ startingCellAddress ];
      Cell endingCell = Cells[ endingCellAddress ];

      InsertRange( startingCell.RowId, startingCell.ColumnId, endingCell.RowId, endingCell.ColumnId, shiftType ); ;
    }

    /// <summary>
    /// Sets the sheet's protection, throwing if one is already set. With a non-empty password the
    /// salt, hash and iteration count from Encryption.Encrypt are written into the given protection
    /// object, which is stored as is, so the caller's object is modified. Without a password no
    /// hash is stored and Unprotect then needs no password. Protect does not go through
    /// ValidateCanModify.
    /// </summary>
    public void Protect( WorksheetProtection protection = null, string password = null )
    {
      if( IsProtected )
      {
        throw new InvalidOperationException( "Worksheet is already protected. Un-protect it first with a call to Worksheet.Unprotect()." );
      }

      if( protection == null )
        protection = new WorksheetProtection();

      if( !string.IsNullOrEmpty( password ) )
      {
        Encryption encryption = Encryption.Encrypt( password );

        protection.Salt = encryption.Salt;
        protection.Hash = encryption.Hash;
        protection.SpinCount = encryption.Iterations;
        protection.AlgorithmName = Encryption.AlgorithmName;
      }

      Protection = protection;
    }

    /// <summary>
    /// Removes protection; an unprotected sheet is a no-op. When the stored protection has a hash
    /// or a salt, the supplied password is hashed with the stored salt and spin count and must
    /// match the stored hash, otherwise the method throws and protection stays in place.
    /// </summary>
    public void Unprotect( string password = null )
    {
      if( !IsProtected )
        return;

      WorksheetProtection existingProtection = Protection as WorksheetProtection;

      if( !string.IsNullOrEmpty( existingProtection.Hash ) || !string.IsNullOrEmpty( existingProtection.Salt ) )
      {
        string hash = Encryption.Decrypt( password, existingProtection.Salt, existingProtection.SpinCount );
        if( existingProtection.Hash != hash )
        {
          throw new InvalidOperationException( "The password you supplied to unprotect the worksheet is not correct." );
        }
      }

      Protection = null;
    }

    /// <summary>
    /// Delegates to HelperFunctions over all cells of the sheet and returns its result.
    /// </summary>
    public int ReplaceContent( object searchValue, object newValue )
    {
      ValidateCanModify( this );

      return HelperFunctions.ReplaceContent( searchValue, newValue, Cells );
    }

    /// <summary>
    /// Hyperlink and annotation flags are handled independently of the others. ClearOptions.All
    /// drops the whole row and column collections; any other mix containing Contents or Styles is
    /// passed to each row. Options holding only Hyperlinks or Annotations skip the rows entirely.
    /// </summary>
    public void Clear( ClearOptions clearOptions = ClearOptions.All )
    {
      ValidateCanModify( this );

      if( ( clearOptions & ClearOptions.Hyperlinks ) != ClearOptions.None )
        Hyperlinks.Clear();
      // Going through the Annotations getter creates an empty collection when none existed.
      if( ( clearOptions & ClearOptions.Annotations ) != ClearOptions.None )
        Annotations.Clear();

      if( clearOptions == ClearOptions.All )
      {
        Rows.Clear();
        Columns.Clear();
      }
      else if( ( ( clearOptions & ClearOptions.Contents ) != ClearOptions.None )
      || ( ( clearOptions & ClearOptions.Styles ) != ClearOptions.None ) )
      {
        foreach( Row row in Rows )
        {
          row.Clear( clearOptions );
        }
      }
    }
    #endregion

    #region Internal methods
    /// <summary>
    /// Maps the sheet state text of the workbook XML: "veryHidden" becomes Collapsed, and any other
    /// text, including null, becomes Visible.
    /// </summary>
    internal static WorksheetVisibility GetVisibilityFromString( string visilibityString )
    {
      if( visilibityString == "hidden" )
        return WorksheetVisibility.Hidden;
      else if( visilibityString == "veryHidden" )
        return WorksheetVisibility.Collapsed;
      else
        return WorksheetVisibility.Visible;
    }

    /// <summary>
    /// Inverse of GetVisibilityFromString; Collapsed is written as "veryHidden".
    /// </summary>
    internal static string GetVisibilityStringFromVisibility( WorksheetVisibility visibility )
    {
      if( visibility == WorksheetVisibility.Hidden )
        return "hidden";
      else if( visibility == WorksheetVisibility.Collapsed )
        return "veryHidden";
      else
        return "visible";
    }

    /// <summary>
    /// Walks every node of the sheet XML and sends each known element to its reader; unknown
    /// elements are passed over. Sub-readers consume their element up to its end tag, so the loop
    /// resumes after it. Protection checks are off during loading because setters such as TabColor
    /// run here, possibly after sheetProtection has already made the sheet protected.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      IgnoreValidationProtections = true;

      while( xmlReader.Read() )
      {
        // Skips empty elements with no attributes, which carry no data; a self-closed element with
        // attributes, such as drawing with its relationship id, still reaches the switch.
        if( !xmlReader.HasAttributes && xmlReader.IsEmptyElement )
          continue;

        switch( xmlReader.Name )
        {
          case "sheetPr":
            ReadSheetProperties( xmlReader );
            break;
          case "sheetView":
            SheetView.Read( xmlReader );
            break;
          case "cols":
            ReadColumns( xmlReader );
            break;
          case "sheetData":
            ReadSheetData( xmlReader );
            break;
          case "conditionalFormatting":
            ReadConditionalFormatting( xmlReader );
            break;
          case "extLst":
            ReadExtLst( xmlReader );
            break;
          case "sheetProtection":
            ReadSheetProtection( xmlReader );
            break;
          case "tableParts":
            ReadTableParts( xmlReader );
            break;
          case "mergeCells":
            ReadMergeCells( xmlReader );
            break;
          case "hyperlinks":
            ReadHyperlink( xmlReader );
            break;
          case "drawing":
            ReadDrawing( xmlReader );
            break;
          case "legacyDrawing":
            ReadAnnotation( xmlReader );
            break;
        }
      }

      // Split rows and columns are updated once, after the whole sheet has been read.
      if( SheetView != null )
        SheetView.UpdateSplitColumnsRows();

      IgnoreValidationProtections = false;
    }

    /// <summary>
    /// Writes the sheet XML into the stream and then the sheet part's relationships; a null stream
    /// writes nothing. The Write helpers are called in a fixed order, which sets the order of the
    /// elements in the output.
    /// </summary>
    internal void Write( Stream destinationStream )
    {
      if( destinationStream == null )
        return;

      IgnoreValidationProtections = true;

      XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
      xmlWriterSettings.Indent = true;
      xmlWriterSettings.IndentChars = " ";

      using( XmlWriter xmlWriter = XmlWriter.Create( destinationStream, xmlWriterSettings ) )
      {
        // The XML declaration is emitted as a processing instruction so standalone="yes" appears
        // in it.
        xmlWriter.WriteProcessingInstruction( "xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"" );
        xmlWriter.WriteStartElement( "worksheet", Workbook.d.NamespaceName );
        // Declares the r prefix on the root so later relationship id attributes in that namespace
        // use it.
        xmlWriter.WriteAttributeString( "xmlns", "r", null, Workbook.r.NamespaceName );

        WriteSheetProperties( xmlWriter );
        WriteSheetViews( xmlWriter );
        WriteColumns( xmlWriter );
        WriteSheetData( xmlWriter );
        WriteSheetProtection( xmlWriter );
        WriteMergeCells( xmlWriter );
        WriteConditionalFormatting( xmlWriter );
        WriteHyperlinks( xmlWriter );
        WriteDrawing( xmlWriter );
        WriteAnnotations( xmlWriter );
        // Writes no XML into the sheet; it only adds threaded comments to the package.
        WriteThreadComments();
        WriteTableParts( xmlWriter );
        WriteExtLst( xmlWriter );

        xmlWriter.WriteFullEndElement();
      }

      // Relationships are written after the XmlWriter is disposed, against the package part found
      // through UriString.
      if( RelationshipsData.Count() > 0 )
      {
        PackagePart worksheetPart = Workbook.Package.GetPart( new Uri( UriString, UriKind.Relative ) );
        HelperFunctions.WriteRelationships( Workbook, worksheetPart, RelationshipsData );
      }

      IgnoreValidationProtections = false;
    }

    /// <summary>
    /// Ids are zero-based while part names are one-based: id 2 gives "/xl/worksheets/sheet3.xml".
    /// </summary>
    internal void ReplaceId( int newId )
    {
      this.Id = newId;
      this.UriString = "/xl/worksheets/sheet" + ( newId + 1 ).ToString() + ".xml";
    }

    /// <summary>
    /// Copies the sheet under a new name and id. The constructor validates the name, so it must be
    /// unique in the workbook. Each collection is cloned with the new sheet as owner, and the raw
    /// XML lists are copied into new lists. Protection, Drawing and RelationshipsData are not
    /// copied here.
    /// </summary>
    internal Worksheet Clone( string worksheetName, int worksheetId )
    {
      Worksheet worksheet = new Worksheet( Workbook, worksheetName, worksheetId, Visibility );
      worksheet.UriString = "/xl/worksheets/sheet" + ( worksheetId + 1 ).ToString() + ".xml";
      worksheet.m_columns = Columns.Clone( worksheet );
      worksheet.m_rows = Rows.Clone( worksheet );
      worksheet.m_sheetView = this.SheetView.Clone( worksheet );
      worksheet.m_tables = Tables.Clone( worksheet );
      worksheet.m_hyperlinks = Hyperlinks.Clone( worksheet );
      worksheet.m_tempConditionnalFormatting = new List<string>( m_tempConditionnalFormatting );
      worksheet.m_tempExtLst = new List<string>( m_tempExtLst );
      // Color first, then theme: when the source has a theme color its TabColor is null and
      // assigning null changes nothing, so the theme assignment that follows is kept; when it has
      // an explicit color, the theme branch is skipped.
      worksheet.TabColor = TabColor;
      if( TabThemeColor != null )
        worksheet.TabThemeColor = TabThemeColor.Clone();
      worksheet.m_pictures = Pictures.Clone( worksheet );
      if( m_mergedCells != null )
        worksheet.m_mergedCells = MergedCells.Clone( worksheet );
      if( m_annotations != null )
        worksheet.m_annotations = Annotations.Clone( worksheet );

      worksheet.Visibility = Visibility;

      return worksheet;
    }

    /// <summary>
    /// Throws when the sheet is protected, unless the element and action are covered by a matching
    /// Allow flag; nothing is checked while IgnoreValidationProtections is set or when element is
    /// null. Each permitted case returns early and anything left over throws. A Cell passes only
    /// for the action "Style" with AllowFormatCells; a Worksheet called with no action name, as
    /// CalculateFormulas and ImportData do, always throws when protected.
    /// </summary>
    internal void ValidateCanModify( WorkbookElement element, string actionName = null )
    {
      if( IsProtected && ( element != null ) && !IgnoreValidationProtections )
      {
        if( ( element is Cell ) && ( actionName == "Style" ) && Protection.AllowFormatCells )
          return;

        if( ( element is Column ) && Protection.AllowFormatColumns )
          return;

        if( ( element is Row ) && Protection.AllowFormatRows )
          return;

        if( element is Worksheet )
        {
          if( ( actionName == InsertColumnsFunction ) && Protection.AllowInsertColumns )
            return;

          if( ( actionName == InsertRowsFunction ) && Protection.AllowInsertRows )
            return;

          if( ( actionName == DeleteColumnsFunction ) && Protection.AllowDeleteColumns )
            return;

          if( ( actionName == DeleteRowsFunction ) && Protection.AllowDeleteRows )
            return;
        }

        if( ( element is HyperlinkCollection ) && ( actionName == "InsertHyperlink" ) && Protection.AllowInsertHyperlinks )
          return;

        if( ( element is PictureCollection ) && Protection.AllowEditObjects )
          return;

        // A picture whose client data is unlocked can be edited even when objects are not allowed.
        if( element is Picture )
        {
          if( Protection.AllowEditObjects || ( !( ( Picture )element ).DrawingClientData.Locked ) )
            return;
        }

        if( ( element is AnnotationCollection ) || ( element is Comment ) )
        {
          if( Protection.AllowEditObjects )
            return;
        }

        // A note passes when objects may be edited, when its text is not locked, or when the note
        // is unlocked and the action is anything other than "Text".
        if( element is Note )
        {
          if( Protection.AllowEditObjects )
            return;

          if( !( ( Note )element ).Protection.LockText )
            return;

          if( ( !( ( Note )element ).Protection.Locked ) && ( actionName != "Text" ) )
            return;
        }

        throw new InvalidOperationException( "You are trying to modify a protected worksheet. Unprotect it first." );
      }
    }
    #endregion

    #region Read
    /// <summary>
    /// Reads each col element until the closing cols tag, leaving the reader on that end tag for
    /// the outer loop.
    /// </summary>
    private void ReadColumns( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "col" )
          ReadColumn( xmlReader );

        if( ( xmlReader.NodeType == System.Xml.XmlNodeType.EndElement ) && ( xmlReader.Name == "cols" ) )
          break;
      }
    }

    /// <summary>
    /// Each row element is read, then its cells are consumed from the same reader; the loop stops
    /// at the closing sheetData tag.
    /// </summary>
    private void ReadSheetData( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "row" )
          ReadRow( xmlReader ).ReadCells( xmlReader );

        if( ( xmlReader.NodeType == System.Xml.XmlNodeType.EndElement ) && ( xmlReader.Name == "sheetData" ) )
          break;
      }
    }

    /// <summary>
    /// The first Read positions the subtree on the element so ReadOuterXml captures it whole;
    /// closing the subtree moves the outer reader to the element's end.
    /// </summary>
    private void ReadConditionalFormatting( XmlReader xmlReader )
    {
      XmlReader subTree = xmlReader.ReadSubtree();
      subTree.Read();

      m_tempConditionnalFormatting.Add( subTree.ReadOuterXml() );
      subTree.Close();
    }

    private void ReadExtLst( XmlReader xmlReader )
    {
      XmlReader subTree = xmlReader.ReadSubtree();
      subTree.Read();

      m_tempExtLst.Add( subTree.ReadOuterXml() );
      subTree.Close();
    }

    /// <summary>
    /// Only sheet="1" creates a protection. An attribute equal to "0" turns the matching Allow flag
    /// on and a missing attribute leaves it off; WriteSheetProtection applies the reverse mapping.
    /// A missing spinCount gives 0, while a non-numeric one makes int.Parse throw.
    /// </summary>
    private void ReadSheetProtection( XmlReader xmlReader )
    {
      if( xmlReader.GetAttribute( "sheet" ) != "1" )
        return;

      Protection = new WorksheetProtection()
      {
        AllowDeleteColumns = ( xmlReader.GetAttribute( "deleteColumns" ) == "0" ),
        AllowDeleteRows = ( xmlReader.GetAttribute( "deleteRows" ) == "0" ),
        AllowEditObjects = ( xmlReader.GetAttribute( "objects" ) == "0" ),
        AllowFormatCells = ( xmlReader.GetAttribute( "formatCells" ) == "0" ),
        AllowFormatColumns = ( xmlReader.GetAttribute( "formatColumns" ) == "0" ),
        AllowFormatRows = ( xmlReader.GetAttribute( "formatRows" ) == "0" ),
        AllowInsertColumns = ( xmlReader.GetAttribute( "insertColumns" ) == "0" ),
        AllowInsertHyperlinks = ( xmlReader.GetAttribute( "insertHyperlinks" ) == "0" ),
        AllowInsertRows = ( xmlReader.GetAttribute( "insertRows" ) == "0" ),
        AllowSelectLockedCells = ( xmlReader.GetAttribute( "selectLockedCells" ) == "0" ),
        AllowSelectUnlockedCells = ( xmlReader.GetAttribute( "selectUnlockedCells" ) == "0" ),
        AllowUseAutoFilter = ( xmlReader.GetAttribute( "autoFilter" ) == "0" ),
        AlgorithmName = xmlReader.GetAttribute( "algorithmName" ),
        Salt = xmlReader.GetAttribute( "saltValue" ),
        SpinCount = ( !string.IsNullOrEmpty( xmlReader.GetAttribute( "spinCount" ) ) ? int.Parse( xmlReader.GetAttribute( "spinCount" ) ) : 0 ),
        Hash = xmlReader.GetAttribute( "hashValue" )
      };
    }

    /// <summary>
    /// For each tablePart, resolves its relationship id against the sheet part's table
    /// relationships and reads the table part it points to. The sheet part and the relationship map
    /// are fetched once, on the first tablePart. Ids with no matching relationship are skipped.
    /// </summary>
    private void ReadTableParts( XmlReader xmlReader )
    {
      PackagePart worksheetPackagePart = null;
      Dictionary<string, PackageRelationship> tableRelationships = null;

      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "tablePart" )
        {
          string relationshipId = xmlReader.GetAttribute( "id", Workbook.r.NamespaceName );

          if( worksheetPackagePart == null )
          {
            worksheetPackagePart = Workbook.Package.GetPart( new Uri( UriString, UriKind.Relative ) );
            if( tableRelationships == null )
              tableRelationships = ( from x in worksheetPackagePart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/table" ) select x ).ToDictionary( x => x.Id );
          }

          PackageRelationship tableRelationship;
          if( tableRelationships.TryGetValue( relationshipId, out tableRelationship ) )
          {
            // Only the file name of the target is kept and placed under /xl/tables: a target of
            // "../tables/table1.xml" gives "/xl/tables/table1.xml".
            string tableUriString = "/xl/tables" + tableRelationship.TargetUri.OriginalString.Substring( tableRelationship.TargetUri.OriginalString.LastIndexOf( '/' ) );
            PackagePart tablePackagePart = Workbook.Package.GetPart( new Uri( tableUriString, UriKind.Relative ) );
            if( tablePackagePart != null )
            {
              Table table = Tables.Add( tableUriString );

              using( var tableStream = tablePackagePart.GetStream() )
              {
                XmlReader newXmlReader = XmlReader.Create( tableStream );
                table.Read( newXmlReader );
              }
            }
          }
        }

        if( ( xmlReader.NodeType == System.Xml.XmlNodeType.EndElement ) && ( xmlReader.Name == "tableParts" ) )
          break;
      }
    }

    /// <summary>
    /// Reads the tab color, preferring rgb, then theme, then indexed. An rgb value is parsed as a
    /// hexadecimal ARGB integer, so "FF00FF00" gives opaque green. The theme attribute is numeric
    /// text, which Enum.Parse accepts as an enum value; tint is parsed with the invariant culture
    /// and defaults to 0.
    /// </summary>
    private void ReadSheetProperties( XmlReader xmlReader )
    {
      if( xmlReader.IsEmptyElement )
        return;

      while( xmlReader.Read() )
      {
        if( xmlReader.Name == "tabColor" )
        {
          string colorValue = xmlReader.GetAttribute( "rgb" );
          if( !string.IsNullOrEmpty( colorValue ) )
            TabColor = Color.FromArgb( int.Parse( colorValue, System.Globalization.NumberStyles.HexNumber ) );
          else
          {
            string theme = xmlReader.GetAttribute( "theme" );
            if( !string.IsNullOrEmpty( theme ) )
            {
              string tint = xmlReader.GetAttribute( "tint" );
              TabThemeColor = new ThemeColor( ( ThemeColorType )Enum.Parse( typeof( ThemeColorType ), theme ), string.IsNullOrEmpty( tint ) ? 0 : double.Parse( tint, System.Globalization.CultureInfo.InvariantCulture ) );
            }
            else
            {
              string indexed = xmlReader.GetAttribute( "indexed" );
              if( !string.IsNullOrEmpty( indexed ) )
                TabColor = ColorHelper.FromIndexedColor( int.Parse( indexed ) );
            }
          }
        }

        if( ( xmlReader.NodeType == System.Xml.XmlNodeType.EndElement ) && ( xmlReader.Name == "sheetPr" ) )
          break;
      }
    }

    /// <summary>
    /// Row numbers in the file are one-based; a missing or unreadable r attribute parses as 0,
    /// becomes -1, and throws.
    /// </summary>
    private Row ReadRow( XmlReader xmlReader )
    {
      int rowId;
      int.TryParse( xmlReader.GetAttribute( "r" ), out rowId );
      rowId--;

      if( rowId < 0 )
        throw new InvalidDataException( "Row id should not be a negative value." );

      Row row = Rows[ rowId ];
      row.Read( xmlReader );
      return row;
    }

    /// <summary>
    /// A col element covers the inclusive span min to max, one-based, and every column in it is
    /// read from the same element: min 2 and max 4 read columns 1, 2 and 3. The upper end is
    /// clamped to the last allowed column, and a missing attribute makes int.Parse throw.
    /// </summary>
    private void ReadColumn( XmlReader xmlReader )
    {
      string xmlMinIndex = xmlReader.GetAttribute( "min" );
      string xmlMaxIndex = xmlReader.GetAttribute( "max" );

      int minIndex = int.Parse( xmlMinIndex ) - 1;
      int maxIndex = int.Parse( xmlMaxIndex ) - 1;

      if( ( minIndex < 0 ) || ( maxIndex < 0 ) )
        throw new InvalidDataException( "Column id should not be a negative value." );

      maxIndex = Math.Min( maxIndex, Column.MaxColumnCount - 1 );

      for( int index = minIndex; index <= maxIndex; index++ )
      {
        Column column = Columns[ index ];
        column.Read( xmlReader );
      }
    }

    /// <summary>
    /// Resolves the element's relationship id to a drawing part and reads it into Drawing, creating
    /// Drawing on first use. The part path is built from the target's file name placed under
    /// /xl/drawings, as ReadTableParts does for tables.
    /// </summary>
    private void ReadDrawing( XmlReader xmlReader )
    {
      if( xmlReader == null )
        return;

      var package = Workbook.Package.GetPart( new Uri( UriString, UriKind.Relative ) );
      if( package != null )
      {
        string drawingId = xmlReader.GetAttribute( "id", Workbook.r.NamespaceName );
        Dictionary<string, PackageRelationship> drawingRelationships = ( from x in package.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing" ) select x ).ToDictionary( x => x.Id );

        if( drawingRelationships != null )
        {
          PackageRelationship drawingRelationship;
          if( drawingRelationships.TryGetValue( drawingId, out drawingRelationship ) )
          {
            string drawingUriString = "/xl/drawings" + drawingRelationship.TargetUri.OriginalString.Substring( drawingRelationship.TargetUri.OriginalString.LastIndexOf( '/' ) );
            var drawingPackage = Workbook.Package.GetPart( new Uri( drawingUriString, UriKind.Relative ) );
            if( drawingPackage != null )
            {
              if( this.Drawing == null )
                this.Drawing = new Drawing( this );

              using( Stream stream = drawingPackage.GetStream() )
              {
                var newXmlReader = XmlReader.Create( stream );
                this.Drawing.Read( newXmlReader, drawingPackage );
              }
            }
          }
        }
      }
    }

    private void ReadMergeCells( XmlReader xmlReader )
    {
      MergedCells.Read( xmlReader );
    }

    /// <summary>
    /// Passes the sheet's package part along with the reader to the hyperlink collection.
    /// </summary>
    private void ReadHyperlink( XmlReader xmlReader )
    {
      PackagePart package = Workbook.Package.GetPart( new Uri( UriString, UriKind.Relative ) );
      Hyperlinks.Read( xmlReader, package );
    }

    /// <summary>
    /// Reads notes only when the sheet part has comments relationships, replacing any annotation
    /// collection already present. Annotations.Read returns a reader for the part referenced by the
    /// legacyDrawing id, the comments are read from the sheet part, and the drawing is then read
    /// from that returned reader.
    /// </summary>
    private void ReadAnnotation( XmlReader xmlReader )
    {
      PackagePart worksheetPart = Workbook.Package.GetPart( new Uri( UriString, UriKind.Relative ) );

      string relationshipId = xmlReader.GetAttribute( "id", Workbook.r.NamespaceName );

      if( worksheetPart.GetRelationshipsByType( "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments" ).Count() != 0 )
      {
        m_annotations = new AnnotationCollection( this );

        XmlReader newXmlReader = Annotations.Read( worksheetPart, relationshipId );

        Annotations.Comments.Read( worksheetPart );
        Annotations.Drawing.Read( newXmlReader );
      }
    }
    #endregion

    #region Write
    /// <summary>
    /// sheetPr is written only when a tab color exists. An explicit color wins over a theme color,
    /// and a tint of 0 is omitted. Indexed colors read from a file were stored as TabColor, so they
    /// come back out as rgb.
    /// </summary>
    private void WriteSheetProperties( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( ( TabColor != null ) || ( TabThemeColor != null ) )
      {
        xmlWriter.WriteStartElement( "sheetPr", Workbook.d.NamespaceName );
        xmlWriter.WriteStartElement( "tabColor", Workbook.d.NamespaceName );
        if( TabColor != null )
          xmlWriter.WriteAttributeString( "rgb", ColorHelper.ToHex( ( Color )TabColor, true ) );
        else if( TabThemeColor != null )
        {
          xmlWriter.WriteAttributeString( "theme", ( ( int )TabThemeColor.Type ).ToString() );
          if( TabThemeColor.Tint != 0 )
            xmlWriter.WriteAttributeString( "tint", TabThemeColor.Tint.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
        }

        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// SheetView writes its own content inside the sheetViews wrapper.
    /// </summary>
    private void WriteSheetViews( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "sheetViews", Workbook.d.NamespaceName );
      SheetView.Write( xmlWriter );
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Runs of writable columns with equal output values collapse into one col element: each Write
    /// call receives the first column of the run and the id of its last one. With columns 0, 1 and
    /// 2 equal and column 5 different, two elements are written, covering 0 to 2 and 5 to 5.
    /// </summary>
    private void WriteColumns( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( m_columns.Any( column => column.CanWrite() ) )
      {
        xmlWriter.WriteStartElement( "cols", Workbook.d.NamespaceName );
        Column columnVerification = null;
        int maxId = -1;
        foreach( var column in m_columns )
        {
          if( column.CanWrite() )
          {
            if( columnVerification == null )
            {
              columnVerification = column;
              maxId = column.Id;
            }
            else
            {
              if( columnVerification.IsSameValuesToWriteXml( column ) && ( column.Id == maxId + 1 ) )
              {
                maxId = column.Id;
              }
              else
              {
                columnVerification.Write( xmlWriter, maxId );
                columnVerification = column;
                maxId = column.Id;
              }
            }
          }
        }
        // The last open run is flushed after the loop, since the loop writes a run only when a
        // different column follows it.
        if( columnVerification != null )
          columnVerification.Write( xmlWriter, maxId );
        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// sheetData is always emitted, even with no rows, and only rows that pass CanWrite are written
    /// inside it.
    /// </summary>
    private void WriteSheetData( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "sheetData", Workbook.d.NamespaceName );
      {
        foreach( var row in m_rows )
        {
          if( row.CanWrite() )
            row.Write( xmlWriter );
        }
      }
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Replays each stored fragment unchanged. The list is kept, so a later Write on the same sheet
    /// emits the same conditional formatting.
    /// </summary>
    private void WriteConditionalFormatting( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      foreach( var conditionalFormattingData in m_tempConditionnalFormatting )
      {
        XmlReader reader = XmlReader.Create( new StringReader( conditionalFormattingData ) );
        xmlWriter.WriteNode( reader, true );
      }
    }

    /// <summary>
    /// Same replay rule as WriteConditionalFormatting, for the extension lists.
    /// </summary>
    private void WriteExtLst( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      foreach( var extLstData in m_tempExtLst )
      {
        XmlReader reader = XmlReader.Create( new StringReader( extLstData ) );
        xmlWriter.WriteNode( reader, true );
      }
    }

    /// <summary>
    /// The hash attributes are written only when algorithm name, hash and salt are all present.
    /// Each Allow flag that is on is written as "0" and flags that are off are omitted, matching
    /// how ReadSheetProtection reads them back.
    /// </summary>
    private void WriteSheetProtection( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( !IsProtected )
        return;

      xmlWriter.WriteStartElement( "sheetProtection", Workbook.d.NamespaceName );

      var existingProtection = Protection as WorksheetProtection;
      if( !string.IsNullOrEmpty( existingProtection.AlgorithmName ) && !string.IsNullOrEmpty( existingProtection.Hash ) && !string.IsNullOrEmpty( existingProtection.Salt ) )
      {
        xmlWriter.WriteAttributeString( "algorithmName", existingProtection.AlgorithmName );
        xmlWriter.WriteAttributeString( "hashValue", existingProtection.Hash );
        xmlWriter.WriteAttributeString( "saltValue", existingProtection.Salt );
        xmlWriter.WriteAttributeString( "spinCount", existingProtection.SpinCount.ToString() );
      }

      xmlWriter.WriteAttributeString( "sheet", "1" );

      if( Protection.AllowDeleteColumns )
        xmlWriter.WriteAttributeString( "deleteColumns", "0" );
      if( Protection.AllowDeleteRows )
        xmlWriter.WriteAttributeString( "deleteRows", "0" );
      if( Protection.AllowEditObjects )
        xmlWriter.WriteAttributeString( "objects", "0" );
      if( Protection.AllowFormatCells )
        xmlWriter.WriteAttributeString( "formatCells", "0" );
      if( Protection.AllowFormatColumns )
        xmlWriter.WriteAttributeString( "formatColumns", "0" );
      if( Protection.AllowFormatRows )
        xmlWriter.WriteAttributeString( "formatRows", "0" );
      if( Protection.AllowInsertColumns )
        xmlWriter.WriteAttributeString( "insertColumns", "0" );
      if( Protection.AllowInsertHyperlinks )
        xmlWriter.WriteAttributeString( "insertHyperlinks", "0" );
      if( Protection.AllowInsertRows )
        xmlWriter.WriteAttributeString( "insertRows", "0" );
      if( Protection.AllowSelectLockedCells )
        xmlWriter.WriteAttributeString( "selectLockedCells", "0" );
      if( Protection.AllowSelectUnlockedCells )
        xmlWriter.WriteAttributeString( "selectUnlockedCells", "0" );
      if( Protection.AllowUseAutoFilter )
        xmlWriter.WriteAttributeString( "autoFilter", "0" );

      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// A table without a URI or an existing part is added as a new part and gets a new relationship
    /// id. An existing part is rewritten only when the table is dirty, and it keeps its current
    /// relationship id.
    /// </summary>
    private void WriteTableParts( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( Tables.Count > 0 )
      {
        xmlWriter.WriteStartElement( "tableParts", Workbook.d.NamespaceName );

        xmlWriter.WriteAttributeString( "count", Tables.Count.ToString() );

        foreach( var table in Tables )
        {
          var tableUri = ( table.UriString != null ) ? new Uri( table.UriString, UriKind.Relative ) : null;
          string relationshipId;
          if( ( tableUri == null ) || !Workbook.Package.PartExists( tableUri ) )
          {
            relationshipId = HelperFunctions.AddTablePart( Workbook.Package, table );
          }
          else
          {
            if( table.IsDirty() )
            {
              using( Xceed.Document.NET.PackagePartStream tableStream = new Xceed.Document.NET.PackagePartStream( Workbook.Package.GetPart( tableUri ).GetStream( System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite ) ) )
              {
                // Truncating first means a shorter new table XML leaves none of the old bytes behind
                // in the part.
                tableStream.SetLength( 0 );
                table.Write( tableStream );
              }
            }

            relationshipId = HelperFunctions.GetTableRelationshipId( table );
          }

          xmlWriter.WriteStartElement( "tablePart", Workbook.d.NamespaceName );
          xmlWriter.WriteAttributeString( "id", Workbook.r.NamespaceName, relationshipId );
          xmlWriter.WriteEndElement();
        }

        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// The drawing element is written only when the sheet has pictures; the helper adds the drawing
    /// part and returns the relationship id referenced here.
    /// </summary>
    private void WriteDrawing( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      if( Pictures.Count != 0 )
      {
        if( this.Drawing == null )
          this.Drawing = new Drawing( this );

        string drawingRelationshipId = HelperFunctions.AddDrawing( Workbook.Package, Drawing );

        xmlWriter.WriteStartElement( "drawing", Workbook.d.NamespaceName );
        xmlWriter.WriteAttributeString( "id", Workbook.r.NamespaceName, drawingRelationshipId );
        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// A legacyDrawing element is written only when a non-empty annotation collection exists,
    /// pointing at the part the helper adds.
    /// </summary>
    private void WriteAnnotations( XmlWriter xmlWriter )
    {
      if( ( m_annotations != null ) && ( m_annotations.Count > 0 ) )
      {
        string annotationRelationshipId = HelperFunctions.AddAnnotation( Workbook.Package, Annotations );

        xmlWriter.WriteStartElement( "legacyDrawing" );
        xmlWriter.WriteAttributeString( "id", Workbook.r.NamespaceName, annotationRelationshipId );
        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// Adds threaded comments to the package only; no element in the sheet refers to them here.
    /// </summary>
    private void WriteThreadComments()
    {
      if( ( m_annotations != null ) && ( Annotations.Comments.Count != 0 ) )
      {
        HelperFunctions.AddThreadComments( Workbook.Package, Annotations.Comments );
      }
    }

    /// <summary>
    /// The hyperlinks element is written only when at least one link has a cell range.
    /// </summary>
    private void WriteHyperlinks( XmlWriter xmlWriter )
    {
      if( Hyperlinks.Count > 0 )
      {
        if( Hyperlinks.Any( hyperlink => hyperlink.CellRange != null ) )
          Hyperlinks.Write( xmlWriter );
      }
    }

    /// <summary>
    /// The mergeCells wrapper is written only when merged cells were created and the collection is
    /// not empty.
    /// </summary>
    private void WriteMergeCells( XmlWriter xmlWriter )
    {
      if( ( m_mergedCells != null ) && ( m_mergedCells.Count != 0 ) )
      {
        xmlWriter.WriteStartElement( "mergeCells" );
        MergedCells.Write( xmlWriter );
        xmlWriter.WriteEndElement();
      }
    }
    #endregion
  }
}
