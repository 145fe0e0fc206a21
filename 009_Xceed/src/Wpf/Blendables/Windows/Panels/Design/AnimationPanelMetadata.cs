/*
 * Describes AnimationPanel to the designer through RegisterMetadataFactory overrides: its target
 * type, two attached properties, sixteen categorized properties and three hidden property names.
 * Each override is an iterator, so its sequence is built anew every time it is enumerated. Each
 * animation stage (default, enter, exit, layout, switch, template) contributes a rate and animator
 * pair under the custom Animation category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Xceed.Wpf.Blendables.Windows.Panels.Primitives;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class AnimationPanelMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( AnimationPanel );
      }
    }

    /// <summary>
    /// EnterFrom and ExitTo are listed here and again in CategorizedProperties, so as attached
    /// properties they also carry the Animation category.
    /// </summary>
    protected override IEnumerable<DependencyProperty> AttachedProperties
    {
      get
      {
        yield return AnimationPanel.EnterFromProperty;
        yield return AnimationPanel.ExitToProperty;
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.DefaultAnimationRateProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.DefaultAnimatorProperty );

        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.EnterAnimationRateProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.EnterAnimatorProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.EnterFromProperty );

        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.ExitAnimationRateProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.ExitAnimatorProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.ExitToProperty );

        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.LayoutAnimationRateProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.LayoutAnimatorProperty );

        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.SwitchAnimationRateProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.SwitchAnimatorProperty );

        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.TemplateAnimationRateProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, AnimationPanel.TemplateAnimatorProperty );

        // SwitchParent and SwitchTemplate are the only entries placed under the standard Layout
        // category instead of the custom Animation one.
        yield return new CategorizedProperty( CategoryAttribute.Layout, AnimationPanel.SwitchParentProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, AnimationPanel.SwitchTemplateProperty );
      }
    }

    /// <summary>
    /// Hidden properties are named by string, not by DependencyProperty field, so renaming
    /// DesiredSize, IsActiveLayout or RenderSize is not caught at compile time and these entries
    /// must be updated by hand.
    /// </summary>
    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( "DesiredSize" );
        yield return new HiddenProperty( "IsActiveLayout" );
        yield return new HiddenProperty( "RenderSize" );
      }
    }
  }
}
