/*
 * Places item models on a ring. Each item's position starts on a circle in the XZ plane, is tilted
 * so the ring faces UpDirection, is turned by that item's own RotationOffset, and is stretched
 * along X into an ellipse of the given Width and Depth. GetItemTransforms walks the models in
 * order, advancing an angle that starts at FrontDirection and either steps evenly around the ring
 * or steps by a fixed angle, optionally alternating sides. Width and Depth changes refresh a
 * cached depth-to-width ratio used for the stretch, and a RotationOffset change on a model makes
 * the enclosing ItemsControl3D's ellipse layout raise its layout change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Blendables.Utils.Media;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout.Lines;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
	public class EllipseLayout3D : Layout3D
	{
		/// <summary>
		/// When false, every item starts at the same point (0, 0, Depth/2) before rotation, so only
		/// a per-item RotationOffset separates the items.
		/// </summary>
		public static readonly DependencyProperty AutoSpaceChildrenProperty = DependencyProperty.Register( "AutoSpaceChildren",
			typeof( bool ),
			typeof( EllipseLayout3D ),
			new UIPropertyMetadata( true ) );

		public static readonly DependencyProperty FrontDirectionProperty =
		   DependencyProperty.Register( "FrontDirection",
		   typeof( Vector3D ),
		   typeof( EllipseLayout3D ),
		   new UIPropertyMetadata( Layout3D._positiveZAxis, OnFrontDirectionChanged ) );

		/// <summary>
		/// The default NaN spreads items evenly over a full turn; any other value is the step in
		/// degrees between successive items.
		/// </summary>
		public static readonly DependencyProperty FrontLoadLayoutItemDeltaAngleProperty =
		DependencyProperty.Register( "FrontLoadLayoutItemDeltaAngle",
		typeof( double ),
		typeof( EllipseLayout3D ),
		new UIPropertyMetadata( double.NaN ) );

		public static readonly DependencyProperty MaintainItemModelFrontDirectionProperty =
		DependencyProperty.Register( "MaintainItemModelFrontDirection",
		typeof( bool ),
		typeof( Layout3D ),
		new UIPropertyMetadata( true ) );

		/// <summary>
		/// Read only when a fixed step angle is set; it makes successive items alternate on either
		/// side of the first one.
		/// </summary>
		public static readonly DependencyProperty IsPrioritySortProperty =
		DependencyProperty.Register( "IsPrioritySort",
		typeof( bool ),
		typeof( EllipseLayout3D ),
		new UIPropertyMetadata( false ) );

		public static readonly DependencyProperty WidthProperty =
			DependencyProperty.Register( "Width",
			typeof( double ),
			typeof( EllipseLayout3D ),
			new UIPropertyMetadata( 2.0, OnWidthChanged ) );

		public static readonly DependencyProperty DepthProperty =
			DependencyProperty.Register( "Depth",
			typeof( double ),
			typeof( EllipseLayout3D ),
			new UIPropertyMetadata( 2.0, OnDepthChanged ) );

		/// <summary>
		/// Attached to individual models; it is the number of degrees by which that model's
		/// position is turned around the up direction.
		/// </summary>
		public static readonly DependencyProperty RotationOffsetProperty =
			DependencyProperty.RegisterAttached( "RotationOffset",
			typeof( double ),
			typeof( EllipseLayout3D ),
			new UIPropertyMetadata( 0.0, OnRotationOffsetChanged ) );

		public static readonly DependencyProperty UpDirectionProperty =
			DependencyProperty.Register( "UpDirection",
			typeof( Vector3D ),
			typeof( EllipseLayout3D ),
			new UIPropertyMetadata( Layout3D._positiveYAxis, OnUpDirectionChanged ) );

		public bool AutoSpaceChildren
		{
			get
			{
				return ( bool ) this.GetValue( EllipseLayout3D.AutoSpaceChildrenProperty );
			}
			set
			{
				this.SetValue( EllipseLayout3D.AutoSpaceChildrenProperty, value );
			}
		}

		public Vector3D FrontDirection
		{
			get
			{
				return ( Vector3D ) this.GetValue( EllipseLayout3D.FrontDirectionProperty );
			}
			set
			{
				this.SetValue( EllipseLayout3D.FrontDirectionProperty, value );
			}
		}

		private static void OnFrontDirectionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			( ( EllipseLayout3D ) d ).OnFrontDirectionChanged( e );
		}

		public double FrontLoadLayoutItemDeltaAngle
		{
			get
			{
				return ( double ) this.GetValue( EllipseLayout3D.FrontLoadLayoutItemDeltaAngleProperty );
			}
			set
			{
				this.SetValue( EllipseLayout3D.FrontLoadLayoutItemDeltaAngleProperty, value );
			}
		}

		public bool MaintainItemModelFrontDirection
		{
			get
			{
				return ( bool ) this.GetValue( EllipseLayout3D.MaintainItemModelFrontDirectionProperty );
			}
			set
			{
				this.SetValue( EllipseLayout3D.MaintainItemModelFrontDirectionProperty, value );
			}
		}

		public bool IsPrioritySort
		{
			get
			{
				return ( bool ) this.GetValue( EllipseLayout3D.IsPrioritySortProperty );
			}
			set
			{
				this.SetValue( EllipseLayout3D.IsPrioritySortProperty, value );
			}
		}

		public double Width
		{
			get
			{
				return ( double ) this.GetValue( EllipseLayout3D.WidthProperty );
			}
			set
			{
				this.SetValue( EllipseLayout3D.WidthProperty, value );
			}
		}

		private static void OnWidthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			( ( EllipseLayout3D ) d ).OnWidthChanged( e );
		}

		public double Depth
		{
			get
			{
				return ( double ) this.GetValue( EllipseLayout3D.DepthProperty );
			}
			set
			{
				this.SetValue( EllipseLayout3D.DepthProperty, value );
			}
		}

		private static void OnDepthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			( ( EllipseLayout3D ) d ).OnDepthChanged( e );
		}

		public static double GetRotationOffset( DependencyObject obj )
		{
			return ( double ) obj.GetValue( EllipseLayout3D.RotationOffsetProperty );
		}

		public static void SetRotationOffset( DependencyObject obj, double value )
		{
			obj.SetValue( EllipseLayout3D.RotationOffsetProperty, value );
		}

		/// <summary>
		/// The layout is found by walking up to the nearest ItemsControl3D; if there is none, or
		/// its layout is another type, the change is not reported.
		/// </summary>
		private static void OnRotationOffsetChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			ItemsControl3D items3d = VisualTreeHelperEx.FindAncestorByType<ItemsControl3D>( d );

			if( ( items3d != null ) && ( items3d.Layout is EllipseLayout3D ) )
				( ( EllipseLayout3D ) items3d.Layout ).RaiseLayoutChanged();
		}

		public Vector3D UpDirection
		{
			get
			{
				return ( Vector3D ) this.GetValue( EllipseLayout3D.UpDirectionProperty );
			}
			set
			{
				this.SetValue( EllipseLayout3D.UpDirectionProperty, value );
			}
		}

		private static void OnUpDirectionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			( ( EllipseLayout3D ) d ).OnUpDirectionChanged( e );
		}

		#region Layout3D Overrides

		/// <summary>
		/// Produces one transform group per model, in model order; an empty models list yields an
		/// empty result because the loop never runs.
		/// </summary>
		public override List<Transform3D> GetItemTransforms( IList models, IList dataItems )
		{
			List<Transform3D> transforms = new List<Transform3D>( models.Count );

			//Calculate delta angle between each child
			double deltaTheta;
			// Example: with NaN and 4 models the step is 2π/4 = π/2 radians, a quarter turn per
			// item; a set value of 30 becomes π/6 radians.
			if( double.IsNaN( FrontLoadLayoutItemDeltaAngle ) )
				deltaTheta = ( Math.PI * 2.0 ) / models.Count;
			else
				deltaTheta = FrontLoadLayoutItemDeltaAngle * ( Math.PI / 180.0 );

			Vector3D fDir = FrontDirection;
			Vector3D uDir = UpDirection;
			//Find the start angle based critera for front direction
			Vector3D P0frontDelta = ( fDir - _positiveXAxis );
			// The start angle in radians is the angle between FrontDirection and +X, negated when
			// the difference from +X has a positive Z. For the default front +Z the difference is
			// (-1, 0, 1), the angle is 90°, and rotTheta = -π/2, which puts the first item at (0,
			// 0, Depth/2).
			double rotTheta = -Math.Sign( P0frontDelta.Z ) * MathUtils.DegreesToRadians( Vector3D.AngleBetween( fDir, Layout3D._positiveXAxis ) );

			RotateTransform3D perpRotateTransform = new RotateTransform3D();
			// For the default up +Y the rotation stays at identity. Otherwise the ring is turned
			// around the axis perpendicular to both UpDirection and +Y by the negated angle
			// between them, carrying +Y, and with it the ring's normal, onto UpDirection.
			if( uDir != _positiveYAxis )
			{
				//Angle between up vector and normal
				double UPangle = -Vector3D.AngleBetween( uDir, Layout3D._positiveYAxis );

				//Find axis by which to rotate
				Vector3D rotationNormal = Vector3D.CrossProduct( uDir, Layout3D._positiveYAxis );

				perpRotateTransform.Rotation = new AxisAngleRotation3D( rotationNormal, UPangle );
			}

			for( int i = 0; i < models.Count; i++ )
			{
				//Generate offset
				Point3D offset = new Point3D();
				TranslateTransform3D mt3d = new TranslateTransform3D();

				if( AutoSpaceChildren )
				{
					// This gives a point on a circle of radius Depth/2 in the XZ plane; the
					// widening to Width happens later through _tiltCosine.
					offset.X = Math.Cos( rotTheta ) * ( this.Depth / 2.0 );
					offset.Z = -( Math.Sin( rotTheta ) * ( this.Depth / 2.0 ) );
				}
				else
				{
					offset.Z = Depth / 2.0;
				}

				Transform3DGroup modelTransform3d = new Transform3DGroup();

				// When the front direction is not kept, each model is first turned about
				// UpDirection to follow the ellipse tangent at its angle. This rotation comes
				// before the translation, so it turns the model in place.
				if( MaintainItemModelFrontDirection == false )
				{
					//Calculate front direction at each point
					Vector tangentVect = this.GetEllipseTangent( Width / 2.0, Depth / 2.0, new Point( offset.X, -offset.Z ), rotTheta );
					//Use base vector to see what angle it forms
					double baseToTan = Vector.AngleBetween( new Vector( -1, 0 ), tangentVect );

					// Vector.AngleBetween returns degrees, which is the unit AxisAngleRotation3D
					// expects.
					RotateTransform3D rty3 = new RotateTransform3D( new AxisAngleRotation3D( this.UpDirection, baseToTan ) );

					modelTransform3d.Children.Add( rty3 );
				}

				// The up-direction tilt moves only the position, not the model, and it is applied
				// before the per-item offset and the X stretch.
				offset = perpRotateTransform.Transform( offset );

				DependencyObject dobj = models[ i ] as DependencyObject;
				if( dobj != null )
				{
					double itemRotationOffset = GetRotationOffset( dobj );
					// A nonzero offset turns the position around uDir by that many degrees; models
					// that are not dependency objects skip this and keep their ring position.
					if( itemRotationOffset != 0d )
					{
						RotateTransform3D itemOffsetTransform = new RotateTransform3D() { Rotation = new AxisAngleRotation3D( uDir, itemRotationOffset ) };
						offset = itemOffsetTransform.Transform( offset );
					}
				}

				// Dividing X by the Depth/Width ratio stretches the circle of radius Depth/2 into
				// the requested ellipse. Example: Width 4 and Depth 2 give 0.5, so a point at X =
				// 1 moves to X = 2, half the width. The division uses X after the tilt and offset,
				// so the stretch is along world X.
				if( _tiltCosine != 1d )
					offset.X = offset.X / _tiltCosine;

				mt3d.OffsetX = offset.X;
				mt3d.OffsetY = offset.Y;
				mt3d.OffsetZ = offset.Z;

				modelTransform3d.Children.Add( mt3d );

				transforms.Add( modelTransform3d );

				//move to next theta
				if( double.IsNaN( FrontLoadLayoutItemDeltaAngle ) == true )
				{
					rotTheta += deltaTheta;
				}
				else
				{
					// Steps of +1, -2, +3, -4 times Δ put items at start, start+Δ, start−Δ,
					// start+2Δ, start−2Δ, fanning out on both sides of the front.
					if( this.IsPrioritySort == true )
					{
						int posOffset = ( ( i + 1 ) % 2 == 0 ) ? -1 : 1;
						rotTheta += ( deltaTheta * posOffset * ( i + 1 ) );
					}
					else
						rotTheta += deltaTheta;
				}
			}

			return transforms;
		}

		protected override Freezable CreateInstanceCore()
		{
			return new EllipseLayout3D();
		}

		#endregion

		#region Overridables

		/// <summary>
		/// Cached Depth/Width ratio. The initial 1.0 matches the default Width and Depth of 2, and
		/// the ratio is refreshed only by the Width and Depth change handlers.
		/// </summary>
		private double _tiltCosine = 1.0;

		private void OnFrontDirectionChanged( DependencyPropertyChangedEventArgs e )
		{
		}

		private void OnWidthChanged( DependencyPropertyChangedEventArgs e )
		{
			this.SetTiltCosine();
		}

		private void OnDepthChanged( DependencyPropertyChangedEventArgs e )
		{
			this.SetTiltCosine();
		}

		private void OnUpDirectionChanged( DependencyPropertyChangedEventArgs e )
		{
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns the tangent direction at angle theta as (sin θ, −cos θ · halfHeight/halfWidth);
		/// for example, at θ = 0 with equal halves it is (0, −1).
		/// </summary>
		private Vector GetEllipseTangent( double halfWidth, double halfHeight, Point p, double theta )
		{
			Vector vt = new Vector();

			vt.Y = -Math.Cos( theta ) * ( halfHeight / halfWidth );
			vt.X = Math.Sin( theta );

			return vt;
		}

		private void SetTiltCosine()
		{
			this._tiltCosine = ( this.Depth / 2.0 ) / ( this.Width / 2.0 );
		}

		#endregion
	}
}
