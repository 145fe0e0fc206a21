/*
 * Holds a shared category instance for a custom Animation category name.
 */
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal static class CustomCategoryAttribute
  {
    internal static readonly CategoryAttribute Animation = new CategoryAttribute( "Animation" );
  }
}
