/*
 * Picks the summary template for install and remove package actions from application resources.
 */
using System.Windows;
using System.Windows.Controls;

using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public class InstallActionSummaryDataTemplateSelector : DataTemplateSelector
  {
    public override DataTemplate SelectTemplate( object item, DependencyObject container )
    {
      // These keys differ from the progression selector's; any other item type gets null from the
      // base selector.
      if( item is InstallPackageAction )
        return System.Windows.Application.Current.FindResource( "installPackageSummaryDataTemplate" ) as DataTemplate;
      else if( item is RemovePackageAction )
        return System.Windows.Application.Current.FindResource( "removePackageSummaryDataTemplate" ) as DataTemplate;

      return base.SelectTemplate( item, container );
    }

    public static InstallActionSummaryDataTemplateSelector Singleton = new InstallActionSummaryDataTemplateSelector();
  }
}
