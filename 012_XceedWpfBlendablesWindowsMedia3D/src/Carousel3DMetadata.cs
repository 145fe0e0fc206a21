/*
 * Sorts Carousel3D's dependency properties into designer categories and hides one of them. The
 * categories are the standard CategoryAttribute values plus a custom Animation category.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
	internal sealed class Carousel3DMetadata : RegisterMetadataFactory
	{
		/// <summary>
		/// IsToolboxBrowsable is not overridden here, so Carousel3D keeps the base class value.
		/// </summary>
		protected override Type TargetType
		{
			get
			{
				return typeof(Carousel3D);
			}
		}

		/// <summary>
		/// Each entry pairs a category with one dependency property. The Animation group holds the
		/// acceleration ratio, duration and deceleration ratio for the collapse, expand and
		/// selected-index-change animations.
		/// </summary>
		protected override IEnumerable<CategorizedProperty> CategorizedProperties
		{
			get
			{
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, Carousel3D.CollapseAccelerationRatioProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, Carousel3D.CollapseAnimationDurationProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, Carousel3D.CollapseDecelerationRatioProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, Carousel3D.ExpandAccelerationRatioProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, Carousel3D.ExpandAnimationDurationProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, Carousel3D.ExpandDecelerationRatioProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, Carousel3D.SelectedIndexChangedAccelerationRatioProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, Carousel3D.SelectedIndexChangedAnimationDurationProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, Carousel3D.SelectedIndexChangedDecelerationRatioProperty);

				yield return new CategorizedProperty(CategoryAttribute.Behavior, Carousel3D.ClickInitiatesSelectedIndexChangeProperty);
				yield return new CategorizedProperty(CategoryAttribute.Behavior, Carousel3D.IsPrioritySortProperty);
				yield return new CategorizedProperty(CategoryAttribute.Behavior, Carousel3D.IsSpinDurationPerQuarterTurnProperty);
				yield return new CategorizedProperty(CategoryAttribute.Behavior, Carousel3D.MaintainItemModelFrontDirectionProperty);
				yield return new CategorizedProperty(CategoryAttribute.Behavior, Carousel3D.RemoveChildrenOnCollapseProperty);

				// DoHitTesting is filed under Focus, not Behavior.
				yield return new CategorizedProperty(CategoryAttribute.Focus, Carousel3D.DoHitTestingProperty);

				yield return new CategorizedProperty(CategoryAttribute.Layout, Carousel3D.ExpandedDepthProperty);
				yield return new CategorizedProperty(CategoryAttribute.Layout, Carousel3D.ExpandedWidthProperty);
				yield return new CategorizedProperty(CategoryAttribute.Layout, Carousel3D.FrontLoadLayoutItemDeltaAngleProperty);
				// SelectedIndex and State sit in Layout, next to the size and angle properties.
				yield return new CategorizedProperty(CategoryAttribute.Layout, Carousel3D.SelectedIndexProperty);
				yield return new CategorizedProperty(CategoryAttribute.Layout, Carousel3D.StateProperty);
				yield return new CategorizedProperty(CategoryAttribute.Layout, Carousel3D.UpDirectionProperty);
			}
		}

		protected override IEnumerable<HiddenProperty> HiddenProperties
		{
			get
			{
				// Hidden by its dependency property field, unlike the name strings used for
				// BindingPropertySource.
				yield return new HiddenProperty(Carousel3D.SelectedItemOffsetAngleProperty);
			}
		}
	}
}
