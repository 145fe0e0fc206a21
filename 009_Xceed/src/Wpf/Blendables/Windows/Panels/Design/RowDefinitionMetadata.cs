/*
 * Configures the designer for RowDefinition. IsToolboxBrowsable returns false, so the base adds
 * ToolboxBrowsableAttribute.No, and HiddenProperties marks five properties as not browsable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
	internal sealed class RowDefinitionMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof( RowDefinition );
			}
		}

		protected override bool IsToolboxBrowsable
		{
			get
			{
				return false;
			}
		}

		public RowDefinitionMetadata()
		{
		}

		/// <summary>
		/// Uses both HiddenProperty forms: ActualHeight and Offset are given by name, while the
		/// height limits and Height use their dependency property fields.
		/// </summary>
		protected override IEnumerable<RegisterMetadataFactory.HiddenProperty> HiddenProperties
		{
			get
			{
				yield return new RegisterMetadataFactory.HiddenProperty( "ActualHeight" );

				yield return new RegisterMetadataFactory.HiddenProperty( RowDefinition.MaxHeightProperty );

				yield return new RegisterMetadataFactory.HiddenProperty( RowDefinition.MinHeightProperty );

				yield return new RegisterMetadataFactory.HiddenProperty( "Offset" );

				yield return new RegisterMetadataFactory.HiddenProperty( RowDefinition.HeightProperty );
			}
		}
	}
}
