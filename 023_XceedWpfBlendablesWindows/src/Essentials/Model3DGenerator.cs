/*
 * Gives every item its own clone of the current value of one shared Model3D. That Model3D is held
 * in a dependency property. Subclasses can raise RegenerationRequired to ask for the models to be
 * produced again.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Essentials {
	public class Model3DGenerator : DependencyObject, IItemModelGenerator {
		public static readonly DependencyProperty Model3DProperty = DependencyProperty.Register( "Model3D", typeof( Model3D ), typeof( Model3DGenerator ),
																								new UIPropertyMetadata( null ) );

		public Model3D Model3D {
			get {
				return ( Model3D )GetValue( Model3DProperty );
			}
			set {
				SetValue( Model3DProperty, value );
			}
		}

		/// <summary>
		/// The item argument is ignored, and each call clones whatever Model3D holds at that
		/// moment.
		/// </summary>
		public object GetItemModel( object item ) {
			Model3D model = Model3D;
			return ( model == null ) ? null : model.CloneCurrentValue();
		}

		public event System.EventHandler RegenerationRequired;

		protected void RaiseRegenerationRequired( System.EventArgs e ) {
			if( RegenerationRequired != null )
				RegenerationRequired.Invoke( this, e );
		}
	}
}
