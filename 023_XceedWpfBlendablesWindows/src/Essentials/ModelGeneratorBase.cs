/*
 * Abstract dependency-object base for item model generators: subclasses supply GetItemModel and
 * call RaiseRegenerationRequired to fire the event with empty arguments.
 */
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Essentials {
	public abstract class ModelGeneratorBase : DependencyObject, IItemModelGenerator {
		public abstract object GetItemModel( object item );

		protected void RaiseRegenerationRequired() {
			if( RegenerationRequired != null )
				RegenerationRequired( this, new System.EventArgs() );
		}

		public event System.EventHandler RegenerationRequired;
	}
}
