/*
 * Lets a DependencyProperty and a value be configured once. ValuePropertySource then writes that
 * same value onto any model passed to it, converting it to the property's type with
 * Convert.ChangeType.
 */
using System;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  /// <summary>
  /// Defines a DependencyProperty and value to be shared by all items.
  /// </summary>
  public abstract class PropertySource
  {
    #region Property Property

    public DependencyProperty Property
    {
      get
      {
        return _property;
      }
      set
      {
        _property = value;
      }
    }

    DependencyProperty _property;

    #endregion

    internal abstract void SetPropertyValue( DependencyObject model, object sourceItem );

  }

  /// <summary>
  /// Definebs a value for a DependencyProperty which is shared by all items.
  /// </summary>
  public class ValuePropertySource : PropertySource
  {
    #region Value Property

    public object Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    object _value;

    #endregion

    internal override void SetPropertyValue( DependencyObject model, object sourceItem )
    {
      // Property must be set first, and ChangeType throws when the value cannot be converted to
      // PropertyType. sourceItem is not used, so every model gets the same value.
      model.SetValue( this.Property, Convert.ChangeType( _value, this.Property.PropertyType ) );
    }
  }
}
