/*
 * Holds one shared CategoryAttribute for an "Animation" property-panel category, for reuse across
 * metadata factories.
 */
using System.ComponentModel;
using System.Windows;


namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal static class CustomCategoryAttribute
  {
    internal static readonly CategoryAttribute Animation = new CategoryAttribute( "Animation" );
  }
}
