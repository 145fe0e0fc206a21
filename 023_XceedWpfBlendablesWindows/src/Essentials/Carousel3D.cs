/*
 * Drives a 3D carousel by owning an ellipse layout and turning its front direction so the selected
 * item faces forward. Property changes go through static callbacks into instance handlers. These
 * handlers either forward values to the layout or start WPF animations on its FrontDirection,
 * Width and Depth. A selection change records the selected item, raises SelectedIndexChanged, then
 * computes a target direction and spins toward it, with a separate keyframe path for a half turn.
 * Collapsing and expanding animate the ellipse size and hide or show children, and are applied at
 * once while ISupportInitialize initialization is under way. Hit testing is set up once a
 * per-frame check finds the enclosing Viewport3D.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using WindowsCompositionTarget = System.Windows.Media.CompositionTarget;
using Xceed.Wpf.Blendables.Utils;
using Xceed.Wpf.Blendables.Utils.Media;
using Xceed.Wpf.Blendables.Windows.Media3D;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
    /// <summary>
    /// The layout is fixed to an ellipse in the constructor, and most appearance properties here
    /// are mirrored onto that layout rather than used directly.
    /// </summary>
    public class Carousel3D : ItemsContainer3D, ISupportInitialize
    {
        #region Object methods

        /// <summary>
        /// Raised from a container's click before any selection change, so handlers still see the
        /// previous SelectedIndex.
        /// </summary>
        public event Carousel3DItemClickedEventHandler Carousel3DItemClicked;

        /// <summary>
        /// The ellipse starts at ExpandedWidth and ExpandedDepth, matching the default State; the
        /// State and Expanded size handlers resize it afterwards.
        /// </summary>
        public Carousel3D()
            : base()
        {
            // We create a EllipseLayout3D in code since it's without a doubt the right layout to use for a Carousel3D.
            _ellipseLayout = new EllipseLayout3D();

            // We keep a reference to the EllipseLayout3D for quick access through code.

            _ellipseLayout.Width = this.ExpandedWidth;
            _ellipseLayout.Depth = this.ExpandedDepth;

            Layout = _ellipseLayout;
            // The carousel is not yet in a visual tree during construction, so the search for its
            // Viewport3D is deferred to rendered frames.
            WindowsCompositionTarget.Rendering += new EventHandler(RegisterParentViewport3DForHitManagement);
        }

        /// <summary>
        /// Static wrapper over the override below, which returns null while the carousel has no
        /// children.
        /// </summary>
        public static Visual3D GetVisual3DChildFromItemIndex(Carousel3D parent, int index)
        {
            return parent.GetChildFromItemIndex(index);
        }

        /// <summary>
        /// Static form of the instance lookup that maps a container visual back to its item index.
        /// </summary>
        public static int GetItemIndexFromChildVisual3D(Carousel3D parent, Visual3D child)
        {
            return parent.GetItemIndexFromChildVisual3D(child);
        }

        public System.Object GetItemClosestToDirection(Vector3D direction)
        {
            return null;
        }

        #endregion Object methods

        #region Object fields

        /// <summary>
        /// The same instance assigned to Layout, kept typed so its ellipse-specific dependency
        /// properties can be set and animated directly.
        /// </summary>
        private readonly EllipseLayout3D _ellipseLayout;
        /// <summary>
        /// Null until the per-frame check finds an ancestor Viewport3D; ConfigureHitTesting does
        /// nothing while it is null.
        /// </summary>
        private Viewport3D _parentViewport3D;

        /// <summary>
        /// True between BeginInit and EndInit, during which State changes are applied at once
        /// instead of animated.
        /// </summary>
        private bool _isInitializing;

        #endregion Object fields


        #region Instance properties

        /// <summary>
        /// The selected data item, kept so OnChildrenSynchronized can find its new index after
        /// children are regenerated.
        /// </summary>
        private object _selectedItem;

        #endregion Instance properties

        #region ClickInitiatesSelectedIndexChange dependency property

        /// <summary>
        /// When true, clicking an item makes it the selected one and spins it to the front; the
        /// item click event is raised either way.
        /// </summary>
        public static readonly DependencyProperty ClickInitiatesSelectedIndexChangeProperty =
            DependencyProperty.Register
            (
                "ClickInitiatesSelectedIndexChange",
                typeof( bool ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( true )
            );

        public bool ClickInitiatesSelectedIndexChange
        {
            get
            {
                return ( bool )GetValue( ClickInitiatesSelectedIndexChangeProperty );
            }

            set
            {
                SetValue( ClickInitiatesSelectedIndexChangeProperty, value );
            }
        }

        #endregion

        #region CollapseAccelerationRatio dependency property

        /// <summary>
        /// The three collapse settings are copied onto both the width and the depth animation by
        /// SetCollapseAnimationConfigurableProperties.
        /// </summary>
        public static readonly DependencyProperty CollapseAccelerationRatioProperty =
            DependencyProperty.Register
            (
                "CollapseAccelerationRatio",
                typeof( double ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( 0d )
            );

        public double CollapseAccelerationRatio
        {
            get
            {
                return ( double )GetValue( CollapseAccelerationRatioProperty );
            }

            set
            {
                SetValue( CollapseAccelerationRatioProperty, value );
            }
        }

        #endregion

        #region CollapseDuration dependency property

        public static readonly DependencyProperty CollapseAnimationDurationProperty =
            DependencyProperty.Register
            (
                "CollapseAnimationDuration",
                typeof( Duration ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( DefaultAnimationDuration )
            );

        public Duration CollapseAnimationDuration
        {
            get
            {
                return ( Duration )GetValue( CollapseAnimationDurationProperty );
            }

            set
            {
                SetValue( CollapseAnimationDurationProperty, value );
            }
        }

        #endregion

        #region CollapseDecelerationRatio dependency property

        public static readonly DependencyProperty CollapseDecelerationRatioProperty =
            DependencyProperty.Register
            (
                "CollapseDecelerationRatio",
                typeof( double ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( 0d )
            );

        public double CollapseDecelerationRatio
        {
            get
            {
                return ( double )GetValue( CollapseDecelerationRatioProperty );
            }

            set
            {
                SetValue( CollapseDecelerationRatioProperty, value );
            }
        }

        #endregion

        #region DoHitTesting dependency property

        /// <summary>
        /// Changing this re-runs ConfigureHitTesting, which unregisters the viewport and registers
        /// it again only while this is true.
        /// </summary>
        public static readonly DependencyProperty DoHitTestingProperty =
            DependencyProperty.Register
            (
                "DoHitTesting",
                typeof( bool ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( true, new PropertyChangedCallback( OnDoHitTestingChanged ) )
            );

        public bool DoHitTesting
        {
            get
            {
                return ( bool )GetValue( DoHitTestingProperty );
            }

            set
            {
                SetValue( DoHitTestingProperty, value );
            }
        }

        private static void OnDoHitTestingChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D.ConfigureHitTesting();
        }

        #endregion

        #region ExpandAccelerationRatio dependency property

        /// <summary>
        /// Expand counterparts of the collapse settings, applied by
        /// SetExpandAnimationConfigurableProperties.
        /// </summary>
        public static readonly DependencyProperty ExpandAccelerationRatioProperty =
            DependencyProperty.Register
            (
                "ExpandAccelerationRatio",
                typeof( double ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( 0d )
            );

        public double ExpandAccelerationRatio
        {
            get
            {
                return ( double )GetValue( ExpandAccelerationRatioProperty );
            }

            set
            {
                SetValue( ExpandAccelerationRatioProperty, value );
            }
        }

        #endregion

        #region ExpandDuration dependency property

        public static readonly DependencyProperty ExpandAnimationDurationProperty =
            DependencyProperty.Register
            (
                "ExpandAnimationDuration",
                typeof( Duration ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( DefaultAnimationDuration )
            );

        public Duration ExpandAnimationDuration
        {
            get
            {
                return ( Duration )GetValue( ExpandAnimationDurationProperty );
            }

            set
            {
                SetValue( ExpandAnimationDurationProperty, value );
            }
        }

        #endregion

        #region ExpandDecelerationRatio dependency property

        public static readonly DependencyProperty ExpandDecelerationRatioProperty =
            DependencyProperty.Register
            (
                "ExpandDecelerationRatio",
                typeof( double ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( 0d )
            );

        public double ExpandDecelerationRatio
        {
            get
            {
                return ( double )GetValue( ExpandDecelerationRatioProperty );
            }

            set
            {
                SetValue( ExpandDecelerationRatioProperty, value );
            }
        }

        #endregion

        #region ExpandedDepth dependency property

        /// <summary>
        /// Depth used for the ellipse when expanded; a change made while collapsed is stored and
        /// used by the next expand.
        /// </summary>
        public static readonly DependencyProperty ExpandedDepthProperty =
            DependencyProperty.Register
            (
                "ExpandedDepth",
                typeof( double ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( 2d, new PropertyChangedCallback( OnExpandedDepthChanged ) )
            );

        public double ExpandedDepth
        {
            get
            {
                return ( double )GetValue( ExpandedDepthProperty );
            }

            set
            {
                SetValue( ExpandedDepthProperty, value );
            }
        }

        private static void OnExpandedDepthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D.OnExpandedDepthChanged( e );
        }

        #endregion

        #region ExpandedWidth dependency property

        /// <summary>
        /// Width used for the ellipse when expanded; a change made while collapsed is stored and
        /// used by the next expand.
        /// </summary>
        public static readonly DependencyProperty ExpandedWidthProperty =
            DependencyProperty.Register
            (
                "ExpandedWidth",
                typeof( double ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( 2d, new PropertyChangedCallback( OnExpandedWidthChanged ) )
            );

        public double ExpandedWidth
        {
            get
            {
                return ( double )GetValue( ExpandedWidthProperty );
            }

            set
            {
                SetValue( ExpandedWidthProperty, value );
            }
        }

        private static void OnExpandedWidthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D.OnExpandedWidthChanged( e );
        }

        #endregion

        #region FrontLoadLayoutItemDeltaAngle dependency property

        /// <summary>
        /// NaN, the default, spreads items evenly over a full turn by active item count. Any other
        /// value is a fixed per-item step in degrees in GetFrontDirectionForIndex, and it is also
        /// forwarded to the layout.
        /// </summary>
        public static readonly DependencyProperty FrontLoadLayoutItemDeltaAngleProperty =
            DependencyProperty.Register
            (
                "FrontLoadLayoutItemDeltaAngle",
                typeof( double ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( double.NaN, new PropertyChangedCallback( OnFrontLoadLayoutItemDeltaAngleChanged ) )
            );

        public double FrontLoadLayoutItemDeltaAngle
        {
            get
            {
                return ( double )GetValue( FrontLoadLayoutItemDeltaAngleProperty );
            }

            set
            {
                SetValue( FrontLoadLayoutItemDeltaAngleProperty, value );
            }
        }

        private static void OnFrontLoadLayoutItemDeltaAngleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D._ellipseLayout.FrontLoadLayoutItemDeltaAngle = ( double )e.NewValue;
        }

        #endregion

        #region HitTestingEventSource dependency property

        /// <summary>
        /// Element passed to HitManager3D together with the viewport; changing it re-registers hit
        /// testing.
        /// </summary>
        public static readonly DependencyProperty HitTestingEventSourceProperty =
            DependencyProperty.Register
            (
                "HitTestingEventSource",
                typeof( FrameworkElement ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( null, new PropertyChangedCallback( OnHitTestingEventSourceChanged ) )
            );

        public FrameworkElement HitTestingEventSource
        {
            get
            {
                return ( FrameworkElement )GetValue( HitTestingEventSourceProperty );
            }

            set
            {
                SetValue( HitTestingEventSourceProperty, value );
            }
        }

        private static void OnHitTestingEventSourceChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D.ConfigureHitTesting();
        }

        #endregion

        #region IsPrioritySort dependency property

        /// <summary>
        /// When this new feature is turned on, the minimum number of spin we will do when changing the selected item is divised by two.
        /// It means basically that if we have a Carousel consisting of 30 items, with this new feature the maximum number of spin we will do when changing the selected item will be 7, 
        /// as oppose to 15 without this feature.
        /// </summary>
        /// <remarks>
        /// If there is an odd numbers of items, the last item will be at the center of the rotation, requiring a full 360 degree spin when on top, and require zero spin to get to while at the center position.
        /// </remarks>
        public static readonly DependencyProperty IsPrioritySortProperty =
            DependencyProperty.Register
            (
                "IsPrioritySort",
                typeof( bool ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( false, new PropertyChangedCallback( OnIsPrioritySortChanged ) )
            );

        public bool IsPrioritySort
        {
            get
            {
                return ( bool )GetValue( IsPrioritySortProperty );
            }

            set
            {
                SetValue( IsPrioritySortProperty, value );
            }
        }

        private static void OnIsPrioritySortChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D._ellipseLayout.IsPrioritySort = ( bool )e.NewValue;
        }

        #endregion

        #region IsSpinDurationPerQuarterTurn dependency property

        /// <summary>
        /// When true, SelectedIndexChangedAnimationDuration is the time per 90 degrees of spin
        /// rather than the total spin time.
        /// </summary>
        public static readonly DependencyProperty IsSpinDurationPerQuarterTurnProperty =
            DependencyProperty.Register
            (
                "IsSpinDurationPerQuarterTurn",
                typeof( bool ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( false )
            );

        public bool IsSpinDurationPerQuarterTurn
        {
            get
            {
                return ( bool )GetValue( IsSpinDurationPerQuarterTurnProperty );
            }

            set
            {
                SetValue( IsSpinDurationPerQuarterTurnProperty, value );
            }
        }

        #endregion

        #region MaintainItemModelFrontDirection dependency property

        public static readonly DependencyProperty MaintainItemModelFrontDirectionProperty =
            DependencyProperty.Register
            (
                "MaintainItemModelFrontDirection",
                typeof( bool ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( true, new PropertyChangedCallback( OnMaintainItemModelFrontDirectionChanged ) )
            );

        public bool MaintainItemModelFrontDirection
        {
            get
            {
                return ( bool )GetValue( MaintainItemModelFrontDirectionProperty );
            }

            set
            {
                SetValue( MaintainItemModelFrontDirectionProperty, value );
            }
        }

        private static void OnMaintainItemModelFrontDirectionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D._ellipseLayout.MaintainItemModelFrontDirection = ( bool )e.NewValue;
        }

        #endregion

        #region RemoveChildrenOnCollapse dependency property

        /// <summary>
        /// When true, collapsing hides children once the width animation ends, and expanding shows
        /// them again before its animation starts.
        /// </summary>
        public static readonly DependencyProperty RemoveChildrenOnCollapseProperty =
            DependencyProperty.Register
            (
                "RemoveChildrenOnCollapse",
                typeof( bool ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( true, new PropertyChangedCallback( OnRemoveChildrenOnCollapseChanged ) )
            );

        public bool RemoveChildrenOnCollapse
        {
            get
            {
                return ( bool )GetValue( RemoveChildrenOnCollapseProperty );
            }

            set
            {
                SetValue( RemoveChildrenOnCollapseProperty, value );
            }
        }

        private static void OnRemoveChildrenOnCollapseChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D.OnRemoveChildrenOnCollapseChanged( e );
        }

        #endregion

        #region SelectedIndex dependency property

        /// <summary>
        /// No coercion or validation is registered, so the value reaches OnSelectedIndexChanged as
        /// set and is used directly as an index into Items.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register
            (
                "SelectedIndex",
                typeof( int ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( 0, new PropertyChangedCallback( OnSelectedIndexChanged ) )
            );

        public int SelectedIndex
        {
            get
            {
                return ( int )GetValue( SelectedIndexProperty );
            }

            set
            {
                SetValue( SelectedIndexProperty, value );
            }
        }

        private static void OnSelectedIndexChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D.OnSelectedIndexChanged( e );
        }

        #endregion

        #region SelectedItemOffsetAngle dependency property

        /// <summary>
        /// Degrees added to every computed front angle, so the selected item stops that far from
        /// the front; changes jump without a visible spin.
        /// </summary>
        public static readonly DependencyProperty SelectedItemOffsetAngleProperty =
            DependencyProperty.Register
            (
                "SelectedItemOffsetAngle",
                typeof( double ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( 0d, new PropertyChangedCallback( OnSelectedItemOffsetAngleChanged ) )
            );

        public double SelectedItemOffsetAngle
        {
            get
            {
                return ( double )GetValue( SelectedItemOffsetAngleProperty );
            }

            set
            {
                SetValue( SelectedItemOffsetAngleProperty, value );
            }
        }

        private static void OnSelectedItemOffsetAngleChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D.OnSelectedItemOffsetAngleChanged( e );
        }

        #endregion

        #region AccelerationRatio dependency property

        /// <summary>
        /// Spin settings used by SetSpinAnimationConfigurableProperties for both the plain and the
        /// half-turn keyframe animations.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexChangedAccelerationRatioProperty =
            DependencyProperty.Register
            (
                "SelectedIndexChangedAccelerationRatio",
                typeof( double ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( 0d )
            );

        public double SelectedIndexChangedAccelerationRatio
        {
            get
            {
                return ( double )GetValue( SelectedIndexChangedAccelerationRatioProperty );
            }

            set
            {
                SetValue( SelectedIndexChangedAccelerationRatioProperty, value );
            }
        }

        #endregion

        #region Duration dependency property

        public static readonly DependencyProperty SelectedIndexChangedAnimationDurationProperty =
            DependencyProperty.Register
            (
                "SelectedIndexChangedAnimationDuration",
                typeof( Duration ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( DefaultAnimationDuration )
            );

        public Duration SelectedIndexChangedAnimationDuration
        {
            get
            {
                return ( Duration )GetValue( SelectedIndexChangedAnimationDurationProperty );
            }

            set
            {
                SetValue( SelectedIndexChangedAnimationDurationProperty, value );
            }
        }

        #endregion

        #region DecelerationRatio dependency property

        public static readonly DependencyProperty SelectedIndexChangedDecelerationRatioProperty =
            DependencyProperty.Register
            (
                "SelectedIndexChangedDecelerationRatio",
                typeof( double ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( 0d )
            );

        public double SelectedIndexChangedDecelerationRatio
        {
            get
            {
                return ( double )GetValue( SelectedIndexChangedDecelerationRatioProperty );
            }

            set
            {
                SetValue( SelectedIndexChangedDecelerationRatioProperty, value );
            }
        }

        #endregion

        #region State dependency property

        /// <summary>
        /// Changes animate the ellipse size, except during initialization, where OnStateChanged
        /// applies them directly.
        /// </summary>
        public static readonly DependencyProperty StateProperty =
            DependencyProperty.Register
            (
                "State",
                typeof( Carousel3DState ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( Carousel3DState.Expanded, new PropertyChangedCallback( OnStateChanged ) )
            );

        public Carousel3DState State
        {
            get
            {
                return ( Carousel3DState )GetValue( StateProperty );
            }

            set
            {
                SetValue( StateProperty, value );
            }
        }

        private static void OnStateChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D.OnStateChanged( e );
        }

        #endregion

        #region UpDirection dependency property

        /// <summary>
        /// Forwarded to the layout only; GetFrontDirectionForIndex rotates about the positive Y
        /// axis whatever this holds.
        /// </summary>
        public static readonly DependencyProperty UpDirectionProperty =
            DependencyProperty.Register
            (
                "UpDirection",
                typeof( Vector3D ),
                typeof( Carousel3D ),
                new UIPropertyMetadata( Layout3D._positiveYAxis, new PropertyChangedCallback( OnUpDirectionChanged ) )
            );

        public Vector3D UpDirection
        {
            get
            {
                return ( Vector3D )GetValue( UpDirectionProperty );
            }

            set
            {
                SetValue( UpDirectionProperty, value );
            }
        }

        private static void OnUpDirectionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Carousel3D carousel3D = ( Carousel3D )d;

            carousel3D.OnUpDirectionChanged( e );
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised just before the FrontDirection animation begins, including zero-duration jumps.
        /// </summary>
        public event EventHandler SpinAnimationStarting;
        /// <summary>
        /// Raised from the Completed event of the FrontDirection animation.
        /// </summary>
        public event EventHandler SpinAnimationCompleted;
        /// <summary>
        /// Raised before the spin begins, not when it ends.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        #endregion

        #region Protected methods

        /// <summary>
        /// Returns null for an empty carousel instead of deferring to the base lookup.
        /// </summary>
        protected override ModelVisual3D GetChildFromItemIndex( int itemIndex )
        {
            if( this.Children.Count == 0 )
                return null;
            else
                return base.GetChildFromItemIndex( itemIndex );
        }

        /// <summary>
        /// Each generated container is an Interactive3D wired to HandleCarouselItemClick, which is
        /// how clicks on items reach this class.
        /// </summary>
        protected override ModelVisual3D GetContainerModelVisual3D()
        {
            Interactive3D interactive3D = new Interactive3D();

            interactive3D.Click += new ClickEventHandler( HandleCarouselItemClick );

            return interactive3D;
        }

        protected override void OnItemModelsGenerated()
        {
            base.OnItemModelsGenerated();
        }

        /// <summary>
        /// After the base rebuilds children, restores the selection by item identity and sets
        /// FrontDirection to it without a spin.
        /// </summary>
        protected override void OnChildrenSynchronized()
        {
            base.OnChildrenSynchronized();

            if( this.GetVisibleItemCount() != 0 )
            {
                // The lookup is by item rather than index, so inserts or removals before the
                // selected item keep it selected: if it moved from 3 to 5, SelectedIndex becomes
                // 5.
                if( Items.Contains( _selectedItem ) )
                {
                    SelectedIndex = Items.IndexOf( _selectedItem );
                }
                else
                {
                    // Setting SelectedIndex to its current value raises no property change, so
                    // _selectedItem is assigned explicitly on the next line.
                    SelectedIndex = 0;
                    _selectedItem = Items[ 0 ];
                }

                //recalculate layout
                Vector3D normal = GetFrontDirectionForIndex( SelectedIndex );
                // Removing any running FrontDirection animation, including one just started by a
                // SelectedIndex change above, lets the local value set next take effect
                // immediately.
                _ellipseLayout.BeginAnimation( EllipseLayout3D.FrontDirectionProperty, null );
                _ellipseLayout.FrontDirection = normal;
            }
        }

        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// Animates the layout's FrontDirection from its current value toward the direction for
        /// newIndex. The angle between them, in degrees, sizes the spin duration.
        /// </summary>
        private void CalculateAndSetFrontDirection( int newIndex, bool animate )
        {
            Vector3D newFrontDirection = this.GetFrontDirectionForIndex( newIndex );
            AnimationTimeline animation;

            double angle = Vector3D.AngleBetween( _ellipseLayout.FrontDirection, newFrontDirection );

            if( DoubleHelper.AreVirtuallyEqual( angle, 180 ) )
            {
                // We're about to change the state totally, since 'newValue'(the new front direction) is directly on the other side of 'this.FrontDirection'.
                // Since we can't select a vector that is co-planar and perpendicular to 'this.FrontDirection' and 'newValue'(the new orientation),
                // We must do a more subtle rotation to get from the current to the new orientation.

                Vector3D xzPlanarFormGeneratingLayoutFront = new Vector3D( _ellipseLayout.FrontDirection.X, 0, _ellipseLayout.FrontDirection.Z );
                Vector3D temporaryOneEightyDegreeCircumventionDirection = Layout3D._positiveYAxis;

                RotateTransform3D rotateTransform3D = new RotateTransform3D();
                rotateTransform3D.Rotation = new AxisAngleRotation3D( temporaryOneEightyDegreeCircumventionDirection, 90 );

                Vector3D transformResult = rotateTransform3D.Transform( xzPlanarFormGeneratingLayoutFront );

                // Two linear keyframes are used: the current front turned 90 degrees about +Y at
                // half time, then the target, both with Y zeroed. The spin therefore goes around
                // the axis instead of through the zero vector. For a front of (0,0,1) the midpoint
                // is (1,0,0).
                Vector3DAnimationUsingKeyFrames animationUsingKeyFrames = new Vector3DAnimationUsingKeyFrames();
                // The duration is based on the full angle of about 180 degrees.
                SetSpinAnimationConfigurableProperties( animationUsingKeyFrames, angle );
                animationUsingKeyFrames.KeyFrames.Add( new LinearVector3DKeyFrame( transformResult, KeyTime.FromPercent( 0.5 ) ) );
                animationUsingKeyFrames.KeyFrames.Add( new LinearVector3DKeyFrame( new Vector3D( newFrontDirection.X, 0, newFrontDirection.Z ), KeyTime.FromPercent( 1 ) ) );

                animation = animationUsingKeyFrames;
            }
            else
            {
                Vector3DAnimation vector3DAnimation = new Vector3DAnimation();
                vector3DAnimation.To = newFrontDirection;
                SetSpinAnimationConfigurableProperties( vector3DAnimation, angle );

                animation = vector3DAnimation;
            }

            // Completed also fires for the zero-duration path below, so SpinAnimationCompleted is
            // raised there too.
            animation.Completed += new EventHandler( HandleFronDirectionAnimationCompleted );

            if( SpinAnimationStarting != null )
                SpinAnimationStarting( this, new EventArgs() );

            if( animate == true )
            {
                _ellipseLayout.BeginAnimation( EllipseLayout3D.FrontDirectionProperty, animation );
            }
            else
            {
                // Best way I've seen so far to bypass the animation.
                animation.Duration = new Duration( TimeSpan.FromMilliseconds( 0 ) );
                _ellipseLayout.BeginAnimation( EllipseLayout3D.FrontDirectionProperty, animation );
            }
        }

        /// <summary>
        /// Unregisters first and re-registers with the current event source only while DoHitTesting
        /// is true, so turning it off leaves the viewport unregistered.
        /// </summary>
        private void ConfigureHitTesting()
        {
            if( _parentViewport3D != null )
            {
                HitManager3D.UnregisterViewport3D( _parentViewport3D );

                if( this.DoHitTesting == true )
                {
                    HitManager3D.RegisterViewport3D( _parentViewport3D, this.HitTestingEventSource );
                }
            }
        }

        /// <summary>
        /// Forwards the EventArgs of the animation's Completed event unchanged.
        /// </summary>
        private void HandleFronDirectionAnimationCompleted( object sender, EventArgs e )
        {
            if( SpinAnimationCompleted != null )
                SpinAnimationCompleted( this, e );
        }

        /// <summary>
        /// The sender is the Interactive3D container created in GetContainerModelVisual3D, which is
        /// why both casts are used. Clicking the already selected item sets the same value, which
        /// raises no property change and so no spin.
        /// </summary>
        private void HandleCarouselItemClick( object sender, InteractiveModel3DClickEventArgs e )
        {
            int itemIndex = this.GetItemIndexFromChildVisual3D( ( Visual3D )sender );

            this.RaiseCarousel3DItemClicked( ( ModelVisual3D )sender, itemIndex );

            if( this.ClickInitiatesSelectedIndexChange == true )
                SelectedIndex = itemIndex;
        }

        /// <summary>
        /// Maps an item index to the layout front direction that brings that item forward. It does
        /// this by rotating the layout's default FrontDirection about +Y by minus the computed
        /// angle.
        /// </summary>
        private Vector3D GetFrontDirectionForIndex( int newIndex )
        {
            double angle;

            if( double.IsNaN( FrontLoadLayoutItemDeltaAngle ) )
            {
                // Even spacing: with 8 active items and index 2 the angle is 2π/8 × 2 = π/2, a
                // 90-degree turn.
                angle = ( ( Math.PI * 2 ) / _itemModelManager.ActiveItemCount ) * newIndex;
            }
            else
            {
                if( IsPrioritySort )
                {
                    // Priority order alternates sides: index 0 gives 0, 1 gives +δ, 2 gives −δ, 3
                    // gives +2δ and 4 gives −2δ. With δ = 30, index 4 lands at −60 degrees.
                    int side = newIndex % 2 == 0 ? -1 : 1;
                    int stepCount = ( side == 1 ? newIndex + 1 : newIndex ) / 2;
                    angle = MathUtils.DegreesToRadians( FrontLoadLayoutItemDeltaAngle ) * side * stepCount;
                }
                else
                {
                    // Fixed step: with δ = 30, index 4 gives 120 degrees.
                    angle = MathUtils.DegreesToRadians( FrontLoadLayoutItemDeltaAngle ) * newIndex;
                }
            }

            if( SelectedItemOffsetAngle != 0 )
                angle += MathUtils.DegreesToRadians( SelectedItemOffsetAngle );

            RotateTransform3D rotateTransform = new RotateTransform3D();
            // The angle is summed in radians but AxisAngleRotation3D takes degrees, hence the
            // conversion back.
            AxisAngleRotation3D axisAngleRotation3D = new AxisAngleRotation3D( Layout3D._positiveYAxis, -MathUtils.RadiansToDegrees( angle ) );
            rotateTransform.Rotation = axisAngleRotation3D;

            return rotateTransform.Transform( ( Vector3D )EllipseLayout3D.FrontDirectionProperty.DefaultMetadata.DefaultValue );
        }

        /// <summary>
        /// Only the expanded ellipse follows ExpandedDepth; when collapsed, OnStateChanged animates
        /// to the new value on the next expand.
        /// </summary>
        private void OnExpandedDepthChanged( DependencyPropertyChangedEventArgs e )
        {
            if( State == Carousel3DState.Expanded )
            {
                _ellipseLayout.BeginAnimation( EllipseLayout3D.DepthProperty, null );
                _ellipseLayout.Depth = ( double )e.NewValue;
            }
        }

        private void OnExpandedWidthChanged( DependencyPropertyChangedEventArgs e )
        {
            if( State == Carousel3DState.Expanded )
            {
                _ellipseLayout.BeginAnimation( EllipseLayout3D.WidthProperty, null );
                _ellipseLayout.Width = ( double )e.NewValue;
            }
        }

        /// <summary>
        /// Has an effect only while collapsed, where it hides or shows children at once; while
        /// expanded, the setting is read at the next collapse.
        /// </summary>
        private void OnRemoveChildrenOnCollapseChanged( DependencyPropertyChangedEventArgs e )
        {
            bool newValue = ( bool )e.NewValue;

            if( State == Carousel3DState.Collapsed )
            {
                if( newValue == true )
                {
                    HideChildren();
                }
                else
                {
                    ShowChildren();
                }
            }
        }

        /// <summary>
        /// Updates _selectedItem first, raises SelectedIndexChanged, then starts an animated spin.
        /// </summary>
        private void OnSelectedIndexChanged( DependencyPropertyChangedEventArgs e )
        {
            int newIndex = ( int )e.NewValue;
            // newIndex goes straight into Items with no range check here.
            _selectedItem = Items[ newIndex ];

            if( this.SelectedIndexChanged != null )
                //we raise this early as we dont to wait until the animations are complete to set the UI for example.
                this.SelectedIndexChanged( this, new EventArgs() );

            CalculateAndSetFrontDirection( newIndex, true );
        }

        /// <summary>
        /// Recomputes the front for the current index with animate false, so the offset applies as
        /// an immediate jump.
        /// </summary>
        private void OnSelectedItemOffsetAngleChanged( DependencyPropertyChangedEventArgs e )
        {
            this.CalculateAndSetFrontDirection( SelectedIndex, false );
        }

        private void OnStateChanged( DependencyPropertyChangedEventArgs e )
        {
            // During BeginInit/EndInit initialization, the final size and child visibility are
            // applied directly.
            if( _isInitializing == true )
            {
                if( State == Carousel3DState.Expanded )
                {
                    _ellipseLayout.Width = this.ExpandedWidth;
                    _ellipseLayout.Depth = this.ExpandedDepth;
                    ShowChildren();
                }
                else
                {
                    _ellipseLayout.Width = 0;
                    _ellipseLayout.Depth = 0;
                    if( RemoveChildrenOnCollapse == false )
                    {
                        ShowChildren();
                    }
                    else
                    {
                        this.HideChildren();
                    }
                }
            }
            else
            {
                // Outside initialization both axes animate toward the new size, and the animations
                // hold their end values on the layout once finished.
                DoubleAnimation animationWidth = new DoubleAnimation();
                DoubleAnimation animationDepth = new DoubleAnimation();
                if( ( Carousel3DState )e.NewValue == Carousel3DState.Collapsed )
                {
                    animationWidth.To = 0;
                    animationDepth.To = 0;
                    SetCollapseAnimationConfigurableProperties( animationWidth );
                    SetCollapseAnimationConfigurableProperties( animationDepth );
                    if( RemoveChildrenOnCollapse == true )
                    {
                        // Children are hidden only when the width animation completes, so items
                        // stay visible while the ellipse shrinks.
                        animationWidth.Completed += delegate ( object sender, EventArgs e2 )
                        {
                            this.HideChildren();
                        };
                    }
                }
                else
                {
                    animationWidth.To = this.ExpandedWidth;
                    animationDepth.To = this.ExpandedDepth;
                    SetExpandAnimationConfigurableProperties( animationWidth );
                    SetExpandAnimationConfigurableProperties( animationDepth );
                    // Children are shown before the expand starts so they are visible as the
                    // ellipse grows. With RemoveChildrenOnCollapse false, they were already shown
                    // when collapsing or when the property was turned off.
                    if( RemoveChildrenOnCollapse == true )
                    {
                        ShowChildren();
                    }
                }
                _ellipseLayout.BeginAnimation( EllipseLayout3D.WidthProperty, animationWidth );
                _ellipseLayout.BeginAnimation( EllipseLayout3D.DepthProperty, animationDepth );
            }
        }

        private void OnUpDirectionChanged( DependencyPropertyChangedEventArgs e )
        {
            _ellipseLayout.UpDirection = ( Vector3D )e.NewValue;
        }

        /// <summary>
        /// Builds the event arguments only when a handler is attached.
        /// </summary>
        private void RaiseCarousel3DItemClicked( ModelVisual3D modelVisual3D, int index )
        {
            if( this.Carousel3DItemClicked != null )
            {
                Carousel3DItemClickedEventArgs eventArgs = new Carousel3DItemClickedEventArgs();

                eventArgs.ModelClicked = modelVisual3D;
                eventArgs.ItemIndex = index;

                this.Carousel3DItemClicked( this, eventArgs );
            }
        }

        /// <summary>
        /// Runs on each rendered frame until an ancestor Viewport3D is found, then configures hit
        /// testing and unsubscribes. Removing with a new delegate works because delegates compare
        /// by target and method.
        /// </summary>
        private void RegisterParentViewport3DForHitManagement( object sender, EventArgs e )
        {
            _parentViewport3D = VisualTreeHelperEx.FindAncestorByType<Viewport3D>( this );

            if( _parentViewport3D != null )
            {
                this.ConfigureHitTesting();

                WindowsCompositionTarget.Rendering -= new EventHandler( this.RegisterParentViewport3DForHitManagement );
            }
        }

        /// <summary>
        /// Applied to both the width and depth animations so both axes share timing and easing.
        /// </summary>
        private void SetCollapseAnimationConfigurableProperties( AnimationTimeline animation )
        {
            animation.Duration = this.CollapseAnimationDuration;
            animation.AccelerationRatio = this.CollapseAccelerationRatio;
            animation.DecelerationRatio = this.CollapseDecelerationRatio;
        }

        /// <summary>
        /// Applied to both the width and depth animations so both axes share timing and easing.
        /// </summary>
        private void SetExpandAnimationConfigurableProperties( AnimationTimeline animation )
        {
            animation.Duration = this.ExpandAnimationDuration;
            animation.AccelerationRatio = this.ExpandAccelerationRatio;
            animation.DecelerationRatio = this.ExpandDecelerationRatio;
        }

        /// <summary>
        /// With per-quarter-turn timing, the base duration scales by angle/90: a 400 ms base gives
        /// 200 ms for a 45-degree spin and 800 ms for a half turn. Reading Duration.TimeSpan
        /// requires the base duration to hold a TimeSpan.
        /// </summary>
        private void SetSpinAnimationConfigurableProperties( AnimationTimeline animation, double angle )
        {
            if( IsSpinDurationPerQuarterTurn )
            {
                animation.Duration = new Duration( TimeSpan.FromMilliseconds( this.SelectedIndexChangedAnimationDuration.TimeSpan.TotalMilliseconds * ( angle / 90 ) ) );
            }
            else
            {
                animation.Duration = this.SelectedIndexChangedAnimationDuration;
            }
            animation.AccelerationRatio = this.SelectedIndexChangedAccelerationRatio;
            animation.DecelerationRatio = this.SelectedIndexChangedDecelerationRatio;
        }

        #endregion Private methods

        /// <summary>
        /// Calls the base BeginInit, then sets the flag that OnStateChanged checks.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
            base.BeginInit();
            _isInitializing = true;
        }

        /// <summary>
        /// The flag is cleared after base EndInit, so State changes arriving during that base call
        /// still skip animation.
        /// </summary>
        void ISupportInitialize.EndInit()
        {
            base.EndInit();
            _isInitializing = false;
        }
    }
}
