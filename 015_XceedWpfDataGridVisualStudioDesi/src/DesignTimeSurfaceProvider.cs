/*
 * Adorns each grid the policy reports with two full-size layers: an empty background control and
 * the configuration surface, which is drawn at 0.7 opacity. Each instance listens on the shared
 * ISelectedModelItemChanged service and raises its surface to full opacity only when the reported
 * selection is its own grid. Deactivate removes the subscription and drops the layers and
 * references.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Policies;
using Microsoft.Windows.Design.Features;
using Microsoft11 = Microsoft.Windows.Design;
using Microsoft.Windows.Design.Services;

using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  [FeatureConnector( typeof( DesignTimeSurfaceConnector ) )]
  [UsesItemPolicy(typeof(DesignTimeSurfacePolicy))]
  public class DesignTimeSurfaceProvider : AdornerProvider
  {
    /// <summary>
    /// Reused across activations; Deactivate empties its children.
    /// </summary>
    private AdornerPanel m_adornerPanel = new AdornerPanel();
    private ModelItem m_modelItem;
    private DesignTimeSurfaceControl m_surface;
    private EventHandler<SelectedModelItemChangedEventArgs> m_selectedModelItemChangedHandler;
    /// <summary>
    /// Opacity of the surface whenever its grid is not the reported selection.
    /// </summary>
    readonly static double UnselectedOpacity = 0.7;

    protected override void Activate( ModelItem item )
    {
      base.Activate( item );

      this.m_surface = new DesignTimeSurfaceControl ( this.Context, item );
      this.m_surface.Opacity = UnselectedOpacity;
     
      DesignTimeSurfaceBackgroundControl dcsControl = new DesignTimeSurfaceBackgroundControl();

      AdornerPlacementCollection placement = new AdornerPlacementCollection();
      // Size factor 1 with zero offset makes each layer exactly as high and wide as the grid;
      // position factor 0 with zero offset pins it to the grid's top-left corner.
      placement.SizeRelativeToContentHeight( 1, 0 );
      placement.SizeRelativeToContentWidth( 1, 0 );
      placement.PositionRelativeToContentHeight( 0, 0 );
      placement.PositionRelativeToContentWidth( 0, 0 );

      AdornerPanel.SetPlacements( dcsControl, placement );
      AdornerPanel.SetPlacements( m_surface, placement );
      
      AdornerPanel.SetHorizontalStretch( dcsControl, AdornerStretch.Fill );
      AdornerPanel.SetVerticalStretch( dcsControl, AdornerStretch.Fill );
      AdornerPanel.SetHorizontalStretch( m_surface, AdornerStretch.Fill );
      AdornerPanel.SetVerticalStretch( m_surface, AdornerStretch.Fill );

      // Insertion order sets stacking: the background below, the surface on top.
      this.m_adornerPanel.Children.Add( dcsControl );
      this.m_adornerPanel.Children.Add( m_surface );

      this.Adorners.Add( m_adornerPanel );

      m_modelItem = item;

      // GetRequiredService fails activation if the connector has not published the service.
      ISelectedModelItemChanged selectedModelItemChanged = this.Context.Services.GetRequiredService<ISelectedModelItemChanged>();
      m_selectedModelItemChangedHandler = new EventHandler<SelectedModelItemChangedEventArgs>( OnSelectedModelItemChanged );
      selectedModelItemChanged.SelectedModelItemChanged += m_selectedModelItemChangedHandler;
    }

    protected override void Deactivate()
    {
      base.Deactivate();

      // GetService tolerates a missing service during teardown, unlike activation.
      ISelectedModelItemChanged selectedModelItemChanged = this.Context.Services.GetService<ISelectedModelItemChanged>();
      if( selectedModelItemChanged != null )
      {
        selectedModelItemChanged.SelectedModelItemChanged -= m_selectedModelItemChangedHandler;
      }
      m_selectedModelItemChangedHandler = null;
      
      this.m_adornerPanel.Children.Clear();

      m_surface = null;
      m_modelItem = null;
    }

     void OnSelectedModelItemChanged( object sender, SelectedModelItemChangedEventArgs e )
    {
      if( m_surface != null )
      {
        // Reference comparison with this grid's model item; a null or other selection dims the
        // surface again.
        if( e.SelectedModelItem == this.m_modelItem )
        {
          this.m_surface.Opacity = 1.0;
        }
        else
        {
          m_surface.Opacity = UnselectedOpacity;
        }
      }
    }
  }
}
