/*
 * Stand-in for the maker's Blendables control types that the designer metadata (parts 009, 012, 020)
 * names and whose sources are not in the repo: plain types holding the dependency properties the
 * metadata registers attributes for.
 */
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  public class DataTemplatedViewport2DVisual3DGenerator : DependencyObject
  {
    public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register( "Template", typeof( object ), typeof( DataTemplatedViewport2DVisual3DGenerator ) );
    public static readonly DependencyProperty TemplateSelectorProperty = DependencyProperty.Register( "TemplateSelector", typeof( object ), typeof( DataTemplatedViewport2DVisual3DGenerator ) );
  }

  public class DataTemplatedVisual3DGenerator : DependencyObject
  {
    public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register( "Template", typeof( object ), typeof( DataTemplatedVisual3DGenerator ) );
    public static readonly DependencyProperty TemplateSelectorProperty = DependencyProperty.Register( "TemplateSelector", typeof( object ), typeof( DataTemplatedVisual3DGenerator ) );
  }
}
