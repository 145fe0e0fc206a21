/*
 * Picks the progression list's item template by action type and looks the template up in
 * application resources.
 */
using System.Windows;
using System.Windows.Controls;

using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public class InstallActionProgressionDataTemplateSelector : DataTemplateSelector
  {
    public override DataTemplate SelectTemplate( object item, DependencyObject container )
    {
      // InstallPackageAction is tested first. Other item types fall through to the base selector,
      // which returns null, and FindResource throws if a key is missing.
      if( item is InstallPackageAction )
        return System.Windows.Application.Current.FindResource( "installPackageActionProgressionTemplate" ) as DataTemplate;
      else if( item is RemovePackageAction )
        return System.Windows.Application.Current.FindResource( "removePackageActionProgressionTemplate" ) as DataTemplate;

      return base.SelectTemplate( item, container );
    }

    /// <summary>
    /// Shared instance that the progression page's XAML references through x:Static.
    /// </summary>
    public static InstallActionProgressionDataTemplateSelector Singleton = new InstallActionProgressionDataTemplateSelector();
  }
}
