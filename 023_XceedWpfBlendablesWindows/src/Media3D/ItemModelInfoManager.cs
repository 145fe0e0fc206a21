/*
 * Tracks item model infos in three lists: active items, visible items (a subset of active, kept in
 * display order) and removed items still awaiting release. A container joins the visual children
 * through AddContainerToVisualChildren when its item becomes visible, and leaves through
 * RemoveContainerFromVisualChildren when it is hidden or released. SetItemRemoved moves an item
 * from active to removed without raising removal, so its container stays shown until ReleaseItem
 * is called. A call throws InvalidOperationException when the item is not in the list that call
 * requires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Blendables.Windows.Essentials.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
    internal class ItemModelInfoManager
    {
        public ItemModelInfoManager()
        {
            _activeItems = new List<ItemModelInfo>();
            _removedItems = new List<ItemModelInfo>();
            _visibleActiveItems = new List<ItemModelInfo>();
        }

        public ItemModelInfoManager( int capacity )
        {
            _activeItems = new List<ItemModelInfo>( capacity );
            _removedItems = new List<ItemModelInfo>( capacity );
            _visibleActiveItems = new List<ItemModelInfo>( capacity );
        }

        private readonly IList<ItemModelInfo> _activeItems;
        private readonly IList<ItemModelInfo> _removedItems;
        /// <summary>
        /// This field is not readonly because ReorderVisibleItems replaces the whole list.
        /// </summary>
        private IList<ItemModelInfo> _visibleActiveItems;

        public int ActiveItemCount
        {
            get
            {
                return this._activeItems.Count;
            }
        }

        public int RemovedItemCount
        {
            get
            {
                return this._removedItems.Count;
            }
        }

        public int VisibleItemCount
        {
            get
            {
                return this._visibleActiveItems.Count;
            }
        }

        public event EventHandler<ItemModelManagerChildrenChangeEventArgs> AddContainerToVisualChildren;
        /// <summary>
        /// The index sent is the container's position in the visible list after the insertion.
        /// </summary>
        private void RaiseAddContainerToVisualChildren( Visual3D containerModelVisual3D, int visualChildIndex )
        {
            if( this.AddContainerToVisualChildren != null )
            {
                this.AddContainerToVisualChildren( this, new ItemModelManagerChildrenChangeEventArgs( containerModelVisual3D, visualChildIndex ) );
            }
        }

        public event EventHandler<ItemModelManagerChildrenChangeEventArgs> RemoveContainerFromVisualChildren;
        /// <summary>
        /// Removal always sends -1 as the index.
        /// </summary>
        private void RaiseRemoveContainerFromVisualChildren( Visual3D containerModelVisual3D )
        {
            if( this.RemoveContainerFromVisualChildren != null )
            {
                this.RemoveContainerFromVisualChildren( this, new ItemModelManagerChildrenChangeEventArgs( containerModelVisual3D, -1 ) );
            }
        }

        public void AddActiveItem( ItemModelInfo modelInfo, bool isCurrentlyVisible )
        {
            this.AddActiveItemAtIndex( modelInfo, this._activeItems.Count, isCurrentlyVisible );
        }

        /// <summary>
        /// The same index is used for both lists, so when some active items are hidden it must not
        /// exceed VisibleItemCount. Otherwise List.Insert throws ArgumentOutOfRangeException after
        /// the item is already in the active list. When the insert succeeds, the event reports the
        /// visible position, which equals index.
        /// </summary>
        public void AddActiveItemAtIndex( ItemModelInfo modelInfo, int index, bool isCurrentlyVisible )
        {
            this._activeItems.Insert( index, modelInfo );

            if( isCurrentlyVisible )
            {
                this._visibleActiveItems.Insert( index, modelInfo );

                this.RaiseAddContainerToVisualChildren( modelInfo._container, this._visibleActiveItems.IndexOf( modelInfo ) );
            }
        }

        public ItemModelInfo GetActiveItem( int index )
        {
            return this._activeItems[ index ];
        }

        public ItemModelInfo GetRemovedItem( int index )
        {
            return this._removedItems[ index ];
        }

        public ItemModelInfo GetVisibleItem( int index )
        {
            return this._visibleActiveItems[ index ];
        }

        public int GetVisibleItemIndex(ItemModelInfo item)
        {
            return this._visibleActiveItems.IndexOf(item);
        }

        public bool IsItemActive( ItemModelInfo itemModelInfo )
        { return this._activeItems.Contains( itemModelInfo ); }

        public bool IsItemManaged( ItemModelInfo itemModelInfo )
        { return this.IsItemActive( itemModelInfo ) || this.IsItemRemoved( itemModelInfo ); }

        public bool IsItemRemoved( ItemModelInfo itemModelInfo )
        { return this._removedItems.Contains( itemModelInfo ); }

        public bool IsItemVisible( ItemModelInfo itemModelInfo )
        { return this._visibleActiveItems.Contains( itemModelInfo ); }

        /// <summary>
        /// Reorders without raising any event. The item must be visible, since IndexOf returns -1
        /// otherwise and RemoveAt(-1) throws.
        /// </summary>
        public void MoveVisibleItem( ItemModelInfo itemModelInfo, int newIndex )
        {
            int prevIndex = this._visibleActiveItems.IndexOf( itemModelInfo );
            this._visibleActiveItems.RemoveAt( prevIndex );
            this._visibleActiveItems.Insert( newIndex, itemModelInfo );
        }

        /// <summary>
        /// Only items first passed to SetItemRemoved can be released. The removal event is raised
        /// before the item leaves the removed list.
        /// </summary>
        public void ReleaseItem( ItemModelInfo itemModelInfo )
        {
            if( !this._removedItems.Contains( itemModelInfo ) )
                throw new InvalidOperationException(StringResources.ExMsg.GetMessage("ItemCannotBeReleaseIfItWasNotFirstSetRemoved"));

            this.RaiseRemoveContainerFromVisualChildren( itemModelInfo._container );
            this._removedItems.Remove( itemModelInfo );
        }

        /// <summary>
        /// Rebuilds the visible list in the order of orderedItems by matching each info's _item.
        /// For visible [A, B, C] and ordered [C, A, B], A goes to slot 1, B to slot 2 and C to slot
        /// 0, giving [C, A, B]. The counts must match and every visible item must appear, or
        /// InvalidOperationException is thrown.
        /// </summary>
        public void ReorderVisibleItems( IList orderedItems )
        {
            int itemCount = this._visibleActiveItems.Count;
            if( itemCount != orderedItems.Count )
                throw new InvalidOperationException(ErrorMessages.GetMessage("VisibleMustEqualOrdered"));


            ItemModelInfo[] reorderedVisibleItems = new ItemModelInfo[ itemCount ];

            //insert into new list using ordered list IndexOf
            for( int i = 0; i < itemCount; i++ )
            {
                ItemModelInfo item = this._visibleActiveItems[ i ];

                int index = orderedItems.IndexOf( item._item );
                if( index == -1 )
                    throw new InvalidOperationException(ErrorMessages.GetMessage("OrderedItemsNeedEveryVisible"));
                reorderedVisibleItems[ index ] = item;
            }

            // A new list replaces the old one, and no events are raised, so visual children are
            // not reordered here.
            this._visibleActiveItems = new List<ItemModelInfo>( reorderedVisibleItems );
        }

        public void SetItemRemoved( ItemModelInfo itemModelInfo )
        {
            if( !this._activeItems.Contains( itemModelInfo ) )
                throw new InvalidOperationException(StringResources.ExMsg.GetMessage("ItemMostBeActiveInItemModelManagerToBeRemoved"));

            // No event is raised here, so the container remains a visual child until ReleaseItem
            // and a remove animation can still move it.
            this._activeItems.Remove( itemModelInfo );
            if( this._visibleActiveItems.Contains( itemModelInfo ) )
                this._visibleActiveItems.Remove( itemModelInfo );
            this._removedItems.Add( itemModelInfo );
        }

        public void SetItemVisibility( ItemModelInfo itemModelInfo, bool isVisible )
        {
            if( !this._activeItems.Contains( itemModelInfo ) )
                throw new InvalidOperationException(StringResources.ExMsg.GetMessage("ItemMostBeActiveToSetVisibility"));

            // Showing appends the item to the end of the visible list and reports that last index,
            // while hiding raises removal. Asking for the item's current state does nothing.
            if( isVisible )
            {
                if( !this._visibleActiveItems.Contains( itemModelInfo ) )
                {
                    this._visibleActiveItems.Add( itemModelInfo );
                    this.RaiseAddContainerToVisualChildren( itemModelInfo._container, this._visibleActiveItems.IndexOf( itemModelInfo ) );
                }
            }
            else
            {
                if( this._visibleActiveItems.Contains( itemModelInfo ) )
                {
                    this._visibleActiveItems.Remove( itemModelInfo );
                    this.RaiseRemoveContainerFromVisualChildren( itemModelInfo._container );
                }
            }
        }
    }
}
