/*
 * Lists the entries of a Zip archive as a workflow step. Execute checks the license and asks
 * QuickZip.GetZipContents for the items matching FileName, Recursive and FileFilters. It then
 * stores the array in the Items dependency property, where it can be read after the activity
 * closes.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Drawing;

using Xceed.Utils.Licensing;
using Xceed.Utils.Exceptions;
using Xceed.Zip;

namespace Xceed.Wf.Zip
{
  [Description( "Enables listing the items contained in a Zip archive." )]
  [Designer( typeof( ZipGetContentsQuickActivityDesigner ), typeof( IDesigner ) )]
  [ToolboxBitmap( typeof( ZipGetContentsQuickActivity ), "Xceed.Wf.Zip.gif" )]
  public class ZipGetContentsQuickActivity : AbstractQuickActivity
  {
    public ZipGetContentsQuickActivity()
      : base()
    {
    }

    public static DependencyProperty ItemsProperty = DependencyProperty.Register( "Items", typeof( Xceed.Zip.QuickZipItem[] ), typeof( ZipGetContentsQuickActivity ) );
    [Category( "Read Only" )]
    [Browsable( true )]
    [Description( "The list of items contained in the Zip archive." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [ReadOnly( true )]
    public Xceed.Zip.QuickZipItem[] Items
    {
      get
      {
        return ( Xceed.Zip.QuickZipItem[] )GetValue( ItemsProperty );
      }
    }

    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      Licenser.VerifyLicense();

      // FileFilters is passed as it is; unlike the decompress activity, no "*.*" default is
      // substituted here.
      Xceed.Zip.QuickZipItem[] items = QuickZip.GetZipContents( this.FileName, base.Recursive, base.FileFilters );
      SetValue( ItemsProperty, items );

      return ActivityExecutionStatus.Closed;
    }
  }
}
