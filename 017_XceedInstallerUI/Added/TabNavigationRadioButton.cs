/*
 * Step tab of the main window: a radio button that also remembers whether its step was completed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Installer.UI
{
  public class TabNavigationRadioButton : RadioButton
  {
    public static readonly DependencyProperty IsCompletedProperty =
      DependencyProperty.Register( "IsCompleted", typeof( bool ), typeof( TabNavigationRadioButton ), new FrameworkPropertyMetadata( false ) );

    public bool IsCompleted
    {
      get { return ( bool )this.GetValue( IsCompletedProperty ); }
      set { this.SetValue( IsCompletedProperty, value ); }
    }
  }
}
