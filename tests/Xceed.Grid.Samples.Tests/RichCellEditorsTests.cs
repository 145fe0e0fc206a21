/*
 * Drives two rows of the rich-cell-editor sample. The option picker is edited in code after
 * calling the private Load handler, and the calculator is clicked on a shown form through
 * GridUser. EditorCell finds the single row whose Description matches and returns its Editors
 * cell. Single throws if no row, or more than one row, matches.
 */
extern alias RichCellEditors;

using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Samples.SampleData;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class RichCellEditorsTests
  {
    static Cell EditorCell( string description )
    {
      Control sample = RichCellEditors::Xceed.Grid.Samples.DemoStarter.GetDemoControl( DataProvider.GetNorthwindDataSet() );
      sample.GetType().GetMethod( "RichCellEditors_Load", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( sample, new object[] { sample, EventArgs.Empty } );
      GridControl grid = ( GridControl )sample.GetType().GetField( "gridControl1", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( sample );
      // Equals is called on the description argument, so a row whose Description is null simply
      // does not match.
      DataRow row = grid.DataRows.Cast<DataRow>().Single( r => description.Equals( r.Cells[ "Description" ].Value ) );
      return row.Cells[ "Editors" ];
    }

    [Fact]
    public void OptionPicker_CheckedDaysBecomeTheCellValue()
    {
      Cell cell = EditorCell( "Option picker" );
      cell.EnterEdit();
      // Entering edit creates the text-box editor whose drop-down panel holds one check box per
      // day and a NoneButton.
      WinPanel days = ( WinPanel )( ( WinTextBox )cell.CellEditorControl ).DropDownControl;

      days.Controls.OfType<WinCheckBox>().Single( c => c.Text == "Monday" ).Checked = true;
      days.Controls.OfType<WinCheckBox>().Single( c => c.Text == "Wednesday" ).Checked = true;
      // Passing true commits the checked days to the cell. As the assertion shows, the value lists
      // the later day first.
      cell.LeaveEdit( true );

      Assert.Equal( "Wed, Mon", cell.Value );
      Assert.True( days.Controls.OfType<WinButton>().Single( b => b.Name == "NoneButton" ).Enabled );
    }

    [Fact]
    public void Calculator_EditsTheCellsNumber_ViewersShowTheirValues()
    {
      GridControl grid;
      using( GridUser.Show( RichCellEditors::Xceed.Grid.Samples.DemoStarter.GetDemoControl( DataProvider.GetNorthwindDataSet() ), 1000, out grid ) )
      {
        Cell cell = grid.DataRows.Cast<DataRow>().Single( r => "Calculator".Equals( r.Cells[ "Description" ].Value ) ).Cells[ "Editors" ];
        GridUser.Click( grid, cell );
        WinCalculator calculator = ( WinCalculator )cell.CellEditorControl;
        // Every key in the calculator's single layout panel must end within the calculator's
        // width, so no key is cut off.
        Assert.All( calculator.Controls.OfType<TableLayoutPanel>().Single().Controls.Cast<Control>(), key => Assert.InRange( key.Right, 0, calculator.Width ) );

        // The keys add one to the number the calculator holds. Clicking another cell then ends the
        // edit and stores the result, and the repaint lets the viewers pick it up.
        calculator.Press( '+' );
        calculator.Press( '1' );
        calculator.Press( '=' );
        GridUser.Click( grid, cell.ParentRow.Cells[ "Description" ] );
        GridUser.Paint( grid );

        Assert.Equal( 26.75, cell.Value );
        Assert.Equal( 26.75, ( ( WinCalculator )cell.CellViewerManager.TemplateControl ).GetValue( typeof( double ) ) );
        // The remaining checks cover the viewers: the calculator viewer shows the stored number,
        // the row is 150 high, the check-list row's GridControl viewer is bound to that cell's
        // value, and the Editors column width stays between 150 and 200.
        Assert.Equal( 150, cell.ParentRow.Height );
        Cell checkList = grid.DataRows.Cast<DataRow>().Single( r => "GridControl".Equals( r.Cells[ "Description" ].Value ) ).Cells[ "Editors" ];
        Assert.Same( checkList.Value, ( ( GridControl )checkList.CellViewerManager.TemplateControl ).DataSource );
        Assert.InRange( grid.Columns[ "Editors" ].Width, 150, 200 );
      }
    }
  }
}
