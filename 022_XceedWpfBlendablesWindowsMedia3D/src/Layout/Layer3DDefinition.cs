/*
 * Describes one layer of a GridLayout3D along Z; the grid reads its Depth as a Pixel amount or a
 * Star weight, and it defaults to Grid3DLength.FullStarLength.
 */
using System.Windows;

// ReSharper disable CheckNamespace
namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
	public class Layer3DDefinition : Definition3DBase
	{
		#region Depth DependencyProperty
		public static readonly DependencyProperty DepthProperty =
			DependencyProperty.Register( "Depth", typeof(Grid3DLength), typeof(Layer3DDefinition), new UIPropertyMetadata( Grid3DLength.FullStarLength ) );

		public Grid3DLength Depth
		{
			get
			{
				return (Grid3DLength)GetValue( DepthProperty );
			}

			set
			{
				SetValue( DepthProperty, value );
			}
		}
		#endregion //Depth DependencyProperty

		public Layer3DDefinition()
		{
		}
	}
}
