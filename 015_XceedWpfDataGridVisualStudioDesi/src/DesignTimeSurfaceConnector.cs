/*
 * Publishes itself as the design context's ISelectedModelItemChanged service, so the policy can
 * raise selection changes and every surface provider listens to one shared event.
 */
using System;
using System.Windows;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Model;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public class DesignTimeSurfaceConnector : FeatureConnector<DesignTimeSurfaceProvider> , ISelectedModelItemChanged
  {
    public DesignTimeSurfaceConnector( FeatureManager manager )
      : base( manager )
    {
      this.Context.Services.Publish<ISelectedModelItemChanged>( this );
    }

    public void InvokeSelectedModelItemChanged( SelectedModelItemChangedEventArgs e )
    {
      // With no subscribers yet, the call does nothing.
      if( this.SelectedModelItemChanged != null )
        this.SelectedModelItemChanged( this, e );
    }

    public event EventHandler<SelectedModelItemChangedEventArgs> SelectedModelItemChanged;
  }
}
