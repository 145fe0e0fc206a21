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

    public event InitializingDetailGridEventHandler InitializingDetailGrid;

    internal void RaiseInitializingDetailGrid( DetailGrid grid )
    {
      if( this.InitializingDetailGrid != null )
        this.InitializingDetailGrid( this, new InitializingDetailGridEventArgs( grid ) );
    }

    public void SetDataBinding( System.Data.DataSet dataSet, string dataMember )
    {
      m_grid.SetDataBinding( dataSet, dataMember );
      if( !this.Initializing )
        this.FillBoundRows();
    }

    private void FillBoundRows()
    {
      if( m_grid.DataSource == null ) return;
      this.DataRows.Clear();
      m_grid.AddBoundRows( Grid.GetBoundTable( m_grid.DataSource, m_grid.DataMember ).Rows.Cast<System.Data.DataRow>() );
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
      foreach( DataRow row in grid.DataRows )
      {
        if( y > this.Height ) return;
        if( !row.Visible ) continue;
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
          Image image = value as Image;
          if( image != null )
            g.DrawImage( image, cx, y + 1 );
          else
            g.DrawString( column.GetText( value ), font, SystemBrushes.WindowText, new RectangleF( cx, y + 2, column.Width, rowHeight ) );
          cx += column.Width;
        }
        using( Pen pen = new Pen( this.GridLineColor ) )
          g.DrawLine( pen, x + 16, y + rowHeight - 1, cx, y + rowHeight - 1 );
        y += rowHeight;
        foreach( DetailGrid detail in row.DetailGrids )
          if( !detail.Collapsed && detail.Visible )
            this.PaintGrid( g, detail, x + 20, ref y );
      }
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );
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
