/*
 * Tracks the DataGridControl model items whose views sit under the current designer view's root;
 * these are the items the surface provider adorns. It also forwards grid selection changes to the
 * shared ISelectedModelItemChanged service. Activation subscribes to designer-view and selection
 * changes. Each designer view gets a LayoutUpdated handler that rescans the model and reports
 * added and removed grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Xceed.Wpf.DataGrid;
using Designer = Microsoft.Windows.Design;
using Interaction = Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Services;
using Microsoft.Windows.Design.Policies;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public class DesignTimeSurfacePolicy : ItemPolicy
  {
    /// <summary>
    /// Grids currently reported to the designer; each layout pass's scan is diffed against this
    /// list.
    /// </summary>
    private readonly List<ModelItem> m_items = new List<ModelItem>();

    public override IEnumerable<ModelItem> PolicyItems
    {
      get
      {
        return m_items;
      }
    }

    protected override void OnActivated()
    {
      // Delegates are stored so OnDeactivated can unsubscribe the same instances.
      m_currentDesignerViewHandler = new Designer.SubscribeContextCallback<Designer.Interaction.CurrentDesignerView>( OnCurrentDesignerViewChanged );
      m_currentSelectionHandler = new Designer.SubscribeContextCallback<Designer.Interaction.Selection>( OnSelectionChanged );

      Context.Items.Subscribe<Interaction.CurrentDesignerView>( m_currentDesignerViewHandler );
      Context.Items.Subscribe<Interaction.Selection>( m_currentSelectionHandler );
    }

    protected override void OnDeactivated()
    {
      // Detaching from the view first stops layout passes from rescanning after deactivation.
      if( m_layoutUpdatedHandler != null && m_currentDesignerView != null )
      {
        m_currentDesignerView.LayoutUpdated -= m_layoutUpdatedHandler;
        m_currentDesignerView = null;
      }

      if( m_currentDesignerViewHandler != null )
      {
        Context.Items.Unsubscribe( m_currentDesignerViewHandler );
        m_currentDesignerViewHandler = null;
      }

      if( m_currentSelectionHandler != null )
      {
        Context.Items.Unsubscribe<Interaction.Selection>( m_currentSelectionHandler );
        m_currentSelectionHandler = null;
        // Clearing this means a non-grid selection after reactivation raises no event.
        m_selectedDataGridModelItem = null;
      }


      base.OnDeactivated();
    }

    void OnCurrentDesignerViewChanged( Microsoft.Windows.Design.Interaction.CurrentDesignerView view )
    {
      // Move the single handler off the old view so only the current view triggers rescans.
      if( m_layoutUpdatedHandler != null && m_currentDesignerView != null )
      {
        m_currentDesignerView.LayoutUpdated -= m_layoutUpdatedHandler;
      }

      m_currentDesignerView = view.View;

      if( m_currentDesignerView != null )
      {
        // The handler is created once and reused across views.
        if( m_layoutUpdatedHandler == null )
        {
          m_layoutUpdatedHandler = new EventHandler( OnLayoutUpdated );
        }

        m_currentDesignerView.LayoutUpdated += m_layoutUpdatedHandler;
      }
    }

    void OnSelectionChanged( Interaction.Selection selection )
    {
      ModelItem primarySelection = selection.PrimarySelection;
      // ItemType must equal DataGridControl exactly; derived grid types count as non-grid
      // selections.
      if( primarySelection != null && primarySelection.ItemType == typeof( DataGridControl ) )
      {
        m_currentDesignerView.Context.Services.GetRequiredService<ISelectedModelItemChanged>().InvokeSelectedModelItemChanged( new SelectedModelItemChangedEventArgs( primarySelection ) );
        m_selectedDataGridModelItem = primarySelection;
      }
      else
      {
        // Only a change away from a grid is reported, carrying the new primary selection, possibly
        // null, so every overlay returns to the unselected opacity; further non-grid selections
        // raise nothing.
        if( m_selectedDataGridModelItem != null )
        {
          m_currentDesignerView.Context.Services.GetRequiredService<ISelectedModelItemChanged>().InvokeSelectedModelItemChanged( new SelectedModelItemChangedEventArgs( primarySelection ) );
          m_selectedDataGridModelItem = null;
        }
      }
    }

    void OnLayoutUpdated( object sender, EventArgs e )
    {
      ModelService modelService = Context.Services.GetService<ModelService>();
      if( modelService == null )
        return;

      // Scans every DataGridControl in the model and keeps those inside the current view; e.g.
      // visible grids A,B with m_items = B,C gives newItems A and removed C.
      List<ModelItem> oldItems = modelService.Find( null, typeof( DataGridControl ) ).Where( item => IsInView( item.View ) ).ToList();
      List<ModelItem> newItems = oldItems.Except( m_items ).ToList();
      List<ModelItem> oldItemsToRemove = m_items.Except( oldItems ).ToList();

      // Unchanged sets raise nothing, which keeps frequent layout passes cheap.
      if( newItems.Count == 0 && oldItemsToRemove.Count == 0 )
        return;

      foreach( ModelItem oldItem in oldItemsToRemove )
      {
        m_items.Remove( oldItem );
      }

      m_items.AddRange( newItems );
      this.OnPolicyItemsChanged( new PolicyItemsChangedEventArgs( this, newItems, oldItemsToRemove ) );
    }

    private bool IsInView( ViewItem viewItem )
    {
      if( m_currentDesignerView == null )
        return false;

      ViewItem rootItem = m_currentDesignerView.RootView;
      if( rootItem == null )
        return false;

      // Walks visual parents starting from the item's parent; the root itself, or an item with no
      // view, is not counted as in view.
      while( viewItem != null )
      {
        viewItem = viewItem.VisualParent;

        if( viewItem == rootItem )
          return true;
      }

      return false;
    }

    ModelItem m_selectedDataGridModelItem;
    Designer.SubscribeContextCallback<Designer.Interaction.CurrentDesignerView> m_currentDesignerViewHandler;
    Designer.SubscribeContextCallback<Designer.Interaction.Selection> m_currentSelectionHandler;
    EventHandler m_layoutUpdatedHandler;
    Designer.Interaction.DesignerView m_currentDesignerView;
  }
}
