/*
 * Carries the model item that became primary selection, or null when selection moved off grids;
 * providers compare it by reference with their own grid.
 */
using System;
using Microsoft.Windows.Design.Model;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public class SelectedModelItemChangedEventArgs : EventArgs
  {
    public SelectedModelItemChangedEventArgs( ModelItem selectedModelItem )
    {
      m_selectedModelItem = selectedModelItem;
    }

    public ModelItem SelectedModelItem
    {
      get
      {
        return m_selectedModelItem;
      }

      set
      {
        m_selectedModelItem = value;
      }
    }

    private ModelItem m_selectedModelItem;
  }
}
