/*
 * Lets a DependencyProperty and a value be configured once. ValuePropertySource then writes that
 * same value onto any model passed to it; a value not already of the property's type is
 * converted to it with Convert.ChangeType.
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
      // Property must be set first. A value of PropertyType is set as is; otherwise ChangeType
      // throws when the value cannot be converted to PropertyType. sourceItem is not used, so
      // every model gets the same value.
      model.SetValue( this.Property, this.Property.PropertyType.IsInstanceOfType( _value ) ? _value : Convert.ChangeType( _value, this.Property.PropertyType ) );
    }
  }
}
