/*
 * Positions each item model of a 3D items control from attached values set on the model itself: a
 * height scale, a turn about the Y axis, a tilt about the X axis and an X/Y/Z offset.
 * GetItemTransforms reads these values for each model and builds one transform group per model, in
 * model order. Every attached value change calls Layout3D.TryInvalidateParentLayout on the changed
 * object, so editing a model's X, Y, Z, Rotation, Tilt or Height leads to a new layout pass.
 * Models that are not dependency objects get the identity transform.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
	/// <summary>
	/// Layout whose placement comes entirely from per-model attached values; it defines no instance
	/// settings of its own.
	/// </summary>
	public class Canvas3D : Layout3D
	{
		public static readonly DependencyProperty XProperty =
			DependencyProperty.RegisterAttached( "X",
			typeof( double ),
			typeof( Canvas3D ),
			new FrameworkPropertyMetadata( default( double ), OnXChanged ) );

		public static readonly DependencyProperty YProperty =
			DependencyProperty.RegisterAttached( "Y",
			typeof( double ),
			typeof( Canvas3D ),
			new FrameworkPropertyMetadata( default( double ), OnYChanged ) );

		public static readonly DependencyProperty ZProperty =
			DependencyProperty.RegisterAttached( "Z",
			typeof( double ),
			typeof( Canvas3D ),
			new FrameworkPropertyMetadata( default( double ), OnZChanged ) );

		/// <summary>
		/// Rotation and Tilt are angles in degrees, because they are passed straight to
		/// AxisAngleRotation3D.
		/// </summary>
		public static readonly DependencyProperty RotationProperty =
			DependencyProperty.RegisterAttached( "Rotation",
			typeof( double ),
			typeof( Canvas3D ),
			new UIPropertyMetadata( default( double ), OnRotationChanged ) );

		public static readonly DependencyProperty TiltProperty =
			DependencyProperty.RegisterAttached( "Tilt",
			typeof( double ),
			typeof( Canvas3D ),
			new FrameworkPropertyMetadata( default( double ), OnTiltChanged ) );

		/// <summary>
		/// Height defaults to 1.0, a neutral Y scale, while the other values default to 0, meaning
		/// no offset or turn; a Height of 0 flattens the model.
		/// </summary>
		public static readonly DependencyProperty HeightProperty =
			DependencyProperty.RegisterAttached( "Height",
			typeof( double ),
			typeof( Canvas3D ),
			new FrameworkPropertyMetadata( 1.0, OnHeightChanged ) );

		/// <summary>
		/// Registers five of the six attached properties, all but Height, with
		/// Layout3D.AddDPForDefaultSource for this layout type.
		/// </summary>
		static Canvas3D()
		{
			Layout3D.AddDPForDefaultSource( typeof( Canvas3D ), Canvas3D.XProperty );
			Layout3D.AddDPForDefaultSource( typeof( Canvas3D ), Canvas3D.YProperty );
			Layout3D.AddDPForDefaultSource( typeof( Canvas3D ), Canvas3D.ZProperty );
			Layout3D.AddDPForDefaultSource( typeof( Canvas3D ), Canvas3D.RotationProperty );
			Layout3D.AddDPForDefaultSource( typeof( Canvas3D ), Canvas3D.TiltProperty );
		}

		public static double GetX( DependencyObject d )
		{
			return ( double ) d.GetValue( Canvas3D.XProperty );
		}

		public static void SetX( DependencyObject d, double value )
		{
			d.SetValue( Canvas3D.XProperty, value );
		}

		/// <summary>
		/// Each change callback only passes the changed object to
		/// Layout3D.TryInvalidateParentLayout; the new value itself is read again in
		/// GetItemTransforms.
		/// </summary>
		private static void OnXChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Layout3D.TryInvalidateParentLayout( d );
		}

		public static double GetY( DependencyObject d )
		{
			return ( double ) d.GetValue( Canvas3D.YProperty );
		}

		public static void SetY( DependencyObject d, double value )
		{
			d.SetValue( Canvas3D.YProperty, value );
		}

		private static void OnYChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Layout3D.TryInvalidateParentLayout( d );
		}

		public static double GetZ( DependencyObject d )
		{
			return ( double ) d.GetValue( Canvas3D.ZProperty );
		}

		public static void SetZ( DependencyObject d, double value )
		{
			d.SetValue( Canvas3D.ZProperty, value );
		}

		private static void OnZChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Layout3D.TryInvalidateParentLayout( d );
		}

		public static double GetRotation( DependencyObject d )
		{
			return ( double ) d.GetValue( Canvas3D.RotationProperty );
		}

		public static void SetRotation( DependencyObject d, double value )
		{
			d.SetValue( Canvas3D.RotationProperty, value );
		}

		private static void OnRotationChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Layout3D.TryInvalidateParentLayout( d );
		}

		public static double GetTilt( DependencyObject d )
		{
			return ( double ) d.GetValue( Canvas3D.TiltProperty );
		}

		public static void SetTilt( DependencyObject d, double value )
		{
			d.SetValue( Canvas3D.TiltProperty, value );
		}

		private static void OnTiltChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Layout3D.TryInvalidateParentLayout( d );
		}

		public static double GetHeight( DependencyObject d )
		{
			return ( double ) d.GetValue( Canvas3D.HeightProperty );
		}

		public static void SetHeight( DependencyObject d, double value )
		{
			d.SetValue( Canvas3D.HeightProperty, value );
		}

		private static void OnHeightChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Layout3D.TryInvalidateParentLayout( d );
		}

		#region Layout3D Overrides

		/// <summary>
		/// Builds exactly one transform per entry of models, index for index.
		/// </summary>
		public override List<Transform3D> GetItemTransforms( IList models, IList dataItems )
		{
			List<Transform3D> transforms = new List<Transform3D>( models.Count );

			int count = models.Count;
			for( int i = 0; i < count; i++ )
			{
				DependencyObject model = models[ i ] as DependencyObject;

				// An identity entry keeps the list aligned with models, so callers can pair
				// transforms with models by index.
				if( model == null )
				{
					transforms.Add( Transform3D.Identity );
					continue;
				}

				// Children of a Transform3DGroup apply in order, so the model is scaled, turned
				// about Y, tilted about X, and only then moved; moving last keeps both rotations
				// about the model's own origin. Example: Height 2, Rotation 90, X 3 makes the
				// model twice as tall, turns it a quarter turn about Y, then shifts it 3 units
				// along X.
				Transform3DGroup transformGroup = new Transform3DGroup();

				ScaleTransform3D sc3d = new ScaleTransform3D( 1.0, Canvas3D.GetHeight( model ), 1.0 );
				transformGroup.Children.Add( sc3d );
				RotateTransform3D rty3d = new RotateTransform3D()
				{
					Rotation = new AxisAngleRotation3D( _positiveYAxis, Canvas3D.GetRotation( model ) )
				};
				transformGroup.Children.Add( rty3d );

				// Tilt comes after the Y turn, so it rotates about the world X axis, not the
				// model's already turned X axis.
				RotateTransform3D rtx3d = new RotateTransform3D()
				{
					Rotation = new AxisAngleRotation3D( _positiveXAxis, Canvas3D.GetTilt( model ) ),
				};
				transformGroup.Children.Add( rtx3d );

				TranslateTransform3D mt3d = new TranslateTransform3D();
				mt3d.OffsetX = Canvas3D.GetX( model );
				mt3d.OffsetY = Canvas3D.GetY( model );
				mt3d.OffsetZ = Canvas3D.GetZ( model );
				transformGroup.Children.Add( mt3d );

				transforms.Add( transformGroup );
			}

			return transforms;
		}

		/// <summary>
		/// Freezable requires this override so that clones of the layout are created as Canvas3D.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new Canvas3D();
		}

		#endregion
	}
}
