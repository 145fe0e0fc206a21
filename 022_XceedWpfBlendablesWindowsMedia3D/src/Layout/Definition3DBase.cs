/*
 * Holds state shared by the column, row and layer definitions of a 3D grid layout: the owning
 * layout, which can be set only once, a cell bounds box, and the type check used by non-generic
 * collection adds. Any dependency property change on a definition asks the owning layout to
 * recompute its cell bounds.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
	public class Definition3DBase : DependencyObject
	{
		private Rect3D _bounds;
		private GridLayout3D _ownerLayout;

		#region Internal Properties

		internal Rect3D Bounds
		{
			get
			{
				return _bounds;
			}
			set
			{
				_bounds = value;
			}
		}

		internal GridLayout3D OwnerLayout
		{
			get
			{
				return _ownerLayout;
			}
			// Throws as soon as any owner is present, even when the same layout is assigned again.
			set
			{
				if( _ownerLayout != null )
					throw new InvalidOperationException( ExMsg.GetMessage( "Definition3DBaseCanOnlyBelongToOneGrid3DLayout" ) );
				_ownerLayout = value;
			}
		}

		#endregion

		#region Internal interface

		/// <summary>
		/// A null value throws ArgumentNullException, and a value of the wrong type throws
		/// ArgumentException with a message picked by the target definition type.
		/// </summary>
		internal static T ValidateValue<T>( object value ) where T : Definition3DBase
		{
			if( value == null )
				throw new ArgumentNullException( "value" );

			T def = value as T;

			if( def == null )
			{
				if( typeof( T ) == typeof( Column3DDefinition ) )
				{
					throw new ArgumentException( ExMsg.GetMessage( "InvalidTypeForColumn3DDefinitionCollection" ), "value" );
				}
				else if( typeof( T ) == typeof( Row3DDefinition ) )
				{
					throw new ArgumentException( ExMsg.GetMessage( "InvalidTypeForRow3DDefinitionCollection" ), "value" );
				}
				else if( typeof( T ) == typeof( Layer3DDefinition ) )
				{
					throw new ArgumentException( ExMsg.GetMessage( "InvalidTypeForLayer3DDefinitionCollection" ), "value" );
				}
			}

			return def;
		}

		#endregion

		#region Protected interface

		/// <summary>
		/// Runs for every dependency property of the definition; until an owner is set, changes are
		/// only stored.
		/// </summary>
		protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e )
		{
			base.OnPropertyChanged( e );
			if( _ownerLayout != null )
				_ownerLayout.InvalidateCellBounds();
		}

		#endregion
	}
}
