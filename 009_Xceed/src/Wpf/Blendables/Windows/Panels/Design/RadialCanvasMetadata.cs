/*
 * Gives RadialCanvas its designer categories through the shared base: IsAutoArrangeProperty goes
 * under Behavior and CenterProperty under Layout. Every other base hook keeps its empty or default
 * value, so the canvas stays in the toolbox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
	internal sealed class RadialCanvasMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof( RadialCanvas );
			}
		}

		public RadialCanvasMetadata()
		{
		}

		protected override IEnumerable<RegisterMetadataFactory.CategorizedProperty> CategorizedProperties
		{
			get
			{
				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Behavior, RadialCanvas.IsAutoArrangeProperty );

				yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, RadialCanvas.CenterProperty );
			}
		}
	}
}
