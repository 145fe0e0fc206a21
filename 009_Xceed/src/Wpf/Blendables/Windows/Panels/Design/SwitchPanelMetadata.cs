/*
 * Supplies design-time metadata for SwitchPanel by overriding members of RegisterMetadataFactory.
 * TargetType names the panel. CategorizedProperties sorts fifteen of its properties into
 * Animation, Behavior and Layout categories. HiddenProperties lists twelve properties to hide.
 * Both lists are C# iterators, so their entries are built anew each time they are enumerated
 * rather than stored.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
using Xceed.Wpf.Blendables.Windows.Panels;
namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
		#region SwitchPanelMetadata Private Class
		/// <summary>
		/// Holds no fields; everything it contributes comes from the overridden properties below.
		/// </summary>
		internal sealed class SwitchPanelMetadata : RegisterMetadataFactory
			{
				/// <summary>
				/// Identifies SwitchPanel as the type whose properties both lists below describe.
				/// </summary>
				protected override System.Type TargetType
					{
						get
							{
								return typeof( SwitchPanel );
							}
					}

				public SwitchPanelMetadata()
				{
				}

				/// <summary>
				/// Animation entries come in rate and animator pairs for six phases (default,
				/// enter, exit, layout, switch, template), giving twelve under the custom Animation
				/// category. The last three use the standard Behavior and Layout categories
				/// instead.
				/// </summary>
				protected override IEnumerable<CategorizedProperty> CategorizedProperties
				{
					get
					{
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.DefaultAnimationRateProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.DefaultAnimatorProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.EnterAnimationRateProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.EnterAnimatorProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.ExitAnimationRateProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.ExitAnimatorProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.LayoutAnimationRateProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.LayoutAnimatorProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.SwitchAnimationRateProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.SwitchAnimatorProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.TemplateAnimationRateProperty );
						yield return new CategorizedProperty( CustomCategoryAttribute.Animation, SwitchPanel.TemplateAnimatorProperty );
						yield return new CategorizedProperty( CategoryAttribute.Behavior, SwitchPanel.AreLayoutSwitchesAnimatedProperty );
						yield return new CategorizedProperty( CategoryAttribute.Layout, SwitchPanel.ActiveLayoutIndexProperty );
						yield return new CategorizedProperty( CategoryAttribute.Layout, SwitchPanel.SwitchTemplateProperty );
					}
				}

				/// <summary>
				/// Nine entries name a property by string and three by a SwitchPanel
				/// dependency-property field. A misspelled string still compiles, while a renamed
				/// field reference fails at compile time.
				/// </summary>
				protected override IEnumerable<HiddenProperty> HiddenProperties
					{
						get
							{
								yield return new HiddenProperty( "CanHorizontallyScroll" );
								yield return new HiddenProperty( "CanVerticallyScroll" );
								yield return new HiddenProperty( "ExtentHeight" );
								yield return new HiddenProperty( "ExtentWidth" );
								yield return new HiddenProperty( "HorizontalOffset" );
								yield return new HiddenProperty( SwitchPanel.ActiveLayoutProperty );
								yield return new HiddenProperty( SwitchPanel.ActiveSwitchTemplateProperty );
								yield return new HiddenProperty( SwitchPanel.LayoutsProperty );
								yield return new HiddenProperty( "ScrollOwner" );
								yield return new HiddenProperty( "VerticalOffset" );
								yield return new HiddenProperty( "ViewportHeight" );
								yield return new HiddenProperty( "ViewportWidth" );
							}
					}
			}
		#endregion
}
