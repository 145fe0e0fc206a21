/*
 * Stand-in for the maker's Blendables control types that the designer metadata (parts 009, 012, 020)
 * names and whose sources are not in the repo: plain types holding the dependency properties the
 * metadata registers attributes for.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Blendables.Windows.Panels.Primitives;

namespace Xceed.Wpf.Blendables.Windows.Panels
{
  public class AnimatedTimelinePanel : AnimationPanel
  {
    public static readonly DependencyProperty BeginDateProperty = DependencyProperty.Register( "BeginDate", typeof( object ), typeof( AnimatedTimelinePanel ) );
    /// <summary>
    /// Date and DateEnd are attached properties, but this stub has no static Get and Set accessors
    /// for them, unlike a usable attached property, which XAML reaches through those accessors.
    /// </summary>
    public static readonly DependencyProperty DateProperty = DependencyProperty.RegisterAttached( "Date", typeof( object ), typeof( AnimatedTimelinePanel ) );
    public static readonly DependencyProperty DateEndProperty = DependencyProperty.RegisterAttached( "DateEnd", typeof( object ), typeof( AnimatedTimelinePanel ) );
    public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register( "EndDate", typeof( object ), typeof( AnimatedTimelinePanel ) );
    public static readonly DependencyProperty KeepOriginalOrderForOverlapProperty = DependencyProperty.Register( "KeepOriginalOrderForOverlap", typeof( object ), typeof( AnimatedTimelinePanel ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( AnimatedTimelinePanel ) );
    public static readonly DependencyProperty OverlapBehaviorProperty = DependencyProperty.Register( "OverlapBehavior", typeof( object ), typeof( AnimatedTimelinePanel ) );
    public static readonly DependencyProperty UnitSizeProperty = DependencyProperty.Register( "UnitSize", typeof( object ), typeof( AnimatedTimelinePanel ) );
    public static readonly DependencyProperty UnitTimeSpanProperty = DependencyProperty.Register( "UnitTimeSpan", typeof( object ), typeof( AnimatedTimelinePanel ) );
  }

  public class AutoStretchStackPanel : AnimationPanel
  {
    public static readonly DependencyProperty GapRatioProperty = DependencyProperty.Register( "GapRatio", typeof( object ), typeof( AutoStretchStackPanel ) );
    public static readonly DependencyProperty IsStackReversedProperty = DependencyProperty.Register( "IsStackReversed", typeof( object ), typeof( AutoStretchStackPanel ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( AutoStretchStackPanel ) );
  }

  public class CameraPanel : AnimationPanel
  {
    public static readonly DependencyProperty CameraXProperty = DependencyProperty.Register( "CameraX", typeof( object ), typeof( CameraPanel ) );
    public static readonly DependencyProperty CameraYProperty = DependencyProperty.Register( "CameraY", typeof( object ), typeof( CameraPanel ) );
    public static readonly DependencyProperty CameraZProperty = DependencyProperty.Register( "CameraZ", typeof( object ), typeof( CameraPanel ) );
    /// <summary>
    /// Depth, Left and Top are attached properties with no static Get and Set accessors here, so
    /// they can be set only through SetValue on a DependencyObject.
    /// </summary>
    public static readonly DependencyProperty DepthProperty = DependencyProperty.RegisterAttached( "Depth", typeof( object ), typeof( CameraPanel ) );
    public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached( "Left", typeof( object ), typeof( CameraPanel ) );
    public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached( "Top", typeof( object ), typeof( CameraPanel ) );
    public static readonly DependencyProperty ZScaleFactorProperty = DependencyProperty.Register( "ZScaleFactor", typeof( object ), typeof( CameraPanel ) );
  }

  public class Carousel : AnimationPanel
  {
    public static readonly DependencyProperty AngularExtentProperty = DependencyProperty.Register( "AngularExtent", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty AngularOffsetProperty = DependencyProperty.Register( "AngularOffset", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty AreChildrenOrderedProperty = DependencyProperty.Register( "AreChildrenOrdered", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty AreChildrenScaledProperty = DependencyProperty.Register( "AreChildrenScaled", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty CenteredChildProperty = DependencyProperty.Register( "CenteredChild", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty ChildHasScaleTransformProperty = DependencyProperty.Register( "ChildHasScaleTransform", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty ChildOffsetProperty = DependencyProperty.Register( "ChildOffset", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty ChildScaleProperty = DependencyProperty.Register( "ChildScale", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty ChildZIndexProperty = DependencyProperty.Register( "ChildZIndex", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty DistantChildScaleProperty = DependencyProperty.Register( "DistantChildScale", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty MaximumAngularSeparationProperty = DependencyProperty.Register( "MaximumAngularSeparation", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty MaximumRadiusProperty = DependencyProperty.Register( "MaximumRadius", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty MinimumAngularSeparationProperty = DependencyProperty.Register( "MinimumAngularSeparation", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty MinimumRadiusProperty = DependencyProperty.Register( "MinimumRadius", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register( "Radius", typeof( object ), typeof( Carousel ) );
    public static readonly DependencyProperty TiltProperty = DependencyProperty.Register( "Tilt", typeof( object ), typeof( Carousel ) );
  }

  public class ColumnDefinition : Primitives.DefinitionBase
  {
    public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register( "MaxWidth", typeof( object ), typeof( ColumnDefinition ) );
    public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register( "MinWidth", typeof( object ), typeof( ColumnDefinition ) );
    public static readonly DependencyProperty WidthProperty = DependencyProperty.Register( "Width", typeof( object ), typeof( ColumnDefinition ) );
  }

  public class RowDefinition : Primitives.DefinitionBase
  {
    public static readonly DependencyProperty HeightProperty = DependencyProperty.Register( "Height", typeof( object ), typeof( RowDefinition ) );
    public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register( "MaxHeight", typeof( object ), typeof( RowDefinition ) );
    public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register( "MinHeight", typeof( object ), typeof( RowDefinition ) );
  }

  public class DockPanel : AnimationPanel
  {
    public static readonly DependencyProperty LastChildFillProperty = DependencyProperty.Register( "LastChildFill", typeof( object ), typeof( DockPanel ) );
  }

  /// <summary>
  /// The animator is empty in this stub. The real animator carries the logic that moves children,
  /// so assigning this one as an animator animates nothing.
  /// </summary>
  public class ForceDirectedAnimator : DependencyObject
  {
  }

  public class Grid : AnimationPanel
  {
    public static readonly DependencyProperty ShowGridLinesProperty = DependencyProperty.Register( "ShowGridLines", typeof( object ), typeof( Grid ) );
  }

  /// <summary>
  /// This splitter is a bare Control with no drag or keyboard handling, so it resizes no column or
  /// row. The increments and the preview settings are stored but never read.
  /// </summary>
  public class GridSplitter : Control
  {
    public static readonly DependencyProperty DragIncrementProperty = DependencyProperty.Register( "DragIncrement", typeof( object ), typeof( GridSplitter ) );
    public static readonly DependencyProperty KeyboardIncrementProperty = DependencyProperty.Register( "KeyboardIncrement", typeof( object ), typeof( GridSplitter ) );
    public static readonly DependencyProperty PreviewStyleProperty = DependencyProperty.Register( "PreviewStyle", typeof( object ), typeof( GridSplitter ) );
    public static readonly DependencyProperty ResizeBehaviorProperty = DependencyProperty.Register( "ResizeBehavior", typeof( object ), typeof( GridSplitter ) );
    public static readonly DependencyProperty ResizeDirectionProperty = DependencyProperty.Register( "ResizeDirection", typeof( object ), typeof( GridSplitter ) );
    public static readonly DependencyProperty ShowsPreviewProperty = DependencyProperty.Register( "ShowsPreview", typeof( object ), typeof( GridSplitter ) );
  }

  public class PerspectivePanel : AnimationPanel
  {
    public static readonly DependencyProperty ActiveChildIndexProperty = DependencyProperty.Register( "ActiveChildIndex", typeof( object ), typeof( PerspectivePanel ) );
    public static readonly DependencyProperty AngleOfTwistProperty = DependencyProperty.Register( "AngleOfTwist", typeof( object ), typeof( PerspectivePanel ) );
    public static readonly DependencyProperty DecayConstantProperty = DependencyProperty.Register( "DecayConstant", typeof( object ), typeof( PerspectivePanel ) );
    public static readonly DependencyProperty ScaleFactorXProperty = DependencyProperty.Register( "ScaleFactorX", typeof( object ), typeof( PerspectivePanel ) );
    public static readonly DependencyProperty ScaleFactorYProperty = DependencyProperty.Register( "ScaleFactorY", typeof( object ), typeof( PerspectivePanel ) );
    public static readonly DependencyProperty ShiftXProperty = DependencyProperty.Register( "ShiftX", typeof( object ), typeof( PerspectivePanel ) );
    public static readonly DependencyProperty ShiftYProperty = DependencyProperty.Register( "ShiftY", typeof( object ), typeof( PerspectivePanel ) );
  }

  public class RadialCanvas : AnimationPanel
  {
    public static readonly DependencyProperty CenterProperty = DependencyProperty.Register( "Center", typeof( object ), typeof( RadialCanvas ) );
    public static readonly DependencyProperty IsAutoArrangeProperty = DependencyProperty.Register( "IsAutoArrange", typeof( object ), typeof( RadialCanvas ) );
  }

  public class RandomPanel : AnimationPanel
  {
    public static readonly DependencyProperty MaximumHeightProperty = DependencyProperty.Register( "MaximumHeight", typeof( object ), typeof( RandomPanel ) );
    public static readonly DependencyProperty MaximumWidthProperty = DependencyProperty.Register( "MaximumWidth", typeof( object ), typeof( RandomPanel ) );
    public static readonly DependencyProperty MinimumHeightProperty = DependencyProperty.Register( "MinimumHeight", typeof( object ), typeof( RandomPanel ) );
    public static readonly DependencyProperty MinimumWidthProperty = DependencyProperty.Register( "MinimumWidth", typeof( object ), typeof( RandomPanel ) );
    public static readonly DependencyProperty SeedProperty = DependencyProperty.Register( "Seed", typeof( object ), typeof( RandomPanel ) );
  }

  public class StackDefinition : DependencyObject
  {
    public static readonly DependencyProperty CanScrollDownProperty = DependencyProperty.Register( "CanScrollDown", typeof( object ), typeof( StackDefinition ) );
    public static readonly DependencyProperty CanScrollLeftProperty = DependencyProperty.Register( "CanScrollLeft", typeof( object ), typeof( StackDefinition ) );
    public static readonly DependencyProperty CanScrollRightProperty = DependencyProperty.Register( "CanScrollRight", typeof( object ), typeof( StackDefinition ) );
    public static readonly DependencyProperty CanScrollUpProperty = DependencyProperty.Register( "CanScrollUp", typeof( object ), typeof( StackDefinition ) );
    public static readonly DependencyProperty LengthProperty = DependencyProperty.Register( "Length", typeof( object ), typeof( StackDefinition ) );
    public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register( "MaxLength", typeof( object ), typeof( StackDefinition ) );
    public static readonly DependencyProperty MinLengthProperty = DependencyProperty.Register( "MinLength", typeof( object ), typeof( StackDefinition ) );
    public static readonly DependencyProperty ScrollOffsetProperty = DependencyProperty.Register( "ScrollOffset", typeof( object ), typeof( StackDefinition ) );
  }

  /// <summary>
  /// This struct is empty in this stub, so a StackLength holds no length value or unit to read or
  /// compare.
  /// </summary>
  public struct StackLength
  {
  }

  public class StackPanel : AnimationPanel
  {
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( StackPanel ) );
  }

  public class StackedStackPanel : AnimationPanel
  {
    public static readonly DependencyProperty DefaultStackLengthProperty = DependencyProperty.Register( "DefaultStackLength", typeof( object ), typeof( StackedStackPanel ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( StackedStackPanel ) );
  }

  /// <summary>
  /// This derives from Panel, not AnimationPanel, and registers its own copies of the animation
  /// properties. Setting Layouts or ActiveLayoutIndex switches nothing here, unlike the real panel,
  /// which hands its children to the active layout.
  /// </summary>
  public class SwitchPanel : Panel
  {
    public static readonly DependencyProperty ActiveLayoutProperty = DependencyProperty.Register( "ActiveLayout", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty ActiveLayoutIndexProperty = DependencyProperty.Register( "ActiveLayoutIndex", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty ActiveSwitchTemplateProperty = DependencyProperty.Register( "ActiveSwitchTemplate", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty AreLayoutSwitchesAnimatedProperty = DependencyProperty.Register( "AreLayoutSwitchesAnimated", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty DefaultAnimationRateProperty = DependencyProperty.Register( "DefaultAnimationRate", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty DefaultAnimatorProperty = DependencyProperty.Register( "DefaultAnimator", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty EnterAnimationRateProperty = DependencyProperty.Register( "EnterAnimationRate", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty EnterAnimatorProperty = DependencyProperty.Register( "EnterAnimator", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty ExitAnimationRateProperty = DependencyProperty.Register( "ExitAnimationRate", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty ExitAnimatorProperty = DependencyProperty.Register( "ExitAnimator", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty LayoutAnimationRateProperty = DependencyProperty.Register( "LayoutAnimationRate", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty LayoutAnimatorProperty = DependencyProperty.Register( "LayoutAnimator", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty LayoutsProperty = DependencyProperty.Register( "Layouts", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty SwitchAnimationRateProperty = DependencyProperty.Register( "SwitchAnimationRate", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty SwitchAnimatorProperty = DependencyProperty.Register( "SwitchAnimator", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty SwitchTemplateProperty = DependencyProperty.Register( "SwitchTemplate", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty TemplateAnimationRateProperty = DependencyProperty.Register( "TemplateAnimationRate", typeof( object ), typeof( SwitchPanel ) );
    public static readonly DependencyProperty TemplateAnimatorProperty = DependencyProperty.Register( "TemplateAnimator", typeof( object ), typeof( SwitchPanel ) );
  }

  /// <summary>
  /// This has no switching or presenting logic. DelaySwitch and DelayPriority are stored but never
  /// read.
  /// </summary>
  public class SwitchPresenter : FrameworkElement
  {
    public static readonly DependencyProperty DelayPriorityProperty = DependencyProperty.Register( "DelayPriority", typeof( object ), typeof( SwitchPresenter ) );
    public static readonly DependencyProperty DelaySwitchProperty = DependencyProperty.Register( "DelaySwitch", typeof( object ), typeof( SwitchPresenter ) );
  }

  public class WrapPanel : AnimationPanel
  {
    public static readonly DependencyProperty IsStackReversedProperty = DependencyProperty.Register( "IsStackReversed", typeof( object ), typeof( WrapPanel ) );
    public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register( "ItemHeight", typeof( object ), typeof( WrapPanel ) );
    public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register( "ItemWidth", typeof( object ), typeof( WrapPanel ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( WrapPanel ) );
  }
}
