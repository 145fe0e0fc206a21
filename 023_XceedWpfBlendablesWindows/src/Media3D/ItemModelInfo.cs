/*
 * Holds the per-item state shared by the manager and animation classes: the data item, its model,
 * the ModelVisual3D container, lifecycle flags, and the running animation helper and state.
 */
using System.Windows.Media.Media3D;
using System.Windows;
using Xceed.Wpf.Blendables.Windows.Essentials;
using System.Windows.Media.Animation;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
    internal sealed class ItemModelInfo
    {
        public object _item;
        public object _itemModel;
        public ModelVisual3D _container;
        public bool _isNew;
        public bool _animateToNextPosition;
        public bool _removeNeeded;
        public Matrix3DAnimationHelper _itemChangeAnimationHelper;
        public ItemModelAnimationState _animationState;
    }
}
