/*
 * Describes PerspectivePanel to the designer through the shared factory base. TargetType names the
 * panel, and CategorizedProperties lists seven of its dependency properties, all under Layout. The
 * base's SetAttributes applies these as category attributes. Nothing else is overridden, so no
 * property is hidden or marked as attached, no name is ignored, and the panel stays in the
 * toolbox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
	internal sealed class PerspectivePanelMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof( PerspectivePanel );
			}
		}

		public PerspectivePanelMetadata()
		{
		}

		protected override IEnumerable<RegisterMetadataFactory.CategorizedProperty> CategorizedProperties
		{
			get
			{
				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, PerspectivePanel.ActiveChildIndexProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, PerspectivePanel.AngleOfTwistProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, PerspectivePanel.ScaleFactorXProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, PerspectivePanel.ScaleFactorYProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, PerspectivePanel.DecayConstantProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, PerspectivePanel.ShiftXProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, PerspectivePanel.ShiftYProperty );
			}
		}
	}
}
