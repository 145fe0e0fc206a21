/*
 * Supplies design-time metadata for WrapPanel, grouping four of its dependency properties into
 * categories. It gives no HiddenProperties override, so this class hides nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
using Xceed.Wpf.Blendables.Windows.Panels;
namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
		#region WrapPanelMetadata Private Class
		internal sealed class WrapPanelMetadata : RegisterMetadataFactory
			{
				protected override System.Type TargetType
					{
						get
							{
								return typeof( WrapPanel );
							}
					}

				public WrapPanelMetadata()
				{
				}

				/// <summary>
				/// IsStackReversed goes under Behavior, while ItemHeight, ItemWidth and Orientation
				/// all go under Layout, so those three are grouped together.
				/// </summary>
				protected override IEnumerable<CategorizedProperty> CategorizedProperties
					{
						get
							{
								yield return new CategorizedProperty( CategoryAttribute.Behavior, WrapPanel.IsStackReversedProperty );
								yield return new CategorizedProperty( CategoryAttribute.Layout, WrapPanel.ItemHeightProperty );
								yield return new CategorizedProperty( CategoryAttribute.Layout, WrapPanel.ItemWidthProperty );
								yield return new CategorizedProperty( CategoryAttribute.Layout, WrapPanel.OrientationProperty );
							}
					}
			}
		#endregion
}
