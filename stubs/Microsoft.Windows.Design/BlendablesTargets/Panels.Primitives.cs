/*
 * Stand-in for the maker's Blendables control types that the designer metadata (parts 009, 012, 020)
 * names and whose sources are not in the repo: plain types holding the dependency properties the
 * metadata registers attributes for.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Blendables.Windows.Panels.Primitives
{
  /// <summary>
  /// Unlike the real animated panel, this stub has no measure, arrange or animation logic, so it
  /// lays out as a bare Panel. Every property below is typed object and has no default or change
  /// callback, so a value set on it has no effect.
  /// </summary>
  public class AnimationPanel : Panel
  {
    public static readonly DependencyProperty DefaultAnimationRateProperty = DependencyProperty.Register( "DefaultAnimationRate", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty DefaultAnimatorProperty = DependencyProperty.Register( "DefaultAnimator", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty EnterAnimationRateProperty = DependencyProperty.Register( "EnterAnimationRate", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty EnterAnimatorProperty = DependencyProperty.Register( "EnterAnimator", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty EnterFromProperty = DependencyProperty.RegisterAttached( "EnterFrom", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty ExitAnimationRateProperty = DependencyProperty.Register( "ExitAnimationRate", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty ExitAnimatorProperty = DependencyProperty.Register( "ExitAnimator", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty ExitToProperty = DependencyProperty.RegisterAttached( "ExitTo", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty LayoutAnimationRateProperty = DependencyProperty.Register( "LayoutAnimationRate", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty LayoutAnimatorProperty = DependencyProperty.Register( "LayoutAnimator", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty SwitchAnimationRateProperty = DependencyProperty.Register( "SwitchAnimationRate", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty SwitchAnimatorProperty = DependencyProperty.Register( "SwitchAnimator", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty SwitchParentProperty = DependencyProperty.Register( "SwitchParent", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty SwitchTemplateProperty = DependencyProperty.Register( "SwitchTemplate", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty TemplateAnimationRateProperty = DependencyProperty.Register( "TemplateAnimationRate", typeof( object ), typeof( AnimationPanel ) );
    public static readonly DependencyProperty TemplateAnimatorProperty = DependencyProperty.Register( "TemplateAnimator", typeof( object ), typeof( AnimationPanel ) );
  }

  public class DefinitionBase : FrameworkContentElement
  {
    public static readonly DependencyProperty SharedSizeGroupProperty = DependencyProperty.Register( "SharedSizeGroup", typeof( object ), typeof( DefinitionBase ) );
  }
}
