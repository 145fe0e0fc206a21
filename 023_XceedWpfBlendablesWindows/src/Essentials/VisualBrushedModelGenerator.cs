/*
 * Builds a 3-D model for a WPF Visual by painting the visual onto a geometry. The paint is a
 * cached VisualBrush inside a DiffuseMaterial, and the geometry comes from the visual's attached
 * ItemGeometry or else from DefaultGeometry. The generator's dependency properties choose the
 * fallback geometry, an optional transform and how back faces are painted. Changing
 * BackMaterialKind, DefaultGeometry or ItemModelTransform always calls RaiseRegenerationRequired,
 * and ItemBackMaterial does so only while it is in use; the attached ItemGeometry has no change
 * callback. GetItemModel reads these values on each call, so a model reflects the settings at the
 * moment it was generated.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using Xceed.Wpf.Blendables.Windows.Essentials.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
	/// <summary>
	/// A model generator that is capable of generating visually brushed 3--D models.
	/// </summary>
	public class VisualBrushedModelGenerator : ModelGeneratorBase
	{
		/// <summary>
		/// Identifies the ItemBackMaterial
		/// dependency property. Determines the model's base material, used when the
		/// model is configured to use a custom material on its back face.
		/// </summary>
		#region ItemBackMaterial DependencyProperty
		public static readonly DependencyProperty ItemBackMaterialProperty =
			DependencyProperty.Register( "ItemBackMaterial", typeof( Material ), typeof( VisualBrushedModelGenerator ), new UIPropertyMetadata(
				null, new PropertyChangedCallback( VisualBrushedModelGenerator.OnItemBackMaterialChanged ) ) );

		/// <summary>
		/// Used when BackMaterialKind is set to ItemModelBackMaterialKind.SpecifyMaterial.
		/// </summary>
		public Material ItemBackMaterial
		{
			get
			{
				return ( Material )this.GetValue( VisualBrushedModelGenerator.ItemBackMaterialProperty );
			}
			set
			{
				this.SetValue( VisualBrushedModelGenerator.ItemBackMaterialProperty, value );
			}
		}

        private static void OnItemBackMaterialChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			var generator = ( VisualBrushedModelGenerator )d;
			// GetItemModel reads ItemBackMaterial only under SpecifyMaterial, so under any other
			// kind a new material would change no generated model and no regeneration is
			// requested.
			if( generator.BackMaterialKind == ItemModelBackMaterialKind.SpecifyMaterial )
			{
				generator.RaiseRegenerationRequired();
			}
		}
		#endregion

		/// <summary>
		/// Identifies the BackMaterialKind
		/// dependency property. Determines whether the back faces of the generator's models are rendered
		/// with the same material as the front faces, or if a custom material is used.
		/// </summary>
		#region BackMaterialKind DependencyProperty
		public static readonly DependencyProperty BackMaterialKindProperty =
			DependencyProperty.Register( "BackMaterialKind", typeof( ItemModelBackMaterialKind ), typeof( VisualBrushedModelGenerator ), new UIPropertyMetadata(
				ItemModelBackMaterialKind.None, new PropertyChangedCallback( VisualBrushedModelGenerator.OnBackMaterialKindChanged ) ) );

		/// <summary>
		/// Defaults to None, which leaves generated models with no back material.
		/// </summary>
		public ItemModelBackMaterialKind BackMaterialKind
		{
			get
			{
				return ( ItemModelBackMaterialKind )this.GetValue( VisualBrushedModelGenerator.BackMaterialKindProperty );
			}
			set
			{
				this.SetValue( VisualBrushedModelGenerator.BackMaterialKindProperty, value );
			}
		}

        /// <summary>
        /// Every change of kind requests regeneration, since it changes which back material each
        /// model gets.
        /// </summary>
        private static void OnBackMaterialKindChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			( ( VisualBrushedModelGenerator )d ).RaiseRegenerationRequired();
		}
		#endregion

		/// <summary>
		/// Identifies the System.Windows.Media.Media3D.Geometry3D
		/// dependency property. Determines the geometry that is used when no
		/// attached geometry is found.
		/// </summary>
		#region DefaultGeometry DependencyProperty
		public static readonly DependencyProperty DefaultGeometryProperty =
			DependencyProperty.Register( "DefaultGeometry", typeof( Geometry3D ), typeof( VisualBrushedModelGenerator ), new UIPropertyMetadata(
				null, new PropertyChangedCallback( VisualBrushedModelGenerator.OnDefaultGeometryChanged ) ) );

		public Geometry3D DefaultGeometry
		{
			get
			{
				return ( Geometry3D )this.GetValue( VisualBrushedModelGenerator.DefaultGeometryProperty );
			}
			set
			{
				this.SetValue( VisualBrushedModelGenerator.DefaultGeometryProperty, value );
			}
		}

        /// <summary>
        /// DefaultGeometry is only used for visuals without an attached ItemGeometry, yet any
        /// change to it requests regeneration.
        /// </summary>
        private static void OnDefaultGeometryChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			( ( VisualBrushedModelGenerator )d ).RaiseRegenerationRequired();
		}
		#endregion

		/// <summary>
		/// Identifies the ItemGeometry attached DependencyProperty.
		/// Determines the model geometry for a visual.
		/// </summary>
		#region ItemGeometry DependencyProperty
		public static readonly DependencyProperty ItemGeometryProperty =
			DependencyProperty.RegisterAttached( "ItemGeometry", typeof( Geometry3D ), typeof( VisualBrushedModelGenerator ), new UIPropertyMetadata(
				null ) );

		/// <summary>
		/// This is read from the item visual itself; a null value, the default, makes GetItemModel
		/// fall back to DefaultGeometry.
		/// </summary>
		public static Geometry3D GetItemGeometry( DependencyObject obj )
		{
			return ( Geometry3D )obj.GetValue( VisualBrushedModelGenerator.ItemGeometryProperty );
		}

		public static void SetItemGeometry( DependencyObject obj, Geometry3D value )
		{
			obj.SetValue( VisualBrushedModelGenerator.ItemGeometryProperty, value );
		}
		#endregion

		/// <summary>
		/// Identifies the System.Windows.Media.Media3D.Transform3D
		/// dependency property. If specified, the reference transform is applied
		/// to all generated models.
		/// </summary>
		#region ItemModelTransform DependencyProperty
		public static readonly DependencyProperty ItemModelTransformProperty =
			DependencyProperty.Register( "ItemModelTransform", typeof( Transform3D ), typeof( VisualBrushedModelGenerator ), new UIPropertyMetadata(
				null, new PropertyChangedCallback( VisualBrushedModelGenerator.OnItemModelTransformChanged ) ) );

		public Transform3D ItemModelTransform
		{
			get
			{
				return ( Transform3D )this.GetValue( VisualBrushedModelGenerator.ItemModelTransformProperty );
			}
			set
			{
				this.SetValue( VisualBrushedModelGenerator.ItemModelTransformProperty, value );
			}
		}

        private static void OnItemModelTransformChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			( ( VisualBrushedModelGenerator )d ).RaiseRegenerationRequired();
		}
		#endregion

		/// <summary>
		/// Generates a model for the given item by brushing a 2-D material
		/// over a classically defined 3-D model.
		/// </summary>
		/// <param name="item">An object derived from the System.Windows.Media.Visual
		/// class that will be turned into a model.</param>
		/// <returns>A model that has been generated for the
		/// System.Windows.Media.Visual.</returns>
        public override object GetItemModel( object item )
		{
			// Anything that is not a Visual, including null, is rejected before any brush is
			// built.
			if( !( item is Visual ) )
			{
				throw new ArgumentException( ErrorMessages.GetMessage( "ItemMustBeAVisual" ), "item" );
			}

			Visual visual = ( Visual )item;
			// AutoLayoutContent lets the brush run layout on the visual before painting it.
			VisualBrush brush = new VisualBrush( visual )
			{
				AutoLayoutContent = true
			};

			// The Cache hint lets WPF keep the brush's rendered content as an intermediate surface
			// instead of re-rendering the visual each frame.
			RenderOptions.SetCachingHint( brush, CachingHint.Cache );

			// The same material instance serves as the front material and, under UseFrontMaterial,
			// also as the back material, so both faces show the visual.
			DiffuseMaterial itemMaterial = new DiffuseMaterial( brush );

			Geometry3D geometry = VisualBrushedModelGenerator.GetItemGeometry( visual );
			// With neither an attached geometry nor DefaultGeometry set, geometry stays null.
			if( geometry == null )
			{
				geometry = this.DefaultGeometry;
			}

			GeometryModel3D model = new GeometryModel3D( geometry, itemMaterial );

			// Without a transform the model keeps its default Transform.
			if( this.ItemModelTransform != null )
			{
				model.Transform = this.ItemModelTransform;
			}

			// None matches no case, so BackMaterial stays unset and back faces are not rendered;
			// under SpecifyMaterial, a null ItemBackMaterial gives the same result.
			switch( this.BackMaterialKind )
			{
				case ItemModelBackMaterialKind.UseFrontMaterial:
					model.BackMaterial = itemMaterial;
					break;

				case ItemModelBackMaterialKind.SpecifyMaterial:
					model.BackMaterial = this.ItemBackMaterial;
					break;
			}

			// Each call builds a new brush, material and GeometryModel3D, so separately generated
			// models do not share materials.
			return model;
		}
	}
}
