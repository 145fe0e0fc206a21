/*
 * STAND-IN for the maker's WPF data grid types that the Visual Studio design surface
 * (015_XceedWpfDataGridVisualStudioDesi) names: the grid's option enums, the collection view the
 * sample data is wrapped in, the themes and the 3D card view, with only the members it calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public enum InsertionMode
  {
    Default,
    Continuous,
    OnWhileEditing,
    Off
  }

  public enum NavigationBehavior
  {
    None,
    RowOnly,
    RowOrCell,
    CellOnly
  }

  public enum DataGridUpdateSourceTrigger
  {
    CellContentChanged,
    CellEndingEdit,
    RowEndingEdit
  }

  public enum ItemScrollingBehavior
  {
    Deferred,
    Immediate,
    RealTime,
    ItemBased
  }

  /// <summary>
  /// The tip shown while the grid scrolls; the designer styles it through a Style keyed by its type.
  /// </summary>
  public class ScrollTip : System.Windows.Controls.ContentControl
  {
  }

  public partial class DataGridControl
  {
    /// <summary>
    /// The grid's view (table, card, 3D...), which carries the theme.
    /// </summary>
    public ViewBase View
    {
      get { return ( ViewBase )this.GetValue( DataGridControl.ViewProperty ); }
      set { this.SetValue( DataGridControl.ViewProperty, value ); }
    }
  }

  public enum AutoFilterMode
  {
    None,
    And,
    Or
  }

  /// <summary>
  /// A list view over a source list (a DataView for the sample data); one item property per
  /// property of the source's items.
  /// </summary>
  public class DataGridCollectionView : ListCollectionView
  {
    public DataGridCollectionView( IEnumerable collection )
      : base( ( collection as IList ) ?? new List<object>( System.Linq.Enumerable.Cast<object>( collection ) ) )
    {
      this.ItemProperties = new ObservableCollection<DataGridItemProperty>();

      ITypedList typedList = collection as ITypedList;
      PropertyDescriptorCollection descriptors = ( typedList != null ) ? typedList.GetItemProperties( null ) : null;
      if( descriptors != null )
      {
        foreach( PropertyDescriptor descriptor in descriptors )
          this.ItemProperties.Add( new DataGridItemProperty( descriptor.Name ) );
      }
    }

    public AutoFilterMode AutoFilterMode { get; set; }

    public ObservableCollection<DataGridItemProperty> ItemProperties { get; private set; }
  }
}

namespace Xceed.Wpf.DataGrid.Views
{
  public enum ColumnStretchMode
  {
    None,
    First,
    Last,
    All
  }

  public class CompactCardView : CardView
  {
  }

  public partial class ViewBase
  {
    public Theme Theme
    {
      get { return this.GetValue( ViewBase.ThemeProperty ) as Theme; }
      set { this.SetValue( ViewBase.ThemeProperty, value ); }
    }
  }

  public class Theme : DependencyObject
  {
    /// <summary>
    /// Which views a theme styles: the Chameleon and Elemental themes style the multi-surface (3D)
    /// views, every other theme the other views.
    /// </summary>
    public static bool IsViewSupported( Type viewType, Type themeType )
    {
      if( ( viewType == null ) || ( themeType == null ) )
        return false;

      bool multiSurfaceTheme = typeof( MultiSurfaceTheme ).IsAssignableFrom( themeType );
      bool multiSurfaceView = typeof( MultiSurfaceViewBase ).IsAssignableFrom( viewType );
      return multiSurfaceTheme == multiSurfaceView;
    }
  }

  public abstract class MultiSurfaceTheme : Theme
  {
  }

  public class ClassicSystemColorTheme : Theme { }

  public class LunaNormalColorTheme : Theme { }

  public class LunaHomesteadTheme : Theme { }

  public class LunaMetallicTheme : Theme { }

  public class AeroNormalColorTheme : Theme { }

  public class RoyaleNormalColorTheme : Theme { }

  public class ZuneNormalColorTheme : Theme { }

  public class Windows7Theme : Theme { }

  public class Windows8Theme : Theme { }

  public class ChameleonTheme : MultiSurfaceTheme
  {
    public static readonly DependencyProperty GradientDarkColorProperty = DependencyProperty.Register( "GradientDarkColor", typeof( System.Windows.Media.Color ), typeof( ChameleonTheme ) );
    public static readonly DependencyProperty GradientLightColorProperty = DependencyProperty.Register( "GradientLightColor", typeof( System.Windows.Media.Color ), typeof( ChameleonTheme ) );
  }

  public class ElementalBlackTheme : MultiSurfaceTheme { }

  public class ElementalBlueTheme : MultiSurfaceTheme { }

  public class ElementalSilverTheme : MultiSurfaceTheme { }

  public class CardflowView3D : MultiSurfaceViewBase
  {
    public static readonly DependencyProperty IsCardFlippingEnabledProperty = DependencyProperty.Register( "IsCardFlippingEnabled", typeof( bool ), typeof( CardflowView3D ), new PropertyMetadata( true ) );
    public static readonly DependencyProperty CameraLooksAtOriginOnXProperty = DependencyProperty.Register( "CameraLooksAtOriginOnX", typeof( bool ), typeof( CardflowView3D ), new PropertyMetadata( true ) );
    public static readonly DependencyProperty CameraLooksAtOriginOnYProperty = DependencyProperty.Register( "CameraLooksAtOriginOnY", typeof( bool ), typeof( CardflowView3D ), new PropertyMetadata( true ) );
    public static readonly DependencyProperty CameraRevolutionXAngleProperty = DependencyProperty.Register( "CameraRevolutionXAngle", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty CameraRevolutionYAngleProperty = DependencyProperty.Register( "CameraRevolutionYAngle", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty CameraXOffsetProperty = DependencyProperty.Register( "CameraXOffset", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty CameraYOffsetProperty = DependencyProperty.Register( "CameraYOffset", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty CameraZOffsetProperty = DependencyProperty.Register( "CameraZOffset", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty CardHeightToViewportRatioProperty = DependencyProperty.Register( "CardHeightToViewportRatio", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.5 ) );
    public static readonly DependencyProperty CenterCardXAngleProperty = DependencyProperty.Register( "CenterCardXAngle", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty CenterCardYAngleProperty = DependencyProperty.Register( "CenterCardYAngle", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty FieldOfViewProperty = DependencyProperty.Register( "FieldOfView", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 45.0 ) );
    public static readonly DependencyProperty ShowReflectionsProperty = DependencyProperty.Register( "ShowReflections", typeof( bool ), typeof( CardflowView3D ), new PropertyMetadata( true ) );
    public static readonly DependencyProperty SideCardsCountProperty = DependencyProperty.Register( "SideCardsCount", typeof( int ), typeof( CardflowView3D ), new PropertyMetadata( 3 ) );
    public static readonly DependencyProperty SideCardsXSpacingProperty = DependencyProperty.Register( "SideCardsXSpacing", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty SideCardsXAngleProperty = DependencyProperty.Register( "SideCardsXAngle", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty SideCardsXOffsetProperty = DependencyProperty.Register( "SideCardsXOffset", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty SideCardsYAngleProperty = DependencyProperty.Register( "SideCardsYAngle", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty SideCardsZOffsetProperty = DependencyProperty.Register( "SideCardsZOffset", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );
    public static readonly DependencyProperty SideCardsZSpacingProperty = DependencyProperty.Register( "SideCardsZSpacing", typeof( double ), typeof( CardflowView3D ), new PropertyMetadata( 0.0 ) );

    public bool IsCardFlippingEnabled
    {
      get { return ( bool )this.GetValue( IsCardFlippingEnabledProperty ); }
      set { this.SetValue( IsCardFlippingEnabledProperty, value ); }
    }

    public bool CameraLooksAtOriginOnX
    {
      get { return ( bool )this.GetValue( CameraLooksAtOriginOnXProperty ); }
      set { this.SetValue( CameraLooksAtOriginOnXProperty, value ); }
    }

    public bool CameraLooksAtOriginOnY
    {
      get { return ( bool )this.GetValue( CameraLooksAtOriginOnYProperty ); }
      set { this.SetValue( CameraLooksAtOriginOnYProperty, value ); }
    }

    public double CameraRevolutionXAngle
    {
      get { return ( double )this.GetValue( CameraRevolutionXAngleProperty ); }
      set { this.SetValue( CameraRevolutionXAngleProperty, value ); }
    }

    public double CameraRevolutionYAngle
    {
      get { return ( double )this.GetValue( CameraRevolutionYAngleProperty ); }
      set { this.SetValue( CameraRevolutionYAngleProperty, value ); }
    }

    public double CameraXOffset
    {
      get { return ( double )this.GetValue( CameraXOffsetProperty ); }
      set { this.SetValue( CameraXOffsetProperty, value ); }
    }

    public double CameraYOffset
    {
      get { return ( double )this.GetValue( CameraYOffsetProperty ); }
      set { this.SetValue( CameraYOffsetProperty, value ); }
    }

    public double CameraZOffset
    {
      get { return ( double )this.GetValue( CameraZOffsetProperty ); }
      set { this.SetValue( CameraZOffsetProperty, value ); }
    }

    public double CardHeightToViewportRatio
    {
      get { return ( double )this.GetValue( CardHeightToViewportRatioProperty ); }
      set { this.SetValue( CardHeightToViewportRatioProperty, value ); }
    }

    public double CenterCardXAngle
    {
      get { return ( double )this.GetValue( CenterCardXAngleProperty ); }
      set { this.SetValue( CenterCardXAngleProperty, value ); }
    }

    public double CenterCardYAngle
    {
      get { return ( double )this.GetValue( CenterCardYAngleProperty ); }
      set { this.SetValue( CenterCardYAngleProperty, value ); }
    }

    public double FieldOfView
    {
      get { return ( double )this.GetValue( FieldOfViewProperty ); }
      set { this.SetValue( FieldOfViewProperty, value ); }
    }

    public bool ShowReflections
    {
      get { return ( bool )this.GetValue( ShowReflectionsProperty ); }
      set { this.SetValue( ShowReflectionsProperty, value ); }
    }

    public int SideCardsCount
    {
      get { return ( int )this.GetValue( SideCardsCountProperty ); }
      set { this.SetValue( SideCardsCountProperty, value ); }
    }

    public double SideCardsXSpacing
    {
      get { return ( double )this.GetValue( SideCardsXSpacingProperty ); }
      set { this.SetValue( SideCardsXSpacingProperty, value ); }
    }

    public double SideCardsXAngle
    {
      get { return ( double )this.GetValue( SideCardsXAngleProperty ); }
      set { this.SetValue( SideCardsXAngleProperty, value ); }
    }

    public double SideCardsXOffset
    {
      get { return ( double )this.GetValue( SideCardsXOffsetProperty ); }
      set { this.SetValue( SideCardsXOffsetProperty, value ); }
    }

    public double SideCardsYAngle
    {
      get { return ( double )this.GetValue( SideCardsYAngleProperty ); }
      set { this.SetValue( SideCardsYAngleProperty, value ); }
    }

    public double SideCardsZOffset
    {
      get { return ( double )this.GetValue( SideCardsZOffsetProperty ); }
      set { this.SetValue( SideCardsZOffsetProperty, value ); }
    }

    public double SideCardsZSpacing
    {
      get { return ( double )this.GetValue( SideCardsZSpacingProperty ); }
      set { this.SetValue( SideCardsZSpacingProperty, value ); }
    }
  }
}

namespace Xceed.Wpf.DataGrid.Views.Card
{
  internal static class CardNamespace
  {
  }
}

namespace Xceed.Wpf.DataGrid.Markup
{
  internal static class MarkupNamespace
  {
  }
}

namespace Xceed.Wpf.DataGrid.Serialization
{
  internal static class SerializationNamespace
  {
  }
}

namespace Xceed.Wpf.DataGrid.Settings
{
  internal static class SettingsNamespace
  {
  }
}

namespace Xceed.Utils.Wpf
{
  /// <summary>
  /// Value comparison of brushes and pens: two solid color brushes are equal when their color and
  /// opacity are; other brushes and pens compare by their frozen XAML form.
  /// </summary>
  public static class Media
  {
    public static bool Equals( Brush first, Brush second )
    {
      if( object.ReferenceEquals( first, second ) )
        return true;

      if( ( first == null ) || ( second == null ) )
        return false;

      SolidColorBrush firstSolid = first as SolidColorBrush;
      SolidColorBrush secondSolid = second as SolidColorBrush;
      if( ( firstSolid != null ) && ( secondSolid != null ) )
        return ( firstSolid.Color == secondSolid.Color ) && ( firstSolid.Opacity == secondSolid.Opacity );

      return System.Windows.Markup.XamlWriter.Save( first ) == System.Windows.Markup.XamlWriter.Save( second );
    }

    public static bool Equals( Pen first, Pen second )
    {
      if( object.ReferenceEquals( first, second ) )
        return true;

      if( ( first == null ) || ( second == null ) )
        return false;

      return System.Windows.Markup.XamlWriter.Save( first ) == System.Windows.Markup.XamlWriter.Save( second );
    }
  }
}

namespace Xceed.Utils.Math
{
  public static class DoubleUtil
  {
    /// <summary>
    /// True when the two values differ by no more than a relative epsilon (about 1e-15 of their
    /// size), so rounding noise does not count as a change.
    /// </summary>
    public static bool AreClose( double value1, double value2 )
    {
      if( value1 == value2 )
        return true;

      double epsilon = ( System.Math.Abs( value1 ) + System.Math.Abs( value2 ) + 10.0 ) * 2.2204460492503131E-16;
      double delta = value1 - value2;
      return ( -epsilon < delta ) && ( epsilon > delta );
    }
  }
}

namespace Xceed.Utils.Collections
{
  internal static class CollectionsNamespace
  {
  }
}
