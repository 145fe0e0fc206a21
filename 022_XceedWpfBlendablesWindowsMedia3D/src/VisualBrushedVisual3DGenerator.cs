/*
 * Turns any Visual item into a 3D model by painting it. The visual is wrapped in a VisualBrush,
 * the brush becomes the diffuse front material of a GeometryModel3D, and the model is hosted in a
 * ModelVisual3D. Geometry comes from the item's ItemGeometry attached value or from
 * DefaultGeometry, an optional transform is applied, and BackMaterialKind chooses how back faces
 * are painted. The surface shows a brushed image of the visual rather than hosting the visual
 * itself. Changes to the generator's properties raise RegenerationRequired so consumers can
 * rebuild.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Xceed.Wpf.Blendables.Windows.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  /// <summary>
  /// Creates a Visual3D by creating a VisualBrush of the item which does NOT
  /// have to be a Visual3D.
  /// </summary>
  public class VisualBrushedVisual3DGenerator : Visual3DGeneratorBase
  {
    #region ItemBackMaterial Property

    public static readonly DependencyProperty ItemBackMaterialProperty = DependencyProperty.Register(
      "ItemBackMaterial",
      typeof( Material ),
      typeof( VisualBrushedVisual3DGenerator ),
      new UIPropertyMetadata( null, OnItemBackMaterialChanged ) );

    public Material ItemBackMaterial
    {
      get
      {
        return ( Material )GetValue( ItemBackMaterialProperty );
      }

      set
      {
        SetValue( ItemBackMaterialProperty, value );
      }
    }

    /// <summary>
    /// ItemBackMaterial only matters in SpecifyMaterial mode, so changes under other modes request
    /// nothing; switching to SpecifyMaterial later triggers regeneration through the
    /// BackMaterialKind callback.
    /// </summary>
    private static void OnItemBackMaterialChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      VisualBrushedVisual3DGenerator generator = ( VisualBrushedVisual3DGenerator )d;
      if( generator.BackMaterialKind == ItemModelBackMaterialKind.SpecifyMaterial )
        generator.RaiseRegenerationRequired();
    }

    #endregion

    #region BackMaterialKind Property

    /// <summary>
    /// Defaults to None, which leaves back faces without a material.
    /// </summary>
    public static readonly DependencyProperty BackMaterialKindProperty = DependencyProperty.Register(
      "BackMaterialKind",
      typeof( ItemModelBackMaterialKind ),
      typeof( VisualBrushedVisual3DGenerator ),
      new UIPropertyMetadata( ItemModelBackMaterialKind.None, OnBackMaterialKindChanged ) );

    public ItemModelBackMaterialKind BackMaterialKind
    {
      get
      {
        return ( ItemModelBackMaterialKind )GetValue( BackMaterialKindProperty );
      }

      set
      {
        SetValue( BackMaterialKindProperty, value );
      }
    }

    private static void OnBackMaterialKindChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      VisualBrushedVisual3DGenerator generator = ( VisualBrushedVisual3DGenerator )d;
      generator.RaiseRegenerationRequired();
    }

    #endregion

    #region DefaultGeometry Property

    public static readonly DependencyProperty DefaultGeometryProperty = DependencyProperty.Register(
       "DefaultGeometry",
       typeof( Geometry3D ),
       typeof( VisualBrushedVisual3DGenerator ),
       new UIPropertyMetadata( null, OnDefaultGeometryChanged ) );

    public Geometry3D DefaultGeometry
    {
      get
      {
        return ( Geometry3D )GetValue( DefaultGeometryProperty );
      }

      set
      {
        SetValue( DefaultGeometryProperty, value );
      }
    }

    private static void OnDefaultGeometryChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      VisualBrushedVisual3DGenerator generator = ( VisualBrushedVisual3DGenerator )d;
      generator.RaiseRegenerationRequired();
    }

    #endregion

    #region ItemGeometryProperty Attached Property

    /// <summary>
    /// Set on the item visual itself; it has no change callback, so changing it on an existing item
    /// does not request regeneration.
    /// </summary>
    public static readonly DependencyProperty ItemGeometryProperty = DependencyProperty.RegisterAttached(
      "ItemGeometry",
      typeof( Geometry3D ),
      typeof( VisualBrushedVisual3DGenerator ),
      new UIPropertyMetadata( null ) );

    public static Geometry3D GetItemGeometry( DependencyObject obj )
    {
      return ( Geometry3D )obj.GetValue( ItemGeometryProperty );
    }

    public static void SetItemGeometry( DependencyObject obj, Geometry3D value )
    {
      obj.SetValue( ItemGeometryProperty, value );
    }

    #endregion

    #region ItemModelTransform Property

    public static readonly DependencyProperty ItemModelTransformProperty = DependencyProperty.Register(
      "ItemModelTransform",
      typeof( Transform3D ),
      typeof( VisualBrushedVisual3DGenerator ),
      new UIPropertyMetadata( null, OnItemModelTransformChanged ) );

    public Transform3D ItemModelTransform
    {
      get
      {
        return ( Transform3D )GetValue( ItemModelTransformProperty );
      }

      set
      {
        SetValue( ItemModelTransformProperty, value );
      }
    }

    static void OnItemModelTransformChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( VisualBrushedVisual3DGenerator )d ).RaiseRegenerationRequired();
    }

    #endregion

    #region ItemVisualFactory Implementation

    public override Visual3D GetItemVisual3D( object item )
    {
      if( !( item is Visual ) )
        throw new ArgumentException( ErrorMessages.GetMessage( "ItemMustBeAVisual" ), "item" );

      Visual visual = ( Visual )item;

      VisualBrush visualBrush = new VisualBrush( visual );

      // Lets the brush lay out the visual even when it is not in a layout tree; the cache hint
      // keeps the rendered brush content cached instead of redrawing it each frame.
      visualBrush.AutoLayoutContent = true;
      RenderOptions.SetCachingHint( visualBrush, CachingHint.Cache );

      DiffuseMaterial frontMaterial = new DiffuseMaterial( visualBrush );

      // Per-item geometry takes precedence; if both values are null, the model is built with a
      // null geometry.
      Geometry3D geometry = GetItemGeometry( visual );
      if( geometry == null )
        geometry = this.DefaultGeometry;

      GeometryModel3D model3D = new GeometryModel3D( geometry, frontMaterial );
      // When no transform is set, the model keeps no transform of its own.
      if( this.ItemModelTransform != null )
        model3D.Transform = this.ItemModelTransform;

      // None, or any other value, falls through and leaves BackMaterial null, so back faces are
      // not drawn; UseFrontMaterial shows the same brushed image on both sides.
      switch( this.BackMaterialKind )
      {
        case ItemModelBackMaterialKind.UseFrontMaterial:
          model3D.BackMaterial = frontMaterial;
          break;
        case ItemModelBackMaterialKind.SpecifyMaterial:
          // This may be null if ItemBackMaterial was never set, which has the same effect as None.
          model3D.BackMaterial = this.ItemBackMaterial;
          break;
      }

      return new ModelVisual3D()
      {
        Content = model3D
      };
    }

    #endregion
  }
}
