/*
 * Registers designer categories for RandomPanel through the shared base class, whose SetAttributes
 * reads CategorizedProperties. The minimum and maximum size bounds and the Seed property are all
 * placed under Layout. No property is hidden or marked as attached, and the panel stays in the
 * toolbox because IsToolboxBrowsable is not overridden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
	internal sealed class RandomPanelMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof( RandomPanel );
			}
		}

		public RandomPanelMetadata()
		{
		}

		protected override IEnumerable<RegisterMetadataFactory.CategorizedProperty> CategorizedProperties
		{
			get
			{
				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, RandomPanel.MaximumHeightProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, RandomPanel.MaximumWidthProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, RandomPanel.MinimumHeightProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, RandomPanel.MinimumWidthProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, RandomPanel.SeedProperty );
			}
		}
	}
}
