/*
 * STAND-IN for the maker's Blendables tree helpers (Xceed.Wpf.Blendables.Utils.Media.VisualTreeHelperEx), not among
 * the parts: finds the nearest ancestor of a type, up the visual tree (2D and 3D), else the logical tree.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Utils.Media
{
  public static class VisualTreeHelperEx
  {
    public static T FindAncestorByType<T>( DependencyObject element ) where T : DependencyObject
    {
      DependencyObject current = ( element == null ) ? null : GetParent( element );
      while( current != null )
      {
        if( current is T )
          return ( T )current;

        current = GetParent( current );
      }
      return null;
    }

    private static DependencyObject GetParent( DependencyObject element )
    {
      if( ( element is Visual ) || ( element is Visual3D ) )
      {
        DependencyObject parent = VisualTreeHelper.GetParent( element );
        if( parent != null )
          return parent;
      }
      return LogicalTreeHelper.GetParent( element );
    }
  }
}
