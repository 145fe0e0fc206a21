/*
 * Serves as the base of the 3D layouts: a derived layout turns the item models into a list of
 * Transform3D objects, and LayoutChanged tells subscribers that the placement has changed. The X,
 * Y and Z alignment attached properties are set on the items. When one of them changes on a
 * Visual3D, the nearest ItemsControl3D ancestor is found and its current Layout raises
 * LayoutChanged. A static registry, filled by derived types through AddDPForDefaultSource, lists
 * dependency properties for each layout type. AddDefaultPropertySources later turns that list into
 * DefaultPropertySource entries of a PropertySourceCollection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Blendables.Utils.Media;
using Xceed.Wpf.Blendables.Windows;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
  /// <summary>
  /// A base class for 3D layout objects.
  /// </summary>
  public abstract class Layout3D : Animatable
  {

    /// <summary>
    /// Attached to items, with a default of Center; a change only invalidates a layout when the
    /// target is a Visual3D inside an ItemsControl3D, and on any other object the value is just
    /// stored.
    /// </summary>
    public static readonly DependencyProperty XAlignmentProperty =
        DependencyProperty.RegisterAttached( "XAlignment", typeof( AxisDirectionAlignment ), typeof( Layout3D ), new UIPropertyMetadata( AxisDirectionAlignment.Center, OnXAlignmentChanged ) );

    public static readonly DependencyProperty YAlignmentProperty =
        DependencyProperty.RegisterAttached( "YAlignment", typeof( AxisDirectionAlignment ), typeof( Layout3D ), new UIPropertyMetadata( AxisDirectionAlignment.Center, OnYAlignmentChanged ) );

    public static readonly DependencyProperty ZAlignmentProperty =
        DependencyProperty.RegisterAttached( "ZAlignment", typeof( AxisDirectionAlignment ), typeof( Layout3D ), new UIPropertyMetadata( AxisDirectionAlignment.Center, OnZAlignmentChanged ) );

    /// <summary>
    /// Shared unit vectors along each axis and its opposite, for use by the layouts of this
    /// assembly.
    /// </summary>
    internal static readonly Vector3D _positiveXAxis = new Vector3D( 1, 0, 0 );
    internal static readonly Vector3D _positiveYAxis = new Vector3D( 0, 1, 0 );
    internal static readonly Vector3D _positiveZAxis = new Vector3D( 0, 0, 1 );
    internal static readonly Vector3D _negativeXAxis = new Vector3D( -1, 0, 0 );
    internal static readonly Vector3D _negativeYAxis = new Vector3D( 0, -1, 0 );
    internal static readonly Vector3D _negativeZAxis = new Vector3D( 0, 0, -1 );

    /// <summary>
    /// Keyed by the exact runtime type of a layout, not by its base types; it stays null until the
    /// first registration, so readers must check for null.
    /// </summary>
    private static Dictionary<Type, List<DependencyProperty>> _propertiesForDefaultSources;

    public event EventHandler LayoutChanged;

    public Layout3D()
    {
      //Makes sure this Blendable components has been properly licensed.
      //This must only be called once, in the Component constructor.
      LicensingHelper licensingHelper = new LicensingHelper();
      licensingHelper.VerifyLicense();
    }

    public static AxisDirectionAlignment GetXAlignment( DependencyObject obj )
    {
      return ( AxisDirectionAlignment )obj.GetValue( XAlignmentProperty );
    }

    public static void SetXAlignment( DependencyObject obj, AxisDirectionAlignment value )
    {
      obj.SetValue( XAlignmentProperty, value );
    }

    private static void OnXAlignmentChanged(
      DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      TryInvalidateParentLayout( d );
    }

    public static AxisDirectionAlignment GetYAlignment( DependencyObject obj )
    {
      return ( AxisDirectionAlignment )obj.GetValue( YAlignmentProperty );
    }

    public static void SetYAlignment( DependencyObject obj, AxisDirectionAlignment value )
    {
      obj.SetValue( YAlignmentProperty, value );
    }

    private static void OnYAlignmentChanged(
      DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      TryInvalidateParentLayout( d );
   }

    public static AxisDirectionAlignment GetZAlignment( DependencyObject obj )
    {
      return ( AxisDirectionAlignment)obj.GetValue( ZAlignmentProperty );
    }

    public static void SetZAlignment( DependencyObject obj, AxisDirectionAlignment value )
    {
      obj.SetValue( ZAlignmentProperty, value );
    }

    private static void OnZAlignmentChanged(
      DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      TryInvalidateParentLayout( d );
    }

    /// <summary>
    /// StackLayout3D and SpiralLayout3D both return one translation per entry of models, in the
    /// same order, so index i of the result belongs to models[i].
    /// </summary>
    public abstract List<Transform3D> GetItemTransforms( IList models, IList dataItems );

    /// <summary>
    /// A null result means the layout has no indicators to show; derived layouts may override this
    /// to supply a visual.
    /// </summary>
    public virtual ModelVisual3D GetLayoutIndicators( Brush fill )
    {
      return null;
    }

    /// <summary>
    /// Raises the event on the Layout of the enclosing control, which need not be the layout whose
    /// property changed; an item that is not yet under an ItemsControl3D causes nothing.
    /// </summary>
    protected static void InvalidateParentLayout( Visual3D visual3D )
    {
      ItemsControl3D parentItemsControl3D = VisualTreeHelperEx.FindAncestorByType< ItemsControl3D >( visual3D );
      if( parentItemsControl3D == null )
        return;
      parentItemsControl3D.Layout.RaiseLayoutChanged();
    }

    /// <summary>
    /// Only a Visual3D can be located in the visual tree, so any other DependencyObject is ignored
    /// without error.
    /// </summary>
    protected static void TryInvalidateParentLayout( DependencyObject d )
    {
      Visual3D visual3D = d as Visual3D;
      if( visual3D == null )
        return;
      InvalidateParentLayout( visual3D );
    }

    /// <summary>
    /// Duplicates are not filtered, so registering the same property twice stores it twice; this is
    /// harmless, because PropertySourceCollection.Add drops a second default source for a property
    /// it already holds.
    /// </summary>
    protected static void AddDPForDefaultSource( Type type, DependencyProperty dp )
    {
      if( _propertiesForDefaultSources == null )
      {
        _propertiesForDefaultSources = new Dictionary< Type, List< DependencyProperty > >();
      }

      List< DependencyProperty > properties;
      if( !_propertiesForDefaultSources.ContainsKey( type ) )
      {
        properties = new List< DependencyProperty >();
        _propertiesForDefaultSources.Add( type, properties );
      }
      else
      {
        properties = _propertiesForDefaultSources[ type ];
      }
      properties.Add( dp );
    }

    /// <summary>
    /// Sends EventArgs.Empty with this layout as sender, and does nothing when no handler is
    /// attached.
    /// </summary>
    protected void RaiseLayoutChanged()
    {
      if( this.LayoutChanged != null )
      {
        LayoutChanged( this, EventArgs.Empty );
      }
    }

    /// <summary>
    /// A subclass of a layout that registered properties gets none of them unless it registers
    /// under its own type, because the lookup uses GetType() exactly.
    /// </summary>
    internal void AddDefaultPropertySources( PropertySourceCollection sources )
    {
      if( _propertiesForDefaultSources == null )
        return;

      Type type = this.GetType();
      if( !_propertiesForDefaultSources.ContainsKey( type ) )
        return;

      foreach( DependencyProperty dp in _propertiesForDefaultSources[ type ] )
      {
        // Each entry goes through Add, so a source the user already placed for the same property
        // wins over this default.
        sources.Add( new DefaultPropertySource( dp ) );
      }
    }
  }
}
