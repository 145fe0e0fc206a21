/*
 * Edits the design-time model of a data grid so that its View property holds a view item whose
 * header and footer elements are written out, then adds, moves, rebuilds or removes those elements
 * in the view's four collections: fixed headers, headers, footers and fixed footers. Each element
 * sits in a DataTemplate whose content is the control. Non-card views get separate templates for a
 * HierarchicalGroupByControl and a ColumnManagerRow, while CardView keeps both in one DockPanel
 * template. Setters snapshot all current settings in a HeadersFootersConfiguration, swap in the
 * one new value, and rebuild the affected element at its current index, so the other settings
 * survive. A view that still relies on UseDefaultHeadersFooters is switched off that flag on the
 * first column-row or group-by edit and given explicit default elements. AssignNewView moves
 * existing items to a replacement view and recreates the two standard elements at their old
 * positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Model;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Wpf.DataGrid;
using Xceed.Utils.Wpf;
using Xceed.Utils.Collections;
using Microsoft.Windows.Design.Metadata;
using System.Windows.Data;
using ViewBase = Xceed.Wpf.DataGrid.Views.ViewBase;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  /// <summary>
  /// Class used to simplify the process of assigning a View to a DataGridControl, as well as 
  /// modifying the various element of the View: GroupByControl, ColumnManagerRow, FilterRow 
  /// and InsertionRow. The creation and modification of these elements as well as their placement
  /// into headers/footers is handled by this class.
  /// </summary>
  public class ViewManager
  {
    /// <summary>
    /// Stores the editing context used by every ModelFactory.CreateItem call and the grid item
    /// whose View property is read and replaced. Neither argument is checked, and nothing is read
    /// from the model until a member is used.
    /// </summary>
    public ViewManager( EditingContext editingContext, ModelItem gridModelItem )
    {
      m_editingContext = editingContext;
      m_gridMI = gridModelItem;
    }

    #region View Headers/Footers related Properties

    #region AllowAutoFilter Property

    /// <summary>
    /// AllowAutoFilter of the ColumnManagerRow in the view's explicit headers/footers. The getter
    /// returns the dependency property's metadata default when there is no view, when the view
    /// still uses default headers/footers, or when it holds no such row. It returns null when the
    /// stored value is not a bool. The setter turns null into false and rebuilds the row, keeping
    /// its other settings.
    /// </summary>
    public bool? AllowAutoFilter
    {
      get
      {
        ModelItem columnManagerRow = null;
        // Passing false keeps this read from editing the model. The call returns null both for a
        // missing view and for a view whose UseDefaultHeadersFooters is unset or true, which leads
        // to the default below. As a side effect it sets m_alreadyCreated to true.
        ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( false );
        if( viewMI != null )
        {
          columnManagerRow = ExtractColumnManagerRowModelItem( viewMI );
        }

        if( columnManagerRow == null )
        {
          // Return default value if there is no ColumnManagerRow in the headers/footers
          return ( bool )ColumnManagerRow.AllowAutoFilterProperty.DefaultMetadata.DefaultValue;
        }

        ModelProperty allowAutoFilterMP = columnManagerRow.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnManagerRow.AllowAutoFilterProperty ) ];

        // IsSet separates a value written in the model from one that only comes from the
        // ModelProperty's own DefaultValue.
        object value = ( allowAutoFilterMP.IsSet ) ? allowAutoFilterMP.Value.GetCurrentValue() : allowAutoFilterMP.DefaultValue;

        // A value of any other type is reported as null instead of being cast, so the bool? cast
        // below cannot fail.
        if( ( value != null ) && ( !( value is bool ) ) )
          value = null;

        return ( bool? )value;
      }
      set
      {
        // The configuration reads every header/footer setting from the model and replaces only
        // AllowAutoFilter with the new value. Rebuilding the row from it keeps AllowColumnReorder,
        // AllowColumnResize and AllowSort as they were.
        ViewManager.HeadersFootersConfiguration configuration =
          new ViewManager.HeadersFootersConfiguration( this, HeaderChangedValue.AllowAutoFilter, value.GetValueOrDefault() );
        this.SwitchColumnManagerRowDataTemplate( configuration );
      }
    }
    #endregion

    #region AllowColumnReorder Property

    /// <summary>
    /// Same rules as AllowAutoFilter, applied to AllowColumnReorder: metadata default when no
    /// explicit row exists, null for a non-bool value, null treated as false when set.
    /// </summary>
    public bool? AllowColumnReorder
    {
      get
      {
        ModelItem columnManagerRow = null;
        ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( false );
        if( viewMI != null )
        {
          columnManagerRow = ExtractColumnManagerRowModelItem( viewMI );
        }

        if( columnManagerRow == null )
        {
          // Return default value if there is no ColumnManagerRow in the headers/footers
          return ( bool )ColumnManagerRow.AllowColumnReorderProperty.DefaultMetadata.DefaultValue;
        }

        ModelProperty allowColumnReorderMP = columnManagerRow.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnManagerRow.AllowColumnReorderProperty ) ];

        object value = ( allowColumnReorderMP.IsSet ) ? allowColumnReorderMP.Value.GetCurrentValue() : allowColumnReorderMP.DefaultValue;

        if( ( value != null ) && ( !( value is bool ) ) )
          value = null;

        return ( bool? )value;
      }
      set
      {
        ViewManager.HeadersFootersConfiguration configuration =
          new ViewManager.HeadersFootersConfiguration( this, HeaderChangedValue.AllowColumnReorder, value.GetValueOrDefault() );
        this.SwitchColumnManagerRowDataTemplate( configuration );
      }
    }
    #endregion

    #region AllowColumnResize Property

    /// <summary>
    /// Same rules as AllowAutoFilter, applied to AllowColumnResize. The setter rebuilds the whole
    /// row, in place, at its current index.
    /// </summary>
    public bool? AllowColumnResize
    {
      get
      {
        ModelItem columnManagerRow = null;
        ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( false );
        if( viewMI != null )
        {
          columnManagerRow = ExtractColumnManagerRowModelItem( viewMI );
        }

        if( columnManagerRow == null )
        {
          // Return default value if there is no ColumnManagerRow in the headers/footers
          return ( bool )ColumnManagerRow.AllowColumnResizeProperty.DefaultMetadata.DefaultValue;
        }

        ModelProperty allowColumnResizeMP = columnManagerRow.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnManagerRow.AllowColumnResizeProperty ) ];

        object value = ( allowColumnResizeMP.IsSet ) ? allowColumnResizeMP.Value.GetCurrentValue() : allowColumnResizeMP.DefaultValue;

        if( ( value != null ) && ( !( value is bool ) ) )
          value = null;

        return ( bool? )value;
      }
      set
      {
        ViewManager.HeadersFootersConfiguration configuration =
          new ViewManager.HeadersFootersConfiguration( this, HeaderChangedValue.AllowColumnResize, value.GetValueOrDefault() );
        this.SwitchColumnManagerRowDataTemplate( configuration );
      }
    }
    #endregion

    #region AllowSort Property

    /// <summary>
    /// Same rules as AllowAutoFilter, applied to the ColumnManagerRow's AllowSort. This is not the
    /// group-by sort setting, which has its own Get/Set pair below.
    /// </summary>
    public bool? AllowSort
    {
      get
      {
        ModelItem columnManagerRow = null;
        ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( false );
        if( viewMI != null )
        {
          columnManagerRow = ExtractColumnManagerRowModelItem( viewMI );
        }

        if( columnManagerRow == null )
        {
          // Return default value if there is no ColumnManagerRow in the headers/footers
          return ( bool )ColumnManagerRow.AllowSortProperty.DefaultMetadata.DefaultValue;
        }

        ModelProperty allowSortMP = columnManagerRow.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnManagerRow.AllowSortProperty ) ];

        object value = ( allowSortMP.IsSet ) ? allowSortMP.Value.GetCurrentValue() : allowSortMP.DefaultValue;

        if( ( value != null ) && ( !( value is bool ) ) )
          value = null;

        return ( bool? )value;
      }
      set
      {
        ViewManager.HeadersFootersConfiguration configuration =
          new ViewManager.HeadersFootersConfiguration( this, HeaderChangedValue.AllowSort, value.GetValueOrDefault() );
        this.SwitchColumnManagerRowDataTemplate( configuration );
      }
    }
    #endregion

    #region InsertionMode Property
    /// <summary>
    /// InsertionMode of the InsertionRow template in any of the view's four collections. Both
    /// accessors call GetViewModelItem with true, so even a read can assign a view to the grid when
    /// it has none or when its view is reported as attribute syntax.
    /// </summary>
    public InsertionMode? InsertionMode
    {
      get
      {
        // Searches FixedHeaders, Headers, Footers and FixedFooters in that order and takes the
        // content of the first DataTemplate holding an InsertionRow.
        ModelItem insertionRowMI = ExtractElementModelItem( this.GetViewModelItem( true ), c_InsertionRowType );
        if( insertionRowMI == null )
        {
          // Return default value if there is no InsertionRow in the View
          return ( InsertionMode )InsertionRow.InsertionModeProperty.DefaultMetadata.DefaultValue;
        }

        ModelProperty insertionModeMP = insertionRowMI.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( InsertionRow.InsertionModeProperty ) ];

        // An unset property yields the ModelProperty default, and a non-InsertionMode value
        // becomes null.
        object value = ( insertionModeMP.IsSet ) ? insertionModeMP.Value.GetCurrentValue() : insertionModeMP.DefaultValue;

        if( ( value != null ) && ( !( value is InsertionMode ) ) )
          value = null;

        return ( InsertionMode? )value;
      }
      set
      {
        ModelItem viewMI = this.GetViewModelItem( true );

        using( ModelEditingScope scope = viewMI.BeginEdit( "Changing InsertionRow property" ) )
        {
          int currentIndex;
          // The index is the row's position in its own collection, so the new row goes back into
          // the same slot. With no existing row the location is None and the index -1.
          GridLocation currentLocation = GetElementLocation( viewMI, c_InsertionRowType, out currentIndex );
          ModelProperty currentCollectionModelProperty = GetCollectionModelProperty( viewMI, currentLocation );

          ViewManager.RemoveElementFromLocation( c_InsertionRowType, currentCollectionModelProperty );

          // A null collection means no InsertionRow was found. The setter then adds nothing: it
          // only replaces a row that is already placed.
          if( currentCollectionModelProperty != null )
          {
            // Null is turned into the enum's default value before the comparison. Every value
            // other than Off produces a row with OnWhileEditing set, and Off produces a row with
            // no mode set, so only these two outcomes exist.
            ModelItem insertionRowModelItem = this.CreateInsertionRowTemplate( ( value.GetValueOrDefault() != Xceed.Wpf.DataGrid.InsertionMode.Off ) );
            currentCollectionModelProperty.Collection.Insert( currentIndex, insertionRowModelItem );
          }

          scope.Complete();
        }
      }
    }
    #endregion

    #region ViewNeverAssigned Public property
    /// <summary>
    /// True until this manager assigns a view itself, either through AssignNewView or when
    /// GetViewModelItemWithHeadersFooters replaces the existing view item to write default
    /// elements.
    /// </summary>
    public bool ViewNeverAssigned
    {
      get { return m_viewNeverAssigned; }
    }
    #endregion

    #region AllowGroupingModification property
    /// <summary>
    /// Gets the AllowGroupingModification value currently assigned to the ViewManager.
    /// </summary>
    public bool GetAllowGroupingModification( out bool? allowGroupingModification )
    {
      // Returns true only when a group-by control exists in explicit headers/footers: the
      // GroupByControl inside a dual header for CardView, the HierarchicalGroupByControl template
      // for other views. The out value is null when the method returns false and when the stored
      // value is not a bool.
      bool retVal = false;
      ModelItem groupByControl = null;
      ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( false );
      allowGroupingModification = null;

      if( viewMI != null )
      {
        groupByControl = ExtractGroupByControlModelItem( viewMI );

        if( groupByControl != null )
        {
          // The identifier is taken from GroupByControl's dependency property for both the plain
          // and the hierarchical control.
          ModelProperty allowGroupingModificationMP = groupByControl.Properties[
            DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( GroupByControl.AllowGroupingModificationProperty ) ];

          object value = ( allowGroupingModificationMP.IsSet ) ? allowGroupingModificationMP.Value.GetCurrentValue() : allowGroupingModificationMP.DefaultValue;

          if( value is bool )
            allowGroupingModification = ( bool? )value;

          retVal = true;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Sets the AllowGroupingModification value to the ViewManager.
    /// </summary>
    public void SetAllowGroupingModification( bool allowGroupingModification )
    {
      ViewManager.HeadersFootersConfiguration configuration =
          new ViewManager.HeadersFootersConfiguration( this, HeaderChangedValue.AllowGroupingModification, allowGroupingModification );
      this.SwitchGroupByControlDataTemplate( configuration );
    }
    #endregion

    #region AllowGroupSort property
    /// <summary>
    /// Gets the AllowGroupSort value currently assigned to the ViewManager.
    /// </summary>
    public bool GetAllowGroupSort( out bool? allowGroupSort )
    {
      // Same contract as GetAllowGroupingModification. It returns true only when a group-by
      // control is found, and the out value is null for a missing control or a non-bool value.
      bool retVal = false;
      ModelItem groupByControl = null;
      ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( false );
      allowGroupSort = null;

      if( viewMI != null )
      {
        groupByControl = ExtractGroupByControlModelItem( viewMI );

        if( groupByControl != null )
        {
          ModelProperty allowGroupSortMP = groupByControl.Properties[
            DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( GroupByControl.AllowSortProperty ) ];

          object value = ( allowGroupSortMP.IsSet ) ? allowGroupSortMP.Value.GetCurrentValue() : allowGroupSortMP.DefaultValue;

          if( value is bool )
            allowGroupSort = ( bool? )value;

          retVal = true;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Sets the AllowGroupSort value to the ViewManager.
    /// </summary>
    public void SetAllowGroupSort( bool allowGroupSort )
    {
      ViewManager.HeadersFootersConfiguration configuration =
          new ViewManager.HeadersFootersConfiguration( this, HeaderChangedValue.AllowGroupSort, allowGroupSort );
      // The configuration carries the new sort value, and the group-by control is rebuilt at its
      // current position with it.
      this.SwitchGroupByControlDataTemplate( configuration );
    }
    #endregion

    #region NoGroupContent property
    /// <summary>
    /// Gets the NoGroupContent value currently assigned to the ViewManager.
    /// </summary>
    public bool GetNoGroupContent( ref object noGroupContent )
    {
      // The ref value is written only when the found control is a GroupByControl or
      // HierarchicalGroupByControl, or a type derived from one. Otherwise it keeps what the caller
      // passed. The return value is true whenever any group-by control is found.
      // HeadersFootersConfiguration uses this to fill its content field and its "is set" flag in
      // one call.
      bool retVal = false;
      ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( false );

      if( viewMI != null )
      {
        ModelItem groupByControl = ExtractGroupByControlModelItem( viewMI );

        if( groupByControl != null )
        {
          // The two controls declare separate NoGroupContent dependency properties, so the
          // identifier has to match the item's actual type.
          if( c_GroupByControlType.IsAssignableFrom( groupByControl.ItemType ) )
          {
            ModelProperty noGroupContentMP = groupByControl.Properties[
              DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( GroupByControl.NoGroupContentProperty ) ];

            noGroupContent = ( noGroupContentMP.IsSet ) ? noGroupContentMP.Value.GetCurrentValue() : noGroupContentMP.DefaultValue;
          }
          else if( c_HierarchicalGroupByControlType.IsAssignableFrom( groupByControl.ItemType ) )
          {
            ModelProperty noGroupContentMP = groupByControl.Properties[
              DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( HierarchicalGroupByControl.NoGroupContentProperty ) ];

            noGroupContent = ( noGroupContentMP.IsSet ) ? noGroupContentMP.Value.GetCurrentValue() : noGroupContentMP.DefaultValue;
          }

          retVal = true;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Sets the NoGroupContent value to the ViewManager.
    /// </summary>
    public void SetNoGroupContent( object noGroupContent )
    {
      // Unlike the bool setters, the value is passed through as it is, null included. The rebuilt
      // control gets it only when it differs, by reference, from the dependency property's
      // default.
      ViewManager.HeadersFootersConfiguration configuration =
          new ViewManager.HeadersFootersConfiguration( this, HeaderChangedValue.NoGroupContent, noGroupContent );
      this.SwitchGroupByControlDataTemplate( configuration );
    }
    #endregion
    #endregion

    #region Methods
    #region Public

    /// <summary>
    /// Returns the View model item; if it doesn't exist, it will be created if the createIfNeeded value is true.
    /// </summary>
    /// <param name="createIfNeeded">Indicates whether or not the View must be created if it doesn't exists.</param>
    public ModelItem GetViewModelItem( bool createIfNeeded )
    {
      // Reads the grid's View property as it stands. It may be null, or a view still using default
      // headers/footers.
      ModelItem viewMI = m_gridMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( DataGridControl.ViewProperty ) ].Value;

      // If the view is not of the known types, don't do anything with that view and return null immediately
      if( ( viewMI != null ) && ( !c_UIViewBaseType.IsAssignableFrom( viewMI.ItemType ) ) )
        return null;

      // Only a missing view or a UIViewBase-derived view gets here. Any other view type makes the
      // method return null even when createIfNeeded is true, so callers must still handle null.
      if( createIfNeeded )
      {
        if( viewMI == null )
        {
          // Assign the default view
          viewMI = this.AssignNewView( DefaultDataGridViewType );
        }
        else
        {
          // A view reported as attribute syntax holds no non-empty collection and no set plain
          // property. Replacing it with a new item of the same type through AssignNewView
          // therefore loses no header or footer item.
          if( this.IsViewInAttributeSyntax() )
          {
            // Replace the View with a new one of the same type
            viewMI = this.AssignNewView( viewMI.ItemType );
          }
        }
      }

      return viewMI;
    }

    /// <summary>
    /// Adds a new View using the provided type to the DataGridControl.View and returns the View model item.
    /// </summary>
    /// <param name="viewType">The View type to create and assign to the DataGridControl.View</param>
    public ModelItem AssignNewView( Type viewType )
    {
      if( viewType == null )
        throw new ArgumentNullException( "viewType" );

      if( !c_UIViewBaseType.IsAssignableFrom( viewType ) )
        throw new ArgumentException( "The view must derive from UIViewBase.", "viewType" );

      ModelItem viewMI = null;
      // The configuration is built before anything is removed. It captures the old view's
      // ColumnManagerRow and group-by settings and any explicit UseDefaultHeadersFooters value,
      // which then shape the elements recreated for the new view.
      ViewManager.HeadersFootersConfiguration headersFooterConfiguration = new ViewManager.HeadersFootersConfiguration( this, HeaderChangedValue.None );

      // The attribute-syntax value is cleared in its own editing scope, before the scope that
      // builds the new view opens.
      if( this.IsViewInAttributeSyntax() )
      {
        // Remove the View (attribute syntax) if one exists
        using( ModelEditingScope scope = m_gridMI.BeginEdit( "Remove attribute syntax view assignation" ) )
        {
          m_gridMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( DataGridControl.ViewProperty ) ].ClearValue();

          scope.Complete();
        }
      }

      using( ModelEditingScope scope = m_gridMI.BeginEdit( "Create a new View" ) )
      {
        // The view being replaced, if any. Its header and footer items are moved to the new view.
        ModelItem oldView = this.GetViewModelItem( false );
        double? oldTitleMinHeight = null;
        List<ModelItem> oldFixedHeaders = new List<ModelItem>();
        List<ModelItem> oldHeaders = new List<ModelItem>();
        List<ModelItem> oldFooters = new List<ModelItem>();
        List<ModelItem> oldFixedFooters = new List<ModelItem>();
        // -1 and None mean "not found". They keep these values unless the old view explicitly set
        // UseDefaultHeadersFooters to false. In that case no item is skipped below and neither
        // standard element is recreated.
        int oldColumnManagerRowIndex = -1;
        GridLocation oldColumnManagerRowLocation = GridLocation.None;
        int oldGroupByControlIndex = -1;
        GridLocation oldGroupByControlLocation = GridLocation.None;

        if( oldView != null )
        {
          // Positions of the standard elements are gathered only for an old view whose
          // UseDefaultHeadersFooters was explicitly false, because only then are they recreated in
          // the new view's own shape.
          if( ( headersFooterConfiguration.IsUseDefaultHeadersFootersSet ) && ( !headersFooterConfiguration.UseDefaultHeadersFooters ) )
          {
            // GetStandardHeadersFootersInfo must be called BEFORE the collections are cleared!
            GetStandardHeadersFootersInfo( oldView, ref oldColumnManagerRowIndex, ref oldColumnManagerRowLocation,
              ref oldGroupByControlIndex, ref oldGroupByControlLocation );
          }

          // Must do it in reverse order or it messes up what we'll add to the new view
          ModelItemCollection modelItemCollection = oldView.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FixedHeadersProperty ) ].Collection;
          // Walking backward and inserting each item at index 0 leaves every list in the original
          // order. The items are moved, not copied: each one leaves the old view's collection here
          // and is added to the new view below.
          for( int i = modelItemCollection.Count - 1; i > -1; i-- )
          {
            ModelItem data = modelItemCollection[ i ];
            oldFixedHeaders.Insert( 0, data );
            modelItemCollection.Remove( data );
          }

          modelItemCollection = oldView.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.HeadersProperty ) ].Collection;
          for( int i = modelItemCollection.Count - 1; i > -1; i-- )
          {
            ModelItem data = modelItemCollection[ i ];
            oldHeaders.Insert( 0, data );
            modelItemCollection.Remove( data );
          }

          modelItemCollection = oldView.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FootersProperty ) ].Collection;
          for( int i = modelItemCollection.Count - 1; i > -1; i-- )
          {
            ModelItem data = modelItemCollection[ i ];
            oldFooters.Insert( 0, data );
            modelItemCollection.Remove( data );
          }

          modelItemCollection = oldView.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FixedFootersProperty ) ].Collection;
          for( int i = modelItemCollection.Count - 1; i > -1; i-- )
          {
            ModelItem data = modelItemCollection[ i ];
            oldFixedFooters.Insert( 0, data );
            modelItemCollection.Remove( data );
          }
        }

        // ModelFactory creates an empty view of the requested type. SetValue returns the item now
        // held by the grid's View property, and that item receives the moved content.
        viewMI = m_gridMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( DataGridControl.ViewProperty ) ].SetValue( ModelFactory.CreateItem( m_editingContext, viewType ) );

        if( headersFooterConfiguration.IsUseDefaultHeadersFootersSet )
        {
          // Set the UseDefaultHeadersFooters property, otherwise, it will be set to true.
          viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.UseDefaultHeadersFootersProperty ) ].SetValue( headersFooterConfiguration.UseDefaultHeadersFooters );
        }

        // Example: an old view with UseDefaultHeadersFooters unset and two fixed headers loses
        // both; with three it keeps all three, and none is skipped, because the positions stayed
        // at -1.
        if( ( headersFooterConfiguration.IsUseDefaultHeadersFootersSet ) || ( oldFixedHeaders.Count > 2 ) )
        {
          // If UseDefaultHeadersFooters is not set, and there were elements in oldHeaders less than 3, then do not use them.
          for( int i = 0; i < oldFixedHeaders.Count; i++ )
          {
            // An item is skipped when it is the old ColumnManagerRow or group-by template, matched
            // by both index and collection, because those two are rebuilt for the new view type
            // below. A CardView dual header gives both elements the same index, and that single
            // template is skipped once.
            if( ( ( oldColumnManagerRowIndex != i ) || ( oldColumnManagerRowLocation != GridLocation.FixedHeaders ) ) &&
                ( ( oldGroupByControlIndex != i ) || ( oldGroupByControlLocation != GridLocation.FixedHeaders ) ) )
            {
              viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FixedHeadersProperty ) ].Collection.Add( oldFixedHeaders[ i ] );
            }
          }
        }

        for( int i = 0; i < oldHeaders.Count; i++ )
        {
          if( ( ( oldColumnManagerRowIndex != i ) || ( oldColumnManagerRowLocation != GridLocation.Headers ) ) &&
              ( ( oldGroupByControlIndex != i ) || ( oldGroupByControlLocation != GridLocation.Headers ) ) )
          {
            viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.HeadersProperty ) ].Collection.Add( oldHeaders[ i ] );
          }
        }

        for( int i = 0; i < oldFooters.Count; i++ )
        {
          if( ( ( oldColumnManagerRowIndex != i ) || ( oldColumnManagerRowLocation != GridLocation.Footers ) ) &&
              ( ( oldGroupByControlIndex != i ) || ( oldGroupByControlLocation != GridLocation.Footers ) ) )
          {
            viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FootersProperty ) ].Collection.Add( oldFooters[ i ] );
          }
        }

        for( int i = 0; i < oldFixedFooters.Count; i++ )
        {
          if( ( ( oldColumnManagerRowIndex != i ) || ( oldColumnManagerRowLocation != GridLocation.FixedFooters ) ) &&
              ( ( oldGroupByControlIndex != i ) || ( oldGroupByControlLocation != GridLocation.FixedFooters ) ) )
          {
            viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FixedFootersProperty ) ].Collection.Add( oldFixedFooters[ i ] );
          }
        }

        // The standard elements are rebuilt in the new view type's own shape: one DockPanel dual
        // header for CardView, separate DataTemplates otherwise, each at its recorded index.
        if( c_CardViewType.IsAssignableFrom( viewMI.ItemType ) )
        {
          // Both elements in one collection become a single dual header at the lower index.
          // Example: a table view with the group-by template at 0 and the row at 1 in FixedHeaders
          // gives one dual header at 0. When both locations are None nothing is added.
          if( oldColumnManagerRowLocation == oldGroupByControlLocation )
          {
            if( oldColumnManagerRowLocation != GridLocation.None )
            {
              GetCollectionModelProperty( viewMI, oldColumnManagerRowLocation ).Collection.Insert(
                Math.Min( oldColumnManagerRowIndex, oldGroupByControlIndex ),
                this.CreateCardViewDualHeader( true, true, headersFooterConfiguration ) );
            }
          }
          else
          {
            // Elements in different collections each get their own dual header holding only that
            // element, at that element's old index.
            if( oldColumnManagerRowLocation != GridLocation.None )
            {
              GetCollectionModelProperty( viewMI, oldColumnManagerRowLocation ).Collection.Insert(
                oldColumnManagerRowIndex,
                this.CreateCardViewDualHeader( false, true, headersFooterConfiguration ) );
            }
            if( oldGroupByControlLocation != GridLocation.None )
            {
              GetCollectionModelProperty( viewMI, oldGroupByControlLocation ).Collection.Insert(
                oldGroupByControlIndex,
                this.CreateCardViewDualHeader( true, false, headersFooterConfiguration ) );
            }
          }
        }
        else
        {
          // The element with the lower index is inserted first so that both recorded indexes stay
          // valid. Example: group-by at 0 and row at 1 gives [group-by, row, ...]. Coming from
          // CardView both have the same index, say 2: the row goes in at 2, then the group-by
          // control also at 2, just before it.
          if( ( oldGroupByControlLocation != GridLocation.None ) && ( oldGroupByControlIndex < oldColumnManagerRowIndex ) )
          {
            ModelItem groupByControl = this.CreateTableViewGroupByControlTemplate( headersFooterConfiguration );
            GetCollectionModelProperty( viewMI, oldGroupByControlLocation ).Collection.Insert( oldGroupByControlIndex, groupByControl );
          }
          if( oldColumnManagerRowLocation != GridLocation.None )
          {
            ModelItem columnManagerRow = this.CreateTableViewColumnManagerRowTemplate( headersFooterConfiguration );
            GetCollectionModelProperty( viewMI, oldColumnManagerRowLocation ).Collection.Insert( oldColumnManagerRowIndex, columnManagerRow );
          }
          if( ( oldGroupByControlLocation != GridLocation.None ) && ( oldGroupByControlIndex >= oldColumnManagerRowIndex ) )
          {
            ModelItem groupByControl = this.CreateTableViewGroupByControlTemplate( headersFooterConfiguration );
            GetCollectionModelProperty( viewMI, oldGroupByControlLocation ).Collection.Insert( oldGroupByControlIndex, groupByControl );
          }
        }

        // From here on IsViewInAttributeSyntax returns false at once, so later calls do not
        // replace this view again.
        m_viewCreatedWithPropertyElementSyntax = true;

        scope.Complete();
      }

      // Set after the scope completes. From now on GetViewModelItemWithHeadersFooters no longer
      // swaps in a fresh view item for this manager.
      m_viewNeverAssigned = false;

      return viewMI;
    }
    #endregion
    #endregion

    #region ColumnManagerRowMethods

    /// <summary>
    /// Returns FixedHeaders when the view is missing or still uses default headers/footers, which
    /// is where GetViewModelItemWithHeadersFooters writes the default row. With explicit
    /// headers/footers it returns the row's collection, or None when the view has no row.
    /// </summary>
    public GridLocation GetColumnManagerRowLocation()
    {
      GridLocation retVal = GridLocation.FixedHeaders;

      // Retrieve the View
      ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( false );
      if( viewMI != null )
      {
        if( c_CardViewType.IsAssignableFrom( viewMI.ItemType ) )
        {
          retVal = GetCardViewColumnManagerRowLocation( viewMI );
        }
        else
        {
          retVal = GetElementLocation( viewMI, c_ColumnManagerRowType );
        }
      }

      return retVal;
    }

    /// <summary>
    /// Moves the ColumnManagerRow to the given collection. None, or any value
    /// GetCollectionModelProperty does not map, only removes it. The call first makes
    /// headers/footers explicit, so on a view using defaults the default row is written to
    /// FixedHeaders and then moved.
    /// </summary>
    public void SetColumnManagerRowLocation( GridLocation location )
    {
      // Retrieve the View, create it if it doesn't exist
      ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( true );

      using( ModelEditingScope scope = viewMI.BeginEdit( "Change ColumnManagerRow location" ) )
      {
        if( c_CardViewType.IsAssignableFrom( viewMI.ItemType ) )
        {
          this.SetCardViewColumnManagerRowLocation( viewMI, location );
        }
        else
        {
          // Built before the removal, so the new row keeps the old row's AllowAutoFilter,
          // AllowColumnReorder, AllowColumnResize and AllowSort.
          ViewManager.HeadersFootersConfiguration configuration =
            new ViewManager.HeadersFootersConfiguration( this, HeaderChangedValue.None );

          // Retrieve current ColumnManagerRow location (to be able to remove it if needed)
          GridLocation currentLocation = this.GetColumnManagerRowLocation();

          // Remove ColumnManagerRow from current headers/footers
          ModelProperty currentCollectionModelProperty = GetCollectionModelProperty( viewMI, currentLocation );
          ViewManager.RemoveElementFromLocation( c_ColumnManagerRowType, currentCollectionModelProperty );

          // Add ColumnManagerRow to designated headers/footers (after the HierarchicalGroupByControl, if any)
          ModelProperty newCollectionModelProperty = GetCollectionModelProperty( viewMI, location );
          if( newCollectionModelProperty != null )
          {
            // Ends at one past the last HierarchicalGroupByControl template, or 0 when there is
            // none. Example: [group-by, X] gives 1, and the list becomes [group-by, row, X].
            int indexToInsertAt = 0;

            for( int i = 0; i < newCollectionModelProperty.Collection.Count; i++ )
            {
              ModelItem dataTemplateMI = newCollectionModelProperty.Collection[ i ];
              if( ( c_DataTemplateType.IsAssignableFrom( dataTemplateMI.ItemType ) ) && ( dataTemplateMI.Content.Value != null ) &&
                ( c_HierarchicalGroupByControlType.IsAssignableFrom( dataTemplateMI.Content.Value.ItemType ) ) )
              {
                indexToInsertAt = i + 1;
              }
            }

            ModelItem columnManagerRow = this.CreateTableViewColumnManagerRowTemplate( configuration );
            newCollectionModelProperty.Collection.Insert( indexToInsertAt, columnManagerRow );
          }
        }

        scope.Complete();
      }
    }
    #endregion

    #region FilterRowMethods

    /// <summary>
    /// Calls GetViewModelItem with true, so it may assign a view. It searches explicit collections
    /// only and returns None when no FilterRow template exists, including on a view that only uses
    /// default headers/footers.
    /// </summary>
    public GridLocation GetFilterRowLocation()
    {
      return GetElementLocation( GetViewModelItem( true ), c_FilterRowType );
    }

    /// <summary>
    /// The old FilterRow template is removed and a new one with no properties set is appended at
    /// the end of the target collection. No index is kept, and None only removes. This works on any
    /// view reached by GetViewModelItem, with no UseDefaultHeadersFooters handling.
    /// </summary>
    public void SetFilterRowLocation( GridLocation location )
    {
      ModelItem viewMI = this.GetViewModelItem( true );

      using( ModelEditingScope scope = viewMI.BeginEdit( "Change FilterRow location" ) )
      {
        GridLocation currentLocation = GetElementLocation( viewMI, c_FilterRowType );
        ModelProperty currentCollectionModelProperty = GetCollectionModelProperty( viewMI, currentLocation );

        // Remove the FilterRow if it exists
        RemoveElementFromLocation( c_FilterRowType, currentCollectionModelProperty );

        // Add the FilterRow
        ModelProperty collectionModelProperty = GetCollectionModelProperty( viewMI, location );
        if( collectionModelProperty != null )
        {
          // A DataTemplate whose content is the FilterRow is the shape GetElementLocation and
          // ExtractElementModelItem look for.
          ModelItem dataTemplate = ModelFactory.CreateItem( m_editingContext, c_DataTemplateType );
          ModelItem filterRow = ModelFactory.CreateItem( m_editingContext, c_FilterRowType );
          dataTemplate.Content.SetValue( filterRow );
          collectionModelProperty.Collection.Add( dataTemplate );
        }

        scope.Complete();
      }
    }
    #endregion

    #region GroupByControlMethods
    /// <summary>
    /// Same defaults as GetColumnManagerRowLocation. For non-card views only
    /// HierarchicalGroupByControl templates are searched, so a plain GroupByControl template is
    /// reported as None.
    /// </summary>
    public GridLocation GetGroupByControlLocation()
    {
      GridLocation retVal = GridLocation.FixedHeaders;

      // Retrieve the View
      ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( false );
      if( viewMI != null )
      {
        if( c_CardViewType.IsAssignableFrom( viewMI.ItemType ) )
        {
          retVal = GetCardViewGroupByControlLocation( viewMI );
        }
        else
        {
          retVal = GetElementLocation( viewMI, c_HierarchicalGroupByControlType );
        }
      }

      return retVal;
    }

    /// <summary>
    /// Moves the group-by control to the given collection, and None only removes it. For non-card
    /// views the new template goes to index 0, ahead of a ColumnManagerRow in the same collection.
    /// </summary>
    public void SetGroupByControlLocation( GridLocation location )
    {
      // Retrieve the View, create it if it doesn't exist
      ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( true );

      using( ModelEditingScope scope = viewMI.BeginEdit( "Change GroupByControl location" ) )
      {
        if( c_CardViewType.IsAssignableFrom( viewMI.ItemType ) )
        {
          this.SetCardViewGroupByControlLocation( viewMI, location );
        }
        else
        {
          // Built before the removal so the new control keeps the old one's grouping-modification,
          // sort and no-group-content settings.
          HeadersFootersConfiguration configuration =
            new HeadersFootersConfiguration( this, HeaderChangedValue.None );

          // Retrieve current HierarchicalGroupByControl location (to be able to remove it if needed)
          GridLocation currentLocation = this.GetGroupByControlLocation();

          ModelProperty currentCollectionModelProperty = GetCollectionModelProperty( viewMI, currentLocation );

          // Remove the HierarchicalGroupByControl from its current headers/footers
          RemoveElementFromLocation( c_HierarchicalGroupByControlType, currentCollectionModelProperty );

          // Add the HierarchicalGroupByControl to the designated headers/footers (at index 0)
          ModelProperty newCollectionModelProperty = GetCollectionModelProperty( viewMI, location );
          if( newCollectionModelProperty != null )
          {
            ModelItem dataTemplate = this.CreateTableViewGroupByControlTemplate( configuration );
            newCollectionModelProperty.Collection.Insert( 0, dataTemplate );
          }
        }

        scope.Complete();
      }
    }
    #endregion

    #region InsertionRowMethods
    /// <summary>
    /// Like GetFilterRowLocation: it may assign a view, and it returns None when no explicit
    /// InsertionRow template exists.
    /// </summary>
    public GridLocation GetInsertionRowLocation()
    {
      return GetElementLocation( this.GetViewModelItem( true ), c_InsertionRowType );
    }

    public void SetInsertionRowLocation( GridLocation location )
    {
      ModelItem viewMI = this.GetViewModelItem( true );

      using( ModelEditingScope scope = viewMI.BeginEdit( "Change InsertionRow location" ) )
      {
        // Figure out if the InsertionMode must be set on the new InsertionRow
        bool setInsertionMode = false;
        // Read before the row is removed. Any non-null mode other than the metadata default gives
        // the new row OnWhileEditing, whatever the old value was. A row left at the default is
        // recreated with no mode set.
        InsertionMode? oldMode = this.InsertionMode;
        if( ( oldMode != null ) && ( oldMode != ( Xceed.Wpf.DataGrid.InsertionMode )InsertionRow.InsertionModeProperty.DefaultMetadata.DefaultValue ) )
        {
          setInsertionMode = true;
        }

        GridLocation currentLocation = GetElementLocation( viewMI, c_InsertionRowType );
        ModelProperty currentCollectionModelProperty = GetCollectionModelProperty( viewMI, currentLocation );

        // Remove the InsertionRow if it exists
        RemoveElementFromLocation( c_InsertionRowType, currentCollectionModelProperty );

        // Add the InsertionRow
        ModelProperty collectionModelProperty = GetCollectionModelProperty( viewMI, location );
        if( collectionModelProperty != null )
        {
          ModelItem dataTemplate = CreateInsertionRowTemplate( setInsertionMode );
          // Appended at the end of the target collection; the old index is not kept.
          collectionModelProperty.Collection.Add( dataTemplate );
        }

        scope.Complete();
      }
    }
    #endregion

    #region Private

    #region Private member
    /// <summary>
    /// Set by AssignNewView once it has assigned a view. From then on IsViewInAttributeSyntax
    /// returns false without inspecting the view.
    /// </summary>
    private bool m_viewCreatedWithPropertyElementSyntax;
    /// <summary>
    /// Set to true at the start of every GetViewModelItemWithHeadersFooters call, and reset to
    /// false only when that call wrote the default elements. The Switch methods read it right after
    /// their call: false means the elements were just built from the same configuration, so they
    /// need no rebuild.
    /// </summary>
    private bool m_alreadyCreated;
    /// <summary>
    /// Starts true. It is cleared by AssignNewView, and by GetViewModelItemWithHeadersFooters after
    /// that method replaces the view item.
    /// </summary>
    private bool m_viewNeverAssigned = true;

    #endregion

    #region Private properties
    /// <summary>
    /// Types compared against ModelItem.ItemType. Most checks use IsAssignableFrom and so accept
    /// derived types, but GetCardViewDualHeader compares with == and accepts only these exact
    /// types.
    /// </summary>
    private static readonly Type c_CardViewType = typeof( CardView );
    private static readonly Type c_UIViewBaseType = typeof( UIViewBase );
    private static readonly Type c_DataTemplateType = typeof( DataTemplate );
    private static readonly Type c_GroupByControlType = typeof( GroupByControl );
    private static readonly Type c_HierarchicalGroupByControlType = typeof( HierarchicalGroupByControl );
    private static readonly Type c_ColumnManagerRowType = typeof( ColumnManagerRow );
    private static readonly Type c_FilterRowType = typeof( FilterRow );
    private static readonly Type c_InsertionRowType = typeof( InsertionRow );
    private static readonly Type c_DockPanelType = typeof( DockPanel );
    private static readonly Type c_BorderType = typeof( Border );
    /// <summary>
    /// View type assigned when the grid has no view and one must exist.
    /// </summary>
    public static readonly Type DefaultDataGridViewType = typeof( TableflowView );
    /// <summary>
    /// Public handle on the private NoTheme type.
    /// </summary>
    public static readonly Type DefaultThemeType = typeof( NoTheme );
    #endregion

    #region NoTheme class

    /// <summary>
    /// Declares no members, so everything it has comes from Theme.
    /// </summary>
    private class NoTheme : Theme
    {
    } 
    #endregion

    #region HeaderChangedValue enum
    /// <summary>
    /// Names the one setting a HeadersFootersConfiguration takes from its caller instead of from
    /// the model. None takes all of them from the model.
    /// </summary>
    private enum HeaderChangedValue
    {
      None,
      AllowAutoFilter,
      AllowColumnReorder,
      AllowColumnResize,
      AllowSort,
      AllowGroupingModification,
      AllowGroupSort,
      NoGroupContent,
    }
    #endregion

    #region HeadersFooterConfiguration class
    /// <summary>
    /// Snapshot of the ColumnManagerRow settings, the group-by settings and the view's
    /// UseDefaultHeadersFooters, used whenever an element is recreated. The four row values are
    /// plain bools. The group-by values and UseDefaultHeadersFooters are nullable or paired with a
    /// flag, so a setting never found in the model differs from false and the create methods leave
    /// it unset.
    /// </summary>
    private class HeadersFootersConfiguration
    {
      public HeadersFootersConfiguration( ViewManager viewManager,
        HeaderChangedValue headerChangedValue = HeaderChangedValue.None, object value = null )
      {
        // When this is the changed setting the cast needs a bool in value, and the ViewManager
        // setters pass value.GetValueOrDefault(). Otherwise the getter supplies the value, with
        // null read as false.
        m_allowAutoFilter = ( headerChangedValue == HeaderChangedValue.AllowAutoFilter ) ?
          ( bool )value : viewManager.AllowAutoFilter.GetValueOrDefault();

        m_allowColumnReorder = ( headerChangedValue == HeaderChangedValue.AllowColumnReorder ) ?
          ( bool )value : viewManager.AllowColumnReorder.GetValueOrDefault();

        m_allowColumnResize = ( headerChangedValue == HeaderChangedValue.AllowColumnResize ) ?
          ( bool )value : viewManager.AllowColumnResize.GetValueOrDefault();

        m_allowSort = ( headerChangedValue == HeaderChangedValue.AllowSort ) ?
          ( bool )value : viewManager.AllowSort.GetValueOrDefault();

        // Either stores the new content and marks it set, or lets GetNoGroupContent fill the field
        // and report whether a group-by control exists.
        m_isNoGroupContentSet = ( headerChangedValue == HeaderChangedValue.NoGroupContent ) ?
          this.SetNoGroupContent( value ) : viewManager.GetNoGroupContent( ref m_noGroupContent );

        bool? allowGroupingModification;
        // The field stays null when this is not the changed setting and no group-by control is
        // found, so IsAllowGroupingModificationSet is false. A found control with a non-bool value
        // gives false.
        if( headerChangedValue == HeaderChangedValue.AllowGroupingModification )
          m_allowGroupingModification = ( bool? )value;
        else if( viewManager.GetAllowGroupingModification( out allowGroupingModification ) )
          m_allowGroupingModification = allowGroupingModification.GetValueOrDefault();

        bool? allowGroupSort;
        // Same handling as grouping modification: null only when the setting is not being changed
        // and no group-by control is found.
        if( headerChangedValue == HeaderChangedValue.AllowGroupSort )
          m_allowGroupSort = ( bool? )value;
        else if( viewManager.GetAllowGroupSort( out allowGroupSort ) )
          m_allowGroupSort = allowGroupSort.GetValueOrDefault();

        // Only an explicitly set UseDefaultHeadersFooters is recorded. AssignNewView uses
        // IsUseDefaultHeadersFootersSet to decide whether to copy it and whether to record the old
        // element positions. Every read made in this constructor passes false, so building a
        // configuration never edits the model, though the getters set m_alreadyCreated to true.
        ModelItem viewMI = viewManager.GetViewModelItem( false );
        if( viewMI != null )
        {
          ModelProperty useDefaultHeadersFooters = viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty(
            Xceed.Wpf.DataGrid.Views.ViewBase.UseDefaultHeadersFootersProperty ) ];

          if( useDefaultHeadersFooters.IsSet )
          {
            m_useDefaultHeadersFooters = ( bool? )useDefaultHeadersFooters.Value.GetCurrentValue();
          }
        }
      }

      #region Public properties
      public bool AllowAutoFilter
      {
        get { return m_allowAutoFilter; }
      }

      public bool AllowColumnReorder
      {
        get { return m_allowColumnReorder; }
      }

      public bool AllowColumnResize
      {
        get { return m_allowColumnResize; }
      }

      /// <summary>
      /// Returns false both for false and for a value never found; IsAllowGroupingModificationSet
      /// tells the two apart.
      /// </summary>
      public bool AllowGroupingModification
      {
        get { return m_allowGroupingModification.GetValueOrDefault(); }
      }

      public bool IsAllowGroupingModificationSet
      {
        get { return ( m_allowGroupingModification != null ); }
      }

      /// <summary>
      /// Returns false both for false and for a value never found; IsAllowGroupSortSet tells the
      /// two apart.
      /// </summary>
      public bool AllowGroupSort
      {
        get { return m_allowGroupSort.GetValueOrDefault(); }
      }

      public bool IsAllowGroupSortSet
      {
        get { return ( m_allowGroupSort != null ); }
      }

      public bool AllowSort
      {
        get { return m_allowSort; }
      }

      public object NoGroupContent
      {
        get { return m_noGroupContent; }
      }

      public bool IsNoGroupContentSet
      {
        get { return m_isNoGroupContentSet; }
      }

      /// <summary>
      /// Used inside the constructor's conditional expression so that storing the content and
      /// marking it set happen in one step. It always returns true.
      /// </summary>
      private bool SetNoGroupContent( object value )
      {
        m_noGroupContent = value;
        return true;
      }

      /// <summary>
      /// False when the view left the property unset. IsUseDefaultHeadersFootersSet tells that case
      /// apart from an explicit false.
      /// </summary>
      public bool UseDefaultHeadersFooters
      {
        get { return m_useDefaultHeadersFooters.GetValueOrDefault(); }
      }

      public bool IsUseDefaultHeadersFootersSet
      {
        get { return ( m_useDefaultHeadersFooters != null ); }
      }
      #endregion

      #region Private (Backing Fields)
      private bool m_allowAutoFilter;
      private bool m_allowColumnReorder;
      private bool m_allowColumnResize;
      private bool? m_allowGroupingModification;
      private bool? m_allowGroupSort;
      private bool m_allowSort;
      private object m_noGroupContent;
      private bool m_isNoGroupContentSet;
      private bool? m_useDefaultHeadersFooters;
      #endregion
    }
    #endregion

    #region Private Methods

    #region Private Local Accessors

    /// <summary>
    /// Retrieves the View of the DataGridControl.  If createIfNeeded is true and it doesn't exist, it will be created
    /// along with its default headers/footers content.
    /// </summary>
    /// <returns>A ModelItem representing the View.</returns>
    private ModelItem GetViewModelItemWithHeadersFooters( bool createIfNeeded,
      ViewManager.HeadersFootersConfiguration configuration = null )
    {
      // With createIfNeeded false this never edits the model. It returns null both for a missing
      // view and for a view whose UseDefaultHeadersFooters is unset or true. With true, a missing
      // view is created; if the view relies on defaults, the flag is set to false and default
      // elements built from configuration are inserted at the top of FixedHeaders.
      m_alreadyCreated = true;
      ModelItem viewMI = this.GetViewModelItem( false );

      // A missing view and an unset property both count as true.
      bool useDefaultHeadersFooters = true;

      if( viewMI != null )
      {
        ModelProperty useDefaultHeadersFootersMP = viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.UseDefaultHeadersFootersProperty ) ];

        if( ( useDefaultHeadersFootersMP != null ) && ( useDefaultHeadersFootersMP.IsSet ) )
        {
          useDefaultHeadersFooters = ( bool )( useDefaultHeadersFootersMP.Value.GetCurrentValue() );
        }
      }

      if( createIfNeeded )
      {
        if( viewMI == null )
        {
          // GetViewModelItem(true) assigns a TableflowView through AssignNewView, which clears
          // m_viewNeverAssigned, so the replacement step below is skipped for it.
          viewMI = this.GetViewModelItem( true );
        }

        if( useDefaultHeadersFooters )
        {
          // A fresh configuration reads the current values. Because the view still has no explicit
          // elements, the getters fall back to metadata defaults and the group-by settings stay
          // unset.
          if( configuration == null )
            configuration = new ViewManager.HeadersFootersConfiguration( this );

          using( ModelEditingScope scope = viewMI.BeginEdit( "Create default Headers/Footers content" ) )
          {
            // Replace the view with a new instance if it was never assigned
            if( m_viewNeverAssigned )
            {
              // The new item is created empty, so none of the previous view item's set properties
              // carry over to it.
              viewMI = ModelFactory.CreateItem( m_editingContext, viewMI.ItemType );
              m_gridMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( DataGridControl.ViewProperty ) ].SetValue( viewMI );

              m_viewNeverAssigned = false;
            }

            // Setting the flag to false makes the elements written below the view's own header
            // content, and later reads with createIfNeeded false find them instead of getting
            // null.
            viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.UseDefaultHeadersFootersProperty ) ].SetValue( false );

            if( c_CardViewType.IsAssignableFrom( viewMI.ItemType ) )
            {
              viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty(
                Xceed.Wpf.DataGrid.Views.ViewBase.FixedHeadersProperty ) ].Collection.Insert( 0,
                this.CreateCardViewDualHeader( true, true, configuration ) );
            }
            else
            {
              // Both inserts use index 0, so the group-by control, inserted second, ends up first:
              // [group-by, row, ...existing fixed headers].
              ModelItem columnManagerRow = this.CreateTableViewColumnManagerRowTemplate( configuration );
              viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty(
                Xceed.Wpf.DataGrid.Views.ViewBase.FixedHeadersProperty ) ].Collection.Insert( 0, columnManagerRow );

              ModelItem groupByControl = this.CreateTableViewGroupByControlTemplate( configuration );
              viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty(
                Xceed.Wpf.DataGrid.Views.ViewBase.FixedHeadersProperty ) ].Collection.Insert( 0, groupByControl );
            }

            scope.Complete();
          }

          // Tells the calling Switch method that the elements were just built from its
          // configuration, which already holds the new value.
          m_alreadyCreated = false;
        }
      }
      else if( useDefaultHeadersFooters )
      {
        // UseDefaultHeadersFooters is true, so the View is not actually created.
        viewMI = null;
      }

      return viewMI;
    }

    /// <summary>
    /// Returns true only when this manager has not assigned the view itself, a view item exists, no
    /// collection property holds items, no property other than collections and dictionaries is set,
    /// and at least one property reports IsSet. Example: a view whose only set property is an empty
    /// Headers collection gives true; one header item in it gives false.
    /// </summary>
    private bool IsViewInAttributeSyntax()
    {
      if( m_viewCreatedWithPropertyElementSyntax )
        return false;

      bool retVal = false;
      ModelItem viewMI = m_gridMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( DataGridControl.ViewProperty ) ].Value;
      if( viewMI != null )
      {
        retVal = true;
        // Ends true when any property is set. If it stays false, the result is forced to false
        // below, so a view with nothing set at all is not reported.
        bool allDefaultValues = false;

        foreach( ModelProperty property in viewMI.Properties )
        {
          if( property.IsCollection )
          {
            if( property.Collection.Count > 0 )
            {
              retVal = false;
              allDefaultValues = true;
              break;
            }
          }
          else if( property.IsSet && !property.IsDictionary )
          {
            retVal = false;
            allDefaultValues = true;
            break;
          }

          if( property.IsSet )
          {
            allDefaultValues = true;
          }
        }

        if( !allDefaultValues )
        {
          retVal = false;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Switches the content of the headers and footers that, if a ColumnManagerRow exists, it has the DataTemplate necessary to show it.
    /// </summary>
    private void SwitchColumnManagerRowDataTemplate( ViewManager.HeadersFootersConfiguration configuration )
    {
      // On a view using default headers/footers this call writes them from configuration, which
      // already holds the new value, and clears m_alreadyCreated, so nothing more happens.
      // Example: setting AllowSort to false there yields a new FixedHeaders row with AllowSort
      // false. Otherwise the flag stays true and the existing row is rebuilt below.
      ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( true, configuration );

      if( m_alreadyCreated )
      {
        using( ModelEditingScope scope = viewMI.BeginEdit( "Changing a Header/Footer control's property" ) )
        {
          if( c_CardViewType.IsAssignableFrom( viewMI.ItemType ) )
          {
            // Passing the same location twice skips the removal step in
            // SetCardViewColumnManagerRowLocation. The dual header is rebuilt in place with the
            // new settings and keeps its group-by control if it had one.
            GridLocation currentLocation = GetCardViewColumnManagerRowLocation( viewMI );
            this.SetCardViewColumnManagerRowLocation( viewMI, currentLocation, currentLocation, configuration );
          }
          else
          {
            int currentIndex;
            GridLocation currentLocation = GetElementLocation( viewMI, c_ColumnManagerRowType, out currentIndex );
            ModelProperty currentCollectionProperty = GetCollectionModelProperty( viewMI, currentLocation );

            ViewManager.RemoveElementFromLocation( c_ColumnManagerRowType, currentCollectionProperty );

            // With no existing row the location is None and the collection null, so the new value
            // reaches no element.
            if( currentCollectionProperty != null )
            {
              ModelItem newColumnManagerRow = this.CreateTableViewColumnManagerRowTemplate( configuration );
              currentCollectionProperty.Collection.Insert( currentIndex, newColumnManagerRow );
            }
          }

          scope.Complete();
        }
      }
    }

    /// <summary>
    /// Switches the content of the headers and footers that, if a GroupByControl exists, it has the DataTemplate necessary to show it.
    /// </summary>
    private void SwitchGroupByControlDataTemplate( ViewManager.HeadersFootersConfiguration configuration )
    {
      // Same flow as SwitchColumnManagerRowDataTemplate. On a view using defaults the elements are
      // written from configuration and nothing more happens; otherwise the existing group-by
      // control is rebuilt where it stands.
      ModelItem viewMI = this.GetViewModelItemWithHeadersFooters( true, configuration );

      if( m_alreadyCreated )
      {
        using( ModelEditingScope scope = viewMI.BeginEdit( "Changing a Header/Footer control's property" ) )
        {
          if( c_CardViewType.IsAssignableFrom( viewMI.ItemType ) )
          {
            GridLocation currentLocation = GetCardViewGroupByControlLocation( viewMI );
            // Same location twice: the dual header is rebuilt in place, keeping its
            // ColumnManagerRow if it had one.
            this.SetCardViewGroupByControlLocation( viewMI, currentLocation, currentLocation, configuration );
          }
          else
          {
            // Replace the HierarchicalGroupByControl DataTemplate at the position of the existing one
            int currentIndex;
            GridLocation currentLocation = GetElementLocation( viewMI, c_HierarchicalGroupByControlType, out currentIndex );
            ModelProperty currentCollectionModelProperty = GetCollectionModelProperty( viewMI, currentLocation );

            ViewManager.RemoveElementFromLocation( c_HierarchicalGroupByControlType, currentCollectionModelProperty );

            // No HierarchicalGroupByControl template was found, so there is nothing to replace and
            // nothing is added.
            if( currentCollectionModelProperty != null )
            {
              ModelItem newGroupByControl = this.CreateTableViewGroupByControlTemplate( configuration );
              currentCollectionModelProperty.Collection.Insert( currentIndex, newGroupByControl );
            }
          }

          scope.Complete();
        }
      }
    }

    /// <summary>
    /// Checks only the first dual header in each collection, meaning the first DockPanel template
    /// holding either element, in FixedHeaders, Headers, Footers, FixedFooters order. A collection
    /// whose first dual header has only a group-by control does not count even if a later one holds
    /// the row. Here dataTemplateFound receives the group-by flag.
    /// </summary>
    private GridLocation GetCardViewColumnManagerRowLocation( ModelItem viewMI )
    {
      GridLocation retVal = GridLocation.None;
      ModelItem dataTemplateMI;
      bool dataTemplateFound;
      bool columnManagerRowContentTypeFound;

      if( ( ViewManager.GetCardViewDualHeader(
        viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FixedHeadersProperty ) ],
        out dataTemplateMI, out dataTemplateFound, out columnManagerRowContentTypeFound ) ) &&
        ( columnManagerRowContentTypeFound ) )
      {
        retVal = GridLocation.FixedHeaders;
      }
      else if( ( ViewManager.GetCardViewDualHeader(
        viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.HeadersProperty ) ],
        out dataTemplateMI, out dataTemplateFound, out columnManagerRowContentTypeFound ) ) &&
        ( columnManagerRowContentTypeFound ) )
      {
        retVal = GridLocation.Headers;
      }
      else if( ( ViewManager.GetCardViewDualHeader(
        viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FootersProperty ) ],
        out dataTemplateMI, out dataTemplateFound, out columnManagerRowContentTypeFound ) ) &&
        ( columnManagerRowContentTypeFound ) )
      {
        retVal = GridLocation.Footers;
      }
      else if( ( ViewManager.GetCardViewDualHeader(
        viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FixedFootersProperty ) ],
        out dataTemplateMI, out dataTemplateFound, out columnManagerRowContentTypeFound ) ) &&
        ( columnManagerRowContentTypeFound ) )
      {
        retVal = GridLocation.FixedFooters;
      }

      return retVal;
    }

    /// <summary>
    /// A currentLocation of None is always recomputed from the view, and a null configuration is
    /// rebuilt from the model. Callers that pass both, such as SwitchColumnManagerRowDataTemplate,
    /// avoid rereading values that already contain the new setting.
    /// </summary>
    private void SetCardViewColumnManagerRowLocation( ModelItem viewMI, GridLocation location,
      GridLocation currentLocation = GridLocation.None, HeadersFootersConfiguration configuration = null )
    {
      if( currentLocation == GridLocation.None )
      {
        currentLocation = this.GetCardViewColumnManagerRowLocation( viewMI );
      }

      if( configuration == null )
      {
        configuration = new HeadersFootersConfiguration( this, HeaderChangedValue.None );
      }

      ModelProperty collectionProperty;
      // When moving between collections the old dual header is removed. If it also held a group-by
      // control (dataTemplateFound, the third out value), it is replaced at the same index by a
      // dual header holding only that control.
      if( currentLocation != location )
      {
        collectionProperty = GetCollectionModelProperty( viewMI, currentLocation );

        ModelItem dataTemplateMI;
        bool dataTemplateFound;
        bool columnManagerRowContentTypeFound;
        if( ( collectionProperty != null ) &&
          ( ViewManager.GetCardViewDualHeader( collectionProperty, out dataTemplateMI, out dataTemplateFound, out columnManagerRowContentTypeFound ) ) &&
          ( columnManagerRowContentTypeFound ) )
        {
          int indexOf = collectionProperty.Collection.IndexOf( dataTemplateMI );

          collectionProperty.Collection.Remove( dataTemplateMI );

          if( dataTemplateFound )
          {
            collectionProperty.Collection.Insert( indexOf, this.CreateCardViewDualHeader( true, false, configuration ) );
          }
        }
      }

      collectionProperty = GetCollectionModelProperty( viewMI, location );
      if( collectionProperty != null )
      {
        ModelItem dataTemplateMI;
        bool dataTemplateFound;
        bool columnManagerRowContentTypeFound;
        // In the target collection, an existing dual header is replaced at its index by one
        // holding the row, plus a group-by control if it had one. Otherwise a row-only dual header
        // goes to index 0. Example: Headers with a group-by-only dual header at 1 ends with a
        // combined one at 1.
        if( ViewManager.GetCardViewDualHeader( collectionProperty, out dataTemplateMI, out dataTemplateFound, out columnManagerRowContentTypeFound ) )
        {
          int indexOf = collectionProperty.Collection.IndexOf( dataTemplateMI );

          collectionProperty.Collection.Remove( dataTemplateMI );

          collectionProperty.Collection.Insert( indexOf, this.CreateCardViewDualHeader( dataTemplateFound, true, configuration ) );
        }
        else
        {
          collectionProperty.Collection.Insert( 0, this.CreateCardViewDualHeader( false, true, configuration ) );
        }
      }
    }

    /// <summary>
    /// Wraps a ColumnManagerRow built from configToApply in a Border docked right inside the dual
    /// header's DockPanel.
    /// </summary>
    private ModelItem CreateCardViewBorderColumnManagerRow( HeadersFootersConfiguration configToApply )
    {
      ModelItem modelBorder = ModelFactory.CreateItem( m_editingContext, c_BorderType );

      // The border's height follows the ActualHeight of the element named groupByControl, the name
      // CreateCardViewDualHeader gives the GroupByControl beside it. When the binding yields no
      // value, as in a dual header without that control, FallbackValue 60 applies, matching the
      // DockPanel's MinHeight.
      Binding heightBinding = new Binding( "ActualHeight" );
      heightBinding.ElementName = "groupByControl";
      heightBinding.Mode = BindingMode.OneWay;
      heightBinding.FallbackValue = 60d;

      modelBorder.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( DockPanel.DockProperty ) ].SetValue( Dock.Right );
      modelBorder.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Border.HeightProperty ) ].SetValue( heightBinding );
      modelBorder.Content.SetValue( CreateGenericColumnManagerRowModelItem( configToApply ) );

      return modelBorder;
    }

    /// <summary>
    /// Mirror of GetCardViewColumnManagerRowLocation. Here the third out value goes to
    /// groupByControlContentTypeFound, and dataTemplateFound receives the ColumnManagerRow flag.
    /// </summary>
    private GridLocation GetCardViewGroupByControlLocation( ModelItem viewMI )
    {
      GridLocation retVal = GridLocation.None;
      ModelItem dataTemplateMI;
      bool dataTemplateFound;
      bool groupByControlContentTypeFound;

      if( ( ViewManager.GetCardViewDualHeader(
        viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FixedHeadersProperty ) ],
        out dataTemplateMI, out groupByControlContentTypeFound, out dataTemplateFound ) ) &&
        ( groupByControlContentTypeFound ) )
      {
        retVal = GridLocation.FixedHeaders;
      }
      else if( ( ViewManager.GetCardViewDualHeader(
        viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.HeadersProperty ) ],
        out dataTemplateMI, out groupByControlContentTypeFound, out dataTemplateFound ) ) &&
        ( groupByControlContentTypeFound ) )
      {
        retVal = GridLocation.Headers;
      }
      else if( ( ViewManager.GetCardViewDualHeader(
        viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FootersProperty ) ],
        out dataTemplateMI, out groupByControlContentTypeFound, out dataTemplateFound ) ) &&
        ( groupByControlContentTypeFound ) )
      {
        retVal = GridLocation.Footers;
      }
      else if( ( ViewManager.GetCardViewDualHeader(
        viewMI.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( Xceed.Wpf.DataGrid.Views.ViewBase.FixedFootersProperty ) ],
        out dataTemplateMI, out groupByControlContentTypeFound, out dataTemplateFound ) ) &&
        ( groupByControlContentTypeFound ) )
      {
        retVal = GridLocation.FixedFooters;
      }

      return retVal;
    }

    /// <summary>
    /// Non-card views get a HierarchicalGroupByControl wrapped in a DataTemplate. The property
    /// identified by TableView.CanScrollHorizontallyProperty is set to false on the control itself.
    /// </summary>
    private ModelItem CreateTableViewGroupByControlTemplate( HeadersFootersConfiguration configToApply )
    {
      ModelItem modelDataTemplate =
        ModelFactory.CreateItem( m_editingContext, c_DataTemplateType );
      ModelItem modelGroupByControl = CreateGenericGroupByControlModelItem( configToApply, true );
      modelGroupByControl.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( TableView.CanScrollHorizontallyProperty ) ].SetValue( false );

      modelDataTemplate.Content.SetValue( modelGroupByControl );

      return modelDataTemplate;
    }

    /// <summary>
    /// Creates the ColumnManagerRow Data Template as a child of the View, without any headers/footers property.
    /// </summary>
    /// <param name="configToApply">The configuration whose values are applied to the ColumnManagerRow when they differ from the defaults.</param>
    /// <returns>A ModelItem representing the ColumnManagerRow data template.</returns>
    private ModelItem CreateTableViewColumnManagerRowTemplate( HeadersFootersConfiguration configToApply )
    {
      // The row is the template's direct content, which is what ExtractElementModelItem and
      // RemoveElementFromLocation look for.
      ModelItem modelDataTemplate =
        ModelFactory.CreateItem( m_editingContext, c_DataTemplateType );
      ModelItem modelColumnManagerRow = CreateGenericColumnManagerRowModelItem( configToApply );

      modelDataTemplate.Content.SetValue( modelColumnManagerRow );

      return modelDataTemplate;
    }

    /// <summary>
    /// The flag can only request OnWhileEditing. With false the row's mode stays unset and the
    /// control's default applies.
    /// </summary>
    private ModelItem CreateInsertionRowTemplate( bool setInsertionModeProperty )
    {
      ModelItem modelDataTemplate = ModelFactory.CreateItem( m_editingContext, c_DataTemplateType );
      ModelItem modelInsertionRow = ModelFactory.CreateItem( m_editingContext, c_InsertionRowType );

      if( setInsertionModeProperty )
      {
        modelInsertionRow.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( InsertionRow.InsertionModeProperty ) ].SetValue( Xceed.Wpf.DataGrid.InsertionMode.OnWhileEditing );
      }

      modelDataTemplate.Content.SetValue( modelInsertionRow );

      return modelDataTemplate;
    }

    /// <summary>
    /// Creates a HierarchicalGroupByControl (if when ModelItem is used, its parent is the DataTemplate for the control) or a GroupByControl.
    /// </summary>
    /// <param name="configToApply">The configuration whose values are applied to the control when they are set and differ from the defaults.</param>
    /// <param name="useHierarchicalGroupByControl">Indicates that the method is creating a HierarchicalGroupByControl and not a GroupByControl.</param>
    private ModelItem CreateGenericGroupByControlModelItem( HeadersFootersConfiguration configToApply, bool useHierarchicalGroupByControl )
    {
      // Each setting is written only when the configuration has it and it differs from the
      // control's metadata default, so default values stay out of the model. NoGroupContent is
      // compared with != on object, which is a reference comparison. CardView passes false to get
      // a plain GroupByControl; other views pass true.
      ModelItem modelGroupByControl;

      if( useHierarchicalGroupByControl )
      {
        modelGroupByControl = ModelFactory.CreateItem( m_editingContext,
          c_HierarchicalGroupByControlType );

        if( ( configToApply.IsAllowGroupingModificationSet ) &&
          ( configToApply.AllowGroupingModification != ( bool )HierarchicalGroupByControl.AllowGroupingModificationProperty.DefaultMetadata.DefaultValue ) )
        {
          modelGroupByControl.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( HierarchicalGroupByControl.AllowGroupingModificationProperty ) ].SetValue( configToApply.AllowGroupingModification );
        }

        if( ( configToApply.IsAllowGroupSortSet ) &&
          ( configToApply.AllowGroupSort != ( bool )HierarchicalGroupByControl.AllowSortProperty.DefaultMetadata.DefaultValue ) )
        {
          modelGroupByControl.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( HierarchicalGroupByControl.AllowSortProperty ) ].SetValue( configToApply.AllowGroupSort );
        }

        if( ( configToApply.IsNoGroupContentSet ) &&
          ( configToApply.NoGroupContent != ( object )HierarchicalGroupByControl.NoGroupContentProperty.DefaultMetadata.DefaultValue ) )
        {
          modelGroupByControl.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( HierarchicalGroupByControl.NoGroupContentProperty ) ].SetValue( configToApply.NoGroupContent );
        }
      }
      else
      {
        // Create the GroupByControl Model item
        modelGroupByControl = ModelFactory.CreateItem( m_editingContext,
          c_GroupByControlType );

        // Modify default values of the GroupByControl, if any
        if( ( configToApply.IsAllowGroupingModificationSet ) &&
          ( configToApply.AllowGroupingModification != ( bool )GroupByControl.AllowGroupingModificationProperty.DefaultMetadata.DefaultValue ) )
        {
          modelGroupByControl.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( GroupByControl.AllowGroupingModificationProperty ) ].SetValue( configToApply.AllowGroupingModification );
        }

        if( ( configToApply.IsAllowGroupSortSet ) &&
          ( configToApply.AllowGroupSort != ( bool )GroupByControl.AllowSortProperty.DefaultMetadata.DefaultValue ) )
        {
          modelGroupByControl.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( GroupByControl.AllowSortProperty ) ].SetValue( configToApply.AllowGroupSort );
        }

        if( ( configToApply.IsNoGroupContentSet ) &&
          ( configToApply.NoGroupContent != ( object )GroupByControl.NoGroupContentProperty.DefaultMetadata.DefaultValue ) )
        {
          modelGroupByControl.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( GroupByControl.NoGroupContentProperty ) ].SetValue( configToApply.NoGroupContent );
        }
      }

      return modelGroupByControl;
    }

    /// <summary>
    /// The four row values are always present in the configuration, so only the comparison with the
    /// metadata defaults decides whether each one is written.
    /// </summary>
    private ModelItem CreateGenericColumnManagerRowModelItem( HeadersFootersConfiguration configToApply )
    {
      // Create the ColumnManagerRow Model Item
      ModelItem modelColumnManagerRow = ModelFactory.CreateItem( m_editingContext, c_ColumnManagerRowType );

      // Modify default values of the ColumnManagerRow, if any
      if( configToApply.AllowAutoFilter != ( bool )ColumnManagerRow.AllowAutoFilterProperty.DefaultMetadata.DefaultValue )
      {
        modelColumnManagerRow.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnManagerRow.AllowAutoFilterProperty ) ].SetValue( configToApply.AllowAutoFilter );
      }

      if( configToApply.AllowColumnReorder != ( bool )ColumnManagerRow.AllowColumnReorderProperty.DefaultMetadata.DefaultValue )
      {
        modelColumnManagerRow.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnManagerRow.AllowColumnReorderProperty ) ].SetValue( configToApply.AllowColumnReorder );
      }

      if( configToApply.AllowColumnResize != ( bool )ColumnManagerRow.AllowColumnResizeProperty.DefaultMetadata.DefaultValue )
      {
        modelColumnManagerRow.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnManagerRow.AllowColumnResizeProperty ) ].SetValue( configToApply.AllowColumnResize );
      }

      if( configToApply.AllowSort != ( bool )ColumnManagerRow.AllowSortProperty.DefaultMetadata.DefaultValue )
      {
        modelColumnManagerRow.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ColumnManagerRow.AllowSortProperty ) ].SetValue( configToApply.AllowSort );
      }

      return modelColumnManagerRow;
    }

    /// <summary>
    /// Mirror of SetCardViewColumnManagerRowLocation. Here dataTemplateFound receives the
    /// ColumnManagerRow flag. A removed dual header that held a row is replaced by a row-only one.
    /// In the target, an existing dual header becomes group-by plus row when it had one; otherwise
    /// a group-by-only dual header goes to index 0.
    /// </summary>
    private void SetCardViewGroupByControlLocation( ModelItem viewMI, GridLocation location,
      GridLocation currentLocation = GridLocation.None, HeadersFootersConfiguration configuration = null )
    {
      if( currentLocation == GridLocation.None )
      {
        currentLocation = this.GetCardViewGroupByControlLocation( viewMI );
      }

      if( configuration == null )
      {
        configuration = new HeadersFootersConfiguration( this, HeaderChangedValue.None );
      }

      ModelProperty collectionProperty;
      if( currentLocation != location )
      {
        collectionProperty = GetCollectionModelProperty( viewMI, currentLocation );

        ModelItem dataTemplateMI;
        bool dataTemplateFound;
        bool groupByControlContentTypeFound;
        if( ( collectionProperty != null ) &&
          ( ViewManager.GetCardViewDualHeader( collectionProperty, out dataTemplateMI, out groupByControlContentTypeFound, out dataTemplateFound ) ) &&
          ( groupByControlContentTypeFound ) )
        {
          int indexOf = collectionProperty.Collection.IndexOf( dataTemplateMI );

          collectionProperty.Collection.Remove( dataTemplateMI );

          if( dataTemplateFound )
          {
            collectionProperty.Collection.Insert( indexOf, this.CreateCardViewDualHeader( false, true, configuration ) );
          }
        }
      }

      collectionProperty = GetCollectionModelProperty( viewMI, location );
      if( collectionProperty != null )
      {
        ModelItem dataTemplateMI;
        bool dataTemplateFound;
        bool groupByControlContentTypeFound;
        if( ViewManager.GetCardViewDualHeader( collectionProperty, out dataTemplateMI, out groupByControlContentTypeFound, out dataTemplateFound ) )
        {
          int indexOf = collectionProperty.Collection.IndexOf( dataTemplateMI );

          collectionProperty.Collection.Remove( dataTemplateMI );

          collectionProperty.Collection.Insert( indexOf, this.CreateCardViewDualHeader( true, dataTemplateFound, configuration ) );
        }
        else
        {
          collectionProperty.Collection.Insert( 0, this.CreateCardViewDualHeader( true, false, configuration ) );
        }
      }
    }

    /// <summary>
    /// Builds DataTemplate, then DockPanel with MinHeight 60, then children. The Border with the
    /// ColumnManagerRow is added first and docked right. The GroupByControl, named groupByControl
    /// for the border's height binding, is added last. With both flags false the result is a
    /// DockPanel with no children.
    /// </summary>
    private ModelItem CreateCardViewDualHeader( bool addGroupByControl, bool addColumnManagerRow, HeadersFootersConfiguration configToApply )
    {
      ModelItem modelDataTemplateMI = ModelFactory.CreateItem( m_editingContext, c_DataTemplateType );
      ModelItem modelDockPanel = ModelFactory.CreateItem( m_editingContext, c_DockPanelType );
      modelDockPanel.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( DockPanel.MinHeightProperty ) ].SetValue( 60d );
      modelDataTemplateMI.Content.SetValue( modelDockPanel );

      if( addColumnManagerRow )
      {
        modelDockPanel.Properties[ "Children" ].Collection.Add( this.CreateCardViewBorderColumnManagerRow( configToApply ) );
      }

      if( addGroupByControl )
      {
        ModelItem modelGroupByControl = CreateGenericGroupByControlModelItem( configToApply, false );
        modelGroupByControl.Properties[ DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( FrameworkElement.NameProperty ) ].SetValue( "groupByControl" );
        modelDockPanel.Properties[ "Children" ].Collection.Add( modelGroupByControl );
      }

      return modelDataTemplateMI;
    }
    #endregion

    #region Private Helper Static Methods
    /// <summary>
    /// Finds the first DataTemplate whose content is exactly a DockPanel holding a GroupByControl,
    /// or a Border whose content is exactly a ColumnManagerRow. Types are compared with ==, so
    /// derived types do not match. The out flags describe that one template only. Mind the order:
    /// the group-by flag comes before the row flag. With no match it returns false, a null template
    /// and both flags false.
    /// </summary>
    private static bool GetCardViewDualHeader( ModelProperty containingCollectionMP, out ModelItem foundDataTemplateMI,
      out bool containsGroupByControl, out bool containsColumnManagerRow )
    {
      foundDataTemplateMI = null;
      containsColumnManagerRow = false;
      containsGroupByControl = false;

      foreach( ModelItem dataTemplateMI in containingCollectionMP.Collection )
      {
        ModelItem contentMI = dataTemplateMI.Content.Value;

        if( ( contentMI != null ) && ( contentMI.ItemType == c_DockPanelType ) )
        {
          foreach( ModelItem child in contentMI.Properties[ "Children" ].Collection )
          {
            if( ( child.ItemType == c_GroupByControlType ) )
            {
              foundDataTemplateMI = dataTemplateMI;
              containsGroupByControl = true;
            }

            if( ( child.ItemType == c_BorderType ) && ( child.Content.Value != null ) &&
              ( child.Content.Value.ItemType == c_ColumnManagerRowType ) )
            {
              foundDataTemplateMI = dataTemplateMI;
              containsColumnManagerRow = true;
            }
          }

          // A DockPanel with neither element does not end the search; the loop goes on to the next
          // item.
          if( foundDataTemplateMI != null )
          {
            return true;
          }
        }
      }

      return false;
    }
    #endregion

    #region Private Static Generic Helpers
    /// <summary>
    /// Removes only the first item whose content is assignable to type; the item need not be a
    /// DataTemplate. A null collection, as GetCollectionModelProperty returns for None, makes this
    /// do nothing.
    /// </summary>
    private static void RemoveElementFromLocation( Type type, ModelProperty locationMP )
    {
      if( locationMP == null )
        return;

      foreach( ModelItem dataTemplateMI in locationMP.Collection )
      {
        ModelItem contentMI = dataTemplateMI.Content.Value;

        if( ( contentMI != null ) && ( type.IsAssignableFrom( contentMI.ItemType ) ) )
        {
          locationMP.Collection.Remove( dataTemplateMI );
          // Leaving right after the removal means the collection is not enumerated again after
          // being changed, and at most one element is removed.
          break;
        }
      }
    }

    /// <summary>
    /// Maps a location to the matching collection property of the view. None yields null, which
    /// callers read as "nowhere": they remove the element and add nothing.
    /// </summary>
    private static ModelProperty GetCollectionModelProperty( ModelItem viewMI, GridLocation gridLocation )
    {
      ModelProperty retVal = null;

      switch( gridLocation )
      {
      case GridLocation.FixedHeaders:
        retVal = viewMI.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.FixedHeadersProperty ) ];
        break;
      case GridLocation.Headers:
        retVal = viewMI.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.HeadersProperty ) ];
        break;
      case GridLocation.Footers:
        retVal = viewMI.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.FootersProperty ) ];
        break;
      case GridLocation.FixedFooters:
        retVal = viewMI.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.FixedFootersProperty ) ];
        break;
      }

      return retVal;
    }

    private static GridLocation GetElementLocation( ModelItem viewMI, Type type )
    {
      // For a particular item of a specific type, try and find in which location it is located.
      int currentIndex;
      return GetElementLocation( viewMI, type, out currentIndex );
    }

    /// <summary>
    /// Collections are searched in FixedHeaders, Headers, Footers, FixedFooters order, and the
    /// first one holding a match wins. The index is the position there. Example: a FilterRow
    /// template as the third item of Footers, with none earlier, gives Footers and 2. When nothing
    /// is found the result is None with index -1.
    /// </summary>
    private static GridLocation GetElementLocation( ModelItem viewMI, Type type, out int index )
    {
      if( ViewManager.ExtractElementModelItem( viewMI, ViewBase.FixedHeadersProperty, type, out index ) != null )
        return GridLocation.FixedHeaders;
      if( ViewManager.ExtractElementModelItem( viewMI, ViewBase.HeadersProperty, type, out index ) != null )
        return GridLocation.Headers;
      if( ViewManager.ExtractElementModelItem( viewMI, ViewBase.FootersProperty, type, out index ) != null )
        return GridLocation.Footers;
      if( ViewManager.ExtractElementModelItem( viewMI, ViewBase.FixedFootersProperty, type, out index ) != null )
        return GridLocation.FixedFooters;

      index = -1;
      return GridLocation.None;
    }

    private static ModelItem ExtractElementModelItem( ModelItem viewMI,
      DependencyProperty viewLocationCollectionProperty, Type type )
    {
      int index;
      return ViewManager.ExtractElementModelItem( viewMI, viewLocationCollectionProperty, type, out index );
    }

    /// <summary>
    /// The index counts every item visited, matching or not, so it is the position in the
    /// collection. Only items whose ItemType is exactly DataTemplate are tested, and the returned
    /// item is the template's content, not the template.
    /// </summary>
    private static ModelItem ExtractElementModelItem( ModelItem viewMI,
      DependencyProperty viewLocationCollectionProperty, Type type, out int index )
    {
      index = -1;

      ModelProperty collectionMP = viewMI.Properties[
        DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( viewLocationCollectionProperty ) ];

      if( collectionMP.Collection.Count > 0 )
      {
        foreach( ModelItem data in collectionMP.Collection )
        {
          index++;
          // The element has to be defined in a DataTemplate
          if( ( data.ItemType == c_DataTemplateType ) &&
            ( type.IsAssignableFrom( data.Content.Value.ItemType ) ) )
          {
            return data.Content.Value;
          }
        }
      }

      // Reset so a miss reports -1 even after the loop advanced the counter.
      index = -1;
      return null;
    }

    /// <summary>
    /// First match in FixedHeaders, Headers, Footers, FixedFooters order, returning the control
    /// inside the template without its index.
    /// </summary>
    private static ModelItem ExtractElementModelItem( ModelItem viewMI, Type type )
    {
      ModelItem retVal;

      retVal = ViewManager.ExtractElementModelItem( viewMI, ViewBase.FixedHeadersProperty, type );
      if( retVal != null )
        return retVal;
      retVal = ViewManager.ExtractElementModelItem( viewMI, ViewBase.HeadersProperty, type );
      if( retVal != null )
        return retVal;
      retVal = ViewManager.ExtractElementModelItem( viewMI, ViewBase.FootersProperty, type );
      if( retVal != null )
        return retVal;

      retVal = ViewManager.ExtractElementModelItem( viewMI, ViewBase.FixedFootersProperty, type );

      return retVal;
    }

    /// <summary>
    /// For CardView the nested checks try each collection in turn and stop at the first whose first
    /// dual header holds a row. The row is then the content of the Border among the DockPanel's
    /// children, reached through the panel's Content collection. For other views the matching
    /// DataTemplate's content is returned.
    /// </summary>
    private static ModelItem ExtractColumnManagerRowModelItem( ModelItem viewMI )
    {
      if( viewMI == null )
        return null;

      if( c_CardViewType.IsAssignableFrom( viewMI.ItemType ) )
      {
        ModelItem dataTemplateMI = null;
        bool dataTemplateFound = false;
        bool columnManagerRowContentTypeFound = false;

        if( ( !ViewManager.GetCardViewDualHeader( viewMI.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.FixedHeadersProperty ) ],
          out dataTemplateMI, out dataTemplateFound, out columnManagerRowContentTypeFound ) ) || ( !columnManagerRowContentTypeFound ) )
        {
          if( ( !ViewManager.GetCardViewDualHeader( viewMI.Properties[
            DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.HeadersProperty ) ],
            out dataTemplateMI, out dataTemplateFound, out columnManagerRowContentTypeFound ) ) || ( !columnManagerRowContentTypeFound ) )
          {
            if( ( !ViewManager.GetCardViewDualHeader( viewMI.Properties[
              DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.FootersProperty ) ],
              out dataTemplateMI, out dataTemplateFound, out columnManagerRowContentTypeFound ) ) || ( !columnManagerRowContentTypeFound ) )
            {
              ViewManager.GetCardViewDualHeader( viewMI.Properties[
                DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.FixedFootersProperty ) ],
                out dataTemplateMI, out dataTemplateFound, out columnManagerRowContentTypeFound );
            }
          }
        }

        if( columnManagerRowContentTypeFound )
        {
          // dataTemplateMI is non-null here, because the row flag is only true when
          // GetCardViewDualHeader found a template.
          foreach( ModelItem child in dataTemplateMI.Content.Value.Content.Collection )
          {
            if( ( c_BorderType.IsAssignableFrom( child.ItemType ) ) && ( child.Content.Value != null )
              && ( c_ColumnManagerRowType.IsAssignableFrom( child.Content.Value.ItemType ) ) )
            {
              return child.Content.Value;
            }
          }
        }
      }
      else
      {
        return ViewManager.ExtractElementModelItem( viewMI, c_ColumnManagerRowType );
      }

      return null;
    }

    /// <summary>
    /// Same search as ExtractColumnManagerRowModelItem. For CardView it returns the GroupByControl
    /// child of the dual header; for other views it returns the HierarchicalGroupByControl template
    /// content.
    /// </summary>
    private static ModelItem ExtractGroupByControlModelItem( ModelItem viewMI )
    {
      if( viewMI == null )
        return null;

      if( c_CardViewType.IsAssignableFrom( viewMI.ItemType ) )
      {
        ModelItem dataTemplateMI = null;
        bool groupByControlContentTypeFound = false;
        bool dataTemplateFound = false;

        if( ( !ViewManager.GetCardViewDualHeader( viewMI.Properties[
          DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.FixedHeadersProperty ) ],
          out dataTemplateMI, out groupByControlContentTypeFound, out dataTemplateFound ) ) || ( !groupByControlContentTypeFound ) )
        {
          if( ( !ViewManager.GetCardViewDualHeader( viewMI.Properties[
            DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.HeadersProperty ) ],
            out dataTemplateMI, out groupByControlContentTypeFound, out dataTemplateFound ) ) || ( !groupByControlContentTypeFound ) )
          {
            if( ( !ViewManager.GetCardViewDualHeader( viewMI.Properties[
              DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.FootersProperty ) ],
              out dataTemplateMI, out groupByControlContentTypeFound, out dataTemplateFound ) ) || ( !groupByControlContentTypeFound ) )
            {
              ViewManager.GetCardViewDualHeader( viewMI.Properties[
                DesignTimeHelper.GetPropertyIdentifierFromDependencyProperty( ViewBase.FixedFootersProperty ) ],
                out dataTemplateMI, out groupByControlContentTypeFound, out dataTemplateFound );
            }
          }
        }

        if( groupByControlContentTypeFound )
        {
          foreach( ModelItem child in dataTemplateMI.Content.Value.Content.Collection )
          {
            if( c_GroupByControlType.IsAssignableFrom( child.ItemType ) )
            {
              return child;
            }
          }
        }
      }
      else
      {
        return ViewManager.ExtractElementModelItem( viewMI, c_HierarchicalGroupByControlType );
      }

      return null;
    }

    /// <summary>
    /// Records where the old view kept its standard elements. For CardView both live in dual
    /// headers and every collection is checked; for other views each element type is searched for
    /// separately. The ref values are overwritten only when something is found, so a missing
    /// element keeps the caller's -1 and None.
    /// </summary>
    private static void GetStandardHeadersFootersInfo( ModelItem oldView, ref int oldColumnManagerRowIndex, ref GridLocation oldColumnManagerRowLocation,
      ref int oldGroupByControlIndex, ref GridLocation oldGroupByControlLocation )
    {
      if( c_CardViewType.IsAssignableFrom( oldView.ItemType ) )
      {
        ViewManager.GetCardViewStandardHeadersFootersInfo( oldView, GridLocation.FixedHeaders, ref oldColumnManagerRowIndex, ref oldColumnManagerRowLocation, ref oldGroupByControlIndex, ref oldGroupByControlLocation );
        ViewManager.GetCardViewStandardHeadersFootersInfo( oldView, GridLocation.Headers, ref oldColumnManagerRowIndex, ref oldColumnManagerRowLocation, ref oldGroupByControlIndex, ref oldGroupByControlLocation );
        ViewManager.GetCardViewStandardHeadersFootersInfo( oldView, GridLocation.Footers, ref oldColumnManagerRowIndex, ref oldColumnManagerRowLocation, ref oldGroupByControlIndex, ref oldGroupByControlLocation );
        ViewManager.GetCardViewStandardHeadersFootersInfo( oldView, GridLocation.FixedFooters, ref oldColumnManagerRowIndex, ref oldColumnManagerRowLocation, ref oldGroupByControlIndex, ref oldGroupByControlLocation );
      }
      else
      {
        ViewManager.GetStandardHeadersFootersInfo( oldView, c_ColumnManagerRowType, ref oldColumnManagerRowIndex, ref oldColumnManagerRowLocation );
        ViewManager.GetStandardHeadersFootersInfo( oldView, c_HierarchicalGroupByControlType, ref oldGroupByControlIndex, ref oldGroupByControlLocation );
      }
    }

    /// <summary>
    /// Checks the collections in FixedHeaders, Headers, Footers, FixedFooters order.
    /// ExtractElementModelItem returns the control, so the index is that of its Parent, the
    /// DataTemplate, in the collection where it was found. Example: the row's template second in
    /// Headers gives index 1 and Headers.
    /// </summary>
    private static void GetStandardHeadersFootersInfo( ModelItem oldView, Type elementType, ref int oldIndex, ref GridLocation oldGridLocation )
    {
      ModelItem dataTemplateMI;
      GridLocation gridLocation = GridLocation.FixedHeaders;

      dataTemplateMI = ViewManager.ExtractElementModelItem( oldView, ViewBase.FixedHeadersProperty, elementType );

      if( dataTemplateMI == null )
      {
        gridLocation = GridLocation.Headers;
        dataTemplateMI = ViewManager.ExtractElementModelItem( oldView, ViewBase.HeadersProperty, elementType );
      }

      if( dataTemplateMI == null )
      {
        gridLocation = GridLocation.Footers;
        dataTemplateMI = ViewManager.ExtractElementModelItem( oldView, ViewBase.FootersProperty, elementType );
      }

      if( dataTemplateMI == null )
      {
        gridLocation = GridLocation.FixedFooters;
        dataTemplateMI = ViewManager.ExtractElementModelItem( oldView, ViewBase.FixedFootersProperty, elementType );
      }

      if( dataTemplateMI != null )
      {
        oldIndex = ViewManager.GetCollectionModelProperty( oldView, gridLocation ).Collection.IndexOf( dataTemplateMI.Parent );
        oldGridLocation = gridLocation;
      }
    }

    /// <summary>
    /// headerElementFlag1 receives the group-by flag and headerElementFlag2 the row flag. An index
    /// already at 0 or above from an earlier collection is kept, so the first collection in
    /// FixedHeaders-to-FixedFooters order wins. Both elements in one dual header get the same
    /// index.
    /// </summary>
    private static void GetCardViewStandardHeadersFootersInfo( ModelItem oldView, GridLocation gridLocation,
      ref int oldColumnManagerRowIndex, ref GridLocation oldColumnManagerRowLocation,
      ref int oldGroupByControlIndex, ref GridLocation oldGroupByControlLocation )
    {
      ModelProperty oldCollectionModelProperty = GetCollectionModelProperty( oldView, gridLocation );
      ModelItem dataTemplateMI;
      bool headerElementFlag1 = false;
      bool headerElementFlag2 = false;

      if( ViewManager.GetCardViewDualHeader( oldCollectionModelProperty, out dataTemplateMI, out headerElementFlag1, out headerElementFlag2 ) )
      {
        if( headerElementFlag2 && oldColumnManagerRowIndex < 0 )
        {
          oldColumnManagerRowIndex = oldCollectionModelProperty.Collection.IndexOf( dataTemplateMI );
          oldColumnManagerRowLocation = gridLocation;
        }

        if( headerElementFlag1 && oldGroupByControlIndex < 0 )
        {
          oldGroupByControlIndex = oldCollectionModelProperty.Collection.IndexOf( dataTemplateMI );
          oldGroupByControlLocation = gridLocation;
        }
      }
    }
    #endregion

    #region Members
    /// <summary>
    /// Editing context passed to ModelFactory for every item created here.
    /// </summary>
    private EditingContext m_editingContext;
    /// <summary>
    /// Grid item whose View property every method reads or replaces.
    /// </summary>
    private ModelItem m_gridMI;
    #endregion

    #endregion

    #endregion
  }
}
