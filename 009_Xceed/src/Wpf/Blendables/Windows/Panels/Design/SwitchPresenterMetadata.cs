/*
 * Supplies design-time metadata for SwitchPresenter, keeping the type out of the toolbox and
 * hiding its two delay properties, DelayPriority and DelaySwitch.
 */
using System.Collections.Generic;
using Microsoft.Windows.Design.Metadata;
using Xceed.Wpf.Blendables.Windows.Panels;
namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
		#region SwitchPresenterMetadata Private Class
		internal sealed class SwitchPresenterMetadata : RegisterMetadataFactory
			{
				protected override System.Type TargetType
					{
						get
							{
								return typeof( SwitchPresenter );
							}
					}

				protected override bool IsToolboxBrowsable
					{
						get
							{
								return false;
							}
					}

				public SwitchPresenterMetadata()
				{
				}

				/// <summary>
				/// Only these two are hidden, and this class supplies no CategorizedProperties
				/// override.
				/// </summary>
				protected override IEnumerable<HiddenProperty> HiddenProperties
					{
						get
							{
								yield return new HiddenProperty( SwitchPresenter.DelayPriorityProperty );
								yield return new HiddenProperty( SwitchPresenter.DelaySwitchProperty );
							}
					}
			}
		#endregion
}
