/*
 * STAND-IN for the maker's grid control (Xceed.Grid.GridControl): the master grid as a WinForms
 * control. It paints titles, its header rows (column titles, grouped columns, the filter row's
 * combo boxes, spacers) and rows, with expanded detail grids indented below their parent rows; a
 * click on a row's +/- box expands or collapses its detail grids, a click on a cell edits it and
 * Escape cancels the edit. Cell errors show as the ErrorBehaviors say: colors, a row selector icon,
 * tool-tips over the cell, row or selector, and cues that blink as ErrorBlinkStyle/ErrorBlinkRate say.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Xceed.Grid
{
  /// <summary>
  /// Rows come in either by binding a DataSet or DataTable, whose rows the inner master grid adds,
  /// or by reflecting a list's items into one column per public property. BuildGroups then nests
  /// the rows under the group templates level by level, ordering each level's keys with the default
  /// object comparer and gathering the leaf rows in that order for GetSortedDataRows. Between
  /// BeginInit and EndInit, a DataSet binding, UpdateGrouping and UpdateDetailGrids put off their
  /// work, and EndInit then fills the bound rows or updates the detail grids. Each paint empties
  /// and refills the lists of expander boxes, cell bounds and row bounds, and the mouse handlers
  /// search these lists to toggle detail grids, start or end an edit and choose error tool-tips, so
  /// they act on what was last painted. Each blinking error counts down twenty timer ticks, and one
  /// shared phase flag, flipped on every tick, drives the cues of all blinking cells.
  /// </summary>
  public class GridControl : Control, ISupportInitialize
  {
    private readonly MasterGrid m_grid;
    private readonly List<KeyValuePair<Rectangle, DataRow>> m_expanders = new List<KeyValuePair<Rectangle, DataRow>>();
    private readonly List<KeyValuePair<Rectangle, Cell>> m_cellBounds = new List<KeyValuePair<Rectangle, Cell>>();
    private readonly List<KeyValuePair<Rectangle, DataRow>> m_rowBounds = new List<KeyValuePair<Rectangle, DataRow>>();
    private readonly ToolTip m_toolTip = new ToolTip { ShowAlways = true };
    private string m_toolTipText;
    private readonly Timer m_blinkTimer = new Timer();
    // The cells whose error blinks, with the blink phases left; the cues are hidden in odd ones.
    private readonly Dictionary<Cell, int> m_blinks = new Dictionary<Cell, int>();
    private bool m_blinkOff;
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
      m_blinkTimer.Tick += this.Blink;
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
    private ErrorBlinkStyle m_errorBlinkStyle;
    // Never also stops the blinks already running.
    public ErrorBlinkStyle ErrorBlinkStyle
    {
      get { return m_errorBlinkStyle; }
      set
      {
        m_errorBlinkStyle = value;
        if( value != ErrorBlinkStyle.NeverBlink ) return;
        m_blinks.Clear();
        m_blinkTimer.Stop();
        this.Invalidate();
      }
    }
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
      m_rowBounds.Clear();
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
      foreach( Row header in grid == m_grid ? this.FixedHeaderRows.Concat( grid.HeaderRows ) : grid.HeaderRows )
        this.PaintHeaderRow( g, header, columns, x + 16, ref y );
      if( grid == m_grid && this.Groups.Count > 0 )
        this.PaintGroups( g, this.Groups, columns, x, ref y );
      else
        foreach( DataRow row in grid.DataRows )
        {
          // Painting stops at the control's bottom edge, and this stub has no scrolling, so rows
          // below it are never drawn or clickable, unlike Xceed's grid, which scrolls to them.
          if( y > this.Height ) return;
          this.PaintDataRow( g, row, columns, x, ref y );
        }
    }

    // The header rows in their order: column titles, the grouped columns, the filter row's combo
    // boxes placed over their columns; a spacer row only takes its height.
    private void PaintHeaderRow( Graphics g, Row row, Column[] columns, int x, ref int y )
    {
      Font font = row.Font ?? this.Font;
      int height = this.GetRowHeight( row, columns );
      int width = columns.Sum( c => c.Width );
      if( row is ColumnManagerRow )
      {
        int cx = x;
        foreach( Column column in columns )
        {
          g.FillRectangle( SystemBrushes.Control, cx, y, column.Width, height );
          g.DrawString( column.Title, font, SystemBrushes.ControlText, new RectangleF( cx, y + 2, column.Width, height ) );
          cx += column.Width;
        }
      }
      else if( row is GroupByRow )
      {
        g.FillRectangle( SystemBrushes.ControlDark, x, y, width, height );
        int cx = x + 4;
        foreach( Group group in this.GroupTemplates )
        {
          string title = this.Columns[ group.GroupBy ].Title;
          int titleWidth = TextRenderer.MeasureText( title, font ).Width + 4;
          g.FillRectangle( SystemBrushes.Control, cx, y + 3, titleWidth, height - 6 );
          g.DrawString( title, font, SystemBrushes.ControlText, cx + 2, y + ( height - font.Height ) / 2 );
          cx += titleWidth + 4;
        }
      }
      else if( row is FilterRow )
      {
        foreach( FilterCell cell in row.Cells )
        {
          int index = Array.IndexOf( columns, cell.ParentColumn );
          Control comboBox = cell.ComboBox;
          if( comboBox.Parent != this ) this.Controls.Add( comboBox );
          comboBox.Visible = index >= 0;
          Rectangle bounds = new Rectangle( x + columns.Take( Math.Max( 0, index ) ).Sum( c => c.Width ), y, cell.ParentColumn.Width, height );
          if( index >= 0 && comboBox.Bounds != bounds ) comboBox.Bounds = bounds;
        }
      }
      y += height;
    }

    // A row's height: its own (or the font's), grown to its cells' fitted viewers when its height
    // follows its content and to their editors when it fits its editors. It is kept as the row's.
    private int GetRowHeight( Row row, Column[] columns )
    {
      int height = row.Height > 0 ? row.Height : this.Font.Height + 4;
      DataRow dataRow = row as DataRow;
      if( dataRow == null ) return height;
      int fitted = height;
      foreach( Column column in columns )
      {
        Cell cell = dataRow.Cells[ column ];
        if( !cell.Visible ) continue;
        Viewers.CellViewerManager viewer = cell.CellViewerManager;
        if( viewer != null && dataRow.AutoHeightMode == AutoHeightMode.AllContent )
        {
          Image image = viewer.GetImage( cell.Value ) ?? Viewers.CellViewerManager.ToImage( cell.Value );
          int content = image == null ? height : ( viewer.ImageSize.IsEmpty ? image.Height : viewer.ImageSize.Height ) + 2;
          fitted = Math.Max( fitted, viewer.GetFittedHeight( cell, content ) );
        }
        if( cell.CellEditorManager != null && dataRow.FitHeightToEditors )
          fitted = Math.Max( fitted, cell.CellEditorManager.GetFittedHeight( cell, height ) );
      }
      return row.Height = fitted;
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
      if( !row.Visible ) return;
      int rowHeight = this.GetRowHeight( row, columns );
      Cell[] errors = row.Cells.Cast<Cell>().Where( c => c.ErrorDescription != null ).ToArray();
      m_rowBounds.Add( new KeyValuePair<Rectangle, DataRow>( new Rectangle( x, y, 16 + columns.Sum( c => c.Width ), rowHeight ), row ) );
      if( errors.Length > 0 && ( this.ErrorBehaviors & ErrorBehaviors.RowColor ) != 0 && !this.BlinkedOut( errors, ErrorBehaviors.RowBlink ) )
        g.FillRectangle( Brushes.MistyRose, x + 16, y, columns.Sum( c => c.Width ), rowHeight );
      if( row.RowSelector != null )
        row.RowSelector.Paint( new GridPaintEventArgs( g, new Rectangle( x, y, 14, rowHeight ) ) );
      if( errors.Length > 0 && ( this.ErrorBehaviors & ErrorBehaviors.RowSelectorIcon ) != 0 && !this.BlinkedOut( errors, ErrorBehaviors.RowSelectorBlink ) )
      {
        g.FillEllipse( Brushes.Red, x + 1, y + ( rowHeight - 13 ) / 2, 13, 13 );
        g.DrawString( "!", font, Brushes.White, x + 4, y + ( rowHeight - font.Height ) / 2 );
      }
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
        Cell cell = row.Cells[ column ];
        Rectangle bounds = new Rectangle( cx, y, column.Width, rowHeight );
        m_cellBounds.Add( new KeyValuePair<Rectangle, Cell>( bounds, cell ) );
        if( cell.Visible )
          this.PaintCell( g, cell, bounds );
        cx += column.Width;
      }
      using( Pen pen = new Pen( this.GridLineColor ) )
        g.DrawLine( pen, x + 16, y + rowHeight - 1, cx, y + rowHeight - 1 );
      y += rowHeight;
      foreach( DetailGrid detail in row.DetailGrids )
        if( !detail.Collapsed && detail.Visible )
          this.PaintGrid( g, detail, x + 20, ref y );
    }

    // A cell shows its viewer's control, given the cell's value and placed as the viewer says, or
    // its image (the value's or its viewer's) before its text.
    private void PaintCell( Graphics g, Cell cell, Rectangle bounds )
    {
      if( cell.ErrorDescription != null && ( this.ErrorBehaviors & ErrorBehaviors.CellColor ) != 0 && !this.BlinkedOut( new[] { cell }, ErrorBehaviors.CellBlink ) )
        g.FillRectangle( Brushes.MistyRose, bounds );
      if( cell.IsBeingEdited ) return;
      Viewers.CellViewerManager viewer = cell.CellViewerManager;
      if( viewer != null && viewer.TemplateControl != null )
      {
        viewer.SetControlValue( cell );
        viewer.TemplateControl.Bounds = viewer.GetControlBounds( cell, bounds );
        DrawControl( g, viewer.TemplateControl, viewer.TemplateControl.Location );
        return;
      }
      Image image = Viewers.CellViewerManager.ToImage( cell.Value );
      string text = image == null ? cell.GetText() : string.Empty;
      image = image ?? ( viewer == null ? null : viewer.GetImage( cell.Value ) );
      int tx = bounds.X;
      if( image != null )
      {
        Size size = viewer == null || viewer.ImageSize.IsEmpty ? image.Size : viewer.ImageSize;
        g.DrawImage( image, bounds.X + 1, bounds.Y + ( bounds.Height - size.Height ) / 2, size.Width, size.Height );
        tx += size.Width + 3;
      }
      g.DrawString( text, this.Font, SystemBrushes.WindowText, new RectangleF( tx, bounds.Y + ( bounds.Height - this.Font.Height ) / 2, bounds.Right - tx, bounds.Height ) );
    }

    // Draws a control and its children as they show, at a point of the grid.
    private static void DrawControl( Graphics g, Control control, Point at )
    {
      if( control.Width <= 0 || control.Height <= 0 ) return;
      using( Bitmap bitmap = new Bitmap( control.Width, control.Height ) )
      {
        control.DrawToBitmap( bitmap, new Rectangle( Point.Empty, control.Size ) );
        g.DrawImage( bitmap, at );
      }
      for( int i = control.Controls.Count - 1; i >= 0; i-- )
        if( control.Controls[ i ].Visible )
          DrawControl( g, control.Controls[ i ], new Point( at.X + control.Controls[ i ].Left, at.Y + control.Controls[ i ].Top ) );
    }

    // A new error blinks as the blink style says: always, only when it differs from the cell's
    // last one, or never; it blinks ten times at the blink rate.
    internal void OnErrorSet( Cell cell, bool different )
    {
      if( this.ErrorBlinkStyle == ErrorBlinkStyle.NeverBlink || ( this.ErrorBlinkStyle == ErrorBlinkStyle.BlinkIfDifferentError && !different ) ) return;
      m_blinks[ cell ] = 20;
      m_blinkTimer.Interval = this.ErrorBlinkRate;
      m_blinkTimer.Start();
    }

    private void Blink( object sender, EventArgs e )
    {
      m_blinkOff = !m_blinkOff;
      foreach( Cell cell in m_blinks.Keys.ToList() )
        if( --m_blinks[ cell ] == 0 ) m_blinks.Remove( cell );
      if( m_blinks.Count == 0 ) m_blinkTimer.Stop();
      this.Invalidate();
    }

    // Whether a cue of these cells' errors is hidden in this blink: when their cue blinks.
    private bool BlinkedOut( IEnumerable<Cell> cells, ErrorBehaviors blink )
    {
      return m_blinkOff && ( this.ErrorBehaviors & blink ) != 0 && cells.Any( c => m_blinks.ContainsKey( c ) );
    }

    // The error text shown over a point when the options ask for it: a cell's own, else its row's
    // errors over the row or over its row selector.
    private string GetErrorToolTip( Point location )
    {
      Cell cell = m_cellBounds.FirstOrDefault( c => c.Key.Contains( location ) ).Value;
      if( cell != null && cell.ErrorDescription != null && ( this.ErrorBehaviors & ErrorBehaviors.CellToolTip ) != 0 )
        return cell.ErrorDescription;
      KeyValuePair<Rectangle, DataRow> row = m_rowBounds.FirstOrDefault( r => r.Key.Contains( location ) );
      if( row.Value == null ) return null;
      string errors = string.Join( Environment.NewLine, row.Value.Cells.Cast<Cell>().Select( c => c.ErrorDescription ).Where( d => d != null ) );
      ErrorBehaviors toolTip = location.X < row.Key.X + 16 ? ErrorBehaviors.RowSelectorToolTip : ErrorBehaviors.RowToolTip;
      return errors.Length > 0 && ( this.ErrorBehaviors & toolTip ) != 0 ? errors : null;
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );
      string text = this.GetErrorToolTip( e.Location );
      if( text == m_toolTipText ) return;
      m_toolTipText = text;
      m_toolTip.SetToolTip( this, text );
    }

    // Ends the edit under way; it stays when the cell refuses the edited value.
    private void EndEdit( bool commit )
    {
      Control control = m_editedCell.CellEditorControl;
      m_editedCell.LeaveEdit( commit );
      if( m_editedCell.CellEditorControl != null ) return;
      bool focused = control.ContainsFocus;
      this.Controls.Remove( control );
      if( focused ) this.Focus();
      CellRow row = m_editedCell.ParentRow as CellRow;
      m_editedCell = null;
      if( !commit && row != null ) row.RaiseEditCanceled();
      this.Invalidate();
    }

    // A click on a cell ends the edit under way (keeping its value) and edits the clicked cell in
    // its editor's control, placed over the cell.
    private void EditCellAt( Point location )
    {
      KeyValuePair<Rectangle, Cell> hit = m_cellBounds.FirstOrDefault( c => c.Key.Contains( location ) );
      if( m_editedCell != null && m_editedCell != hit.Value )
        this.EndEdit( true );
      if( hit.Value == null || m_editedCell != null ) return;
      hit.Value.EnterEdit();
      if( hit.Value.CellEditorControl == null ) return;
      m_editedCell = hit.Value;
      m_editedCell.CellEditorControl.Bounds = m_editedCell.CellEditorManager.GetEditorBounds( m_editedCell, hit.Key );
      this.Controls.Add( m_editedCell.CellEditorControl );
      m_editedCell.CellEditorControl.Focus();
    }

    // Escape cancels the edit under way: the cell keeps its value and its row's edit is canceled.
    protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
    {
      if( keyData != Keys.Escape || m_editedCell == null ) return base.ProcessCmdKey( ref msg, keyData );
      this.EndEdit( false );
      return true;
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

    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        m_toolTip.Dispose();
        m_blinkTimer.Dispose();
      }
      base.Dispose( disposing );
    }
  }
}
