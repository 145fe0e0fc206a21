/*
 * Lists the surface configurations of the edited grid's view for the configuration dialog: one
 * item per view property whose type is a SurfaceConfiguration. SaveModifications, called by
 * DataGridConfigurationData.CommitCache, replaces each modified one on the view model item with a
 * new configuration of the chosen type, in its own undo scope.
 */
using System.ComponentModel;
using Microsoft.Windows.Design.Model;
using Xceed.Wpf.DataGrid.Views.Surfaces;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public class SurfaceConfigurationsManager
  {
    public SurfaceConfigurationsManager( DataGridConfigurationData configurationData )
    {
      m_configurationData = configurationData;
    }

    /// <summary>
    /// Read from the view model item on first access; a grid without a view gives an empty list.
    /// </summary>
    public BindingList<SurfaceConfigurationItem> SurfaceConfigurationItems
    {
      get
      {
        if( m_surfaceConfigurationItems == null )
        {
          m_surfaceConfigurationItems = new BindingList<SurfaceConfigurationItem>();

          ModelItem viewMI = m_configurationData.ViewManager.GetViewModelItem( false );
          if( viewMI != null )
          {
            foreach( ModelProperty property in viewMI.Properties )
            {
              if( !typeof( SurfaceConfiguration ).IsAssignableFrom( property.PropertyType ) )
                continue;

              ModelItem value = property.Value;
              m_surfaceConfigurationItems.Add( new SurfaceConfigurationItem( property.Name, ( value != null ) ? value.ItemType : null ) );
            }
          }
        }

        return m_surfaceConfigurationItems;
      }
    }

    public void SaveModifications()
    {
      // Nothing was read, so nothing was edited.
      if( m_surfaceConfigurationItems == null )
        return;

      ModelItem viewMI = m_configurationData.ViewManager.GetViewModelItem( false );
      if( viewMI == null )
        return;

      foreach( SurfaceConfigurationItem item in m_surfaceConfigurationItems )
      {
        if( !item.IsModified )
          continue;

        ModelProperty property = viewMI.Properties[ item.PropertyName ];
        if( property != null )
        {
          using( ModelEditingScope edit = viewMI.BeginEdit( "Modify " + item.PropertyName ) )
          {
            if( item.SurfaceConfigurationType == null )
              property.ClearValue();
            else
              property.SetValue( ModelFactory.CreateItem( m_configurationData.EditingContext, item.SurfaceConfigurationType ) );

            edit.Complete();
          }
        }

        item.AcceptChanges();
      }
    }

    private DataGridConfigurationData m_configurationData;
    private BindingList<SurfaceConfigurationItem> m_surfaceConfigurationItems;
  }
}
