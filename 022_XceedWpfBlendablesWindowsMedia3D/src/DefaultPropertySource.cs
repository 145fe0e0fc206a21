/*
 * Added from the callers (ItemsControl3D.SetDefaultPropertySources, Layout3D.AddDefaultPropertySources,
 * PropertySourceCollection): the property source registered by default for a property (a layout's attached
 * properties, the per-item animation duration). It passes a value the data item carries for that property
 * (set locally on the item) on to the item's generated visual; an item without one leaves the visual as is.
 * A user source for the same property takes its place (PropertySourceCollection.Add).
 */
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  public class DefaultPropertySource : PropertySource
  {
    public DefaultPropertySource( DependencyProperty property )
    {
      this.Property = property;
    }

    internal override void SetPropertyValue( DependencyObject model, object sourceItem )
    {
      DependencyObject source = sourceItem as DependencyObject;
      if( ( source == null ) || ( source == model ) )
        return;

      object value = source.ReadLocalValue( this.Property );
      if( value != DependencyProperty.UnsetValue )
        model.SetValue( this.Property, value );
    }
  }
}
