/*
 * Returns each item unchanged as its own 3D model, accepting only Model3D or Visual3D instances.
 */
using System;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Essentials {
	public class Model3DVisual3DGenerator : IItemModelGenerator {
		#region IItemModelGenerator implementation
		public object GetItemModel( object item ) {
			// A null item fails both type tests and is rejected with an ArgumentException too.
			if( !( item is Model3D ) && !( item is Visual3D ) )
				throw new ArgumentException( StringResources.ErrorMessages.GetMessage( "ItemMustBeMode3DOrVisual3D" ), "item" );

			return item;
		}

		public event System.EventHandler RegenerationRequired;

		protected void RaiseRegenerationRequired( System.EventArgs e ) {
			if( RegenerationRequired != null )
				RegenerationRequired.Invoke( this, e );
		}
		#endregion
	}
}
