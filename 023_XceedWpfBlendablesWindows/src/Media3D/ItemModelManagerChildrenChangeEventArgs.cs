/*
 * Carries a container ModelVisual3D and a visual child index for ItemModelInfoManager's add and
 * remove events. The manager passes the container's position in its visible list on add and -1 on
 * remove, and both values are fixed at construction.
 */
using System;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
    internal class ItemModelManagerChildrenChangeEventArgs : EventArgs
    {
        public ItemModelManagerChildrenChangeEventArgs( Visual3D containerModelVisual3D, int visualChildIndex )
        {
            this._containerModelVisual3D = ( ModelVisual3D )containerModelVisual3D;
            this._visualChildIndex = visualChildIndex;
        }

        private readonly ModelVisual3D _containerModelVisual3D;
        private readonly int _visualChildIndex;

        public ModelVisual3D ContainerModelVisual3D
        {
            get
            {
                return this._containerModelVisual3D;
            }
        }

        public int VisualChildIndex
        {
            get
            {
                return this._visualChildIndex;
            }
        }
    }
}
