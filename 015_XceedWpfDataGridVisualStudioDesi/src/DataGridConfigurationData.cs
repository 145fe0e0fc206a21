/*
 * Backs a designer dialog for a single grid control. Each option property is resolved in order
 * from a list of pending edits, then from a snapshot of the view as it stood in markup, then from
 * the designer model, and last from a hidden sample grid whose view and theme follow the pending
 * choices, which supplies defaults. While caching is on, which is the normal state, setters only
 * record edits in an ordered list and raise change notifications. CommitCache turns caching off
 * and replays that list through the same setters by reflection, so they write into the model. It
 * then carries settings over to a newly assigned view, saves column and surface edits, and turns
 * caching back on. The theme and view choice lists are built from built-in theme types plus theme
 * pack and 3D view assemblies found among the project's references, and 3D card layout presets are
 * applied from, or exported to, resource dictionaries holding a style.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using Xceed.Utils.Math;
using Xceed.Utils.Wpf;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Wpf.DataGrid.Views.Surfaces;
using ViewBase = Xceed.Wpf.DataGrid.Views.ViewBase;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  /// <summary>
  /// Design-time view model bound by the configuration UI. Each setter raises its own notification
  /// and also those of dependent Is...Unknown, Should... or flag properties, so derived values
  /// refresh with their source.
  /// </summary>
  public class DataGridConfigurationData : INotifyPropertyChanged
  {
    #region Fields

    /// <summary>
    /// Built-in themes offered for views that are not multi-surface; each is listed only if
    /// Theme.IsViewSupported accepts it for the current view.
    /// </summary>
    static Type[] s_systemThemes = new Type[] { typeof( ClassicSystemColorTheme ), 
                                                typeof( LunaNormalColorTheme ),
                                                typeof( LunaHomesteadTheme ),
                                                typeof( LunaMetallicTheme ),
                                                typeof( AeroNormalColorTheme ),
                                                typeof( RoyaleNormalColorTheme ),
                                                typeof( ZuneNormalColorTheme ),
                                                typeof( Windows7Theme ),
                                                typeof( Windows8Theme ) };

    /// <summary>
    /// Built-in themes offered instead when the view derives from MultiSurfaceViewBase, again
    /// filtered by Theme.IsViewSupported.
    /// </summary>
    static Type[] s_cardflowThemes = new Type[] { typeof( ChameleonTheme ), 
                                                  typeof( ElementalBlackTheme ),
                                                  typeof( ElementalBlueTheme ),
                                                  typeof( ElementalSilverTheme ) };

    /// <summary>
    /// Empty dictionary that serves as the key of the "Default" preset; ApplyCardflowView3DStyle
    /// recognizes it by reference and then only resets the 3D properties.
    /// </summary>
    static ResourceDictionary s_defaultValuesResourceDictionary = new ResourceDictionary();

    /// <summary>
    /// Choice lists shared by every instance. Each is built on the first read of its list property
    /// and reused afterwards, with the value as key and the label shown in the UI as the dictionary
    /// value.
    /// </summary>
    static Dictionary<ResourceDictionary, string> s_cardflowView3DPresetList = null;
    static Dictionary<ColumnStretchMode, string> s_columnStretchModeList    = null;
    static Dictionary<DashStyle, string> s_dashStyleList                    = null;
    static Dictionary<GridLocation, string> s_gridLocationList              = null;
    static Dictionary<InsertionMode, string> s_insertionModeList            = null;
    static Dictionary<NavigationBehavior, string> s_navigationBehaviorList  = null;
    static Dictionary<SelectionMode, string> s_selectionModeList            = null;
    static Dictionary<VerticalAlignment, string> s_verticalAlignmentList    = null;
    static Dictionary<HorizontalAlignment, string> s_horizontalAlignmentList = null;
    static Dictionary<TextTrimming, string> s_textTrimmingList              = null;
    static Dictionary<TextWrapping, string> s_textWrappingList              = null;
    static Dictionary<DataGridUpdateSourceTrigger, string> s_updateSourceTriggerList = null;

    /// <summary>
    /// Column items copied from the model on the first read of Columns; the UI edits them freely
    /// and SaveColumnsModifications writes them back on commit.
    /// </summary>
    ObservableCollection<ColumnItem> m_columns;
    /// <summary>
    /// Theme choices, each keyed by a Theme type with its display label as value; cleared and
    /// refilled in place whenever the view type changes.
    /// </summary>
    ObservableCollection<DictionaryEntry> m_themeItems;
    /// <summary>
    /// View choices, built once per instance by ViewItems.
    /// </summary>
    List<DictionaryEntry> m_viewItems;

    /// <summary>
    /// View type as read at construction; setting ViewType back to it removes the pending ViewType
    /// entry instead of caching it.
    /// </summary>
    Type m_initialViewType;
    /// <summary>
    /// Both warnings stay collapsed until UpdateThemeItems or ViewItems finds a theme pack or the
    /// 3D view assembly missing from the references.
    /// </summary>
    Visibility m_themePackWarningVisibility = Visibility.Collapsed;
    Visibility m_views3DWarningVisibility = Visibility.Collapsed;

    EditingContext m_editingContext;
    /// <summary>
    /// Model item of the edited grid; grid-level properties, Resources and Columns are read and
    /// written through it.
    /// </summary>
    ModelItem m_gridMI;
    SurfaceConfigurationsManager m_surfaceConfigurationsManager;
    ViewManager m_viewManager;

    /// <summary>
    /// True except while CommitCache runs. When true, setters only record edits; CommitCache sets
    /// it false during replay so the same setters write into the model.
    /// </summary>
    bool m_cacheActivated = true;
    /// <summary>
    /// Pending edits, holding one entry per property name in last-written order, except that a
    /// ViewType entry is kept first by InsertCacheValue.
    /// </summary>
    List<CacheEntry> m_cacheValueList = new List<CacheEntry>();
    /// <summary>
    /// Snapshot of view-related values set on the view in markup at construction, plus ThemeType,
    /// FilterRowLocation and InsertionRowLocation. Getters use it as a fallback, and CommitCache
    /// replays it onto a newly assigned view.
    /// </summary>
    List<CacheEntry> m_initialViewCacheValueList = new List<CacheEntry>();
    /// <summary>
    /// Snapshot of view properties set in markup that this class does not expose; CommitCache
    /// writes them directly onto the newly assigned view item.
    /// </summary>
    List<CacheEntry> m_initialViewItselfCacheValueList = new List<CacheEntry>();
    /// <summary>
    /// Raw field name of each extracted column at extraction time, keyed by the item instance, so a
    /// column renamed in the UI can still be matched to its model item.
    /// </summary>
    Dictionary<ColumnItem, object> m_originalColumnNames = new Dictionary<ColumnItem, object>();
    /// <summary>
    /// Hidden sample grid whose View and Theme follow the pending choices. Unset properties take
    /// their defaults from it, so the values shown match the selected view and theme.
    /// </summary>
    DataGridControl m_defaultValuesSourceDataGrid = new DataGridControl();

    #endregion

    #region Constructors

    /// <summary>
    /// Order matters here. The view manager must exist before the view type is read. The sample
    /// grid needs its view and theme before UpdateThemeItems and SetInitialViewValues run.
    /// m_initialViewType is captured before any edit can be cached.
    /// </summary>
    public DataGridConfigurationData( EditingContext editingContext, ModelItem gridModelItem )
    {
      m_editingContext = editingContext;
      m_gridMI = gridModelItem;
      m_viewManager = new ViewManager( editingContext, gridModelItem );

      m_surfaceConfigurationsManager = new SurfaceConfigurationsManager( this );

      // The cache is still empty here, so GetValidViewType reads the grid's View from the model or
      // the sample grid, falling back to the default view type.
      m_defaultValuesSourceDataGrid.View = ( UIViewBase )Activator.CreateInstance( GetValidViewType() );
      // A theme is instantiated only for a non-default theme; otherwise the fresh view keeps
      // whatever theme it starts with.
      if( GetValidThemeType() != ViewManager.DefaultThemeType )
        ( ( ViewBase )m_defaultValuesSourceDataGrid.View ).Theme = ( Theme )Activator.CreateInstance( GetValidThemeType() );

      m_initialViewType = this.ViewType;

      UpdateThemeItems();
      SetInitialViewValues();
    }

    #endregion

    #region AllowAutoFilter Property

    /// <summary>
    /// Grid-wide column manager option: the pending value when one is cached, otherwise whatever
    /// the view manager reports. A null result is what IsAllowAutoFilterUnknown reports as unknown.
    /// </summary>
    public Nullable<bool> AllowAutoFilter
    {
      get
      {
        // The dependency property default only seeds val; both branches below replace it with the
        // cached or the view manager value.
        object val = ColumnManagerRow.AllowAutoFilterProperty.DefaultMetadata.DefaultValue;
        if( !( m_cacheActivated && this.GetCacheValue( "AllowAutoFilter", ref val ) ) )
          val = m_viewManager.AllowAutoFilter;

        return ( Nullable<bool> )val;
      }
      set
      {
        // Comparing with the current value first means an equal value is neither cached nor
        // notified. During CommitCache the getter reads the model, so only real differences get
        // written.
        if( this.AllowAutoFilter != value )
        {
          // The cache key must equal the property name, because CommitCache replays each entry by
          // looking up a public property of that name.
          if( m_cacheActivated )
            this.AddCacheValue( "AllowAutoFilter", value );
          else
            m_viewManager.AllowAutoFilter = value;

          this.OnPropertyChanged( "AllowAutoFilter" );
          this.OnPropertyChanged( "IsAllowAutoFilterUnknown" );
        }
      }
    }

    public bool IsAllowAutoFilterUnknown
    {
      get
      {
        return ( ( this.AllowAutoFilter == null ) ? true : false );
      }
    }

    #endregion AllowAutoFilter Property

    #region AllowCardResize Property

    /// <summary>
    /// View-level option tagged for CardView. GetViewPropertyValue resolves it, and any result that
    /// is not a bool is reported as null, which means unknown.
    /// </summary>
    [ViewRelatedProperty( typeof( CardView ) )]
    public Nullable<bool> AllowCardResize
    {
      get
      {
        object value = this.GetViewPropertyValue( "AllowCardResize" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        // SetViewPropertyValue caches or writes the value and itself raises AllowCardResize and
        // IsAllowCardResizeUnknown, so no notification is needed here.
        if( this.AllowCardResize != value )
          this.SetViewPropertyValue( "AllowCardResize", value );
      }
    }

    public bool IsAllowCardResizeUnknown
    {
      get
      {
        return ( ( this.AllowCardResize == null ) ? true : false );
      }
    }

    #endregion AllowCardResize Property

    #region AllowColumnReorder Property

    /// <summary>
    /// Uses the cache key AllowColumnReorder with the same cache-then-view-manager precedence as
    /// AllowAutoFilter.
    /// </summary>
    public Nullable<bool> AllowColumnReorder
    {
      get
      {
        object val = ColumnManagerRow.AllowColumnReorderProperty.DefaultMetadata.DefaultValue;
        if( !( m_cacheActivated && this.GetCacheValue( "AllowColumnReorder", ref val ) ) )
          val = m_viewManager.AllowColumnReorder;

        return ( Nullable<bool> )val;
      }
      set
      {
        if( this.AllowColumnReorder != value )
        {
          if( m_cacheActivated )
            this.AddCacheValue( "AllowColumnReorder", value );
          else
            m_viewManager.AllowColumnReorder = value;

          this.OnPropertyChanged( "AllowColumnReorder" );
          this.OnPropertyChanged( "IsAllowColumnReorderUnknown" );
        }
      }
    }

    public bool IsAllowColumnReorderUnknown
    {
      get
      {
        return ( ( this.AllowColumnReorder == null ) ? true : false );
      }
    }

    #endregion AllowColumnReorder Property

    #region AllowColumnResize Property

    /// <summary>
    /// Uses the cache key AllowColumnResize with the same cache-then-view-manager precedence.
    /// </summary>
    public Nullable<bool> AllowColumnResize
    {
      get
      {
        object val = ColumnManagerRow.AllowColumnResizeProperty.DefaultMetadata.DefaultValue;
        if( !( m_cacheActivated && this.GetCacheValue( "AllowColumnResize", ref val ) ) )
          val = m_viewManager.AllowColumnResize;

        return ( Nullable<bool> )val;
      }
      set
      {
        if( this.AllowColumnResize != value )
        {
          if( m_cacheActivated )
            this.AddCacheValue( "AllowColumnResize", value );
          else
            m_viewManager.AllowColumnResize = value;

          this.OnPropertyChanged( "AllowColumnResize" );
          this.OnPropertyChanged( "IsAllowColumnResizeUnknown" );
        }
      }
    }

    public bool IsAllowColumnResizeUnknown
    {
      get
      {
        return ( ( this.AllowColumnResize == null ) ? true : false );
      }
    }

    #endregion AllowColumnResize Property

    #region AllowFlipping Property

    /// <summary>
    /// Tagged for CardflowView3D. ResetCardflowView3DProperties, ApplyCardflowView3DStyle and
    /// ExportCardflowView3DStyle reach it by reflection through its name, which must match a
    /// CardflowView3D property and its ...Property field.
    /// </summary>
    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<bool> IsCardFlippingEnabled
    {
      get
      {
        object value = this.GetViewPropertyValue( "IsCardFlippingEnabled" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.IsCardFlippingEnabled != value )
          this.SetViewPropertyValue( "IsCardFlippingEnabled", value );
      }
    }

    /// <summary>
    /// The name follows the "Is" + property + "Unknown" pattern that SetViewPropertyValue builds
    /// for its notification, hence the doubled Is.
    /// </summary>
    public bool IsIsCardFlippingEnabledUnknown
    {
      get
      {
        return ( ( this.IsCardFlippingEnabled == null ) ? true : false );
      }
    }

    #endregion AllowFlipping Property

    #region AllowGroupingModification Property

    /// <summary>
    /// The fallback default depends on the view family: card views take GroupByControl's default,
    /// all others HierarchicalGroupByControl's.
    /// </summary>
    public Nullable<bool> AllowGroupingModification
    {
      get
      {
        object val = null;
        if( this.IsCardView )
          val = GroupByControl.AllowGroupingModificationProperty.DefaultMetadata.DefaultValue;
        else
          val = HierarchicalGroupByControl.AllowGroupingModificationProperty.DefaultMetadata.DefaultValue;

        if( !( m_cacheActivated && this.GetCacheValue( "AllowGroupingModification", ref val ) ) )
        {
          bool? nullableAllowGroupingModification;
          // The view manager reports through its return value whether it found a setting; when it
          // returns false, the control default chosen above stands.
          if( m_viewManager.GetAllowGroupingModification( out nullableAllowGroupingModification ) )
            val = nullableAllowGroupingModification;
        }

        return ( Nullable<bool> )val;
      }
      set
      {
        if( this.AllowGroupingModification != value )
        {
          if( m_cacheActivated )
            this.AddCacheValue( "AllowGroupingModification", value );
          else
            m_viewManager.SetAllowGroupingModification( value.GetValueOrDefault() );

          this.OnPropertyChanged( "AllowGroupingModification" );
          this.OnPropertyChanged( "IsAllowGroupingModificationUnknown" );
        }
      }
    }

    public bool IsAllowGroupingModificationUnknown
    {
      get
      {
        return ( ( this.AllowGroupingModification == null ) ? true : false );
      }
    }

    #endregion AllowGroupingModification Property

    #region AllowGroupSort Property

    /// <summary>
    /// Same layout as AllowGroupingModification, for the group-by control's sort option: the
    /// family-specific default is used unless the cache or the view manager supplies a value.
    /// </summary>
    public Nullable<bool> AllowGroupSort
    {
      get
      {
        object val = null;
        if( this.IsCardView )
          val = GroupByControl.AllowSortProperty.DefaultMetadata.DefaultValue;
        else
          val = HierarchicalGroupByControl.AllowSortProperty.DefaultMetadata.DefaultValue;

        if( !( m_cacheActivated && this.GetCacheValue( "AllowGroupSort", ref val ) ) )
        {
          bool? nullableAllowGroupSort;
          if( m_viewManager.GetAllowGroupSort( out nullableAllowGroupSort ) )
            val = nullableAllowGroupSort;
        }

        return ( Nullable<bool> )val;
      }
      set
      {
        if( this.AllowGroupSort != value )
        {
          if( m_cacheActivated )
            this.AddCacheValue( "AllowGroupSort", value );
          else
            m_viewManager.SetAllowGroupSort( value.GetValueOrDefault() );

          this.OnPropertyChanged( "AllowGroupSort" );
          this.OnPropertyChanged( "IsAllowGroupSortUnknown" );
        }
      }
    }

    public bool IsAllowGroupSortUnknown
    {
      get
      {
        return ( ( this.AllowGroupSort == null ) ? true : false );
      }
    }

    #endregion AllowGroupSort Property

    #region AllowSort Property

    public Nullable<bool> AllowSort
    {
      get
      {
        object val = ColumnManagerRow.AllowSortProperty.DefaultMetadata.DefaultValue;
        if( !( m_cacheActivated && this.GetCacheValue( "AllowSort", ref val ) ) )
          val = m_viewManager.AllowSort;

        return ( Nullable<bool> )val;
      }
      set
      {
        if( this.AllowSort != value )
        {
          if( m_cacheActivated )
            this.AddCacheValue( "AllowSort", value );
          else
            m_viewManager.AllowSort = value;

          this.OnPropertyChanged( "AllowSort" );
          this.OnPropertyChanged( "IsAllowSortUnknown" );
        }
      }
    }

    public bool IsAllowSortUnknown
    {
      get
      {
        return ( ( this.AllowSort == null ) ? true : false );
      }
    }

    #endregion AllowSort Property

    #region InsertionMode Property

    /// <summary>
    /// The pending value, else the view manager's. InsertionRowLocation's setter also resets this
    /// to Default when the insertion row is removed.
    /// </summary>
    public Nullable<InsertionMode> InsertionMode
    {
      get
      {
        object val = InsertionRow.InsertionModeProperty.DefaultMetadata.DefaultValue;
        if( !( m_cacheActivated && this.GetCacheValue( "InsertionMode", ref val ) ) )
        {
          val = m_viewManager.InsertionMode;
        }

        return ( Nullable<InsertionMode> )val;
      }
      set
      {
        if( this.InsertionMode != value )
        {
          if( m_cacheActivated )
          {
            this.AddCacheValue( "InsertionMode", value );
          }
          else
          {
            m_viewManager.InsertionMode = value;
          }

          this.OnPropertyChanged( "InsertionMode" );
          this.OnPropertyChanged( "IsInsertionModeUnknown" );
        }
      }
    }

    public bool IsInsertionModeUnknown
    {
      get
      {
        return ( ( this.InsertionMode == null ) ? true : false );
      }
    }

    /// <summary>
    /// False only when the insertion row location is None; InsertionRowLocation's setter raises
    /// this notification after each change.
    /// </summary>
    public bool ShouldEnableInsertionMode
    {
      get
      {
        return ( this.InsertionRowLocation == GridLocation.None ) ? false : true;
      }
    }

    #endregion InsertionMode Property

    #region CameraLooksAtOriginOnX Property

    /// <summary>
    /// One of the CardflowView3D camera options. Like the rest of that group, it only goes through
    /// GetViewPropertyValue and SetViewPropertyValue, so it is cached, reset, applied and exported
    /// with the 3D presets.
    /// </summary>
    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<bool> CameraLooksAtOriginOnX
    {
      get
      {
        object value = this.GetViewPropertyValue( "CameraLooksAtOriginOnX" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.CameraLooksAtOriginOnX != value )
          this.SetViewPropertyValue( "CameraLooksAtOriginOnX", value );
      }
    }

    public bool IsCameraLooksAtOriginOnXUnknown
    {
      get
      {
        return ( ( this.CameraLooksAtOriginOnX == null ) ? true : false );
      }
    }

    #endregion CameraLooksAtOriginOnX Property

    #region CameraLooksAtOriginOnY Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<bool> CameraLooksAtOriginOnY
    {
      get
      {
        object value = this.GetViewPropertyValue( "CameraLooksAtOriginOnY" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.CameraLooksAtOriginOnY != value )
          this.SetViewPropertyValue( "CameraLooksAtOriginOnY", value );
      }
    }

    public bool IsCameraLooksAtOriginOnYUnknown
    {
      get
      {
        return ( ( this.CameraLooksAtOriginOnY == null ) ? true : false );
      }
    }

    #endregion CameraLooksAtOriginOnY Property

    #region CameraRevolutionXAngle Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> CameraRevolutionXAngle
    {
      get
      {
        object value = this.GetViewPropertyValue( "CameraRevolutionXAngle" );
        // The is-double test also rejects boxed ints or any other numeric type, so those read as
        // null, which means unknown.
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.CameraRevolutionXAngle != value )
          this.SetViewPropertyValue( "CameraRevolutionXAngle", value );
      }
    }

    public bool IsCameraRevolutionXAngleUnknown
    {
      get
      {
        return ( ( this.CameraRevolutionXAngle == null ) ? true : false );
      }
    }

    #endregion CameraRevolutionXAngle Property

    #region CameraRevolutionYAngle Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> CameraRevolutionYAngle
    {
      get
      {
        object value = this.GetViewPropertyValue( "CameraRevolutionYAngle" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.CameraRevolutionYAngle != value )
          this.SetViewPropertyValue( "CameraRevolutionYAngle", value );
      }
    }

    public bool IsCameraRevolutionYAngleUnknown
    {
      get
      {
        return ( ( this.CameraRevolutionYAngle == null ) ? true : false );
      }
    }

    #endregion CameraRevolutionYAngle Property

    #region CameraXOffset Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> CameraXOffset
    {
      get
      {
        object value = this.GetViewPropertyValue( "CameraXOffset" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.CameraXOffset != value )
          this.SetViewPropertyValue( "CameraXOffset", value );
      }
    }

    public bool IsCameraXOffsetUnknown
    {
      get
      {
        return ( ( this.CameraXOffset == null ) ? true : false );
      }
    }

    #endregion CameraXOffset Property

    #region CameraYOffset Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> CameraYOffset
    {
      get
      {
        object value = this.GetViewPropertyValue( "CameraYOffset" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.CameraYOffset != value )
          this.SetViewPropertyValue( "CameraYOffset", value );
      }
    }

    public bool IsCameraYOffsetUnknown
    {
      get
      {
        return ( ( this.CameraYOffset == null ) ? true : false );
      }
    }

    #endregion CameraYOffset Property

    #region CameraZOffset Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> CameraZOffset
    {
      get
      {
        object value = this.GetViewPropertyValue( "CameraZOffset" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.CameraZOffset != value )
          this.SetViewPropertyValue( "CameraZOffset", value );
      }
    }

    public bool IsCameraZOffsetUnknown
    {
      get
      {
        return ( ( this.CameraZOffset == null ) ? true : false );
      }
    }

    #endregion CameraZOffset Property

    #region CardHeightToViewportRatio Property

    /// <summary>
    /// Another CardflowView3D-tagged double. Its name also has to match
    /// CardHeightToViewportRatioProperty on CardflowView3D for the export to emit it.
    /// </summary>
    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> CardHeightToViewportRatio
    {
      get
      {
        object value = this.GetViewPropertyValue( "CardHeightToViewportRatio" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.CardHeightToViewportRatio != value )
          this.SetViewPropertyValue( "CardHeightToViewportRatio", value );
      }
    }

    public bool IsCardHeightToViewportRatioUnknown
    {
      get
      {
        return ( ( this.CardHeightToViewportRatio == null ) ? true : false );
      }
    }

    #endregion CardHeightToViewportRatio Property

    #region CardTitleBackground Property

    /// <summary>
    /// Returns null both when no brush is set and when the stored value is not a Brush;
    /// IsCardTitleBackgroundUnknown tells these two cases apart.
    /// </summary>
    [ViewRelatedProperty( typeof( CardView ) )]
    public Brush CardTitleBackground
    {
      get
      {
        return this.GetViewPropertyValue( "CardTitleBackground" ) as Brush;
      }
      set
      {
        // Brushes are compared with the utility's Media.Equals rather than !=, and only a
        // difference is written.
        if( !Xceed.Utils.Wpf.Media.Equals( this.CardTitleBackground, value ) )
          this.SetViewPropertyValue( "CardTitleBackground", value );
      }
    }

    /// <summary>
    /// Unknown only for a non-null value that is not a Brush; a missing brush is a known null.
    /// </summary>
    public bool IsCardTitleBackgroundUnknown
    {
      get
      {
        object val = this.GetViewPropertyValue( "CardTitleBackground" );
        return ( ( ( val != null ) && !( val is Brush ) ) ? true : false );
      }
    }

    #endregion CardTitleBackground Property

    #region CardTitleForeground Property

    [ViewRelatedProperty( typeof( CardView ) )]
    public Brush CardTitleForeground
    {
      get
      {
        return this.GetViewPropertyValue( "CardTitleForeground" ) as Brush;
      }
      set
      {
        if( !Xceed.Utils.Wpf.Media.Equals( this.CardTitleForeground, value ) )
          this.SetViewPropertyValue( "CardTitleForeground", value );
      }
    }

    public bool IsCardTitleForegroundUnknown
    {
      get
      {
        object val = this.GetViewPropertyValue( "CardTitleForeground" );
        return ( ( ( val != null ) && !( val is Brush ) ) ? true : false );
      }
    }

    #endregion CardTitleForeground Property

    #region CardWidth Property

    [ViewRelatedProperty( typeof( CardView ), true )]
    public Nullable<double> CardWidth
    {
      get
      {
        object value = this.GetViewPropertyValue( "CardWidth" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.CardWidth != value )
          this.SetViewPropertyValue( "CardWidth", value );
      }
    }

    public bool IsCardWidthUnknown
    {
      get
      {
        return ( ( this.CardWidth == null ) ? true : false );
      }
    }

    #endregion CardWidth Property

    #region CellEditorDisplayConditions Property

    /// <summary>
    /// Flags value read through GetDataGridControlPropertyValue. Anything not of this enum type
    /// reads as None, so the setter also writes while the value is unknown; otherwise assigning
    /// None over an unknown value would be skipped.
    /// </summary>
    public CellEditorDisplayConditions CellEditorDisplayConditions
    {
      get
      {
        object value = this.GetDataGridControlPropertyValue( DataGridControl.CellEditorDisplayConditionsProperty );
        if( !( value is CellEditorDisplayConditions ) )
          value = CellEditorDisplayConditions.None;

        return ( CellEditorDisplayConditions )value;
      }
      set
      {
        if( this.IsCellEditorDisplayConditionsUnknown || ( this.CellEditorDisplayConditions != value ) )
        {
          this.SetDataGridControlPropertyValue( "CellEditorDisplayConditions", value );

          // The six CEDC flag properties are derived from this value, so each is notified here;
          // SetDataGridControlPropertyValue already raised CellEditorDisplayConditions and its
          // unknown flag.
          this.OnPropertyChanged( "CEDCRowIsBeingEdited" );
          this.OnPropertyChanged( "CEDCMouseOverCell" );
          this.OnPropertyChanged( "CEDCMouseOverRow" );
          this.OnPropertyChanged( "CEDCRowIsCurrent" );
          this.OnPropertyChanged( "CEDCCellIsCurrent" );
          this.OnPropertyChanged( "CEDCAlways" );
          this.OnPropertyChanged( "IsCellEditorDisplayConditionsUnknown" );
        }
      }
    }

    public bool IsCellEditorDisplayConditionsUnknown
    {
      get
      {
        // The as-cast to the nullable enum yields null for any stored value of another type, which
        // is what makes the whole value unknown.
        return ( this.GetDataGridControlPropertyValue( DataGridControl.CellEditorDisplayConditionsProperty ) as CellEditorDisplayConditions? == null ? true : false );
      }
    }

    #endregion CellEditorDisplayConditions Property

    #region CEDCRowIsBeingEdited Property

    /// <summary>
    /// Tri-state view of one flag: null while the whole value is unknown, otherwise whether the
    /// RowIsBeingEdited bit is set. Example: a stored value of None makes every CEDC property
    /// false.
    /// </summary>
    public Nullable<bool> CEDCRowIsBeingEdited
    {
      get
      {
        if( !this.IsCellEditorDisplayConditionsUnknown )
          return ( ( this.CellEditorDisplayConditions & CellEditorDisplayConditions.RowIsBeingEdited ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        // This is a read-modify-write through CellEditorDisplayConditions, so only this bit
        // changes and the whole value is cached or written at once. Value is read directly, so the
        // argument must not be null.
        if( value.Value == true )
          this.CellEditorDisplayConditions |= CellEditorDisplayConditions.RowIsBeingEdited;
        else
          this.CellEditorDisplayConditions &= ~CellEditorDisplayConditions.RowIsBeingEdited;
      }
    }

    #endregion CEDCRowIsBeingEdited Property

    #region CEDCMouseOverCell Property

    public Nullable<bool> CEDCMouseOverCell
    {
      get
      {
        if( !this.IsCellEditorDisplayConditionsUnknown )
          return ( ( this.CellEditorDisplayConditions & CellEditorDisplayConditions.MouseOverCell ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        if( value.Value == true )
          this.CellEditorDisplayConditions |= CellEditorDisplayConditions.MouseOverCell;
        else
          this.CellEditorDisplayConditions &= ~CellEditorDisplayConditions.MouseOverCell;
      }
    }

    #endregion CEDCMouseOverCell Property

    #region CEDCMouseOverRow Property

    public Nullable<bool> CEDCMouseOverRow
    {
      get
      {
        if( !this.IsCellEditorDisplayConditionsUnknown )
          return ( ( this.CellEditorDisplayConditions & CellEditorDisplayConditions.MouseOverRow ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        if( value.Value == true )
          this.CellEditorDisplayConditions |= CellEditorDisplayConditions.MouseOverRow;
        else
          this.CellEditorDisplayConditions &= ~CellEditorDisplayConditions.MouseOverRow;
      }
    }

    #endregion CEDCMouseOverRow Property

    #region CEDCRowIsCurrent Property

    public Nullable<bool> CEDCRowIsCurrent
    {
      get
      {
        if( !this.IsCellEditorDisplayConditionsUnknown )
          return ( ( this.CellEditorDisplayConditions & CellEditorDisplayConditions.RowIsCurrent ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        if( value.Value == true )
          this.CellEditorDisplayConditions |= CellEditorDisplayConditions.RowIsCurrent;
        else
          this.CellEditorDisplayConditions &= ~CellEditorDisplayConditions.RowIsCurrent;
      }
    }

    #endregion CEDCRowIsCurrent Property

    #region CEDCCellIsCurrent Property

    public Nullable<bool> CEDCCellIsCurrent
    {
      get
      {
        if( !this.IsCellEditorDisplayConditionsUnknown )
          return ( ( this.CellEditorDisplayConditions & CellEditorDisplayConditions.CellIsCurrent ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        if( value.Value == true )
          this.CellEditorDisplayConditions |= CellEditorDisplayConditions.CellIsCurrent;
        else
          this.CellEditorDisplayConditions &= ~CellEditorDisplayConditions.CellIsCurrent;
      }
    }

    #endregion CEDCCellIsCurrent Property

    #region CEDCAlways Property

    /// <summary>
    /// The Always flag is tested with the same mask, so it reads true whenever the Always bits are
    /// present in the stored value.
    /// </summary>
    public Nullable<bool> CEDCAlways
    {
      get
      {
        if( !this.IsCellEditorDisplayConditionsUnknown )
          return ( ( this.CellEditorDisplayConditions & CellEditorDisplayConditions.Always ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        if( value.Value == true )
          this.CellEditorDisplayConditions |= CellEditorDisplayConditions.Always;
        else
          this.CellEditorDisplayConditions &= ~CellEditorDisplayConditions.Always;
      }
    }

    #endregion CEDCAlways Property

    #region CenterCardXAngle Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> CenterCardXAngle
    {
      get
      {
        object value = this.GetViewPropertyValue( "CenterCardXAngle" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.CenterCardXAngle != value )
          this.SetViewPropertyValue( "CenterCardXAngle", value );
      }
    }

    public bool IsCenterCardXAngleUnknown
    {
      get
      {
        return ( ( this.CenterCardXAngle == null ) ? true : false );
      }
    }

    #endregion CenterCardXAngle Property

    #region CenterCardYAngle Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> CenterCardYAngle
    {
      get
      {
        object value = this.GetViewPropertyValue( "CenterCardYAngle" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.CenterCardYAngle != value )
          this.SetViewPropertyValue( "CenterCardYAngle", value );
      }
    }

    public bool IsCenterCardYAngleUnknown
    {
      get
      {
        return ( ( this.CenterCardYAngle == null ) ? true : false );
      }
    }

    #endregion CenterCardYAngle Property

    #region ChameleonVisibility Property

    /// <summary>
    /// Shows the Chameleon-only controls. It has no notification of its own and is refreshed by
    /// InvokeAllPropertyChanged after a cached theme change.
    /// </summary>
    public Visibility ChameleonVisibility
    {
      get
      {
        if( this.IsChameleonTheme )
          return Visibility.Visible;

        return Visibility.Collapsed;
      }
    }

    #endregion ChameleonVisibility Property

    #region ColumnManagerRowLocation Property

    public GridLocation ColumnManagerRowLocation
    {
      get
      {
        // FixedHeaders only seeds val; the view manager's value replaces it whenever nothing is
        // cached.
        object val = GridLocation.FixedHeaders;
        if( !( m_cacheActivated && this.GetCacheValue( "ColumnManagerRowLocation", ref val ) ) )
          val = m_viewManager.GetColumnManagerRowLocation();

        return ( GridLocation )val;
      }
      set
      {
        if( this.ColumnManagerRowLocation != value )
        {
          if( m_cacheActivated )
            this.AddCacheValue( "ColumnManagerRowLocation", value );
          else
            m_viewManager.SetColumnManagerRowLocation( value );

          this.OnPropertyChanged( "ColumnManagerRowLocation" );
          // HasColumnManagerRow is derived from this location, so it is notified too.
          this.OnPropertyChanged( "HasColumnManagerRow" );
        }
      }
    }

    #endregion ColumnManagerRowLocation Property

    #region Columns Property

    public ObservableCollection<ColumnItem> Columns
    {
      get
      {
        // Extraction runs lazily. If the grid's Columns property has no collection, m_columns
        // stays null, this returns null, and extraction is retried on the next read.
        if( m_columns == null )
          this.ExtractColumns();

        return m_columns;
      }
    }

    #endregion Columns Property

    #region ColumnStretchMinWidth Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<double> ColumnStretchMinWidth
    {
      get
      {
        object value = this.GetViewPropertyValue( "ColumnStretchMinWidth" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.ColumnStretchMinWidth != value )
          this.SetViewPropertyValue( "ColumnStretchMinWidth", value );
      }
    }

    public bool IsColumnStretchMinWidthUnknown
    {
      get
      {
        return ( ( this.ColumnStretchMinWidth == null ) ? true : false );
      }
    }

    /// <summary>
    /// Disabled when the stretch mode is unknown or None; ColumnStretchMode's setter raises this
    /// notification.
    /// </summary>
    public bool ShouldEnableColumnStretchMinWidth
    {
      get
      {
        if( this.ColumnStretchMode == null )
          return false;

        return ( this.ColumnStretchMode == Xceed.Wpf.DataGrid.Views.ColumnStretchMode.None ) ? false : true;
      }
    }

    #endregion ColumnStretchMinWidth Property

    #region ColumnStretchMode Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<ColumnStretchMode> ColumnStretchMode
    {
      get
      {
        object value = this.GetViewPropertyValue( "ColumnStretchMode" );
        if( !( value is ColumnStretchMode ) )
          value = null;

        return ( Nullable<ColumnStretchMode> )value;
      }
      set
      {
        if( this.ColumnStretchMode != value )
        {
          this.SetViewPropertyValue( "ColumnStretchMode", value );
          // The minimum width only applies to stretching modes, so its enabled state is refreshed
          // with every mode change.
          this.OnPropertyChanged( "ShouldEnableColumnStretchMinWidth" );
        }
      }
    }

    public bool IsColumnStretchModeUnknown
    {
      get
      {
        return ( ( this.ColumnStretchMode == null ) ? true : false );
      }
    }

    #endregion ColumnStretchMode Property

    #region EditingContext Property

    public EditingContext EditingContext
    {
      get
      {
        return m_editingContext;
      }
    }

    #endregion EditingContext Property

    #region EditTriggers Property

    /// <summary>
    /// Same unknown-aware flags pattern as CellEditorDisplayConditions: an unknown value reads as
    /// None, and the setter writes even when the target is None so an unknown value can be
    /// replaced.
    /// </summary>
    public EditTriggers EditTriggers
    {
      get
      {
        object value = this.GetDataGridControlPropertyValue( DataGridControl.EditTriggersProperty );
        if( !( value is EditTriggers ) )
          value = EditTriggers.None;

        return ( EditTriggers )value;
      }
      set
      {
        if( this.IsEditTriggersUnknown || ( this.EditTriggers != value ) )
        {
          this.SetDataGridControlPropertyValue( "EditTriggers", value );

          // The six ET flag properties are derived from this value and are refreshed together.
          this.OnPropertyChanged( "ETBeginEditCommand" );
          this.OnPropertyChanged( "ETClickOnCurrentCell" );
          this.OnPropertyChanged( "ETSingleClick" );
          this.OnPropertyChanged( "ETCellIsCurrent" );
          this.OnPropertyChanged( "ETActivationGesture" );
          this.OnPropertyChanged( "ETRowIsCurrent" );
          this.OnPropertyChanged( "IsEditTriggersUnknown" );
        }
      }
    }

    public bool IsEditTriggersUnknown
    {
      get
      {
        return ( this.GetDataGridControlPropertyValue( DataGridControl.EditTriggersProperty ) as EditTriggers? == null ? true : false );
      }
    }

    #endregion EditTriggers Property

    #region ETBeginEditCommand Property

    /// <summary>
    /// Null while EditTriggers is unknown; otherwise tests only the BeginEditCommand bits with a
    /// mask, so other triggers don't affect the result.
    /// </summary>
    public Nullable<bool> ETBeginEditCommand
    {
      get
      {
        if( !this.IsEditTriggersUnknown )
          return ( ( this.EditTriggers & EditTriggers.BeginEditCommand ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        // Sets or clears this bit through EditTriggers, which caches the whole flags value and
        // notifies every ET property. The argument must not be null.
        if( value.Value == true )
          this.EditTriggers |= EditTriggers.BeginEditCommand;
        else
          this.EditTriggers &= ~EditTriggers.BeginEditCommand;
      }
    }

    #endregion ETBeginEditCommand Property

    #region ETClickOnCurrentCell Property

    public Nullable<bool> ETClickOnCurrentCell
    {
      get
      {
        if( !this.IsEditTriggersUnknown )
          return ( ( this.EditTriggers & EditTriggers.ClickOnCurrentCell ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        if( value.Value == true )
          this.EditTriggers |= EditTriggers.ClickOnCurrentCell;
        else
          this.EditTriggers &= ~EditTriggers.ClickOnCurrentCell;
      }
    }

    #endregion ETClickOnCurrentCell Property

    #region ETSingleClick Property

    public Nullable<bool> ETSingleClick
    {
      get
      {
        if( !this.IsEditTriggersUnknown )
          return ( ( this.EditTriggers & EditTriggers.SingleClick ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        if( value.Value == true )
          this.EditTriggers |= EditTriggers.SingleClick;
        else
          this.EditTriggers &= ~EditTriggers.SingleClick;
      }
    }

    #endregion ETSingleClick Property

    #region ETCellIsCurrent Property

    public Nullable<bool> ETCellIsCurrent
    {
      get
      {
        if( !this.IsEditTriggersUnknown )
          return ( ( this.EditTriggers & EditTriggers.CellIsCurrent ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        if( value.Value == true )
          this.EditTriggers |= EditTriggers.CellIsCurrent;
        else
          this.EditTriggers &= ~EditTriggers.CellIsCurrent;
      }
    }

    #endregion ETCellIsCurrent Property

    #region ETActivationGesture Property

    public Nullable<bool> ETActivationGesture
    {
      get
      {
        if( !this.IsEditTriggersUnknown )
          return ( ( this.EditTriggers & EditTriggers.ActivationGesture ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        if( value.Value == true )
          this.EditTriggers |= EditTriggers.ActivationGesture;
        else
          this.EditTriggers &= ~EditTriggers.ActivationGesture;
      }
    }

    #endregion ETActivationGesture Property

    #region ETRowIsCurrent Property

    public Nullable<bool> ETRowIsCurrent
    {
      get
      {
        if( !this.IsEditTriggersUnknown )
          return ( ( this.EditTriggers & EditTriggers.RowIsCurrent ) > 0 ) ? true : false;

        return null;
      }
      set
      {
        if( value.Value == true )
          this.EditTriggers |= EditTriggers.RowIsCurrent;
        else
          this.EditTriggers &= ~EditTriggers.RowIsCurrent;
      }
    }

    #endregion ETRowIsCurrent Property

    #region FieldOfView Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> FieldOfView
    {
      get
      {
        object value = this.GetViewPropertyValue( "FieldOfView" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.FieldOfView != value )
          this.SetViewPropertyValue( "FieldOfView", value );
      }
    }

    public bool IsFieldOfViewUnknown
    {
      get
      {
        return ( ( this.FieldOfView == null ) ? true : false );
      }
    }

    #endregion FieldOfView Property

    #region FilterRowLocation Property

    /// <summary>
    /// Tagged as view-related without a view type. SetInitialViewValues therefore tries it by name
    /// on the view, and also records it explicitly from the view manager.
    /// </summary>
    [ViewRelatedProperty]
    public GridLocation FilterRowLocation
    {
      get
      {
        object val = GridLocation.None;
        // Precedence is the cached value, then the initial-view snapshot, then the view manager.
        // The snapshot lookup is not gated on m_cacheActivated, so during CommitCache the getter
        // still reports the snapshot value.
        if( !( m_cacheActivated && this.GetCacheValue( "FilterRowLocation", ref val ) ) )
        {
          if( !this.GetInitialViewValue( "FilterRowLocation", ref val ) )
          {
            val = m_viewManager.GetFilterRowLocation();
          }
        }

        return ( GridLocation )val;
      }
      set
      {
        if( this.FilterRowLocation != value )
        {
          if( m_cacheActivated )
            this.AddCacheValue( "FilterRowLocation", value );
          else
            m_viewManager.SetFilterRowLocation( value );

          this.OnPropertyChanged( "FilterRowLocation" );
        }
      }
    }

    #endregion FilterRowLocation Property

    #region FixedColumnCount Property

    /// <summary>
    /// Int-valued: a stored double or any other type reports as unknown.
    /// </summary>
    [ViewRelatedProperty( typeof( TableView ), true )]
    public Nullable<int> FixedColumnCount
    {
      get
      {
        object value = this.GetViewPropertyValue( "FixedColumnCount" );
        if( !( value is int ) )
          value = null;

        return ( Nullable<int> )value;
      }
      set
      {
        if( this.FixedColumnCount != value )
          this.SetViewPropertyValue( "FixedColumnCount", value );
      }
    }

    public bool IsFixedColumnCountUnknown
    {
      get
      {
        return ( ( this.FixedColumnCount == null ) ? true : false );
      }
    }

    #endregion FixedColumnCount Property

    #region FixedColumnSplitterWidth Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<double> FixedColumnSplitterWidth
    {
      get
      {
        object value = this.GetViewPropertyValue( "FixedColumnSplitterWidth" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.FixedColumnSplitterWidth != value )
          this.SetViewPropertyValue( "FixedColumnSplitterWidth", value );
      }
    }

    public bool IsFixedColumnSplitterWidthUnknown
    {
      get
      {
        return ( ( this.FixedColumnSplitterWidth == null ) ? true : false );
      }
    }

    #endregion FixedColumnSplitterWidth Property

    #region GradientDarkColor Property

    /// <summary>
    /// Only read for the Chameleon theme. For any other theme the getter returns null without
    /// touching the model, which also makes it unknown.
    /// </summary>
    [ThemeRelatedProperty( typeof( CardflowView3D ), typeof( ChameleonTheme ) )]
    public Nullable<Color> GradientDarkColor
    {
      get
      {
        object value = null;
        if( this.IsChameleonTheme )
        {
          // GetThemePropertyValue keys the cache by the dependency property's name, which matches
          // this property's name, so cached edits and the CommitCache replay line up.
          value = this.GetThemePropertyValue( ChameleonTheme.GradientDarkColorProperty );
          if( !( value is Color ) )
            value = null;
        }

        return ( Nullable<Color> )value;
      }
      set
      {
        var currentValue = this.GradientDarkColor;
        var newValue = value;
        // Writes when the color is unknown, when exactly one side is null, or when both have
        // values that differ.
        if( this.IsGradientDarkColorUnknown ||
            currentValue.HasValue != newValue.HasValue ||
            ( currentValue.HasValue && currentValue.GetValueOrDefault() != newValue.GetValueOrDefault() ) )
        {
          // SetThemePropertyValue raises this property's notification and its unknown flag.
          this.SetThemePropertyValue( "GradientDarkColor", value );
        }
      }
    }

    public bool IsGradientDarkColorUnknown
    {
      get
      {
        return ( ( this.GradientDarkColor == null ) ? true : false );
      }
    }

    #endregion GradientDarkColor Property

    #region GradientLightColor Property

    /// <summary>
    /// Twin of GradientDarkColor for the light end of the Chameleon gradient, with the same null
    /// rule for other themes.
    /// </summary>
    [ThemeRelatedProperty( typeof( CardflowView3D ), typeof( ChameleonTheme ) )]
    public Nullable<Color> GradientLightColor
    {
      get
      {
        object value = null;
        if( this.IsChameleonTheme )
        {
          value = this.GetThemePropertyValue( ChameleonTheme.GradientLightColorProperty );
          if( !( value is Color ) )
            value = null;
        }

        return ( Nullable<Color> )value;
      }
      set
      {
        var currentValue = this.GradientLightColor;
        var newValue = value;
        if( this.IsGradientLightColorUnknown ||
            currentValue.HasValue != newValue.HasValue ||
            ( currentValue.HasValue && currentValue.GetValueOrDefault() != newValue.GetValueOrDefault() ) )
        {
          this.SetThemePropertyValue( "GradientLightColor", value );
        }
      }
    }

    public bool IsGradientLightColorUnknown
    {
      get
      {
        return ( ( this.GradientLightColor == null ) ? true : false );
      }
    }

    #endregion GradientLightColor Property

    #region GroupByControlLocation Property

    public GridLocation GroupByControlLocation
    {
      get
      {
        object val = GridLocation.FixedHeaders;
        if( !( m_cacheActivated && this.GetCacheValue( "GroupByControlLocation", ref val ) ) )
          val = m_viewManager.GetGroupByControlLocation();

        return ( GridLocation )val;
      }
      set
      {
        if( this.GroupByControlLocation != value )
        {
          if( m_cacheActivated )
            this.AddCacheValue( "GroupByControlLocation", value );
          else
            m_viewManager.SetGroupByControlLocation( value );

          // HasGroupByControl and ShouldEnableNoGroupContent both depend on this location, so they
          // are notified as well.
          this.OnPropertyChanged( "GroupByControlLocation" );
          this.OnPropertyChanged( "HasGroupByControl" );
          this.OnPropertyChanged( "ShouldEnableNoGroupContent" );
        }
      }
    }

    #endregion GroupByControlLocation Property

    #region GroupLevelIndicatorWidth Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<double> GroupLevelIndicatorWidth
    {
      get
      {
        object value = this.GetViewPropertyValue( "GroupLevelIndicatorWidth" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.GroupLevelIndicatorWidth != value )
          this.SetViewPropertyValue( "GroupLevelIndicatorWidth", value );
      }
    }

    public bool IsGroupLevelIndicatorWidthUnknown
    {
      get
      {
        return ( ( this.GroupLevelIndicatorWidth == null ) ? true : false );
      }
    }

    #endregion GroupLevelIndicatorWidth Property

    #region HasColumnManagerRow Property

    public bool HasColumnManagerRow
    {
      get
      {
        // Any location other than None counts as having a column manager row; this includes the
        // default FixedHeaders.
        return ( this.ColumnManagerRowLocation == GridLocation.None ) ? false : true;
      }
    }

    #endregion HasColumnManagerRow Property

    #region HasGroupByControl Property

    public bool HasGroupByControl
    {
      get
      {
        return ( this.GroupByControlLocation == GridLocation.None ) ? false : true;
      }
    }

    #endregion HasGroupByControl Property

    #region HideEmptyCells Property

    [ViewRelatedProperty( typeof( CardView ) )]
    public Nullable<bool> HideEmptyCells
    {
      get
      {
        object value = this.GetViewPropertyValue( "HideEmptyCells" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.HideEmptyCells != value )
          this.SetViewPropertyValue( "HideEmptyCells", value );
      }
    }

    public bool IsHideEmptyCellsUnknown
    {
      get
      {
        return ( ( this.HideEmptyCells == null ) ? true : false );
      }
    }

    #endregion HideEmptyCells Property

    #region HorizontalGridLineBrush Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Brush HorizontalGridLineBrush
    {
      get
      {
        return this.GetViewPropertyValue( "HorizontalGridLineBrush" ) as Brush;
      }
      set
      {
        if( !Xceed.Utils.Wpf.Media.Equals( this.HorizontalGridLineBrush, value ) )
          this.SetViewPropertyValue( "HorizontalGridLineBrush", value );
      }
    }

    /// <summary>
    /// Unknown only for a non-null value that is not a Brush.
    /// </summary>
    public bool IsHorizontalGridLineBrushUnknown
    {
      get
      {
        object val = this.GetViewPropertyValue( "HorizontalGridLineBrush" );
        return ( ( ( val != null ) && !( val is Brush ) ) ? true : false );
      }
    }

    #endregion HorizontalGridLineBrush Property

    #region HorizontalGridLineThickness Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<double> HorizontalGridLineThickness
    {
      get
      {
        object value = this.GetViewPropertyValue( "HorizontalGridLineThickness" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.HorizontalGridLineThickness != value )
          this.SetViewPropertyValue( "HorizontalGridLineThickness", value );
      }
    }

    public bool IsHorizontalGridLineThicknessUnknown
    {
      get
      {
        return ( ( this.HorizontalGridLineThickness == null ) ? true : false );
      }
    }

    #endregion HorizontalGridLineThickness Property

    #region InsertionRowLocation Property

    [ViewRelatedProperty]
    public GridLocation InsertionRowLocation
    {
      get
      {
        object val = GridLocation.None;
        // Same precedence as FilterRowLocation: cache, then the initial-view snapshot, then the
        // view manager.
        if( !( m_cacheActivated && this.GetCacheValue( "InsertionRowLocation", ref val ) ) )
        {
          if( !this.GetInitialViewValue( "InsertionRowLocation", ref val ) )
          {
            val = m_viewManager.GetInsertionRowLocation();
          }
        }

        return ( GridLocation )val;
      }
      set
      {
        if( this.InsertionRowLocation != value )
        {
          if( m_cacheActivated )
            this.AddCacheValue( "InsertionRowLocation", value );
          else
            m_viewManager.SetInsertionRowLocation( value );

          this.OnPropertyChanged( "InsertionRowLocation" );
          // Removing the insertion row resets InsertionMode to Default through its setter, so the
          // reset is cached or written like any other edit; ShouldEnableInsertionMode is raised
          // after that.
          if( value == GridLocation.None )
          {
            this.InsertionMode = Xceed.Wpf.DataGrid.InsertionMode.Default;
          }

          this.OnPropertyChanged( "ShouldEnableInsertionMode" );
        }
      }
    }

    #endregion InsertionRowLocation Property

    #region IsAlternatingRowStyleEnabled Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<bool> IsAlternatingRowStyleEnabled
    {
      get
      {
        object value = this.GetViewPropertyValue( "IsAlternatingRowStyleEnabled" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.IsAlternatingRowStyleEnabled != value )
          this.SetViewPropertyValue( "IsAlternatingRowStyleEnabled", value );
      }
    }

    public bool IsIsAlternatingRowStyleEnabledUnknown
    {
      get
      {
        return ( ( this.IsAlternatingRowStyleEnabled == null ) ? true : false );
      }
    }

    #endregion IsAlternatingRowStyleEnabled Property

    #region AreHeadersSticky Property

    /// <summary>
    /// A TableflowView option. The sticky, grouping and animation properties that follow share the
    /// same view-property path, so they are snapshotted, cached and committed alike.
    /// </summary>
    [ViewRelatedProperty( typeof( TableflowView ) )]
    public Nullable<bool> AreHeadersSticky
    {
      get
      {
        object value = this.GetViewPropertyValue( "AreHeadersSticky" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.AreHeadersSticky != value )
          this.SetViewPropertyValue( "AreHeadersSticky", value );
      }
    }

    public bool IsAreHeadersStickyUnknown
    {
      get
      {
        return ( ( this.AreHeadersSticky == null ) ? true : false );
      }
    }

    #endregion AreHeadersSticky Property

    #region AreFootersSticky Property

    [ViewRelatedProperty( typeof( TableflowView ) )]
    public Nullable<bool> AreFootersSticky
    {
      get
      {
        object value = this.GetViewPropertyValue( "AreFootersSticky" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.AreFootersSticky != value )
          this.SetViewPropertyValue( "AreFootersSticky", value );
      }
    }

    public bool IsAreFootersStickyUnknown
    {
      get
      {
        return ( ( this.AreFootersSticky == null ) ? true : false );
      }
    }

    #endregion AreFootersSticky Property

    #region AreGroupHeadersSticky Property

    [ViewRelatedProperty( typeof( TableflowView ) )]
    public Nullable<bool> AreGroupHeadersSticky
    {
      get
      {
        object value = this.GetViewPropertyValue( "AreGroupHeadersSticky" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.AreGroupHeadersSticky != value )
          this.SetViewPropertyValue( "AreGroupHeadersSticky", value );
      }
    }

    public bool IsAreGroupHeadersStickyUnknown
    {
      get
      {
        return ( ( this.AreGroupHeadersSticky == null ) ? true : false );
      }
    }

    #endregion AreGroupHeadersSticky Property

    #region AreGroupFootersSticky Property

    [ViewRelatedProperty( typeof( TableflowView ) )]
    public Nullable<bool> AreGroupFootersSticky
    {
      get
      {
        object value = this.GetViewPropertyValue( "AreGroupFootersSticky" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.AreGroupFootersSticky != value )
          this.SetViewPropertyValue( "AreGroupFootersSticky", value );
      }
    }

    public bool IsAreGroupFootersStickyUnknown
    {
      get
      {
        return ( ( this.AreGroupFootersSticky == null ) ? true : false );
      }
    }

    #endregion AreGroupFootersSticky Property

    #region AreParentRowsSticky Property

    [ViewRelatedProperty( typeof( TableflowView ) )]
    public Nullable<bool> AreParentRowsSticky
    {
      get
      {
        object value = this.GetViewPropertyValue( "AreParentRowsSticky" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.AreParentRowsSticky != value )
          this.SetViewPropertyValue( "AreParentRowsSticky", value );
      }
    }

    public bool IsAreParentRowsStickyUnknown
    {
      get
      {
        return ( ( this.AreParentRowsSticky == null ) ? true : false );
      }
    }

    #endregion AreParentRowsSticky Property

    #region AreGroupsFlattened Property

    [ViewRelatedProperty( typeof( TableflowView ) )]
    public Nullable<bool> AreGroupsFlattened
    {
      get
      {
        object value = this.GetViewPropertyValue( "AreGroupsFlattened" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.AreGroupsFlattened != value )
          this.SetViewPropertyValue( "AreGroupsFlattened", value );
      }
    }

    public bool IsAreGroupsFlattenedUnknown
    {
      get
      {
        return ( ( this.AreGroupsFlattened == null ) ? true : false );
      }
    }

    #endregion AreGroupsFlattened Property

    #region IsAnimatedColumnReorderingEnabled Property

    [ViewRelatedProperty( typeof( TableflowView ) )]
    public Nullable<bool> IsAnimatedColumnReorderingEnabled
    {
      get
      {
        object value = this.GetViewPropertyValue( "IsAnimatedColumnReorderingEnabled" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.IsAnimatedColumnReorderingEnabled != value )
          this.SetViewPropertyValue( "IsAnimatedColumnReorderingEnabled", value );
      }
    }

    public bool IsIsAnimatedColumnReorderingEnabledUnknown
    {
      get
      {
        return ( ( this.IsAnimatedColumnReorderingEnabled == null ) ? true : false );
      }
    }

    #endregion IsAnimatedColumnReorderingEnabled Property

    #region ScrollingAnimationDuration Property

    [ViewRelatedProperty( typeof( TableflowView ) )]
    public Nullable<double> ScrollingAnimationDuration
    {
      get
      {
        // Durations are plain doubles here; a stored value of any other type, such as a Duration,
        // reads as unknown.
        object value = this.GetViewPropertyValue( "ScrollingAnimationDuration" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.ScrollingAnimationDuration != value )
          this.SetViewPropertyValue( "ScrollingAnimationDuration", value );
      }
    }

    public bool IsScrollingAnimationDurationUnknown
    {
      get
      {
        return ( ( this.ScrollingAnimationDuration == null ) ? true : false );
      }
    }

    #endregion ScrollingAnimationDuration Property

    #region RowFadeInAnimationDuration Property

    [ViewRelatedProperty( typeof( TableflowView ) )]
    public Nullable<double> RowFadeInAnimationDuration
    {
      get
      {
        object value = this.GetViewPropertyValue( "RowFadeInAnimationDuration" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.RowFadeInAnimationDuration != value )
          this.SetViewPropertyValue( "RowFadeInAnimationDuration", value );
      }
    }

    public bool IsRowFadeInAnimationDurationUnknown
    {
      get
      {
        return ( ( this.RowFadeInAnimationDuration == null ) ? true : false );
      }
    }

    #endregion RowFadeInAnimationDuration Property

    #region ContainerHeight Property

    [ViewRelatedProperty( typeof( TableflowView ) )]
    public Nullable<double> ContainerHeight
    {
      get
      {
        object value = this.GetViewPropertyValue( "ContainerHeight" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.ContainerHeight != value )
          this.SetViewPropertyValue( "ContainerHeight", value );
      }
    }

    public bool IsContainerHeightUnknown
    {
      get
      {
        return ( ( this.ContainerHeight == null ) ? true : false );
      }
    }

    #endregion ContainerHeight Property

    #region IsCardView Property

    /// <summary>
    /// Uses IsAssignableFrom, so views derived from CardView also count. A null ViewType falls back
    /// to the default view type first.
    /// </summary>
    public bool IsCardView
    {
      get
      {
        return typeof( CardView ).IsAssignableFrom( this.GetValidViewType() );
      }
    }

    #endregion IsCardView Property

    #region IsChameleonTheme Property

    public bool IsChameleonTheme
    {
      get
      {
        // Uses IsAssignableFrom, so themes derived from ChameleonTheme also count; an unknown
        // theme falls back to the default theme type.
        return typeof( ChameleonTheme ).IsAssignableFrom( this.GetValidThemeType() );
      }
    }

    #endregion IsChameleonTheme Property

    #region IsDeleteCommandEnabled Property

    public Nullable<bool> IsDeleteCommandEnabled
    {
      get
      {
        // Grid-level property: the cached value, else the model value when set, else the sample
        // grid's value.
        object value = this.GetDataGridControlPropertyValue( DataGridControl.IsDeleteCommandEnabledProperty );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.IsDeleteCommandEnabled != value )
          this.SetDataGridControlPropertyValue( "IsDeleteCommandEnabled", value );
      }
    }

    public bool IsIsDeleteCommandEnabledUnknown
    {
      get
      {
        return ( ( this.IsDeleteCommandEnabled == null ) ? true : false );
      }
    }
    #endregion IsDeleteCommandEnabled Property

    #region IsTableView Property

    public bool IsTableView
    {
      get
      {
        return typeof( TableView ).IsAssignableFrom( this.GetValidViewType() );
      }
    }

    #endregion IsTableView Property

    #region ItemScrollingBehavior Property

    public Nullable<ItemScrollingBehavior> ItemScrollingBehavior
    {
      get
      {
        object value = this.GetDataGridControlPropertyValue( DataGridControl.ItemScrollingBehaviorProperty );
        if( !( value is ItemScrollingBehavior ) )
          value = null;

        return ( Nullable<ItemScrollingBehavior> )value;
      }
      set
      {
        if( this.ItemScrollingBehavior != value )
        {
          this.SetDataGridControlPropertyValue( "ItemScrollingBehavior", value );

          // EnableRealTimeScrolling is derived from this value, so it and its unknown flag are
          // notified along with the two notifications SetDataGridControlPropertyValue raises.
          this.OnPropertyChanged( "EnableRealTimeScrolling" );
          this.OnPropertyChanged( "IsEnableRealTimeScrollingUnknown" );
        }
      }
    }

    public bool IsItemScrollingBehaviorUnknown
    {
      get
      {
        return ( this.ItemScrollingBehavior == null ? true : false );
      }
    }

    #endregion ItemScrollingBehavior Property

    #region EnableRealTimeScrolling TableView Property

    /// <summary>
    /// True only for RealTime; any other known behavior reads false.
    /// </summary>
    public Nullable<bool> EnableRealTimeScrolling
    {
      get
      {
        ItemScrollingBehavior? value = this.ItemScrollingBehavior;
        if( value == null )
          return null;

        return ( value.Value == Xceed.Wpf.DataGrid.ItemScrollingBehavior.RealTime ) ? true : false;
      }
      set
      {
        // Setting true stores RealTime and setting false stores ItemBased. The argument must not
        // be null.
        if( value.Value == true )
          this.ItemScrollingBehavior = Xceed.Wpf.DataGrid.ItemScrollingBehavior.RealTime;
        else
          this.ItemScrollingBehavior = Xceed.Wpf.DataGrid.ItemScrollingBehavior.ItemBased;
      }
    }

    /// <summary>
    /// Delegates to IsItemScrollingBehaviorUnknown, because the bool is derived from that value.
    /// </summary>
    public bool IsEnableRealTimeScrollingUnknown
    {
      get
      {
        return ( this.IsItemScrollingBehaviorUnknown );
      }
    }

    #endregion EnableRealTimeScrolling TableView Property

    #region ShouldEnabledRealTimeScrolling TableFlow Property

    public bool ShouldEnabledRealTimeScrolling
    {
      get
      {
        // Compares the exact type, so only TableflowView itself disables the option; an unknown
        // view type leaves it enabled.
        return ( this.ViewType == typeof( TableflowView ) ) ? false : true;
      }
    }

    #endregion ShouldEnabledRealTimeScrolling TableFlow Property

    #region NavigationBehavior Property

    public Nullable<NavigationBehavior> NavigationBehavior
    {
      get
      {
        object value = this.GetDataGridControlPropertyValue( DataGridControl.NavigationBehaviorProperty );
        if( !( value is NavigationBehavior ) )
          value = null;

        return ( Nullable<NavigationBehavior> )value;
      }
      set
      {
        if( this.NavigationBehavior != value )
        {
          this.SetDataGridControlPropertyValue( "NavigationBehavior", value );
        }
      }
    }

    public bool IsNavigationBehaviorUnknown
    {
      get
      {
        return ( this.NavigationBehavior == null ? true : false );
      }
    }

    #endregion NavigationBehavior Property

    #region NoGroupContent Property

    public string NoGroupContent
    {
      get
      {
        // Precedence is the cache, then the view manager's group-by content, then the default of
        // the group-by control that matches the view family. Content that is not a string reads as
        // null, and so as unknown.
        object val = null;
        if( !( m_cacheActivated && this.GetCacheValue( "NoGroupContent", ref val ) ) )
        {
          if( !m_viewManager.GetNoGroupContent( ref val ) )
          {
            if( this.IsCardView )
              val = GroupByControl.NoGroupContentProperty.DefaultMetadata.DefaultValue;
            else
              val = HierarchicalGroupByControl.NoGroupContentProperty.DefaultMetadata.DefaultValue;
          }
        }

        return val as string;
      }
      set
      {
        if( this.NoGroupContent != value )
        {
          if( m_cacheActivated )
            this.AddCacheValue( "NoGroupContent", value );
          else
            m_viewManager.SetNoGroupContent( value );

          // ShouldEnableNoGroupContent is not raised here, even though it depends on this value.
          this.OnPropertyChanged( "NoGroupContent" );
          this.OnPropertyChanged( "IsNoGroupContentUnknown" );
        }
      }
    }

    public bool IsNoGroupContentUnknown
    {
      get
      {
        return ( ( this.NoGroupContent == null ) ? true : false );
      }
    }

    #endregion NoGroupContent Property

    #region ReadOnly Property

    public Nullable<bool> ReadOnly
    {
      get
      {
        // Uses the same grid-level path as the other DataGridControl options; a stored value that
        // is not a bool is reported as unknown.
        object value = this.GetDataGridControlPropertyValue( DataGridControl.ReadOnlyProperty );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.ReadOnly != value )
          this.SetDataGridControlPropertyValue( "ReadOnly", value );
      }
    }

    public bool IsReadOnlyUnknown
    {
      get
      {
        return ( ( this.ReadOnly == null ) ? true : false );
      }
    }

    #endregion ReadOnly Property

    #region RowSelectorPaneWidth Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<double> RowSelectorPaneWidth
    {
      get
      {
        object value = this.GetViewPropertyValue( "RowSelectorPaneWidth" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.RowSelectorPaneWidth != value )
          this.SetViewPropertyValue( "RowSelectorPaneWidth", value );
      }
    }

    public bool IsRowSelectorPaneWidthUnknown
    {
      get
      {
        return ( ( this.RowSelectorPaneWidth == null ) ? true : false );
      }
    }

    #endregion RowSelectorPaneWidth Property

    #region AllowRowResize Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<bool> AllowRowResize
    {
      get
      {
        object value = this.GetViewPropertyValue( "AllowRowResize" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.AllowRowResize != value )
          this.SetViewPropertyValue( "AllowRowResize", value );
      }
    }

    public bool IsAllowRowResizeUnknown
    {
      get
      {
        return ( ( this.AllowRowResize == null ) ? true : false );
      }
    }

    public bool ShouldEnableAllowRowResize
    {
      get
      {
        // Disabled for TableflowView by exact type comparison.
        return ( this.ViewType != typeof( TableflowView ) );
      }
    }

    #endregion AllowRowResize Property

    #region ScrollTipHorizontalAlignment Property

    public Nullable<HorizontalAlignment> ScrollTipHorizontalAlignment
    {
      get
      {
        // Stored not on the view but as a Setter in a Style keyed by ScrollTip in the grid's
        // Resources. The alias is used as the cache key because CommitCache looks up a property by
        // that key, and this property's name differs from the dependency property's.
        object value = this.GetResourceStyleSetterValue( typeof( ScrollTip ), FrameworkElement.HorizontalAlignmentProperty, "ScrollTipHorizontalAlignment" );
        if( !( value is HorizontalAlignment ) )
          value = null;

        return ( Nullable<HorizontalAlignment> )value;
      }
      set
      {
        if( this.ScrollTipHorizontalAlignment != value )
        {
          this.SetResourceStyleSetterValue( typeof( ScrollTip ), FrameworkElement.HorizontalAlignmentProperty, "ScrollTipHorizontalAlignment", value );
          // Raises the combined unknown flag; SetResourceStyleSetterValue already raised this
          // property and IsScrollTipHorizontalAlignmentUnknown, both under the alias.
          this.OnPropertyChanged( "IsScrollTipAlignmentUnknown" );
        }
      }
    }

    public bool IsScrollTipHorizontalAlignmentUnknown
    {
      get
      {
        return ( this.ScrollTipHorizontalAlignment == null ) ? true : false;
      }
    }

    #endregion ScrollTipAlignment Property

    #region ScrollTipVerticalAlignment Property

    public Nullable<VerticalAlignment> ScrollTipVerticalAlignment
    {
      get
      {
        // Same Resources-style path as the horizontal alignment, using its own alias as the cache
        // key.
        object value = this.GetResourceStyleSetterValue( typeof( ScrollTip ), FrameworkElement.VerticalAlignmentProperty, "ScrollTipVerticalAlignment" );
        if( !( value is VerticalAlignment ) )
          value = null;

        return ( Nullable<VerticalAlignment> )value;
      }
      set
      {
        if( this.ScrollTipVerticalAlignment != value )
        {
          this.SetResourceStyleSetterValue( typeof( ScrollTip ), FrameworkElement.VerticalAlignmentProperty, "ScrollTipVerticalAlignment", value );
          this.OnPropertyChanged( "IsScrollTipAlignmentUnknown" );
        }
      }
    }

    public bool IsScrollTipVerticalAlignmentUnknown
    {
      get
      {
        return ( this.ScrollTipVerticalAlignment == null ) ? true : false;
      }
    }

    #endregion ScrollTipAlignment Property

    #region IsScrollTipAlignmentUnknown Property

    public bool IsScrollTipAlignmentUnknown
    {
      get
      {
        // True if either alignment is unknown.
        return ( this.IsScrollTipHorizontalAlignmentUnknown || this.IsScrollTipVerticalAlignmentUnknown );
      }
    }

    #endregion IsScrollTipAlignmentUnknown Property

    #region SelectionMode Property

    public Nullable<SelectionMode> SelectionMode
    {
      get
      {
        // The cache key is the dependency property's name, SelectionMode, which also names this
        // property.
        object value = this.GetDataGridControlPropertyValue( DataGridControl.SelectionModeProperty );
        if( !( value is SelectionMode ) )
          value = null;

        return ( Nullable<SelectionMode> )value;
      }
      set
      {
        if( this.SelectionMode != value )
          this.SetDataGridControlPropertyValue( "SelectionMode", value );
      }
    }

    public bool IsSelectionModeUnknown
    {
      get
      {
        return ( ( this.SelectionMode == null ) ? true : false );
      }
    }

    #endregion SelectionMode Property

    #region SeparatorLinePen Property

    /// <summary>
    /// The whole pen is stored on the view; the brush, dash style and thickness properties below
    /// are derived from it.
    /// </summary>
    [ViewRelatedProperty( typeof( CardView ) )]
    public Pen SeparatorLinePen
    {
      get
      {
        return this.GetViewPropertyValue( "SeparatorLinePen" ) as Pen;
      }
      set
      {
        // There is no equality test, so every assignment is cached or written and the three
        // derived properties are notified.
        this.SetViewPropertyValue( "SeparatorLinePen", value );
        this.OnPropertyChanged( "SeparatorLinePenBrush" );
        this.OnPropertyChanged( "SeparatorLinePenDashStyle" );
        this.OnPropertyChanged( "SeparatorLinePenThickness" );
      }
    }

    public bool IsSeparatorLinePenUnknown
    {
      get
      {
        object val = this.GetViewPropertyValue( "SeparatorLinePen" );
        // Unknown only when a non-null value is stored that is not a Pen.
        return ( ( ( val != null ) && !( val is Pen ) ) ? true : false );
      }
    }

    /// <summary>
    /// Null when no pen is stored.
    /// </summary>
    public Brush SeparatorLinePenBrush
    {
      get
      {
        Pen value = this.SeparatorLinePen;
        if( value != null )
          return value.Brush;

        return null;
      }
      set
      {
        // A new pen is always built and assigned whole, so the stored pen is never modified in
        // place. With no pen, one is made from this brush, the current thickness (0 when none) and
        // the dash style. Otherwise the old pen is cloned and given the brush. Example: no pen,
        // brush set gives Pen(brush, 0) with a null dash style.
        if( !Xceed.Utils.Wpf.Media.Equals( this.SeparatorLinePenBrush, value ) )
        {
          Pen oldValue = this.SeparatorLinePen;
          Pen newValue = null;
          if( oldValue == null )
          {
            newValue = new Pen( value, this.SeparatorLinePenThickness.GetValueOrDefault() );
            newValue.DashStyle = this.SeparatorLinePenDashStyle;
          }
          else
          {
            newValue = oldValue.Clone();
            newValue.Brush = value;
          }

          this.SeparatorLinePen = newValue;
        }
      }
    }

    public DashStyle SeparatorLinePenDashStyle
    {
      get
      {
        Pen value = this.SeparatorLinePen;
        if( value != null )
          return value.DashStyle;

        return null;
      }
      set
      {
        // Dash styles are compared by reference here.
        if( this.SeparatorLinePenDashStyle != value )
        {
          Pen oldValue = this.SeparatorLinePen;
          Pen newValue = null;
          if( oldValue == null )
          {
            // With no pen, the new one gets the current brush and a thickness of 0 before the dash
            // style is applied below.
            newValue = new Pen( this.SeparatorLinePenBrush, this.SeparatorLinePenThickness.GetValueOrDefault() );
          }
          else
          {
            newValue = oldValue.Clone();
          }

          newValue.DashStyle = value;
          this.SeparatorLinePen = newValue;
        }
      }
    }

    public Nullable<double> SeparatorLinePenThickness
    {
      get
      {
        Pen value = this.SeparatorLinePen;
        if( value != null )
          return value.Thickness;

        return null;
      }
      set
      {
        Nullable<double> oldValue = this.SeparatorLinePenThickness;
        // Both null is a no-op. A change in presence, or a difference beyond what
        // DoubleUtil.AreClose accepts, rebuilds the pen.
        if( oldValue == null && value == null )
          return;

        if( ( ( oldValue != null ) && ( value == null ) ) ||
            ( ( oldValue == null ) && ( value != null ) ) ||
            !DoubleUtil.AreClose( this.SeparatorLinePenThickness.Value, value.Value ) )
        {
          Pen oldPen = this.SeparatorLinePen;
          Pen newPen = null;
          // With no existing pen, the new one takes the current brush and dash style.
          if( oldPen == null )
          {
            newPen = new Pen( this.SeparatorLinePenBrush, value.Value );
            newPen.DashStyle = this.SeparatorLinePenDashStyle;
          }
          else
          {
            newPen = oldPen.Clone();
            newPen.Thickness = value.Value;
          }

          this.SeparatorLinePen = newPen;
        }
      }
    }

    #endregion SeparatorLinePen Property

    #region ShouldEnableNoGroupContent Property

    public bool ShouldEnableNoGroupContent
    {
      get
      {
        // Requires both a group-by control and string content.
        return ( this.HasGroupByControl && ( this.NoGroupContent != null ) );
      }
    }
    #endregion ShouldEnableNoGroupContent Property

    #region ShowFixedColumnSplitter Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<bool> ShowFixedColumnSplitter
    {
      get
      {
        object value = this.GetViewPropertyValue( "ShowFixedColumnSplitter" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.ShowFixedColumnSplitter != value )
          this.SetViewPropertyValue( "ShowFixedColumnSplitter", value );
      }
    }

    public bool IsShowFixedColumnSplitterUnknown
    {
      get
      {
        return ( ( this.ShowFixedColumnSplitter == null ) ? true : false );
      }
    }

    #endregion ShowFixedColumnSplitter Property

    #region ShowReflections Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<bool> ShowReflections
    {
      get
      {
        object value = this.GetViewPropertyValue( "ShowReflections" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.ShowReflections != value )
          this.SetViewPropertyValue( "ShowReflections", value );
      }
    }

    public bool IsShowReflectionsUnknown
    {
      get
      {
        return ( ( this.ShowReflections == null ) ? true : false );
      }
    }

    #endregion ShowReflections Property

    #region ShowRowSelectorPane Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<bool> ShowRowSelectorPane
    {
      get
      {
        object value = this.GetViewPropertyValue( "ShowRowSelectorPane" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.ShowRowSelectorPane != value )
          this.SetViewPropertyValue( "ShowRowSelectorPane", value );
      }
    }

    public bool IsShowRowSelectorPaneUnknown
    {
      get
      {
        return ( ( this.ShowRowSelectorPane == null ) ? true : false );
      }
    }

    #endregion ShowRowSelectorPane Property

    #region ShowScrollTip Property

    /// <summary>
    /// Tagged for UIViewBase rather than a single view type, so it belongs to every view the dialog
    /// offers.
    /// </summary>
    [ViewRelatedProperty( typeof( UIViewBase ) )]
    public Nullable<bool> ShowScrollTip
    {
      get
      {
        object value = this.GetViewPropertyValue( "ShowScrollTip" );
        if( !( value is bool ) )
          value = null;

        return ( Nullable<bool> )value;
      }
      set
      {
        if( this.ShowScrollTip != value )
          this.SetViewPropertyValue( "ShowScrollTip", value );
      }
    }

    public bool IsShowScrollTipUnknown
    {
      get
      {
        return ( ( this.ShowScrollTip == null ) ? true : false );
      }
    }

    #endregion ShowScrollTip Property

    #region SideCardsCount Property

    /// <summary>
    /// Int-valued CardflowView3D option; a stored double reads as unknown.
    /// </summary>
    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<int> SideCardsCount
    {
      get
      {
        object value = this.GetViewPropertyValue( "SideCardsCount" );
        if( !( value is int ) )
          value = null;

        return ( Nullable<int> )value;
      }
      set
      {
        if( this.SideCardsCount != value )
          this.SetViewPropertyValue( "SideCardsCount", value );
      }
    }

    public bool IsSideCardsCountUnknown
    {
      get
      {
        return ( ( this.SideCardsCount == null ) ? true : false );
      }
    }

    #endregion SideCardsCount Property

    #region SideCardsXSpacing Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> SideCardsXSpacing
    {
      get
      {
        object value = this.GetViewPropertyValue( "SideCardsXSpacing" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.SideCardsXSpacing != value )
          this.SetViewPropertyValue( "SideCardsXSpacing", value );
      }
    }

    public bool IsSideCardsXSpacingUnknown
    {
      get
      {
        return ( ( this.SideCardsXSpacing == null ) ? true : false );
      }
    }

    #endregion SideCardsXSpacing Property

    #region SideCardsXAngle Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> SideCardsXAngle
    {
      get
      {
        object value = this.GetViewPropertyValue( "SideCardsXAngle" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.SideCardsXAngle != value )
          this.SetViewPropertyValue( "SideCardsXAngle", value );
      }
    }

    public bool IsSideCardsXAngleUnknown
    {
      get
      {
        return ( ( this.SideCardsXAngle == null ) ? true : false );
      }
    }

    #endregion SideCardsXAngle Property

    #region SideCardsXOffset Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> SideCardsXOffset
    {
      get
      {
        object value = this.GetViewPropertyValue( "SideCardsXOffset" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.SideCardsXOffset != value )
          this.SetViewPropertyValue( "SideCardsXOffset", value );
      }
    }

    public bool IsSideCardsXOffsetUnknown
    {
      get
      {
        return ( ( this.SideCardsXOffset == null ) ? true : false );
      }
    }

    #endregion SideCardsXOffset Property

    #region SideCardsYAngle Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> SideCardsYAngle
    {
      get
      {
        object value = this.GetViewPropertyValue( "SideCardsYAngle" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.SideCardsYAngle != value )
          this.SetViewPropertyValue( "SideCardsYAngle", value );
      }
    }

    public bool IsSideCardsYAngleUnknown
    {
      get
      {
        return ( ( this.SideCardsYAngle == null ) ? true : false );
      }
    }

    #endregion CardsYAngle Property

    #region SideCardsZOffset Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> SideCardsZOffset
    {
      get
      {
        object value = this.GetViewPropertyValue( "SideCardsZOffset" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.SideCardsZOffset != value )
          this.SetViewPropertyValue( "SideCardsZOffset", value );
      }
    }

    public bool IsSideCardsZOffsetUnknown
    {
      get
      {
        return ( ( this.SideCardsZOffset == null ) ? true : false );
      }
    }

    #endregion SideCardsZOffset Property

    #region SideCardsZSpacing Property

    [ViewRelatedProperty( typeof( CardflowView3D ) )]
    public Nullable<double> SideCardsZSpacing
    {
      get
      {
        object value = this.GetViewPropertyValue( "SideCardsZSpacing" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.SideCardsZSpacing != value )
          this.SetViewPropertyValue( "SideCardsZSpacing", value );
      }
    }

    public bool IsSideCardsZSpacingUnknown
    {
      get
      {
        return ( ( this.SideCardsZSpacing == null ) ? true : false );
      }
    }

    #endregion SideCardsZSpacing Property

    #region SurfaceConfigurationItems Property

    public BindingList<SurfaceConfigurationItem> SurfaceConfigurationItems
    {
      get
      {
        // Owned by the surface configurations manager, which CommitCache asks to save its own
        // modifications.
        return m_surfaceConfigurationsManager.SurfaceConfigurationItems;
      }
    }

    #endregion SurfaceConfigurationItems Property

    #region ThemeItems Property

    public ObservableCollection<DictionaryEntry> ThemeItems
    {
      get
      {
        return m_themeItems;
      }
    }

    /// <summary>
    /// Rebuilds the theme list for the current view. A default entry comes first, then the built-in
    /// themes of the matching family, then every supported theme found in referenced theme pack
    /// assemblies. The collection is updated in place, so bound lists keep the same instance.
    /// </summary>
    void UpdateThemeItems()
    {
      if( m_themeItems == null ) m_themeItems = new ObservableCollection<DictionaryEntry>();

      var viewType = this.GetValidViewType();

      m_themeItems.Clear();

      // Multi-surface views label the default entry "Default" and draw from the cardflow themes;
      // other views label it "System (auto)" and use the system themes.
      if( typeof( MultiSurfaceViewBase ).IsAssignableFrom( viewType ) )
      {
        m_themeItems.Add( new DictionaryEntry( ViewManager.DefaultThemeType, "Default" ) );

        foreach( var themeType in s_cardflowThemes )
        {
          if( Xceed.Wpf.DataGrid.Views.Theme.IsViewSupported( viewType, themeType ) )
            m_themeItems.Add( new DictionaryEntry( themeType, FormatThemeName( themeType.Name ) ) );
        }
      }
      else
      {
        m_themeItems.Add( new DictionaryEntry( ViewManager.DefaultThemeType, "System (auto)" ) );

        foreach( var themeType in s_systemThemes )
        {
          if( Xceed.Wpf.DataGrid.Views.Theme.IsViewSupported( viewType, themeType ) )
            m_themeItems.Add( new DictionaryEntry( themeType, FormatThemeName( themeType.Name ) ) );
        }
      }

      // Get the version field of the referenced data grid assembly
      string xceedVersionStr = "";
      // The project's referenced assemblies come from the editing context.
      AssemblyReferences refAssemblies = ( AssemblyReferences )m_editingContext.Items.GetValue( typeof( AssemblyReferences ) );
      foreach( AssemblyName refAssembly in refAssemblies.ReferencedAssemblies )
      {
        // The grid reference is recognized by its simple name together with its public key token.
        if( ( refAssembly.Name == "Xceed.Wpf.DataGrid.v7.3"
        && IsXceedPublicKeyToken( refAssembly.GetPublicKeyToken() ) ) )
        {
          // Keeps everything from ", Version=" onward, that is version, culture and key token, so
          // each theme pack name below must match the grid reference on all of those. If no grid
          // reference is found, the suffix stays empty.
          xceedVersionStr = refAssembly.FullName.Substring( refAssembly.FullName.IndexOf( ", Version=" ) );
          break;
        }
      }

      // Check if each theme pack assembly is referenced by the project
      string themePack1Str1NString = "Xceed.Wpf.DataGrid.ThemePack.1.v7.3" + xceedVersionStr;
      string themePack2Str1NString = "Xceed.Wpf.DataGrid.ThemePack.2.v7.3" + xceedVersionStr;
      string themePack3Str1NString = "Xceed.Wpf.DataGrid.ThemePack.3.v7.3" + xceedVersionStr;
      string themePack5Str1NString = "Xceed.Wpf.DataGrid.ThemePack.5.v7.3" + xceedVersionStr;

      // Packs 1, 2, 3 and 5 are searched for; each one found is loaded with Assembly.Load and
      // browsed by AddThemesFromAssembly.
      Assembly themePack1 = null;
      Assembly themePack2 = null;
      Assembly themePack3 = null;
      Assembly themePack5 = null;
      foreach( AssemblyName refAssembly in refAssemblies.ReferencedAssemblies )
      {
        // Exact full-name comparison against the names built above.
        if( refAssembly.FullName == themePack1Str1NString )
        {
          themePack1 = Assembly.Load( refAssembly );
        }
        else if( refAssembly.FullName == themePack2Str1NString )
        {
          themePack2 = Assembly.Load( refAssembly );
        }
        else if( refAssembly.FullName == themePack3Str1NString )
        {
          themePack3 = Assembly.Load( refAssembly );
        }
        else if( refAssembly.FullName == themePack5Str1NString )
        {
          themePack5 = Assembly.Load( refAssembly );
        }
      }

      // Browse each theme pack supported by the current view (we don't know the id
      // theme belongs to):
      if( themePack1 != null )
        this.AddThemesFromAssembly( viewType, themePack1 );

      if( themePack2 != null )
        this.AddThemesFromAssembly( viewType, themePack2 );

      if( themePack3 != null )
        this.AddThemesFromAssembly( viewType, themePack3 );

      if( themePack5 != null )
        this.AddThemesFromAssembly( viewType, themePack5 );

      // The warning shows unless all four packs were found.
      this.ThemePackWarningVisibility = ( ( themePack1 != null ) && ( themePack2 != null ) && ( themePack3 != null ) && ( themePack5 != null ) ) ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Adds every exported, non-abstract Theme subclass that supports the view, in the order the
    /// assembly lists its types.
    /// </summary>
    void AddThemesFromAssembly( Type viewType, Assembly assembly )
    {
      foreach( Type type in assembly.GetExportedTypes() )
      {
        if( typeof( Theme ).IsAssignableFrom( type ) &&
            Theme.IsViewSupported( viewType, type ) &&
            !type.IsAbstract )
        {
          m_themeItems.Add( new DictionaryEntry( type, FormatThemeName( type.Name ) ) );
        }
      }
    }

    /// <summary>
    /// Formats the token bytes as lowercase two-digit hex, so 8 bytes give 16 characters, and
    /// compares the result with the fixed token text. A null token returns false.
    /// </summary>
    static bool IsXceedPublicKeyToken( byte[] keyTokenArray )
    {
      if( keyTokenArray == null )
        return false;

      StringBuilder keyToken = new StringBuilder( keyTokenArray.Length * 2 );
      foreach( byte keyTokenByte in keyTokenArray )
        keyToken.AppendFormat( "{0:x2}", keyTokenByte );

      return keyToken.ToString() == "ba83ff368b7563c6".ToLower();
    }

    /// <summary>
    /// Builds a display label from a type name. It strips a trailing "Theme" in any case, then
    /// inserts a space and lowercases each uppercase letter once a lowercase letter or digit has
    /// appeared. Example: "LunaNormalColorTheme" becomes "Luna normal color", and "Windows7Theme"
    /// becomes "Windows7".
    /// </summary>
    static object FormatThemeName( string themeName )
    {
      if( themeName.ToLower().EndsWith( "theme" ) )
        themeName = themeName.Substring( 0, themeName.Length - 5 );

      int length = themeName.Length;
      // Names shorter than two characters, including the empty result of a type named just Theme,
      // are returned unchanged.
      if( length < 2 )
        return themeName;

      bool lowerCaseFound = false;
      StringBuilder formattedName = new StringBuilder( themeName.Substring( 0, 1 ), length * 2 );
      for( int i = 1; i < length; i++ )
      {
        char character = themeName[ i ];
        if( char.IsLower( character ) || char.IsDigit( character ) )
        {
          lowerCaseFound = true;
          formattedName.Append( character );
        }
        else if( lowerCaseFound )
        {
          formattedName.Append( ' ' );
          formattedName.Append( char.ToLower( character ) );
        }
        else
        {
          // Capitals before any lowercase letter are kept as they are, so an all-capital prefix is
          // not split: "ABCGrid" stays "ABCGrid".
          formattedName.Append( character );
        }
      }

      return formattedName.ToString();
    }
    #endregion ThemeItems Property

    #region ThemePackWarningVisibility Property

    public Visibility ThemePackWarningVisibility
    {
      get
      {
        return m_themePackWarningVisibility;
      }
      set
      {
        if( value != m_themePackWarningVisibility )
        {
          m_themePackWarningVisibility = value;
          this.OnPropertyChanged( "ThemePackWarningVisibility" );
        }
      }
    }

    #endregion ThemePackWarningVisibility Property

    #region ThemeType Property

    [ViewRelatedProperty]
    public Type ThemeType
    {
      get
      {
        object val = null;
        object viewTypeValue = null;
        // Precedence is a cached theme or the initial-view snapshot's theme; then, if a new view
        // type is pending, the sample view's default theme type; otherwise the Theme set on the
        // view in the model. The empty branch simply keeps the value already placed in val.
        if( m_cacheActivated && ( this.GetCacheValue( "ThemeType", ref val ) || this.GetInitialViewValue( "ThemeType", ref val ) ) )
        {
        }
        else if( m_cacheActivated && this.GetCacheValue( "ViewType", ref viewTypeValue ) )
        {
          // The sample view already has the pending view type, so its Theme reflects that view's
          // default.
          object defaultTheme = this.GetViewPropertyDefaultValue( "Theme" );
          if( defaultTheme != null )
            val = defaultTheme.GetType();
        }
        else
        {
          ModelItem viewMI = m_viewManager.GetViewModelItem( false );
          if( viewMI != null )
          {
            ModelProperty viewThemePropertyMP = viewMI.Properties.Find(
              DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.ThemeProperty ) );
            if( ( viewThemePropertyMP != null ) && viewThemePropertyMP.IsSet )
              val = viewThemePropertyMP.Value.GetCurrentValue().GetType();
          }
        }

        // No result means the default theme type; a type that is not a Theme means unknown (null).
        if( val == null )
        {
          val = ViewManager.DefaultThemeType;
        }
        else if( !typeof( Theme ).IsAssignableFrom( val as Type ) )
        {
          val = null;
        }

        return val as Type;
      }
      set
      {
        if( this.ThemeType != value )
        {
          if( m_cacheActivated )
          {
            this.AddCacheValue( "ThemeType", value );
          }
          else if( ( value == null ) || ( value == ViewManager.DefaultThemeType ) )
          {
            this.ClearViewPropertyValue( "Theme" );
          }
          else
          {
            // A new model item of the theme type is created in the editing context.
            this.SetViewPropertyValue( "Theme", ModelFactory.CreateItem( m_editingContext, value ) );
          }

          // The sample grid's theme follows the choice whether or not caching is on, so defaults
          // read afterwards match it.
          if( ( value == null ) || ( value == ViewManager.DefaultThemeType ) )
            m_defaultValuesSourceDataGrid.View.ClearValue( ViewBase.ThemeProperty );
          else
            ( ( ViewBase )m_defaultValuesSourceDataGrid.View ).Theme = ( Theme )Activator.CreateInstance( value );

          // Only while caching: a new theme can change every default shown, so every property is
          // re-announced. During CommitCache no notifications are raised.
          if( m_cacheActivated )
          {
            this.OnPropertyChanged( "ThemeType" );
            this.OnPropertyChanged( "IsThemeTypeUnknown" );
            this.InvokeAllPropertyChanged();
          }
        }
      }
    }

    public Type GetValidThemeType()
    {
      // Null (unknown) maps to the default theme type, so callers can always instantiate the
      // result.
      Type themeType = this.ThemeType;
      if( themeType == null )
        themeType = ViewManager.DefaultThemeType;

      return themeType;
    }

    public bool IsThemeTypeUnknown
    {
      get
      {
        return ( this.ThemeType == null ) ? true : false;
      }
    }
    #endregion ThemeType Property

    #region UpdateSourceTrigger Property

    public Nullable<DataGridUpdateSourceTrigger> UpdateSourceTrigger
    {
      get
      {
        object value = this.GetDataGridControlPropertyValue( DataGridControl.UpdateSourceTriggerProperty );
        if( !( value is DataGridUpdateSourceTrigger ) )
          value = null;

        return ( Nullable<DataGridUpdateSourceTrigger> )value;
      }
      set
      {
        if( this.UpdateSourceTrigger != value )
          this.SetDataGridControlPropertyValue( "UpdateSourceTrigger", value );
      }
    }

    public bool IsUpdateSourceTriggerUnknown
    {
      get
      {
        return ( ( this.UpdateSourceTrigger == null ) ? true : false );
      }
    }

    #endregion UpdateSourceTrigger Property

    #region VerticalGridLineBrush Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Brush VerticalGridLineBrush
    {
      get
      {
        return this.GetViewPropertyValue( "VerticalGridLineBrush" ) as Brush;
      }
      set
      {
        if( !Xceed.Utils.Wpf.Media.Equals( this.VerticalGridLineBrush, value ) )
          this.SetViewPropertyValue( "VerticalGridLineBrush", value );
      }
    }

    public bool IsVerticalGridLineBrushUnknown
    {
      get
      {
        object val = this.GetViewPropertyValue( "VerticalGridLineBrush" );
        // Unknown only for a non-null value that is not a Brush.
        return ( ( !( val is Brush ) && ( val != null ) ) ? true : false );
      }
    }

    #endregion VerticalGridLineBrush Property

    #region VerticalGridLineThickness Property

    [ViewRelatedProperty( typeof( TableView ) )]
    public Nullable<double> VerticalGridLineThickness
    {
      get
      {
        object value = this.GetViewPropertyValue( "VerticalGridLineThickness" );
        if( !( value is double ) )
          value = null;

        return ( Nullable<double> )value;
      }
      set
      {
        if( this.VerticalGridLineThickness != value )
          this.SetViewPropertyValue( "VerticalGridLineThickness", value );
      }
    }

    public bool IsVerticalGridLineThicknessUnknown
    {
      get
      {
        return ( ( this.VerticalGridLineThickness == null ) ? true : false );
      }
    }

    #endregion VerticalGridLineThickness Property

    #region ViewItems Property

    public List<DictionaryEntry> ViewItems
    {
      get
      {
        // Built once per instance: the four 2D views always, plus the 3D view only when the 3D
        // views assembly with the grid's version suffix is referenced and loads.
        // Views3DWarningVisibility is set only during this first build.
        if( m_viewItems == null )
        {
          m_viewItems = new List<DictionaryEntry>( 4 );
          m_viewItems.Add( new DictionaryEntry( typeof( TableView ), "Table view" ) );
          m_viewItems.Add( new DictionaryEntry( typeof( TableflowView ), "Tableflow™ view" ) );
          m_viewItems.Add( new DictionaryEntry( typeof( CardView ), "Card view" ) );
          m_viewItems.Add( new DictionaryEntry( typeof( CompactCardView ), "Compact card view" ) );

          Assembly xceedWpf3DAssembly = null;

          string xceedVersionStr = "";
          AssemblyReferences refAssemblies = ( AssemblyReferences )m_editingContext.Items.GetValue( typeof( AssemblyReferences ) );
          foreach( AssemblyName refAssembly in refAssemblies.ReferencedAssemblies )
          {
            if( refAssembly.Name == "Xceed.Wpf.DataGrid.v7.3"
            && IsXceedPublicKeyToken( refAssembly.GetPublicKeyToken() ) )
            {
              // Same suffix extraction as UpdateThemeItems: version, culture and token of the grid
              // reference.
              xceedVersionStr = refAssembly.FullName.Substring( refAssembly.FullName.IndexOf( ", Version=" ) );
              break;
            }
          }

          string xceedWpf3DAssemblyFullNameStr = "Xceed.Wpf.DataGrid.Views3D.v7.3" + xceedVersionStr;
          foreach( AssemblyName refAssembly in refAssemblies.ReferencedAssemblies )
          {
            if( refAssembly.FullName == xceedWpf3DAssemblyFullNameStr )
            {
              xceedWpf3DAssembly = Assembly.Load( refAssembly );
              break;
            }
          }

          if( xceedWpf3DAssembly != null )
            m_viewItems.Add( new DictionaryEntry( typeof( CardflowView3D ), "Cardflow™ 3D view" ) );

          Views3DWarningVisibility = ( xceedWpf3DAssembly != null ) ? Visibility.Collapsed : Visibility.Visible;
        }

        return m_viewItems;
      }
    }

    #endregion ViewItems Property

    #region ViewManager Property

    public ViewManager ViewManager
    {
      get
      {
        return m_viewManager;
      }
    }

    #endregion ViewManager Property

    #region ViewType Property

    public Type ViewType
    {
      get
      {
        object val = null;
        // The cached view type, else the type of the grid's View. GetDataGridControlPropertyValue
        // looks up the cache under View, not ViewType, so it reads the model value or, when none
        // is set, the sample grid's View. Only a null there gives the default view type, and a
        // value that is not a UIViewBase reads as null (unknown).
        if( !( m_cacheActivated && this.GetCacheValue( "ViewType", ref val ) ) )
        {
          object viewPropertyValue = this.GetDataGridControlPropertyValue( DataGridControl.ViewProperty );
          if( viewPropertyValue == null )
            val = ViewManager.DefaultDataGridViewType;
          else if( !typeof( UIViewBase ).IsAssignableFrom( viewPropertyValue.GetType() ) )
            val = null;
          else
            val = viewPropertyValue.GetType();
        }

        return val as Type;
      }
      set
      {
        // There is no equality test, so each assignment rebuilds the sample view and the theme
        // list.
        if( m_cacheActivated )
        {
          // Going back to the construction-time view type drops the pending entry, so CommitCache
          // does not reassign the view. Otherwise InsertCacheValue keeps the entry at the front of
          // the list, so the view is assigned before any view property is replayed.
          if( value == m_initialViewType )
            this.RemoveCacheValue( "ViewType" );
          else
            this.InsertCacheValue( "ViewType", value );
        }
        else
        {
          // During CommitCache, the view manager assigns the new view in the model.
          m_viewManager.AssignNewView( value );
        }

        m_defaultValuesSourceDataGrid.View = ( UIViewBase )Activator.CreateInstance( value );
        // The current theme is kept on the sample view only if the new view supports it; otherwise
        // the fresh view keeps its own theme.
        if( ( this.GetValidThemeType() != ViewManager.DefaultThemeType ) && Theme.IsViewSupported( value, this.ThemeType ) )
          ( ( ViewBase )m_defaultValuesSourceDataGrid.View ).Theme = ( Theme )Activator.CreateInstance( this.ThemeType );

        // The theme list depends on the view family, so it is rebuilt.
        this.UpdateThemeItems();

        this.OnPropertyChanged( "ViewType" );
        this.OnPropertyChanged( "IsViewTypeUnknown" );

        if( m_cacheActivated )
          this.InvokeAllPropertyChanged();
      }
    }

    public Type GetValidViewType()
    {
      Type viewType = this.ViewType;
      if( viewType == null )
        viewType = ViewManager.DefaultDataGridViewType;

      return viewType;
    }

    public bool IsViewTypeUnknown
    {
      get
      {
        return ( this.ViewType == null ) ? true : false;
      }
    }

    #endregion ViewType Property

    #region Views3DWarningVisibility Property

    public Visibility Views3DWarningVisibility
    {
      get
      {
        return m_views3DWarningVisibility;
      }
      set
      {
        if( value != m_views3DWarningVisibility )
        {
          m_views3DWarningVisibility = value;
          this.OnPropertyChanged( "Views3DWarningVisibility" );
        }
      }
    }

    #endregion Views3DWarningVisibility Property

    #region ColumnStretchMode List Property

    public Dictionary<ColumnStretchMode, string> ColumnStretchModeList
    {
      get
      {
        if( s_columnStretchModeList == null )
        {
          s_columnStretchModeList = new Dictionary<ColumnStretchMode, string>();
          // None is labelled as star stretching; the other modes name which columns absorb the
          // remaining width.
          s_columnStretchModeList.Add( Xceed.Wpf.DataGrid.Views.ColumnStretchMode.None, "None (star stretching)" );
          s_columnStretchModeList.Add( Xceed.Wpf.DataGrid.Views.ColumnStretchMode.First, "Stretch first column" );
          s_columnStretchModeList.Add( Xceed.Wpf.DataGrid.Views.ColumnStretchMode.Last, "Stretch last column" );
          s_columnStretchModeList.Add( Xceed.Wpf.DataGrid.Views.ColumnStretchMode.All, "Stretch all columns" );
        }

        return s_columnStretchModeList;
      }
    }

    #endregion ColumnStretchMode List Property

    #region DashStyle List Property

    public Dictionary<DashStyle, string> DashStyleList
    {
      get
      {
        if( s_dashStyleList == null )
        {
          s_dashStyleList = new Dictionary<DashStyle, string>();
          s_dashStyleList.Add( DashStyles.Solid, "Solid" );
          s_dashStyleList.Add( DashStyles.Dot, "Dot" );
          s_dashStyleList.Add( DashStyles.Dash, "Dash" );
          s_dashStyleList.Add( DashStyles.DashDot, "DashDot" );
          s_dashStyleList.Add( DashStyles.DashDotDot, "DashDotDot" );
        }

        return s_dashStyleList;
      }
    }

    #endregion DashStyle List Property

    #region GridLocation List Property

    /// <summary>
    /// One list shared by the column manager row, group-by control, filter row and insertion row
    /// locations.
    /// </summary>
    public Dictionary<GridLocation, string> GridLocationList
    {
      get
      {
        if( s_gridLocationList == null )
        {
          s_gridLocationList = new Dictionary<GridLocation, string>();
          s_gridLocationList.Add( GridLocation.None, "None" );
          s_gridLocationList.Add( GridLocation.FixedHeaders, "Fixed headers" );
          s_gridLocationList.Add( GridLocation.Headers, "Headers" );
          s_gridLocationList.Add( GridLocation.Footers, "Footers" );
          s_gridLocationList.Add( GridLocation.FixedFooters, "Fixed footers" );
        }

        return s_gridLocationList;
      }
    }

    #endregion GridLocation List Property

    #region InsertionMode List Property

    public Dictionary<InsertionMode, string> InsertionModeList
    {
      get
      {
        if( s_insertionModeList == null )
        {

          s_insertionModeList = new Dictionary<InsertionMode, string>();
          s_insertionModeList.Add( Xceed.Wpf.DataGrid.InsertionMode.Default, "Default" );
          s_insertionModeList.Add( Xceed.Wpf.DataGrid.InsertionMode.Continuous, "Continuous" );
        }

        return s_insertionModeList;
      }
    }

    #endregion InsertionMode List Property

    #region NavigationBehavior List Property

    public Dictionary<NavigationBehavior, string> NavigationBehaviorList
    {
      get
      {
        if( s_navigationBehaviorList == null )
        {
          s_navigationBehaviorList = new Dictionary<NavigationBehavior, string>();
          s_navigationBehaviorList.Add( Xceed.Wpf.DataGrid.NavigationBehavior.None, "None" );
          s_navigationBehaviorList.Add( Xceed.Wpf.DataGrid.NavigationBehavior.RowOnly, "Row-based" );
          s_navigationBehaviorList.Add( Xceed.Wpf.DataGrid.NavigationBehavior.CellOnly, "Cell-based" );
          s_navigationBehaviorList.Add( Xceed.Wpf.DataGrid.NavigationBehavior.RowOrCell, "Both" );
        }

        return s_navigationBehaviorList;
      }
    }

    #endregion NavigationBehavior List Property

    #region CardflowView3DPreset List Property

    public Dictionary<ResourceDictionary, string> CardflowView3DPresetList
    {
      get
      {
        // Built once per process: the Default marker dictionary plus one dictionary per preset
        // file in the design assembly's Resources folder. Assigning Source loads each file
        // immediately.
        if( s_cardflowView3DPresetList == null )
        {
          var absoluteUri = "pack://application:,,,/Xceed.Wpf.DataGrid.v7.3.VisualStudio.Design,Version=7.3.26614.9278,PublicKeyToken=ba83ff368b7563c6;component/Resources/";
          s_cardflowView3DPresetList = new Dictionary<ResourceDictionary, string>();

          s_cardflowView3DPresetList.Add( s_defaultValuesResourceDictionary, "Default" );
          ResourceDictionary resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "ElevatedPreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Elevated" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "CardStripPreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Card strip" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "StepUpPreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Step up" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "PerspectivePreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Perspective" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "TrainPreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Train" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "HeroicPreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Heroic" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "WingsPreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Wings" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "BoxPreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Box" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "CatwalkPreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Catwalk" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "ShufflePreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Shuffle" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "CornerPreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Corner" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "DominoPreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Domino" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "CubePreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Cube" );
          resourceDictionary = new ResourceDictionary();
          resourceDictionary.Source = new Uri( absoluteUri + "BlackHolePreset.xaml" );
          s_cardflowView3DPresetList.Add( resourceDictionary, "Black hole" );
        }

        return s_cardflowView3DPresetList;
      }
    }

    #endregion CardflowView3DPreset List Property

    #region SelectionMode List Property

    public Dictionary<SelectionMode, string> SelectionModeList
    {
      get
      {
        if( s_selectionModeList == null )
        {
          s_selectionModeList = new Dictionary<SelectionMode, string>();
          s_selectionModeList.Add( System.Windows.Controls.SelectionMode.Single, "Single" );
          s_selectionModeList.Add( System.Windows.Controls.SelectionMode.Multiple, "Multiple" );
          s_selectionModeList.Add( System.Windows.Controls.SelectionMode.Extended, "Extended" );
        }

        return s_selectionModeList;
      }
    }

    #endregion SelectionMode List Property

    #region ScrollTipVerticalAlignment List Property

    public Dictionary<VerticalAlignment, string> VerticalAlignmentList
    {
      get
      {
        if( s_verticalAlignmentList == null )
        {
          s_verticalAlignmentList = new Dictionary<VerticalAlignment, string>();
          s_verticalAlignmentList.Add( VerticalAlignment.Top, "Top" );
          s_verticalAlignmentList.Add( VerticalAlignment.Bottom, "Bottom" );
          s_verticalAlignmentList.Add( VerticalAlignment.Center, "Center" );
          s_verticalAlignmentList.Add( VerticalAlignment.Stretch, "Stretch" );
        }

        return s_verticalAlignmentList;
      }
    }

    #endregion ScrollTipVerticalAlignment List Property

    #region ScrollTipHorizontalAlignment List Property

    public Dictionary<HorizontalAlignment, string> HorizontalAlignmentList
    {
      get
      {
        if( s_horizontalAlignmentList == null )
        {
          s_horizontalAlignmentList = new Dictionary<HorizontalAlignment, string>();
          s_horizontalAlignmentList.Add( HorizontalAlignment.Left, "Left" );
          s_horizontalAlignmentList.Add( HorizontalAlignment.Right, "Right" );
          s_horizontalAlignmentList.Add( HorizontalAlignment.Center, "Center" );
          s_horizontalAlignmentList.Add( HorizontalAlignment.Stretch, "Stretch" );
        }

        return s_horizontalAlignmentList;
      }
    }

    #endregion ScrollTipHorizontalAlignment List Property

    #region TextTrimming List Property

    public Dictionary<TextTrimming, string> TextTrimmingList
    {
      get
      {
        if( s_textTrimmingList == null )
        {
          s_textTrimmingList = new Dictionary<TextTrimming, string>();
          s_textTrimmingList.Add( TextTrimming.None, "No trimming" );
          s_textTrimmingList.Add( TextTrimming.WordEllipsis, "Word Ellipsis" );
          s_textTrimmingList.Add( TextTrimming.CharacterEllipsis, "Character Ellipsis" );
        }

        return s_textTrimmingList;
      }
    }

    #endregion TextTrimming List Property

    #region TextWrapping List Property

    public Dictionary<TextWrapping, string> TextWrappingList
    {
      get
      {
        if( s_textWrappingList == null )
        {
          s_textWrappingList = new Dictionary<TextWrapping, string>();
          s_textWrappingList.Add( TextWrapping.NoWrap, "No wrapping" );
          s_textWrappingList.Add( TextWrapping.Wrap, "Wrap" );
          s_textWrappingList.Add( TextWrapping.WrapWithOverflow, "Wrap with overflow" );
        }

        return s_textWrappingList;
      }
    }

    #endregion TextWrapping List Property

    #region UpdateSourceTrigger List Property

    public Dictionary<DataGridUpdateSourceTrigger, string> UpdateSourceTriggerList
    {
      get
      {
        if( s_updateSourceTriggerList == null )
        {
          s_updateSourceTriggerList = new Dictionary<DataGridUpdateSourceTrigger, string>();
          s_updateSourceTriggerList.Add( DataGridUpdateSourceTrigger.RowEndingEdit, "Row ending edit" );
          s_updateSourceTriggerList.Add( DataGridUpdateSourceTrigger.CellEndingEdit, "Cell ending edit" );
          s_updateSourceTriggerList.Add( DataGridUpdateSourceTrigger.CellContentChanged, "Cell content changed" );
        }

        return s_updateSourceTriggerList;
      }
    }

    #endregion UpdateSourceTrigger List Property

    #region CommitCache Method

    public void CommitCache()
    {
      Type dataContextType = typeof( DataGridConfigurationData );
      bool isViewTypeInCacheDetected = false;

      List<string> propertyNameList = new List<string>();

      // Turning caching off makes every setter invoked below write into the model. Each setter
      // still compares with the current model value first, so equal values are skipped.
      m_cacheActivated = false;
      foreach( CacheEntry cacheEntry in m_cacheValueList )
      {
        if( cacheEntry.PropertyName == "ViewType" )
          isViewTypeInCacheDetected = true;

        // A cached ThemeType met before any ViewType entry, on a grid whose view was never
        // assigned, first gets a view of the current type so the theme has a view to be set on.
        // This also triggers the carry-over below.
        if( !isViewTypeInCacheDetected && ( cacheEntry.PropertyName == "ThemeType" ) && this.ViewManager.ViewNeverAssigned )
        {
          this.ViewManager.AssignNewView( this.ViewType );
          isViewTypeInCacheDetected = true;
        }

        // Names applied explicitly are remembered, so the carry-over below does not overwrite
        // them.
        propertyNameList.Add( cacheEntry.PropertyName );
        // Every cache key must be a public property name of this class, otherwise GetProperty
        // returns null here.
        dataContextType.GetProperty( cacheEntry.PropertyName ).SetValue( this, cacheEntry.Value, null );
      }

      //Apply properties of initial view
      if( isViewTypeInCacheDetected )
      {
        // Carries the original view's values onto the new view for properties that were not
        // edited. Entries whose value type doesn't fit the property, or whose setter throws, are
        // skipped.
        foreach( CacheEntry cacheEntry in m_initialViewCacheValueList )
        {
          if( !propertyNameList.Contains( cacheEntry.PropertyName ) )
          {
            PropertyInfo pInfo = dataContextType.GetProperty( cacheEntry.PropertyName );
            if( pInfo.PropertyType.IsAssignableFrom( cacheEntry.Value.GetType() ) )
            {
              try
              {
                pInfo.SetValue( this, cacheEntry.Value, null );
              }
              catch
              {
              }
            }
          }
        }

        // Properties of the original view that this class does not expose are copied directly onto
        // the new view item; each failure is ignored on its own.
        ModelItem view = m_viewManager.GetViewModelItem( false );
        if( view != null )
        {
          // Apply properties of new view
          foreach( CacheEntry cacheEntry in m_initialViewItselfCacheValueList )
          {
            try
            {
              view.Properties[ cacheEntry.PropertyName ].SetValue( cacheEntry.Value );
            }
            catch
            {
            }
          }
        }
      }

      // Columns and surface configurations are saved after all option properties, while caching is
      // still off.
      this.SaveColumnsModifications();
      m_surfaceConfigurationsManager.SaveModifications();
      // Only the pending list is emptied; the initial-view snapshots stay as they are.
      m_cacheValueList.Clear();
      m_cacheActivated = true;
    }

    #endregion CommitCache Method

    #region ApplyCardflowView3DStyle Method

    public void ApplyCardflowView3DStyle( ResourceDictionary resourceDictionary )
    {
      // Every CardflowView3D-tagged property is first reset to a fresh CardflowView3D's defaults.
      // A null dictionary or the "Default" marker stops after this reset.
      this.ResetCardflowView3DProperties();

      if( ( resourceDictionary != null ) && ( resourceDictionary != s_defaultValuesResourceDictionary ) )
      {
        // The preset style is looked up by its implicit type key first, then by scanning the
        // values for any Style that targets CardflowView3D.
        Style preset = resourceDictionary[ typeof( CardflowView3D ) ] as Style;
        if( preset == null )
        {
          foreach( var value in resourceDictionary.Values )
          {
            var style = value as System.Windows.Style;
            if( style != null && style.TargetType == typeof( CardflowView3D ) )
            {
              preset = style;
              break;
            }
          }
        }

        if( preset != null )
        {
          foreach( Setter setter in preset.Setters )
          {
            // Each setter's dependency property name must match a property of this class, and
            // unmatched setters are skipped. Values go through the normal setters, so they are
            // cached and notified.
            PropertyInfo propertyInfo = typeof( DataGridConfigurationData ).GetProperty( setter.Property.Name );
            if( propertyInfo != null )
            {
              propertyInfo.SetValue( this, setter.Value, null );
            }
          }
        }
      }
    }

    #endregion ApplyCardflowView3DStyle Method

    #region ExportCardflowView3DStyle Method

    /// <summary>
    /// Writes the current 3D settings as a resource dictionary holding one implicit CardflowView3D
    /// style, as indented XAML without an XML declaration. A property is emitted only if it is
    /// tagged for CardflowView3D, has a non-null value, has a matching ...Property field, and
    /// differs from a fresh CardflowView3D's value. Example: a FieldOfView equal to the view's
    /// default produces no setter.
    /// </summary>
    public void ExportCardflowView3DStyle( string fileName )
    {
      if( fileName == null )
        throw new ArgumentNullException( "fileName" );

      CardflowView3D cardflowView3D = new CardflowView3D();
      ResourceDictionary resourceDictionary = new ResourceDictionary();

      Style style = new Style( typeof( CardflowView3D ) );
      foreach( PropertyInfo propertyInfo in typeof( DataGridConfigurationData ).GetProperties() )
      {
        object[] attributes = propertyInfo.GetCustomAttributes( typeof( ViewRelatedPropertyAttribute ), true );
        if( ( attributes.Length > 0 )
        && ( ( ( ViewRelatedPropertyAttribute )attributes[ 0 ] ).ViewType == typeof( CardflowView3D ) ) )
        {
          // Nullable values box to their underlying value, so they compare directly with the CLR
          // property value of the fresh view.
          object valueObject = propertyInfo.GetValue( this, null );
          if( valueObject != null )
          {
            FieldInfo dependencyPropertyFieldInfo = typeof( CardflowView3D ).GetField( propertyInfo.Name + "Property" );
            if( ( dependencyPropertyFieldInfo != null )
            && !object.Equals( typeof( CardflowView3D ).GetProperty( propertyInfo.Name ).GetValue( cardflowView3D, null ), valueObject ) )
            {
              DependencyProperty dependencyProperty = ( DependencyProperty )dependencyPropertyFieldInfo.GetValue( null );
              style.Setters.Add( new Setter( dependencyProperty, valueObject ) );
            }
          }
        }
      }

      resourceDictionary.Add( typeof( CardflowView3D ), style );

      XmlWriterSettings xmlSetting = new XmlWriterSettings();
      xmlSetting.Indent = true;
      xmlSetting.OmitXmlDeclaration = true;

      // XmlWriter.Create creates or overwrites the file named by fileName.
      using( XmlWriter xw = XmlWriter.Create( fileName, xmlSetting ) )
      {
        System.Windows.Markup.XamlWriter.Save( resourceDictionary, xw );
      }
    }

    /// <summary>
    /// For each CardflowView3D-tagged property, any pending edit is dropped, with notifications if
    /// one existed. If the value then seen, from the snapshot or the model, differs from a fresh
    /// CardflowView3D's default, the default is set through the property so it is cached. Example:
    /// markup holding a non-default SideCardsCount gets a pending edit that restores the default.
    /// </summary>
    void ResetCardflowView3DProperties()
    {
      CardflowView3D cardflowView3D = new CardflowView3D();

      foreach( PropertyInfo propertyInfo in typeof( DataGridConfigurationData ).GetProperties() )
      {
        object[] attributes = propertyInfo.GetCustomAttributes( typeof( ViewRelatedPropertyAttribute ), true );
        if( ( attributes.Length > 0 )
        && ( ( ( ViewRelatedPropertyAttribute )attributes[ 0 ] ).ViewType == typeof( CardflowView3D ) ) )
        {
          // Every such property must exist by name on CardflowView3D, otherwise GetProperty
          // returns null.
          object defaultValue = typeof( CardflowView3D ).GetProperty( propertyInfo.Name ).GetValue( cardflowView3D, null );
          if( this.RemoveCacheValue( propertyInfo.Name ) )
          {
            this.OnPropertyChanged( propertyInfo.Name );
            this.OnPropertyChanged( "Is" + propertyInfo.Name + "Unknown" );
          }

          if( !object.Equals( defaultValue, propertyInfo.GetValue( this, null ) ) )
          {
            propertyInfo.SetValue( this, defaultValue, null );
          }
        }
      }
    }
    #endregion ExportCardflowView3DStyle Method

    #region InvokeAllPropertyChanged Method

    /// <summary>
    /// Raises a notification for every public instance property declared here, so bindings re-read
    /// values whose defaults moved with a view or theme change.
    /// </summary>
    void InvokeAllPropertyChanged()
    {
      foreach( var propertyInfo in typeof( DataGridConfigurationData ).GetProperties(
        BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly ) )
      {
        this.OnPropertyChanged( propertyInfo.Name );
      }
    }

    #endregion InvokeAllPropertyChanged Method

    #region GetDataGridControlPropertyValue Method

    /// <summary>
    /// Grid-level read: the pending edit keyed by the dependency property name, else the model
    /// value when set, else the sample grid's value for that property.
    /// </summary>
    object GetDataGridControlPropertyValue( DependencyProperty dependencyProperty )
    {
      object val = dependencyProperty.DefaultMetadata.DefaultValue;
      if( !( m_cacheActivated && this.GetCacheValue( dependencyProperty.Name, ref val ) ) )
      {
        if( m_gridMI.Properties[ dependencyProperty.Name ].IsSet )
        {
          val = m_gridMI.Properties[ dependencyProperty.Name ].Value.GetCurrentValue();
        }
        else
        {
          // The sample grid carries the pending view and theme, so unset values reflect those
          // choices.
          val = m_defaultValuesSourceDataGrid.GetValue( dependencyProperty );
        }
      }

      return val;
    }

    #endregion GetDataGridControlPropertyValue Method

    #region SetDataGridControlPropertyValue Method

    /// <summary>
    /// propertyName has to name three things at once: the grid's model property, the cache key that
    /// CommitCache replays, and the property of this class that is notified.
    /// </summary>
    void SetDataGridControlPropertyValue( string propertyName, object value )
    {
      if( m_cacheActivated )
      {
        this.AddCacheValue( propertyName, value );
      }
      else
      {
        m_gridMI.Properties[ propertyName ].SetValue( value );
      }

      this.OnPropertyChanged( propertyName );
      this.OnPropertyChanged( "Is" + propertyName + "Unknown" );
    }

    #endregion SetDataGridControlPropertyValue Method

    #region GetViewPropertyValue Method

    object GetViewPropertyValue( string propertyName )
    {
      object val = null;

      // Precedence while caching: pending edit, then the initial-view snapshot, then, if a view
      // type change is pending, the new view's default from the sample view.
      if( m_cacheActivated )
      {
        if( this.GetCacheValue( propertyName, ref val ) )
          return val;

        if( this.GetInitialViewValue( propertyName, ref val ) )
          return val;

        // With a new view pending, the old view's model values no longer apply, so only defaults
        // are returned; the ViewType lookup overwrites val, but that value is not used.
        if( this.GetCacheValue( "ViewType", ref val ) )
          return this.GetViewPropertyDefaultValue( propertyName );
      }

      ModelItem viewMI = m_viewManager.GetViewModelItem( false );
      // With no view item in the model, the value comes from the sample view instead.
      if( viewMI == null )
        return this.GetViewPropertyDefaultValue( propertyName );

      ModelProperty viewMI_propertyMP = viewMI.Properties.Find( propertyName );
      if( ( viewMI_propertyMP == null ) || !viewMI_propertyMP.IsSet )
        return this.GetViewPropertyDefaultValue( propertyName );

      return viewMI_propertyMP.Value.GetCurrentValue();
    }

    /// <summary>
    /// Takes both view snapshots at construction, and only when a view item exists.
    /// </summary>
    void SetInitialViewValues()
    {
      ModelItem viewMI = m_viewManager.GetViewModelItem( false );
      if( viewMI != null )
      {
        foreach( ModelProperty viewMI_propertyMP in viewMI.Properties )
        {
          // Keeps only simple values that are set; View, Theme and every name this class exposes
          // are handled elsewhere.
          if( viewMI_propertyMP.IsSet
          && !viewMI_propertyMP.IsCollection && !viewMI_propertyMP.IsDictionary
          && ( viewMI_propertyMP.Name != "View" ) && ( viewMI_propertyMP.Name != "Theme" )
          && ( typeof( DataGridConfigurationData ).GetProperty( viewMI_propertyMP.Name ) == null ) )
          {
            m_initialViewItselfCacheValueList.Add( new CacheEntry( viewMI_propertyMP.Name, viewMI_propertyMP.Value.GetCurrentValue() ) );
          }
        }

        // Includes non-public properties; each view-tagged property that is set on the view is
        // recorded under its own name.
        foreach( PropertyInfo pInfo in typeof( DataGridConfigurationData ).GetProperties( BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance ) )
        {
          if( pInfo.GetCustomAttributes( typeof( ViewRelatedPropertyAttribute ), true ).Length > 0 )
          {

            ModelProperty viewMI_propertyMP = viewMI.Properties.Find( pInfo.Name );
            if( viewMI_propertyMP != null && viewMI_propertyMP.IsSet )
            {
              m_initialViewCacheValueList.Add( new CacheEntry( pInfo.Name, viewMI_propertyMP.Value.GetCurrentValue() ) );
            }
          }
        }

        // The theme is recorded by its item type, which the ThemeType getter returns as is.
        ModelProperty themeMP = viewMI.Properties.Find( "Theme" );
        if( themeMP != null && themeMP.IsSet )
        {
          m_initialViewCacheValueList.Add( new CacheEntry( "ThemeType", themeMP.Value.ItemType ) );
        }

        // These two come from the view manager rather than from a view property, and they are
        // recorded even when unset.
        m_initialViewCacheValueList.Add( new CacheEntry( "FilterRowLocation", m_viewManager.GetFilterRowLocation() ) );
        m_initialViewCacheValueList.Add( new CacheEntry( "InsertionRowLocation", m_viewManager.GetInsertionRowLocation() ) );
      }
    }

    /// <summary>
    /// Linear search that returns the first entry of that name; value is left untouched when there
    /// is none.
    /// </summary>
    bool GetInitialViewValue( string propertyName, ref object value )
    {
      foreach( CacheEntry cacheEntry in m_initialViewCacheValueList )
      {
        if( cacheEntry.PropertyName == propertyName )
        {
          value = cacheEntry.Value;

          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Reads the same-named CLR property from the sample view by reflection; returns null when that
    /// view type has no such property.
    /// </summary>
    object GetViewPropertyDefaultValue( string propertyName )
    {
      PropertyInfo pInfo = m_defaultValuesSourceDataGrid.View.GetType().GetProperty( propertyName );
      if( pInfo != null )
        return pInfo.GetValue( m_defaultValuesSourceDataGrid.View, null );

      return null;
    }

    #endregion GetViewPropertyValue Method

    #region SetViewPropertyValue Method

    /// <summary>
    /// With caching off, asks the view manager for the view item passing true, unlike the reads,
    /// which pass false, and writes the property only if the view type has it. A value the model
    /// rejects is replaced by the property's default.
    /// </summary>
    void SetViewPropertyValue( string propertyName, object value )
    {
      if( m_cacheActivated )
      {
        this.AddCacheValue( propertyName, value );
      }
      else
      {
        ModelProperty mp = m_viewManager.GetViewModelItem( true ).Properties.Find( propertyName );
        if( mp != null )
        {
          try
          {
            mp.SetValue( value );
          }
          catch
          {
            mp.SetValue( mp.DefaultValue );
          }
        }
      }

      // Names with no property here, such as Theme, produce no notification.
      if( typeof( DataGridConfigurationData ).GetProperty( propertyName ) != null )
      {
        this.OnPropertyChanged( propertyName );
        this.OnPropertyChanged( "Is" + propertyName + "Unknown" );
      }
    }

    void ClearViewPropertyValue( string propertyName )
    {
      // Only ThemeType calls this, for the default theme, and only with caching off.
      ModelProperty mp = m_viewManager.GetViewModelItem( true ).Properties.Find( propertyName );
      if( mp != null )
        mp.ClearValue();
    }

    #endregion SetViewPropertyValue Method

    #region GetThemePropertyValue Method

    /// <summary>
    /// Theme-level read: the pending edit, else the property set on the view's Theme item;
    /// otherwise the dependency property's own default rather than a sample-grid value.
    /// </summary>
    object GetThemePropertyValue( DependencyProperty dependencyProperty )
    {
      object val = dependencyProperty.DefaultMetadata.DefaultValue;
      if( !( m_cacheActivated && this.GetCacheValue( dependencyProperty.Name, ref val ) ) )
      {
        ModelItem viewMI = m_viewManager.GetViewModelItem( false );
        if( viewMI != null )
        {
          ModelProperty themeMP = viewMI.Properties.Find( "Theme" );
          if( ( themeMP != null ) && ( themeMP.Value != null ) )
          {
            ModelProperty themePropertyMP = themeMP.Value.Properties.Find( dependencyProperty.Name );
            if( themePropertyMP != null && themePropertyMP.IsSet )
            {
              val = themePropertyMP.Value.GetCurrentValue();
            }
          }
        }
      }

      return val;
    }

    #endregion GetThemePropertyValue Method

    #region SetThemePropertyValue Method

    /// <summary>
    /// With caching off, the value is written only if the view has a Theme item exposing that
    /// property; otherwise nothing is written, but the notifications below are still raised.
    /// </summary>
    void SetThemePropertyValue( string propertyName, object value )
    {
      if( m_cacheActivated )
      {
        this.AddCacheValue( propertyName, value );
      }
      else
      {
        ModelItem viewMI = m_viewManager.GetViewModelItem( false );
        if( viewMI != null )
        {
          ModelProperty themeMP = viewMI.Properties.Find( "Theme" );
          if( ( themeMP != null ) && ( themeMP.Value != null ) )
          {
            ModelProperty themePropertyMP = themeMP.Value.Properties.Find( propertyName );
            if( themePropertyMP != null )
              themePropertyMP.SetValue( value );
          }
        }
      }

      this.OnPropertyChanged( propertyName );
      this.OnPropertyChanged( "Is" + propertyName + "Unknown" );
    }

    #endregion SetThemePropertyValue Method

    #region GetCacheValue Method

    /// <summary>
    /// Returns the pending value of propertyName if there is one and leaves value untouched
    /// otherwise; a cached null counts as found.
    /// </summary>
    bool GetCacheValue( string propertyName, ref object value )
    {
      foreach( CacheEntry cacheEntry in m_cacheValueList )
      {
        if( cacheEntry.PropertyName == propertyName )
        {
          value = cacheEntry.Value;
          return true;
        }
      }

      return false;
    }

    #endregion GetCacheValue Method

    #region GetResourceStyleSetterValue Method

    object GetResourceStyleSetterValue( Type targetType, DependencyProperty sourceDP )
    {
      // Uses the dependency property's name as the cache key.
      return this.GetResourceStyleSetterValue( targetType, sourceDP, null );
    }

    /// <summary>
    /// Finds the first Style in the grid's Resources keyed by targetType and returns the value of
    /// its Setter for sourceDP. With no such setter, or no Resources dictionary, the dependency
    /// property default is returned.
    /// </summary>
    object GetResourceStyleSetterValue( Type targetType, DependencyProperty sourceDP, string internalAlias )
    {
      object val = sourceDP.DefaultMetadata.DefaultValue;
      string propertyName = ( internalAlias == null ) ? sourceDP.Name : internalAlias;

      if( !( m_cacheActivated && this.GetCacheValue( propertyName, ref val ) ) )
      {
        ModelItemDictionary dictionaryMID = m_gridMI.Properties[ "Resources" ].Dictionary;
        if( dictionaryMID != null )
        {
          foreach( KeyValuePair<ModelItem, ModelItem> pair in dictionaryMID )
          {
            TypeExtension typeExtension = pair.Key.GetCurrentValue() as TypeExtension;

            if( pair.Value.ItemType == typeof( Style ) )
            {
              // && binds tighter than ||: a key matches if it is a TypeExtension for targetType,
              // or is targetType itself.
              if( ( typeExtension != null ) && ( typeExtension.Type == targetType ) || object.Equals( pair.Key.GetCurrentValue(), targetType ) )
              {
                foreach( var styleSetter in pair.Value.Properties[ "Setters" ].Collection )
                {
                  var styleSetterProperty = styleSetter.Properties[ "Property" ];
                  // An unset setter Property falls back to its model default. Dependency
                  // properties are compared by reference, since each is a single registered
                  // instance.
                  if( ( styleSetterProperty.IsSet ? styleSetterProperty.Value.GetCurrentValue() : styleSetterProperty.DefaultValue ) == sourceDP )
                  {
                    var styleSetterValue = styleSetter.Properties[ "Value" ];
                    val = styleSetterValue.IsSet ? styleSetterValue.Value.GetCurrentValue() : styleSetterValue.DefaultValue;
                    return val;
                  }
                }

                // Only the first style keyed by the target type is examined.
                break;
              }
            }
          }
        }
      }

      return val;
    }

    #endregion GetResourceStyleSetterValue Method

    #region SetResourceStyleSetterValue Method

    void SetResourceStyleSetterValue( Type targetType, DependencyProperty sourceDP, object value )
    {
      this.SetResourceStyleSetterValue( targetType, sourceDP, null, value );
    }

    /// <summary>
    /// With caching off, makes sure the grid has Resources, a Style keyed by targetType and a
    /// Setter for sourceDP, creating each when missing, then sets the setter's value. Example: a
    /// grid with no Resources gets a dictionary holding a Style keyed by x:Type ScrollTip with one
    /// Setter.
    /// </summary>
    void SetResourceStyleSetterValue( Type targetType, DependencyProperty sourceDP, string internalAlias, object value )
    {
      string propertyName = ( internalAlias == null ) ? sourceDP.Name : internalAlias;
      if( m_cacheActivated )
      {
        this.AddCacheValue( propertyName, value );
      }
      else
      {
        var resourcesProperty = m_gridMI.Properties[ "Resources" ];
        ModelItemDictionary dictionaryMID;
        // An unset Resources property is first given a new ResourceDictionary, and the model
        // dictionary of that value is used.
        if( resourcesProperty.IsSet )
          dictionaryMID = resourcesProperty.Dictionary;
        else
          dictionaryMID = resourcesProperty.SetValue( new ResourceDictionary() ) as ModelItemDictionary;

        ModelItem styleForTargetType = null;
        foreach( KeyValuePair<ModelItem, ModelItem> pair in dictionaryMID )
        {
          TypeExtension typeExtension = pair.Key.GetCurrentValue() as TypeExtension;

          if( pair.Value.ItemType == typeof( Style ) )
          {
            if( ( typeExtension != null ) && ( typeExtension.Type == targetType ) || object.Equals( pair.Key.GetCurrentValue(), targetType ) )
            {
              styleForTargetType = pair.Value;
              break;
            }
          }
        }

        if( styleForTargetType == null )
        {
          // A new style is keyed with a TypeExtension; Add returns the key's model item, which
          // then fetches the style's model item.
          var typeExtension = dictionaryMID.Add( new TypeExtension( targetType ), new Style( targetType ) );
          styleForTargetType = dictionaryMID[ typeExtension ];
        }

        var stylesCollection = styleForTargetType.Properties[ "Setters" ].Collection;
        ModelItem setterForSourceDP = null;

        foreach( var styleSetter in stylesCollection )
        {
          var styleSetterProperty = styleSetter.Properties[ "Property" ];
          if( ( styleSetterProperty.IsSet ? styleSetterProperty.Value.GetCurrentValue() : styleSetterProperty.DefaultValue ) == sourceDP )
          {
            setterForSourceDP = styleSetter;
            break;
          }
        }

        if( setterForSourceDP == null )
        {
          // A new Setter gets its Property and then its Value before it is added to the style's
          // collection.
          setterForSourceDP = ModelFactory.CreateItem( m_editingContext, typeof( Setter ) );
          setterForSourceDP.Properties[ "Property" ].SetValue( sourceDP );
          setterForSourceDP.Properties[ "Value" ].SetValue( value );
          stylesCollection.Add( setterForSourceDP );
        }
        else
        {
          setterForSourceDP.Properties[ "Value" ].SetValue( value );
        }
      }

      this.OnPropertyChanged( propertyName );
      this.OnPropertyChanged( "Is" + propertyName + "Unknown" );
    }

    #endregion SetResourceStyleSetterValue Method

    #region AddCacheValue Method

    /// <summary>
    /// Replaces any entry of the same name by removing it and appending a new one, so each name
    /// occurs once and the list follows last-write order, which is also the CommitCache replay
    /// order. Example: writing A, then B, then A again leaves the list as B, A.
    /// </summary>
    void AddCacheValue( string propertyName, object value )
    {
      foreach( CacheEntry cacheEntry in m_cacheValueList )
      {
        if( cacheEntry.PropertyName == propertyName )
        {
          m_cacheValueList.Remove( cacheEntry );
          break;
        }
      }

      m_cacheValueList.Add( new CacheEntry( propertyName, value ) );
    }

    /// <summary>
    /// Keeps a ViewType entry at index 0: it is updated in place if already first, otherwise a new
    /// entry is inserted at the front. The check looks for the name ViewType whatever propertyName
    /// is passed.
    /// </summary>
    void InsertCacheValue( string propertyName, object value )
    {
      if( m_cacheValueList.Count > 0 )
      {
        CacheEntry firstCacheEntry = m_cacheValueList[ 0 ];
        if( firstCacheEntry.PropertyName == "ViewType" )
        {
          firstCacheEntry.Value = value;
          return;
        }
      }

      m_cacheValueList.Insert( 0, new CacheEntry( propertyName, value ) );
    }

    #endregion AddCacheValue Method

    #region RemoveCacheValue Method

    /// <summary>
    /// Removes the first entry of that name and reports whether one was found.
    /// </summary>
    bool RemoveCacheValue( string propertyName )
    {
      foreach( CacheEntry cacheEntry in m_cacheValueList )
      {
        if( cacheEntry.PropertyName == propertyName )
        {
          m_cacheValueList.Remove( cacheEntry );
          return true;
        }
      }

      return false;
    }

    #endregion RemoveCacheValue Method

    #region ExtractColumns Method

    void ExtractColumns()
    {
      // Copies each model column into a ColumnItem and records its raw field name; m_columns is
      // created only when the grid has a Columns collection.
      ModelItemCollection columnMIC = m_gridMI.Properties[ "Columns" ].Collection;
      if( columnMIC != null )
      {
        m_columns = new ObservableCollection<ColumnItem>();

        // Extract the list of column items
        foreach( ModelItem columnMI in columnMIC )
        {
          ColumnItem column = DataGridConfigurationData.CreateColumnFromModelItem( columnMI );
          m_columns.Add( column );
          // The dictionary is keyed by item instance, so the original name survives a rename in
          // the UI.
          m_originalColumnNames.Add( column, column.GetRawFieldName() );
        }
      }
    }

    /// <summary>
    /// Copies every public writable property declared on ColumnItem from the model property of the
    /// same name. Properties whose model value is null are skipped, so the item keeps its own
    /// default there.
    /// </summary>
    static ColumnItem CreateColumnFromModelItem( ModelItem columnMI )
    {
      ColumnItem column = new ColumnItem();

      foreach( PropertyInfo pInfo in typeof( ColumnItem ).GetProperties( BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance ) )
      {
        if( pInfo.CanWrite )
        {
          ModelProperty propertyMI = columnMI.Properties[ pInfo.Name ];
          if( propertyMI.Value != null )
            pInfo.SetValue( column, propertyMI.Value.GetCurrentValue(), null );
        }
      }

      return column;
    }
    #endregion ExtractColumns Method

    #region SaveColumnsModifications Method

    /// <summary>
    /// Three passes, each model change in its own undo scope: update or add one model column per
    /// column item, remove model columns that match no item, then move model columns into the
    /// items' order.
    /// </summary>
    void SaveColumnsModifications()
    {
      ModelItemCollection columnMIC = m_gridMI.Properties[ "Columns" ].Collection;
      List<ModelItem> columnMIMatchColumnItemList = new List<ModelItem>();

      // First match the column by field name, and then update column properties.
      // This will preserve ColumnMI instances association inside the designer
      // which loose reference each time a ModelItem is removed from its collection.
      foreach( ColumnItem column in this.Columns )
      {
        bool matchingColumnFound = false;
        var fieldName = column.GetRawFieldName();

        // The original name takes precedence, so a renamed column still finds its model item; new
        // items use their current name.
        if( m_originalColumnNames.ContainsKey( column ) )
          fieldName = m_originalColumnNames[ column ];

        foreach( ModelItem columnMI in columnMIC )
        {
          ModelProperty fieldNameMP = columnMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnBase.FieldNameProperty ) ];
          var gridFieldName = fieldNameMP.IsSet ? fieldNameMP.Value.GetCurrentValue() : fieldNameMP.DefaultValue;

          // Each model column can be matched only once, so two items with the same name take two
          // different model columns.
          if( ( fieldName == gridFieldName ) && !columnMIMatchColumnItemList.Contains( columnMI ) )
          {
            using( ModelEditingScope edit = m_gridMI.BeginEdit( "Modify Column " + fieldName ) )
            {
              // The scope is completed only if some property was written, and reverted otherwise.
              if( DataGridConfigurationData.UpdateColumnMI( column, columnMI ) )
                edit.Complete();
              else
                edit.Revert();
            }

            columnMIMatchColumnItemList.Add( columnMI );
            matchingColumnFound = true;
            break;
          }
        }

        if( !matchingColumnFound )
        {
          // An unmatched item becomes a new Column model item that receives the item's values
          // before it is added.
          using( ModelEditingScope edit = m_gridMI.BeginEdit( "Add Column " + column.FieldName.ToString() ) )
          {
            ModelItem columnMI = ModelFactory.CreateItem( m_editingContext, typeof( Column ) );

            DataGridConfigurationData.UpdateColumnMI( column, columnMI );

            columnMIC.Add( columnMI );
            edit.Complete();
          }
        }
      }

      // Remove column grid left over (orphan)
      List<ModelItem> orphanColumns = new List<ModelItem>( columnMIC );
      // Starts from a copy of all model columns and strikes out each one whose field name matches
      // an item's current name; whatever remains is removed. Current names are used because
      // renamed model columns were already updated in the first pass.
      foreach( ModelItem columnMI in columnMIC )
      {
        ModelProperty fieldNameMP = columnMI.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnBase.FieldNameProperty ) ];
        var gridFieldName = fieldNameMP.IsSet ? fieldNameMP.Value.GetCurrentValue() : fieldNameMP.DefaultValue;

        foreach( ColumnItem column in this.Columns )
        {
          if( column.GetRawFieldName() == gridFieldName )
          {
            orphanColumns.Remove( columnMI );
            break;
          }
        }
      }

      foreach( ModelItem columnMI in orphanColumns )
      {
        ModelProperty fieldNameMP = columnMI.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnBase.FieldNameProperty ) ];
        var gridFieldName = fieldNameMP.IsSet ? fieldNameMP.Value.GetCurrentValue() : fieldNameMP.DefaultValue;

        using( ModelEditingScope edit = m_gridMI.BeginEdit( "Remove Column " + gridFieldName ) )
        {
          columnMIC.Remove( columnMI );
          edit.Complete();
        }
      }

      // Finally bring ColumnMI back in the same order as their corresponding ColumnItems
      using( ModelEditingScope edit = m_gridMI.BeginEdit( "Reorder Columns" ) )
      {
        // The reorder scope is completed only if some column moved. Example: items B, A with model
        // columns A, B: B is found at index 1 and moved to 0, giving B, A; A is then already at
        // index 1.
        bool doComplete = false;

        foreach( ColumnItem column in this.Columns )
        {
          var fieldName = column.GetRawFieldName();

          foreach( ModelItem columnMI in columnMIC )
          {
            ModelProperty fieldNameMP = columnMI.Properties[
                  DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnBase.FieldNameProperty ) ];
            var gridFieldName = fieldNameMP.IsSet ? fieldNameMP.Value.GetCurrentValue() : fieldNameMP.DefaultValue;

            if( fieldName == gridFieldName )
            {
              int currentColumnIndex = this.Columns.IndexOf( column );
              int originalColumnIndex = columnMIC.IndexOf( columnMI );
              if( currentColumnIndex != originalColumnIndex )
              {
                columnMIC.Move( originalColumnIndex, currentColumnIndex );
                doComplete = true;
              }

              break;
            }
          }
        }

        if( doComplete )
          edit.Complete();
        else
          edit.Revert();
      }
    }

    /// <summary>
    /// Writes each public writable ColumnItem property whose value is non-null and differs from the
    /// model's current value, or its default when unset, and returns whether anything was written.
    /// A null value never clears a model property.
    /// </summary>
    static bool UpdateColumnMI( ColumnItem column, ModelItem columnMI )
    {
      bool modified = false;

      foreach( PropertyInfo pInfo in typeof( ColumnItem ).GetProperties(
        BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance ) )
      {
        if( pInfo.CanWrite )
        {
          var property = columnMI.Properties[ pInfo.Name ];
          var oldValue = property.IsSet ? property.Value.GetCurrentValue() : property.DefaultValue;
          var newValue = pInfo.GetValue( column, null );

          if( ( newValue != null ) && !object.Equals( newValue, oldValue ) )
          {
            property.SetValue( newValue );
            modified = true;
          }
        }
      }

      return modified;
    }

    #endregion SaveColumnsModifications Method

    #region OnPropertyChanged Method
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged( string propertyName )
    {
      if( this.PropertyChanged != null )
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    #endregion OnPropertyChanged Method

    #region CacheEntry Class

    /// <summary>
    /// Mutable name/value pair used for the pending list and both snapshots; InsertCacheValue
    /// updates Value in place.
    /// </summary>
    class CacheEntry
    {
      object m_value;

      string m_propertyName = string.Empty;

      public CacheEntry( string propertyName, object value )
      {
        m_propertyName = propertyName;
        m_value = value;
      }

      public string PropertyName
      {
        get
        {
          return m_propertyName;
        }
        set
        {
          m_propertyName = value;
        }
      }

      public object Value
      {
        get
        {
          return m_value;
        }
        set
        {
          m_value = value;
        }
      }
    }

    #endregion CacheEntry Class
  }
}
