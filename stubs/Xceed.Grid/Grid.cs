/*
 * STAND-IN for the maker's grid (Xceed.Grid): a WinForms control keeping columns, data rows,
 * header rows and master/detail grids (bound to a DataSet table or relation path, or filled
 * by code), with only the members the grid samples call. Bound columns edit in a text editor;
 * an edited value the column's type does not read keeps the cell in edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Xceed.Grid
{
  public enum ShowPlusMinus { Never, Always }
  public enum AutoHeightMode { Disabled, AllContent }
  public enum SelectionMode { None, One, MultiExtended }
  public enum HorizontalAlignment { Left, Center, Right }
  public enum UIVirtualizationMode { None, MaxRows }

  // The grid's licence: it knows no key, so any key set is refused.
  public static class Licenser
  {
    public static string LicenseKey
    {
      // The getter gives null whatever was set. The setter throws LicenseException for every
      // value, where the library accepts a key it recognizes.
      get { return null; }
      set { throw new LicenseException( typeof( GridControl ), null, "The licence key '" + value + "' is not valid for Xceed.Grid." ); }
    }
  }

  /// <summary>
  /// Plain storage in this stub: setting Visible, Width, Position or Height changes nothing that is
  /// drawn, where the library shows, hides or sizes the element.
  /// </summary>
  public class VisibleElement { public bool Visible { get; set; } = true; public int Width { get; set; } public int Position { get; set; } public int Height { get; set; } }

  public partial class Cell
  {
    internal Cell( Row row, Column column ) { this.ParentRow = row; this.ParentColumn = column; }
    public Row ParentRow { get; private set; }
    public Column ParentColumn { get; private set; }
    public bool Visible { get; set; } = true;
    public string FieldName { get { return this.ParentColumn.FieldName; } }
    private Editors.CellEditorManager m_editor;
    private Viewers.CellViewerManager m_viewer;
    // A cell's own editor and viewer; without one, the column's.
    public Editors.CellEditorManager CellEditorManager { get { return m_editor ?? this.ParentColumn.CellEditorManager; } set { m_editor = value; } }
    public Viewers.CellViewerManager CellViewerManager { get { return m_viewer ?? this.ParentColumn.CellViewerManager; } set { m_viewer = value; } }
    public string FormatSpecifier { get; set; }
    public HorizontalAlignment HorizontalAlignment { get; set; }
    public VerticalAlignment VerticalAlignment { get; set; }
    public bool ReadOnly { get; set; }
    public virtual Borders Borders { get { return this.ParentRow.Borders; } }
    public Control CellEditorControl { get; private set; }
    public bool IsBeingEdited { get { return this.CellEditorControl != null; } }

    // The text shown for the cell's value: its viewer's, else its format, else the column's.
    internal string GetText()
    {
      if( m_viewer != null )
      {
        string text = m_viewer.GetText( this.Value );
        if( text != null ) return text;
      }
      if( !string.IsNullOrEmpty( this.FormatSpecifier ) && this.Value is IFormattable )
        return ( ( IFormattable )this.Value ).ToString( this.FormatSpecifier, null );
      return this.ParentColumn.GetText( this.Value );
    }

    // Starts editing with the cell's editor; read-only cells and cells without one stay as they are.
    public void EnterEdit()
    {
      if( this.IsBeingEdited || this.ReadOnly || this.ParentColumn.ReadOnly || this.CellEditorManager == null || this.CellEditorManager.TemplateControl == null ) return;
      this.CellEditorControl = this.CellEditorManager.Activate( this );
    }

    // Ends editing; when committed the editor's value goes through LeavingEdit, which may cancel it.
    public void LeaveEdit( bool commit )
    {
      if( !this.IsBeingEdited ) return;
      bool canceled = !commit;
      if( commit )
      {
        object newValue = this.CellEditorManager.GetValue( this );
        LeavingEditEventArgs leaving = new LeavingEditEventArgs( newValue );
        LeavingEditEventHandler handler = this.LeavingEdit ?? this.TemplateCell( c => c.LeavingEdit );
        if( handler != null ) handler( this, leaving );
        // A text the column's type does not read keeps the editor open.
        if( leaving.Cancel || ( newValue is string && !this.ParentColumn.HoldsText ) )
          return;
        this.Value = newValue;
      }
      this.CellEditorManager.Deactivate( this );
      this.CellEditorControl = null;
      EditLeftEventHandler left = this.EditLeft ?? this.TemplateCell( c => c.EditLeft );
      if( left != null ) left( this, new EditLeftEventArgs( canceled ) );
    }
    public event EventHandler ValueChanged;
    public event LeavingEditEventHandler LeavingEdit;
    public event EditLeftEventHandler EditLeft;
    private object m_value;
    private string m_error;
    private string m_lastError;

    // The error shown on the cell (and its row) as the grid's ErrorBehaviors say; null when none.
    public string ErrorDescription
    {
      get { return m_error; }
      set
      {
        if( value != null && this.ParentRow.GridControl != null ) this.ParentRow.GridControl.OnErrorSet( this, value != m_lastError );
        m_lastError = value ?? m_lastError;
        m_error = value;
      }
    }

    public void ResetErrorDescription() { this.ErrorDescription = null; }

    public object Value
    {
      get { return m_value; }
      set
      {
        m_value = value;
        DataRow dataRow = this.ParentRow as DataRow;
        if( dataRow != null && dataRow.SourceRow != null && dataRow.SourceRow.Table.Columns.Contains( this.ParentColumn.FieldName ) )
          dataRow.SourceRow[ this.ParentColumn.FieldName ] = value ?? DBNull.Value;
        if( dataRow != null && dataRow.SourceObject != null )
          dataRow.SourceObject.GetType().GetProperty( this.ParentColumn.FieldName ).SetValue( dataRow.SourceObject, value );
        EventHandler handler = this.ValueChanged ?? this.TemplateHandler();
        if( handler != null ) handler( this, EventArgs.Empty );
      }
    }
  }

  public partial class Cell
  {
    // Rows made from a grid's data row template share the handlers hooked on the template's cells.
    private T TemplateCell<T>( Func<Cell, T> handler ) where T : class
    {
      DataRow dataRow = this.ParentRow as DataRow;
      if( dataRow == null || dataRow.ParentGrid == null || dataRow.ParentGrid.DataRowTemplate == dataRow ) return null;
      Cell cell = dataRow.ParentGrid.DataRowTemplate.Cells[ this.FieldName ];
      return cell == null ? null : handler( cell );
    }

    private EventHandler TemplateHandler()
    {
      DataRow dataRow = this.ParentRow as DataRow;
      if( dataRow == null || dataRow.ParentGrid == null || dataRow.ParentGrid.DataRowTemplate == dataRow ) return null;
      return dataRow.ParentGrid.DataRowTemplate.Cells[ this.FieldName ] == null ? null : dataRow.ParentGrid.DataRowTemplate.Cells[ this.FieldName ].ValueChanged;
    }
  }

  public class CellList : IEnumerable
  {
    private readonly Row m_row;
    private readonly Dictionary<Column, Cell> m_cells = new Dictionary<Column, Cell>();
    internal CellList( Row row ) { m_row = row; }

    // A cell exists for each column of the row's grid; other names give null.
    public Cell this[ string fieldName ]
    {
      get
      {
        if( m_row.ParentGrid == null ) return null;
        Column column = m_row.ParentGrid.Columns[ fieldName ];
        return column == null ? null : this[ column ];
      }
    }

    public Cell this[ int index ] { get { return this[ m_row.ParentGrid.Columns[ index ] ]; } }

    public Cell this[ Column column ]
    {
      get
      {
        Cell cell;
        if( !m_cells.TryGetValue( column, out cell ) )
          m_cells[ column ] = cell = m_row.CreateCell( column );
        return cell;
      }
    }

    public int Count { get { return m_row.ParentGrid == null ? 0 : m_row.ParentGrid.Columns.Count; } }

    public IEnumerator GetEnumerator()
    {
      foreach( Column column in m_row.ParentGrid.Columns )
        yield return this[ column ];
    }
  }

  public abstract class Row : ISupportInitialize
  {
    private static readonly Borders DefaultBorders = new Borders( 0, 0, 1, 1 );
    private bool? m_canBeSelected;
    private bool? m_canBeCurrent;

    protected Row() { this.Cells = new CellList( this ); }
    public GridControl GridControl { get { return this.ParentGrid == null ? null : this.ParentGrid.RootGrid; } }
    public virtual Borders Borders { get { return DefaultBorders; } }
    protected virtual Color DefaultBackColor { get { return SystemColors.Window; } }
    public virtual bool IsBackColorAmbient { get { return true; } }
    /// <summary>
    /// Read-only in this stub and, since no row class here overrides DefaultBackColor, always
    /// SystemColors.Window, where the library lets a row's back colour be set.
    /// </summary>
    public Color BackColor { get { return this.DefaultBackColor; } }
    protected virtual bool DefaultCanBeCurrent { get { return true; } }
    protected virtual bool DefaultCanBeSelected { get { return true; } }
    public bool CanBeCurrent { get { return m_canBeCurrent ?? this.DefaultCanBeCurrent; } set { m_canBeCurrent = value; } }
    public bool CanBeSelected { get { return m_canBeSelected ?? this.DefaultCanBeSelected; } set { m_canBeSelected = value; } }
    // The row a grid makes from this template.
    protected virtual Row CreateInstance() { return ( Row )Activator.CreateInstance( this.GetType(), true ); }
    internal Row NewInstance() { return this.CreateInstance(); }
    public CellList Cells { get; private set; }
    public Grid ParentGrid { get; internal set; }
    public bool Visible { get; set; } = true;
    public int Height { get; set; }
    public System.Drawing.Font Font { get; set; } = Control.DefaultFont;
    public Reporting.RowReportStyle ReportStyle { get; private set; } = new Reporting.RowReportStyle();
    public void ResetReportStyle() { this.ReportStyle = new Reporting.RowReportStyle(); }
    protected internal virtual Cell CreateCell( Column column ) { return new Cell( this, column ); }
    /// <summary>
    /// Both do nothing in this stub, so nothing is deferred between BeginInit and EndInit.
    /// </summary>
    public void BeginInit() { }
    public void EndInit() { }
  }

  public class GroupByRow : Row { }
  public class ColumnManagerRow : Row
  {
    public bool AllowSort { get; set; } = true;
    public bool AllowColumnReorder { get; set; } = true;
    public bool AllowColumnResize { get; set; } = true;
  }
  public class SpacerRow : Row { }

  // A row made of one cell per column, whose edition can be canceled.
  public abstract class CellRow : Row
  {
    public event EventHandler EditCanceled;
    public bool FitHeightToEditors { get; set; }

    // Rows made from a grid's template raise the handlers hooked on the template.
    internal void RaiseEditCanceled()
    {
      CellRow template = this.ParentGrid == null ? null : this.ParentGrid.DataRowTemplate;
      EventHandler handler = this.EditCanceled ?? ( template == null ? null : template.EditCanceled );
      if( handler != null ) handler( this, EventArgs.Empty );
    }
  }

  public class DataRow : CellRow
  {
    public DataRow() { }
    public DataRow( RowSelector rowSelector ) { this.RowSelector = rowSelector; }

    // A row made from a template takes its settings and its own row selector.
    protected DataRow( DataRow template )
    {
      this.ShowPlusMinus = template.ShowPlusMinus;
      this.AutoHeightMode = template.AutoHeightMode;
      this.FitHeightToEditors = template.FitHeightToEditors;
      this.Height = template.Height;
      if( template.RowSelector != null ) this.RowSelector = template.RowSelector.InstanceFor( this );
    }

    protected override Row CreateInstance() { return new DataRow( this ); }
    public RowSelector RowSelector { get; private set; }
    internal object SourceObject { get; set; }
    public System.Data.DataRow SourceRow { get; internal set; }
    public DetailGridList DetailGrids { get; } = new DetailGridList();
    public ShowPlusMinus ShowPlusMinus { get; set; } = ShowPlusMinus.Always;
    public AutoHeightMode AutoHeightMode { get; set; } = AutoHeightMode.AllContent;
    internal bool IsNew { get; set; }

    // Ends the addition of a new row: its detail grids are made once its values are in.
    public event EventHandler EditEnded;

    public void EndEdit()
    {
      EventHandler editEnded = this.EditEnded ?? ( this.ParentGrid == null ? null : this.ParentGrid.DataRowTemplate.EditEnded );
      if( editEnded != null ) editEnded( this, EventArgs.Empty );
      if( !this.IsNew ) return;
      this.IsNew = false;
      this.ParentGrid.CreateDetailGrids( this );
      this.ParentGrid.Invalidate();
    }
  }

  public class RowList : List<Row>
  {
    private readonly Grid m_grid;
    internal RowList( Grid grid ) { m_grid = grid; }
    public new void Add( Row row ) { if( row.ParentGrid == null ) row.ParentGrid = m_grid; base.Add( row ); }
    public new void Insert( int index, Row row ) { if( row.ParentGrid == null ) row.ParentGrid = m_grid; base.Insert( index, row ); }
  }

  public class DataRowList : IEnumerable
  {
    private readonly Grid m_grid;
    private readonly List<DataRow> m_rows = new List<DataRow>();
    internal DataRowList( Grid grid ) { m_grid = grid; }

    public DataRow this[ int index ] { get { return m_rows[ index ]; } }
    public int Count { get { return m_rows.Count; } }

    public DataRow AddNew()
    {
      DataRow row = ( DataRow )m_grid.DataRowTemplate.NewInstance();
      row.ParentGrid = m_grid;
      row.IsNew = true;
      m_rows.Add( row );
      return row;
    }

    internal void AddBound( DataRow row ) { row.ParentGrid = m_grid; m_rows.Add( row ); }
    public void Clear() { m_rows.Clear(); m_grid.Invalidate(); }
    public IEnumerator GetEnumerator() { return m_rows.GetEnumerator(); }
  }

  public class Column
  {
    public Column( string fieldName, Type dataType )
    {
      this.FieldName = fieldName; this.DataType = dataType; this.Title = fieldName;
    }

    public string FieldName { get; private set; }
    public Type DataType { get; private set; }
    public string Title { get; set; }
    public bool Visible { get; set; } = true;
    public int VisibleIndex { get; set; }
    public bool ReadOnly { get; set; }
    public int Width { get; set; } = 80;
    public int MinWidth { get; set; }
    public int MaxWidth { get; set; } = int.MaxValue;
    public string FormatSpecifier { get; set; }
    public HorizontalAlignment HorizontalAlignment { get; set; }
    public Viewers.CellViewerManager CellViewerManager { get; set; } = new Viewers.CellViewerManager();
    public Editors.CellEditorManager CellEditorManager { get; set; }
    public Reporting.ColumnReportStyle ReportStyle { get; private set; } = new Reporting.ColumnReportStyle();
    public void ResetReportStyle() { this.ReportStyle = new Reporting.ColumnReportStyle(); }
    internal Grid ParentGrid { get; set; }
    internal bool HoldsText { get { return this.DataType == typeof( string ) || this.DataType == typeof( object ); } }

    internal string GetText( object value )
    {
      if( value == null || value == DBNull.Value ) return string.Empty;
      string text = this.CellViewerManager.GetText( value );
      if( text != null ) return text;
      if( !string.IsNullOrEmpty( this.FormatSpecifier ) && value is IFormattable )
        return ( ( IFormattable )value ).ToString( this.FormatSpecifier, null );
      return value is Image ? string.Empty : value.ToString();
    }

    // The width that fits the title and every shown cell of the column, as its viewer fits it:
    // the cells of its grid's rows and, for a template's columns that synchronized detail grids
    // share, of their rows that show.
    public int GetFittedWidth()
    {
      // The title and every cell are measured with Control.DefaultFont, not with the rows' own
      // Font. Image values count by their pixel width instead of by text.
      Font font = Control.DefaultFont;
      int width = TextRenderer.MeasureText( this.Title ?? string.Empty, font ).Width;
      if( this.ParentGrid != null )
      {
        IEnumerable<DataRow> rows = this.ParentGrid.DataRows.Cast<DataRow>();
        if( this.ParentGrid.RootGrid != null )
          rows = rows.Concat( this.SharedRows( this.ParentGrid.RootGrid.DataRows ) );
        foreach( DataRow row in rows.Where( r => r.Visible ) )
        {
          Cell cell = row.Cells[ this ];
          if( !cell.Visible ) continue;
          Image image = Viewers.CellViewerManager.ToImage( cell.Value );
          int fitted = image != null ? image.Width : TextRenderer.MeasureText( cell.GetText(), font ).Width;
          width = Math.Max( width, cell.CellViewerManager == null ? fitted : cell.CellViewerManager.GetFittedWidth( cell, fitted ) );
        }
      }
      // This stub adds a fixed 4 pixels and then clamps. For example, a widest text of 90 gives
      // 94, which is cut to 80 when MaxWidth is 80 or raised to 100 when MinWidth is 100.
      return Math.Max( this.MinWidth, Math.Min( this.MaxWidth, width + 4 ) );
    }

    // The rows of the expanded detail grids, below these rows, that share this column's list.
    private IEnumerable<DataRow> SharedRows( DataRowList rows )
    {
      foreach( DataRow row in rows )
        foreach( DetailGrid detail in row.DetailGrids )
        {
          if( detail.Collapsed || !detail.Visible ) continue;
          if( detail.Columns == this.ParentGrid.Columns )
            foreach( DataRow shown in detail.DataRows ) yield return shown;
          foreach( DataRow shown in this.SharedRows( detail.DataRows ) ) yield return shown;
        }
    }

    internal Column Clone()
    {
      Column column = ( Column )this.MemberwiseClone();
      column.ParentGrid = null;
      return column;
    }
  }

  public class ColumnList : IEnumerable
  {
    private readonly Grid m_grid;
    private readonly List<Column> m_columns = new List<Column>();
    internal ColumnList( Grid grid ) { m_grid = grid; }

    public Column this[ int index ] { get { return m_columns[ index ]; } }
    public Column this[ string fieldName ] { get { return m_columns.Find( c => c.FieldName == fieldName ); } }
    public int Count { get { return m_columns.Count; } }

    public void Add( Column column )
    {
      column.ParentGrid = m_grid;
      column.VisibleIndex = m_columns.Count;
      m_columns.Add( column );
    }

    public void Clear() { m_columns.Clear(); }
    public IEnumerator GetEnumerator() { return m_columns.GetEnumerator(); }
  }

  public class DetailGridList : IEnumerable
  {
    private readonly List<DetailGrid> m_grids = new List<DetailGrid>();
    public DetailGrid this[ int index ] { get { return m_grids[ index ]; } }
    public int Count { get { return m_grids.Count; } }
    public void Add( DetailGrid grid ) { m_grids.Add( grid ); }
    public void Clear() { m_grids.Clear(); }
    public IEnumerator GetEnumerator() { return m_grids.GetEnumerator(); }
  }

  public class InitializingDetailGridEventArgs : EventArgs
  {
    public InitializingDetailGridEventArgs( DetailGrid grid ) { this.Grid = grid; }
    public DetailGrid Grid { get; private set; }
  }

  public delegate void InitializingDetailGridEventHandler( object sender, InitializingDetailGridEventArgs e );

  public class LeavingEditEventArgs : EventArgs
  {
    public LeavingEditEventArgs( object newValue ) { this.NewValue = newValue; }
    public object NewValue { get; private set; }
    public bool Cancel { get; set; }
  }

  public class EditLeftEventArgs : EventArgs
  {
    public EditLeftEventArgs( bool canceled ) { this.Canceled = canceled; }
    public bool Canceled { get; private set; }
  }

  public delegate void LeavingEditEventHandler( object sender, LeavingEditEventArgs e );
  public delegate void EditLeftEventHandler( object sender, EditLeftEventArgs e );

  // What the master grid and its detail grids share.
  public abstract class Grid
  {
    protected Grid()
    {
      this.Columns = new ColumnList( this );
      this.DataRows = new DataRowList( this );
      this.HeaderRows = new RowList( this );
      this.DataRowTemplate = new DataRow();
    }

    public ColumnList Columns { get; internal set; }
    public DataRowList DataRows { get; private set; }
    public RowList HeaderRows { get; private set; }
    public DetailGridList DetailGridTemplates { get; } = new DetailGridList();
    public DataRow DataRowTemplate { get { return m_template; } set { m_template = value; m_template.ParentGrid = this; } }
    private DataRow m_template;
    public VisibleElement FixedColumnSplitter { get; } = new VisibleElement();
    public string Title { get; set; }
    public bool AllowCellNavigation { get; set; } = true;
    public object Tag { get; set; }
    internal DataSet DataSource { get; private set; }
    internal string DataMember { get; private set; }
    internal abstract GridControl RootGrid { get; }
    internal abstract void Invalidate();

    // Binds to a table ("Shippers") or to a relation path from a table ("Shippers.ShippersOrders").
    public void SetDataBinding( DataSet dataSet, string dataMember )
    {
      this.DataSource = dataSet;
      this.DataMember = dataMember;
      this.Columns.Clear();
      if( dataSet == null ) return;
      // Bound columns edit in the grid's text editor (image columns are only shown).
      foreach( DataColumn dataColumn in GetBoundTable( dataSet, dataMember ).Columns )
        this.Columns.Add( new Column( dataColumn.ColumnName, dataColumn.DataType ) { CellEditorManager = dataColumn.DataType == typeof( byte[] ) ? null : new Editors.TextEditor() } );
    }

    internal static DataTable GetBoundTable( DataSet dataSet, string dataMember )
    {
      string[] parts = dataMember.Split( '.' );
      DataTable table = dataSet.Tables[ parts[ 0 ] ];
      for( int i = 1; i < parts.Length; i++ )
        table = dataSet.Relations[ parts[ i ] ].ChildTable;
      return table;
    }

    internal void AddBoundRows( IEnumerable<System.Data.DataRow> sourceRows )
    {
      foreach( System.Data.DataRow sourceRow in sourceRows )
      {
        DataRow row = ( DataRow )this.DataRowTemplate.NewInstance();
        this.DataRows.AddBound( row );
        row.SourceRow = sourceRow;
        foreach( Column column in this.Columns )
          if( sourceRow.Table.Columns.Contains( column.FieldName ) )
            row.Cells[ column ].Value = sourceRow[ column.FieldName ];
        this.CreateDetailGrids( row );
      }
    }

    // Each data row gets one detail grid per template.
    internal void CreateDetailGrids( DataRow row )
    {
      row.DetailGrids.Clear();
      foreach( DetailGrid template in this.DetailGridTemplates )
      {
        DetailGrid detailGrid = template.CreateInstance( row, this.RootGrid.SynchronizeDetailGrids );
        row.DetailGrids.Add( detailGrid );
        if( template.DataSource == null )
          this.RootGrid.RaiseInitializingDetailGrid( detailGrid );
      }
    }

    public void UpdateDetailGrids()
    {
      foreach( DataRow row in this.DataRows )
        if( !row.IsNew )
          this.CreateDetailGrids( row );
      this.Invalidate();
    }

    protected void ClearGrid()
    {
      this.Columns.Clear();
      this.DataRows.Clear();
      this.HeaderRows.Clear();
      this.DetailGridTemplates.Clear();
      this.DataSource = null;
      this.DataMember = null;
      this.Title = null;
      this.FixedColumnSplitter.Visible = true;
      this.AllowCellNavigation = true;
    }
  }

  public class DetailGrid : Grid
  {
    private bool m_collapsed;
    private EventHandler m_collapsedChanged;

    public DataRow ParentDataRow { get; private set; }
    public DetailGrid ParentGrid { get { return this.ParentDataRow == null ? null : this.ParentDataRow.ParentGrid as DetailGrid; } }
    public VisibleElement TopMargin { get; } = new VisibleElement();
    public VisibleElement BottomMargin { get; } = new VisibleElement();
    public bool Visible { get; set; } = true;
    internal GridControl Root { get; set; }
    internal override GridControl RootGrid { get { return this.Root; } }
    internal override void Invalidate() { if( this.Root != null ) this.Root.Invalidate(); }

    public bool Collapsed
    {
      get { return m_collapsed; }
      set
      {
        if( m_collapsed == value ) return;
        m_collapsed = value;
        if( m_collapsedChanged != null ) m_collapsedChanged( this, EventArgs.Empty );
        this.Invalidate();
      }
    }

    public event EventHandler CollapsedChanged { add { m_collapsedChanged += value; } remove { m_collapsedChanged -= value; } }

    // Makes this template's grid for a parent row; synchronized grids share the template's columns.
    internal DetailGrid CreateInstance( DataRow parentRow, bool synchronized )
    {
      DetailGrid grid = new DetailGrid();
      grid.ParentDataRow = parentRow;
      grid.Root = this.Root = parentRow.ParentGrid.RootGrid;
      grid.Title = this.Title;
      grid.Tag = this.Tag;
      grid.m_collapsed = this.m_collapsed;
      grid.m_collapsedChanged = this.m_collapsedChanged;
      grid.Visible = this.Visible;
      grid.AllowCellNavigation = this.AllowCellNavigation;
      grid.DataRowTemplate.AutoHeightMode = this.DataRowTemplate.AutoHeightMode;
      grid.FixedColumnSplitter.Visible = this.FixedColumnSplitter.Visible;
      grid.HeaderRows.AddRange( this.HeaderRows );
      if( synchronized )
        grid.Columns = this.Columns;
      else
        foreach( Column column in this.Columns )
          grid.Columns.Add( column.Clone() );
      foreach( DetailGrid template in this.DetailGridTemplates )
        grid.DetailGridTemplates.Add( template );
      if( this.DataSource != null && parentRow.SourceRow != null )
      {
        string[] parts = this.DataMember.Split( '.' );
        grid.AddBoundRows( parentRow.SourceRow.GetChildRows( parts[ parts.Length - 1 ] ) );
      }
      return grid;
    }
  }
}
