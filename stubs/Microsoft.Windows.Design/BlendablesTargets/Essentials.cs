/*
 * Stand-in for the maker's Blendables control types that the designer metadata (parts 009, 012, 020)
 * names and whose sources are not in the repo: plain types holding the dependency properties the
 * metadata registers attributes for.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
  /// <summary>
  /// Every dependency property in this file is registered with type object and no metadata, so any
  /// value is accepted, each defaults to null, and no change callback runs. The real controls
  /// declare typed properties whose changes drive their behaviour.
  /// </summary>
  public class ChromelessWindow : Window
  {
    public static readonly DependencyProperty GlassBorderThicknessProperty = DependencyProperty.Register( "GlassBorderThickness", typeof( object ), typeof( ChromelessWindow ) );
    public static readonly DependencyProperty GlassColorProperty = DependencyProperty.Register( "GlassColor", typeof( object ), typeof( ChromelessWindow ) );
    public static readonly DependencyProperty IsGlassColorEnabledProperty = DependencyProperty.Register( "IsGlassColorEnabled", typeof( object ), typeof( ChromelessWindow ) );
    public static readonly DependencyProperty IsGlassEffectEnabledProperty = DependencyProperty.Register( "IsGlassEffectEnabled", typeof( object ), typeof( ChromelessWindow ) );
    public static readonly DependencyProperty IsGlassTransparencyEnabledProperty = DependencyProperty.Register( "IsGlassTransparencyEnabled", typeof( object ), typeof( ChromelessWindow ) );
    public static readonly DependencyProperty IsMaximizedSizeOverriddenProperty = DependencyProperty.Register( "IsMaximizedSizeOverridden", typeof( object ), typeof( ChromelessWindow ) );
    public static readonly DependencyProperty IsWindowDragHandleProperty = DependencyProperty.Register( "IsWindowDragHandle", typeof( object ), typeof( ChromelessWindow ) );
    public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register( "RadiusX", typeof( object ), typeof( ChromelessWindow ) );
    public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register( "RadiusY", typeof( object ), typeof( ChromelessWindow ) );
    public static readonly DependencyProperty ResizeBorderThicknessProperty = DependencyProperty.Register( "ResizeBorderThickness", typeof( object ), typeof( ChromelessWindow ) );
  }

  public class Pie : Shape
  {
    public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register( "EndAngle", typeof( object ), typeof( Pie ) );
    public static readonly DependencyProperty ModeProperty = DependencyProperty.Register( "Mode", typeof( object ), typeof( Pie ) );
    public static readonly DependencyProperty SliceProperty = DependencyProperty.Register( "Slice", typeof( object ), typeof( Pie ) );
    public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register( "StartAngle", typeof( object ), typeof( Pie ) );
    public static readonly DependencyProperty SweepDirectionProperty = DependencyProperty.Register( "SweepDirection", typeof( object ), typeof( Pie ) );

    /// <summary>
    /// Returns an empty geometry, so this Pie never draws anything. The real Pie builds its slice
    /// shape from the angle and slice properties.
    /// </summary>
    protected override Geometry DefiningGeometry
    {
      get { return Geometry.Empty; }
    }
  }

  /// <summary>
  /// With no measure or arrange override, this panel sizes to nothing and does not place its
  /// children by date, as the real TimelinePanel does.
  /// </summary>
  public class TimelinePanel : Panel
  {
    public static readonly DependencyProperty BeginDateProperty = DependencyProperty.Register( "BeginDate", typeof( object ), typeof( TimelinePanel ) );
    public static readonly DependencyProperty DateProperty = DependencyProperty.RegisterAttached( "Date", typeof( object ), typeof( TimelinePanel ) );
    public static readonly DependencyProperty DateEndProperty = DependencyProperty.RegisterAttached( "DateEnd", typeof( object ), typeof( TimelinePanel ) );
    public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register( "EndDate", typeof( object ), typeof( TimelinePanel ) );
    public static readonly DependencyProperty KeepOriginalOrderForOverlapProperty = DependencyProperty.Register( "KeepOriginalOrderForOverlap", typeof( object ), typeof( TimelinePanel ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( TimelinePanel ) );
    public static readonly DependencyProperty OverlapBehaviorProperty = DependencyProperty.Register( "OverlapBehavior", typeof( object ), typeof( TimelinePanel ) );
    public static readonly DependencyProperty UnitSizeProperty = DependencyProperty.Register( "UnitSize", typeof( object ), typeof( TimelinePanel ) );
    public static readonly DependencyProperty UnitTimeSpanProperty = DependencyProperty.Register( "UnitTimeSpan", typeof( object ), typeof( TimelinePanel ) );
  }

  /// <summary>
  /// A plain ContentControl: setting Scale, Position or CurrentView here neither zooms nor pans the
  /// content, unlike the real Zoombox, which moves its content when these change.
  /// </summary>
  public class Zoombox : ContentControl
  {
    public static readonly DependencyProperty AnimationAccelerationRatioProperty = DependencyProperty.Register( "AnimationAccelerationRatio", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty AnimationDecelerationRatioProperty = DependencyProperty.Register( "AnimationDecelerationRatio", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty AnimationDurationProperty = DependencyProperty.Register( "AnimationDuration", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty AreDragModifiersActiveProperty = DependencyProperty.Register( "AreDragModifiersActive", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty AreRelativeZoomModifiersActiveProperty = DependencyProperty.Register( "AreRelativeZoomModifiersActive", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty AreZoomModifiersActiveProperty = DependencyProperty.Register( "AreZoomModifiersActive", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty AreZoomToSelectionModifiersActiveProperty = DependencyProperty.Register( "AreZoomToSelectionModifiersActive", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty AutoWrapContentWithViewboxProperty = DependencyProperty.Register( "AutoWrapContentWithViewbox", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty CurrentViewProperty = DependencyProperty.Register( "CurrentView", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty CurrentViewIndexProperty = DependencyProperty.Register( "CurrentViewIndex", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty DragModifiersProperty = DependencyProperty.Register( "DragModifiers", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty DragOnPreviewProperty = DependencyProperty.Register( "DragOnPreview", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty EffectiveViewStackModeProperty = DependencyProperty.Register( "EffectiveViewStackMode", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty HasBackStackProperty = DependencyProperty.Register( "HasBackStack", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty HasForwardStackProperty = DependencyProperty.Register( "HasForwardStack", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty IsAnimatedProperty = DependencyProperty.Register( "IsAnimated", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty IsDraggingContentProperty = DependencyProperty.Register( "IsDraggingContent", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty IsSelectingRegionProperty = DependencyProperty.Register( "IsSelectingRegion", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty KeepContentInBoundsProperty = DependencyProperty.Register( "KeepContentInBounds", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty MaxScaleProperty = DependencyProperty.Register( "MaxScale", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty MinScaleProperty = DependencyProperty.Register( "MinScale", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty NavigateOnPreviewProperty = DependencyProperty.Register( "NavigateOnPreview", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty PanDistanceProperty = DependencyProperty.Register( "PanDistance", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty PositionProperty = DependencyProperty.Register( "Position", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty RelativeZoomModifiersProperty = DependencyProperty.Register( "RelativeZoomModifiers", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register( "Scale", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ViewFinderProperty = DependencyProperty.Register( "ViewFinder", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ViewFinderVisibilityProperty = DependencyProperty.Register( "ViewFinderVisibility", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ViewStackCountProperty = DependencyProperty.Register( "ViewStackCount", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ViewStackIndexProperty = DependencyProperty.Register( "ViewStackIndex", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ViewStackModeProperty = DependencyProperty.Register( "ViewStackMode", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ViewStackSourceProperty = DependencyProperty.Register( "ViewStackSource", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ViewportProperty = DependencyProperty.Register( "Viewport", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ZoomModifiersProperty = DependencyProperty.Register( "ZoomModifiers", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ZoomOnProperty = DependencyProperty.Register( "ZoomOn", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ZoomOnPreviewProperty = DependencyProperty.Register( "ZoomOnPreview", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ZoomOriginProperty = DependencyProperty.Register( "ZoomOrigin", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ZoomPercentageProperty = DependencyProperty.Register( "ZoomPercentage", typeof( object ), typeof( Zoombox ) );
    public static readonly DependencyProperty ZoomToSelectionModifiersProperty = DependencyProperty.Register( "ZoomToSelectionModifiers", typeof( object ), typeof( Zoombox ) );
  }

  /// <summary>
  /// An empty class: it has none of the real view's members.
  /// </summary>
  public class ZoomboxView
  {
  }

  public class ZoomboxViewFinderDisplay : FrameworkElement
  {
    public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register( "Background", typeof( object ), typeof( ZoomboxViewFinderDisplay ) );
    public static readonly DependencyProperty ShadowBrushProperty = DependencyProperty.Register( "ShadowBrush", typeof( object ), typeof( ZoomboxViewFinderDisplay ) );
    public static readonly DependencyProperty ViewportBrushProperty = DependencyProperty.Register( "ViewportBrush", typeof( object ), typeof( ZoomboxViewFinderDisplay ) );
    public static readonly DependencyProperty ViewportPenProperty = DependencyProperty.Register( "ViewportPen", typeof( object ), typeof( ZoomboxViewFinderDisplay ) );
    public static readonly DependencyProperty ViewportRectProperty = DependencyProperty.Register( "ViewportRect", typeof( object ), typeof( ZoomboxViewFinderDisplay ) );
  }
}
