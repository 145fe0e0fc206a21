// Added: the 3D items control assembly (022, Xceed.Wpf.Blendables.Windows.Media3D) creates this assembly's
// ContainedItemCollection for its items (internal constructors).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.Wpf.Blendables.Windows.Media3D" )]
