using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Editors;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The samples' start-up form: a window titled after the sample with the sample filling it.
  /// </summary>
  public class XceedUnifiedLook
  {
    public static Form GetStartUpForm( Control sample, string title )
    {
      Form form = new Form();
      form.Text = title;
      form.ClientSize = sample.Size;
      sample.Dock = DockStyle.Fill;
      form.Controls.Add( sample );
      return form;
    }
  }

  /// <summary>
  /// Group box of a sample's options.
  /// </summary>
  public class XceedGroupBox : GroupBox
  {
  }

  /// <summary>
  /// Band holding a sample's options.
  /// </summary>
  public class XceedOptionsContainer : Panel
  {
  }

  /// <summary>
  /// Panel holding a sample's grid; gives grids and combo boxes the samples' common look.
  /// </summary>
  public class XceedGridContainer : Panel
  {
    public XceedGridContainer()
    {
      this.Padding = new Padding( 2 );
    }

    public static void SetGridStyle( GridControl grid )
    {
      grid.GridLineColor = SystemColors.ControlDark;
    }

    public static void SetGridStyle( DetailGrid grid )
    {
      grid.TopMargin.Height = 2;
      grid.BottomMargin.Height = 2;
    }

    public static void SetWinComboBoxStyle( WinComboBox comboBox )
    {
      comboBox.BackColor = SystemColors.Window;
    }
  }
}
