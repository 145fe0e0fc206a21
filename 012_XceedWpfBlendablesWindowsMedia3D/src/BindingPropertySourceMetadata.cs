/*
 * Keeps BindingPropertySource out of the designer toolbox and hides four of its properties, named
 * by string.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
	internal sealed class BindingPropertySourceMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof(BindingPropertySource);
			}
		}

		protected override bool IsToolboxBrowsable
		{
			get
			{
				return false;
			}
		}

		protected override IEnumerable<HiddenProperty> HiddenProperties
		{
			get
			{
				// Named by string rather than by dependency property field.
				yield return new HiddenProperty("Converter");
				yield return new HiddenProperty("PropertyPath");
				yield return new HiddenProperty("ElementName");
				yield return new HiddenProperty("Source");
			}
		}
	}
}
