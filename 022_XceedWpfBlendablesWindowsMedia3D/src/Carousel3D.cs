/*
 * Arranges generated item containers on an ellipse layout it owns, and spins that ellipse so the
 * selected item faces front. Most dependency properties are either forwarded to the
 * EllipseLayout3D in their change callbacks or read when an animation is built. Changing
 * SelectedIndex, directly or by clicking a container, computes a new front direction and animates
 * the layout's FrontDirection, raising the spin events around it. Changing State animates the
 * layout's width and depth between zero and the expanded sizes, hiding or showing children as
 * RemoveChildrenOnCollapse asks. During ISupportInitialize initialization, State changes are
 * applied at once instead of animated.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Blendables.Utils;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
	public class Carousel3D : ItemsControl3D, ISupportInitialize
	{
		/// <summary>
		/// Defaults to true and is read on each container click to decide whether the click also
		/// moves the selection.
		/// </summary>
		public static readonly DependencyProperty ClickInitiatesSelectedIndexChangeProperty =
			DependencyProperty.Register( "ClickInitiatesSelectedIndexChange", typeof( bool ),
			typeof( Carousel3D ), new UIPropertyMetadata( true ) );

		public static readonly DependencyProperty CollapseAccelerationRatioProperty =
			DependencyProperty.Register( "CollapseAccelerationRatio", typeof( double ),
			typeof( Carousel3D ), new UIPropertyMetadata( (double)0 ) );

		public static readonly DependencyProperty CollapseAnimationDurationProperty =
			DependencyProperty.Register( "CollapseAnimationDuration", typeof( Duration ),
			typeof( Carousel3D ), new UIPropertyMetadata( DefaultAnimationDuration ) );

		public static readonly DependencyProperty CollapseDecelerationRatioProperty =
			DependencyProperty.Register( "CollapseDecelerationRatio", typeof( double ),
			typeof( Carousel3D ), new UIPropertyMetadata( (double)0 ) );

		public static readonly DependencyProperty DoHitTestingProperty =
			DependencyProperty.Register( "DoHitTesting", typeof( bool ),
			typeof( Carousel3D ), new UIPropertyMetadata( true, OnDoHitTestingChanged ) );

		public static readonly DependencyProperty ExpandAccelerationRatioProperty =
			DependencyProperty.Register( "ExpandAccelerationRatio", typeof( double ),
			typeof( Carousel3D ), new UIPropertyMetadata( (double)0 ) );

		public static readonly DependencyProperty ExpandAnimationDurationProperty =
			DependencyProperty.Register( "ExpandAnimationDuration", typeof( Duration ),
			typeof( Carousel3D ), new UIPropertyMetadata( DefaultAnimationDuration ) );

		public static readonly DependencyProperty ExpandDecelerationRatioProperty =
			DependencyProperty.Register( "ExpandDecelerationRatio", typeof( double ),
			typeof( Carousel3D ), new UIPropertyMetadata( (double)0 ) );

		/// <summary>
		/// ExpandedDepth and ExpandedWidth both default to 2 and are the sizes the ellipse grows
		/// to; they are pushed to the layout immediately only while State is Expanded.
		/// </summary>
		public static readonly DependencyProperty ExpandedDepthProperty =
			DependencyProperty.Register( "ExpandedDepth", typeof( double ),
			typeof( Carousel3D ), new UIPropertyMetadata( (double)2, OnExpandedDepthChanged ) );

		public static readonly DependencyProperty ExpandedWidthProperty =
			DependencyProperty.Register( "ExpandedWidth", typeof( double ),
			typeof( Carousel3D ), new UIPropertyMetadata( (double)2, OnExpandedWidthChanged ) );

		/// <summary>
		/// NaN, the default, spreads items evenly over the full circle; any other value is a fixed
		/// step in degrees between neighbouring items, as worked out in GetFrontDirectionForIndex.
		/// </summary>
		public static readonly DependencyProperty FrontLoadLayoutItemDeltaAngleProperty =
			DependencyProperty.Register( "FrontLoadLayoutItemDeltaAngle", typeof( double ),
			typeof( Carousel3D ), new UIPropertyMetadata( double.NaN, OnFrontLoadLayoutItemDeltaAngleChanged ) );

		public static readonly DependencyProperty IsPrioritySortProperty =
			DependencyProperty.Register( "IsPrioritySort", typeof( bool ),
			typeof( Carousel3D ), new UIPropertyMetadata( false, OnIsPrioritySortChanged ) );

		/// <summary>
		/// When true, the spin duration scales with the turn angle instead of being fixed; see
		/// SetSpinAnimationConfigurableProperties.
		/// </summary>
		public static readonly DependencyProperty IsSpinDurationPerQuarterTurnProperty =
			DependencyProperty.Register( "IsSpinDurationPerQuarterTurn", typeof( bool ),
			typeof( Carousel3D ), new UIPropertyMetadata( false ) );

		public static readonly DependencyProperty MaintainItemModelFrontDirectionProperty =
			DependencyProperty.Register( "MaintainItemModelFrontDirection", typeof( bool ),
			typeof( Carousel3D ), new UIPropertyMetadata( true, OnMaintainItemModelFrontDirectionChanged ) );

		public static readonly DependencyProperty RemoveChildrenOnCollapseProperty =
			DependencyProperty.Register( "RemoveChildrenOnCollapse", typeof( bool ),
			typeof( Carousel3D ), new UIPropertyMetadata( true, OnRemoveChildrenOnCollapseChanged ) );

		/// <summary>
		/// Setting a different value spins the carousel; the callback indexes Items directly, so
		/// the value has to be a valid position in Items.
		/// </summary>
		public static readonly DependencyProperty SelectedIndexProperty =
			DependencyProperty.Register( "SelectedIndex", typeof( int ),
			typeof( Carousel3D ), new UIPropertyMetadata( 0, OnSelectedIndexChanged ) );

		public static readonly DependencyProperty SelectedItemOffsetAngleProperty =
			DependencyProperty.Register( "SelectedItemOffsetAngle", typeof( double ),
			typeof( Carousel3D ), new UIPropertyMetadata( (double)0, OnSelectedItemOffsetAngleChanged ) );

		public static readonly DependencyProperty SelectedIndexChangedAccelerationRatioProperty =
			DependencyProperty.Register( "SelectedIndexChangedAccelerationRatio", typeof( double ),
			typeof( Carousel3D ), new UIPropertyMetadata( (double)0 ) );

		public static readonly DependencyProperty SelectedIndexChangedAnimationDurationProperty =
			DependencyProperty.Register( "SelectedIndexChangedAnimationDuration", typeof( Duration ),
			typeof( Carousel3D ), new UIPropertyMetadata( DefaultAnimationDuration ) );

		public static readonly DependencyProperty SelectedIndexChangedDecelerationRatioProperty =
			DependencyProperty.Register( "SelectedIndexChangedDecelerationRatio", typeof( double ),
			typeof( Carousel3D ), new UIPropertyMetadata( (double)0 ) );

		/// <summary>
		/// Defaults to Expanded, so the change callback runs only when State is set to a different
		/// value.
		/// </summary>
		public static readonly DependencyProperty StateProperty =
			DependencyProperty.Register( "State", typeof( Carousel3DState ),
			typeof( Carousel3D ), new UIPropertyMetadata( Carousel3DState.Expanded, OnStateChanged ) );

		/// <summary>
		/// Defaults to the positive Y axis and is copied into the layout whenever it changes.
		/// </summary>
		public static readonly DependencyProperty UpDirectionProperty =
			DependencyProperty.Register( "UpDirection", typeof( Vector3D ), typeof( Carousel3D ),
			new UIPropertyMetadata( Layout3D._positiveYAxis, OnUpDirectionChanged ) );

		/// <summary>
		/// True between BeginInit and EndInit; it makes OnStateChanged size the layout directly
		/// instead of animating it.
		/// </summary>
		private bool _isInitializing;
		/// <summary>
		/// Created in the constructor and assigned as Layout; every layout-related callback writes
		/// into it, so it is set before any property callback can run.
		/// </summary>
		private EllipseLayout3D _ellipseLayout;
		/// <summary>
		/// The item last selected, kept so the selection can follow that item when the children are
		/// resynchronized with Items.
		/// </summary>
		private object _selectedItem;

		#region ClickInitiatesSelectedIndexChange Property

		public bool ClickInitiatesSelectedIndexChange
		{
			get
			{
				return (bool)GetValue( ClickInitiatesSelectedIndexChangeProperty );
			}
			set
			{
				SetValue( ClickInitiatesSelectedIndexChangeProperty, value );
			}
		}

		#endregion

		#region CollapseAccelerationRatio Property

		public double CollapseAccelerationRatio
		{
			get
			{
				return (double)GetValue( CollapseAccelerationRatioProperty );
			}
			set
			{
				SetValue( CollapseAccelerationRatioProperty, value );
			}
		}

		#endregion

		#region CollapseAnimationDuration Property

		public Duration CollapseAnimationDuration
		{
			get
			{
				return (Duration)GetValue( CollapseAnimationDurationProperty );
			}
			set
			{
				SetValue( CollapseAnimationDurationProperty, value );
			}
		}

		#endregion

		#region CollapseDecelerationRatio Property

		public double CollapseDecelerationRatio
		{
			get
			{
				return (double)GetValue( CollapseDecelerationRatioProperty );
			}
			set
			{
				SetValue( CollapseDecelerationRatioProperty, value );
			}
		}

		#endregion

		#region DoHitTesting Property

		public bool DoHitTesting
		{
			get
			{
				return (bool)GetValue( DoHitTestingProperty );
			}
			set
			{
				SetValue( DoHitTestingProperty, value );
			}
		}

		private static void OnDoHitTestingChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
		}

		#endregion

		#region ExpandAccelerationRatio Property

		public double ExpandAccelerationRatio
		{
			get
			{
				return (double)GetValue( ExpandAccelerationRatioProperty );
			}
			set
			{
				SetValue( ExpandAccelerationRatioProperty, value );
			}
		}

		#endregion

		#region ExpandAnimationDuration Property

		public Duration ExpandAnimationDuration
		{
			get
			{
				return (Duration)GetValue( ExpandAnimationDurationProperty );
			}
			set
			{
				SetValue( ExpandAnimationDurationProperty, value );
			}
		}

		#endregion

		#region ExpandDecelerationRatio Property

		public double ExpandDecelerationRatio
		{
			get
			{
				return (double)GetValue( ExpandDecelerationRatioProperty );
			}
			set
			{
				SetValue( ExpandDecelerationRatioProperty, value );
			}
		}

		#endregion

		#region ExpandedDepth Property

		public double ExpandedDepth
		{
			get
			{
				return (double)GetValue( ExpandedDepthProperty );
			}
			set
			{
				SetValue( ExpandedDepthProperty, value );
			}
		}

		private static void OnExpandedDepthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Carousel3D carousel = (Carousel3D)d;
			carousel.OnExpandedDepthChanged( e );
		}

		#endregion

		#region ExpandedWidth Property

		public double ExpandedWidth
		{
			get
			{
				return (double)GetValue( ExpandedWidthProperty );
			}
			set
			{
				SetValue( ExpandedWidthProperty, value );
			}
		}

		private static void OnExpandedWidthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Carousel3D carousel = (Carousel3D)d;
			carousel.OnExpandedWidthChanged( e );
		}

		#endregion

		#region FrontLoadLayoutItemDeltaAngle Property

		public double FrontLoadLayoutItemDeltaAngle
		{
			get
			{
				return (double)GetValue( FrontLoadLayoutItemDeltaAngleProperty );
			}
			set
			{
				SetValue( FrontLoadLayoutItemDeltaAngleProperty, value );
			}
		}

		private static void OnFrontLoadLayoutItemDeltaAngleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Carousel3D carousel = (Carousel3D)d;
			// Forwarded to the layout, while GetFrontDirectionForIndex reads the carousel's own
			// value, so both use the same step.
			carousel._ellipseLayout.FrontLoadLayoutItemDeltaAngle = (double)e.NewValue;
		}

		#endregion

		#region IsPrioritySort Property

		public bool IsPrioritySort
		{
			get
			{
				return (bool)GetValue( IsPrioritySortProperty );
			}
			set
			{
				SetValue( IsPrioritySortProperty, value );
			}
		}

		private static void OnIsPrioritySortChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Carousel3D carousel = (Carousel3D)d;
			carousel._ellipseLayout.IsPrioritySort = (bool)e.NewValue;
		}

		#endregion

		#region IsSpinDurationPerQuarterTurn Property

		public bool IsSpinDurationPerQuarterTurn
		{
			get
			{
				return (bool)GetValue( IsSpinDurationPerQuarterTurnProperty );
			}
			set
			{
				SetValue( IsSpinDurationPerQuarterTurnProperty, value );
			}
		}

		#endregion

		#region MaintainItemModelFrontDirection Property

		public bool MaintainItemModelFrontDirection
		{
			get
			{
				return (bool)GetValue( MaintainItemModelFrontDirectionProperty );
			}
			set
			{
				SetValue( MaintainItemModelFrontDirectionProperty, value );
			}
		}

		private static void OnMaintainItemModelFrontDirectionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Carousel3D carousel = (Carousel3D)d;
			carousel._ellipseLayout.MaintainItemModelFrontDirection = (bool)e.NewValue;
		}

		#endregion

		#region RemoveChildrenOnCollapse Property

		public bool RemoveChildrenOnCollapse
		{
			get
			{
				return (bool)GetValue( RemoveChildrenOnCollapseProperty );
			}
			set
			{
				SetValue( RemoveChildrenOnCollapseProperty, value );
			}
		}

		private static void OnRemoveChildrenOnCollapseChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Carousel3D carousel = (Carousel3D)d;
			carousel.OnRemoveChildrenOnCollapseChanged( e );
		}

		#endregion

		#region SelectedIndex Property

		public int SelectedIndex
		{
			get
			{
				return (int)GetValue( SelectedIndexProperty );
			}
			set
			{
				SetValue( SelectedIndexProperty, value );
			}
		}

		private static void OnSelectedIndexChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Carousel3D carousel = (Carousel3D)d;
			carousel.OnSelectedIndexChanged( e );
		}

		#endregion

		#region SelectedItemOffsetAngle Property

		public double SelectedItemOffsetAngle
		{
			get
			{
				return (double)GetValue( SelectedItemOffsetAngleProperty );
			}
			set
			{
				SetValue( SelectedItemOffsetAngleProperty, value );
			}
		}

		private static void OnSelectedItemOffsetAngleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Carousel3D carousel = (Carousel3D)d;
			carousel.OnSelectedItemOffsetAngleChanged( e );
		}

		#endregion

		#region SelectedIndexChangedAccelerationRatio Property

		public double SelectedIndexChangedAccelerationRatio
		{
			get
			{
				return (double)GetValue( SelectedIndexChangedAccelerationRatioProperty );
			}
			set
			{
				SetValue( SelectedIndexChangedAccelerationRatioProperty, value );
			}
		}

		#endregion

		#region SelectedIndexChangedAnimationDuration Property

		public Duration SelectedIndexChangedAnimationDuration
		{
			get
			{
				return (Duration)GetValue( SelectedIndexChangedAnimationDurationProperty );
			}
			set
			{
				SetValue( SelectedIndexChangedAnimationDurationProperty, value );
			}
		}

		#endregion

		#region SelectedIndexChangedDecelerationRatio Property

		public double SelectedIndexChangedDecelerationRatio
		{
			get
			{
				return (double)GetValue( SelectedIndexChangedDecelerationRatioProperty );
			}
			set
			{
				SetValue( SelectedIndexChangedDecelerationRatioProperty, value );
			}
		}

		#endregion

		#region State Property

		public Carousel3DState State
		{
			get
			{
				return (Carousel3DState)GetValue( StateProperty );
			}
			set
			{
				SetValue( StateProperty, value );
			}
		}

		private static void OnStateChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Carousel3D carousel = (Carousel3D)d;
			carousel.OnStateChanged( e );
		}

		#endregion

		#region UpDirection Property

		public Vector3D UpDirection
		{
			get
			{
				return (Vector3D)GetValue( UpDirectionProperty );
			}
			set
			{
				SetValue( UpDirectionProperty, value );
			}
		}

		private static void OnUpDirectionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			Carousel3D carousel = (Carousel3D)d;
			carousel.OnUpDirectionChanged( e );
		}

		#endregion

		public event Carousel3DItemClickedEventHandler Carousel3DItemClicked;

		public event EventHandler SpinAnimationStarting;
		public event EventHandler SpinAnimationCompleted;
		public event EventHandler SelectedIndexChanged;

		public Carousel3D()
		{
			// The layout starts at the expanded size, matching the default State; it is resized
			// through the State callback or through ExpandedWidth and ExpandedDepth changes while
			// expanded.
			_ellipseLayout = new EllipseLayout3D();
			_ellipseLayout.Width = this.ExpandedWidth;
			_ellipseLayout.Depth = this.ExpandedDepth;

			this.Layout = _ellipseLayout;
		}

		/// <summary>
		/// Static forms of the instance lookups, taking the carousel as an explicit argument.
		/// </summary>
		public static Visual3D GetVisual3DChildFromItemIndex( Carousel3D parent, int index )
		{
			return parent.GetChildFromItemIndex( index );
		}

		public static int GetItemIndexFromChildVisual3D( Carousel3D parent, Visual3D child )
		{
			return parent.GetItemIndexFromChildVisual3D( child );
		}

		public object GetItemClosestToDirection( Vector3D direction )
		{
			return null;
		}

		public override Visual3D GetChildFromItemIndex( int itemIndex )
		{
			// Returns null instead of calling the base when no child visuals exist yet, for
			// example before containers are generated.
			if( this.Visual3DChildrenCount == 0 )
				return null;

			return base.GetChildFromItemIndex( itemIndex );
		}

		protected override Visual3D GetContainerVisual3D()
		{
			// Each item gets a fresh ContainerUIElement3D whose left-button press goes to
			// carouselItem_MouseLeftButtonDown; this is how clicks on items reach the carousel.
			ContainerUIElement3D container = new ContainerUIElement3D();
			container.MouseLeftButtonDown += carouselItem_MouseLeftButtonDown;

			return container;
		}

		protected override void OnItemModelsGenerated()
		{
			base.OnItemModelsGenerated();
		}

		protected override void OnChildrenSynchronized()
		{
			// After the children match Items again, the selection is reconciled with the
			// remembered item and the front direction is snapped to it without animation.
			base.OnChildrenSynchronized();

			// With no visible items, the selection and front direction are left as they are.
			if( this.GetVisibleItemCount() == 0 )
				return;

			// Assigning a different SelectedIndex here runs OnSelectedIndexChanged, which starts a
			// spin animation; the lines below cancel it.
			if( this.Items.Contains( _selectedItem ) )
			{
				// Make sure the SelectedIndex matches the SelectedItem.
				SelectedIndex = this.Items.IndexOf( _selectedItem );
			}
			else
			{
				// The SelectedItem has been removed, restore the SelectedIndex to the first item.
				SelectedIndex = 0;
				// Assigned explicitly because, when SelectedIndex is already 0, the assignment
				// above does not fire the change callback that would otherwise set _selectedItem.
				_selectedItem = this.Items[ 0 ];
			}

			Vector3D newFrontDirection = GetFrontDirectionForIndex( this.SelectedIndex );
			// Any running or held FrontDirection animation must be cleared first; otherwise its
			// value would keep overriding the local value set on the next line.
			_ellipseLayout.BeginAnimation( EllipseLayout3D.FrontDirectionProperty, null );
			_ellipseLayout.FrontDirection = newFrontDirection;
		}

		/// <summary>
		/// Builds a spin animation from the layout's current FrontDirection to the direction for
		/// newIndex and runs it; when animate is false, the same animation runs with zero duration,
		/// so the value jumps but still goes through the animation and its Completed handler.
		/// </summary>
		private void CalculateAndSetFrontDirection( int newIndex, bool animate )
		{
			Vector3D newFrontDirection = GetFrontDirectionForIndex( newIndex );
			AnimationTimeline animation;

			// AngleBetween returns degrees between 0 and 180; the value picks the half-turn case
			// below and, with IsSpinDurationPerQuarterTurn, sets the spin duration.
			double angleBetween = Vector3D.AngleBetween( _ellipseLayout.FrontDirection, newFrontDirection );

			if( DoubleHelper.AreVirtuallyEqual( angleBetween, 180 ) )
			{
				// Using Vector3DAnimation with values where the angle between the two values is 180 degrees
				// will cause it to stop at the FromValue and execute directly to the ToValue, Completed
				// event is also raised with no pause at all. The FrontDirection property with always have
				// the toValue.

				Vector3D projectedDirection = new Vector3D( _ellipseLayout.FrontDirection.X, 0, _ellipseLayout.FrontDirection.Z );
				Vector3D perpendicularVector = Layout3D._positiveYAxis;

				// The current direction, with its Y part dropped, is turned a quarter turn about
				// +Y to get a defined midpoint for the half turn; for example, a current direction
				// of (0,0,1) gives an intermediate vector of (1,0,0).
				Vector3D intermediateVector = new RotateTransform3D()
				{
					Rotation = new AxisAngleRotation3D( perpendicularVector, 90 )
				}.Transform( projectedDirection );

				Vector3DAnimationUsingKeyFrames animation2 = new Vector3DAnimationUsingKeyFrames();
				SetSpinAnimationConfigurableProperties( animation2, angleBetween );

				Vector3D projectedNewFrontDirection = new Vector3D( newFrontDirection.X, 0, newFrontDirection.Z );

				// The first half of the duration reaches the side point and the second half
				// reaches the target, also with its Y part dropped, so both key frames lie in the
				// XZ plane.
				animation2.KeyFrames.Add( new LinearVector3DKeyFrame( intermediateVector, KeyTime.FromPercent( 0.5d ) ) );
				animation2.KeyFrames.Add( new LinearVector3DKeyFrame( projectedNewFrontDirection, KeyTime.FromPercent( 1 ) ) );

				animation = animation2;
			}
			else
			{
				Vector3DAnimation animation1 = new Vector3DAnimation();
				animation1.To = newFrontDirection;
				SetSpinAnimationConfigurableProperties( animation1, angleBetween );
				animation = animation1;
			}

			// The handler is attached in both branches, so SpinAnimationCompleted follows a
			// non-animated change as well as an animated one.
			animation.Completed += new EventHandler( HandleFronDirectionAnimationCompleted );

			// SpinAnimationStarting is raised on every call, including the non-animated case.
			if( this.SpinAnimationStarting != null )
				this.SpinAnimationStarting( this, new EventArgs() );

			if( animate )
			{
				_ellipseLayout.BeginAnimation( EllipseLayout3D.FrontDirectionProperty, animation );
			}
			else
			{
				// A zero duration replaces the one set by SetSpinAnimationConfigurableProperties,
				// so the direction reaches its target at once.
				animation.Duration = new Duration( TimeSpan.FromMilliseconds( 0 ) );
				_ellipseLayout.BeginAnimation( EllipseLayout3D.FrontDirectionProperty, animation );
			}
		}

		private void HandleFronDirectionAnimationCompleted( object sender, EventArgs e )
		{
			if( this.SpinAnimationCompleted != null )
				this.SpinAnimationCompleted( this, e );
		}

		/// <summary>
		/// Maps an item index to the front direction that brings that item to the front. The angle
		/// comes from even spacing when FrontLoadLayoutItemDeltaAngle is NaN, or from a fixed step
		/// otherwise, with SelectedItemOffsetAngle added; the layout's default front direction is
		/// then turned by minus that angle about +Y.
		/// </summary>
		private Vector3D GetFrontDirectionForIndex( int newIndex )
		{
			Vector3D newFrontDirection;
			double newFrontDirectionAngle;

			if( Double.IsNaN( this.FrontLoadLayoutItemDeltaAngle ) )
			{
				// For example, 8 active items and index 3 give 2π/8 × 3 = 3π/4, a turn of 135
				// degrees.
				newFrontDirectionAngle = ( ( 2 * Math.PI ) / _itemModelManager.ActiveItemCount ) * newIndex;
			}
			else
			{
				if( this.IsPrioritySort )
				{
					// Even indexes go to one side (-1) and odd ones to the other (+1), alternating
					// outward from the front: with a 30 degree step, indexes 0, 1, 2, 3 and 4 give
					// 0, 30, -30, 60 and -60 degrees.
					int leftOrRightIndex = ( newIndex % 2 == 0 ) ? -1 : 1;
					int leftOrRightCount = ( ( leftOrRightIndex == 1 ) ? newIndex + 1 : newIndex ) / 2;

					newFrontDirectionAngle = ( MathUtils.DegreesToRadians(
						this.FrontLoadLayoutItemDeltaAngle ) * leftOrRightIndex ) * leftOrRightCount;
				}
				else
				{
					// Without priority sort, each index is one more step; for example, a step of
					// 20 and index 4 give 80 degrees.
					newFrontDirectionAngle = MathUtils.DegreesToRadians(
						this.FrontLoadLayoutItemDeltaAngle ) * newIndex;
				}
			}

			if( this.SelectedItemOffsetAngle != 0 )
			{
				newFrontDirectionAngle += MathUtils.DegreesToRadians( this.SelectedItemOffsetAngle );
			}

			RotateTransform3D spinTransform = new RotateTransform3D();
			AxisAngleRotation3D rotation;
			// Angles are worked in radians above and converted back here, because
			// AxisAngleRotation3D takes degrees.
			rotation = new AxisAngleRotation3D( Layout3D._positiveYAxis,
				-MathUtils.RadiansToDegrees( newFrontDirectionAngle ) );

			spinTransform.Rotation = rotation;

			// The layout's registered default FrontDirection is the zero-angle reference, so the
			// result does not depend on the current spin.
			newFrontDirection = spinTransform.Transform( (Vector3D)EllipseLayout3D.FrontDirectionProperty.DefaultMetadata.DefaultValue );

			return newFrontDirection;
		}

		private void OnExpandedDepthChanged( DependencyPropertyChangedEventArgs e )
		{
			// While collapsed, the new value is only stored; it becomes the To value of the next
			// expand animation.
			if( this.State == Carousel3DState.Expanded )
			{
				// If we are in the expanded state, we can change the value without triggering an animation.
				_ellipseLayout.BeginAnimation( EllipseLayout3D.DepthProperty, null );
				_ellipseLayout.Depth = (double)e.NewValue;
			}
		}

		private void OnExpandedWidthChanged( DependencyPropertyChangedEventArgs e )
		{
			if( this.State == Carousel3DState.Expanded )
			{
				// If we are in the expanded state, we can change the value without triggering an animation.
				_ellipseLayout.BeginAnimation( EllipseLayout3D.WidthProperty, null );
				_ellipseLayout.Width = (double)e.NewValue;
			}
		}

		private void OnRemoveChildrenOnCollapseChanged( DependencyPropertyChangedEventArgs e )
		{
			bool removeChildrenOnCollapse = (bool)e.NewValue;

			// While expanded, nothing changes here; the new value is read the next time State
			// changes.
			if( this.State == Carousel3DState.Collapsed )
			{
				// The  following code should be triggered only if we are collpased.
				if( removeChildrenOnCollapse )
				{
					// We are collapsed, we were showing the children
					// and we now want to remove the children.
					HideChildren();
				}
				else
				{
					// We are collapsed, we were not showing the children
					// because of RemoveChildrenOnCollapse
					// and we now want to show the children.
					ShowChildren();
				}
			}
		}

		private void OnSelectedIndexChanged( DependencyPropertyChangedEventArgs e )
		{
			int newIndex = (int)e.NewValue;
			// Items is indexed without a range check, so an index outside Items throws here before
			// any event is raised.
			_selectedItem = this.Items[ newIndex ];

			// SelectedIndexChanged is raised before the spin animation is created, so handlers see
			// the new index while the layout still faces the old item.
			if( SelectedIndexChanged != null )
				SelectedIndexChanged( this, new EventArgs() );

			CalculateAndSetFrontDirection( newIndex, true );
		}

		private void OnSelectedItemOffsetAngleChanged( DependencyPropertyChangedEventArgs e )
		{
			// The offset is re-applied without animation, so changing it snaps the carousel to the
			// new angle.
			CalculateAndSetFrontDirection( this.SelectedIndex, false );
		}

		private void OnStateChanged( DependencyPropertyChangedEventArgs e )
		{
			// During initialization, the layout is sized directly from the new State and children
			// are shown or hidden at once; afterwards, width and depth are animated to the target
			// size.
			if( _isInitializing )
			{
				// Do not animate anything added initially by XAML.
				if( this.State == Carousel3DState.Expanded )
				{
					_ellipseLayout.Width = this.ExpandedWidth;
					_ellipseLayout.Depth = this.ExpandedDepth;
					ShowChildren();
				}
				else
				{
					_ellipseLayout.Width = 0;
					_ellipseLayout.Depth = 0;

					if( this.RemoveChildrenOnCollapse == false )
					{
						ShowChildren();
					}
					else
					{
						HideChildren();
					}
				}
			}
			else
			{
				// Width and depth are separate layout properties, so each gets its own animation
				// with the same timing settings.
				DoubleAnimation widthAnimation = new DoubleAnimation();
				DoubleAnimation depthAnimation = new DoubleAnimation();

				if( (Carousel3DState)e.NewValue == Carousel3DState.Collapsed )
				{
					widthAnimation.To = 0;
					depthAnimation.To = 0;
					SetCollapseAnimationConfigurableProperties( widthAnimation );
					SetCollapseAnimationConfigurableProperties( depthAnimation );

					if( this.RemoveChildrenOnCollapse )
					{
						// Children are hidden only after the width animation finishes, so they
						// stay visible while the ellipse shrinks; the depth animation has no
						// handler.
						widthAnimation.Completed += ( sender, e2 ) =>
						{
							HideChildren();
						};
					}
				}
				else
				{
					widthAnimation.To = this.ExpandedWidth;
					depthAnimation.To = this.ExpandedDepth;

					SetExpandAnimationConfigurableProperties( widthAnimation );
					SetExpandAnimationConfigurableProperties( depthAnimation );

					// Children are shown before the animations begin, so they are visible while
					// the ellipse grows from zero.
					if( this.RemoveChildrenOnCollapse )
						ShowChildren();
				}

				_ellipseLayout.BeginAnimation( EllipseLayout3D.WidthProperty, widthAnimation );
				_ellipseLayout.BeginAnimation( EllipseLayout3D.DepthProperty, depthAnimation );
			}
		}

		private void OnUpDirectionChanged( DependencyPropertyChangedEventArgs e )
		{
			_ellipseLayout.UpDirection = (Vector3D)e.NewValue;
		}

		private void RaiseCarousel3DItemClicked( Visual3D visual3D, int index )
		{
			// The event arguments are built only when a handler is attached.
			if( Carousel3DItemClicked != null )
			{
				Carousel3DItemClickedEventArgs e = new Carousel3DItemClickedEventArgs();
				e.Visual3DClicked = visual3D;
				e.ItemIndex = index;

				Carousel3DItemClicked( this, e );
			}
		}

		private void SetCollapseAnimationConfigurableProperties( AnimationTimeline animation )
		{
			// Copies the collapse timing onto one animation; the acceleration and deceleration
			// ratios must sum to at most 1 for WPF to run it.
			animation.Duration = this.CollapseAnimationDuration;
			animation.AccelerationRatio = this.CollapseAccelerationRatio;
			animation.DecelerationRatio = this.CollapseDecelerationRatio;
		}

		private void SetExpandAnimationConfigurableProperties( AnimationTimeline animation )
		{
			animation.Duration = this.ExpandAnimationDuration;
			animation.AccelerationRatio = this.ExpandAccelerationRatio;
			animation.DecelerationRatio = this.ExpandDecelerationRatio;
		}

		private void SetSpinAnimationConfigurableProperties( AnimationTimeline animation, double angle )
		{
			Duration duration;

			// Per quarter turn, the configured duration covers 90 degrees and is scaled by
			// angle/90; for example, 400 ms and a 135 degree turn give 600 ms. Reading
			// Duration.TimeSpan requires a time-span duration, not Automatic or Forever.
			if( this.IsSpinDurationPerQuarterTurn )
			{
				duration = new Duration( TimeSpan.FromMilliseconds(
					this.SelectedIndexChangedAnimationDuration.TimeSpan.TotalMilliseconds *
					( angle / 90D ) ) );
			}
			else
			{
				duration = this.SelectedIndexChangedAnimationDuration;
			}

			animation.Duration = duration;
			animation.AccelerationRatio = this.SelectedIndexChangedAccelerationRatio;
			animation.DecelerationRatio = this.SelectedIndexChangedDecelerationRatio;
		}

		private void carouselItem_MouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			// sender is the container created in GetContainerVisual3D. The click event is raised
			// before SelectedIndex changes, so handlers still see the previous selection. Clicking
			// the item that is already selected leaves SelectedIndex unchanged and starts no spin.
			if( this.DoHitTesting )
			{
				int itemIndex = GetItemIndexFromChildVisual3D( (Visual3D)sender );
				RaiseCarousel3DItemClicked( (Visual3D)sender, itemIndex );

				if( this.ClickInitiatesSelectedIndexChange )
				{
					this.SelectedIndex = itemIndex;
				}
			}
		}

		#region ISupportInitialize Members

		void ISupportInitialize.BeginInit()
		{
			// Implemented explicitly; while the flag is set, OnStateChanged applies State without
			// animation, for example when State is set in XAML.
			base.BeginInit();
			_isInitializing = true;
		}

		void ISupportInitialize.EndInit()
		{
			base.EndInit();
			// Cleared after base.EndInit returns, so State changes made during that call are still
			// treated as initial.
			_isInitializing = false;
		}

		#endregion
	}
}
