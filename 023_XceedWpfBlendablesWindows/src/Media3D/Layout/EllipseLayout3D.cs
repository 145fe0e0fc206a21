/*
 * Computes a placement transform for each item model of a 3D items control so the models sit
 * around an ellipse in the layout's local space. GetItemTransforms walks the models in list order
 * with one running angle, theta, which starts from the angle of FrontDirection in the XZ plane and
 * grows by a fixed step or an alternating step per model. Each result is an optional facing
 * rotation followed by a translation. Width and Depth feed a cached ratio, _tiltCosine, that
 * stretches X. A change to RotationOffset on any descendant of an ItemsContainer3D makes that
 * container's ellipse layout raise a layout change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Blendables.Utils;
using Xceed.Wpf.Blendables.Utils.Media;
using Xceed.Wpf.Blendables.Windows.Essentials;
using Xceed.Wpf.Blendables.Windows.Essentials.StringResources;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;
using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
    internal sealed class EllipseLayout3D : Layout3D
    {
        #region Public public properties

        /// <summary>
        /// Identifies the <see cref="AutoSpaceChildren"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoSpaceChildrenProperty =
          DependencyProperty.Register(
            "AutoSpaceChildren",
            typeof( bool ),
            typeof( EllipseLayout3D ),
            new UIPropertyMetadata( true ) );

        /// <summary>
        /// Gets or sets whether or not the children are spaced apart
        /// as the layout ellipse's diameter in the x-axis increases.
        /// </summary>
        /// <value>True to space the children apart; otherwise, false.
        /// The default value is <b>True</b>.</value>
        /// <remarks>
        /// <para>
        /// <b>AutoSpaceChildren</b> is a dependency property
        /// (see <see cref="P:System.Windows.DependencyProperty"/>).
        /// </para>
        /// </remarks>
        public bool AutoSpaceChildren
        {
            get { return ( bool )this.GetValue( AutoSpaceChildrenProperty ); }
            set { this.SetValue( AutoSpaceChildrenProperty, value ); }
        }

        /// <summary>
        /// Identifies the <see cref="FrontDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FrontDirectionProperty =
          DependencyProperty.Register(
            "FrontDirection",
            typeof( Vector3D ),
            typeof( EllipseLayout3D ),
            new UIPropertyMetadata( Layout3D._positiveZAxis, OnFrontDirectionChanged ) );

        /// <summary>
        /// Gets or sets a <see cref="Vector3D"/> that represents the
        /// front direction used in the layout for the 3D children.
        /// </summary>
        /// <value>The front direction. The default value is 
        /// the positive z-axis.</value> 
        /// <remarks>
        /// <para>
        /// <b>FrontDirection</b> is a dependency property
        /// (see <see cref="P:System.Windows.DependencyProperty"/>).
        /// </para>
        /// </remarks>
        public Vector3D FrontDirection
        {
            get { return ( Vector3D )this.GetValue( FrontDirectionProperty ); }
            set { this.SetValue( FrontDirectionProperty, value ); }
        }

        private static void OnFrontDirectionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( EllipseLayout3D )d ).OnFrontDirectionChanged( e );
        }

        /// <summary>
        /// Identifies the <see cref="FrontLoadLayoutItemDeltaAngle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FrontLoadLayoutItemDeltaAngleProperty =
          DependencyProperty.Register(
            "FrontLoadLayoutItemDeltaAngle",
            typeof( double ),
            typeof( EllipseLayout3D ),
            new UIPropertyMetadata( double.NaN ) );

        /// <summary>
        /// Gets or sets the delta angle used to determine the position of each child 
        /// around the ellipse.
        /// </summary>
        /// <value>The delta angle, in degrees.
        /// The default value is <b>NaN</b>.</value>
        /// <remarks>
        /// If the value is <b>NaN</b> the layout spaces the children evenly
        /// around the ellipse using the number of children.
        /// <para>If the value is not <b>NaN</b> the layout uses the
        /// value provided to determine where each child is positioned.</para><para>
        /// <b>FrontLoadLayoutItemDeltaAngle</b> is a dependency property
        /// (see <see cref="P:System.Windows.DependencyProperty"/>).</para>
        /// </remarks>
        /// <seealso cref="AutoSpaceChildren"/>
        /// <seealso cref="FrontDirection"/>
        /// <seealso cref="IsPrioritySort"/>
        /// <seealso cref="EllipseLayout3D.MaintainItemModelFrontDirection"/>
        public double FrontLoadLayoutItemDeltaAngle
        {
            // Read on every pass of GetItemTransforms, so NaN versus a number chooses both the
            // step size and how theta advances between models.
            get { return ( double )this.GetValue( FrontLoadLayoutItemDeltaAngleProperty ); }
            set { this.SetValue( FrontLoadLayoutItemDeltaAngleProperty, value ); }
        }

        /// <summary>
        /// Identifies the <see cref="MaintainItemModelFrontDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaintainItemModelFrontDirectionProperty =
            DependencyProperty.Register(
            "MaintainItemModelFrontDirection",
            typeof( bool ),
            typeof( Layout3D ),
            new UIPropertyMetadata( true ) );

        /// <summary>
        /// Gets or sets whether the item models keep their own front direction
        /// instead of being turned to follow the tangent of the layout's ellipse.
        /// </summary>
        /// <value>True to maintain the front direction; otherwise, false. <br/>
        /// The default value is <b>True</b>.</value>
        /// <remarks>
        /// <para>
        /// <b>MaintainItemModelFrontDirection</b> is a dependency property
        /// (see <see cref="P:System.Windows.DependencyProperty"/>). 
        /// </para>
        /// </remarks>
        public bool MaintainItemModelFrontDirection
        {
            // When false, GetItemTransforms gives each model a rotation about UpDirection taken
            // from the ellipse tangent at its angle; when true, only the translation is applied.
            get { return ( bool )this.GetValue( MaintainItemModelFrontDirectionProperty ); }
            set { this.SetValue( MaintainItemModelFrontDirectionProperty, value ); }
        }

        /// <summary>
        /// Identifies the <see cref="IsPrioritySort"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsPrioritySortProperty =
            DependencyProperty.Register(
              "IsPrioritySort",
              typeof( bool ),
              typeof( EllipseLayout3D ),
              new UIPropertyMetadata( false ) );

        /// <summary>
        /// Gets or sets whether or not, when a delta angle is set, the children
        /// are placed alternately on either side of the first child.
        /// </summary>
        /// <value>True if the property is used; otherwise, false.<br />
        /// The default is <b>False</b>.</value>
        /// <remarks>
        /// <para>
        /// <b>IsPrioritySort</b> is a dependency property
        /// (see <see cref="P:System.Windows.DependencyProperty"/>).
        /// </para>
        /// </remarks>
        /// <seealso cref="FrontLoadLayoutItemDeltaAngle"/>
        public bool IsPrioritySort
        {
            // Only consulted when FrontLoadLayoutItemDeltaAngle is not NaN; the even spacing used
            // for NaN ignores it.
            get { return ( bool )this.GetValue( IsPrioritySortProperty ); }
            set { this.SetValue( IsPrioritySortProperty, value ); }
        }


        /// <summary>
        /// Identifies the <see cref="Width"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthProperty =
          DependencyProperty.Register(
            "Width",
            typeof( double ),
            typeof( EllipseLayout3D ),
            new UIPropertyMetadata( 2.0, OnWidthChanged ) );

        /// <summary>
        /// Gets or sets the diameter of the ellipse used along the x-axis.
        /// </summary>
        /// <value>The ellipse diameter along the x-axis.
        /// The default value is 2.0.</value>
        /// <remarks>
        /// <para>
        /// <b>Width</b> is a dependency property 
        /// (see <see cref="P:System.Windows.DependencyProperty"/>)
        /// that does not affect measure or arrange layout.
        /// </para></remarks>
        public double Width
        {
            // Width reaches the placement only through _tiltCosine and the tangent ratio;
            // positions are first computed from Depth and then stretched along X.
            get { return ( double )this.GetValue( WidthProperty ); }
            set { this.SetValue( WidthProperty, value ); }
        }

        private static void OnWidthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( EllipseLayout3D )d ).OnWidthChanged( e );
        }

        /// <summary>
        /// Identifies the <see cref="Depth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DepthProperty =
          DependencyProperty.Register(
            "Depth",
            typeof( double ),
            typeof( EllipseLayout3D ),
          new UIPropertyMetadata( 2.0, OnDepthChanged ) );

        /// <summary>
        /// Gets or sets the diameter of the ellipse used along the z-axis.
        /// </summary>
        /// <value>The ellipse diameter along the z-axis.
        /// The default value is 2.0.</value>
        /// <remarks>
        /// <para>
        /// <b>Depth</b> is a dependency property 
        /// (see <see cref="P:System.Windows.DependencyProperty"/>)
        /// that does not affect measure or arrange layout. </para>
        /// </remarks>
        public double Depth
        {
            // Depth/2 is the radius of every child's first placement, before X is divided by
            // _tiltCosine.
            get { return ( double )this.GetValue( DepthProperty ); }
            set { this.SetValue( DepthProperty, value ); }
        }

        private static void OnDepthChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( EllipseLayout3D )d ).OnDepthChanged( e );
        }

        /// <summary>
        /// Identifies the <see cref="RotationOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationOffsetProperty =
          DependencyProperty.RegisterAttached(
            "RotationOffset",
            typeof( double ),
            typeof( EllipseLayout3D ),
            new UIPropertyMetadata( 0.0, OnRotationOffsetChanged ) );

        /// <summary>
        /// Returns the value of the <see cref="RotationOffset"/> dependency property.
        /// </summary>
        /// <param name="obj">The target object from which to
        /// get the <b>RotationOffset</b> property.</param>
        /// <returns>Value of the <b>RotationOffset</b> property.</returns>
        /// <remarks>
        /// <para>
        /// <b>RotationOffset</b> is an attached dependency property;
        /// see <see cref="M:SetRotationOffset( DependencyObject, double )"/>.
        /// </para>
        /// </remarks>
        /// <seealso cref="M:SetRotationOffset( DependencyObject, double )"/>
        public static double GetRotationOffset( DependencyObject obj )
        {
            // GetItemTransforms reads this value in degrees and uses it to rotate the child's
            // position about UpDirection, not the child's own orientation.
            return ( double )obj.GetValue( RotationOffsetProperty );
        }

        /// <summary>
        /// Sets the value of the <see cref="RotationOffset"/> dependency property.
        /// </summary>
        /// <param name="obj">The target object to which to set the
        /// <b>RotationOffset</b> property.</param>
        /// <param name="value">The value to set the property to.</param>
        /// <seealso cref="M:GetRotationOffset( DependencyObject )"/>
        public static void SetRotationOffset( DependencyObject obj, double value )
        {
            obj.SetValue( RotationOffsetProperty, value );
        }

        private static void OnRotationOffsetChanged( DependencyObject d,
          DependencyPropertyChangedEventArgs e )
        {
            // If the rotation change of a child in an ItemsControl3D 
            // which has uses EllipseLayout3D as the Layout we need to Invalidate Layout
            // and reposition the children
            ItemsContainer3D itemContainer
              = VisualTreeHelperEx.FindAncestorByType<ItemsContainer3D>( d );
            // Nothing happens when the object is not under an ItemsContainer3D or when that
            // container uses another layout, so in those cases setting the value alone repositions
            // nothing.
            if( ( itemContainer != null )
              && ( itemContainer.Layout is EllipseLayout3D ) )
            {
                ( ( EllipseLayout3D )itemContainer.Layout ).RaiseLayoutChanged();
            }
        }

        /// <summary>
        /// Identifies the <see cref="UpDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UpDirectionProperty =
          DependencyProperty.Register(
            "UpDirection",
            typeof( Vector3D ),
            typeof( EllipseLayout3D ),
            new UIPropertyMetadata( Layout3D._positiveYAxis, OnUpDirectionChanged ) );

        /// <summary>
        /// Gets or sets a <see cref="Vector3D"/> that represents the 
        /// "Up" direction used in the layout for the 3D children.
        /// </summary>
        /// <value>The "up" direction.
        /// The default value is <b>new Vector3D( 0.0, 1.0, 0.0 )</b>.</value>
        public Vector3D UpDirection
        {
            // UpDirection is the axis of the facing and offset rotations, and its angle to
            // _positiveYAxis sets the tilt applied to every position.
            get { return ( Vector3D )this.GetValue( UpDirectionProperty ); }
            set { this.SetValue( UpDirectionProperty, value ); }
        }

        private static void OnUpDirectionChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            ( ( EllipseLayout3D )d ).OnUpDirectionChanged( e );
        }

        #endregion Public public properties

        #region Public base methods overrides

        /// <summary>Retrieves the transform for each item visual of the
        /// <see cref="Layout3D" />.</summary>
        /// <returns>Returns an enumerator that holds the transforms for each item
        /// visual of the layout.</returns>
        public override List<Transform3D> GetItemTransforms( IList models, IList dataItems )
        {
            // One transform is added per model, in model order, so index i of the result belongs
            // to models[i].
            List<Transform3D> transforms = new List<Transform3D>( models.Count );

            double deltaAngle;

            if( DoubleHelper.IsNaN( this.FrontLoadLayoutItemDeltaAngle ) )
            {
                // Even spacing divides the full circle by the count, so 4 models give π/2 per
                // step. With zero models this gives infinity, but the loop never runs and an empty
                // list comes back.
                deltaAngle = ( 2.0 * Math.PI ) / models.Count;
            }
            else
            {
                // A set angle is in degrees and is converted once to radians, so 30 becomes π/6,
                // because theta goes into Math.Cos and Math.Sin.
                deltaAngle = this.FrontLoadLayoutItemDeltaAngle
                  * ( Math.PI / 180.0 );
            }

            // The starting theta is the angle between FrontDirection projected onto the XZ plane
            // and _positiveXAxis, in radians, with its sign set by the Z of the difference vector;
            // the Y of FrontDirection is dropped. For example, a front 90 degrees from that axis
            // with a positive Z difference gives theta = -π/2, so the first child lands at X =
            // cos(-π/2)·Depth/2 = 0 and Z = Depth/2.
            Vector3D frontDirection = this.FrontDirection;
            Vector3D upDirection = this.UpDirection;

            // Calculate difference between frontDirection and positiveX-Axis
            Vector3D frontDirectionVector = frontDirection - _positiveXAxis;
            // Get the angle between frontDirection and positiveX-Axis
            double theta = -Math.Sign( frontDirectionVector.Z )
              * MathUtils.DegreesToRadians( Vector3D.AngleBetween(
                new Vector3D( frontDirection.X, 0.0, frontDirection.Z ), _positiveXAxis ) );

            // Find transform matrix that moves UpDirection to positiveYAxis
            // needs to be done at this level of the logic so as not to recalc 
            // for every child item
            RotateTransform3D frontDirToYTransform = new RotateTransform3D();
            // The up rotation is built once, outside the loop. When UpDirection equals
            // _positiveYAxis, the transform keeps its default identity rotation and leaves
            // positions unchanged.
            if( upDirection != _positiveYAxis )
            {
              // Vector3D.AngleBetween returns degrees, which is what AxisAngleRotation3D takes.
              // The axis is the cross product of the two directions, and the angle is negated
              // before use.
              double upTheta = -Vector3D.AngleBetween( upDirection, _positiveYAxis );
              Vector3D upAxis = Vector3D.CrossProduct( upDirection, _positiveYAxis );
              frontDirToYTransform.Rotation = new AxisAngleRotation3D( upAxis, upTheta );
            }

            // theta is advanced at the end of each pass, so the models are laid along the ellipse
            // in list order.
            for( int modelIndex = 0; modelIndex < models.Count; modelIndex++ )
            {
                Point3D transformationVector = new Point3D();

                TranslateTransform3D positionVectorTransform = new TranslateTransform3D();

                // With AutoSpaceChildren, each child sits on a circle of radius Depth/2 at angle
                // theta, with Z negated. Without it, every child starts at (0, 0, Depth/2), so
                // only RotationOffset separates them, while theta still feeds the facing rotation.
                if( this.AutoSpaceChildren )
                {
                    transformationVector.X = Math.Cos( theta ) * ( this.Depth / 2.0 );
                    transformationVector.Z = -( Math.Sin( theta )
                      * ( this.Depth / 2.0 ) );
                }
                else
                {
                    transformationVector.Z = this.Depth / 2.0;
                }

                // The rotation is added first and the translation last, so the model turns about
                // its own origin before it is moved onto the ellipse. The reverse order would
                // swing the already translated model around the layout origin.
                Transform3DGroup transforms3DGroup = new Transform3DGroup();

                if( !this.MaintainItemModelFrontDirection )
                {
                    // Use the point parameter for transformation so ellipse children
                    // always point towards center
                    Vector ellipseTangentVector = GetEllipseTangent(
                      this.Width / 2.0, this.Depth / 2.0,
                      new System.Windows.Point( transformationVector.X, -transformationVector.Z ),
                      theta );

                    //angle between positiveZAxis and ellipse tangent, 
                    // will always use outside tangent and must compensate for opposite
                    // direction when that tangent is chosen
                    double rotationTheta = Vector.AngleBetween(
                      new Vector( -1.0, 0.0 ), ellipseTangentVector );
                    // Vector.AngleBetween returns a signed angle in degrees from (-1, 0) to the
                    // tangent, and that angle is used directly as the turn about UpDirection.
                    RotateTransform3D rotateTransform3D = new RotateTransform3D(
                      new AxisAngleRotation3D( upDirection, rotationTheta ) );
                    transforms3DGroup.Children.Add( rotateTransform3D );
                }

                // The placement within the layout is adjusted to conform with
                // the UpDirection property
                transformationVector = frontDirToYTransform.Transform( transformationVector );

                // Only DependencyObject models can carry the attached RotationOffset. Other models
                // keep the position computed so far, already tilted by the up rotation.
                DependencyObject model = models[ modelIndex ] as DependencyObject;

                if( model != null )
                {
                    // The placement is adjusted using the RotationOffset attached property for children
                    double rotationOffset = EllipseLayout3D.GetRotationOffset( model );

                    // A zero offset skips building a rotation. A nonzero offset is in degrees and
                    // swings the position about UpDirection through the origin, so 90 moves a
                    // child a quarter turn around that axis.
                    if( rotationOffset != 0.0 )
                    {
                        RotateTransform3D rotationTransform = new RotateTransform3D();

                        rotationTransform.Rotation = new AxisAngleRotation3D(
                          upDirection, rotationOffset );

                        transformationVector = rotationTransform.Transform( transformationVector );
                    }
                }

                // Dividing X by Depth/Width stretches the circle into the ellipse: with Width 4
                // and Depth 2 the ratio is 0.5, so a child at X = 1 moves to X = 2, which is
                // Width/2. The division comes after the up and offset rotations, so it stretches
                // along the layout's own X axis. A ratio of 1 needs no work, and NaN, which comes
                // from both sizes being zero, is skipped.
                if( ( this._tiltCosine != 1.0 ) && !DoubleHelper.IsNaN( this._tiltCosine ) )
                {
                    transformationVector.X /= this._tiltCosine;
                }

                positionVectorTransform.OffsetX = transformationVector.X;
                positionVectorTransform.OffsetY = transformationVector.Y;
                positionVectorTransform.OffsetZ = transformationVector.Z;

                transforms3DGroup.Children.Add( positionVectorTransform );

                transforms.Add( transforms3DGroup );

                // Even spacing, and a set angle without priority sort, both advance theta by one
                // plain step.
                if( DoubleHelper.IsNaN( this.FrontLoadLayoutItemDeltaAngle ) )
                {
                    //if its a first load ( layout spacing based on count of children )
                    theta += deltaAngle;
                }
                else if( this.IsPrioritySort )
                {
                    // Priority sort alternates the sign and grows the step: +δ, -2δ, +3δ, -4δ.
                    // Relative to the first child at θ0, the next ones fall at θ0+δ, θ0-δ, θ0+2δ
                    // and θ0-2δ, on alternating sides of it.
                    int multiplier = ( ( ( modelIndex + 1 ) % 2 ) == 0 ) ? -1 : 1;
                    theta += deltaAngle * multiplier * ( modelIndex + 1 );
                }
                else
                {
                    theta += deltaAngle;
                }
            }

            return transforms;
        }

        /// <summary>
        /// After the base copy, RotationOffset is also copied from source to target, so the target
        /// gets the same offset on the ellipse as the source.
        /// </summary>
        internal override void TransferAttachedProperties( DependencyObject propertySource, DependencyObject propertyTarget )
        {
            base.TransferAttachedProperties( propertySource, propertyTarget );
            propertyTarget.SetValue( RotationOffsetProperty, propertySource.GetValue( RotationOffsetProperty ) );
        }

        #endregion Public base methods overrides

        #region Private methods

        private void OnFrontDirectionChanged( DependencyPropertyChangedEventArgs e )
        {
        }

        private void OnWidthChanged( DependencyPropertyChangedEventArgs e )
        {
            // Width and Depth changes are the only places the cached ratio is recomputed after its
            // initial value.
            SetTiltCosine();
        }

        private void OnDepthChanged( DependencyPropertyChangedEventArgs e )
        {
            SetTiltCosine();
        }

        private void OnUpDirectionChanged( DependencyPropertyChangedEventArgs e )
        {
        }

        //Calc. the tangent vector of a point on an ellipse
        private Vector GetEllipseTangent( double halfWidth, double halfHeight, Point p, double theta )
        {
            // Returns the tangent direction at angle theta on an ellipse with the given half axes,
            // (sin θ, -cos θ·halfHeight/halfWidth). At θ = 0 with halves 2 and 1 this is (0,
            // -0.5). Only its direction matters, since the caller only measures its angle.
            return new Vector()
            {
                Y = -Math.Cos( theta ) * ( halfHeight / halfWidth ),
                X = Math.Sin( theta )
            };
        }

        /// <summary>
        /// The ratio of half sizes equals Depth/Width, so Width 4 and Depth 2 give 0.5. A zero
        /// Width gives infinity, which passes the guard in GetItemTransforms and turns every X into
        /// zero.
        /// </summary>
        private void SetTiltCosine()
        { this._tiltCosine = ( this.Depth / 2.0 ) / ( this.Width / 2.0 ); }

        #endregion Private methods

        #region PRIVATE / INTERNAL FIELDS

        /// <summary>
        /// Starts at 1.0, matching the default Width and Depth of 2.0, so no stretch is applied
        /// until either one changes.
        /// </summary>
        private double _tiltCosine = 1.0;

        #endregion PRIVATE / INTERNAL FIELDS

        /// <summary>
        /// Freezable calls this to create new instances, for example when the layout is cloned; the
        /// Freezable machinery copies the property values afterwards.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new EllipseLayout3D();
        }
    }
}
