/*
 * Shared selection channel: the policy calls Invoke on selection changes and each provider
 * subscribes to the event.
 */
using System;
using Microsoft.Windows.Design.Model;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public interface ISelectedModelItemChanged
  {
    void InvokeSelectedModelItemChanged( SelectedModelItemChangedEventArgs e );

    event EventHandler<SelectedModelItemChangedEventArgs> SelectedModelItemChanged;
  }
}
