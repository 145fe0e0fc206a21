/*
 * Keeps a set of 3D container visuals in step with a list of items. Each item is turned into a
 * model by an item model generator, wrapped in its own container ModelVisual3D, and placed by a
 * Layout3D that returns one transform per visible item. Collection changes are gathered into a
 * change helper and flagged, and synchronization and layout then run once on the next
 * CompositionTarget.Rendering callback, which detaches itself afterwards. An ItemModelInfoManager
 * owns the per-item records and raises events through which this class edits its own Children,
 * guarded by a flag that OnVisualChildrenChanged checks. Add, move and remove transitions are
 * animated by matrix animation helpers, chosen by three animation modes and the initialization
 * state kept through ISupportInitialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.ComponentModel;

using Xceed.Wpf.Blendables.Utils.Data;
using Xceed.Wpf.Blendables.Windows.Media3D;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;
using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
  /// <summary>
  /// Content written inside this element in XAML goes into Items, not into the visual Children.
  /// </summary>
  [ContentProperty( "Items" )]
  public class ItemsContainer3D:ModelVisual3D, ISupportInitialize
  {
    /// <summary>
    /// Replaces the field-initialized manager with one whose child-change events are wired to this
    /// container's Children.
    /// </summary>
    internal ItemsContainer3D()
    {
      LicensingHelper mylic = new LicensingHelper();
      mylic.VerifyLicense();

      CreateNewItemModelManager();
    }

    #region ItemsSource DependencyProperty

    public IEnumerable ItemsSource
    {
      get
      {
        return ( IEnumerable )GetValue( ItemsSourceProperty );
      }
      set
      {
        SetValue( ItemsSourceProperty, value );
      }
    }

    /// <summary>
    /// Setting a new source discards every existing container and item record and rebuilds them
    /// from the new sequence; see OnItemsSourceChanged.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register( "ItemsSource", typeof( IEnumerable ), typeof( ItemsContainer3D ), new FrameworkPropertyMetadata( null, OnItemsSourceChanged ) );
    private static void OnItemsSourceChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsContainer3D )d ).OnItemsSourceChanged( e );
    }

    #endregion // ItemsSource DependencyProperty

    #region ItemModelGenerator DependencyProperty

    public IItemModelGenerator ItemModelGenerator
    {
      get
      {
        return ( IItemModelGenerator )GetValue( ItemModelGeneratorProperty );
      }
      set
      {
        SetValue( ItemModelGeneratorProperty, value );
      }
    }

    /// <summary>
    /// A new generator both subscribes this container to its RegenerationRequired event and
    /// triggers model generation or regeneration.
    /// </summary>
    public static readonly DependencyProperty ItemModelGeneratorProperty = DependencyProperty.Register( "ItemModelGenerator", typeof( IItemModelGenerator ), typeof( ItemsContainer3D ), new FrameworkPropertyMetadata( null, OnItemModelGeneratorChanged ) );
    private static void OnItemModelGeneratorChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsContainer3D )d ).OnItemModelGeneratorChanged( e );
    }

    #endregion // ItemModelGenerator DependencyProperty

    #region ShowLayoutIndicators Dependency Property

    public bool ShowLayoutIndicators
    {
      get
      {
        return ( bool )GetValue( ShowLayoutIndicatorsProperty );
      }
      set
      {
        SetValue( ShowLayoutIndicatorsProperty, value );
      }
    }

    /// <summary>
    /// When true, the current layout's indicator model is appended to Children; when false, it is
    /// removed.
    /// </summary>
    public static readonly DependencyProperty ShowLayoutIndicatorsProperty = DependencyProperty.Register( "ShowLayoutIndicators", typeof( bool ), typeof( ItemsContainer3D ), new UIPropertyMetadata( false, OnShowLayoutIndicatorsChanged ) );
    private static void OnShowLayoutIndicatorsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsContainer3D )d ).OnShowLayoutIndicatorsChanged( ( bool )e.OldValue, ( bool )e.NewValue );
    }

    #endregion // ShowLayoutIndicators Dependency Property

    #region AddedItemAnimationDuration Dependency Property

    public Duration AddedItemAnimationDuration
    {
      get
      {
        return ( Duration )GetValue( AddedItemAnimationDurationProperty );
      }
      set
      {
        SetValue( AddedItemAnimationDurationProperty, value );
      }
    }

    /// <summary>
    /// Duration of the move from AddedItemEnterFromLocation to an added item's first layout
    /// position.
    /// </summary>
    public static readonly DependencyProperty AddedItemAnimationDurationProperty = DependencyProperty.Register( "AddedItemAnimationDuration", typeof( Duration ), typeof( Carousel3D ), new UIPropertyMetadata( DefaultAnimationDuration ) );

    #endregion // AddedItemAnimationDuration Dependency Property

    #region AddedItemAnimationMode Dependency Property

    public ItemAnimationMode AddedItemAnimationMode
    {
      get
      {
        return ( ItemAnimationMode )GetValue( AddedItemAnimationModeProperty );
      }
      set
      {
        SetValue( AddedItemAnimationModeProperty, value );
      }
    }

    /// <summary>
    /// With the default AnimateItemsAfterInitialize, items added before EndInit, or loaded from a
    /// new ItemsSource, snap into place; later additions animate.
    /// </summary>
    public static readonly DependencyProperty AddedItemAnimationModeProperty = DependencyProperty.Register( "AddedItemAnimationMode", typeof( ItemAnimationMode ), typeof( ItemsContainer3D ), new UIPropertyMetadata( ItemAnimationMode.AnimateItemsAfterInitialize, OnAddedItemAnimationModeChanged ) );
    private static void OnAddedItemAnimationModeChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsContainer3D )d ).OnAddedItemAnimationModeChanged( e );
    }

    #endregion // AddedItemAnimationMode Dependency Property

    #region AddedItemEnterFromLocation Dependency Property

    public Point3D AddedItemEnterFromLocation
    {
      get
      {
        return ( Point3D )GetValue( AddedItemEnterFromLocationProperty );
      }
      set
      {
        SetValue( AddedItemEnterFromLocationProperty, value );
      }
    }

    private static readonly Point3D Origin = new Point3D( 0, 0, 0 );

    /// <summary>
    /// Start point of an added item's animation, applied only while its container still holds the
    /// shared identity transform.
    /// </summary>
    public static readonly DependencyProperty AddedItemEnterFromLocationProperty = DependencyProperty.Register( "AddedItemEnterFromLocation", typeof( Point3D ), typeof( ItemsContainer3D ), new UIPropertyMetadata( Origin ) );

    #endregion // AddedItemEnterFromLocation Dependency Property

    #region PositionChangeAnimationDuration Dependency Property

    public Duration PositionChangeAnimationDuration
    {
      get
      {
        return ( Duration )GetValue( PositionChangeAnimationDurationProperty );
      }
      set
      {
        SetValue( PositionChangeAnimationDurationProperty, value );
      }
    }

    /// <summary>
    /// Duration used when an existing item is animated to a new layout position.
    /// </summary>
    public static readonly DependencyProperty PositionChangeAnimationDurationProperty = DependencyProperty.Register( "PositionChangeAnimationDuration", typeof( Duration ), typeof( Carousel3D ), new UIPropertyMetadata( DefaultAnimationDuration ) );

    #endregion // PositionChangeAnimationDuration Dependency Property

    #region PositionChangeAnimationMode Dependency Property

    public ItemAnimationMode PositionChangeAnimationMode
    {
      get
      {
        return ( ItemAnimationMode )GetValue( PositionChangeAnimationModeProperty );
      }
      set
      {
        SetValue( PositionChangeAnimationModeProperty, value );
      }
    }

    /// <summary>
    /// Decides whether items still in the collection after a change are animated to their new
    /// positions; checked in SynchronizeChildrenWithItems.
    /// </summary>
    public static readonly DependencyProperty PositionChangeAnimationModeProperty = DependencyProperty.Register( "PositionChangeAnimationMode", typeof( ItemAnimationMode ), typeof( ItemsContainer3D ), new UIPropertyMetadata( ItemAnimationMode.AnimateItemsAfterInitialize ) );

    #endregion // PositionChangeAnimationMode Dependency Property

    #region RemovedItemAnimationDuration Dependency Property

    public Duration RemovedItemAnimationDuration
    {
      get
      {
        return ( Duration )GetValue( RemovedItemAnimationDurationProperty );
      }
      set
      {
        SetValue( RemovedItemAnimationDurationProperty, value );
      }
    }

    /// <summary>
    /// Duration of the move from an item's current position to RemovedItemExitToLocation before it
    /// is released.
    /// </summary>
    public static readonly DependencyProperty RemovedItemAnimationDurationProperty = DependencyProperty.Register( "RemovedItemAnimationDuration", typeof( Duration ), typeof( Carousel3D ), new UIPropertyMetadata( DefaultAnimationDuration ) );

    #endregion // RemovedItemAnimationDuration Dependency Property

    #region RemovedItemAnimationMode Dependency Property

    public ItemAnimationMode RemovedItemAnimationMode
    {
      get
      {
        return ( ItemAnimationMode )GetValue( RemovedItemAnimationModeProperty );
      }
      set
      {
        SetValue( RemovedItemAnimationModeProperty, value );
      }
    }

    /// <summary>
    /// NeverAnimate, or AnimateItemsAfterInitialize before initialization, releases removed items
    /// at once in RefreshLayout.
    /// </summary>
    public static readonly DependencyProperty RemovedItemAnimationModeProperty = DependencyProperty.Register( "RemovedItemAnimationMode", typeof( ItemAnimationMode ), typeof( ItemsContainer3D ), new UIPropertyMetadata( ItemAnimationMode.AnimateItemsAfterInitialize, OnRemovedItemAnimationModeChanged ) );
    private static void OnRemovedItemAnimationModeChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsContainer3D )d ).OnRemovedItemAnimationModeChanged( e );
    }

    #endregion // RemovedItemAnimationMode Dependency Property

    #region RemovedItemExitToLocation Dependency Property

    public Point3D RemovedItemExitToLocation
    {
      get
      {
        return ( Point3D )GetValue( RemovedItemExitToLocationProperty );
      }
      set
      {
        SetValue( RemovedItemExitToLocationProperty, value );
      }
    }

    /// <summary>
    /// End point of the exit animation, applied as a pure translation.
    /// </summary>
    public static readonly DependencyProperty RemovedItemExitToLocationProperty = DependencyProperty.Register( "RemovedItemExitToLocation", typeof( Point3D ), typeof( ItemsContainer3D ), new UIPropertyMetadata( Origin ) );

    #endregion // RemovedItemExitToLocation Dependency Property

    #region Layout Internal Dependency Property

    /// <summary>
    /// The getter reads the cached _layout field, which OnLayoutChanged updates, rather than the
    /// dependency property.
    /// </summary>
    internal Layout3D Layout
    {
      get
      {
        return _layout;
      }
      set
      {
        SetValue( LayoutProperty, value );
      }
    }

    internal static readonly DependencyProperty LayoutProperty = DependencyProperty.Register( "Layout", typeof( Layout3D ), typeof( ItemsContainer3D ), new FrameworkPropertyMetadata( null, OnLayoutChanged ) );
    private static void OnLayoutChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( ItemsContainer3D )d ).OnLayoutChanged( e );
    }

    #endregion // Layout Dependency Property

    #region Items Property

    /// <summary>
    /// Created on first access as an empty collection with its change handler attached;
    /// OnItemsSourceChanged replaces it with a collection over the source.
    /// </summary>
    public ContainedItemCollection Items
    {
      get
      {
        if( _items == null )
        {
          _items = new ContainedItemCollection( this );
          AttachCollectionChangeHandlerAndCreateChangeHelper( _items );
        }

        return _items;
      }
    }

    #endregion // Items Property

    protected int GetVisibleItemCount()
    {
      return _itemModelManager.VisibleItemCount;
    }

    /// <summary>
    /// itemIndex is a position among visible items, and the result is that item's container, not
    /// its generated model.
    /// </summary>
    protected virtual ModelVisual3D GetChildFromItemIndex( int itemIndex )
    {
      return _itemModelManager.GetVisibleItem( itemIndex )._container;
    }

    /// <summary>
    /// Linear search over visible items; returns -1 when the visual is not a visible item's
    /// container, for example the layout indicators model.
    /// </summary>
    protected int GetItemIndexFromChildVisual3D( Visual3D visual3d )
    {
      for( int i = 0; i < _itemModelManager.VisibleItemCount; i++ )
      {
        if( _itemModelManager.GetVisibleItem( i )._container == visual3d )
          return i;
      }

      return -1;
    }

    /// <summary>
    /// Called once per added item; subclasses can override it to supply their own container visual.
    /// </summary>
    protected virtual ModelVisual3D GetContainerModelVisual3D()
    {
      return new ModelVisual3D();
    }

    /// <summary>
    /// Walks from the end, so the loop stays correct even if hiding an item drops it from the
    /// visible list; _itemsHidden then makes later additions start hidden.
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

    protected virtual void OnChildrenSynchronized()
    {
    }

    protected virtual void OnItemModelsGenerated()
    {
    }

    /// <summary>
    /// With no active records it generates from Items; otherwise it rebuilds each record's model
    /// and puts it into the existing container, keeping containers and their transforms.
    /// </summary>
    protected virtual void OnItemModelGeneratorChanged( DependencyPropertyChangedEventArgs e )
    {
      if( e.OldValue != null )
        ( ( IItemModelGenerator )e.OldValue ).RegenerationRequired -= this.HandleItemModelGeneratorRegenerationRequired;

      if( this.ItemModelGenerator == null )
        return;

      this.ItemModelGenerator.RegenerationRequired += this.HandleItemModelGeneratorRegenerationRequired;

      if( _itemModelManager.ActiveItemCount == 0 )
      {
        AttemptModelGeneration();
      }
      else
      {
        GenerateItemModels();
        InsertItemModelsIntoContainers();
      }
    }

    protected virtual void OnItemsCollectionChanged( IList newCollection )
    {
    }

    /// <summary>
    /// Clears _isInitialized for the duration, so the new source's items are not marked new (unless
    /// AddedItemAnimationMode is AnimateAllItems) and appear without entry animation.
    /// </summary>
    protected virtual void OnItemsSourceChanged( DependencyPropertyChangedEventArgs e )
    {
      bool isInitialized = false;
      if( _isInitialized )
      {
        _isInitialized = false;
        isInitialized = true;
      }

      // The fresh manager has no active items, so the removals made by Children.Clear pass
      // OnVisualChildrenChanged without being reverted.
      CreateNewItemModelManager();
      this.Children.Clear();

      // Detaches from the old collection so its later changes no longer schedule synchronization.
      if( _items != null )
        _items.CollectionChanged -= this.HandleItemsCollectionChanged;

      if( e.NewValue != null )
      {
        _items = new ContainedItemCollection( this, ( IEnumerable )e.NewValue );
        AttachCollectionChangeHandlerAndCreateChangeHelper( _items );

        // Without a generator no records are made here; setting ItemModelGenerator later builds
        // them through AttemptModelGeneration.
        if( this.ItemModelGenerator != null )
          AddItemModels( _items );
      }
      else
      {
        // Items makes a new empty collection on its next read; no change is left to synchronize.
        _items = null;
        _collectionChangeHelper = null;
        _itemsNeedSynch = false;
      }

      if( isInitialized )
        _isInitialized = true;

      if( this.ItemModelGenerator != null )
        InvalidateLayout();
    }

    /// <summary>
    /// Moves the LayoutChanged subscription to the new layout and caches it in _layout; a relayout
    /// is scheduled only when something is visible.
    /// </summary>
    protected virtual void OnLayoutChanged( DependencyPropertyChangedEventArgs e )
    {
      Layout3D oldLayout = e.OldValue as Layout3D;
      Layout3D newLayout = e.NewValue as Layout3D;

      if( oldLayout != newLayout )
      {
        if( oldLayout != null )
          oldLayout.LayoutChanged -= this.OnCurrentLayoutChanged;

        if( newLayout != null )
          newLayout.LayoutChanged += this.OnCurrentLayoutChanged;

        _layout = newLayout;
      }

      if( _itemModelManager.VisibleItemCount > 0 )
        InvalidateLayout();
    }

    /// <summary>
    /// An added visual is accepted only if it is an active item's container; a removed visual is
    /// accepted unless it is still an active item's container. Any other change is undone and an
    /// exception thrown.
    /// </summary>
    protected override void OnVisualChildrenChanged( DependencyObject visualAdded, DependencyObject visualRemoved )
    {
      if( _childrenChangedBySelf )
        return;

      // someone is tampering with our contents

      bool revert = true; // if we don't find specific cases that wer're looking for, revert back the change

      int itemModelCount = _itemModelManager.ActiveItemCount;

      // check to see if visualAdded was expected to be added by us
      if( visualAdded != null )
      {
        for( int i = 0; i < itemModelCount; i++ )
        {
          if( _itemModelManager.GetActiveItem( i )._container == visualAdded )
          {
            revert = false;
            break;
          }
        }
      }

      // check to see if visualRemoved was expected to be removed by us
      if( visualRemoved != null )
      {
        // A removal starts as accepted, so removing a visual that no active record owns leaves the
        // change in place.
        revert = false;

        for( int i = 0; i < itemModelCount; i++ )
        {
          if( _itemModelManager.GetActiveItem( i )._container == visualRemoved )
          {
            revert = true;   // cancels the 'revert=false' above if this condition is met too
            break;
          }
        }
      }

      if( revert )
      {
        if( visualAdded != null )
          this.Children.Remove( ( Visual3D )visualAdded );

        if( visualRemoved != null )
          this.Children.Add( ( Visual3D )visualRemoved );

        throw new InvalidOperationException( ExMsg.GetMessage( "VisualChildrenOfItemsContainer3DCanNotBeManipulatedManually" ) );
      }
    }

    /// <summary>
    /// Copies layout attached properties from each DependencyObject item onto its model, asks the
    /// layout for transforms in visible order, then snaps or animates each container and handles
    /// removed items.
    /// </summary>
    protected void RefreshLayout()
    {
      // Returns early only when nothing is visible and nothing is waiting for removal.
      if( _itemModelManager.VisibleItemCount == 0 && _itemModelManager.RemovedItemCount == 0 )
        return;

      // Without a layout there is nothing to place the items with.
      if( _layout == null )
        return;

      var visibleModels = new List<object>( _itemModelManager.VisibleItemCount );
      for( int i = 0; i < _itemModelManager.VisibleItemCount; i++ )
      {
        if( _itemModelManager.GetVisibleItem( i )._item is DependencyObject )
          _layout.TransferAttachedProperties( ( DependencyObject )_itemModelManager.GetVisibleItem( i )._item, ( DependencyObject )_itemModelManager.GetVisibleItem( i )._itemModel );

        visibleModels.Add( _itemModelManager.GetVisibleItem( i )._itemModel );
      }

      // transforms[i] belongs to the i-th visible item, so the list must be in the same order as
      // the visible items.
      List<Transform3D> transforms = Layout.GetItemTransforms( visibleModels, this.Items );

      int itemModelCount = this.GetVisibleItemCount();

      for( int i = 0; i < itemModelCount; i++ )
      {
        ItemModelInfo itemModelInfo = _itemModelManager.GetVisibleItem( i );
        ModelVisual3D container = itemModelInfo._container;

        if( container != null )
        {
          // No animation needed: the container takes the transform directly and the item stops
          // counting as new.
          if( !NeedItemTransformAnimation( itemModelInfo ) )
          {
            container.Transform = transforms[ i ];
            itemModelInfo._isNew = false;
          }
          else
          {
            // An animation already running is retargeted to the new position instead of being
            // restarted.
            if( itemModelInfo._itemChangeAnimationHelper != null )
            {
              itemModelInfo._itemChangeAnimationHelper.SetNewToValue( transforms[ i ].Value );
            }
            else
            {
              // Builds a MatrixTransform3D for the container as the animation's start: identity
              // when there is none, a translation to AddedItemEnterFromLocation for a new item
              // still at the shared identity, otherwise a copy of the current matrix.
              Transform3D currentTransform = container.Transform;
              if( currentTransform == null )
              {
                currentTransform = new MatrixTransform3D();
              }
              else if( itemModelInfo._isNew && currentTransform == Transform3D.Identity )
              {
                Point3D from = this.AddedItemEnterFromLocation;
                currentTransform = new MatrixTransform3D( new TranslateTransform3D( from.X, from.Y, from.Z ).Value );
              }
              else
              {
                currentTransform = new MatrixTransform3D( currentTransform.Value );
              }
              container.Transform = currentTransform;

              Transform3D newTransform = transforms[ i ];

              // New items use the add duration, all others the position-change duration; with both
              // at the 500 ms default the two cases look alike.
              Duration duration = itemModelInfo._isNew ? this.AddedItemAnimationDuration : this.PositionChangeAnimationDuration;

              //start a new animation
              var animHelper = new Matrix3DAnimationHelper( duration, currentTransform.Value, newTransform.Value );
              itemModelInfo._itemChangeAnimationHelper = animHelper;

              // The false argument marks a move animation; the removal branch below passes true.
              var animationState = new ItemModelAnimationState( itemModelInfo, this, false );
              animationState.Start();
            }
          }
        }
      }

      // Immediate release walks backward, so releasing an item does not shift the ones still to
      // visit.
      if( this.RemovedItemAnimationMode == ItemAnimationMode.NeverAnimate || ( this.RemovedItemAnimationMode == ItemAnimationMode.AnimateItemsAfterInitialize && !_isInitialized ) )
      {
        //remove the items right away
        for( int i = _itemModelManager.RemovedItemCount - 1; i >= 0; i-- )
        {
          ItemModelInfo itemModelInfo = _itemModelManager.GetRemovedItem( i );
          _itemModelManager.ReleaseItem( itemModelInfo );
        }
      }
      else
      {
        // setup animations to remove the items after the animation is over
        for( int i = 0; i < _itemModelManager.RemovedItemCount; i++ )
        {
          ItemModelInfo itemModelInfo = _itemModelManager.GetRemovedItem( i );
          // A freshly prepared removal has _animationState null, so it gets an exit animation; one
          // that has an animation state while still marked for removal is left to run.
          if( itemModelInfo._animationState == null || !itemModelInfo._removeNeeded )
          {
            Point3D to = this.RemovedItemExitToLocation;
            var exitToTransform = new TranslateTransform3D( to.X, to.Y, to.Z );

            Transform3D currentTransform = itemModelInfo._container.Transform;
            if( currentTransform == null )
            {
              currentTransform = new MatrixTransform3D();
            }
            else
            {
              currentTransform = new MatrixTransform3D( currentTransform.Value );
            }
            itemModelInfo._container.Transform = currentTransform;

            //start a new animation
            var animHelper = new Matrix3DAnimationHelper( this.RemovedItemAnimationDuration, currentTransform.Value, exitToTransform.Value );
            itemModelInfo._itemChangeAnimationHelper = animHelper;

            var animationState = new ItemModelAnimationState( itemModelInfo, this, true );
            animationState.Start();
          }
        }
      }
    }

    /// <summary>
    /// Works over active items rather than visible ones, so every record, including those hidden by
    /// HideChildren, is made visible.
    /// </summary>
    protected void ShowChildren()
    {
      int itemModelCount = _itemModelManager.ActiveItemCount;
      for( int i = 0; i < itemModelCount; i++ )
      {
        ItemModelInfo itemModelInfo = _itemModelManager.GetActiveItem( i );
        _itemModelManager.SetItemVisibility( itemModelInfo, true );
      }

      _itemsHidden = false;
    }

    /// <summary>
    /// Creates the record, model and container for one item; index -1 appends, otherwise the record
    /// goes at that position.
    /// </summary>
    private void AddItemModel( object item, int index )
    {
      ItemModelInfo itemModelInfo = new ItemModelInfo();
      itemModelInfo._item = item;
      itemModelInfo._itemModel = ItemModelGenerator.GetItemModel( item );

      // An item is new when added after initialization, or at any time when AddedItemAnimationMode
      // is AnimateAllItems; NeedItemTransformAnimation reads this flag.
      if( _isInitialized || this.AddedItemAnimationMode == ItemAnimationMode.AnimateAllItems )
        itemModelInfo._isNew = true;

      ModelVisual3D container = GetContainerModelVisual3D();
      itemModelInfo._container = container;
      SetContainerContent( itemModelInfo._itemModel, container );

      if( index != -1 )
      {
        // The last argument adds the item as hidden while HideChildren is in effect.
        _itemModelManager.AddActiveItemAtIndex( itemModelInfo, index, !_itemsHidden );
      }
      else
      {
        _itemModelManager.AddActiveItem( itemModelInfo, !_itemsHidden );
      }
    }

    /// <summary>
    /// Reached only through the manager's add event, where _childrenChangedBySelf is set around it.
    /// </summary>
    private void AddChild( ModelVisual3D containerVisual3d, int index )
    {
      Children.Insert( index, containerVisual3d );
    }

    /// <summary>
    /// Each item's index in the list becomes its record index, so records follow collection order.
    /// </summary>
    private void AddItemModels( IList items )
    {
      for( int i = 0; i < items.Count; i++ )
        AddItemModel( items[ i ], i );
    }

    private void AddNewItemModels( List<NewItemInfo> items )
    {
      for( int i = 0; i < items.Count; i++ )
      {
        NewItemInfo newItemInfo = items[ i ];
        AddItemModel( newItemInfo.Item, newItemInfo.Index );
      }
    }

    /// <summary>
    /// Nothing is added when there is no layout or the layout returns no indicator model.
    /// </summary>
    private void AddLayoutIndicatorsModel()
    {
      if( this._layout != null )
      {
        this._layoutIndicatorsModel = this._layout.GetLayoutIndicators();

        if( this._layoutIndicatorsModel != null )
        {
          _childrenChangedBySelf = true;
          this.Children.Add( this._layoutIndicatorsModel );
          _childrenChangedBySelf = false;
        }
      }
    }

    /// <summary>
    /// The new helper collects changes to this collection until the next synchronization replaces
    /// it.
    /// </summary>
    private void AttachCollectionChangeHandlerAndCreateChangeHelper( ContainedItemCollection itemsCollection )
    {
      itemsCollection.CollectionChanged += this.HandleItemsCollectionChanged;
      _collectionChangeHelper = new CollectionChangeHelper( itemsCollection );
    }

    /// <summary>
    /// The flag keeps the handler subscribed once, so several invalidations in one frame lead to a
    /// single pass.
    /// </summary>
    private void AttachRenderingHandler()
    {
      if( !_renderHandlerAttached )
      {
        _renderHandlerAttached = true;
        CompositionTarget.Rendering += this.HandleRenderForLayoutUpdate;
      }
    }

    /// <summary>
    /// Returns false without changes when there are no items or no generator;
    /// CanGenerateItemsWithoutGenerator returns false, so a generator is required.
    /// </summary>
    private bool AttemptModelGeneration()
    {
      if( _items == null )
        return false;

      if( this.ItemModelGenerator == null && !CanGenerateItemsWithoutGenerator() )
        return false;

      AddItemModels( _items );
      InvalidateLayout();

      return true;
    }

    private bool CanGenerateItemsWithoutGenerator()
    {
      return false;
    }

    /// <summary>
    /// The manager's add and remove events are how record visibility changes reach this container's
    /// Children.
    /// </summary>
    private void CreateNewItemModelManager()
    {
      _itemModelManager = new ItemModelInfoManager();
      _itemModelManager.AddContainerToVisualChildren += this.HandleItemModelManagerAddContainerToVisualChildren;
      _itemModelManager.RemoveContainerFromVisualChildren += this.HandleItemModelManagerRemoveContainerFromVisualChildren;
    }

    /// <summary>
    /// Regenerates models in place for every active record, then calls the subclass hook.
    /// </summary>
    private void GenerateItemModels()
    {
      int itemModelCount = _itemModelManager.ActiveItemCount;
      for( int i = 0; i < itemModelCount; i++ )
      {
        ItemModelInfo itemModelInfo = _itemModelManager.GetActiveItem( i );
        itemModelInfo._itemModel = ItemModelGenerator.GetItemModel( itemModelInfo._item );
      }

      OnItemModelsGenerated();
    }

    private void HandleItemModelGeneratorRegenerationRequired( object sender, EventArgs e )
    {
      GenerateItemModels();
      InsertItemModelsIntoContainers();
    }

    /// <summary>
    /// The flag makes OnVisualChildrenChanged return early for this insertion.
    /// </summary>
    private void HandleItemModelManagerAddContainerToVisualChildren( object sender, ItemModelManagerChildrenChangeEventArgs e )
    {
      _childrenChangedBySelf = true;
      AddChild( e.ContainerModelVisual3D, e.VisualChildIndex );
      _childrenChangedBySelf = false;
    }

    private void HandleItemModelManagerRemoveContainerFromVisualChildren( object sender, ItemModelManagerChildrenChangeEventArgs e )
    {
      _childrenChangedBySelf = true;
      this.Children.Remove( e.ContainerModelVisual3D );
      _childrenChangedBySelf = false;
    }

    /// <summary>
    /// Records the change and schedules synchronization; subclasses see the items that remain after
    /// all changes gathered so far.
    /// </summary>
    private void HandleItemsCollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
    {
      InvalidateItemsSynch( e );
      OnItemsCollectionChanged( _collectionChangeHelper.RemainingItems );
    }

    /// <summary>
    /// Synchronization runs before layout so RefreshLayout sees the updated records; the handler
    /// then detaches, and a later invalidation attaches it again.
    /// </summary>
    private void HandleRenderForLayoutUpdate( object sender, EventArgs e )
    {
      if( _itemsNeedSynch )
        SynchronizeChildrenWithItems();

      if( _layoutInvalid )
      {
        RefreshLayout();
        _layoutInvalid = false;
      }

      CompositionTarget.Rendering -= this.HandleRenderForLayoutUpdate;
      _renderHandlerAttached = false;
    }

    /// <summary>
    /// Puts each record's current model into its existing container without creating new
    /// containers.
    /// </summary>
    private void InsertItemModelsIntoContainers()
    {
      int itemModelCount = _itemModelManager.ActiveItemCount;
      for( int i = 0; i < itemModelCount; i++ )
      {
        ItemModelInfo itemModelInfo = _itemModelManager.GetActiveItem( i );
        SetContainerContent( itemModelInfo._itemModel, itemModelInfo._container );
      }
    }

    private void InvalidateItemsSynch()
    {
      _itemsNeedSynch = true;
      AttachRenderingHandler();
    }

    /// <summary>
    /// Merges this change into the pending set before scheduling, so several changes in one frame
    /// are handled together.
    /// </summary>
    private void InvalidateItemsSynch( NotifyCollectionChangedEventArgs e )
    {
      _collectionChangeHelper.IncorporateChange( e );
      InvalidateItemsSynch();
    }

    private void InvalidateLayout()
    {
      _layoutInvalid = true;
      AttachRenderingHandler();
    }

    /// <summary>
    /// Example: with AnimateItemsAfterInitialize, an item added after EndInit is new and
    /// initialized, so it animates; one added before EndInit is not new and snaps. A pending move
    /// or removal always animates.
    /// </summary>
    private bool NeedItemTransformAnimation( ItemModelInfo itemModelInfo )
    {
      if( itemModelInfo._animateToNextPosition )
        return true;

      //check if "AddedItemAnimationMode" can force an animation

      if( this.AddedItemAnimationMode == ItemAnimationMode.NeverAnimate || itemModelInfo._isNew == false )
        return false;

      if( this.AddedItemAnimationMode == ItemAnimationMode.AnimateAllItems && itemModelInfo._isNew )
        return true;

      if( this.AddedItemAnimationMode == ItemAnimationMode.AnimateItemsAfterInitialize && _isInitialized && itemModelInfo._isNew )
        return true;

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

    private void OnShowLayoutIndicatorsChanged( bool oldValue, bool newValue )
    {
      if( newValue )
        AddLayoutIndicatorsModel();
      else
        RemoveLayoutIndicatorModel();
    }

    /// <summary>
    /// Removes the indicators only if still present and clears the field, so a later enable fetches
    /// them again from the layout.
    /// </summary>
    private void RemoveLayoutIndicatorModel()
    {
      if( this._layoutIndicatorsModel != null && this.Children.Contains( this._layoutIndicatorsModel ) )
      {
        this.Children.Remove( this._layoutIndicatorsModel );
        this._layoutIndicatorsModel = null;
      }
    }

    /// <summary>
    /// Marks the record for removal, clears its animation state so RefreshLayout starts an exit
    /// animation, and stops any running move.
    /// </summary>
    private static void PrepareItemModelInfoForRemoval( ItemModelInfo itemModelInfo )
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

    /// <summary>
    /// A Model3D becomes the container's Content; a ModelVisual3D replaces the container's
    /// children; any other content leaves the container unchanged.
    /// </summary>
    private void SetContainerContent( object content, ModelVisual3D container )
    {
      Model3D model3d = content as Model3D;
      if( model3d != null )
      {
        container.Content = model3d;
      }
      else
      {
        if( content is ModelVisual3D )
        {
          container.Children.Clear();
          container.Children.Add( ( ModelVisual3D )content );
        }
      }
    }

    /// <summary>
    /// Applies the gathered changes in order: mark removed records, move them to the removed set,
    /// add new records, prepare moves for remaining items, reorder, then schedule layout and start
    /// a fresh change helper.
    /// </summary>
    private void SynchronizeChildrenWithItems()
    {
      // check removed items
      int itemModelCount = _itemModelManager.VisibleItemCount;
      // Marks first and removes in a second pass, so the visible list is not changed while it is
      // being checked by index.
      for( int i = 0; i < itemModelCount; i++ )
      {
        if( _collectionChangeHelper.RemovedItems.Contains( _itemModelManager.GetVisibleItem( i )._item ) )
          PrepareItemModelInfoForRemoval( _itemModelManager.GetVisibleItem( i ) );
      }

      // remove them
      for( int i = _itemModelManager.VisibleItemCount - 1; i >= 0; i-- )
      {
        ItemModelInfo currentItemModel = _itemModelManager.GetVisibleItem( i );

        if( currentItemModel._removeNeeded )
          _itemModelManager.SetItemRemoved( currentItemModel );
      }

      // add new items
      if( _collectionChangeHelper.NewItems.Count > 0 )
        AddNewItemModels( _collectionChangeHelper.NewItems );

      // Before initialization, remaining items get no move animation and simply snap during
      // layout.
      if( _isInitialized )
      {
        if( _collectionChangeHelper.RemainingItems.Count > 0 )
        {
          itemModelCount = _itemModelManager.VisibleItemCount;
          for( int i = 0; i < itemModelCount; i++ )
          {
            ItemModelInfo currentItemModel = _itemModelManager.GetVisibleItem( i );

            if( _collectionChangeHelper.RemainingItems.Contains( currentItemModel._item ) )
            {
              if( !currentItemModel._isNew )
              {
                if( this.PositionChangeAnimationMode == ItemAnimationMode.AnimateAllItems || ( this.PositionChangeAnimationMode == ItemAnimationMode.AnimateItemsAfterInitialize && _isInitialized ) )
                  currentItemModel._animateToNextPosition = true;
              }

              // stop the positioning animations if they are still running
              if( currentItemModel._itemChangeAnimationHelper != null )
              {
                currentItemModel._itemChangeAnimationHelper.Stop();
                currentItemModel._itemChangeAnimationHelper = null;
              }
            }
          }
        }
      }

      // Brings the visible records into collection order, matching the order the layout's
      // transforms come back in.
      if( _collectionChangeHelper.MoveOccured )
        _itemModelManager.ReorderVisibleItems( _collectionChangeHelper.RemainingItems );

      InvalidateLayout();
      // A new helper starts collecting from an empty set for the next round of changes.
      _collectionChangeHelper = new CollectionChangeHelper( _items );
      _itemsNeedSynch = false; // do this last

      OnChildrenSynchronized();
    }

    #region ISupportInitialize Members

    /// <summary>
    /// Until EndInit, additions are not marked new and removals are released without animation.
    /// </summary>
    public virtual void BeginInit()
    {
      _isInitialized = false;
    }

    /// <summary>
    /// Applies pending changes at once, still uninitialized, so they appear without animation; the
    /// helper is null when Items was never created.
    /// </summary>
    public virtual void EndInit()
    {
      if( _collectionChangeHelper != null )
        SynchronizeChildrenWithItems();

      _isInitialized = true;
    }

    #endregion ISupportInitialize Members

    #region Fields

    /// <summary>
    /// Default for the add, position-change and remove durations.
    /// </summary>
    protected static readonly Duration DefaultAnimationDuration = new Duration( TimeSpan.FromMilliseconds( 500 ) );

    private bool _childrenChangedBySelf; //true when we're changing the children of the modelvisual3d that contains us.
    private ContainedItemCollection _items;
    private bool _itemsHidden; //True when items are temporarily hidden.
    private bool _itemsNeedSynch; //True when items in ItemModelInfoManager aren't synchronized with the items collection.
    /// <summary>
    /// Starts true, so a container built in code without BeginInit animates changes from the start.
    /// </summary>
    private bool _isInitialized = true;

    /// <summary>
    /// Replaced in the constructor by a manager with its events wired.
    /// </summary>
    internal ItemModelInfoManager _itemModelManager = new ItemModelInfoManager();

    private Layout3D _layout;
    /// <summary>
    /// Set by InvalidateLayout and cleared after RefreshLayout runs in the rendering callback.
    /// </summary>
    private bool _layoutInvalid;
    private ModelVisual3D _layoutIndicatorsModel;

    private bool _renderHandlerAttached;
    /// <summary>
    /// Holds the changes gathered since the last synchronization; null until an items collection
    /// exists.
    /// </summary>
    private CollectionChangeHelper _collectionChangeHelper;

    #endregion Fields
  }
}
