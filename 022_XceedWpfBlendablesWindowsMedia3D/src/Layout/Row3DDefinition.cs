/*
 * Defines one grid row whose Height, a Grid3DLength, defaults to Grid3DLength.FullStarLength. Its
 * OwnerLayout comes from Definition3DBase and is assigned by Row3DDefinitionCollection when the
 * row is added.
 */
using System.Windows;
using System.Windows.Media.Media3D;


namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
  public class Row3DDefinition: Definition3DBase
  {
    // Underlying DependencyProperties.
    public static readonly DependencyProperty HeightProperty = 
          DependencyProperty.Register("Height", typeof(Grid3DLength), typeof(Row3DDefinition), 
          new UIPropertyMetadata( Grid3DLength.FullStarLength ));

    public Row3DDefinition()
    {
    }

    public Grid3DLength Height
    {
      get
      {
        return (Grid3DLength)this.GetValue(HeightProperty);
      }
      set
      {
        this.SetValue(HeightProperty, value);
      }
    }
  }
}
