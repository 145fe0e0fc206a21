/*
 * Declares two internal handler signatures, one for animated 3D matrix changes and one for 3D
 * model clicks.
 */
namespace Xceed.Wpf.Blendables.Windows.Media3D {

  internal delegate void AnimatedMatrix3DEventHandler( object sender, AnimatedMatrix3DChangedEventArgs e );

  internal delegate void ClickEventHandler( object sender, InteractiveModel3DClickEventArgs e );
}
