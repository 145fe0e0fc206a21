/*
 * Writes a data grid export into the first worksheet of a spreadsheet workbook as the exporter's
 * Start and End hooks are called. One immutable Cursor, replaced on every move, holds the current
 * row and column: header, group and data item hooks open new rows, and field hooks move to the
 * field's column before writing. When stat functions are exported as formulas, a RowTracker
 * records which worksheet rows each detail level and group produced, so that summary formulas can
 * reference exactly those rows. Summary fields are buffered between StartSummary and EndSummary
 * and then laid out over as many rows as needed to avoid cell collisions. StartExport must run
 * before any other hook, and EndExport freezes panes and saves the workbook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Data;
using Xceed.Wpf.DataGrid.Export;
using Xceed.Wpf.DataGrid.Stats;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  /// <summary>
  /// Per-export state (cursor, row tracker, style ids, buffered formulas) lives in fields that
  /// StartExport sets up and EndExport clears, so an instance handles one export at a time.
  /// </summary>
  public sealed class WorkbooksExporter : ExcelExporterBase
  {
    /// <summary>
    /// Largest number of row ranges one formula may reference. GenerateFormulaString throws
    /// NotSupportedException above this or with no range, and WriteFormulaToCell then writes "#N/A".
    /// For example, a group whose rows fall into 256 separate runs gets "#N/A".
    /// </summary>
    private const int MaxFormulaParameterCount = 255;
    /// <summary>
    /// Summary cells collected between StartSummary and EndSummary, cleared at both ends.
    /// </summary>
    private readonly List<Formula> m_formulas = new List<Formula>();
    /// <summary>
    /// Immutable position that is reassigned on each move rather than changed in place.
    /// </summary>
    private Cursor m_cursor;
    private RowTracker m_rowTracker;
    private ushort m_dateTimeStyleId;
    private ushort m_multiLineStyleId;
    /// <summary>
    /// True from a StartDataItem until its EndDataItem, so a further StartDataItem in between
    /// writes on the same row instead of opening another.
    /// </summary>
    private bool m_remainOnSameRow;

    public WorkbooksExporter( DataGridControl dataGridControl )
      : base( dataGridControl )
    {
    }

    internal Workbook Workbook { get; private set; }

    protected override void StartExport( ExportContext exportContext )
    {
      base.StartExport( exportContext );
      var workbook = Workbook.Create( this.BaseStream, null );
      var worksheets = workbook.Worksheets;
      // Uses the first existing worksheet, or adds a visible one named "Sheet1" when the workbook
      // has none.
      var worksheet = worksheets.Count == 0 ? worksheets.Add( "Sheet1" , WorksheetVisibility.Visible ) : worksheets[ 0 ];
      this.Workbook = workbook;
      m_cursor = new Cursor( worksheet );
      // Tracking is enabled only when formulas are exported; otherwise every Track and Untrack
      // call returns at once.
      m_rowTracker = new RowTracker( ExportStatFunctionsAsFormulas );
      m_remainOnSameRow = false;
      // Styles are registered before any cell is written, so their pool indexes exist when
      // WriteStyledDataToCell applies them.
      WriteStyles( workbook );
    }

    protected override void EndExport( ExportContext exportContext )
    {
      base.EndExport( exportContext );
      // Panes are frozen on the final worksheet before saving. Cursor and tracker are dropped
      // afterwards, so a later StartExport starts from a fresh state.
      FreezeRowsAndColumns( m_cursor.Worksheet, exportContext );
      this.Workbook.Save();
      m_cursor = null;
      m_rowTracker = null;
    }

    protected override void StartHeader( ExportContext exportContext, IList<ExportColumn> columns )
    {
      // Headers inside detail levels do not open a row; only a top-level header gets a row of its
      // own.
      if( IsInDetail( exportContext ) )
        return;
      MoveCursorToNewRow();
    }

    protected override void StartHeaderField( ExportContext exportContext, string headerValue )
    {
      // Each header text goes into column FieldIndex of the current row, without date or wrap
      // styles.
      MoveCursorToColumn( exportContext.FieldIndex );
      WriteDataToCell( m_cursor, headerValue );
    }

    protected override void StartGroup( ExportContext exportContext, CollectionViewGroup group,
      GroupLevelDescription groupLevelDescription, string fieldName, string title )
    {
      if( IsInDetail( exportContext ) )
        return;
      // The group is tracked before its header row is written, and only data item rows are
      // registered, so the header row never enters the group's formula ranges.
      m_rowTracker.TrackGroup( exportContext, group );
      var groupHeaderValue = GenerateGroupHeaderValue( exportContext, group, groupLevelDescription, fieldName, title );
      MoveCursorToNewRow();
      MoveCursorToFirstColumn();
      // The group header goes into column 0 of a fresh row.
      WriteDataToCell( m_cursor, groupHeaderValue );
    }

    protected override void EndGroup( ExportContext exportContext, CollectionViewGroup group, string title )
    {
      if( IsInDetail( exportContext ) )
        return;
      // Steps the tracker back to the group's parent node after checking that the current node is
      // this group.
      m_rowTracker.UntrackGroup( exportContext, group );
    }

    protected override void StartSummary( ExportContext exportContext, StatFunctionCollection statFunctions )
    {
      // Discards formulas left over from any earlier summary.
      m_formulas.Clear();
    }

    protected override void EndSummary( ExportContext exportContext, StatFunctionCollection statFunctions )
    {
      // Writing waits until all fields are buffered, because LayoutFormulas needs the whole set to
      // decide which formulas share a row.
      WriteFormulas( exportContext );
    }

    protected override void StartSummaryField( ExportContext exportContext, StatFunction statFunction, object value, StatCellConfiguration statCellConfiguration )
    {
      InsertFormula( exportContext.FieldIndex, statFunction, value, statCellConfiguration );
    }

    protected override void StartDataItem( ExportContext exportContext, object dataItem )
    {
      // The first StartDataItem opens one new row, and the flag keeps the cursor there until
      // EndDataItem.
      if( !m_remainOnSameRow )
      {
        m_remainOnSameRow = true;
        MoveCursorToNewRow();
      }
      // Registers the 0-based row index. RowIndex has a value because a row was opened here or by
      // an earlier call.
      m_rowTracker.TrackDataItem( exportContext, dataItem, m_cursor.RowIndex.Value );
    }

    protected override void EndDataItem( ExportContext exportContext, object dataItem )
    {
      m_rowTracker.UntrackDataItem( exportContext, dataItem );
      // Clearing the flag lets the next data item open a new row.
      m_remainOnSameRow = false;
    }

    protected override void StartDataItemField( ExportContext exportContext, object fieldValue )
    {
      // Null, DBNull and array values leave the cell empty, and the cursor is not moved.
      if( !IsValidFieldValue( fieldValue ))
        return;
      MoveCursorToColumn( exportContext.FieldIndex );
      WriteStyledDataToCell( m_cursor, fieldValue );
    }

    protected override ExcelFormulaConverter GetExcelFormulaConverter( StatFunction statFunction, Type exporterType )
    {
      // Falls back to the converter registered for ExcelExporter when none exists for the
      // requested exporter type.
      return ( base.GetExcelFormulaConverter( statFunction, exporterType )
        ?? base.GetExcelFormulaConverter( statFunction, typeof( ExcelExporter ) ));
    }

    private static bool IsInDetail( ExportContext exportContext )
    {
      // A null context counts as the top level.
      return ( exportContext != null ) && ( exportContext.DetailLevel > 0 );
    }

    private static bool IsValidFieldValue( object value )
    {
      return ( ( value != null ) && !Convert.IsDBNull( value ) && !( value is Array ) );
    }

    /// <summary>
    /// Returns the value's runtime type, or null when nothing should be written: for a null value
    /// and for a DateTime before MinDateValue. For example, 1899-12-31 gives null, and
    /// WriteDataToCell then leaves the cell empty.
    /// </summary>
    private static Type GetCellValueDataType( object value )
    {
      if( value == null )
        return null;
      var dataType = value.GetType();
      if( dataType.IsGenericType && ( dataType.GetGenericTypeDefinition() == typeof( Nullable<> ) ) )
      {
        dataType = Nullable.GetUnderlyingType( dataType );
      }
      if( ( dataType == typeof( DateTime ) ) && ( (DateTime)value < MinDateValue ) )
      {
        return null;
      }
      return dataType;
    }

    private static readonly DateTime MinDateValue = new DateTime( 1900, 1, 1 );

    /// <summary>
    /// Position in the worksheet where a null row or column index means "before the first". Every
    /// move returns a cursor instead of changing this one.
    /// </summary>
    private sealed class Cursor
    {
      internal Cursor( Worksheet worksheet )
      {
        this.Worksheet = worksheet;
      }

      private Cursor( Worksheet worksheet, int? rowIndex, int? columnIndex )
        : this( worksheet )
      {
        RowIndex = rowIndex;
        ColumnIndex = columnIndex;
      }

      internal Worksheet Worksheet { get; }

      /// <summary>
      /// Null while no row index is set; otherwise the worksheet row at that index.
      /// </summary>
      internal Row Row
      {
        get
        {
          var rowIndex = RowIndex;
          if( rowIndex == null )
            return null;
          return this.Worksheet.Rows[ rowIndex.Value ];
        }
      }

      internal int? RowIndex { get; }

      internal Column Column
      {
        get
        {
          var columnIndex = ColumnIndex;
          if( columnIndex == null )
            return null;
          return this.Worksheet.Columns[ columnIndex.Value ];
        }
      }

      internal int? ColumnIndex { get; }

      /// <summary>
      /// Needs both a row and a column index; otherwise null.
      /// </summary>
      internal Cell Cell
      {
        get
        {
          var columnIndex = ColumnIndex;
          var row = this.Row;
          if( ( columnIndex == null ) || ( row == null ) )
            return null;
          return row.Cells[ columnIndex.Value ];
        }
      }

      /// <summary>
      /// Keeps the row and clears the column, so the next MoveToColumn must set it.
      /// </summary>
      internal Cursor MoveBeforeFirstColumn()
      {
        return this.Create( this.Worksheet, this.RowIndex, null );
      }

      internal Cursor MoveToNextRow()
      {
        // A null row counts as -1, so the first move lands on row 0; from row 4 it goes to row 5.
        return this.Create( this.Worksheet, ( this.RowIndex ?? -1 ) + 1, this.ColumnIndex );
      }

      internal Cursor MoveToColumn( int columnIndex )
      {
        return this.Create( this.Worksheet, this.RowIndex, columnIndex );
      }

      /// <summary>
      /// Turns negative indexes into null and returns this same instance when the position does not
      /// change.
      /// </summary>
      private Cursor Create( Worksheet worksheet, int? rowIndex, int? columnIndex )
      {
        if( ( rowIndex != null ) && ( rowIndex < 0 ) )
          rowIndex = null;
        if( ( columnIndex != null ) && ( columnIndex < 0 ) )
          columnIndex = null;
        return ( ( worksheet == this.Worksheet ) && ( rowIndex == RowIndex ) && ( columnIndex == ColumnIndex ) )
          ? this
          : new Cursor( worksheet, rowIndex, columnIndex );
      }
    }

    /// <summary>
    /// Node on the tracker's path. DetailLevel is the nesting depth of the detail the node belongs
    /// to.
    /// </summary>
    private abstract class RowTrackerNode
    {

      protected RowTrackerNode( int detailLevel )
      {
        this.DetailLevel = detailLevel;
      }

      internal int DetailLevel { get; }

      public abstract void RegisterRowIndex( int rowIndex );

      public abstract IEnumerable< RowRange > GetRegisteredRowIndex();
    }

    /// <summary>
    /// Accumulates registered rows as ascending, non-overlapping inclusive runs.
    /// </summary>
    private abstract class ScopeTrackerNode : RowTrackerNode
    {
      private readonly IList< RowRange > m_rowRanges = new List< RowRange >();

      protected ScopeTrackerNode( int detailLevel )
        : base( detailLevel )
      {
      }

      /// <summary>
      /// Registering rows 3, 4 and 5 gives [3..5]. Registering 8 next appends [8..8]. A row at or
      /// below the last end, such as 4 again, fails both checks and is ignored. With no ranges yet,
      /// the row starts the first range.
      /// </summary>
      public override void RegisterRowIndex( int rowIndex )
      {
        if( m_rowRanges.Count > 0 )
        {
          var rowRange = m_rowRanges.Last();
          if( rowRange.EndIndex + 1 == rowIndex )
          {
            // RowRange is a mutable reference type, so this extends the stored entry in place.
            rowRange.EndIndex = rowIndex;
            return;
          }
          if( rowRange.EndIndex < rowIndex )
          {
            m_rowRanges.Add( new RowRange( rowIndex, rowIndex ) );
            return;
          }
        }
        else
        {
          m_rowRanges.Add( new RowRange( rowIndex, rowIndex ) );
        }
      }

      public override IEnumerable< RowRange > GetRegisteredRowIndex()
      {
        return m_rowRanges;
      }
    }

    /// <summary>
    /// Root of one detail level. Row registration stops at this node, so rows inside a detail never
    /// reach the ranges of the parent level.
    /// </summary>
    private sealed class DetailTrackerNode : ScopeTrackerNode
    {
      internal DetailTrackerNode( int detailLevel )
        : base( detailLevel )
      {
      }
    }

    /// <summary>
    /// Collects the rows of its own data items and of nested groups at the same detail level.
    /// </summary>
    private sealed class GroupTrackerNode : ScopeTrackerNode
    {
      internal GroupTrackerNode( int detailLevel, CollectionViewGroup group )
        : base( detailLevel )
      {
        this.Group = group;
      }

      internal CollectionViewGroup Group { get; }
    }

    /// <summary>
    /// Path marker only: registrations are ignored and it reports no ranges.
    /// </summary>
    private sealed class DataItemTrackerNode : RowTrackerNode
    {
      internal DataItemTrackerNode( int detailLevel, object dataItem )
        : base( detailLevel )
      {
        this.DataItem = dataItem;
      }

      internal object DataItem { get; }

      public override void RegisterRowIndex( int rowIndex )
      {
      }

      public override IEnumerable< RowRange > GetRegisteredRowIndex()
      {
        return Enumerable.Empty< RowRange >();
      }
    }

    /// <summary>
    /// Keeps a linked path running from the root detail node (level 0) to m_currentNode, made of
    /// detail, group and data item nodes. Track calls step forward and Untrack calls step back to
    /// the previous node. Nodes after the current one stay in the list until a different node is
    /// added at that place and prunes them.
    /// </summary>
    private sealed class RowTracker
    {
      private readonly bool m_enabled;
      private readonly LinkedList< RowTrackerNode > m_nodes = new LinkedList< RowTrackerNode >();
      private LinkedListNode< RowTrackerNode > m_currentNode;

      internal RowTracker( bool enable )
      {
        m_enabled = enable;
        m_currentNode = m_nodes.AddFirst( new DetailTrackerNode( 0 ) );
      }

      internal void TrackGroup( ExportContext context, CollectionViewGroup group )
      {
        if( !m_enabled )
          return;
        MoveToDetailLevel( context );
        AddGroup( context, group );
      }

      internal void UntrackGroup( ExportContext context, CollectionViewGroup group )
      {
        if( !m_enabled )
          return;
        MoveToDetailLevel( context );
        RemoveGroup( context, group );
      }

      internal void TrackDataItem( ExportContext context, object dataItem, int rowIndex )
      {
        if( !m_enabled )
          return;
        MoveToDetailLevel( context );
        AddDataItem( context, dataItem, rowIndex );
      }

      internal void UntrackDataItem( ExportContext context, object dataItem )
      {
        if( !m_enabled )
          return;
        MoveToDetailLevel( context );
        RemoveDataItem( context, dataItem );
      }

      /// <summary>
      /// Returns the ranges of the node reached after aligning to the context's level, which is the
      /// innermost open group or detail node at that level.
      /// </summary>
      internal IEnumerable< RowRange > GetRowRanges( ExportContext context )
      {
        MoveToDetailLevel( context );
        return m_currentNode.Value.GetRegisteredRowIndex();
      }

      /// <summary>
      /// Aligns the current node with context.DetailLevel and allows a change of only one level.
      /// Going to a shallower level walks back to the nearest earlier node at that level, for
      /// example from a level-1 detail node to the level-0 data item that owns it. Going deeper
      /// reuses the next node if it is a detail node at that level; otherwise it prunes and appends
      /// a new one.
      /// </summary>
      private void MoveToDetailLevel( ExportContext context )
      {
        var detailLevel = context.DetailLevel;
        var currentDetailLevel = m_currentNode.Value.DetailLevel;
        if( detailLevel < currentDetailLevel )
        {
          if( detailLevel < ( currentDetailLevel - 1 ) )
            throw new ArgumentException( "The detail level was expected to be one less than the current one" );
          while( true )
          {
            currentDetailLevel = m_currentNode.Value.DetailLevel;
            if( detailLevel == currentDetailLevel )
              break;
            m_currentNode = m_currentNode.Previous ?? throw new InvalidOperationException( "A previous node was expected" );
          }
        }
        else if( detailLevel > currentDetailLevel )
        {
          if( detailLevel > ( currentDetailLevel + 1 ) )
            throw new ArgumentException( "The detail level was expected to be one more than the current one" );
          var nextNode = m_currentNode.Next;
          if( nextNode != null )
          {
            if( ( nextNode.Value is DetailTrackerNode detailNode ) && ( detailLevel == detailNode.DetailLevel ) )
            {
              m_currentNode = nextNode;
              return;
            }
            // Pruning empties everything after the current node, so AddLast below attaches
            // directly after it.
            Prune();
          }
          m_currentNode = m_currentNode.List.AddLast( new DetailTrackerNode( detailLevel ) );
        }
      }

      /// <summary>
      /// Requires the same level. If the next node is this same group at this level, it is reused
      /// together with its ranges; otherwise the stale forward path is discarded and a new node is
      /// appended.
      /// </summary>
      private void AddGroup( ExportContext context, CollectionViewGroup group )
      {
        var detailLevel = context.DetailLevel;
        var currentDetailLevel = m_currentNode.Value.DetailLevel;
        if( detailLevel != currentDetailLevel )
          throw new ArgumentException( "The detail level was expected to remain the same" );
        var nextNode = m_currentNode.Next;
        if( nextNode != null )
        {
          if( ( nextNode.Value is GroupTrackerNode groupTrackerNode ) && ( detailLevel == groupTrackerNode.DetailLevel )
            && ( groupTrackerNode.Group == group ) )
          {
            m_currentNode = nextNode;
            return;
          }
          Prune();
        }
        m_currentNode = m_currentNode.List.AddLast( new GroupTrackerNode( detailLevel, group ) );
      }

      /// <summary>
      /// Checks that the current node is this group, then steps back without removing the node, so
      /// a re-track of the same group can reuse it.
      /// </summary>
      private void RemoveGroup( ExportContext context, CollectionViewGroup group )
      {
        var detailLevel = context.DetailLevel;
        var currentDetailLevel = m_currentNode.Value.DetailLevel;
        if( detailLevel != currentDetailLevel )
          throw new ArgumentException( "The detail level was expected to be the same" );
        if( ( m_currentNode.Value as GroupTrackerNode ?? throw new InvalidOperationException( "A group node was expected" ) ).Group != group )
          throw new InvalidOperationException( "The group node does not target the expected group" );
        m_currentNode = m_currentNode.Previous;
      }

      /// <summary>
      /// Only a newly created node registers the row. When the same item's node is reused, nothing
      /// is registered again.
      /// </summary>
      private void AddDataItem( ExportContext context, object dataItem, int rowIndex )
      {
        var detailLevel = context.DetailLevel;
        var currentDetailLevel = m_currentNode.Value.DetailLevel;
        if( detailLevel != currentDetailLevel )
          throw new ArgumentException( "The detail level was expected to remain the same" );
        var nextNode = m_currentNode.Next;
        if( nextNode != null )
        {
          if( ( nextNode.Value is DataItemTrackerNode dataItemTrackerNode ) && ( detailLevel == dataItemTrackerNode.DetailLevel )
            && ( dataItemTrackerNode.DataItem == dataItem ) )
          {
            m_currentNode = nextNode;
            return;
          }
          Prune();
        }
        m_currentNode = m_currentNode.List.AddLast( new DataItemTrackerNode( detailLevel, dataItem ) );
        RegisterRowIndex( rowIndex );
      }

      private void RemoveDataItem( ExportContext context, object dataItem )
      {
        var detailLevel = context.DetailLevel;
        var currentDetailLevel = m_currentNode.Value.DetailLevel;
        if( detailLevel != currentDetailLevel )
          throw new ArgumentException( "The detail level was expected to be the same" );
        var dataItemTrackerNode = m_currentNode.Value as DataItemTrackerNode
          ?? throw new InvalidOperationException( "A data item node was expected" );
        if( dataItemTrackerNode.DataItem != dataItem )
          throw new InvalidOperationException( "The data item node does not target the expected data item" );
        m_currentNode = m_currentNode.Previous;
      }

      private void Prune()
      {
        while( m_currentNode.Next != null )
        {
          m_currentNode.List.Remove( m_currentNode.Next );
        }
      }

      /// <summary>
      /// Walks back from the new node up to and including the nearest detail node. For the path
      /// Detail0 → GroupA → GroupB → Item at row 7, the item ignores the row, B, A and Detail0 add
      /// 7, and the loop stops.
      /// </summary>
      private void RegisterRowIndex( int rowIndex )
      {
        for( var node = m_currentNode; node != null; node = node.Previous )
        {
          var trackerNode = node.Value;
          trackerNode.RegisterRowIndex( rowIndex );
          if( trackerNode is DetailTrackerNode )
            break;
        }
      }
    }

    /// <summary>
    /// Inclusive, 0-based row bounds. EndIndex grows as adjacent rows are registered.
    /// </summary>
    private sealed class RowRange
    {
      public RowRange( int startIndex, int endIndex )
      {
        this.StartIndex = startIndex;
        this.EndIndex = endIndex;
      }

      public int StartIndex { get; set; }

      public int EndIndex { get; set; }
    }

    private void MoveCursorToNewRow()
    {
      // A new row with the column cleared, so every write needs a MoveCursorToColumn first.
      m_cursor = m_cursor.MoveToNextRow().MoveBeforeFirstColumn();
    }

    private void MoveCursorToFirstColumn()
    {
      MoveCursorToColumn( 0 );
    }

    private void MoveCursorToColumn( int columnIndex )
    {
      m_cursor = m_cursor.MoveToColumn( columnIndex );
    }

    /// <summary>
    /// Freezes one header row when headers are included and fixed. The frozen column count is
    /// FixedColumnCount, plus DetailDepth when details align with their parent.
    /// </summary>
    private void FreezeRowsAndColumns( Worksheet worksheet, ExportContext exportContext )
    {
      if( worksheet == null )
        return;
      var sheetView = worksheet.SheetView;
      var frozenHeaders = this.IncludeColumnHeaders && this.IsHeaderFixed;
      var frozenColumns = this.FixedColumnCount > 0;
      if( frozenHeaders || frozenColumns )
      {
        if( frozenHeaders )
        {
          sheetView.FrozenRows = 1;
          sheetView.SplitRows = 1;
        }
        if( frozenColumns )
        {
          // Example: FixedColumnCount 2 with DetailDepth 3 and aligned details freezes 5 columns;
          // a negative DetailDepth counts as 0.
          var endFrozenColumnIndex = this.FixedColumnCount;
          if( this.AlignDetailsWithParent( exportContext ) )
            endFrozenColumnIndex += Math.Max( 0, this.DetailDepth );
          sheetView.FrozenColumns = endFrozenColumnIndex;
          sheetView.SplitColumns = endFrozenColumnIndex;
        }
      }
    }

    /// <summary>
    /// Applies the pooled date-time style by index to the cursor's cell.
    /// </summary>
    private void SetDateTimeStyle( Cursor cursor )
    {
      ( cursor?.Cell ).SetStylePoolIndex( m_dateTimeStyleId );
    }

    private void SetMultiLineStyle( Cursor cursor )
    {
      ( cursor?.Cell ).SetStylePoolIndex( m_multiLineStyleId );
    }

    /// <summary>
    /// Each laid-out row gets its own new worksheet row. A formula goes into column FieldIndex, and
    /// a Left or Right label goes into the neighbouring column. Before and After labels get no
    /// separate cell.
    /// </summary>
    private void WriteFormulas( ExportContext context )
    {
      var formulaRows = LayoutFormulas( m_formulas );
      m_formulas.Clear();
      foreach( var formulaRow in formulaRows )
      {
        MoveCursorToNewRow();
        foreach( var formula in formulaRow )
        {
          var fieldIndex = formula.FieldIndex;
          MoveCursorToColumn( fieldIndex );
          WriteFormulaToCell( context, m_cursor, formula );
          switch( formula.LabelPlacement )
          {
            case CellLabelPlacement.Left:
            {
              var columnIndex = fieldIndex - 1;
              // A Left label for column 0 would fall at -1, so it is not written.
              if( columnIndex >= 0 )
              {
                MoveCursorToColumn( columnIndex );
                WriteLabelToCell( m_cursor, formula );
              }
              break;
            }
            case CellLabelPlacement.Right:
            {
              var columnIndex = fieldIndex + 1;
              MoveCursorToColumn( columnIndex );
              WriteLabelToCell( m_cursor, formula );
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Greedy packing: formulas are sorted by column and then by insertion order. Each pass puts a
    /// formula on the current row unless its column or its label column is already taken, and
    /// otherwise defers it. Example: field 1 with a Left label, field 1 again, and field 2 give row
    /// one {1 (label 0), 2} and row two {1}.
    /// </summary>
    private static IList< IList< Formula > > LayoutFormulas( IList< Formula > formulas )
    {
      var formulaRows = new List< IList< Formula > >();
      if( formulas != null )
      {
        // Negative columns are dropped. Each pass places at least its first formula, because the
        // set is empty then, so the loop always ends.
        var remainingFormulas = formulas.Where( item => item.FieldIndex >= 0 )
          .OrderBy( item => item.FieldIndex ).ThenBy( item => item.InsertIndex ).ToList();
        while( remainingFormulas.Count > 0 )
        {
          var fieldIndexes = new HashSet< int >();
          var nextFormulas = new List< Formula >();
          var formulaRow = new List< Formula >();
          foreach( var formula in remainingFormulas )
          {
            var fieldIndex = formula.FieldIndex;
            int? labelIndex = null;
            switch( formula.LabelPlacement )
            {
              case CellLabelPlacement.Left:
              {
                labelIndex = fieldIndex - 1;
                break;
              }
              case CellLabelPlacement.Right:
              {
                labelIndex = fieldIndex + 1;
                break;
              }
            }
            if( fieldIndexes.Contains( fieldIndex )
              || ( ( labelIndex != null ) && fieldIndexes.Contains( labelIndex.Value ) ) )
            {
              nextFormulas.Add( formula );
              continue;
            }
            formulaRow.Add( formula );
            fieldIndexes.Add( fieldIndex );
            if( labelIndex != null )
            {
              fieldIndexes.Add( labelIndex.Value );
            }
          }
          formulaRows.Add( formulaRow );
          remainingFormulas = nextFormulas;
        }
      }
      return formulaRows;
    }

    /// <summary>
    /// In formula mode, a NotSupportedException (too many ranges, or none) becomes "#N/A". Otherwise the
    /// static value is written: the combined label text for Before or After, else the raw
    /// StatValue.
    /// </summary>
    private void WriteFormulaToCell( ExportContext context, Cursor cursor, Formula formula )
    {
      if( this.ExportStatFunctionsAsFormulas )
      {
        try
        {
          cursor.Cell.Formula = GenerateFormulaString( context, m_rowTracker, cursor, formula );
        }
        catch( NotSupportedException )
        {
          cursor.Cell.Value = "#N/A";
        }
      }
      else
      {
        var statStringValue = formula.StatStringValue;
        // A null or whitespace combined text falls back to StatValue, so it still gets date
        // styling.
        object value = String.IsNullOrWhiteSpace( statStringValue ) ? formula.StatValue : statStringValue;
        WriteStyledDataToCell( cursor, value );
      }
    }

    private void WriteLabelToCell( Cursor cursor, Formula formula )
    {
      this.WriteDataToCell( cursor, formula.Label );
    }

    /// <summary>
    /// Builds comma-separated references in the formula's own column, with 0-based rows shifted to
    /// 1-based. Ranges [1..3] and [6..6] in column letter X give "X2:X4,X7". Every field name
    /// receives the same list, and the converter's text is prefixed with "=".
    /// </summary>
    private static string GenerateFormulaString( ExportContext context, RowTracker rowTracker, Cursor cursor, Formula formula )
    {
      var rowRanges = rowTracker.GetRowRanges( context ).ToList();
      if( rowRanges.Count == 0 || rowRanges.Count > MaxFormulaParameterCount )
      {
        throw new NotSupportedException();
      }
      // Turns the cursor's 0-based column index into the column letters used in the references.
      var columnLetter = CellHelper.ConvertNumberToLetter( cursor.ColumnIndex.Value );
      var fieldRangeNames = new string[ formula.FieldNames.Length ];
      for( var i = 0; i < fieldRangeNames.Length; i++ )
      {
        var builder = new StringBuilder();
        foreach( var rowRange in rowRanges )
        {
          if( rowRange == null )
            continue;
          builder.Append( columnLetter );
          builder.Append( ( rowRange.StartIndex + 1 ).ToString( System.Globalization.CultureInfo.InvariantCulture ) );
          //<cell ref="E2:E2"> for a single cell
          //<cell ref="E2:E3"> for a range of cell
          //In a multicellSelection, all ranges are separated by a comma, but it is not the case for cells ranges.
          if( rowRange.EndIndex != rowRange.StartIndex )
          {
            builder.Append( ":" );
            builder.Append( columnLetter );
            builder.Append( ( rowRange.EndIndex + 1 ).ToString( System.Globalization.CultureInfo.InvariantCulture ) );
          }
          builder.Append( "," );
        }
        // Drops the trailing comma.
        fieldRangeNames[ i ] = builder.ToString( 0, builder.Length - 1 );
      }
      var formulaString = "=" + formula.FormulaConverter.GetFormula( formula.StatFunction, fieldRangeNames );
      return formulaString;
    }

    /// <summary>
    /// Bottom-level groups return their item count, and higher groups sum their child groups. Two
    /// bottom subgroups of 3 and 4 items give 7.
    /// </summary>
    private int GetGroupDataItemsCount( CollectionViewGroup group )
    {
      if( group.IsBottomLevel )
        return group.GetItemCount();
      var count = 0;
      foreach( var childGroup in group.GetItems().Cast< CollectionViewGroup >() )
      {
        count += GetGroupDataItemsCount( childGroup );
      }
      return count;
    }

    /// <summary>
    /// The date-time style uses a predefined number format by id, and the multi-line style turns on
    /// text wrapping. Both are pooled once per export.
    /// </summary>
    private void WriteStyles( Workbook workbook )
    {
      var dateTimeStyle = new Style
      {
        PredefinedNumberFormatId = 22
      };
      var multiLineStyle = new Style();
      multiLineStyle.Alignment.IsTextWrapped = true;

      m_dateTimeStyleId = workbook.AddStyleInPool( dateTimeStyle );
      m_multiLineStyleId = workbook.AddStyleInPool( multiLineStyle );
    }

    /// <summary>
    /// The style is set before the value. Only DateTime values get the date style, and only strings
    /// containing Environment.NewLine get wrapping.
    /// </summary>
    private void WriteStyledDataToCell( Cursor cursor, object value )
    {
      if( value is DateTime )
      {
        this.SetDateTimeStyle( cursor );
      }
      else if( value is string stringValue && stringValue.Contains( Environment.NewLine ) )
      {
        this.SetMultiLineStyle( cursor );
      }
      this.WriteDataToCell( cursor, value );
    }

    private void WriteDataToCell( Cursor cursor, object value )
    {
      if( cursor == null )
        return;
      var dataType = GetCellValueDataType( value );
      if( dataType == null )
        return;
      var cell = cursor.Cell;
      // These types are stored as native cell values. Any other type, such as Byte or Guid, is
      // written as its ToString text.
      if( ( dataType == typeof( Int32 ) )
        || ( dataType == typeof( Double ) )
        || ( dataType == typeof( Decimal ) )
        || ( dataType == typeof( Single ) )
        || ( dataType == typeof( Int16 ) )
        || ( dataType == typeof( UInt16 ) )
        || ( dataType == typeof( UInt32 ) )
        || ( dataType == typeof( UInt64 ) )
        || ( dataType == typeof( Int64 ) )
        || ( dataType == typeof( DateTime ) )
        || ( dataType == typeof( Boolean ) )
        || ( dataType == typeof( String ) ))
      {
        cell.Value = value;
      }
      else if( typeof( Exception ).IsAssignableFrom( dataType ) )
      {
        string valueText;
        if( dataType == typeof( DivideByZeroException ) )
        {
          valueText = "#DIV/0!";
        }
        else if( ( dataType == typeof( InvalidValueException ) ) || ( dataType == typeof( OverflowException ) ) )
        {
          valueText = "#NUM!";
        }
        else
        {
          valueText = "#N/A";
        }
        cell.Value = valueText;
      }
      else
      {
        var valueText = value.ToString();
        // A null ToString result is written as an empty string.
        cell.Value = valueText == null ? String.Empty : valueText;
      }
    }

    /// <summary>
    /// Buffers one summary cell. It is skipped for a negative field index, a null stat function or
    /// a null SourcePropertyName, and in formula mode when no converter is found. "Price,Qty" gives
    /// two field names.
    /// </summary>
    private void InsertFormula( int fieldIndex, StatFunction statFunction, object statValue, StatCellConfiguration statCellConfiguration )
    {
      if( ( fieldIndex < 0 ) || ( statFunction == null ) )
        return;
      var sourcePropertyName = statFunction.SourcePropertyName;
      var fieldNames = sourcePropertyName?.Split( ',' );
      if( ( fieldNames == null ) || ( fieldNames.Length == 0 ) )
        return;
      ExcelFormulaConverter formulaConverter = null;
      if( this.ExportStatFunctionsAsFormulas )
      {
        formulaConverter = GetExcelFormulaConverter( statFunction, typeof( WorkbooksExporter ) );
        if( formulaConverter == null )
          return;
      }
      // Arrival order, used by LayoutFormulas to break ties within the same column.
      var formulaIndex = m_formulas.Count;
      object label = null;
      // Without a configuration, the label is null and the placement is the enum default.
      var labelPlacement = default( CellLabelPlacement );
      if( statCellConfiguration != null )
      {
        label = statCellConfiguration.Label;
        labelPlacement = statCellConfiguration.LabelPlacement;
      }
      m_formulas.Add( new Formula( formulaIndex, fieldIndex, fieldNames, formulaConverter, statFunction, statValue, label, labelPlacement ) );
    }

    /// <summary>
    /// Snapshot of one summary cell, taken at StartSummaryField and consumed by WriteFormulas.
    /// </summary>
    private class Formula
    {
      public Formula( int insertIndex, int fieldIndex, string[] fieldNames, ExcelFormulaConverter formulaConverter,
        StatFunction statFunction, object statValue, object label, CellLabelPlacement labelPlacement )
      {
        this.InsertIndex = insertIndex;
        this.FieldIndex = fieldIndex;
        this.FieldNames = fieldNames;
        this.FormulaConverter = formulaConverter;
        this.StatFunction = statFunction;
        this.StatValue = statValue;
        this.Label = label;
        this.LabelPlacement = labelPlacement;
        // StatStringValue is set only for Before or After placements with a label. Label "Total"
        // with value 42 gives "Total 42" or "42 Total". Other placements leave it null, so
        // WriteFormulaToCell uses StatValue.
        if( label != null )
        {
          var statStringValue = ( statValue != null ) ? statValue.ToString() : String.Empty;
          if( labelPlacement == CellLabelPlacement.Before )
          {
            this.StatStringValue = label + " " + statStringValue;
          }
          else if( labelPlacement == CellLabelPlacement.After )
          {
            this.StatStringValue = statStringValue + " " + label;
          }
        }
      }

      public int InsertIndex { get; private set; }

      public int FieldIndex { get; private set; }

      public string[] FieldNames { get; private set; }

      public ExcelFormulaConverter FormulaConverter { get; private set; }

      public StatFunction StatFunction { get; private set; }

      public object StatValue { get; private set; }

      public string StatStringValue { get; private set; }

      public object Label { get; private set; }

      public CellLabelPlacement LabelPlacement { get; private set; }
    }
  }
}
