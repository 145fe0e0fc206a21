// Added: the carousel types this assembly shares with Xceed.Wpf.Blendables.Windows (ItemAnimationMode,
// Carousel3DState, ContainedItemCollection, ...) stand in that assembly's Essentials namespace, and
// MathUtils in Xceed.Wpf.Blendables.Utils.
global using Xceed.Wpf.Blendables.Windows.Essentials;
global using Xceed.Wpf.Blendables.Utils;
