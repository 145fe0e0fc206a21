/*
 * Links one ItemModelInfo to its Matrix3DAnimationHelper for the life of a single animation. The
 * constructor requires the helper, records itself as the info's _animationState and subscribes to
 * the helper's tick and completion events, so it must run before Start. Each tick copies the
 * animated matrix into the container's transform. Completion either releases a removed item
 * through the owner container's manager or marks the item as no longer new, and then clears the
 * shared flags.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows.Media;
using Xceed.Wpf.Blendables.Windows.Essentials;
using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;
using Xceed.Wpf.Blendables.Windows.Essentials.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
    // a class to represent the animating information
    // of each child model in its owner ItemModelManager.
    // the removal of a model is postponed when an appropriate animation
    // is assigned to it, so it'll be removed after (and if)
    // the animation is completed.
    internal sealed class ItemModelAnimationState
    {
        public ItemModelAnimationState( ItemModelInfo modelInfo, ItemsContainer3D ownerContainer, bool isRemoveAnimation )
        {
            if( modelInfo._itemChangeAnimationHelper == null )
                throw new InvalidOperationException( ErrorMessages.GetMessage( "AnimationStateNeedsHelper" ) );

            this._isRemoveAnimation = isRemoveAnimation;
            this._ownerContainer = ownerContainer;

            this._itemModelInfo = modelInfo;
            this._itemModelInfo._animationState = this;

            this._itemModelInfo._itemChangeAnimationHelper.AnimatedValueChanged += new AnimatedMatrix3DEventHandler( HandleAnimationTick );
            this._itemModelInfo._itemChangeAnimationHelper.Completed += new EventHandler( HandleAnimationCompleted );
        }

        public readonly ItemModelInfo _itemModelInfo;
        public readonly bool _isRemoveAnimation;

        public readonly ItemsContainer3D _ownerContainer;

        public void Start()
        {
            this._itemModelInfo._itemChangeAnimationHelper.Start();
        }

        private void HandleAnimationTick( object sender, AnimatedMatrix3DChangedEventArgs e )
        {
            // A tick is written only while a removal, an appearance or a move is in progress. The
            // container's Transform must be a MatrixTransform3D, or the cast throws.
            if( _isRemoveAnimation || _itemModelInfo._isNew || _itemModelInfo._animateToNextPosition )
            {
                ( ( MatrixTransform3D )this._itemModelInfo._container.Transform ).Matrix = e.Value;
            }
        }

        private void HandleAnimationCompleted( object sender, EventArgs e )
        {
            // Release is what finally raises the removal of the container from the visual
            // children.
            if( this._isRemoveAnimation )
            {
                this._ownerContainer._itemModelManager.ReleaseItem( this._itemModelInfo );
            }
            else
            {
                this._itemModelInfo._isNew = false;
            }

            this._itemModelInfo._animateToNextPosition = false;
            this._itemModelInfo._animationState = null;
        }
    }
}
