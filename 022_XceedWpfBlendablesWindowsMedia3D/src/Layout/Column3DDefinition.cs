/*
 * Describes one column of a 3D grid layout by its width. Width is a dependency property, so
 * changes reach the owning layout through the base class's property change handling.
 */
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
	public class Column3DDefinition : Definition3DBase
	{
		public static readonly DependencyProperty WidthProperty = DependencyProperty.Register( "Width",
			typeof( Grid3DLength ),
			typeof( Column3DDefinition ),
			new UIPropertyMetadata( Grid3DLength.FullStarLength ) );

		#region Properties

		public Grid3DLength Width
		{
			get
			{
				return ( Grid3DLength ) GetValue( WidthProperty );
			}
			set
			{
				SetValue( WidthProperty, value );
			}
		}

		#endregion
	}
}
