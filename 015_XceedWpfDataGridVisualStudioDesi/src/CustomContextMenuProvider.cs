/*
 * Adds two entries to the designer's right-click menu for the primary selection: one opens a
 * configuration dialog and one opens an about dialog. The constructor creates both actions, hooks
 * up their Execute handlers, gives each an icon and adds them to Items, configure first.
 */
using System;
using Microsoft.Windows.Design.Extensibility;
using Microsoft.Windows.Design.Interaction;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public class CustomContextMenuProvider : PrimarySelectionContextMenuProvider
  {
    /// <summary>
    /// Base pack URI of the design assembly. Each icon URI adds ";component/" and a resource path
    /// to it, so this assembly identity must match the loaded assembly or the images will not
    /// resolve.
    /// </summary>
    const string CurrentAssemblyPackUri = "pack://application:,,,/Xceed.Wpf.DataGrid.v7.3.VisualStudio.Design,Version=7.3.26614.9278,PublicKeyToken=ba83ff368b7563c6";

    private MenuAction m_aboutMenuAction;
    private MenuAction m_configureGridMenuAction;

    public CustomContextMenuProvider()
    {
      m_configureGridMenuAction = new MenuAction( "Co&nfigure..." );
      m_configureGridMenuAction.Execute += new EventHandler<MenuActionEventArgs>( m_configureGridMenuAction_Execute );
      m_configureGridMenuAction.ImageUri = new Uri( CustomContextMenuProvider.CurrentAssemblyPackUri + ";component/Resources/ConfigureGrid.png" );
      this.Items.Add( m_configureGridMenuAction );

      m_aboutMenuAction = new MenuAction( "&About Xceed DataGrid for WPF..." );
      m_aboutMenuAction.Execute += new EventHandler<MenuActionEventArgs>( m_aboutMenuAction_Execute );
      m_aboutMenuAction.ImageUri = new Uri( CustomContextMenuProvider.CurrentAssemblyPackUri + ";component/Resources/About.bmp" );
      this.Items.Add( m_aboutMenuAction );
    }

    void m_configureGridMenuAction_Execute( object sender, MenuActionEventArgs e )
    {
      // Passes the designer context and the selected item, so the dialog works on the grid that
      // was right-clicked. ShowDialog blocks until the dialog closes.
      ConfigurationWindow configurationWindow = new ConfigurationWindow( e.Context, e.Selection.PrimarySelection );
      configurationWindow.ShowDialog();
    }

    void m_aboutMenuAction_Execute( object sender, MenuActionEventArgs e )
    {
      AboutWindow aboutWindow = new AboutWindow();
      aboutWindow.ShowDialog();
    }
  }
}
