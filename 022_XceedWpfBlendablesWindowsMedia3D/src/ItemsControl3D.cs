/*
 * Keeps a set of 3D containers in step with an item collection and places them through a layout
 * object. Each item gets a visual from the generator, wrapped in a container whose position is a
 * transform returned by the layout. Collection, layout and generator changes only set flags and
 * hook CompositionTarget.Rendering once. The next frame synchronizes the item models with the
 * collection, then refreshes the layout, animating entering, moving and leaving items. Per-kind
 * counters pair each Started event with one Completed event, and BeginInit/EndInit hold back enter
 * and exit animations while the control is being loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Xceed.Wpf.Blendables.Windows.Media.Animation;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;
using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;
using Xceed.Wpf.Blendables.Utils.Data;
using System.Windows.Markup;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  /// <summary>
  /// Marks Items as the XAML content property, so child elements written inside the control go into
  /// the inline Items collection.
  /// </summary>
  [ContentProperty( "Items" )]
  public class ItemsControl3D : UIElement3D, ISupportInitialize
  {
    /// <summary>
    /// The field initializer already made a manager, but that one has no container-event handlers;
    /// CreateNewItemModelManager replaces it with one whose visibility changes add and remove
    /// containers here. Default property sources are registered before any item visual is
    /// generated, so every generated visual receives them.
    /// </summary>
    public ItemsControl3D()
    {
      new LicensingHelper().VerifyLicense();
      this.CreateNewItemModelManager();

      this.SetDefaultPropertySources();

      _children = new List<Visual3D>();
    }

    #region Public and Features-related Methods

      /// <summary>
      /// Scans the visible items in order and compares each container by reference. The result is
      /// an index into the visible items, not into Items. It is -1 when the visual is not a current
      /// item container, for example the layout indicator model.
      /// </summary>
      public int GetItemIndexFromChildVisual3D( Visual3D visual3d )
      {
        for( int i = 0; i < _itemModelManager.VisibleItemCount; i++ )
        {
          if( _itemModelManager.GetVisibleItem( i )._container == visual3d )
            return i;
        }

        return -1;
      }

      /// <summary>
      /// Reads the visible list directly, with no range check in this method, so itemIndex must lie
      /// in 0..GetVisibleItemCount()-1. The container is returned, not the generated item visual.
      /// </summary>
      public virtual Visual3D GetChildFromItemIndex( int itemIndex )
      {
        ItemModelInfo itemInfo = _itemModelManager.GetVisibleItem( itemIndex );

        return itemInfo._container;
      }

    #endregion

    #region Protected Methods

      /// <summary>
      /// Counts visible items only. Active items hidden by HideChildren and removed items still
      /// animating out are not included.
      /// </summary>
      protected int GetVisibleItemCount()
      {
        return _itemModelManager.VisibleItemCount;
      }

      /// <summary>
      /// Overridable factory for the wrapper each item visual is placed in. SetContainerContent
      /// fills only ModelVisual3D and ContainerUIElement3D containers, so an override that returns
      /// another type gets no item content.
      /// </summary>
      protected virtual Visual3D GetContainerVisual3D()
      {
        return new ModelVisual3D();
      }

      /// <summary>
      /// Children are enumerated from _children, whose order comes from InsertChild, AddChild and
      /// the camera-distance reordering in RefreshLayout.
      /// </summary>
      protected override Visual3D GetVisual3DChild( int index )
      {
        return _children[ index ];
      }

      /// <summary>
      /// Goes from the last visible item down, so the indexes still to visit stay valid if hiding
      /// drops an item from the visible list. _itemsHidden makes AddItemModel keep later additions
      /// invisible until ShowChildren runs.
      /// </summary>
      protected void HideChildren()
      {
        for( int i = _itemModelManager.VisibleItemCount - 1; i >= 0; i-- )
        {
          ItemModelInfo itemModelInfo = _itemModelManager.GetVisibleItem( i );

          _itemModelManager.SetItemVisibility( itemModelInfo, false );
        }

        _itemsHidden = true;
      }

      /// <summary>
      /// Called at the end of each SynchronizeChildrenWithItems, after the models match the
      /// collection but before the queued layout refresh runs on the rendering pass.
      /// </summary>
      protected virtual void OnChildrenSynchronized()
      {
      }

      /// <summary>
      /// Called after GenerateItemModels has replaced the visual of every active item, before those
      /// visuals are put into their containers.
      /// </summary>
      protected virtual void OnItemModelsGenerated()
      {
      }

      /// <summary>
      /// Moves the regeneration subscription to the new generator. While the control is
      /// initializing nothing is built here, because EndInit attempts generation itself. Once
      /// initialized, an empty model set is built from Items. Otherwise the existing models keep
      /// their containers and only their visuals are regenerated and swapped in, so no item is
      /// re-added or animated as new.
      /// </summary>
      protected virtual void OnItemModelGeneratorChanged( DependencyPropertyChangedEventArgs e )
      {
        if( e.OldValue != null )
        {
          ( ( IItemVisual3DGenerator )e.OldValue ).RegenerationRequired -= new EventHandler( this.HandleItemModelGeneratorRegenerationRequired );
        }

        if( this.ItemModelGenerator == null )
          return;

        this.ItemModelGenerator.RegenerationRequired += new EventHandler( this.HandleItemModelGeneratorRegenerationRequired );

        if( _isInitialized )
        {
          if( _itemModelManager.ActiveItemCount == 0 )
          {
            this.AttemptModelGeneration();
          }
          else
          {
            this.GenerateItemModels();
            this.InsertItemModelsIntoContainers();
          }
        }
      }

      /// <summary>
      /// Receives the change helper's RemainingItems after each collection change has been
      /// recorded, before synchronization runs on the next frame.
      /// </summary>
      protected virtual void OnItemsCollectionChanged( IList newCollection )
      {
      }

      protected virtual void OnItemsSourceChanged( DependencyPropertyChangedEventArgs e )
      {
        // _isInitialized is cleared during the rebuild so AddItemModel does not mark the new
        // source's items as new; they appear without an enter animation unless
        // AddedItemAnimationMode is AnimateAllItems. The flag is restored only if it was set, so a
        // change made between BeginInit and EndInit leaves it false.
        bool isInitialized = false;

        if( _isInitialized )
        {
          _isInitialized = false;

          isInitialized = true;
        }

        // A fresh manager drops all existing item models, including removed items still animating
        // out. ClearChildren then empties the visual children, the layout indicator model
        // included.
        this.CreateNewItemModelManager();

        this.ClearChildren();

        // The old collection's handler is detached so its later changes no longer queue
        // synchronization.
        if( _items != null )
        {
          _items.CollectionChanged -= new NotifyCollectionChangedEventHandler( this.HandleItemsCollectionChanged );
        }

        if( e.NewValue != null )
        {
          // The source is wrapped in a ContainedItemCollection and gets a new change helper, so
          // changes recorded against the old collection are discarded.
          _items = new ContainedItemCollection( this, ( IEnumerable )e.NewValue );

          this.AttachCollectionChangeHandlerAndCreateChangeHelper( _items );

          // Without a generator no models are built here; once a generator is set,
          // OnItemModelGeneratorChanged builds them through AttemptModelGeneration because no
          // active items exist.
          if( this.ItemModelGenerator != null )
          {
            this.AddItemModels( _items );
          }
        }
        else
        {
          // Items makes a new empty collection on its next read; no change is left to synchronize.
          _items = null;
          _collectionChangeHelper = null;
          _itemsNeedSynch = false;
        }

        if( isInitialized )
        {
          _isInitialized = true;
        }

        if( this.ItemModelGenerator != null )
        {
          this.InvalidateLayout();
        }
      }

      /// <summary>
      /// The Layout getter returns _layout, which is assigned only in this method. The new layout's
      /// default property sources join the shared collection that is applied to each item visual at
      /// generation, so visuals generated earlier do not receive them from this call.
      /// </summary>
      protected virtual void OnLayoutChanged( DependencyPropertyChangedEventArgs e )
      {
        Layout3D oldLayout = e.OldValue as Layout3D;
        Layout3D newLayout = e.NewValue as Layout3D;

        if( oldLayout != newLayout )
        {
          if( oldLayout != null )
          {
            oldLayout.LayoutChanged -= new EventHandler( this.OnCurrentLayoutChanged );
          }

          if( newLayout != null )
          {
            // Changes that the layout reports itself queue a refresh through
            // OnCurrentLayoutChanged.
            newLayout.LayoutChanged += new EventHandler( this.OnCurrentLayoutChanged );
            newLayout.AddDefaultPropertySources( _itemVisual3DPropSources );
          }
          _layout = newLayout;
        }

        // With no visible items there is nothing to place, so no refresh is queued.
        if( _itemModelManager.VisibleItemCount > 0 )
        {
          this.InvalidateLayout();
        }
      }

      /// <summary>
      /// _children, not the base visual tree, drives Visual3DChildrenCount and GetVisual3DChild, so
      /// these notifications need no handling.
      /// </summary>
      protected override void OnVisualChildrenChanged( DependencyObject visualAdded, DependencyObject visualRemoved )
      {
        //it's alright if we're out of sync with the visual 3d children.
      }

      /// <summary>
      /// Gets a target transform for each visible item from the layout and can reorder the
      /// containers by camera distance. Each transform is then either assigned directly or reached
      /// through an animation, and removed items are finally released or animated out.
      /// HandleRenderForLayoutUpdate calls this once per invalidated frame.
      /// </summary>
      protected void RefreshLayout()
      {
        // The method still runs while removed items remain with no visible items left, so the last
        // items can still animate out.
        if( _itemModelManager.VisibleItemCount == 0 && _itemModelManager.RemovedItemCount == 0 )
          return;

        // Without a layout there is nothing to place the items with.
        if( this.Layout == null )
          return;

        // Any batch still counted as running is closed with its Completed event before the new
        // batch starts, so each Started event is followed by exactly one Completed event.
        this.RaiseAnimationCompleteEventsIfNeeded();

        int activeItemCount = _itemModelManager.VisibleItemCount;
        List<Visual3D> itemVisual3Ds = new List<Visual3D>( activeItemCount );

        for( int i = 0; i < activeItemCount; i++ )
        {
          itemVisual3Ds.Add( _itemModelManager.GetVisibleItem( i )._itemVisual3D );
        }

        // The layout receives the generated item visuals in visible order, not the containers, and
        // must return one transform per visual in the same order: transform i belongs to visible
        // item i.
        List<Transform3D> modelTransformations = this.Layout.GetItemTransforms( itemVisual3Ds, this.Items );

        if( modelTransformations.Count != itemVisual3Ds.Count )
        {
          throw( new InvalidOperationException( ExMsg.GetMessage( "GetItemTransformsMustReturnOneTransformPerModel" ) ) );
        }

        int itemModelCount = this.GetVisibleItemCount();

        // A container's center is its layout transform applied to the origin; a transform
        // translating by (2, 0, -5) gives the center (2, 0, -5). ReorderForZDistance returns null
        // to keep the current order. Otherwise every visible container is removed and re-added in
        // the returned order, which must hold the same itemModelCount containers, and they end up
        // at the end of _children.
        if( _childDistanceManager != null )
        {
          List<Visual3D> containers = new List<Visual3D>( itemModelCount );

          for( int i = 0; i < itemModelCount; i++ )
          {
            Visual3D container = _itemModelManager.GetVisibleItem( i )._container;
            containers.Add( container );

            Point3D centerPt = modelTransformations[ i ].Transform( new Point3D( 0.0, 0.0, 0.0 ) );
            ZDistanceChildManager.SetCenterPoint( container, centerPt );
          }

          List<Visual3D> reorderedContainers = _childDistanceManager.ReorderForZDistance( containers );

          if( reorderedContainers != null )
          {
            for( int i = 0; i < itemModelCount; i++ )
            {
              this.RemoveChild( containers[ i ] );
            }

            for( int i = 0; i < itemModelCount; i++ )
            {
              this.AddChild( reorderedContainers[ i ] );
            }
          }
        }

        for( int i = 0; i < itemModelCount; i++ )
        {
          ItemModelInfo itemModelInfo = _itemModelManager.GetVisibleItem( i );
          Visual3D itemContainer = itemModelInfo._container;

          // An item without a container is skipped: its transform is neither set nor animated.
          if( itemContainer == null )
            continue;

          // When no animation is needed the item jumps to its target and loses its new status, so
          // later refreshes treat it under the layout-change rules.
          if( !this.NeedItemTransformAnimation( itemModelInfo ) )
          {
            itemContainer.Transform = modelTransformations[ i ];
            itemModelInfo._isNew = false;
            continue;
          }

          // The old helper stops driving the container before the container's current transform is
          // read as the new start value.
          if( itemModelInfo._itemChangeAnimationHelper != null )
          {
            itemModelInfo._itemChangeAnimationHelper.Stop();
          }


          Transform3D initialTransformation = itemContainer.Transform;
          Transform3D finalTransformation = modelTransformations[ i ];

          // A missing transform starts as an identity matrix. A new item whose Transform is still
          // the shared Transform3D.Identity instance (compared by reference) starts at its enter
          // location. For an enter location of (0, 0, -10), the item starts translated 10 units
          // along negative Z and moves to its layout transform.
          if( initialTransformation == null )
          {
            initialTransformation = new MatrixTransform3D();
          }
          else if( ( itemModelInfo._isNew ) &&
                   ( initialTransformation == Transform3D.Identity ) )
          {
            Point3D enterLocation = this.GetPropertyOrDefault<Point3D>( itemModelInfo, ItemsControl3D.AddedItemEnterLocationProperty,
                                                                                   ItemsControl3D.DefaultAddedItemEnterLocationProperty );

            TranslateTransform3D enterTranslation = new TranslateTransform3D( enterLocation.X, enterLocation.Y, enterLocation.Z );
            initialTransformation = new MatrixTransform3D( enterTranslation.Value ); //hide new items
          }
          else
          {
            //can't animate from an automatic transform, so convert it to a manual matrix
            initialTransformation = new MatrixTransform3D( initialTransformation.Value );
          }

          // The start transform is set on the container before the helper is built, so the
          // container already sits at the animation's first frame.
          itemContainer.Transform = initialTransformation;

          //generate a layout change animation
          //this method could be called before InitializeComponent finishes,
          //so check if the dependency property was explicitly set in XAML or
          //not before trying to retrieve its value

          Duration animationDuration;
          IterativeEquation<double> animationEquation = null;

          // New items use the added-item duration and equation, and all other items use the
          // layout-change pair. Durations are read per item through GetPropertyOrDefault, so a
          // duration attached to one item visual overrides the control-wide default for that item
          // only.
          if( itemModelInfo._isNew )
          {
            animationDuration = this.GetPropertyOrDefault<Duration>( itemModelInfo,
                                                                     AddedItemAnimationDurationProperty,
                                                                     DefaultAddedItemAnimationDurationProperty );
            animationEquation = this.AddedItemAnimation;
          }
          else
          {
            animationDuration = this.GetPropertyOrDefault<Duration>( itemModelInfo, LayoutChangeAnimationDurationProperty,
                                                                                    DefaultLayoutChangeAnimationDurationProperty );
            animationEquation = this.LayoutChangeAnimation;
          }

          // The helper interpolates from the start matrix to the layout matrix with the chosen
          // equation. It is stored on the item so that a later refresh, synchronization or removal
          // can stop it.
          Matrix3DAnimationHelper itemTransitionAnimationHelper = new Matrix3DAnimationHelper( animationDuration,
                                                         initialTransformation.Value,
                                                         finalTransformation.Value,
                                                         animationEquation );

          itemModelInfo._itemChangeAnimationHelper = itemTransitionAnimationHelper;
          ItemModelAnimationState curAnimationState = new ItemModelAnimationState( itemModelInfo, this, false );

          // The counters track how many animations of each kind are running. Only the first
          // animation of a batch raises Started, and animationState_Completed raises Completed
          // when the count falls back to zero.
          if( itemModelInfo._isNew )
          {
            _animatingNewItemCount++;

            if( _animatingNewItemCount == 1 )
            {
              this.RaiseAddedItemAnimationStartedEvent();
            }
          }
          else
          {
            _animatingLayoutItemCount++;

            if( _animatingLayoutItemCount == 1 )
            {
              this.RaiseLayoutChangeAnimationStartedEvent();
            }
          }

          curAnimationState.Completed += new ItemModelAnimationState.CompletedEventHandler( animationState_Completed );

          curAnimationState.Start();
        }

        //deal with the removed items
        if( ( this.RemovedItemAnimationMode == ItemAnimationMode.NeverAnimate ) ||
              ( this.RemovedItemAnimationMode == ItemAnimationMode.AnimateItemsAfterInitialize && ( _isInitialized == false ) ) ||
              ( this.RemovedItemAnimation == null ) )
        {
          //don't animate, just get rid of the removed item models.
          for( int i = _itemModelManager.RemovedItemCount - 1; i >= 0; i-- )
          {
            // Walks from the last removed item to the first, so the indexes still to visit stay
            // valid if ReleaseItem takes entries out of the removed list.
            ItemModelInfo itemModelInfo = _itemModelManager.GetRemovedItem( i );
            _itemModelManager.ReleaseItem( itemModelInfo );
          }
        }
        else
        {
          //animate the removed items.
          for( int i = 0; i < _itemModelManager.RemovedItemCount; i++ )
          {
            ItemModelInfo itemModelInfo = _itemModelManager.GetRemovedItem( i );


            // An item still holding an _animationState while _removeNeeded is set is passed over.
            // PrepareItemModelInfoForRemoval clears _animationState, so items flagged since the
            // last refresh are always picked up.
            if( itemModelInfo._animationState != null &&
                itemModelInfo._removeNeeded )
            {
              continue;
            }
            //get start and end locations
            Point3D exitLocation = this.GetPropertyOrDefault<Point3D>( itemModelInfo, ItemsControl3D.RemovedItemExitLocationProperty,
                                                                                     ItemsControl3D.DefaultRemovedItemExitLocationProperty );

            // The exit target is a translation only, so the end matrix carries no rotation or
            // scale from the item's layout transform. An exit location of (0, 0, 20) gives an
            // identity matrix with offset (0, 0, 20).
            TranslateTransform3D exitTranslation = new TranslateTransform3D( exitLocation.X, exitLocation.Y, exitLocation.Z );

            // The current transform, null or automatic, is turned into a manual matrix the same
            // way as for entering and moving items.
            Transform3D initialTransformation = itemModelInfo._container.Transform;

            if( initialTransformation == null )
            {
              initialTransformation = new MatrixTransform3D();
            }
            else
            {
              initialTransformation = new MatrixTransform3D( initialTransformation.Value );
            }

            itemModelInfo._container.Transform = initialTransformation;

            Duration animationDuration = this.GetPropertyOrDefault<Duration>( itemModelInfo, ItemsControl3D.RemovedItemAnimationDurationProperty,
                                                                                             ItemsControl3D.DefaultRemovedItemAnimationDurationProperty );

            Matrix3DAnimationHelper itemTransitionAnimationHelper = new Matrix3DAnimationHelper( animationDuration,
                                                           initialTransformation.Value,
                                                           exitTranslation.Value,
                                                           this.RemovedItemAnimation );
            itemModelInfo._itemChangeAnimationHelper = itemTransitionAnimationHelper;
            ItemModelAnimationState curAnimationState = new ItemModelAnimationState( itemModelInfo, this, true );

            _animatingRemoveItemCount++;

            if( _animatingRemoveItemCount == 1 )
            {
              this.RaiseRemovedItemAnimationStartedEvent();
            }

            curAnimationState.Completed += new ItemModelAnimationState.CompletedEventHandler( animationState_Completed );

            curAnimationState.Start();
          }
        }
      }

      /// <summary>
      /// Restores visibility for every active item, including those hidden by HideChildren, and
      /// clears _itemsHidden so items added later are visible too.
      /// </summary>
      protected void ShowChildren()
      {
        for( int i = 0, count = _itemModelManager.ActiveItemCount; i < count; i++ )
        {
          ItemModelInfo itemModelInfo = _itemModelManager.GetActiveItem( i );

          _itemModelManager.SetItemVisibility( itemModelInfo, true );
        }

        _itemsHidden = false;
      }

      /// <summary>
      /// Marks an item ahead of SetItemRemoved. _animateToNextPosition forces
      /// NeedItemTransformAnimation to return true, and the cleared _animationState lets
      /// RefreshLayout start an exit animation for it. Any running transition is stopped and
      /// dropped.
      /// </summary>
      static private void PrepareItemModelInfoForRemoval( ItemModelInfo itemModelInfo )
      {
        itemModelInfo._removeNeeded = true;
        itemModelInfo._animationState = null;
        itemModelInfo._animateToNextPosition = true;

        if( itemModelInfo._itemChangeAnimationHelper != null )
        {
          itemModelInfo._itemChangeAnimationHelper.Stop();
          itemModelInfo._itemChangeAnimationHelper = null;
        }
      }

    #endregion

    #region Private Methods

      /// <summary>
      /// Index 0 is removed each time because RemoveChild shrinks _children; containers and the
      /// layout indicator model are detached alike.
      /// </summary>
      private void ClearChildren()
      {
        while( _children.Count > 0 )
        {
          this.RemoveChild( _children[ 0 ] );
        }
      }

      /// <summary>
      /// Each state's handler is detached when it fires. The &gt; 0 guards matter because
      /// RaiseAnimationCompleteEventsIfNeeded may already have zeroed a counter and raised
      /// Completed. Example: three layout animations start and two finish, leaving the count at 1.
      /// A refresh zeroes the count and raises Completed. If that refresh started no new layout
      /// animation, the third one finishing later raises nothing.
      /// </summary>
      private void animationState_Completed( object sender, EventArgs args )
      {
        ( sender as ItemModelAnimationState ).Completed -= new ItemModelAnimationState.CompletedEventHandler( this.animationState_Completed );

        switch( ( sender as ItemModelAnimationState ).Kind )
        {
          case ItemModelAnimationState.AnimationKind.Layout:
            {
              if( _animatingLayoutItemCount > 0 )
              {
                _animatingLayoutItemCount--;

                if( _animatingLayoutItemCount <= 0 )
                {
                  this.RaiseLayoutChangeAnimationCompletedEvent();
                }
              }

              break;

            }
          case ItemModelAnimationState.AnimationKind.New:
            {
              if( _animatingNewItemCount > 0 )
              {
                _animatingNewItemCount--;

                if( _animatingNewItemCount <= 0 )
                {
                  this.RaiseAddedItemAnimationCompletedEvent();
                }
              }

              break;
            }
          case ItemModelAnimationState.AnimationKind.Remove:
            {
              if( _animatingRemoveItemCount > 0 )
              {
                _animatingRemoveItemCount--;

                if( _animatingRemoveItemCount <= 0 )
                {
                  this.RaiseRemovedItemAnimationCompletedEvent();
                }
              }

              break;
            }
        }
      }

      /// <summary>
      /// Ends every running batch early: the counter is reset to zero and Completed is raised,
      /// before RefreshLayout starts new animations.
      /// </summary>
      private void RaiseAnimationCompleteEventsIfNeeded()
      {
        if( _animatingLayoutItemCount > 0 )
        {
          _animatingLayoutItemCount = 0;
          this.RaiseLayoutChangeAnimationCompletedEvent();
        }

        if( _animatingNewItemCount > 0 )
        {
          _animatingNewItemCount = 0;
          this.RaiseAddedItemAnimationCompletedEvent();
        }

        if( _animatingRemoveItemCount > 0 )
        {
          _animatingRemoveItemCount = 0;
          this.RaiseRemovedItemAnimationCompletedEvent();
        }
      }

      /// <summary>
      /// Requires a non-null ItemModelGenerator because GetVisual3DForItem calls it. Items added
      /// while initializing are not marked new unless AddedItemAnimationMode is AnimateAllItems, so
      /// the initial set appears directly at its layout positions. An index of -1 appends; any
      /// other index inserts there. The item is visible unless HideChildren is in effect.
      /// </summary>
      private void AddItemModel( object item, int index )
      {
        ItemModelInfo modelInfo = new ItemModelInfo();
        modelInfo._item = item;

        modelInfo._itemVisual3D = this.GetVisual3DForItem( item );

        if( _isInitialized || this.AddedItemAnimationMode == ItemAnimationMode.AnimateAllItems )
        {
          modelInfo._isNew = true;
        }

        Visual3D containerVisual3d = this.GetContainerVisual3D();
        modelInfo._container = containerVisual3d;
        this.SetContainerContent( modelInfo._itemVisual3D, containerVisual3d );

        if( index != -1 )
        {
          _itemModelManager.AddActiveItemAtIndex( modelInfo, index, !_itemsHidden );
        }
        else
        {
          _itemModelManager.AddActiveItem( modelInfo, !_itemsHidden );
        }
      }

      /// <summary>
      /// Used when the manager reports a container becoming visible; the index sets the container's
      /// place in _children.
      /// </summary>
      private void AddChild( Visual3D containerVisual3d, int index )
      {
        this.InsertChild( index, containerVisual3d );
      }

      /// <summary>
      /// Passes each position explicitly so the models follow the collection's order.
      /// </summary>
      private void AddItemModels( IList items )
      {
        for( int i = 0; i < items.Count; i++ )
        {
          this.AddItemModel( items[ i ], i );
        }
      }

      /// <summary>
      /// Each new item goes to the index the change helper recorded for it.
      /// </summary>
      private void AddNewItemModels( List<NewItemInfo> items )
      {
        for( int i = 0; i < items.Count; i++ )
        {
          NewItemInfo newItemInfo = items[ i ];

          this.AddItemModel( newItemInfo.Item, newItemInfo.Index );
        }
      }

      /// <summary>
      /// The layout decides whether there are indicators, and a null result adds nothing. The
      /// indicator model is appended after the item containers in _children.
      /// </summary>
      private void AddLayoutIndicatorsModel()
      {
        if( _layout != null )
        {
          _layoutIndicatorsModel = _layout.GetLayoutIndicators( this.LayoutIndicatorFill );

          if( _layoutIndicatorsModel != null )
          {
            this.AddChild( _layoutIndicatorsModel );
          }
        }
      }

      /// <summary>
      /// The helper gathers every change until SynchronizeChildrenWithItems consumes it and
      /// replaces it with a fresh helper.
      /// </summary>
      private void AttachCollectionChangeHandlerAndCreateChangeHelper( ContainedItemCollection itemsCollection )
      {
        itemsCollection.CollectionChanged += new NotifyCollectionChangedEventHandler( this.HandleItemsCollectionChanged );

        _collectionChangeHelper = new CollectionChangeHelper( itemsCollection );
      }

      /// <summary>
      /// The flag keeps a single subscription, so any number of invalidations before the next frame
      /// lead to one HandleRenderForLayoutUpdate call.
      /// </summary>
      private void AttachRenderingHandler()
      {
        if( _renderHandlerAttached == false )
        {
          _renderHandlerAttached = true;
          CompositionTarget.Rendering += new EventHandler( this.HandleRenderForLayoutUpdate );
        }
      }

      /// <summary>
      /// Returns false when there are no Items or no generator; CanGenerateItemsWithoutGenerator
      /// returns false, so a generator is required. Callers use this only when no active items
      /// exist, because it adds every item of _items.
      /// </summary>
      private bool AttemptModelGeneration()
      {
        if( _items == null )
        {
          return false;
        }

        if( ( this.ItemModelGenerator == null ) && !this.CanGenerateItemsWithoutGenerator() )
        {
          return false;
        }

        this.AddItemModels( _items );
        this.InvalidateLayout();

        return true;
      }

      private bool CanGenerateItemsWithoutGenerator()
      {
        return false;
      }

      /// <summary>
      /// The container events are hooked so that the manager's visibility changes add containers
      /// to, and remove them from, _children and the visual tree.
      /// </summary>
      private void CreateNewItemModelManager()
      {
        _itemModelManager = new ItemModelInfoManager();

        _itemModelManager.AddContainerToVisualChildren += new EventHandler<ItemModelManagerChildrenChangeEventArgs>( this.HandleItemModelManagerAddContainerToVisualChildren );
        _itemModelManager.RemoveContainerFromVisualChildren += new EventHandler<ItemModelManagerChildrenChangeEventArgs>( this.HandleItemModelManagerRemoveContainerFromVisualChildren );
      }

      /// <summary>
      /// Regenerates visuals for active items only, so removed items still animating keep their old
      /// visuals. Containers keep their old content until InsertItemModelsIntoContainers swaps it.
      /// </summary>
      private void GenerateItemModels()
      {
        for( int i = 0; i < _itemModelManager.ActiveItemCount; i++ )
        {
          ItemModelInfo itemModelInfo = _itemModelManager.GetActiveItem( i );

          itemModelInfo._itemVisual3D = this.GetVisual3DForItem( itemModelInfo._item );
        }

        this.OnItemModelsGenerated();
      }

      /// <summary>
      /// Reads the per-item value from the item visual, not from the container. If that visual has
      /// nothing above the registered default (BaseValueSource.Default), the control's matching
      /// Default* property is used instead. Example: with RemovedItemExitLocation set to (0, 0, 20)
      /// on a visual, that point is used. Otherwise DefaultRemovedItemExitLocation is used, which
      /// is (0, 0, 0) unless set.
      /// </summary>
      private T GetPropertyOrDefault<T>( ItemModelInfo itemModelInfo, DependencyProperty property, DependencyProperty defaultProperty )
      {
        Visual3D model = itemModelInfo._itemVisual3D;

        if( DependencyPropertyHelper.GetValueSource( model, property ).BaseValueSource == BaseValueSource.Default )
          return ( T )this.GetValue( defaultProperty );
        else
          return ( T )model.GetValue( property );
      }

      /// <summary>
      /// The generator builds the visual, then each registered property source writes its value for
      /// this item onto it.
      /// </summary>
      private Visual3D GetVisual3DForItem( object item )
      {
        Visual3D model = this.ItemModelGenerator.GetItemVisual3D( item );

        this.SetAttachedProperties( model, item );

        return model;
      }

      private void SetAttachedProperties( DependencyObject model, object item )
      {
        foreach( PropertySource propertySource in _itemVisual3DPropSources )
        {
          propertySource.SetPropertyValue( model, item );
        }
      }

      /// <summary>
      /// Rebuilds the visuals in place when the generator asks. Models, containers, order and
      /// transforms stay, and no layout refresh is queued, so no animation starts.
      /// </summary>
      private void HandleItemModelGeneratorRegenerationRequired( object sender, EventArgs e )
      {
        this.GenerateItemModels();
        this.InsertItemModelsIntoContainers();
      }

      private void HandleItemModelManagerAddContainerToVisualChildren( object sender, ItemModelManagerChildrenChangeEventArgs e )
      {
        this.AddChild( e.ContainerVisual3D, e.VisualChildIndex );
      }

      private void HandleItemModelManagerRemoveContainerFromVisualChildren( object sender, ItemModelManagerChildrenChangeEventArgs e )
      {
        this.RemoveChild( e.ContainerVisual3D );
      }

      /// <summary>
      /// RemoveChild, AddChild and InsertChild keep _children and the visual tree in step;
      /// ClearChildren and the indicator methods go through them too.
      /// </summary>
      private void RemoveChild( Visual3D visual3D )
      {
        _children.Remove( visual3D );

        this.RemoveVisual3DChild( visual3D );
      }

      private void AddChild( Visual3D visual3D )
      {
        _children.Add( visual3D );

        this.AddVisual3DChild( visual3D );
      }

      /// <summary>
      /// The index applies to _children, which GetVisual3DChild reads when enumerating children.
      /// </summary>
      private void InsertChild( int index, Visual3D visual3D )
      {
        _children.Insert( index, visual3D );

        this.AddVisual3DChild( visual3D );
      }

      /// <summary>
      /// Records the change and queues synchronization for the next frame, then lets subclasses see
      /// the items the helper now counts as remaining.
      /// </summary>
      private void HandleItemsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
      {
        this.InvalidateItemsSynch( e );

        this.OnItemsCollectionChanged( _collectionChangeHelper.RemainingItems );
      }

      /// <summary>
      /// Synchronization runs first and invalidates the layout itself, so a collection change
      /// always leads to a refresh in the same pass. Layout indicators are rebuilt afterwards
      /// through the dispatcher at Render priority, once the new transforms or animations are in
      /// place. The handler detaches itself at the end, and the next invalidation hooks it again.
      /// </summary>
      private void HandleRenderForLayoutUpdate( object sender, EventArgs e )
      {
        if( _itemsNeedSynch )
        {
          this.SynchronizeChildrenWithItems();
        }

        if( _layoutInvalid )
        {
          this.RefreshLayout();

          if( this.ShowLayoutIndicators )
          {
            this.Dispatcher.BeginInvoke( DispatcherPriority.Render, new ThreadStart(
              delegate
              {
                this.RefreshLayoutIndicators();
              } ) );
          }

          _layoutInvalid = false;
        }

        CompositionTarget.Rendering -= new EventHandler( this.HandleRenderForLayoutUpdate );
        _renderHandlerAttached = false;
      }

      /// <summary>
      /// Puts each active item's current visual into its existing container, replacing what the
      /// container held.
      /// </summary>
      private void InsertItemModelsIntoContainers()
      {
        for( int i = 0; i < _itemModelManager.ActiveItemCount; i++ )
        {
          ItemModelInfo itemModelInfo = _itemModelManager.GetActiveItem( i );
          this.SetContainerContent( itemModelInfo._itemVisual3D, itemModelInfo._container );
        }
      }

      private void InvalidateItemsSynch()
      {
        _itemsNeedSynch = true;
        this.AttachRenderingHandler();
      }

      /// <summary>
      /// The change is merged into the helper before the flag is set, so several changes within one
      /// frame are synchronized together.
      /// </summary>
      private void InvalidateItemsSynch( NotifyCollectionChangedEventArgs e )
      {
        _collectionChangeHelper.IncorporateChange( e );

        this.InvalidateItemsSynch();
      }

      /// <summary>
      /// The refresh is deferred to the next rendering pass instead of running here.
      /// </summary>
      private void InvalidateLayout()
      {
        _layoutInvalid = true;
        this.AttachRenderingHandler();
      }

      /// <summary>
      /// _animateToNextPosition, set by PrepareItemModelInfoForRemoval, forces true. Existing items
      /// need a non-null LayoutChangeAnimation and follow LayoutChangeAnimationMode; when those
      /// rules don't say yes, they get false. New items need a non-null AddedItemAnimation and
      /// follow AddedItemAnimationMode. With the defaults, existing items snap into place because
      /// LayoutChangeAnimationMode is NeverAnimate, while items added after EndInit animate with
      /// the linear equation.
      /// </summary>
      private bool NeedItemTransformAnimation( ItemModelInfo itemModelInfo )
      {
        if( itemModelInfo._animateToNextPosition )
          return true;

        if( !itemModelInfo._isNew )
        {
          if( this.LayoutChangeAnimation == null )
            return false;

          if( this.LayoutChangeAnimationMode == ItemAnimationMode.AnimateAllItems )
            return true;

          if( ( this.LayoutChangeAnimationMode == ItemAnimationMode.AnimateItemsAfterInitialize ) && ( _isInitialized == true ) )
            return true;
        }

        if( ( this.AddedItemAnimationMode == ItemAnimationMode.NeverAnimate ) || ( itemModelInfo._isNew == false ) )
          return false;


        if( itemModelInfo._isNew )
        {
          if( this.AddedItemAnimation == null )
            return false;

          if( this.AddedItemAnimationMode == ItemAnimationMode.AnimateAllItems )
            return true;

          if( ( this.AddedItemAnimationMode == ItemAnimationMode.AnimateItemsAfterInitialize ) && ( _isInitialized == true ) )
            return true;
        }

        return false;
      }

      private void OnAddedItemAnimationModeChanged( DependencyPropertyChangedEventArgs e )
      {
      }

      private void OnRemovedItemAnimationModeChanged( DependencyPropertyChangedEventArgs e )
      {
      }

      private void OnCurrentLayoutChanged( object sender, EventArgs e )
      {
        this.InvalidateLayout();
      }

      /// <summary>
      /// Indicators are added or removed immediately, not on the next frame.
      /// </summary>
      private void OnShowLayoutIndicatorsChanged( bool oldValue, bool newValue )
      {
        if( newValue )
        {
          this.AddLayoutIndicatorsModel();
        }
        else
        {
          this.RemoveLayoutIndicatorModel();
        }
      }

      /// <summary>
      /// While indicators are hidden nothing is rebuilt; the next AddLayoutIndicatorsModel reads
      /// the current brush anyway.
      /// </summary>
      private void OnLayoutIndicatorFillChanged( Brush oldValue, Brush newValue )
      {
        if( this.ShowLayoutIndicators )
        {
          this.RefreshLayoutIndicators();
        }
      }

      /// <summary>
      /// Removes and re-adds the indicator model so it reflects the current layout and brush; this
      /// runs after each layout refresh while indicators are shown.
      /// </summary>
      private void RefreshLayoutIndicators()
      {
        this.RemoveLayoutIndicatorModel();
        this.AddLayoutIndicatorsModel();
      }

      /// <summary>
      /// _children is checked as well because ClearChildren, on an ItemsSource change, may already
      /// have taken the model out of the tree; in that case the field keeps its reference.
      /// </summary>
      private void RemoveLayoutIndicatorModel()
      {
        if( ( _layoutIndicatorsModel != null ) && ( _children.Contains( _layoutIndicatorsModel ) ) )
        {
          this.RemoveChild( _layoutIndicatorsModel );

          _layoutIndicatorsModel = null;
        }
      }

      /// <summary>
      /// The container is cleared before adding, so it holds one item visual. Containers of any
      /// other type are left untouched.
      /// </summary>
      private void SetContainerContent( Visual3D content, Visual3D container )
      {
        ModelVisual3D containerModel = container as ModelVisual3D;

        if( containerModel != null )
        {
          containerModel.Children.Clear();
          containerModel.Children.Add( content );
        }
        else
        {
          ContainerUIElement3D containerElement = container as ContainerUIElement3D;

          if( containerElement != null )
          {
            containerElement.Children.Clear();
            containerElement.Children.Add( content );
          }
        }
      }

      /// <summary>
      /// Registers a default property source for LayoutChangeAnimationDuration, which is applied to
      /// each item visual when it is generated.
      /// </summary>
      private void SetDefaultPropertySources()
      {
        _itemVisual3DPropSources.Add( new DefaultPropertySource( ItemsControl3D.LayoutChangeAnimationDurationProperty ) );
      }

      /// <summary>
      /// Applies the changes recorded since the last synchronization. Models of removed items are
      /// flagged first and then moved to the removed list in a second pass from the end. New items
      /// are inserted at their recorded indexes. After EndInit, transitions of remaining items are
      /// stopped. A recorded move reorders the visible models. The helper is then replaced so the
      /// next frame starts with no pending changes.
      /// </summary>
      private void SynchronizeChildrenWithItems()
      {
        for( int i = 0; i < _itemModelManager.VisibleItemCount; i++ )
        {
          // Matching goes by the data item, so if the same item appears twice and one copy is
          // removed, both models are flagged.
          if( _collectionChangeHelper.RemovedItems.Contains( _itemModelManager.GetVisibleItem( i )._item ) )
          {
            PrepareItemModelInfoForRemoval( _itemModelManager.GetVisibleItem( i ) );
          }
        }

        for( int i = _itemModelManager.VisibleItemCount - 1; i >= 0; i-- )
        {
          ItemModelInfo itemModelInfo = _itemModelManager.GetVisibleItem( i );

          if( itemModelInfo._removeNeeded == false )
          {
            continue;
          }

          _itemModelManager.SetItemRemoved( itemModelInfo );
        }

        if( _collectionChangeHelper.NewItems.Count > 0 )
        {
          this.AddNewItemModels( _collectionChangeHelper.NewItems );
        }

        // After EndInit, transitions of items that remain are stopped and dropped, so the refresh
        // queued below starts their movement from their current transforms.
        if( _isInitialized && _collectionChangeHelper.RemainingItems.Count > 0 )
        {
          for( int i = 0; i < _itemModelManager.VisibleItemCount; i++ )
          {
            ItemModelInfo itemModelInfo = _itemModelManager.GetVisibleItem( i );

            if( _collectionChangeHelper.RemainingItems.Contains( itemModelInfo._item ) )
            {
              if( itemModelInfo._itemChangeAnimationHelper != null )
              {
                itemModelInfo._itemChangeAnimationHelper.Stop();
                itemModelInfo._itemChangeAnimationHelper = null;
              }
            }
          }
        }

        // When a move was recorded, the visible models are put in the order of RemainingItems.
        if( _collectionChangeHelper.MoveOccured )
        {
          _itemModelManager.ReorderVisibleItems( _collectionChangeHelper.RemainingItems );
        }

        // A new helper is created against _items so the changes applied here are not applied a
        // second time.
        this.InvalidateLayout();
        _collectionChangeHelper = new CollectionChangeHelper( _items );

        _itemsNeedSynch = false;

        this.OnChildrenSynchronized();
      }

      /// <summary>
      /// A target that is not a UIElement, ContentElement or UIElement3D receives no event.
      /// </summary>
      private static void RaiseEvent( DependencyObject target, RoutedEventArgs args )
      {
        if( target is UIElement )
          ( ( UIElement )target ).RaiseEvent( args );
        else if( target is ContentElement )
          ( ( ContentElement )target ).RaiseEvent( args );
        else if( target is UIElement3D )
          ( ( UIElement3D )target ).RaiseEvent( args );
      }

      /// <summary>
      /// Handles only UIElement and ContentElement and ignores any other element. The event
      /// accessors in this class call UIElement3D's own two-argument instance AddHandler, not this
      /// helper.
      /// </summary>
      private static void AddHandler( DependencyObject element, RoutedEvent routedEvent, Delegate handler )
      {
        UIElement uiElement = element as UIElement;

        if( uiElement != null )
        {
          uiElement.AddHandler( routedEvent, handler );
          return;
        }

        ContentElement contentElement = element as ContentElement;
        if( contentElement != null )
        {
          contentElement.AddHandler( routedEvent, handler );
        }
      }

      private static void RemoveHandler( DependencyObject element, RoutedEvent routedEvent, Delegate handler )
      {
        UIElement uiElement = element as UIElement;

        if( uiElement != null )
        {
          uiElement.RemoveHandler( routedEvent, handler );
          return;
        }

        ContentElement contentElement = element as ContentElement;
        if( contentElement != null )
        {
          contentElement.RemoveHandler( routedEvent, handler );
        }
      }
    #endregion

    #region Public & Protected Properties & Events

    /// <summary>
    /// 500 ms is the registered default of every duration property here, including the Default*
    /// fallbacks that GetPropertyOrDefault uses.
    /// </summary>
    protected static readonly Duration DefaultAnimationDuration = new Duration( TimeSpan.FromMilliseconds( 500 ) );

    #region AddedItemAnimationDuration Property

    /// <summary>
    /// GetPropertyOrDefault reads this value from each item visual;
    /// DefaultAddedItemAnimationDuration supplies the value when a visual has none.
    /// </summary>
    public static readonly DependencyProperty AddedItemAnimationDurationProperty =
        DependencyProperty.Register(
            "AddedItemAnimationDuration",
            typeof( Duration ),
            typeof( Carousel3D ),
            new UIPropertyMetadata( ItemsControl3D.DefaultAnimationDuration ) );

    public Duration AddedItemAnimationDuration
    {
      get
      {
        return ( Duration )this.GetValue( ItemsControl3D.AddedItemAnimationDurationProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.AddedItemAnimationDurationProperty, value );
      }
    }

    #endregion

    #region DefaultAddedItemAnimationDuration Property

    public static readonly DependencyProperty DefaultAddedItemAnimationDurationProperty =
        DependencyProperty.Register(
            "DefaultAddedItemAnimationDuration",
            typeof( Duration ),
            typeof( ItemsControl3D ),
            new FrameworkPropertyMetadata( ItemsControl3D.DefaultAnimationDuration ) );

    public Duration DefaultAddedItemAnimationDuration
    {
      get
      {
        return ( Duration )this.GetValue( ItemsControl3D.DefaultAddedItemAnimationDurationProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.DefaultAddedItemAnimationDurationProperty, value );
      }
    }

    #endregion

    #region AddedItemAnimationMode Property

    /// <summary>
    /// Decides whether added items are marked new and animated: NeverAnimate never animates them,
    /// AnimateItemsAfterInitialize only after EndInit, and AnimateAllItems also during
    /// initialization.
    /// </summary>
    public static readonly DependencyProperty AddedItemAnimationModeProperty =
        DependencyProperty.Register(
            "AddedItemAnimationMode",
            typeof( ItemAnimationMode ),
            typeof( ItemsControl3D ),
            new UIPropertyMetadata( ItemAnimationMode.AnimateItemsAfterInitialize, ItemsControl3D.OnAddedItemAnimationModeChanged ) );

    public ItemAnimationMode AddedItemAnimationMode
    {
      get
      {
        return ( ItemAnimationMode )this.GetValue( ItemsControl3D.AddedItemAnimationModeProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.AddedItemAnimationModeProperty, value );
      }
    }

    static private void OnAddedItemAnimationModeChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsControl3D )d ).OnAddedItemAnimationModeChanged( e );
    }

    #endregion

    #region DefaultAddedItemEnterLocation Property

    public static readonly DependencyProperty DefaultAddedItemEnterLocationProperty =
        DependencyProperty.Register(
            "DefaultAddedItemEnterLocation",
            typeof( Point3D ),
            typeof( ItemsControl3D ),
            new UIPropertyMetadata( Origin ) );

    /// <summary>
    /// Static initializers run in textual order, so DefaultAddedItemEnterLocationProperty above
    /// reads this field before it is assigned and gets default(Point3D), which is also (0, 0, 0).
    /// AddedItemEnterLocationProperty, declared below, gets the assigned value.
    /// </summary>
    static private readonly Point3D Origin = new System.Windows.Media.Media3D.Point3D( 0.0, 0.0, 0.0 );

    public Point3D DefaultAddedItemEnterLocation
    {
      get
      {
        return ( Point3D )this.GetValue( ItemsControl3D.DefaultAddedItemEnterLocationProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.DefaultAddedItemEnterLocationProperty, value );
      }
    }

    #endregion

    #region AddedItemEnterLocation

    /// <summary>
    /// Attached to an item visual to set where that item starts entering. It is used only while the
    /// container's Transform is still the shared identity instance when the item's first animation
    /// is built.
    /// </summary>
    public static readonly DependencyProperty AddedItemEnterLocationProperty =
      DependencyProperty.RegisterAttached( "AddedItemEnterLocation", typeof( Point3D ), typeof( ItemsControl3D ),
      new FrameworkPropertyMetadata( Origin ) );

    static public Point3D GetAddedItemEnterLocation( DependencyObject d )
    {
      return ( Point3D )d.GetValue( ItemsControl3D.AddedItemEnterLocationProperty );
    }

    static public void SetAddedItemEnterLocation( DependencyObject d, Point3D value )
    {
      d.SetValue( ItemsControl3D.AddedItemEnterLocationProperty, value );
    }

    #endregion

    #region AddedItemAnimation Property

    /// <summary>
    /// Easing used for entering items; when it is null, enter animations are off whatever
    /// AddedItemAnimationMode says.
    /// </summary>
    public static readonly DependencyProperty AddedItemAnimationProperty =
        DependencyProperty.Register(
            "AddedItemAnimation",
            typeof( IterativeEquation<Double> ),
            typeof( ItemsControl3D ),
            new FrameworkPropertyMetadata( Xceed.Wpf.Blendables.Windows.Media.Animation.PennerEquations.Linear ) );

    public IterativeEquation<Double> AddedItemAnimation
    {
      get
      {
        return ( IterativeEquation<Double> )this.GetValue( ItemsControl3D.AddedItemAnimationProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.AddedItemAnimationProperty, value );
      }
    }

    #endregion

    #region ItemsSource Property

    /// <summary>
    /// Setting this rebuilds all models from the new source; see OnItemsSourceChanged for why those
    /// items don't animate in.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(
            "ItemsSource",
            typeof( IEnumerable ),
            typeof( ItemsControl3D ),
            new FrameworkPropertyMetadata( null, OnItemsSourceChanged ) );

    public IEnumerable ItemsSource
    {
      get
      {
        return ( IEnumerable )this.GetValue( ItemsControl3D.ItemsSourceProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.ItemsSourceProperty, value );
      }
    }

    static private void OnItemsSourceChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsControl3D )d ).OnItemsSourceChanged( e );
    }

    #endregion

    #region ItemModelGenerator Property

    public static readonly DependencyProperty ItemModelGeneratorProperty =
        DependencyProperty.Register(
            "ItemModelGenerator",
            typeof( IItemVisual3DGenerator ),
            typeof( ItemsControl3D ),
            new FrameworkPropertyMetadata( null, OnItemModelGeneratorChanged ) );

    public IItemVisual3DGenerator ItemModelGenerator
    {
      get
      {
        return ( IItemVisual3DGenerator )this.GetValue( ItemsControl3D.ItemModelGeneratorProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.ItemModelGeneratorProperty, value );
      }
    }

    static private void OnItemModelGeneratorChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsControl3D )d ).OnItemModelGeneratorChanged( e );
    }

    #endregion

    #region Layout Property

    public static readonly DependencyProperty LayoutProperty =
        DependencyProperty.Register(
            "Layout",
            typeof( Layout3D ),
            typeof( ItemsControl3D ),
            new FrameworkPropertyMetadata( null, OnLayoutChanged ) );

    /// <summary>
    /// Returns _layout, kept by OnLayoutChanged, instead of reading the property store.
    /// </summary>
    public Layout3D Layout
    {
      get
      {
        return _layout;
      }
      set
      {
        this.SetValue( ItemsControl3D.LayoutProperty, value );
      }
    }

    static private void OnLayoutChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsControl3D )d ).OnLayoutChanged( e );
    }

    #endregion

    #region LayoutChangeAnimationMode Property

    /// <summary>
    /// Defaults to NeverAnimate, so existing items jump to new positions unless this is changed and
    /// LayoutChangeAnimation is non-null.
    /// </summary>
    public static readonly DependencyProperty LayoutChangeAnimationModeProperty =
        DependencyProperty.Register(
            "LayoutChangeAnimationMode",
            typeof( ItemAnimationMode ),
            typeof( ItemsControl3D ),
            new FrameworkPropertyMetadata( ItemAnimationMode.NeverAnimate ) );

    public ItemAnimationMode LayoutChangeAnimationMode
    {
      get
      {
        return ( ItemAnimationMode )this.GetValue( ItemsControl3D.LayoutChangeAnimationModeProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.LayoutChangeAnimationModeProperty, value );
      }
    }

    #endregion

    #region DefaultLayoutChangeAnimationDuration Property

    public static readonly DependencyProperty DefaultLayoutChangeAnimationDurationProperty =
        DependencyProperty.Register(
            "DefaultLayoutChangeAnimationDuration",
            typeof( Duration ),
            typeof( ItemsControl3D ),
            new FrameworkPropertyMetadata( ItemsControl3D.DefaultAnimationDuration ) );

    public Duration DefaultLayoutChangeAnimationDuration
    {
      get
      {
        return ( Duration )this.GetValue( ItemsControl3D.DefaultLayoutChangeAnimationDurationProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.DefaultLayoutChangeAnimationDurationProperty, value );
      }
    }

    #endregion

    #region LayoutChangeAnimationDuration Property

    /// <summary>
    /// Per-item override read through GetPropertyOrDefault. SetDefaultPropertySources registers a
    /// property source for this property, which is applied to every generated visual.
    /// </summary>
    public static readonly DependencyProperty LayoutChangeAnimationDurationProperty =
        DependencyProperty.RegisterAttached(
          "LayoutChangeAnimationDuration",
          typeof( Duration ),
          typeof( ItemsControl3D ),
          new FrameworkPropertyMetadata( ItemsControl3D.DefaultAnimationDuration ) );

    static public Duration GetLayoutChangeAnimationDuration( DependencyObject d )
    {
      return ( Duration )d.GetValue( ItemsControl3D.LayoutChangeAnimationDurationProperty );
    }

    static public void SetLayoutChangeAnimationDuration( DependencyObject d, Duration value )
    {
      d.SetValue( ItemsControl3D.LayoutChangeAnimationDurationProperty, value );
    }

    #endregion

    #region LayoutChangeAnimation Property

    public static readonly DependencyProperty LayoutChangeAnimationProperty =
        DependencyProperty.Register(
          "LayoutChangeAnimation",
          typeof( IterativeEquation<Double> ),
          typeof( ItemsControl3D ),
          new FrameworkPropertyMetadata( Xceed.Wpf.Blendables.Windows.Media.Animation.PennerEquations.Linear ) );

    public IterativeEquation<Double> LayoutChangeAnimation
    {
      get
      {
        return ( IterativeEquation<Double> )this.GetValue( ItemsControl3D.LayoutChangeAnimationProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.LayoutChangeAnimationProperty, value );
      }
    }

    #endregion

    #region RemovedItemAnimation Property

    /// <summary>
    /// When this is null, removed items are released at once instead of animating out.
    /// </summary>
    public static readonly DependencyProperty RemovedItemAnimationProperty =
        DependencyProperty.Register(
            "RemovedItemAnimation",
            typeof( IterativeEquation<Double> ),
            typeof( ItemsControl3D ),
            new FrameworkPropertyMetadata( Xceed.Wpf.Blendables.Windows.Media.Animation.PennerEquations.Linear ) );

    public IterativeEquation<Double> RemovedItemAnimation
    {
      get
      {
        return ( IterativeEquation<Double> )this.GetValue( ItemsControl3D.RemovedItemAnimationProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.RemovedItemAnimationProperty, value );
      }
    }

    #endregion

    #region DefaultRemovedItemAnimationDuration Property

    public static readonly DependencyProperty DefaultRemovedItemAnimationDurationProperty =
        DependencyProperty.Register(
            "DefaultRemovedItemAnimationDuration",
            typeof( Duration ),
            typeof( Carousel3D ),
            new UIPropertyMetadata( ItemsControl3D.DefaultAnimationDuration ) );

    public Duration DefaultRemovedItemAnimationDuration
    {
      get
      {
        return ( Duration )this.GetValue( ItemsControl3D.DefaultRemovedItemAnimationDurationProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.DefaultRemovedItemAnimationDurationProperty, value );
      }
    }

    #endregion

    #region RemovedItemAnimationDuration

    public static readonly DependencyProperty RemovedItemAnimationDurationProperty =
      DependencyProperty.RegisterAttached(
          "RemovedItemAnimationDuration",
          typeof( Duration ),
          typeof( ItemsControl3D ),
          new FrameworkPropertyMetadata( ItemsControl3D.DefaultAnimationDuration ) );

    static public Duration GetRemovedItemAnimationDuration( DependencyObject d )
    {
      return ( Duration )d.GetValue( ItemsControl3D.RemovedItemAnimationDurationProperty );
    }

    static public void SetRemovedItemAnimationDuration( DependencyObject d, Duration value )
    {
      d.SetValue( ItemsControl3D.RemovedItemAnimationDurationProperty, value );
    }

    #endregion

    #region RemovedItemAnimationMode Property

    /// <summary>
    /// With the default AnimateItemsAfterInitialize, items removed between BeginInit and EndInit
    /// are released without an exit animation.
    /// </summary>
    public static readonly DependencyProperty RemovedItemAnimationModeProperty =
        DependencyProperty.Register(
            "RemovedItemAnimationMode",
            typeof( ItemAnimationMode ),
            typeof( ItemsControl3D ),
            new UIPropertyMetadata( ItemAnimationMode.AnimateItemsAfterInitialize, ItemsControl3D.OnRemovedItemAnimationModeChanged ) );

    public ItemAnimationMode RemovedItemAnimationMode
    {
      get
      {
        return ( ItemAnimationMode )this.GetValue( ItemsControl3D.RemovedItemAnimationModeProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.RemovedItemAnimationModeProperty, value );
      }
    }

    static private void OnRemovedItemAnimationModeChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsControl3D )d ).OnRemovedItemAnimationModeChanged( e );
    }

    #endregion

    #region DefaultRemovedItemExitLocation Property

    public static readonly DependencyProperty DefaultRemovedItemExitLocationProperty =
        DependencyProperty.Register(
            "DefaultRemovedItemExitLocation",
            typeof( Point3D ),
            typeof( ItemsControl3D ),
            new UIPropertyMetadata( Origin ) );

    public Point3D DefaultRemovedItemExitLocation
    {
      get
      {
        return ( Point3D )this.GetValue( ItemsControl3D.DefaultRemovedItemExitLocationProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.DefaultRemovedItemExitLocationProperty, value );
      }
    }

    #endregion

    #region RemovedItemExitLocation

    /// <summary>
    /// Attached to an item visual to set where that item moves when it leaves; the end matrix is a
    /// pure translation to this point.
    /// </summary>
    public static readonly DependencyProperty RemovedItemExitLocationProperty =
      DependencyProperty.RegisterAttached( "RemovedItemExitLocation", typeof( Point3D ), typeof( ItemsControl3D ),
      new FrameworkPropertyMetadata( Origin ) );

    static public Point3D GetRemovedItemExitLocation( DependencyObject d )
    {
      return ( Point3D )d.GetValue( ItemsControl3D.RemovedItemExitLocationProperty );
    }

    static public void SetRemovedItemExitLocation( DependencyObject d, Point3D value )
    {
      d.SetValue( ItemsControl3D.RemovedItemExitLocationProperty, value );
    }

    #endregion

    #region ShowLayoutIndicators Property

    public static readonly DependencyProperty ShowLayoutIndicatorsProperty =
        DependencyProperty.Register(
            "ShowLayoutIndicators",
            typeof( bool ),
            typeof( ItemsControl3D ),
            new UIPropertyMetadata( false, OnShowLayoutIndicatorsChanged ) );

    public bool ShowLayoutIndicators
    {
      get
      {
        return ( bool )this.GetValue( ItemsControl3D.ShowLayoutIndicatorsProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.ShowLayoutIndicatorsProperty, value );
      }
    }

    static private void OnShowLayoutIndicatorsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsControl3D )d ).OnShowLayoutIndicatorsChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    #endregion

    #region LayoutIndicatorFill Property

    public static readonly DependencyProperty LayoutIndicatorFillProperty =
        DependencyProperty.Register(
            "LayoutIndicatorFill",
            typeof( Brush ),
            typeof( Layout3D ),
            new UIPropertyMetadata( Brushes.Black, OnLayoutIndicatorFillChanged ) );

    public Brush LayoutIndicatorFill
    {
      get
      {
        return ( Brush )this.GetValue( ItemsControl3D.LayoutIndicatorFillProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.LayoutIndicatorFillProperty, value );
      }
    }

    static private void OnLayoutIndicatorFillChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsControl3D )d ).OnLayoutIndicatorFillChanged( ( Brush )e.OldValue, ( Brush )e.NewValue );
    }

    #endregion

    #region ReorderChildrenForCameraDistance Property


    /// <summary>
    /// Turning this on creates a ZDistanceChildManager and queues a refresh that reorders
    /// containers. Turning it off keeps the current child order.
    /// </summary>
    public static readonly DependencyProperty ReorderChildrenForCameraDistanceProperty =
        DependencyProperty.Register(
            "ReorderChildrenForCameraDistance",
            typeof( bool ),
            typeof( ItemsControl3D ),
            new UIPropertyMetadata( false, OnReorderChildrenForCameraDistanceChanged ) );

    public bool ReorderChildrenForCameraDistance
    {
      get
      {
        return ( bool )this.GetValue( ItemsControl3D.ReorderChildrenForCameraDistanceProperty );
      }
      set
      {
        this.SetValue( ItemsControl3D.ReorderChildrenForCameraDistanceProperty, value );
      }
    }

    static private void OnReorderChildrenForCameraDistanceChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsControl3D )d ).OnReorderChildrenForCameraDistanceChanged( e );
    }

    protected virtual void OnReorderChildrenForCameraDistanceChanged( DependencyPropertyChangedEventArgs e )
    {
      bool reorder = ( bool )e.NewValue;

      if( reorder )
      {
        _childDistanceManager = new ZDistanceChildManager( this );

        this.InvalidateLayout();
      }
      else
      {
        _childDistanceManager = null;
      }
    }

    #endregion

    /// <summary>
    /// Created on first read when ItemsSource has not supplied a collection, together with a change
    /// helper, so content added from XAML before EndInit is synchronized there.
    /// </summary>
    public ContainedItemCollection Items
    {
      get
      {
        if( _items == null )
        {
          _items = new ContainedItemCollection( this );

          this.AttachCollectionChangeHandlerAndCreateChangeHelper( _items );
        }

        return _items;
      }
    }

    /// <summary>
    /// Sources are applied to each item visual as it is generated, so a change reaches only visuals
    /// generated afterwards.
    /// </summary>
    public PropertySourceCollection ItemVisual3DPropertySources
    {
      get
      {
        return _itemVisual3DPropSources;
      }
    }

    /// <summary>
    /// Counts item containers and the layout indicator model, since both live in _children.
    /// </summary>
    protected override int Visual3DChildrenCount
    {
      get
      {
        return _children.Count;
      }
    }

    #region ItemExiting Event

    public event ItemActionEventHandler ItemExiting
    {
      add
      {
        this.AddHandler( ItemsControl3D.ItemExitingEvent, value );
      }
      remove
      {
        this.RemoveHandler( ItemsControl3D.ItemExitingEvent, value );
      }
    }
    static public readonly RoutedEvent ItemExitingEvent = EventManager.RegisterRoutedEvent( "ItemExiting",
      RoutingStrategy.Bubble, typeof( ItemActionEventHandler ), typeof( ItemsControl3D ) );

    protected ItemActionEventArgs RaiseItemExitingEvent( int itemIndex, Visual3D itemVisual3D )
    {
      return ( ItemsControl3D.RaiseItemExitingEvent( this, itemIndex, itemVisual3D ) );
    }

    /// <summary>
    /// Returns null for a null target. Otherwise it returns the arguments after the handlers have
    /// run, so the caller can inspect them.
    /// </summary>
    static internal ItemActionEventArgs RaiseItemExitingEvent( UIElement3D target, int itemIndex, Visual3D itemVisual3D )
    {
      if( target == null )
        return null;

      ItemActionEventArgs args = new ItemActionEventArgs( itemIndex, itemVisual3D )
      {
        RoutedEvent = ItemsControl3D.ItemExitingEvent
      };

      RaiseEvent( target, args );

      return args;
    }

    #endregion

    #region ItemExited Event

    public event ItemActionEventHandler ItemExited
    {
      add
      {
        this.AddHandler( ItemsControl3D.ItemExitedEvent, value );
      }
      remove
      {
        this.RemoveHandler( ItemsControl3D.ItemExitedEvent, value );
      }
    }
    static public readonly RoutedEvent ItemExitedEvent = EventManager.RegisterRoutedEvent( "ItemExited",
      RoutingStrategy.Bubble, typeof( ItemActionEventHandler ), typeof( ItemsControl3D ) );

    protected ItemActionEventArgs RaiseItemExitedEvent( int itemIndex, Visual3D itemVisual3D )
    {
      return ( ItemsControl3D.RaiseItemExitedEvent( this, itemIndex, itemVisual3D ) );
    }

    /// <summary>
    /// Same pattern as RaiseItemExitingEvent: null for a null target, otherwise the arguments after
    /// routing.
    /// </summary>
    static internal ItemActionEventArgs RaiseItemExitedEvent( UIElement3D target, int itemIndex, Visual3D itemVisual3D )
    {
      if( target == null )
        return null;

      ItemActionEventArgs args = new ItemActionEventArgs( itemIndex, itemVisual3D )
      {
        RoutedEvent = ItemsControl3D.ItemExitedEvent
      };

      RaiseEvent( target, args );

      return args;
    }


    #endregion

    #region ItemEntering Event

    public event ItemActionEventHandler ItemEntering
    {
      add
      {
        this.AddHandler( ItemsControl3D.ItemEnteringEvent, value );
      }
      remove
      {
        this.RemoveHandler( ItemsControl3D.ItemEnteringEvent, value );
      }
    }
    static public readonly RoutedEvent ItemEnteringEvent = EventManager.RegisterRoutedEvent( "ItemEntering",
      RoutingStrategy.Bubble, typeof( ItemActionEventHandler ), typeof( ItemsControl3D ) );

    protected ItemActionEventArgs RaiseItemEnteringEvent( int itemIndex, Visual3D itemVisual3D )
    {
      return ( ItemsControl3D.RaiseItemEnteringEvent( this, itemIndex, itemVisual3D ) );
    }

    static internal ItemActionEventArgs RaiseItemEnteringEvent( UIElement3D target, int itemIndex, Visual3D itemVisual3D )
    {
      if( target == null )
        return null;

      ItemActionEventArgs args = new ItemActionEventArgs( itemIndex, itemVisual3D )
      {
        RoutedEvent = ItemsControl3D.ItemEnteringEvent
      };

      RaiseEvent( target, args );

      return args;
    }

    #endregion

    #region ItemEntered Event

    public event ItemActionEventHandler ItemEntered
    {
      add
      {
        this.AddHandler( ItemsControl3D.ItemEnteredEvent, value );
      }
      remove
      {
        this.RemoveHandler( ItemsControl3D.ItemEnteredEvent, value );
      }
    }
    static public readonly RoutedEvent ItemEnteredEvent = EventManager.RegisterRoutedEvent( "ItemEntered",
      RoutingStrategy.Bubble, typeof( ItemActionEventHandler ), typeof( ItemsControl3D ) );

    protected ItemActionEventArgs RaiseItemEnteredEvent( int itemIndex, Visual3D itemVisual3D )
    {
      return ( ItemsControl3D.RaiseItemEnteredEvent( this, itemIndex, itemVisual3D ) );
    }

    static internal ItemActionEventArgs RaiseItemEnteredEvent( UIElement3D target, int itemIndex, Visual3D itemVisual3D )
    {
      if( target == null )
        return null;

      ItemActionEventArgs args = new ItemActionEventArgs( itemIndex, itemVisual3D )
      {
        RoutedEvent = ItemsControl3D.ItemEnteredEvent
      };

      RaiseEvent( target, args );

      return args;
    }


    #endregion

    #region Layout Change Animation Events

      #region LayoutChangeStarted
      public event EventHandler LayoutChangeAnimationStarted
      {
        add
        {
          this.AddHandler( ItemsControl3D.LayoutChangeAnimationStartedEvent, value );
        }
        remove
        {
          this.RemoveHandler( ItemsControl3D.LayoutChangeAnimationStartedEvent, value );
        }
      }

        public static readonly RoutedEvent LayoutChangeAnimationStartedEvent = EventManager.RegisterRoutedEvent( "LayoutChangeAnimationStarted",
          RoutingStrategy.Bubble, typeof( EventHandler ), typeof( ItemsControl3D ) );
      #endregion

      #region LayoutChangeCompleted
      public event EventHandler LayoutChangeAnimationCompleted
      {
        add
        {
          this.AddHandler( ItemsControl3D.LayoutChangeAnimationCompletedEvent, value );
        }
        remove
        {
          this.RemoveHandler( ItemsControl3D.LayoutChangeAnimationCompletedEvent, value );
        }
      }

      public static readonly RoutedEvent LayoutChangeAnimationCompletedEvent = EventManager.RegisterRoutedEvent( "LayoutChangeAnimationCompleted",
        RoutingStrategy.Bubble, typeof( EventHandler ), typeof( ItemsControl3D ) );
      #endregion

    #endregion

    #region Added Item Animation Events

      #region AddedItemAnimationStarted

      public event EventHandler AddedItemAnimationStarted
      {
        add
        {
          this.AddHandler( ItemsControl3D.AddedItemAnimationStartedEvent, value );
        }
        remove
        {
          this.RemoveHandler( ItemsControl3D.AddedItemAnimationStartedEvent, value );
        }
      }

      public static readonly RoutedEvent AddedItemAnimationStartedEvent = EventManager.RegisterRoutedEvent( "AddedItemAnimationStarted",
        RoutingStrategy.Bubble, typeof( EventHandler ), typeof( ItemsControl3D ) );
      #endregion

      #region AddedItemAnimationCompleted

      public event EventHandler AddedItemAnimationCompleted
      {
        add
        {
          this.AddHandler( ItemsControl3D.AddedItemAnimationCompletedEvent, value );
        }
        remove
        {
          this.RemoveHandler( ItemsControl3D.AddedItemAnimationCompletedEvent, value );
        }
      }

      public static readonly RoutedEvent AddedItemAnimationCompletedEvent = EventManager.RegisterRoutedEvent( "AddedItemAnimationCompleted",
        RoutingStrategy.Bubble, typeof( EventHandler ), typeof( ItemsControl3D ) );
      #endregion

    #endregion

    #region Removed Item Animation Events

      #region RemovedItemAnimationStarted
      public event EventHandler RemovedItemAnimationStarted
      {
        add
        {
          this.AddHandler( ItemsControl3D.RemovedItemAnimationStartedEvent, value );
        }
        remove
        {
          this.RemoveHandler( ItemsControl3D.RemovedItemAnimationStartedEvent, value );
        }
      }

        public static readonly RoutedEvent RemovedItemAnimationStartedEvent = EventManager.RegisterRoutedEvent( "RemovedItemAnimationStarted",
          RoutingStrategy.Bubble, typeof( EventHandler ), typeof( ItemsControl3D ) );
      #endregion

      #region RemovedItemAnimationCompleted
      public event EventHandler RemovedItemAnimationCompleted
      {
        add
        {
          this.AddHandler( ItemsControl3D.RemovedItemAnimationCompletedEvent, value );
        }
        remove
        {
          this.RemoveHandler( ItemsControl3D.RemovedItemAnimationCompletedEvent, value );
        }
      }

      public static readonly RoutedEvent RemovedItemAnimationCompletedEvent = EventManager.RegisterRoutedEvent( "RemovedItemAnimationCompleted",
        RoutingStrategy.Bubble, typeof( EventHandler ), typeof( ItemsControl3D ) );
      #endregion

    #endregion

    /// <summary>
    /// RefreshLayout raises this when the first layout animation of a batch starts.
    /// </summary>
    protected void RaiseLayoutChangeAnimationStartedEvent()
    {
      this.RaiseEvent( new RoutedEventArgs( ItemsControl3D.LayoutChangeAnimationStartedEvent, this ) );
    }

    /// <summary>
    /// Raised when the layout counter falls back to zero, or when a new refresh ends a batch that
    /// is still running.
    /// </summary>
    protected void RaiseLayoutChangeAnimationCompletedEvent()
    {
      this.RaiseEvent( new RoutedEventArgs( ItemsControl3D.LayoutChangeAnimationCompletedEvent, this ) );
    }

    protected void RaiseAddedItemAnimationStartedEvent()
    {
      this.RaiseEvent( new RoutedEventArgs( ItemsControl3D.AddedItemAnimationStartedEvent, this ) );
    }

    protected void RaiseAddedItemAnimationCompletedEvent()
    {
      this.RaiseEvent( new RoutedEventArgs( ItemsControl3D.AddedItemAnimationCompletedEvent, this ) );
    }

    protected void RaiseRemovedItemAnimationStartedEvent()
    {
      this.RaiseEvent( new RoutedEventArgs( ItemsControl3D.RemovedItemAnimationStartedEvent, this ) );
    }

    protected void RaiseRemovedItemAnimationCompletedEvent()
    {
      this.RaiseEvent( new RoutedEventArgs( ItemsControl3D.RemovedItemAnimationCompletedEvent, this ) );
    }


    #endregion

    #region ISupportInitialize Members

    /// <summary>
    /// Until EndInit, added items are not marked new, and animations set to
    /// AnimateItemsAfterInitialize do not run.
    /// </summary>
    public virtual void BeginInit()
    {
      _isInitialized = false;
    }

    /// <summary>
    /// Order matters here. Pending changes are synchronized and generation is attempted while
    /// _isInitialized is still false, so those items are not marked new; the flag is set last.
    /// </summary>
    public virtual void EndInit()
    {
      //check to see if the Items property holds our items, synch if needed

      if( _collectionChangeHelper != null )
      {
        this.SynchronizeChildrenWithItems();
      }

      if( _itemModelManager != null && ( _itemModelManager.ActiveItemCount == 0 ) )
      {
        this.AttemptModelGeneration();
      }

      _isInitialized = true;
    }

    #endregion

    #region Private Fields Declarations

    private Layout3D _layout;

    private ContainedItemCollection _items;

    private readonly PropertySourceCollection _itemVisual3DPropSources = new PropertySourceCollection();

    /// <summary>
    /// Set by HideChildren and cleared by ShowChildren; AddItemModel passes its inverse as the new
    /// item's visibility.
    /// </summary>
    private bool _itemsHidden;

    /// <summary>
    /// Pending-work flags read by HandleRenderForLayoutUpdate: one for synchronization, and
    /// _layoutInvalid for a layout refresh.
    /// </summary>
    private bool _itemsNeedSynch;
    private bool _layoutInvalid;

    private ModelVisual3D _layoutIndicatorsModel;

    /// <summary>
    /// True while HandleRenderForLayoutUpdate is subscribed to CompositionTarget.Rendering.
    /// </summary>
    private bool _renderHandlerAttached;

    /// <summary>
    /// Starts true, so a control created in code without BeginInit/EndInit treats additions as new
    /// right away; BeginInit clears it and EndInit sets it.
    /// </summary>
    private bool _isInitialized = true;

    private CollectionChangeHelper _collectionChangeHelper;
    /// <summary>
    /// Visual children in enumeration order: item containers and the layout indicator model.
    /// </summary>
    private readonly List<Visual3D> _children;
    /// <summary>
    /// Replaced in the constructor and on each ItemsSource change by CreateNewItemModelManager.
    /// </summary>
    internal ItemModelInfoManager _itemModelManager = new ItemModelInfoManager();

    //animation flags
    private ZDistanceChildManager _childDistanceManager;
    /// <summary>
    /// Number of animations of each kind counted as running. Going from zero to one raises Started,
    /// and returning to zero raises Completed.
    /// </summary>
    private int _animatingLayoutItemCount;
    private int _animatingRemoveItemCount;
    private int _animatingNewItemCount;

    #endregion
  }
}
