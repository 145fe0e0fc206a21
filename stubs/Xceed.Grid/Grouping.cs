/*
 * STAND-IN for the maker's grid grouping, summaries and error display (Xceed.Grid): group templates
 * split the master grid's data rows by the values of a column, level by level, in ascending order;
 * summary rows in a group's footer compute their statistic over the group's data rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Xceed.Grid
{
  [Flags]
  public enum ErrorBehaviors
  {
    None = 0,
    CellColor = 1,
    CellToolTip = 2,
    CellBlink = 4,
    RowColor = 8,
    RowToolTip = 16,
    RowBlink = 32,
    RowSelectorIcon = 64,
    RowSelectorToolTip = 128,
    RowSelectorBlink = 256,
    Default = CellColor | CellToolTip | CellBlink | RowSelectorIcon | RowSelectorToolTip | RowSelectorBlink
  }

  public enum ErrorBlinkStyle { BlinkIfDifferentError, AlwaysBlink, NeverBlink }
  public enum VerticalAlignment { Top, Center, Bottom }
  public enum StatFunction { None, Count, Sum, Minimum, Maximum, Average }
  public enum TitlePosition { None, Left, Right }

  public class Group
  {
    public Group() { }
    public Group( string groupBy ) { this.GroupBy = groupBy; }

    public string GroupBy { get; set; }
    public RowList FooterRows { get; } = new RowList( null );
    public GroupList Groups { get; } = new GroupList( null );
    public Group ParentGroup { get; private set; }
    // The value the group's data rows share in the GroupBy column.
    public object Key { get; private set; }
    public Reporting.GroupReportStyle ReportStyle { get; private set; } = new Reporting.GroupReportStyle();
    public void ResetReportStyle() { this.ReportStyle = new Reporting.GroupReportStyle(); }
    internal List<DataRow> DataRows { get; } = new List<DataRow>();

    // Makes this template's group for one key; summary footers copy the template's settings.
    internal Group CreateInstance( Group parent, object key, IEnumerable<DataRow> rows )
    {
      Group group = new Group( this.GroupBy );
      group.ParentGroup = parent;
      group.Key = key;
      group.DataRows.AddRange( rows );
      foreach( Row row in this.FooterRows )
      {
        SummaryRow template = row as SummaryRow;
        if( template == null || template.ParentGrid == null ) continue;
        SummaryRow footer = new SummaryRow();
        footer.ParentGrid = template.ParentGrid;
        footer.ParentGroup = group;
        foreach( Column column in template.ParentGrid.Columns )
        {
          SummaryCell from = ( SummaryCell )template.Cells[ column ];
          SummaryCell to = ( SummaryCell )footer.Cells[ column ];
          to.StatFunction = from.StatFunction;
          to.TitlePosition = from.TitlePosition;
          to.TitleFormat = from.TitleFormat;
        }
        group.FooterRows.Add( footer );
      }
      return group;
    }
  }

  public class GroupList : IEnumerable
  {
    private readonly Grid m_grid;
    private readonly List<Group> m_groups = new List<Group>();
    internal GroupList( Grid grid ) { m_grid = grid; }

    public Group this[ int index ] { get { return m_groups[ index ]; } }
    public int Count { get { return m_groups.Count; } }

    // A group template added to a grid gives its footer rows that grid's columns.
    public void Add( Group group )
    {
      if( m_grid != null )
        foreach( Row row in group.FooterRows )
          if( row.ParentGrid == null ) row.ParentGrid = m_grid;
      m_groups.Add( group );
    }

    public void Clear() { m_groups.Clear(); }
    public IEnumerator GetEnumerator() { return m_groups.GetEnumerator(); }
  }

  public class SummaryRow : Row
  {
    public Group ParentGroup { get; internal set; }
    protected internal override Cell CreateCell( Column column ) { return new SummaryCell( this, column ); }
  }

  public class SummaryCell : Cell
  {
    internal SummaryCell( Row row, Column column ) : base( row, column ) { }

    public StatFunction StatFunction { get; set; }
    public TitlePosition TitlePosition { get; set; }
    public string TitleFormat { get; set; }

    // The statistic over the data rows of the footer's group (or of the whole grid).
    public object StatResult
    {
      get
      {
        if( this.StatFunction == StatFunction.None ) return null;
        SummaryRow row = ( SummaryRow )this.ParentRow;
        IEnumerable<DataRow> rows = row.ParentGroup != null ? row.ParentGroup.DataRows : row.ParentGrid.DataRows.Cast<DataRow>();
        object[] values = rows.Select( r => r.Cells[ this.ParentColumn ].Value ).Where( v => v != null && v != DBNull.Value ).ToArray();
        if( this.StatFunction == StatFunction.Count ) return values.Length;
        if( values.Length == 0 ) return null;
        decimal[] numbers = values.Select( v => Convert.ToDecimal( v, CultureInfo.InvariantCulture ) ).ToArray();
        switch( this.StatFunction )
        {
          case StatFunction.Sum: return numbers.Sum();
          case StatFunction.Minimum: return numbers.Min();
          case StatFunction.Maximum: return numbers.Max();
          default: return numbers.Average();
        }
      }
    }

    internal string GetText()
    {
      object result = this.StatResult;
      if( result == null ) return string.Empty;
      string value = this.ParentColumn.GetText( result );
      string title = this.TitleFormat ?? string.Empty;
      if( this.TitlePosition == TitlePosition.Left ) return title + " " + value;
      if( this.TitlePosition == TitlePosition.Right ) return value + " " + title;
      return value;
    }
  }
}

namespace Xceed.Grid.Collections
{
  public class ReadOnlyDataRowList : IEnumerable
  {
    private readonly List<DataRow> m_rows;
    internal ReadOnlyDataRowList( IEnumerable<DataRow> rows ) { m_rows = rows.ToList(); }
    public DataRow this[ int index ] { get { return m_rows[ index ]; } }
    public int Count { get { return m_rows.Count; } }
    public IEnumerator GetEnumerator() { return m_rows.GetEnumerator(); }
  }
}
