using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Grid.Samples;

namespace Xceed.Grid.Samples.Tests
{
  // Drives a sample's grid as a user does: the sample shown in 019's start-up form, clicks on
  // cells where the grid painted them, the mouse over a cell, and keys.
  static class GridUser
  {
    const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

    // Showing the form runs the sample's Load; the grid is painted at the given height.
    public static Form Show( Control sample, int height, out GridControl grid )
    {
      sample.Height = height;
      Form form = XceedUnifiedLook.GetStartUpForm( sample, sample.Name );
      form.Show();
      grid = ( GridControl )sample.GetType().GetField( "gridControl1", Hidden ).GetValue( sample );
      Paint( grid );
      return form;
    }

    public static void Paint( GridControl grid )
    {
      using( Bitmap bitmap = new Bitmap( grid.Width, grid.Height ) )
        grid.DrawToBitmap( bitmap, grid.ClientRectangle );
    }

    static Point At( GridControl grid, Cell cell )
    {
      Paint( grid );
      List<KeyValuePair<Rectangle, Cell>> cells = ( List<KeyValuePair<Rectangle, Cell>> )typeof( GridControl ).GetField( "m_cellBounds", Hidden ).GetValue( grid );
      Rectangle bounds = cells.Single( c => c.Value == cell ).Key;
      return new Point( bounds.X + 2, bounds.Y + 2 );
    }

    public static void Click( GridControl grid, Cell cell )
    {
      Point at = At( grid, cell );
      typeof( Control ).GetMethod( "OnMouseDown", Hidden ).Invoke( grid, new object[] { new MouseEventArgs( MouseButtons.Left, 1, at.X, at.Y, 0 ) } );
    }

    // The tool-tip the grid shows with the mouse over the cell.
    public static string Hover( GridControl grid, Cell cell )
    {
      Point at = At( grid, cell );
      typeof( Control ).GetMethod( "OnMouseMove", Hidden ).Invoke( grid, new object[] { new MouseEventArgs( MouseButtons.None, 0, at.X, at.Y, 0 ) } );
      return ( ( ToolTip )typeof( GridControl ).GetField( "m_toolTip", Hidden ).GetValue( grid ) ).GetToolTip( grid );
    }

    public static void Press( GridControl grid, Keys key )
    {
      typeof( GridControl ).GetMethod( "ProcessCmdKey", Hidden ).Invoke( grid, new object[] { new Message(), key } );
    }
  }
}
