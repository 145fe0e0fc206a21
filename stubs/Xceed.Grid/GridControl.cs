/*
 * STAND-IN for the maker's grid control (Xceed.Grid.GridControl): the master grid as a WinForms
 * control. It paints titles, column titles and rows, with expanded detail grids indented below
 * their parent rows; a click on a row's +/- box expands or collapses its detail grids.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Xceed.Grid
{
  public class GridControl : Control, ISupportInitialize
  {
    private readonly MasterGrid m_grid;
    private readonly List<KeyValuePair<Rectangle, DataRow>> m_expanders = new List<KeyValuePair<Rectangle, DataRow>>();
    private readonly List<KeyValuePair<Rectangle, Cell>> m_cellBounds = new List<KeyValuePair<Rectangle, Cell>>();
    private Cell m_editedCell;

    private class MasterGrid : Grid
    {
      private readonly GridControl m_control;
      public MasterGrid( GridControl control ) { m_control = control; }
      internal override GridControl RootGrid { get { return m_control; } }
      internal override void Invalidate() { m_control.Invalidate(); }
      public void Reset() { this.ClearGrid(); }
    }

    public GridControl()
    {
      m_grid = new MasterGrid( this );
      this.FixedHeaderRows = new RowList( m_grid );
      this.GroupTemplates = new GroupList( m_grid );
      this.BackColor = SystemColors.Window;
      this.DoubleBuffered = true;
    }

    public ColumnList Columns { get { return m_grid.Columns; } }
    public DataRowList DataRows { get { return m_grid.DataRows; } }
    public RowList FixedHeaderRows { get; private set; }
    public RowList HeaderRows { get { return m_grid.HeaderRows; } }
    public DetailGridList DetailGridTemplates { get { return m_grid.DetailGridTemplates; } }
    public DataRow DataRowTemplate { get { return m_grid.DataRowTemplate; } set { m_grid.DataRowTemplate = value; } }
    public VisibleElement FixedColumnSplitter { get { return m_grid.FixedColumnSplitter; } }
    public VisibleElement RowSelectorPane { get; } = new VisibleElement();
    public new string Title { get { return m_grid.Title; } set { m_grid.Title = value; this.Invalidate(); } }
    public bool AllowCellNavigation { get { return m_grid.AllowCellNavigation; } set { m_grid.AllowCellNavigation = value; } }
    public bool SynchronizeDetailGrids { get; set; } = true;
    public Color GridLineColor { get; set; } = SystemColors.ControlDark;
    public SelectionMode SelectionMode { get; set; } = SelectionMode.MultiExtended;
    internal bool Initializing { get; private set; }
    public UIVirtualizationMode UIVirtualizationMode { get; set; }
    public bool SingleClickEdit { get; set; }
    public event EventHandler GroupingUpdated;
    public GroupList GroupTemplates { get; private set; }
    // The master grid's groups, made from the group templates when the grouping is updated.
    public GroupList Groups { get; } = new GroupList( null );
    public ErrorBehaviors ErrorBehaviors { get; set; } = ErrorBehaviors.Default;
    public ErrorBlinkStyle ErrorBlinkStyle { get; set; }
    public int ErrorBlinkRate { get; set; } = 250;
    public Reporting.ReportSettings ReportSettings { get; } = new Reporting.ReportSettings();
    public Reporting.GridReportStyle ReportStyle { get; private set; } = new Reporting.GridReportStyle();
    public void ResetReportStyle() { this.ReportStyle = new Reporting.GridReportStyle(); }
    private readonly List<DataRow> m_sortedRows = new List<DataRow>();

    public void UpdateGrouping()
    {
      if( this.Initializing ) return;
      this.BuildGroups();
      this.Invalidate();
    }

    private void BuildGroups()
    {
      this.Groups.Clear();
      m_sortedRows.Clear();
      this.BuildLevel( null, this.DataRows.Cast<DataRow>().ToList(), 0, this.Groups );
      if( this.GroupingUpdated != null ) this.GroupingUpdated( this, EventArgs.Empty );
    }

    private void BuildLevel( Group parent, List<DataRow> rows, int level, GroupList into )
    {
      if( level == this.GroupTemplates.Count )
      {
        m_sortedRows.AddRange( rows );
        return;
      }
      Group template = this.GroupTemplates[ level ];
      Column column = this.Columns[ template.GroupBy ];
      foreach( IGrouping<object, DataRow> same in rows.GroupBy( r => r.Cells[ column ].Value ).OrderBy( k => k.Key, Comparer<object>.Default ) )
      {
        Group group = template.CreateInstance( parent, same.Key, same );
        into.Add( group );
        this.BuildLevel( group, same.ToList(), level + 1, group.Groups );
      }
    }

    // The data rows in their grouped order; without recursion, only those outside any group.
    public Collections.ReadOnlyDataRowList GetSortedDataRows( bool recursive )
    {
      if( this.GroupTemplates.Count == 0 ) return new Collections.ReadOnlyDataRowList( this.DataRows.Cast<DataRow>() );
      return new Collections.ReadOnlyDataRowList( recursive ? m_sortedRows : new List<DataRow>() );
    }

    public new BorderStyle BorderStyle { get; set; } = BorderStyle.Fixed3D;
    public CellEditorDisplayConditions CellEditorDisplayConditions { get; set; }
    // The columns the rows are sorted by (the grid keeps the source order when empty).
    public List<Column> SortedColumns { get; } = new List<Column>();
    private object m_objectSource;
    public object DataSource { get { return m_objectSource ?? m_grid.DataSource; } }

    // Binds to a list of objects: one column per public property, one row per item.
    public void SetDataBinding( object dataSource, string dataMember )
    {
      System.Data.DataSet dataSet = dataSource as System.Data.DataSet;
      if( dataSet != null ) { this.SetDataBinding( dataSet, dataMember ); return; }
      System.Data.DataTable table = dataSource as System.Data.DataTable;
      if( table != null ) { this.SetDataBinding( table, dataMember ); return; }
      m_grid.SetDataBinding( null, null );
      m_objectSource = dataSource;
      System.Collections.IList items = ( System.Collections.IList )dataSource;
      Type itemType = items.GetType().IsArray ? items.GetType().GetElementType() : ( items.Count > 0 ? items[ 0 ].GetType() : typeof( object ) );
      this.DataRows.Clear();
      foreach( System.Reflection.PropertyInfo property in itemType.GetProperties() )
        this.Columns.Add( new Column( property.Name, property.PropertyType ) );
      foreach( object item in items )
      {
        DataRow row = new DataRow();
        this.DataRows.AddBound( row );
        foreach( Column column in this.Columns )
          row.Cells[ column ].Value = itemType.GetProperty( column.FieldName ).GetValue( item );
        row.SourceObject = item;
      }
      this.BuildGroups();
      this.Invalidate();
    }

    // A new grid with this one's settings, header rows and columns, without its rows.
    public object Clone()
    {
      GridControl clone = new GridControl();
      clone.BorderStyle = this.BorderStyle;
      clone.RowSelectorPane.Visible = this.RowSelectorPane.Visible;
      clone.FixedColumnSplitter.Visible = this.FixedColumnSplitter.Visible;
      clone.SingleClickEdit = this.SingleClickEdit;
      clone.CellEditorDisplayConditions = this.CellEditorDisplayConditions;
      clone.GridLineColor = this.GridLineColor;
      clone.SelectionMode = this.SelectionMode;
      foreach( Row row in this.FixedHeaderRows )
        clone.FixedHeaderRows.Add( ( Row )Activator.CreateInstance( row.GetType(), true ) );
      foreach( Column column in this.Columns )
        clone.Columns.Add( column.Clone() );
      return clone;
    }

    public void SetDataBinding( System.Data.DataTable table, string dataMember )
    {
      this.SetDataBinding( table.DataSet, string.IsNullOrEmpty( dataMember ) ? table.TableName : table.TableName + "." + dataMember );
    }

    public event InitializingDetailGridEventHandler InitializingDetailGrid;

    internal void RaiseInitializingDetailGrid( DetailGrid grid )
    {
      if( this.InitializingDetailGrid != null )
        this.InitializingDetailGrid( this, new InitializingDetailGridEventArgs( grid ) );
    }

    public void SetDataBinding( System.Data.DataSet dataSet, string dataMember )
    {
      m_objectSource = null;
      m_grid.SetDataBinding( dataSet, dataMember );
      if( !this.Initializing )
        this.FillBoundRows();
    }

    private void FillBoundRows()
    {
      if( m_grid.DataSource == null ) return;
      this.DataRows.Clear();
      m_grid.AddBoundRows( Grid.GetBoundTable( m_grid.DataSource, m_grid.DataMember ).Rows.Cast<System.Data.DataRow>() );
      this.BuildGroups();
    }

    public void UpdateDetailGrids()
    {
      if( !this.Initializing )
        m_grid.UpdateDetailGrids();
    }

    // Empties the grid: columns, rows, header rows, detail templates and binding.
    public void Clear()
    {
      m_grid.Reset();
      this.FixedHeaderRows.Clear();
      this.GroupTemplates.Clear();
      this.Groups.Clear();
      m_sortedRows.Clear();
      this.RowSelectorPane.Visible = true;
      this.GridLineColor = SystemColors.ControlDark;
      this.SelectionMode = SelectionMode.MultiExtended;
      this.SynchronizeDetailGrids = true;
      this.Invalidate();
    }

    public void BeginInit() { this.Initializing = true; }

    // Bound rows and their detail grids are made when initialization ends.
    public void EndInit()
    {
      if( !this.Initializing ) return;
      this.Initializing = false;
      if( m_grid.DataSource != null )
        this.FillBoundRows();
      else
        m_grid.UpdateDetailGrids();
      this.Invalidate();
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      base.OnPaint( e );
      m_expanders.Clear();
      m_cellBounds.Clear();
      int y = 2;
      this.PaintGrid( e.Graphics, m_grid, 2, ref y );
    }

    private void PaintGrid( Graphics g, Grid grid, int x, ref int y )
    {
      Font font = this.Font;
      int rowHeight = font.Height + 4;
      Column[] columns = grid.Columns.Cast<Column>().Where( c => c.Visible ).OrderBy( c => c.VisibleIndex ).ToArray();
      if( !string.IsNullOrEmpty( grid.Title ) )
      {
        using( Font bold = new Font( font, FontStyle.Bold ) )
          g.DrawString( grid.Title, bold, SystemBrushes.WindowText, x, y );
        y += rowHeight;
      }
      bool hasHeader = grid.HeaderRows.OfType<ColumnManagerRow>().Any() || ( grid == m_grid && this.FixedHeaderRows.OfType<ColumnManagerRow>().Any() );
      if( hasHeader )
      {
        int cx = x + 16;
        foreach( Column column in columns )
        {
          g.FillRectangle( SystemBrushes.Control, cx, y, column.Width, rowHeight );
          g.DrawString( column.Title, font, SystemBrushes.ControlText, new RectangleF( cx, y + 2, column.Width, rowHeight ) );
          cx += column.Width;
        }
        y += rowHeight;
      }
      if( grid == m_grid && this.Groups.Count > 0 )
        this.PaintGroups( g, this.Groups, columns, x, ref y );
      else
        foreach( DataRow row in grid.DataRows )
        {
          if( y > this.Height ) return;
          this.PaintDataRow( g, row, columns, x, ref y );
        }
    }

    // Each group: a header naming its column and value, its subgroups or rows, then its footers.
    private void PaintGroups( Graphics g, GroupList groups, Column[] columns, int x, ref int y )
    {
      Font font = this.Font;
      int rowHeight = font.Height + 4;
      foreach( Group group in groups )
      {
        if( y > this.Height ) return;
        Column column = this.Columns[ group.GroupBy ];
        using( Font bold = new Font( font, FontStyle.Bold ) )
          g.DrawString( column.Title + ": " + column.GetText( group.Key ), bold, SystemBrushes.WindowText, x, y );
        y += rowHeight;
        if( group.Groups.Count > 0 )
          this.PaintGroups( g, group.Groups, columns, x + 12, ref y );
        else
          foreach( DataRow row in group.DataRows )
          {
            if( y > this.Height ) return;
            this.PaintDataRow( g, row, columns, x + 12, ref y );
          }
        foreach( SummaryRow footer in group.FooterRows.OfType<SummaryRow>() )
        {
          int cx = x + 28;
          foreach( Column each in columns )
          {
            g.DrawString( ( ( SummaryCell )footer.Cells[ each ] ).GetText(), font, SystemBrushes.WindowText, new RectangleF( cx, y + 2, each.Width, rowHeight ) );
            cx += each.Width;
          }
          y += rowHeight;
        }
      }
    }

    private void PaintDataRow( Graphics g, DataRow row, Column[] columns, int x, ref int y )
    {
      Font font = this.Font;
      int rowHeight = font.Height + 4;
      if( !row.Visible ) return;
      bool rowInError = row.Cells.Cast<Cell>().Any( c => c.ErrorDescription != null );
      if( rowInError && ( this.ErrorBehaviors & ErrorBehaviors.RowSelectorIcon ) != 0 )
        g.DrawString( "!", font, Brushes.Red, x + 2, y );
      if( rowInError && ( this.ErrorBehaviors & ErrorBehaviors.RowColor ) != 0 )
        g.FillRectangle( Brushes.MistyRose, x + 16, y, columns.Sum( c => c.Width ), rowHeight );
      if( row.RowSelector != null )
        row.RowSelector.Paint( new GridPaintEventArgs( g, new Rectangle( x, y, 14, rowHeight ) ) );
      bool expandable = row.DetailGrids.Count > 0 && row.ShowPlusMinus == ShowPlusMinus.Always;
      bool expanded = row.DetailGrids.Cast<DetailGrid>().Any( d => !d.Collapsed );
      if( expandable )
      {
        Rectangle box = new Rectangle( x + 2, y + 3, 9, 9 );
        g.DrawRectangle( SystemPens.ControlDark, box );
        g.DrawString( expanded ? "-" : "+", font, SystemBrushes.WindowText, x + 1, y );
        m_expanders.Add( new KeyValuePair<Rectangle, DataRow>( box, row ) );
      }
      int cx = x + 16;
      foreach( Column column in columns )
      {
        object value = row.Cells[ column ].Value;
        m_cellBounds.Add( new KeyValuePair<Rectangle, Cell>( new Rectangle( cx, y, column.Width, rowHeight ), row.Cells[ column ] ) );
        if( value is byte[] )
          using( System.IO.MemoryStream stream = new System.IO.MemoryStream( ( byte[] )value ) )
            value = new Bitmap( Image.FromStream( stream ) );
        if( row.Cells[ column ].ErrorDescription != null && ( this.ErrorBehaviors & ErrorBehaviors.CellColor ) != 0 )
          g.FillRectangle( Brushes.MistyRose, cx, y, column.Width, rowHeight );
        Image image = value as Image;
        if( image != null )
          g.DrawImage( image, cx, y + 1 );
        else
          g.DrawString( row.Cells[ column ].GetText(), font, SystemBrushes.WindowText, new RectangleF( cx, y + 2, column.Width, rowHeight ) );
        cx += column.Width;
      }
      using( Pen pen = new Pen( this.GridLineColor ) )
        g.DrawLine( pen, x + 16, y + rowHeight - 1, cx, y + rowHeight - 1 );
      y += rowHeight;
      foreach( DetailGrid detail in row.DetailGrids )
        if( !detail.Collapsed && detail.Visible )
          this.PaintGrid( g, detail, x + 20, ref y );
    }

    // A click on a cell ends the edit under way (keeping its value) and edits the clicked cell in
    // its editor's control, placed over the cell.
    private void EditCellAt( Point location )
    {
      KeyValuePair<Rectangle, Cell> hit = m_cellBounds.FirstOrDefault( c => c.Key.Contains( location ) );
      if( m_editedCell != null && m_editedCell != hit.Value )
      {
        Control control = m_editedCell.CellEditorControl;
        m_editedCell.LeaveEdit( true );
        if( m_editedCell.CellEditorControl == null )
        {
          this.Controls.Remove( control );
          m_editedCell = null;
          this.Invalidate();
        }
      }
      if( hit.Value == null || m_editedCell != null ) return;
      hit.Value.EnterEdit();
      if( hit.Value.CellEditorControl == null ) return;
      m_editedCell = hit.Value;
      m_editedCell.CellEditorControl.Bounds = m_editedCell.CellEditorManager.GetEditorBounds( m_editedCell, hit.Key );
      this.Controls.Add( m_editedCell.CellEditorControl );
      m_editedCell.CellEditorControl.Focus();
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );
      this.EditCellAt( e.Location );
      foreach( KeyValuePair<Rectangle, DataRow> expander in m_expanders )
      {
        if( !Rectangle.Inflate( expander.Key, 3, 3 ).Contains( e.Location ) ) continue;
        bool expand = expander.Value.DetailGrids.Cast<DetailGrid>().All( d => d.Collapsed );
        foreach( DetailGrid detail in expander.Value.DetailGrids )
          detail.Collapsed = !expand;
        this.Invalidate();
        return;
      }
    }
  }
}
