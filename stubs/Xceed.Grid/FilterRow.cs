/*
 * STAND-IN for the maker's filter row (Xceed.Grid.FilterRow): one filter cell per column holding
 * a combo box of "(Any)" and the column's distinct values; applying the filters hides the data
 * rows whose values differ from a chosen filter value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Xceed.Grid
{
  public class FilterCell : Cell
  {
    public const string Any = "(Any)";

    internal FilterCell( Row row, Column column ) : base( row, column )
    {
      this.CellEditorManager = new Editors.CellEditorManager();
      Xceed.Editors.WinComboBox comboBox = new Xceed.Editors.WinComboBox();
      comboBox.Items.Add( Any );
      comboBox.SelectedIndex = 0;
      comboBox.SelectedIndexChanged += ( s, e ) => ( ( FilterRow )this.ParentRow ).ApplyFilters();
      this.CellEditorManager.SetTemplate( comboBox );
    }

    public Image AnyImage { get; set; }
    internal Xceed.Editors.WinComboBox ComboBox { get { return ( Xceed.Editors.WinComboBox )this.CellEditorManager.TemplateControl; } }

    // The chosen filter text, or null for "(Any)".
    internal string Filter { get { return this.ComboBox.SelectedIndex > 0 ? ( string )this.ComboBox.Items[ this.ComboBox.SelectedIndex ] : null; } }

    // Refills the list with the column's distinct values, keeping the chosen one when it still exists.
    public void FillFilterList()
    {
      string filter = this.Filter;
      Xceed.Editors.WinComboBox comboBox = this.ComboBox;
      comboBox.Items.Clear();
      comboBox.Items.Add( Any );
      foreach( string text in this.ParentRow.ParentGrid.DataRows.Cast<DataRow>()
        .Select( r => this.ParentColumn.GetText( r.Cells[ this.ParentColumn ].Value ) ).Distinct().OrderBy( t => t ) )
        comboBox.Items.Add( text );
      int index = filter == null ? 0 : comboBox.Items.IndexOf( filter );
      comboBox.SelectedIndex = Math.Max( 0, index );
    }
  }

  public class FilterRow : Row
  {
    protected internal override Cell CreateCell( Column column ) { return new FilterCell( this, column ); }

    public void FillFilters()
    {
      foreach( FilterCell cell in this.Cells )
        cell.FillFilterList();
    }

    public void ApplyFilters()
    {
      if( this.ParentGrid == null ) return;
      foreach( DataRow row in this.ParentGrid.DataRows )
      {
        row.Visible = true;
        foreach( FilterCell cell in this.Cells )
          if( cell.Filter != null && cell.ParentColumn.GetText( row.Cells[ cell.ParentColumn ].Value ) != cell.Filter )
            row.Visible = false;
      }
      this.ParentGrid.Invalidate();
    }
  }
}
