/*
 * Runs the rich cell editors demo either as a standalone application or as a control built on a
 * Northwind dataset the caller passes in.
 */
using System.Data;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
    public class DemoStarter
    {
        static public void StartDemo()
        {
            Form form = XceedUnifiedLook.GetStartUpForm( new RichCellEditors(), "Rich cell editors" );
            // Blocks until the start-up form closes.
            Application.Run( form );
        }

        static public Control GetDemoControl( System.Data.DataSet northWindDataSet )
        {
            return new RichCellEditors( northWindDataSet );
        }
    }
}
