/*
 * Carries a Dropped event's data: the dragged item, the DataAction that tells handlers what they
 * still have to do, and the item under the drop point, which is null when raised on the source.
 */
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
  public class DropEventArgs : RoutedEventArgs
  {
    object _elementUnder;
    DataAction _dataAction;
    object _element;

    public DropEventArgs( object element, DataAction dataaction, object elementUnder )
    {
      this._element = element;
      this._dataAction = dataaction;
      this._elementUnder = elementUnder;
    }

    public object ElementUnder
    {
      get
      {
        return _elementUnder;
      }
      set
      {
        _elementUnder = value;
      }
    }

    public DataAction DataAction
    {
      get
      {
        return _dataAction;
      }
      set
      {
        _dataAction = value;
      }
    }

    public object Element
    {
      get
      {
        return _element;
      }
      set
      {
        _element = value;
      }
    }
  }
}
