/*
 * Supplies the visual designer with an attribute table for the grid library's public types. Each
 * request creates one AttributeTableBuilder and passes it through nine static steps. These hide
 * every exported type except the grid control from the toolbox and load type descriptions from an
 * embedded resource. They then hide internal members, open one attached property to descendants,
 * sort members into property-grid categories, set a default value, flag advanced members, and
 * assign value editors and type converters. Most steps call DesignTimeHelper.SetAttribute with a
 * target type, one attribute and a list of members, given either as dependency-property
 * identifiers or as plain names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using Xceed.Utils.Wpf;
using Xceed.Utils.Wpf.Converters;
using Xceed.Utils.Wpf.Design;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Converters;
using Xceed.Wpf.DataGrid.Export;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Print;
using Xceed.Wpf.DataGrid.Stats;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Wpf.DataGrid.Views.Surfaces;
using ViewBase = Xceed.Wpf.DataGrid.Views.ViewBase;
using ThicknessConverter = Xceed.Wpf.DataGrid.Converters.ThicknessConverter;

[assembly: ProvideMetadata( typeof( Xceed.Wpf.DataGrid.Design.DataGridAttributesTable ) )]

namespace Xceed.Wpf.DataGrid.Design
{
  /// <summary>
  /// Implements the designer's IProvideAttributeTable contract. The designer reads AttributeTable
  /// and applies the returned metadata to the library's types and members, so the runtime assembly
  /// itself carries none of these attributes.
  /// </summary>
  public class DataGridAttributesTable : IProvideAttributeTable
  {
    /// <summary>
    /// Constructing the provider is the only place the license key is assigned. AttributeTable is
    /// an instance property, so this assignment has run before any table can be built.
    /// </summary>
    public DataGridAttributesTable()
    {
      // Sets a static member of Licenser, so the value is shared by everything in the process that
      // reads it, not just this instance.
      Licenser.LicenseKey = "<LICENSE_KEY>";
    }

    /// <summary>
    /// Has no backing field. Every read calls BuildAttributeTable, so two reads give two separate
    /// tables, each from a new builder and a fresh pass over the embedded description resource.
    /// </summary>
    public AttributeTable AttributeTable
    {
      get
      {
        return this.BuildAttributeTable();
      }
    }

    /// <summary>
    /// Runs all steps against one shared builder. Steps only add entries and never remove them, so
    /// a member can collect attributes from several steps; for example ColumnBase's
    /// CellValidationRules gets a category in one step and the advanced flag in another.
    /// </summary>
    private AttributeTable BuildAttributeTable()
    {
      // A new builder for each build, so nothing from an earlier read of AttributeTable carries
      // over into this one.
      AttributeTableBuilder builder = new AttributeTableBuilder();
      // Works on whole types rather than members, deciding which of the library's public types
      // appear in the toolbox.
      DataGridAttributesTable.SetToolboxBrowsableAttributes( builder );
      // The only step that reads from a resource stream; the rest use fixed lists in this file.
      DataGridAttributesTable.SetDescriptionAttributes( builder );
      // Hides members; a handful of calls inside it use BrowsableAttribute.Yes instead, so it also
      // keeps some members visible.
      DataGridAttributesTable.SetBrowsableAttributes( builder );
      DataGridAttributesTable.SetAttachedPropertiesBrowsableAttributes( builder );
      DataGridAttributesTable.SetCategoryAttributes( builder );
      DataGridAttributesTable.SetDefaultValueAttributes( builder );
      // Besides the advanced flags, this step ends with four calls that hide members of
      // GroupNavigationControl, SelectionRange, SelectionCellRange and GroupNavigationControlItem.
      DataGridAttributesTable.SetAdvancedAttributes( builder );
      DataGridAttributesTable.SetEditorAttributes( builder );
      DataGridAttributesTable.SetTypeConverterAttributes( builder );

      // CreateTable is called once all nine steps have added their entries, so the returned table
      // holds everything they registered.
      return builder.CreateTable();
    }

    /// <summary>
    /// Tags every public type of the assembly that defines DataGridControl for the toolbox.
    /// DataGridControl gets ToolboxBrowsableAttribute.Yes and all other types get No. For example,
    /// if the assembly exports DataGridControl, TableView and Column, only DataGridControl is
    /// offered in the toolbox.
    /// </summary>
    private static void SetToolboxBrowsableAttributes( AttributeTableBuilder builder )
    {
      // The grid type both locates the assembly to scan and is the one type compared against in
      // the loop.
      Type datagridControlType = typeof( DataGridControl );

      // The type list comes from reflection, so a public type added to the library later is picked
      // up here and hidden without any change to this method.
      foreach( Type exportedType in datagridControlType.Assembly.GetExportedTypes() )
      {
        // Uses exact type equality rather than IsAssignableFrom, so a public subclass of
        // DataGridControl in the same assembly is tagged No like any other type.
        ToolboxBrowsableAttribute toolboxBrowsableAttribute = ( exportedType.Equals( datagridControlType ) )
          ? ToolboxBrowsableAttribute.Yes
          : ToolboxBrowsableAttribute.No;

        // One attribute per type, added at type level rather than on any member.
        builder.AddCustomAttributes( exportedType, toolboxBrowsableAttribute );
      }
    }

    /// <summary>
    /// Attaches descriptions to the library's public types from an embedded resource of this design
    /// assembly, then adds one hand-written description for a TableView property. The helper is
    /// created and used only inside the using block, where the stream is open; the stream is
    /// disposed as soon as the block ends.
    /// </summary>
    private static void SetDescriptionAttributes( AttributeTableBuilder builder )
    {
      // The resource name must match the embedded resource's manifest name exactly, namespace
      // prefix included. GetManifestResourceStream returns null when no resource has that name,
      // and a using block accepts a null resource without throwing on dispose.
      using( Stream ressourceStream = typeof( DataGridAttributesTable ).Assembly.GetManifestResourceStream( "Xceed.Wpf.DataGrid.Design.Xceed.Wpf.DataGrid.dxc" ) )
      {
        // The helper holds both the builder and the stream, so the descriptions it reads land in
        // the same builder as every other step's entries.
        DesignTimeHelper _dxcHelper = new DesignTimeHelper( builder, ressourceStream );

        // Passed by reference on every iteration, so a value the helper sets while handling one
        // type is what it sees for the next. It starts as an empty string and lives only for this
        // loop. GetExportedTypes does not promise any order, so whatever is carried this way
        // follows the order reflection returns.
        string _linkedControlClass = string.Empty;
        // Scans the grid's assembly, not this design assembly; the resource comes from here, the
        // types from there.
        foreach( Type exportedType in typeof( DataGridControl ).Assembly.GetExportedTypes() )
        {
          // Skips interfaces and any type that is a collection (implements IEnumerable), a markup
          // extension, event arguments, an exception or an attribute. IsAssignableFrom also
          // matches subclasses, so for example a class deriving from EventArgs is skipped like
          // EventArgs itself.
          if( exportedType.IsInterface
            || typeof( IEnumerable ).IsAssignableFrom( exportedType )
            || typeof( MarkupExtension ).IsAssignableFrom( exportedType )
            || typeof( EventArgs ).IsAssignableFrom( exportedType )
            || typeof( Exception ).IsAssignableFrom( exportedType )
            || typeof( Attribute ).IsAssignableFrom( exportedType ) )
            continue;

          // Every type that passes the filter is handed to the helper together with the shared
          // by-reference value.
          _dxcHelper.SetClassDescriptionAttribute( ref _linkedControlClass, exportedType );
        }

        // Added directly with literal text, not taken from the resource, and registered on
        // TableView with the property's identifier. It still runs inside the using block, after
        // the resource-driven loop has finished.
        DesignTimeHelper.SetAttribute( builder, typeof( TableView ), new DescriptionAttribute( "Gets or sets a value indicating if the item to which the property is attached can scroll with the content of a grid." ),
            TableView.CanScrollHorizontallyProperty );
      }
    }

    /// <summary>
    /// Hides members from the property grid with BrowsableAttribute.No, grouped by target type.
    /// Members are named by dependency-property identifier where one is referenced and by string
    /// otherwise. The compiler does not check the strings, so renaming a property in the library
    /// means updating its string here, while a renamed identifier fails the build. One call, for
    /// Column, uses BrowsableAttribute.Yes.
    /// </summary>
    private static void SetBrowsableAttributes( AttributeTableBuilder builder )
    {
      // AsyncQueryInfoBase members are named only by string, with no dependency-property
      // identifier referenced.
      DesignTimeHelper.SetAttribute( builder, typeof( AsyncQueryInfoBase ), BrowsableAttribute.No,
          "AsyncState",
          "Error",
          "ShouldAbort" );

      // Mixes identifiers with one string name, DistinctValuesHost, in the same call; the helper
      // accepts both forms in a single argument list.
      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), BrowsableAttribute.No,
          AutoFilterControl.AutoFilterColumnProperty,
          AutoFilterControl.AutoFilterContextProperty,
          AutoFilterControl.AutoFilterIndexProperty,
          AutoFilterControl.DistinctValueItemContainerStyleProperty,
          AutoFilterControl.DistinctValueItemContainerStyleSelectorProperty,
          AutoFilterControl.DistinctValueItemTemplateProperty,
          AutoFilterControl.DistinctValueItemTemplateSelectorProperty,
          AutoFilterControl.HasAutoFilterValuesProperty,
          AutoFilterControl.HasDistinctValuesProperty,
          "DistinctValuesHost" );

      // A single identifier is enough to hide BindingProxy's value from the property grid.
      DesignTimeHelper.SetAttribute( builder, typeof( BindingProxy ), BrowsableAttribute.No,
          BindingProxy.ValueProperty );

      // Hides CardView's title templates, title brushes and HideEmptyCells. SetCategoryAttributes
      // and SetAdvancedAttributes name several of these same identifiers again, so they carry
      // those attributes as well.
      DesignTimeHelper.SetAttribute( builder, typeof( CardView ), BrowsableAttribute.No,
          CardView.CardTitleBackgroundProperty,
          CardView.CardTitleForegroundProperty,
          CardView.CardTitleTemplateProperty,
          CardView.FilterCardTitleTemplateProperty,
          CardView.HideEmptyCellsProperty,
          CardView.InsertionCardTitleTemplateProperty,
          CardView.StatCardTitleTemplateProperty );

      // These nine names are the properties of WPF's IScrollInfo interface. The same list recurs
      // for TableViewItemsHost, VirtualizingCardPanel and VirtualizingStackPanel, and
      // PrintVirtualizingStackPanel adds Orientation to it.
      DesignTimeHelper.SetAttribute( builder, typeof( CardViewItemsHost ), BrowsableAttribute.No,
          "CanHorizontallyScroll",
          "CanVerticallyScroll",
          "ExtentHeight",
          "ExtentWidth",
          "HorizontalOffset",
          "ScrollOwner",
          "VerticalOffset",
          "ViewportHeight",
          "ViewportWidth" );

      // Hides sixteen Cell members, including search-match, editing, current, selected, dirty and
      // validation state, with FieldName and IsCellEditorDisplayed given as strings.
      // IsCellFocusScopeProperty is hidden here and later also receives the attached-property
      // attribute in SetAttachedPropertiesBrowsableAttributes.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), BrowsableAttribute.No,
          Cell.CoercedContentTemplateProperty,
          "FieldName",
          Cell.IsCurrentSearchMatchProperty,
          Cell.IsSearchMatchProperty,
          Cell.IsValidationErrorRestrictiveProperty,
          Cell.HasValidationErrorProperty,
          Cell.IsBeingEditedProperty,
          "IsCellEditorDisplayed",
          Cell.IsCellFocusScopeProperty,
          Cell.IsCurrentProperty,
          Cell.IsDirtyProperty,
          Cell.IsSelectedProperty,
          Cell.ParentColumnProperty,
          Cell.ParentForegroundProperty,
          Cell.ParentRowProperty,
          Cell.ValidationErrorProperty );

      // Column entries are keyed by Column itself, separate from the ColumnBase entries that
      // follow.
      DesignTimeHelper.SetAttribute( builder, typeof( Column ), BrowsableAttribute.No,
          "DisplayMemberBindingInfo",
          "IsAutoCreated" );

      // Registered on Column with BrowsableAttribute.Yes. The next call hides the same three names
      // on ColumnBase, and UnboundColumn and MergedColumn hide them again on their own types, so
      // each of these types carries its own entry for the names.
      DesignTimeHelper.SetAttribute( builder, typeof( Column ), BrowsableAttribute.Yes,
          "AllowAutoFilter",
          "AllowGroup",
          "AllowSort" );

      // Hides position, sorting, grouping, filtering and width-state members of ColumnBase. Names
      // such as Index, DataGridControl, ParentMergedColumn and PreviousVisibleColumn are strings
      // because no identifier is referenced for them.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), BrowsableAttribute.No,
          ColumnBase.ActualWidthProperty,
          "AllowAdvancedFilter",
          "AllowAutoFilter",
          "AllowGroup",
          "AllowSort",
          ColumnBase.AdvancedFilterControlTitleProperty,
          ColumnBase.CellEditorSelectorProperty,
          ColumnBase.CellSpanningDirectionProperty,
          "DataGridControl",
          ColumnBase.DescriptionProperty,
          ColumnBase.DraggableStatusProperty,
          ColumnBase.FilterExpressionEditorStyleProperty,
          ColumnBase.FilteringDistinctValuesProperty,
          ColumnBase.GroupDescriptionProperty,
          ColumnBase.GroupConfigurationProperty,
          ColumnBase.HasFixedWidthProperty,
          ColumnBase.HasValidationErrorProperty,
          "Index",
          ColumnBase.IsFirstVisibleProperty,
          ColumnBase.IsLastVisibleProperty,
          "ParentMergedColumn",
          "PreviousVisibleColumn",
          ColumnBase.SortDirectionCycleProperty,
          ColumnBase.SortDirectionProperty,
          ColumnBase.SortIndexProperty,
          ColumnBase.VisiblePositionProperty );

      // The context menu's column list is hidden by its identifier alone.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserContextMenu ), BrowsableAttribute.No,
          ColumnChooserContextMenu.ColumnsProperty );
      // Hides the column chooser's button contents, tooltips, section titles and column titles,
      // all given as identifiers.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserControl ), BrowsableAttribute.No,
          ColumnChooserControl.CancelButtonContentProperty,
          ColumnChooserControl.HiddenColumnsSectionTitleProperty,
          ColumnChooserControl.HideColumnButtonToolTipProperty,
          ColumnChooserControl.MoveDownButtonToolTipProperty,
          ColumnChooserControl.MoveUpButtonToolTipProperty,
          ColumnChooserControl.NameColumnTitleProperty,
          ColumnChooserControl.OkButtonContentProperty,
          ColumnChooserControl.OrderColumnTitleProperty,
          ColumnChooserControl.ShowColumnButtonToolTipProperty,
          ColumnChooserControl.VisibleColumnsSectionTitleProperty );

      // The base class's Columns identifier is hidden on the base type, separately from the
      // derived context menu above.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserControlBase ), BrowsableAttribute.No,
          ColumnChooserControlBase.ColumnsProperty );

      // All thirteen members listed for ColumnFilterContext are dependency-property identifiers,
      // covering filter state, the bound column, context, collection view and auto-filter values.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnFilterContext ), BrowsableAttribute.No,
          ColumnFilterContext.HasFilterProperty,
          ColumnFilterContext.HasAutoFilterValuesProperty,
          ColumnFilterContext.HasFilterCriterionProperty,
          ColumnFilterContext.AllowAutoFilterProperty,
          ColumnFilterContext.AllowAdvancedFilterProperty,
          ColumnFilterContext.IsAutoFilteringEnabledProperty,
          ColumnFilterContext.IsAdvancedFilteringEnabledProperty,
          ColumnFilterContext.ColumnProperty,
          ColumnFilterContext.DataGridContextProperty,
          ColumnFilterContext.ItemPropertyProperty,
          ColumnFilterContext.FilterCriterionProperty,
          ColumnFilterContext.CollectionViewProperty,
          ColumnFilterContext.AutoFilterValuesProperty );

      // Hides ColumnFilterControl's content and toolbar brushes and thicknesses along with its
      // filter-availability flags.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnFilterControl ), BrowsableAttribute.No,
          ColumnFilterControl.ContentBackgroundProperty,
          ColumnFilterControl.ContentBorderThicknessProperty,
          ColumnFilterControl.ContentBorderBrushProperty,
          ColumnFilterControl.ToolBarBackgroundProperty,
          ColumnFilterControl.ToolBarBorderThicknessProperty,
          ColumnFilterControl.ToolBarBorderBrushProperty,
          ColumnFilterControl.ToolBarSeparatorBrushProperty,
          ColumnFilterControl.HasAutoFilterProperty,
          ColumnFilterControl.HasAdvancedFilterProperty,
          ColumnFilterControl.AllowAutoFilterProperty,
          ColumnFilterControl.AllowAdvancedFilterProperty,
          ColumnFilterControl.CanSelectAllAutoFilterProperty );

      // Two filter-state flags of the toggle button.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnFilterControlToggleButton ), BrowsableAttribute.No,
          ColumnFilterControlToggleButton.HasFilterProperty,
          ColumnFilterControlToggleButton.CanFilterProperty );

      // Drag and press state of ColumnManagerCell.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerCell ), BrowsableAttribute.No,
          ColumnManagerCell.IsBeingDraggedProperty,
          ColumnManagerCell.IsPressedProperty );

      // The chooser column list of ColumnManagerRow.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerRow ), BrowsableAttribute.No,
          ColumnManagerRow.ColumnChooserColumnsProperty );

      // Hides sorting, grouping, editing, validation and filter-style members on UnboundColumn.
      // Apart from UnboundColumn.ReadOnlyProperty, they are named through ColumnBase identifiers,
      // since the entry is keyed by UnboundColumn but the properties are inherited. A second
      // UnboundColumn call further down adds four more ColumnBase identifiers.
      DesignTimeHelper.SetAttribute( builder, typeof( UnboundColumn ), BrowsableAttribute.No,
          "AllowAutoFilter",
          "AllowGroup",
          "AllowSort",
          ColumnBase.AutoFilterControlStyleProperty,
          ColumnBase.CellEditorProperty,
          ColumnBase.CellEditorDisplayConditionsProperty,
          ColumnBase.CellErrorStyleProperty,
          "CellValidationRules",

          ColumnBase.GroupConfigurationProperty,
          ColumnBase.GroupDescriptionProperty,
          ColumnBase.GroupValueStringFormatProperty,
          ColumnBase.GroupValueTemplateProperty,
          ColumnBase.GroupValueTemplateSelectorProperty,
          ColumnBase.HasValidationErrorProperty,
          UnboundColumn.ReadOnlyProperty,
          ColumnBase.SortDirectionProperty,
          ColumnBase.SortIndexProperty );

      // Hides three collection members of DataGridCollectionViewSource by name.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSource ), BrowsableAttribute.No,
          "GroupDescriptions",
          "SortDescriptions",
          "StatFunctions" );

      // Uses WPF's CollectionViewSource identifiers for CollectionViewType and Source alongside
      // the grid's own ItemTypeProperty and three string names.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSourceBase ), BrowsableAttribute.No,
          CollectionViewSource.CollectionViewTypeProperty,
          "Culture",
          "DetailDescriptions",
          "ItemProperties",
          DataGridCollectionViewSourceBase.ItemTypeProperty,
          CollectionViewSource.SourceProperty );

      // The largest list. It hides runtime state such as current and selected items, selection
      // ranges, editing, validation and connection state, and the print view. It also hides the
      // inherited ItemsControl identifiers GroupStyleSelector, IsGrouping and ItemsPanel, with
      // string names for members that have no referenced identifier.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), BrowsableAttribute.No,
          "ClipboardExporters",
          DataGridControl.CurrentColumnProperty,
          DataGridControl.CurrentColumnFieldNameProperty,
          "CurrentContext",
          DataGridControl.CurrentItemProperty,
          DataGridControl.DataGridContextProperty,
          "DefaultCellEditors",
          DataGridControl.DeferInitialLayoutPassProperty,
          DataGridControl.DetailConfigurationSelectorProperty,
          "GlobalCurrentColumn",
          "GlobalCurrentItem",
          "GlobalSelectedItems",
          DataGridControl.GroupConfigurationSelectorProperty,
          DataGridControl.GroupLevelDescriptionsProperty,
          "GroupStyle",
          ItemsControl.GroupStyleSelectorProperty,
          "HasDetails",
          DataGridControl.HasExpandedDetailsProperty,
          "HasSearchControl",
          DataGridControl.HasValidationErrorProperty,
          DataGridControl.IsBeingEditedProperty,
          DataGridControl.IsFixedFootersHostProperty,
          DataGridControl.IsFixedHeadersHostProperty,
          ItemsControl.IsGroupingProperty,
          ItemsControl.ItemsPanelProperty,
          DataGridControl.ItemsPrimaryAxisProperty,
          DataGridControl.ParentDataGridControlProperty,
          DataGridControl.PrintPreviewTemplateProperty,
          DataGridControl.PrintViewProperty,
          DataGridControl.SearchTextProperty,
          "SelectedContexts",
          DataGridControl.SelectedCellRangesProperty,
          DataGridControl.SelectedItemRangesProperty,
          DataGridControl.SelectedItemProperty,
          DataGridControl.SelectedItemsProperty,
          DataGridControl.SelectedItemsSourceProperty,
          DataGridControl.SpannedCellConfigurationSelectorProperty,
          DataGridControl.SpannedCellConflictResolutionModeProperty,
          DataGridControl.SpannedCellSelectorProperty,
          DataGridControl.StatCellConfigurationsProperty,
          DataGridControl.StatContextProperty,
          DataGridControl.VisibleColumnsProperty,
          DataGridControl.ConnectionErrorProperty,
          DataGridControl.ConnectionStateProperty );

      // The group description's comparer is hidden by name.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridGroupDescription ), BrowsableAttribute.No,
          "SortComparer" );

      // Hides comparers, filter criterion and nested item properties of the base item-property
      // type, all by string.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemPropertyBase ), BrowsableAttribute.No,
          "DistinctValuesEqualityComparer",
          "DistinctValuesSortComparer",
          "FilterCriterion",
          "IsDisplayable",
          "ItemProperties",
          "SortComparer" );

      // IsAutoCreated is hidden here on DataGridItemProperty, as it is on Column above.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemProperty ), BrowsableAttribute.No,
          "IsAutoCreated" );

      // Mixes two string names with ItemIndexProperty for the virtualizing panel.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingPanel ), BrowsableAttribute.No,
          "CustomItemContainerGenerator",
          "ItemCount",
          DataGridVirtualizingPanel.ItemIndexProperty );

      // The queryable source identifier of the virtualizing view source.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingQueryableCollectionViewSource ), BrowsableAttribute.No,
          DataGridVirtualizingQueryableCollectionViewSource.QueryableSourceProperty );

      // The data relation of a relation-based detail description.
      DesignTimeHelper.SetAttribute( builder, typeof( DataRelationDetailDescription ), BrowsableAttribute.No,
          "DataRelation" );

      // Hides headers, footers and item container style members of DefaultDetailConfiguration;
      // DetailConfiguration below hides the same kinds of members and more.
      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), BrowsableAttribute.No,
          DefaultDetailConfiguration.FootersProperty,
          DefaultDetailConfiguration.GroupConfigurationSelectorProperty,
          DefaultDetailConfiguration.HeadersProperty,
          DefaultDetailConfiguration.ItemContainerStyleProperty,
          DefaultDetailConfiguration.ItemContainerStyleSelectorProperty );

      // Hides DetailConfiguration's headers, footers, group-level descriptions, spanned-cell and
      // stat-cell settings and visible columns.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), BrowsableAttribute.No,
          DetailConfiguration.FootersProperty,
          DetailConfiguration.GroupConfigurationSelectorProperty,
          DetailConfiguration.GroupLevelDescriptionsProperty,
          DetailConfiguration.HeadersProperty,
          DetailConfiguration.ItemContainerStyleProperty,
          DetailConfiguration.ItemContainerStyleSelectorProperty,
          DetailConfiguration.SpannedCellConfigurationSelectorProperty,
          DetailConfiguration.SpannedCellConflictResolutionModeProperty,
          DetailConfiguration.SpannedCellSelectorProperty,
          DetailConfiguration.StatCellConfigurationsProperty,
          DetailConfiguration.VisibleColumnsProperty );

      // The field-name selector hides its SelectorItems list and its items hide IsSealed, the same
      // pattern the level-based selector types follow below.
      DesignTimeHelper.SetAttribute( builder, typeof( FieldNameGroupConfigurationSelector ), BrowsableAttribute.No,
          "SelectorItems" );

      DesignTimeHelper.SetAttribute( builder, typeof( FieldNameGroupConfigurationSelectorItem ), BrowsableAttribute.No, "IsSealed" );

      // The filter-state flag of FilterCell.
      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), BrowsableAttribute.No,
          FilterCell.HasFilterProperty );

      // Hides FilterExpressionEditor's data type, column, criterion and its text and
      // button-content properties.
      DesignTimeHelper.SetAttribute( builder, typeof( FilterExpressionEditor ), BrowsableAttribute.No,
          FilterExpressionEditor.DataTypeProperty,
          FilterExpressionEditor.ColumnProperty,
          FilterExpressionEditor.FilterCriterionProperty,
          FilterExpressionEditor.AndTextProperty,
          FilterExpressionEditor.OrTextProperty,
          FilterExpressionEditor.FilterCriterionNotDisplayableTextProperty,
          FilterExpressionEditor.FilterOperatorsTextProperty,
          FilterExpressionEditor.OkButtonContentProperty,
          FilterExpressionEditor.CancelButtonContentProperty );

      // The tree editor hides the same data type, column and criterion members plus its operator
      // template.
      DesignTimeHelper.SetAttribute( builder, typeof( FilterExpressionTreeEditor ), BrowsableAttribute.No,
          FilterExpressionTreeEditor.DataTypeProperty,
          FilterExpressionTreeEditor.ColumnProperty,
          FilterExpressionTreeEditor.FilterCriterionProperty,
          FilterExpressionTreeEditor.LogicalOperatorTemplateProperty );

      // Hides FixedCellPanel's stretching, fixed-cell, drop-mark and splitter members.
      DesignTimeHelper.SetAttribute( builder, typeof( FixedCellPanel ), BrowsableAttribute.No,
          FixedCellPanel.ColumnStretchMinWidthProperty,
          FixedCellPanel.ColumnStretchModeProperty,
          FixedCellPanel.FixedCellCountProperty,
          FixedCellPanel.FixedColumnDropMarkPenProperty,
          FixedCellPanel.ShowSplitterProperty,
          FixedCellPanel.SplitterStyleProperty,
          FixedCellPanel.SplitterWidthProperty );

      // FlexibleCell's default content.
      DesignTimeHelper.SetAttribute( builder, typeof( FlexibleCell ), BrowsableAttribute.No,
          FlexibleCell.DefaultContentProperty );

      // Item container style members of ForeignKeyConfiguration.
      DesignTimeHelper.SetAttribute( builder, typeof( ForeignKeyConfiguration ), BrowsableAttribute.No,
          ForeignKeyConfiguration.ItemContainerStyleProperty,
          ForeignKeyConfiguration.ItemContainerStyleSelectorProperty );

      // Hides GroupByControl's inherited ItemsControl members: ItemsSource through the
      // ItemsControl identifier, Items and GroupStyle by name.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), BrowsableAttribute.No,
          "GroupStyle",
          "Items",
          ItemsControl.ItemsSourceProperty );

      // Drag state and sort direction of GroupByItem; HierarchicalGroupByItem below hides the same
      // pair.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByItem ), BrowsableAttribute.No,
          GroupByItem.IsBeingDraggedProperty,
          "SortDirection" );

      // Hides GroupConfiguration's header and footer members and container style; its indicator
      // style and InitiallyExpanded are categorized later.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), BrowsableAttribute.No,
          GroupConfiguration.DefaultHeadersFootersTypeProperty,
          GroupConfiguration.FootersProperty,
          GroupConfiguration.HeadersProperty,
          GroupConfiguration.ItemContainerStyleProperty,
          GroupConfiguration.ItemContainerStyleSelectorProperty );

      // The group and selection state of GroupHeaderControl.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderControl ), BrowsableAttribute.No,
          "Group",
          GroupHeaderControl.SelectionStateProperty );

      // Group and Template of GroupHeaderFooterItem, both by name.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderFooterItem ), BrowsableAttribute.No,
          "Group",
          "Template" );

      // Hides indicator count, level and border flags of GroupLevelIndicatorPane; its Indented
      // property stays visible and is categorized later.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupLevelIndicatorPane ), BrowsableAttribute.No,
          GroupLevelIndicatorPane.CurrentIndicatorCountProperty,
          GroupLevelIndicatorPane.GroupLevelProperty,
          GroupLevelIndicatorPane.IsLeafProperty,
          GroupLevelIndicatorPane.ShowIndicatorsProperty,
          GroupLevelIndicatorPane.ShowVerticalBorderProperty );

      // Hides the editor's header and section texts, button contents, row labels and container
      // style, all as identifiers.
      DesignTimeHelper.SetAttribute( builder, typeof( HeadersFootersEditorControl ), BrowsableAttribute.No,
          HeadersFootersEditorControl.HeaderTextProperty,
          HeadersFootersEditorControl.GridSubHeaderTextProperty,
          HeadersFootersEditorControl.GroupSubHeaderTextProperty,
          HeadersFootersEditorControl.DetailSubHeaderTextProperty,
          HeadersFootersEditorControl.FixedHeadersSectionTextProperty,
          HeadersFootersEditorControl.FixedFootersSectionTextProperty,
          HeadersFootersEditorControl.GridHeadersSectionTextProperty,
          HeadersFootersEditorControl.GridFootersSectionTextProperty,
          HeadersFootersEditorControl.GroupHeadersSectionTextProperty,
          HeadersFootersEditorControl.GroupFootersSectionTextProperty,
          HeadersFootersEditorControl.DetailHeadersSectionTextProperty,
          HeadersFootersEditorControl.DetailFootersSectionTextProperty,
          HeadersFootersEditorControl.VisibleWhenCollapsedTextProperty,
          HeadersFootersEditorControl.OkButtonContentProperty,
          HeadersFootersEditorControl.CancelButtonContentProperty,
          HeadersFootersEditorControl.ConfigStatsButtonContentProperty,
          HeadersFootersEditorControl.GroupHeaderRowLabelProperty,
          HeadersFootersEditorControl.FilterRowLabelProperty,
          HeadersFootersEditorControl.InsertionRowLabelProperty,
          HeadersFootersEditorControl.GroupByRowLabelProperty,
          HeadersFootersEditorControl.HierarchicalGroupByRowLabelProperty,
          HeadersFootersEditorControl.ColumnManagerRowLabelProperty,
          HeadersFootersEditorControl.MergedColumnManagerRowLabelProperty,
          HeadersFootersEditorControl.StatRowLabelProperty,
          HeadersFootersEditorControl.CustomRowLabelProperty,
          HeadersFootersEditorControl.ItemContainerStyleProperty );

      // The HasGroups flag of HierarchicalGroupByControl.
      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), BrowsableAttribute.No,
          "HasGroups" );

      // Same pair as for GroupByItem, registered on the hierarchical item type.
      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByItem ), BrowsableAttribute.No,
          HierarchicalGroupByItem.IsBeingDraggedProperty,
          "SortDirection" );

      // Label presence, placement and spacing of LabeledCellPanel.
      DesignTimeHelper.SetAttribute( builder, typeof( LabeledCellPanel ), BrowsableAttribute.No,
          LabeledCellPanel.HasLabelProperty,
          LabeledCellPanel.LabelPlacementProperty,
          LabeledCellPanel.LabelSpacingProperty );

      // The level-based selector mirrors the field-name selector: SelectorItems hidden on the
      // selector, IsSealed on its items.
      DesignTimeHelper.SetAttribute( builder, typeof( LevelGroupConfigurationSelector ), BrowsableAttribute.No,
          "SelectorItems" );

      DesignTimeHelper.SetAttribute( builder, typeof( LevelGroupConfigurationSelectorItem ), BrowsableAttribute.No,
          "IsSealed" );

      // Hides nearly every inherited column member on MergedColumn, including widths, templates,
      // editors, validation, grouping, sorting and filtering, keyed by MergedColumn but named
      // through ColumnBase identifiers and strings. MergedColumn's own ChildColumnNamesProperty is
      // not in this list and is given the Common Properties category later.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumn ), BrowsableAttribute.No,
          "AllowAdvancedFilter",
          "AllowAutoFilter",
          "AllowGroup",
          "AllowSort",
          ColumnBase.AutoFilterControlStyleProperty,
          ColumnBase.CanBeCurrentWhenReadOnlyProperty,
          ColumnBase.CellContentStringFormatProperty,
          ColumnBase.CellContentTemplateProperty,
          ColumnBase.CellContentTemplateSelectorProperty,
          ColumnBase.CellEditorDisplayConditionsProperty,
          ColumnBase.CellEditorProperty,
          ColumnBase.CellEditorSelectorProperty,
          ColumnBase.CellErrorStyleProperty,
          ColumnBase.CellSpanningDirectionProperty,
          "CellValidationRules",
          "ChildColumns",
          ColumnBase.DefaultCultureProperty,
          "DisplayedValueConverter",
          "DisplayedValueConverterParameter",
          "DisplayedValueConverterCulture",
          ColumnBase.FilterExpressionEditorStyleProperty,
          ColumnBase.FilteringDistinctValuesProperty,
          ColumnBase.GroupConfigurationProperty,
          ColumnBase.GroupDescriptionProperty,
          ColumnBase.GroupValueStringFormatProperty,
          ColumnBase.GroupValueTemplateProperty,
          ColumnBase.GroupValueTemplateSelectorProperty,
          ColumnBase.HasValidationErrorProperty,
          "IsMainColumn",
          ColumnBase.MaxWidthProperty,
          ColumnBase.MinWidthProperty,
          "NextVisibleColumn",
          ColumnBase.OverrideReadOnlyForInsertionProperty,
          "ParentMergedHeader",
          "PreviousVisibleColumn",
          ColumnBase.ReadOnlyProperty,
          ColumnBase.SortDirectionProperty,
          ColumnBase.SortDirectionCycleProperty,
          ColumnBase.SortIndexProperty,
          ColumnBase.WidthProperty,
          "VisibleChildColumns" );

      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumnManagerRow ), BrowsableAttribute.No,
          MergedColumnManagerRow.LevelProperty,
          "Level" );

      // Hides MergedColumnEditorControl's button contents, tooltips, popup and search text and its
      // add, remove and rename flags.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumnEditorControl ), BrowsableAttribute.No,
          MergedColumnEditorControl.AddButtonToolTipProperty,
          MergedColumnEditorControl.CanAddMergedColumnsProperty,
          MergedColumnEditorControl.CancelButtonContentProperty,
          MergedColumnEditorControl.CanRemoveMergedColumnsProperty,
          MergedColumnEditorControl.CanRenameMergedColumnsProperty,
          MergedColumnEditorControl.DeleteButtonToolTipProperty,
          MergedColumnEditorControl.MoveDownButtonToolTipProperty,
          MergedColumnEditorControl.MoveUpButtonToolTipProperty,
          MergedColumnEditorControl.OkButtonContentProperty,
          MergedColumnEditorControl.RemoveMergedColumnsPopupTextProperty,
          MergedColumnEditorControl.RenameButtonToolTipProperty,
          MergedColumnEditorControl.SearchTextProperty,
          MergedColumnEditorControl.VisibleButtonToolTipProperty );

      // The merged headers list of the editor's base type.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumnEditorControlBase ), BrowsableAttribute.No,
          MergedColumnEditorControlBase.MergedHeadersProperty );

      // Column title members of the editor's inner grid.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumnEditorDataGridControl ), BrowsableAttribute.No,
          MergedColumnEditorDataGridControl.ColumnTitleProperty,
          MergedColumnEditorDataGridControl.MergedColumnTitlesProperty );

      // Three members of MergedHeader by name; its MergedColumns list is categorized later
      // instead.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedHeader ), BrowsableAttribute.No,
          "ColumnChooserMergedColumns",
          "Level",
          "VisibleMergedColumns" );

      // Coerced surface configuration and its context on MultiSurfaceViewBase.
      DesignTimeHelper.SetAttribute( builder, typeof( MultiSurfaceViewBase ), BrowsableAttribute.No,
          MultiSurfaceViewBase.CoercedSurfaceConfigurationProperty,
          MultiSurfaceViewBase.SurfaceConfigurationContextProperty );

      // Hides PrintTableView's splitter, indicator-width, fixed-column and grid-line members;
      // SetCategoryAttributes later assigns categories to most of these same identifiers.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), BrowsableAttribute.No,
          PrintTableView.CanSpanHorizontallyProperty,
          PrintTableView.FixedColumnSplitterStyleProperty,
          PrintTableView.DetailIndicatorWidthProperty,
          PrintTableView.FixedColumnCountProperty,
          PrintTableView.FixedColumnSplitterWidthProperty,
          PrintTableView.GroupLevelIndicatorWidthProperty,
          PrintTableView.HorizontalGridLineBrushProperty,
          PrintTableView.HorizontalGridLineThicknessProperty,
          PrintTableView.ShowFixedColumnSplitterProperty,
          PrintTableView.VerticalGridLineBrushProperty,
          PrintTableView.VerticalGridLineThicknessProperty );

      // Page number, first/last page flags and page headers and footers of PrintViewBase.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintViewBase ), BrowsableAttribute.No,
          PrintViewBase.CurrentPageNumberProperty,
          PrintViewBase.IsPrintingFirstPageProperty,
          PrintViewBase.IsPrintingLastPageProperty,
          PrintViewBase.PageFootersProperty,
          PrintViewBase.PageHeadersProperty );

      // The IScrollInfo names again, plus Orientation for this panel.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintVirtualizingStackPanel ), BrowsableAttribute.No,
          "CanHorizontallyScroll",
          "CanVerticallyScroll",
          "ExtentHeight",
          "ExtentWidth",
          "HorizontalOffset",
          "Orientation",
          "ScrollOwner",
          "VerticalOffset",
          "ViewportHeight",
          "ViewportWidth" );

      // The property descriptor of PropertyDetailDescription.
      DesignTimeHelper.SetAttribute( builder, typeof( PropertyDetailDescription ), BrowsableAttribute.No,
          "PropertyDescriptor" );

      // The cells-host flag of RegionPresenter.
      DesignTimeHelper.SetAttribute( builder, typeof( RegionPresenter ), BrowsableAttribute.No,
          RegionPresenter.IsCellsHostProperty );

      // Hides Row's cells, editing, current, dirty, selected, foreground and validation members.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), BrowsableAttribute.No,
          Row.CellsProperty,
          Row.IsValidationErrorRestrictiveProperty,
          Row.HasValidationErrorProperty,
          Row.IsBeingEditedProperty,
          Row.IsCurrentProperty,
          Row.IsDirtyProperty,
          Row.IsSelectedProperty,
          Row.ParentForegroundProperty,
          Row.ValidationErrorProperty );

      // Mixes Cells by name with row brush and group-label identifiers.
      DesignTimeHelper.SetAttribute( builder, typeof( RowGroupHeaderControl ), BrowsableAttribute.No,
          "Cells",
          RowGroupHeaderControl.RowBackgroundProperty,
          RowGroupHeaderControl.RowForegroundProperty,
          RowGroupHeaderControl.ShowGroupLabelProperty );

      // Hides RowSelector's container rect, editing, current, pressed, index and row-type state.
      DesignTimeHelper.SetAttribute( builder, typeof( RowSelector ), BrowsableAttribute.No,
          RowSelector.ContainerRectProperty,
          RowSelector.HasValidationErrorProperty,
          RowSelector.IsBeingEditedProperty,
          RowSelector.IsCurrentProperty,
          RowSelector.IsPressedProperty,
          RowSelector.ItemIndexProperty,
          RowSelector.RowTypeProperty );

      // Hides SearchControl's search state, delay and watermark members, with IsDefaultControl by
      // name.
      DesignTimeHelper.SetAttribute( builder, typeof( SearchControl ), BrowsableAttribute.No,
          SearchControl.HasSearchTextProperty,
          "IsDefaultControl",
          SearchControl.IsNextSearchEndedProperty,
          SearchControl.IsPreviousSearchEndedProperty,
          SearchControl.IsSearchingProperty,
          SearchControl.SearchStartDelayProperty,
          SearchControl.WatermarkProperty,
          SearchControl.WatermarkWhenNotFocusedProperty );

      // Container styles of SpannedCell.
      DesignTimeHelper.SetAttribute( builder, typeof( SpannedCell ), BrowsableAttribute.No,
          SpannedCell.CellContainerStyleProperty,
          SpannedCell.RowContainerStyleProperty );

      // Content presentation members of SpannedCellConfiguration, all by name.
      DesignTimeHelper.SetAttribute( builder, typeof( SpannedCellConfiguration ), BrowsableAttribute.No,
          "ContentTemplate",
          "ContentTemplateSelector",
          "ContentStringFormat",
          "HorizontalContentAlignment",
          "VerticalContentAlignment" );

      // Hides six members of SpannedCellFragment by name: cell, column, content, context, data
      // item and row.
      DesignTimeHelper.SetAttribute( builder, typeof( SpannedCellFragment ), BrowsableAttribute.No,
          "Cell",
          "Column",
          "Content",
          "DataGridContext",
          "DataItem",
          "Row" );

      // Content-binding flag of StatCell.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCell ), BrowsableAttribute.No,
          StatCell.IsContentBindingAliveProperty );

      // Hides StatsEditorControl's container style, section and column texts and button contents.
      DesignTimeHelper.SetAttribute( builder, typeof( StatsEditorControl ), BrowsableAttribute.No,
          StatsEditorControl.ItemContainerStyleProperty,
          StatsEditorControl.HeaderTextProperty,
          StatsEditorControl.ColumnsSectionTextProperty,
          StatsEditorControl.SettingsSectionTextProperty,
          StatsEditorControl.DisplayColumnTextProperty,
          StatsEditorControl.SourceColumnTextProperty,
          StatsEditorControl.StatisticTextProperty,
          StatsEditorControl.LabelPlacementTextProperty,
          StatsEditorControl.LabelTextProperty,
          StatsEditorControl.OkButtonContentProperty,
          StatsEditorControl.CancelButtonContentProperty );

      // AutoCreateCells is hidden separately on StatGroupHeaderControl and StatRow.
      DesignTimeHelper.SetAttribute( builder, typeof( StatGroupHeaderControl ), BrowsableAttribute.No,
          StatGroupHeaderControl.AutoCreateCellsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( StatRow ), BrowsableAttribute.No,
          StatRow.AutoCreateCellsProperty );

      // ScrollOrientation of SynchronizedScrollViewer, by name.
      DesignTimeHelper.SetAttribute( builder, typeof( SynchronizedScrollViewer ), BrowsableAttribute.No, "ScrollOrientation" );

      // Hides TableView's fixed-column, grid-line, indicator-width and cell-spanning members.
      // Several of these, such as HorizontalGridLineBrushProperty and FixedColumnCountProperty,
      // also receive categories later, and CanScrollHorizontallyProperty also received the
      // hand-written description in SetDescriptionAttributes.
      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), BrowsableAttribute.No,
          TableView.AllowCellSpanningProperty,
          TableView.AllowFixedColumnSplitterDragProperty,
          TableView.AutoFillLastPageProperty,
          TableView.CanScrollHorizontallyProperty,
          TableView.FixedColumnSplitterStyleProperty,
          TableView.DetailIndicatorWidthProperty,
          TableView.FixedColumnCountProperty,
          TableView.FixedColumnDropMarkPenProperty,
          TableView.FixedColumnSplitterWidthProperty,
          TableView.GroupLevelIndicatorWidthProperty,
          TableView.HorizontalGridLineBrushProperty,
          TableView.HorizontalGridLineThicknessProperty,
          TableView.ShowFixedColumnSplitterProperty,
          TableView.VerticalGridLineBrushProperty,
          TableView.VerticalGridLineThicknessProperty );

      // IScrollInfo names for TableViewItemsHost.
      DesignTimeHelper.SetAttribute( builder, typeof( TableViewItemsHost ), BrowsableAttribute.No,
          "CanHorizontallyScroll",
          "CanVerticallyScroll",
          "ExtentHeight",
          "ExtentWidth",
          "HorizontalOffset",
          "ScrollOwner",
          "VerticalOffset",
          "ViewportHeight",
          "ViewportWidth" );

      // Scroll-bar visibility hint of TableViewScrollViewer.
      DesignTimeHelper.SetAttribute( builder, typeof( TableViewScrollViewer ), BrowsableAttribute.No,
          TableViewScrollViewer.HorizontalScrollBarVisibilityHintProperty );

      // Multi-context cell spanning of TreeGridflowView.
      DesignTimeHelper.SetAttribute( builder, typeof( TreeGridflowView ), BrowsableAttribute.No,
          TreeGridflowView.AllowMultiContextCellSpanningProperty );

      // Hides UIViewBase's advanced-filter and auto-filter button glyphs and tooltips, cursors,
      // scroll-tip selector and drop-mark members.
      DesignTimeHelper.SetAttribute( builder, typeof( UIViewBase ), BrowsableAttribute.No,
          UIViewBase.AddAdvancedFilterButtonGlyphProperty,
          UIViewBase.AddAdvancedFilterButtonToolTipProperty,
          UIViewBase.AdvancedFilterModeProperty,
          UIViewBase.BusyCursorProperty,
          UIViewBase.CannotDropDraggedElementCursorProperty,
          UIViewBase.ClearAdvancedFilterButtonGlyphProperty,
          UIViewBase.ClearAdvancedFilterButtonToolTipProperty,
          UIViewBase.ClearAllAutoFilterButtonGlyphProperty,
          UIViewBase.ClearAllAutoFilterButtonToolTipProperty,
          UIViewBase.ColumnResizeWestEastCursorProperty,
          UIViewBase.RemovingGroupCursorProperty,
          UIViewBase.SelectAllAutoFilterButtonGlyphProperty,
          UIViewBase.SelectAllAutoFilterButtonToolTipProperty,
          UIViewBase.ScrollTipContentTemplateSelectorProperty,
          UIViewBase.UpdateAdvancedFilterButtonGlyphProperty,
          UIViewBase.UpdateAdvancedFilterButtonToolTipProperty,
          UIViewBase.DropMarkOrientationProperty,
          UIViewBase.DropMarkPenProperty );

      // A second UnboundColumn call with four more ColumnBase identifiers; both calls add to
      // UnboundColumn's entries in the same builder.
      DesignTimeHelper.SetAttribute( builder, typeof( UnboundColumn ), BrowsableAttribute.No,
          ColumnBase.CellEditorSelectorProperty,
          ColumnBase.FilteringDistinctValuesProperty,
          ColumnBase.OverrideReadOnlyForInsertionProperty,
          ColumnBase.SortDirectionCycleProperty );

      // ViewBase resolves through the alias at the top of the file to the grid's view type;
      // System.Windows.Controls also declares a ViewBase, so without the alias the name would be
      // ambiguous. This call hides general element members through WPF's ContentElement and
      // FrameworkContentElement identifiers, plus IsLastItem and the view's header and footer
      // collections.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), BrowsableAttribute.No,
          ContentElement.AllowDropProperty,
          "CommandBindings",
          FrameworkContentElement.ContextMenuProperty,
          FrameworkContentElement.CursorProperty,
          FrameworkContentElement.DataContextProperty,
          ContentElement.FocusableProperty,
          FrameworkContentElement.FocusVisualStyleProperty,
          FrameworkContentElement.ForceCursorProperty,
          FrameworkContentElement.InputScopeProperty,
          ContentElement.IsEnabledProperty,
          ViewBase.IsLastItemProperty,
          FrameworkContentElement.LanguageProperty,
          "Resources",
          FrameworkContentElement.ToolTipProperty,
          ViewBase.FixedHeadersProperty,
          ViewBase.HeadersProperty,
          ViewBase.FootersProperty,
          ViewBase.FixedFootersProperty );

      // A second ViewBase call covering input, focus, mouse-capture and stylus state, with
      // HasAnimatedProperties, IsInputMethodEnabled and IsSealed by name.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), BrowsableAttribute.No,
          "HasAnimatedProperties",
          ContentElement.IsFocusedProperty,
          "IsInputMethodEnabled",
          ContentElement.IsKeyboardFocusedProperty,
          ContentElement.IsKeyboardFocusWithinProperty,
          ContentElement.IsMouseCapturedProperty,
          ContentElement.IsMouseCaptureWithinProperty,
          ContentElement.IsMouseDirectlyOverProperty,
          ContentElement.IsMouseOverProperty,
          "IsSealed",
          ContentElement.IsStylusCapturedProperty,
          ContentElement.IsStylusCaptureWithinProperty,
          ContentElement.IsStylusDirectlyOverProperty,
          ContentElement.IsStylusOverProperty );

      // IScrollInfo names for VirtualizingCardPanel.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), BrowsableAttribute.No,
          "CanHorizontallyScroll",
          "CanVerticallyScroll",
          "ExtentHeight",
          "ExtentWidth",
          "HorizontalOffset",
          "ScrollOwner",
          "VerticalOffset",
          "ViewportHeight",
          "ViewportWidth" );

      // IScrollInfo names for VirtualizingStackPanel.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), BrowsableAttribute.No,
          "CanHorizontallyScroll",
          "CanVerticallyScroll",
          "ExtentHeight",
          "ExtentWidth",
          "HorizontalOffset",
          "ScrollOwner",
          "VerticalOffset",
          "ViewportHeight",
          "ViewportWidth" );
    }

    /// <summary>
    /// Makes Cell.IsCellFocusScopeProperty appear in the property grid for elements placed under a
    /// Cell. This is the only attached-property attribute registered in the table.
    /// </summary>
    private static void SetAttachedPropertiesBrowsableAttributes( AttributeTableBuilder builder )
    {
      // The attribute is created once and used for this single property.
      AttachedPropertyBrowsableForChildrenAttribute attributeCell = new AttachedPropertyBrowsableForChildrenAttribute();
      // With IncludeDescendants true, the attached property is offered on every descendant of a
      // Cell rather than only on its direct children.
      attributeCell.IncludeDescendants = true;

      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), attributeCell, Cell.IsCellFocusScopeProperty );

    }

    /// <summary>
    /// Sorts members into property-grid categories. Three custom categories are created once and
    /// reused, and the rest use CategoryAttribute's built-in Appearance, Behavior and Layout
    /// instances. Members whose category text is the same are listed together, so a member meant to
    /// join an existing group must reuse one of these instances or its exact text.
    /// </summary>
    private static void SetCategoryAttributes( AttributeTableBuilder builder )
    {
      // The text of each custom category is what the property grid shows as the group header.
      CategoryAttribute categoryCommon = new CategoryAttribute( "Common Properties" );
      CategoryAttribute categoryContent = new CategoryAttribute( "Content" );
      CategoryAttribute categoryBrush = new CategoryAttribute( "Brushes" );

      // Both operands of AndFilterCriterion go into Common Properties; OrFilterCriterion's
      // operands and NotFilterCriterion's criterion are placed there too, and all of them are also
      // flagged advanced later.
      DesignTimeHelper.SetAttribute( builder, typeof( AndFilterCriterion ), categoryCommon,
          "FirstFilterCriterion",
          "SecondFilterCriterion" );

      // The clear and select-all texts of AutoFilterControl go to Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), CategoryAttribute.Appearance,
          AutoFilterControl.ClearAutoFilterTextProperty,
          AutoFilterControl.SelectAllAutoFilterTextProperty );

      // Field name and column of AutoFilterControl share the Content category.
      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), categoryContent,
          AutoFilterControl.AutoFilterFieldNameProperty,
          AutoFilterControl.AutoFilterColumnProperty );

      // CardView's members are split over Appearance, Behavior and Brushes in three calls.
      DesignTimeHelper.SetAttribute( builder, typeof( CardView ), CategoryAttribute.Appearance,
          CardView.CardTitleTemplateProperty,
          CardView.CardWidthProperty,
          CardView.FilterCardTitleTemplateProperty,
          CardView.InsertionCardTitleTemplateProperty,
          CardView.SeparatorLinePenProperty,
          CardView.StatCardTitleTemplateProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( CardView ), CategoryAttribute.Behavior,
          CardView.AllowCardResizeProperty,
          CardView.HideEmptyCellsProperty );

      // The custom Brushes category groups CardView's title background and foreground.
      DesignTimeHelper.SetAttribute( builder, typeof( CardView ), categoryBrush,
          CardView.CardTitleBackgroundProperty,
          CardView.CardTitleForegroundProperty );

      // CardViewItemsHost is split over Appearance, Layout and Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( CardViewItemsHost ), CategoryAttribute.Appearance,
          CardViewItemsHost.SeparatorLinePenProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( CardViewItemsHost ), CategoryAttribute.Layout,
          CardViewItemsHost.OrientationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( CardViewItemsHost ), categoryCommon,
          CardViewItemsHost.AllowCardResizeProperty,
          CardViewItemsHost.FixedSizeProperty );

      // Cell's categories come in four calls: error style to Appearance, current-cell brushes and,
      // further down, selection brushes to Brushes, and validation rules and ReadOnly to Common
      // Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), CategoryAttribute.Appearance,
          Cell.CellErrorStyleProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), categoryBrush,
          Cell.CurrentBackgroundProperty,
          Cell.CurrentForegroundProperty );

      // CellValidationRules is named by string here, as in the ColumnBase and advanced calls.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), categoryCommon,
          "CellValidationRules",
          Cell.ReadOnlyProperty );

      // Activation gestures and edit template of CellEditor, both by name.
      DesignTimeHelper.SetAttribute( builder, typeof( CellEditor ), categoryCommon,
          "ActivationGestures",
          "EditTemplate" );

      // Puts the three names that Column keeps visible, plus its foreign-key configuration, under
      // Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( Column ), CategoryAttribute.Behavior,
          Column.ForeignKeyConfigurationProperty,
          "AllowAutoFilter",
          "AllowGroup",
          "AllowSort" );

      // ColumnBase is spread over Appearance, Behavior, Layout, Common Properties and Content in
      // five calls.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), CategoryAttribute.Appearance,
          ColumnBase.AutoFilterControlStyleProperty,
          ColumnBase.CellErrorStyleProperty,
          ColumnBase.TextTrimmingProperty,
          ColumnBase.TextWrappingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), CategoryAttribute.Behavior,
          ColumnBase.CellEditorDisplayConditionsProperty,
          ColumnBase.OverrideReadOnlyForInsertionProperty );

      // Alignment and width members of ColumnBase go to Layout.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), CategoryAttribute.Layout,
          ColumnBase.CellHorizontalContentAlignmentProperty,
          ColumnBase.CellVerticalContentAlignmentProperty,
          ColumnBase.MaxWidthProperty,
          ColumnBase.MinWidthProperty,
          ColumnBase.WidthProperty );

      // Identity and visibility members of ColumnBase, such as FieldName, Title, Visible and
      // VisiblePosition, go to Common Properties, with CellValidationRules and IsMainColumn by
      // name.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), categoryCommon,
          "CellValidationRules",
          ColumnBase.ShowInColumnChooserProperty,
          ColumnBase.FieldNameProperty,
          "IsMainColumn",
          ColumnBase.CanBeCurrentWhenReadOnlyProperty,
          ColumnBase.CellRecyclingGroupProperty,
          ColumnBase.DefaultCultureProperty,
          ColumnBase.ReadOnlyProperty,
          ColumnBase.TitleProperty,
          ColumnBase.VisibleProperty,
          ColumnBase.VisiblePositionProperty );

      // Content templates, string formats, cell editor, displayed-value converter members and
      // title templates of ColumnBase go to Content.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), categoryContent,
          ColumnBase.CellContentStringFormatProperty,
          ColumnBase.CellContentTemplateProperty,
          ColumnBase.CellContentTemplateSelectorProperty,
          ColumnBase.CellEditorProperty,
          "DisplayedValueConverter",
          "DisplayedValueConverterParameter",
          "DisplayedValueConverterCulture",
          ColumnBase.GroupValueStringFormatProperty,
          ColumnBase.GroupValueTemplateProperty,
          ColumnBase.GroupValueTemplateSelectorProperty,
          ColumnBase.TitleTemplateProperty,
          ColumnBase.TitleTemplateSelectorProperty );

      // The chooser menu's sort order goes to Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnChooserContextMenu ), categoryCommon,
          ColumnChooserContextMenu.SortOrderProperty );

      // ColumnManagerRow's filter, reorder, resize and sort switches go to Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerRow ), CategoryAttribute.Behavior,
          ColumnManagerRow.AllowAutoFilterProperty,
          ColumnManagerRow.AllowColumnReorderProperty,
          ColumnManagerRow.AllowColumnResizeProperty,
          ColumnManagerRow.AllowSortProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ColumnManagerRow ), CategoryAttribute.Appearance,
          ColumnManagerRow.ColumnChooserTemplateProperty );

      // The three region configurations of CompleteSurfaceConfiguration; the other surface
      // configuration types below list their own subsets of these regions.
      DesignTimeHelper.SetAttribute( builder, typeof( CompleteSurfaceConfiguration ), categoryCommon,
          CompleteSurfaceConfiguration.ImageRegionConfigurationProperty,
          CompleteSurfaceConfiguration.DataRegionConfigurationProperty,
          CompleteSurfaceConfiguration.TitleRegionConfigurationProperty );

      // IncludeNullValues of CountFunction, by name.
      DesignTimeHelper.SetAttribute( builder, typeof( CountFunction ), categoryCommon,
          "IncludeNullValues" );

      // DataGridControl is split over Appearance, Behavior and Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), CategoryAttribute.Appearance,
          DataGridControl.CellErrorStyleProperty,
          DataGridControl.ViewProperty );

      // Editing, selection, navigation, paging, drag, search and synchronization switches of
      // DataGridControl go to Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), CategoryAttribute.Behavior,
          DataGridControl.AllowDragProperty,
          DataGridControl.AllowSearchProperty,
          DataGridControl.AutoCreateForeignKeyConfigurationsProperty,
          DataGridControl.AutoScrollCurrentItemProperty,
          DataGridControl.CellEditorDisplayConditionsProperty,
          DataGridControl.DragBehaviorProperty,
          DataGridControl.EditTriggersProperty,
          DataGridControl.HideSelectionProperty,
          DataGridControl.IsCopyCommandEnabledProperty,
          DataGridControl.IsDeleteCommandEnabledProperty,
          DataGridControl.IsGroupSelectionEnabledProperty,
          DataGridControl.IsRefreshCommandEnabledProperty,
          DataGridControl.ItemScrollingBehaviorProperty,
          DataGridControl.NavigationBehaviorProperty,
          DataGridControl.MaxGroupLevelsProperty,
          DataGridControl.MaxSortLevelsProperty,
          DataGridControl.PagingBehaviorProperty,
          DataGridControl.SelectionModeProperty,
          DataGridControl.SelectionUnitProperty,
          DataGridControl.UpdateSourceTriggerProperty,
          DataGridControl.AutoRemoveColumnsAndDetailConfigurationsProperty,
          DataGridControl.SynchronizeSelectionWithCurrentProperty,
          DataGridControl.SynchronizeCurrentProperty );

      // Columns, detail and group configurations, item source naming, merged headers, ReadOnly and
      // SelectedIndex of DataGridControl go to Common Properties, with ItemsSourceName by string.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), categoryCommon,
          DataGridControl.AllowDetailToggleProperty,
          DataGridControl.AutoCreateColumnsProperty,
          DataGridControl.AutoCreateDetailConfigurationsProperty,
          DataGridControl.ColumnsProperty,
          DataGridControl.DefaultDetailConfigurationProperty,
          DataGridControl.DefaultGroupConfigurationProperty,
          DataGridControl.DetailConfigurationsProperty,
          "ItemsSourceName",
          DataGridControl.ItemsSourceNameTemplateProperty,
          DataGridControl.MergedHeadersProperty,
          DataGridControl.ReadOnlyProperty,
          DataGridControl.SelectedIndexProperty );

      // Foreign-key converter, items source and paths of DataGridForeignKeyDescription.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridForeignKeyDescription ), categoryCommon,
          DataGridForeignKeyDescription.ForeignKeyConverterProperty,
          DataGridForeignKeyDescription.ItemsSourceProperty,
          DataGridForeignKeyDescription.ValuePathProperty,
          DataGridForeignKeyDescription.DisplayMemberPathProperty );

      // Group configuration and property name of DataGridGroupDescription.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridGroupDescription ), categoryCommon,
          "GroupConfiguration",
          "PropertyName" );

      // Item properties and stat functions of the collection view go to Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionView ), categoryCommon,
          "ItemProperties",
          "StatFunctions" );

      // UpdateChangedPropertyStatsOnly is categorized on both the view and the view source, each
      // by name.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionView ), CategoryAttribute.Behavior,
          "UpdateChangedPropertyStatsOnly" );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSource ), CategoryAttribute.Behavior,
          "UpdateChangedPropertyStatsOnly" );

      // Auto-create, auto-filter, distinct-value and filter-mode settings of the view source base
      // go to Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridCollectionViewSourceBase ), CategoryAttribute.Behavior,
          DataGridCollectionViewSourceBase.AutoCreateDetailDescriptionsProperty,
          DataGridCollectionViewSourceBase.AutoCreateForeignKeyDescriptionsProperty,
          DataGridCollectionViewSourceBase.AutoCreateItemPropertiesProperty,
          DataGridCollectionViewSourceBase.AutoFilterModeProperty,
          DataGridCollectionViewSourceBase.DefaultCalculateDistinctValuesProperty,
          DataGridCollectionViewSourceBase.DistinctValuesConstraintProperty,
          DataGridCollectionViewSourceBase.DistinctValuesUpdateModeProperty,
          DataGridCollectionViewSourceBase.FilterCriteriaModeProperty );

      // Descriptor and value paths of DataGridItemProperty.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemProperty ), categoryCommon,
          "PropertyDescriptor",
          "ValuePath",
          "ValueXPath" );

      // Converter, type, read-only, distinct-value, naming and group-sort members of the item
      // property base, all by string, go to Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemPropertyBase ), categoryCommon,
          "CalculateDistinctValues",
          "Converter",
          "ConverterCulture",
          "ConverterParameter",
          "DataType",
          "ForeignKeyDescription",
          "IsReadOnly",
          "MaxDistinctValues",
          "Name",
          "OverrideReadOnlyForInsertion",
          "Title",
          "Synonym",
          "GroupSortStatResultPropertyName",
          "GroupSortStatResultComparer" );

      // Commit mode, page size, query ratio and realized-item limit of the virtualizing view
      // source base go to Behavior and are also flagged advanced later.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingCollectionViewSourceBase ), CategoryAttribute.Behavior,
          DataGridVirtualizingCollectionViewSourceBase.CommitModeProperty,
          DataGridVirtualizingCollectionViewSourceBase.PageSizeProperty,
          DataGridVirtualizingCollectionViewSourceBase.PreemptivePageQueryRatioProperty,
          DataGridVirtualizingCollectionViewSourceBase.MaxRealizedItemCountProperty );

      // The foreign-key constraint of DataTableForeignKeyDescription.
      DesignTimeHelper.SetAttribute( builder, typeof( DataTableForeignKeyDescription ), categoryCommon,
          DataTableForeignKeyDescription.ForeignKeyConstraintProperty );

      // DefaultDetailConfiguration is split over Appearance, Behavior and Common Properties, as
      // DetailConfiguration is below.
      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), CategoryAttribute.Appearance,
          DefaultDetailConfiguration.DetailIndicatorStyleProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), CategoryAttribute.Behavior,
          DefaultDetailConfiguration.IsDeleteCommandEnabledProperty,
          DefaultDetailConfiguration.MaxGroupLevelsProperty,
          DefaultDetailConfiguration.MaxSortLevelsProperty );

      // The list for DefaultDetailConfiguration includes
      // DataGridControl.AutoCreateForeignKeyConfigurationsProperty among its own identifiers.
      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), categoryCommon,
          DefaultDetailConfiguration.AllowDetailToggleProperty,
          DataGridControl.AutoCreateForeignKeyConfigurationsProperty,
          DefaultDetailConfiguration.DefaultGroupConfigurationProperty,
          DefaultDetailConfiguration.UseDefaultHeadersFootersProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), CategoryAttribute.Appearance,
          DetailConfiguration.DetailIndicatorStyleProperty );

      // Delete command, group and sort limits and auto-removal of DetailConfiguration go to
      // Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), CategoryAttribute.Behavior,
          DetailConfiguration.IsDeleteCommandEnabledProperty,
          DetailConfiguration.MaxGroupLevelsProperty,
          DetailConfiguration.MaxSortLevelsProperty,
          DetailConfiguration.AutoRemoveColumnsAndDetailConfigurationsProperty );

      // Columns, nested detail configurations, relation name, title and visibility of
      // DetailConfiguration go to Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), categoryCommon,
          DetailConfiguration.AllowDetailToggleProperty,
          DetailConfiguration.AutoCreateColumnsProperty,
          DetailConfiguration.AutoCreateDetailConfigurationsProperty,
          DetailConfiguration.AutoCreateForeignKeyConfigurationsProperty,
          DetailConfiguration.ColumnsProperty,
          DetailConfiguration.DefaultDetailConfigurationProperty,
          DetailConfiguration.DefaultGroupConfigurationProperty,
          DetailConfiguration.DetailConfigurationsProperty,
          DetailConfiguration.MergedHeadersProperty,
          DetailConfiguration.RelationNameProperty,
          DetailConfiguration.TitleProperty,
          DetailConfiguration.TitleTemplateProperty,
          DetailConfiguration.UseDefaultHeadersFootersProperty,
          DetailConfiguration.VisibleProperty );

      // Field name and group configuration of the field-name selector item, both by name.
      DesignTimeHelper.SetAttribute( builder, typeof( FieldNameGroupConfigurationSelectorItem ), categoryCommon, "FieldName", "GroupConfiguration" );

      // FilterCell's editor template goes to Behavior and is also flagged advanced later.
      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), CategoryAttribute.Behavior,
          FilterCell.FilterEditorTemplateProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), categoryCommon,
          FilterCell.ClearFilterButtonVisibilityProperty );

      // Filter delay and clear-button visibility of FilterRow.
      DesignTimeHelper.SetAttribute( builder, typeof( FilterRow ), categoryCommon,
          FilterRow.ApplyFilterDelayProperty,
          FilterRow.ClearFilterButtonVisibilityProperty );

      // Content of FlexibleRow.
      DesignTimeHelper.SetAttribute( builder, typeof( FlexibleRow ), categoryCommon,
          FlexibleRow.ContentProperty );

      // Paths, items source, converters and filter and export switches of ForeignKeyConfiguration
      // go to Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( ForeignKeyConfiguration ), categoryCommon,
          ForeignKeyConfiguration.DisplayMemberPathProperty,
          ForeignKeyConfiguration.ForeignKeyConverterProperty,
          ForeignKeyConfiguration.ValuePathProperty,
          ForeignKeyConfiguration.ItemsSourceProperty,
          ForeignKeyConfiguration.ForeignKeyValueConverterProperty,
          ForeignKeyConfiguration.ForeignKeyValueConverterParameterProperty,
          ForeignKeyConfiguration.ForeignKeyValueConverterCultureProperty,
          ForeignKeyConfiguration.UseDefaultFilterCriterionProperty,
          ForeignKeyConfiguration.UseDisplayedValueWhenExportingProperty );

      // GroupByControl gets four calls, one per category; HierarchicalGroupByControl and
      // HierarchicalGroupByControlNode follow with the same pattern and the same kinds of members.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), CategoryAttribute.Appearance,
          GroupByControl.ConnectionLinePenProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), CategoryAttribute.Behavior,
          GroupByControl.AllowGroupingModificationProperty,
          GroupByControl.AllowSortProperty );

      // The connection-line and stair members placed in Layout here are also flagged advanced
      // later.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), CategoryAttribute.Layout,
          GroupByControl.ConnectionLineAlignmentProperty,
          GroupByControl.ConnectionLineOffsetProperty,
          GroupByControl.StairHeightProperty,
          GroupByControl.StairSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), categoryCommon,
          GroupByControl.NoGroupContentProperty );

      // GroupConfiguration is split over Appearance, Behavior and Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), CategoryAttribute.Appearance,
          GroupConfiguration.GroupLevelIndicatorStyleProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), CategoryAttribute.Behavior,
          GroupConfiguration.InitiallyExpandedProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), categoryCommon,
          GroupConfiguration.UseDefaultHeadersFootersProperty );

      // Selection brushes of GroupHeaderControl go to Brushes.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderControl ), categoryBrush,
          GroupHeaderControl.InactiveSelectionBackgroundProperty,
          GroupHeaderControl.InactiveSelectionForegroundProperty,
          GroupHeaderControl.SelectionBackgroundProperty,
          GroupHeaderControl.SelectionForegroundProperty );

      // The selection behavior of GroupHeaderControl.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderControl ), CategoryAttribute.Behavior,
          GroupHeaderControl.SelectionBehaviorProperty );

      // Template and VisibleWhenCollapsed of the group header/footer template, both by name.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderFooterItemTemplate ), categoryCommon,
          "Template",
          "VisibleWhenCollapsed" );

      // Indented is the one GroupLevelIndicatorPane member left visible earlier; it goes to Layout
      // here.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupLevelIndicatorPane ), CategoryAttribute.Layout,
          GroupLevelIndicatorPane.IndentedProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), CategoryAttribute.Appearance,
          HierarchicalGroupByControl.ConnectionLinePenProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), CategoryAttribute.Behavior,
          HierarchicalGroupByControl.AllowGroupingModificationProperty,
          HierarchicalGroupByControl.AllowSortProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), CategoryAttribute.Layout,
          HierarchicalGroupByControl.ConnectionLineAlignmentProperty,
          HierarchicalGroupByControl.ConnectionLineOffsetProperty,
          HierarchicalGroupByControl.StairHeightProperty,
          HierarchicalGroupByControl.StairSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), categoryCommon,
          HierarchicalGroupByControl.NoGroupContentProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), CategoryAttribute.Appearance,
          HierarchicalGroupByControlNode.ConnectionLinePenProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), CategoryAttribute.Behavior,
          HierarchicalGroupByControlNode.AllowGroupingModificationProperty,
          HierarchicalGroupByControlNode.AllowSortProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), CategoryAttribute.Layout,
          HierarchicalGroupByControlNode.ConnectionLineAlignmentProperty,
          HierarchicalGroupByControlNode.ConnectionLineOffsetProperty,
          HierarchicalGroupByControlNode.StairHeightProperty,
          HierarchicalGroupByControlNode.StairSpacingProperty );

      // The node adds TitleProperty to Common Properties, beyond what the two group-by controls
      // list.
      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), categoryCommon,
          HierarchicalGroupByControlNode.NoGroupContentProperty,
          HierarchicalGroupByControlNode.TitleProperty );

      // Surface configuration types list only the regions they carry: image and data here, image
      // and title next, image alone after that.
      DesignTimeHelper.SetAttribute( builder, typeof( ImageAndDataSurfaceConfiguration ), categoryCommon,
          ImageAndDataSurfaceConfiguration.ImageRegionConfigurationProperty,
          ImageAndDataSurfaceConfiguration.DataRegionConfigurationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ImageAndTitleSurfaceConfiguration ), categoryCommon,
          ImageAndTitleSurfaceConfiguration.ImageRegionConfigurationProperty,
          ImageAndTitleSurfaceConfiguration.TitleRegionConfigurationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( ImageSurfaceConfiguration ), categoryCommon,
          ImageSurfaceConfiguration.ImageRegionConfigurationProperty );

      // Insertion mode of InsertionRow.
      DesignTimeHelper.SetAttribute( builder, typeof( InsertionRow ), CategoryAttribute.Behavior,
          InsertionRow.InsertionModeProperty );

      // Key, modifiers and system key of KeyActivationGesture, by name.
      DesignTimeHelper.SetAttribute( builder, typeof( KeyActivationGesture ), categoryCommon,
          "Key",
          "Modifiers",
          "SystemKey" );

      // Group configuration and level of the level selector item.
      DesignTimeHelper.SetAttribute( builder, typeof( LevelGroupConfigurationSelectorItem ), categoryCommon,
          "GroupConfiguration",
          "Level" );

      // The data region of DataSurfaceConfiguration.
      DesignTimeHelper.SetAttribute( builder, typeof( DataSurfaceConfiguration ), categoryCommon,
          DataSurfaceConfiguration.DataRegionConfigurationProperty );

      // AllowMultimodal of ModeFunction.
      DesignTimeHelper.SetAttribute( builder, typeof( ModeFunction ), categoryCommon,
          "AllowMultimodal" );

      // The separator of MultimodalResultConverter.
      DesignTimeHelper.SetAttribute( builder, typeof( MultimodalResultConverter ), categoryCommon,
          "Separator" );

      DesignTimeHelper.SetAttribute( builder, typeof( NotFilterCriterion ), categoryCommon,
          "FilterCriterion" );

      DesignTimeHelper.SetAttribute( builder, typeof( OrFilterCriterion ), categoryCommon,
          "FirstFilterCriterion",
          "SecondFilterCriterion" );

      // MergedColumn's own child column names, left out of its long hidden list, go to Common
      // Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedColumn ), categoryCommon,
          MergedColumn.ChildColumnNamesProperty );

      // The merged column list of MergedHeader.
      DesignTimeHelper.SetAttribute( builder, typeof( MergedHeader ), categoryCommon,
          "MergedColumns" );

      // The axis of PassiveLayoutDecorator goes to Layout and is also flagged advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( PassiveLayoutDecorator ), CategoryAttribute.Layout,
          PassiveLayoutDecorator.AxisProperty );

      // PrintTableView is split over Appearance, Brushes, Common Properties and Layout in four
      // calls.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), CategoryAttribute.Appearance,
          PrintTableView.DetailIndicatorWidthProperty,
          PrintTableView.FixedColumnSplitterStyleProperty,
          PrintTableView.FixedColumnSplitterWidthProperty,
          PrintTableView.GroupLevelIndicatorWidthProperty,
          PrintTableView.HorizontalGridLineThicknessProperty,
          PrintTableView.IsAlternatingRowStyleEnabledProperty,
          PrintTableView.ShowFixedColumnSplitterProperty,
          PrintTableView.VerticalGridLineThicknessProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), categoryBrush,
          PrintTableView.HorizontalGridLineBrushProperty,
          PrintTableView.VerticalGridLineBrushProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), categoryCommon,
          PrintTableView.FixedColumnCountProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), CategoryAttribute.Layout,
          PrintTableView.CanSpanHorizontallyProperty );

      // PrintViewBase's page style and progress-window members go to Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintViewBase ), CategoryAttribute.Appearance,
          PrintViewBase.PageStyleProperty,
          PrintViewBase.ProgressWindowContentTemplateProperty,
          PrintViewBase.ProgressWindowDescriptionProperty,
          PrintViewBase.ProgressWindowStyleProperty,
          PrintViewBase.ProgressWindowTitleProperty );

      // Page print order of PrintViewBase goes to Layout.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintViewBase ), CategoryAttribute.Layout,
          PrintViewBase.PagePrintOrderProperty );

      // Field names, image stretch, read-only, cell titles and template of RegionConfiguration,
      // with ShowCellTitles by name.
      DesignTimeHelper.SetAttribute( builder, typeof( RegionConfiguration ), categoryCommon,
          RegionConfiguration.FieldNamesProperty,
          RegionConfiguration.ImageStretchProperty,
          RegionConfiguration.ImageStretchDirectionProperty,
          RegionConfiguration.ReadOnlyProperty,
          "ShowCellTitles",
          RegionConfiguration.TemplateProperty );

      // Image stretch, default-region flag and read-only of RegionPresenter go to Common
      // Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( RegionPresenter ), categoryCommon,
          RegionPresenter.ImageStretchProperty,
          RegionPresenter.ImageStretchDirectionProperty,
          RegionPresenter.IsDefaultRegionProperty,
          RegionPresenter.ReadOnlyProperty );

      // RegionPresenter's Content goes to the Content category.
      DesignTimeHelper.SetAttribute( builder, typeof( RegionPresenter ), categoryContent,
          "Content" );

      // The comparison value of RelationalFilterCriterion.
      DesignTimeHelper.SetAttribute( builder, typeof( RelationalFilterCriterion ), categoryCommon,
          "Value" );

      // The second Cell call adding to Brushes; the earlier one added the current-cell brushes.
      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), categoryBrush,
          Cell.InactiveSelectionBackgroundProperty,
          Cell.InactiveSelectionForegroundProperty,
          Cell.SelectionBackgroundProperty,
          Cell.SelectionForegroundProperty );

      // Row is split over Appearance, Behavior, Brushes and Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), CategoryAttribute.Appearance,
          Row.CellErrorStyleProperty );

      // The Behavior list for Row names DataGridControl.CellEditorDisplayConditionsProperty
      // alongside Row's own edit-trigger and navigation identifiers.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), CategoryAttribute.Behavior,
          DataGridControl.CellEditorDisplayConditionsProperty,
          Row.EditTriggersProperty,
          Row.NavigationBehaviorProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), categoryBrush,
          Row.InactiveSelectionBackgroundProperty,
          Row.InactiveSelectionForegroundProperty,
          Row.SelectionBackgroundProperty,
          Row.SelectionForegroundProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), categoryCommon,
          Row.ReadOnlyProperty );

      // Orientation of RowSelector and of RowSelectorPane each go to Layout.
      DesignTimeHelper.SetAttribute( builder, typeof( RowSelector ), CategoryAttribute.Layout,
          RowSelector.OrientationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( RowSelectorPane ), CategoryAttribute.Layout,
          RowSelectorPane.OrientationProperty );

      // SourceSupportsDBNull of SourceDataConverter.
      DesignTimeHelper.SetAttribute( builder, typeof( SourceDataConverter ), categoryCommon,
          "SourceSupportsDBNull" );

      // Connection-line and stair members of StaircasePanel go to Layout.
      DesignTimeHelper.SetAttribute( builder, typeof( StaircasePanel ), CategoryAttribute.Layout,
          StaircasePanel.ConnectionLineAlignmentProperty,
          StaircasePanel.ConnectionLineOffsetProperty,
          StaircasePanel.ConnectionLinePenProperty,
          StaircasePanel.StairHeightProperty,
          StaircasePanel.StairSpacingProperty );

      // EntirePopulation is categorized separately on StandardDeviationFunction and
      // VarianceFunction.
      DesignTimeHelper.SetAttribute( builder, typeof( StandardDeviationFunction ), categoryCommon,
          "EntirePopulation" );

      // Label, result converter and result property members of StatCell.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCell ), categoryCommon,
          StatCell.LabelProperty,
          StatCell.LabelPlacementProperty,
          StatCell.LabelSpacingProperty,
          StatCell.ResultConverterProperty,
          StatCell.ResultConverterCultureProperty,
          StatCell.ResultConverterParameterProperty,
          StatCell.ResultPropertyNameProperty );

      // Export name, label, result property and string format members of StatCellConfiguration.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCellConfiguration ), categoryCommon,
          StatCellConfiguration.ExportFieldNameProperty,
          StatCellConfiguration.LabelProperty,
          StatCellConfiguration.LabelPlacementProperty,
          StatCellConfiguration.ResultPropertyNameProperty,
          StatCellConfiguration.StringFormatProperty,
          StatCellConfiguration.StringFormatCultureProperty );

      // Result and source property names of StatFunction.
      DesignTimeHelper.SetAttribute( builder, typeof( StatFunction ), categoryCommon,
          "ResultPropertyName",
          "SourcePropertyName" );

      // Error message texts of StatResultConverter.
      DesignTimeHelper.SetAttribute( builder, typeof( StatResultConverter ), categoryCommon,
          "DivisionByZeroMessage",
          "InvalidValueMessage",
          "OverflowMessage" );

      // FormatProvider of StringFormatConverter.
      DesignTimeHelper.SetAttribute( builder, typeof( StringFormatConverter ), categoryCommon,
          "FormatProvider" );

      // AutoFillDefaultRegion of SurfaceConfiguration.
      DesignTimeHelper.SetAttribute( builder, typeof( SurfaceConfiguration ), categoryCommon,
          SurfaceConfiguration.AutoFillDefaultRegionProperty );

      // TableView's search glyphs, cursors, splitter, indicator widths, grid-line thicknesses and
      // row selector pane go to Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), CategoryAttribute.Appearance,
          TableView.ClearSearchButtonGlyphProperty,
          TableView.CloseSearchButtonGlyphProperty,
          TableView.DetailIndicatorWidthProperty,
          TableView.FixedColumnSplitterDraggedCursorProperty,
          TableView.FixedColumnDropMarkPenProperty,
          TableView.FixedColumnSplitterStyleProperty,
          TableView.FixedColumnSplitterWidthProperty,
          TableView.GroupLevelIndicatorWidthProperty,
          TableView.HorizontalGridLineThicknessProperty,
          TableView.IsAlternatingRowStyleEnabledProperty,
          TableView.IsNextSearchEndedPresenterGlyphProperty,
          TableView.IsPreviousSearchEndedPresenterGlyphProperty,
          TableView.IsSearchingPresenterGlyphProperty,
          TableView.NextSearchButtonGlyphProperty,
          TableView.PreviousSearchButtonGlyphProperty,
          TableView.RowSelectorResizeNorthSouthCursorProperty,
          TableView.RowSelectorResizeWestEastCursorProperty,
          TableView.RowSelectorPaneWidthProperty,
          TableView.ShowFixedColumnSplitterProperty,
          TableView.ShowRowSelectorPaneProperty,
          TableView.VerticalGridLineThicknessProperty );

      // Column stretching on resize, column virtualization and row resizing of TableView go to
      // Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), CategoryAttribute.Behavior,
          TableView.RemoveColumnStretchingOnResizeProperty,
          TableView.ColumnVirtualizationModeProperty,
          TableView.AllowRowResizeProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), categoryBrush,
          TableView.HorizontalGridLineBrushProperty,
          TableView.VerticalGridLineBrushProperty );

      // Column stretch settings and fixed column count of TableView go to Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), categoryCommon,
          TableView.ColumnStretchMinWidthProperty,
          TableView.ColumnStretchModeProperty,
          TableView.FixedColumnCountProperty );

      // CanScrollHorizontallyProperty goes to Layout on TableView; the same identifier also has a
      // description, a hidden entry and the advanced flag in other steps.
      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), CategoryAttribute.Layout,
          TableView.CanScrollHorizontallyProperty );

      // Animation durations, sticky headers and footers, group flattening and deferred loading of
      // TableflowView go to Layout.
      DesignTimeHelper.SetAttribute( builder, typeof( TableflowView ), CategoryAttribute.Layout,
          TableflowView.RowFadeInAnimationDurationProperty,
          TableflowView.ScrollingAnimationDurationProperty,
          TableflowView.AreFootersStickyProperty,
          TableflowView.AreGroupFootersStickyProperty,
          TableflowView.AreGroupHeadersStickyProperty,
          TableflowView.AreHeadersStickyProperty,
          TableflowView.AreParentRowsStickyProperty,
          TableflowView.AreGroupsFlattenedProperty,
          TableflowView.IsDeferredLoadingEnabledProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TableflowView ), CategoryAttribute.Appearance,
          TableflowView.ContainerHeightProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TableflowView ), CategoryAttribute.Behavior,
          TableflowView.IsAnimatedColumnReorderingEnabledProperty );

      // Row selector pane width and visibility of TableViewScrollViewer.
      DesignTimeHelper.SetAttribute( builder, typeof( TableViewScrollViewer ), CategoryAttribute.Appearance,
          TableViewScrollViewer.RowSelectorPaneWidthProperty,
          TableViewScrollViewer.ShowRowSelectorPaneProperty );

      // ThicknessConverter resolves through the alias at the top to the grid library's converter,
      // not WPF's System.Windows.ThicknessConverter, which the System.Windows using also brings
      // in.
      DesignTimeHelper.SetAttribute( builder, typeof( ThicknessConverter ), categoryCommon,
          "InverseValue" );

      // Data and title regions of TitleAndDataSurfaceConfiguration.
      DesignTimeHelper.SetAttribute( builder, typeof( TitleAndDataSurfaceConfiguration ), categoryCommon,
          TitleAndDataSurfaceConfiguration.DataRegionConfigurationProperty,
          TitleAndDataSurfaceConfiguration.TitleRegionConfigurationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( TitleSurfaceConfiguration ), categoryCommon,
          TitleSurfaceConfiguration.TitleRegionConfigurationProperty );

      // Visibility settings of TypeToVisibilityConverter, by name.
      DesignTimeHelper.SetAttribute( builder, typeof( TypeToVisibilityConverter ), categoryCommon,
          "SetVisibilityWhenTrue",
          "Visibility" );

      // UIViewBase's glyphs, drop-mark defaults, scroll-tip and connection-state glyph members go
      // to Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( UIViewBase ), CategoryAttribute.Appearance,
          UIViewBase.AutoFilterDropDownGlyphProperty,
          UIViewBase.ClearFilterButtonGlyphProperty,
          UIViewBase.CurrentItemGlyphProperty,
          UIViewBase.DefaultDropMarkOrientationProperty,
          UIViewBase.DefaultDropMarkPenProperty,
          UIViewBase.EditingRowGlyphProperty,
          UIViewBase.InsertionRowGlyphProperty,
          UIViewBase.ScrollTipContentTemplateProperty,
          UIViewBase.ScrollTipContentTemplateSelectorProperty,
          UIViewBase.ShowScrollTipProperty,
          UIViewBase.ValidationErrorGlyphProperty,
          UIViewBase.IsConnectionStateGlyphEnabledProperty,
          UIViewBase.ConnectionStateLoadingGlyphProperty,
          UIViewBase.ConnectionStateCommittingGlyphProperty,
          UIViewBase.ConnectionStateErrorGlyphProperty );

      // Column chooser switch and sort order of UIViewBase.
      DesignTimeHelper.SetAttribute( builder, typeof( UIViewBase ), categoryCommon,
          UIViewBase.AllowColumnChooserProperty,
          UIViewBase.ColumnChooserSortOrderProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VarianceFunction ), categoryCommon,
          "EntirePopulation" );

      // Sort, filter and group glyphs and Theme of ViewBase go to Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), CategoryAttribute.Appearance,
          ViewBase.AscendingSortGlyphProperty,
          ViewBase.AutoFilterGlyphProperty,
          ViewBase.CollapseGroupGlyphProperty,
          ViewBase.DescendingSortGlyphProperty,
          ViewBase.ExpandGroupGlyphProperty,
          ViewBase.FilterRowGlyphProperty,
          ViewBase.SortIndexGlyphProperty,
          ViewBase.ThemeProperty );

      // Sort index display and default headers/footers flag of ViewBase.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), categoryCommon,
          ViewBase.ShowSortIndexProperty,
          ViewBase.UseDefaultHeadersFootersProperty );

      // VirtualizingCardPanel is split over Appearance, Layout and Common Properties.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), CategoryAttribute.Appearance,
          VirtualizingCardPanel.SeparatorLinePenProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), CategoryAttribute.Layout,
          VirtualizingCardPanel.FixedSizeProperty,
          VirtualizingCardPanel.OrientationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), categoryCommon,
          VirtualizingCardPanel.AllowCardResizeProperty );

      // VirtualizingStackPanel's border thickness, orientation, stable-scrolling settings and
      // border brush are spread over four categories.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), CategoryAttribute.Appearance,
          VirtualizingStackPanel.ContentBorderThicknessProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), CategoryAttribute.Layout,
          VirtualizingStackPanel.OrientationProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), categoryCommon,
          VirtualizingStackPanel.StableScrollingEnabledProperty,
          VirtualizingStackPanel.StableScrollingProportionProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingStackPanel ), categoryBrush,
          VirtualizingStackPanel.ContentBorderBrushProperty );
    }

    /// <summary>
    /// Marks members with EditorBrowsableState.Advanced, so the designer can list them apart from
    /// the main properties. One attribute instance is shared by every call here. Most targets also
    /// got a category in SetCategoryAttributes, so both attributes end up on the same member. The
    /// method ends with four calls that use BrowsableAttribute.No instead.
    /// </summary>
    private static void SetAdvancedAttributes( AttributeTableBuilder builder )
    {
      EditorBrowsableAttribute attributeAdvanced = new EditorBrowsableAttribute( EditorBrowsableState.Advanced );

      // Filter-criterion operands are advanced here, matching their Common Properties category.
      DesignTimeHelper.SetAttribute( builder, typeof( AndFilterCriterion ), attributeAdvanced,
          "FirstFilterCriterion",
          "SecondFilterCriterion" );

      // AutoFilterColumnProperty is the one AutoFilterControl member flagged advanced.
      DesignTimeHelper.SetAttribute( builder, typeof( AutoFilterControl ), attributeAdvanced,
          AutoFilterControl.AutoFilterColumnProperty );

      // Resize cursors and title templates of CardView.
      DesignTimeHelper.SetAttribute( builder, typeof( CardView ), attributeAdvanced,
          CardView.CardResizeNorthSouthCursorProperty,
          CardView.CardResizeWestEastCursorProperty,
          CardView.CardTitleTemplateProperty,
          CardView.FilterCardTitleTemplateProperty,
          CardView.InsertionCardTitleTemplateProperty,
          CardView.StatCardTitleTemplateProperty );

      // Filter style, validation rules and group-value and title templates of ColumnBase, with
      // CellValidationRules by name.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), attributeAdvanced,
          ColumnBase.AutoFilterControlStyleProperty,
          "CellValidationRules",
          ColumnBase.GroupValueTemplateProperty,
          ColumnBase.GroupValueTemplateSelectorProperty,
          ColumnBase.TitleTemplateProperty,
          ColumnBase.TitleTemplateSelectorProperty );

      // Column, detail and group configuration members, selection index, paging and navigation of
      // DataGridControl, plus Items by name.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), attributeAdvanced,
          DataGridControl.AllowDetailToggleProperty,
          DataGridControl.AutoCreateColumnsProperty,
          DataGridControl.ColumnsProperty,
          DataGridControl.DefaultDetailConfigurationProperty,
          DataGridControl.DefaultGroupConfigurationProperty,
          DataGridControl.DetailConfigurationsProperty,
          DataGridControl.HideSelectionProperty,
          DataGridControl.ItemsSourceNameTemplateProperty,
          DataGridControl.NavigationBehaviorProperty,
          DataGridControl.PagingBehaviorProperty,
          DataGridControl.SelectedIndexProperty,
          DataGridControl.UpdateSourceTriggerProperty,
          "Items" );

      DesignTimeHelper.SetAttribute( builder, typeof( Cell ), attributeAdvanced,
          "CellValidationRules" );

      // The descriptor of DataGridItemProperty, by name, matching its Common Properties category.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridItemProperty ), attributeAdvanced,
          "PropertyDescriptor" );

      // The same four virtualizing view source identifiers that SetCategoryAttributes put under
      // Behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridVirtualizingCollectionViewSourceBase ), attributeAdvanced,
          DataGridVirtualizingCollectionViewSourceBase.CommitModeProperty,
          DataGridVirtualizingCollectionViewSourceBase.PageSizeProperty,
          DataGridVirtualizingCollectionViewSourceBase.PreemptivePageQueryRatioProperty,
          DataGridVirtualizingCollectionViewSourceBase.MaxRealizedItemCountProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DefaultDetailConfiguration ), attributeAdvanced,
          DefaultDetailConfiguration.DetailIndicatorStyleProperty,
          DefaultDetailConfiguration.DefaultGroupConfigurationProperty );

      // Column and nested detail configuration members, indicator style and title template of
      // DetailConfiguration.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), attributeAdvanced,
          DetailConfiguration.AutoCreateColumnsProperty,
          DetailConfiguration.DetailIndicatorStyleProperty,
          DetailConfiguration.ColumnsProperty,
          DetailConfiguration.DefaultDetailConfigurationProperty,
          DetailConfiguration.DetailConfigurationsProperty,
          DetailConfiguration.TitleTemplateProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( FilterCell ), attributeAdvanced,
          FilterCell.FilterEditorTemplateProperty );

      // Connection-line and stair members of GroupByControl; the two hierarchical types below
      // repeat the same four members on their own types.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupByControl ), attributeAdvanced,
          GroupByControl.ConnectionLineAlignmentProperty,
          GroupByControl.ConnectionLineOffsetProperty,
          GroupByControl.StairHeightProperty,
          GroupByControl.StairSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupConfiguration ), attributeAdvanced,
          GroupConfiguration.GroupLevelIndicatorStyleProperty,
          GroupConfiguration.UseDefaultHeadersFootersProperty );

      // Template of the group header/footer template type, by name.
      DesignTimeHelper.SetAttribute( builder, typeof( GroupHeaderFooterItemTemplate ), attributeAdvanced,
          "Template" );

      DesignTimeHelper.SetAttribute( builder, typeof( GroupLevelIndicatorPane ), attributeAdvanced,
          GroupLevelIndicatorPane.IndentedProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControl ), attributeAdvanced,
          HierarchicalGroupByControl.ConnectionLineAlignmentProperty,
          HierarchicalGroupByControl.ConnectionLineOffsetProperty,
          HierarchicalGroupByControl.StairHeightProperty,
          HierarchicalGroupByControl.StairSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( HierarchicalGroupByControlNode ), attributeAdvanced,
          HierarchicalGroupByControlNode.ConnectionLineAlignmentProperty,
          HierarchicalGroupByControlNode.ConnectionLineOffsetProperty,
          HierarchicalGroupByControlNode.StairHeightProperty,
          HierarchicalGroupByControlNode.StairSpacingProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( NotFilterCriterion ), attributeAdvanced,
          "FilterCriterion" );

      DesignTimeHelper.SetAttribute( builder, typeof( OrFilterCriterion ), attributeAdvanced,
          "FirstFilterCriterion",
          "SecondFilterCriterion" );

      DesignTimeHelper.SetAttribute( builder, typeof( PassiveLayoutDecorator ), attributeAdvanced,
          PassiveLayoutDecorator.AxisProperty );

      // The progress window content template of PrintViewBase.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintViewBase ), attributeAdvanced,
          PrintViewBase.ProgressWindowContentTemplateProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( PrintTableView ), attributeAdvanced,
          PrintTableView.CanSpanHorizontallyProperty );

      // RegionConfiguration's template.
      DesignTimeHelper.SetAttribute( builder, typeof( RegionConfiguration ), attributeAdvanced,
          RegionConfiguration.TemplateProperty );

      // Row's navigation behavior.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), attributeAdvanced,
          Row.NavigationBehaviorProperty );

      // Search glyphs, column virtualization, drop-mark pen and horizontal scrolling of TableView.
      DesignTimeHelper.SetAttribute( builder, typeof( TableView ), attributeAdvanced,
          TableView.CanScrollHorizontallyProperty,
          TableView.ClearSearchButtonGlyphProperty,
          TableView.CloseSearchButtonGlyphProperty,
          TableView.ColumnVirtualizationModeProperty,
          TableView.FixedColumnDropMarkPenProperty,
          TableView.IsNextSearchEndedPresenterGlyphProperty,
          TableView.IsPreviousSearchEndedPresenterGlyphProperty,
          TableView.IsSearchingPresenterGlyphProperty,
          TableView.NextSearchButtonGlyphProperty,
          TableView.PreviousSearchButtonGlyphProperty );

      // Glyph and scroll-tip template members of UIViewBase, a subset of those placed in
      // Appearance.
      DesignTimeHelper.SetAttribute( builder, typeof( UIViewBase ), attributeAdvanced,
          UIViewBase.AutoFilterDropDownGlyphProperty,
          UIViewBase.ClearFilterButtonGlyphProperty,
          UIViewBase.CurrentItemGlyphProperty,
          UIViewBase.EditingRowGlyphProperty,
          UIViewBase.InsertionRowGlyphProperty,
          UIViewBase.ScrollTipContentTemplateProperty,
          UIViewBase.ScrollTipContentTemplateSelectorProperty,
          UIViewBase.ValidationErrorGlyphProperty,
          UIViewBase.ConnectionStateLoadingGlyphProperty,
          UIViewBase.ConnectionStateCommittingGlyphProperty,
          UIViewBase.ConnectionStateErrorGlyphProperty );

      // Sort, filter and group glyphs and the default headers/footers flag of ViewBase.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), attributeAdvanced,
          ViewBase.AscendingSortGlyphProperty,
          ViewBase.AutoFilterGlyphProperty,
          ViewBase.CollapseGroupGlyphProperty,
          ViewBase.DescendingSortGlyphProperty,
          ViewBase.ExpandGroupGlyphProperty,
          ViewBase.FilterRowGlyphProperty,
          ViewBase.SortIndexGlyphProperty,
          ViewBase.UseDefaultHeadersFootersProperty );

      // Fixed size and orientation of VirtualizingCardPanel.
      DesignTimeHelper.SetAttribute( builder, typeof( VirtualizingCardPanel ), attributeAdvanced,
          VirtualizingCardPanel.FixedSizeProperty,
          VirtualizingCardPanel.OrientationProperty );

      // This local only selects the target type; it is reassigned before each of the four calls
      // that follow and carries nothing from one to the next.
      Type parameterStringValue = typeof( GroupNavigationControl );
      DesignTimeHelper.SetAttribute( builder, parameterStringValue, BrowsableAttribute.No,
          GroupNavigationControl.GroupProperty,
          GroupNavigationControl.MainItemTemplateProperty,
          GroupNavigationControl.MainItemTemplateSelectorProperty,
          GroupNavigationControl.MaxDropDownHeightProperty,
          GroupNavigationControl.IsDropDownOpenProperty );


      // SelectionRange members are named by string, since the call references no identifiers for
      // them.
      parameterStringValue = typeof( SelectionRange );
      DesignTimeHelper.SetAttribute( builder, parameterStringValue, BrowsableAttribute.No,
        "StartIndex",
        "EndIndex",
        "Length",
        "IsEmpty" );

      // SelectionCellRange hides its item and column ranges along with length and emptiness, by
      // name.
      parameterStringValue = typeof( SelectionCellRange );
      DesignTimeHelper.SetAttribute( builder, parameterStringValue, BrowsableAttribute.No,
        "ItemRange",
        "ColumnRange",
        "Length",
        "IsEmpty" );

      // The group identifier of GroupNavigationControlItem.
      parameterStringValue = typeof( GroupNavigationControlItem );
      DesignTimeHelper.SetAttribute( builder, parameterStringValue, BrowsableAttribute.No,
        GroupNavigationControlItem.GroupProperty );

    }

    /// <summary>
    /// Declares false as the default value of ColumnBase's IsMainColumn, so the designer can treat
    /// a false value as unset rather than as an explicit setting. It is the only
    /// DefaultValueAttribute registered in this table.
    /// </summary>
    private static void SetDefaultValueAttributes( AttributeTableBuilder builder )
    {
      // Named by string, so the property must keep exactly this name in the library.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), new DefaultValueAttribute( false ), "IsMainColumn" );
    }

    /// <summary>
    /// Assigns property-grid value editors. FlagsEnumExtendedEditor is used for
    /// CellEditorDisplayConditions and EditTriggers members, which also receive FlagsEnumConverter
    /// entries on the same target types in SetTypeConverterAttributes. NewItemTypesAttribute
    /// controls which types can be added to the Columns collection.
    /// </summary>
    private static void SetEditorAttributes( AttributeTableBuilder builder )
    {
      // PropertyValueEditor.CreateEditorAttribute builds the designer's editor attribute for the
      // given editor type; a new attribute is created for each call rather than shared.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ),
        ColumnBase.CellEditorDisplayConditionsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ),
        DataGridControl.CellEditorDisplayConditionsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ),
        DataGridControl.EditTriggersProperty );

      // NewItemTypesAttribute lists the types the collection editor offers when adding to Columns:
      // Column and UnboundColumn. For example, MergedColumn is not offered here, since it is not
      // listed.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), new NewItemTypesAttribute( typeof( Column ), typeof( UnboundColumn ) ),
        DataGridControl.ColumnsProperty );

      // Row's editor entries are named through DataGridControl's identifiers, the same ones used
      // for the grid just above.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ),
        DataGridControl.CellEditorDisplayConditionsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), PropertyValueEditor.CreateEditorAttribute( typeof( FlagsEnumExtendedEditor ) ),
        DataGridControl.EditTriggersProperty );
    }

    /// <summary>
    /// Assigns TypeConverters that control how property-grid text becomes property values.
    /// FlagsEnumConverter&lt;T&gt; is given its enum type explicitly, CultureInfoConverter handles
    /// culture properties, StringConverter keeps typed text as a string, ViewConverter handles the
    /// grid's View, and ExpandableObjectConverter lets Theme open into its own properties.
    /// </summary>
    private static void SetTypeConverterAttributes( AttributeTableBuilder builder )
    {
      // The generic argument fixes the enum the converter works with: CellEditorDisplayConditions
      // here, EditTriggers for the EditTriggers entries below.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), new TypeConverterAttribute( typeof( FlagsEnumConverter<CellEditorDisplayConditions> ) ),
        ColumnBase.CellEditorDisplayConditionsProperty );

      // CultureInfoConverter turns a culture name into a CultureInfo; for example typing fr-FR for
      // DefaultCulture yields the French (France) culture.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), new TypeConverterAttribute( typeof( CultureInfoConverter ) ),
        ColumnBase.DefaultCultureProperty );

      // With StringConverter, text entered for Title is stored as a string value.
      DesignTimeHelper.SetAttribute( builder, typeof( ColumnBase ), new TypeConverterAttribute( typeof( StringConverter ) ),
        ColumnBase.TitleProperty );

      // DetailConfiguration's Title gets the same string converter, named by string rather than by
      // identifier.
      DesignTimeHelper.SetAttribute( builder, typeof( DetailConfiguration ), new TypeConverterAttribute( typeof( StringConverter ) ),
          "Title" );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), new TypeConverterAttribute( typeof( FlagsEnumConverter<CellEditorDisplayConditions> ) ),
          DataGridControl.CellEditorDisplayConditionsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), new TypeConverterAttribute( typeof( FlagsEnumConverter<EditTriggers> ) ),
          DataGridControl.EditTriggersProperty );

      // The grid's View property gets ViewConverter as its type converter.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), new TypeConverterAttribute( typeof( ViewConverter ) ),
          DataGridControl.ViewProperty );

      // ItemsSourceName is named by string and converted as plain text.
      DesignTimeHelper.SetAttribute( builder, typeof( DataGridControl ), new TypeConverterAttribute( typeof( StringConverter ) ),
          "ItemsSourceName" );

      // The progress-window description also keeps its text as a string.
      DesignTimeHelper.SetAttribute( builder, typeof( PrintViewBase ), new TypeConverterAttribute( typeof( StringConverter ) )
        , PrintViewBase.ProgressWindowDescriptionProperty);

      // Row's converters use the DataGridControl identifier for CellEditorDisplayConditions but
      // Row's own identifier for EditTriggers.
      DesignTimeHelper.SetAttribute( builder, typeof( Row ), new TypeConverterAttribute( typeof( FlagsEnumConverter<CellEditorDisplayConditions> ) ),
        DataGridControl.CellEditorDisplayConditionsProperty );

      DesignTimeHelper.SetAttribute( builder, typeof( Row ), new TypeConverterAttribute( typeof( FlagsEnumConverter<EditTriggers> ) ),
        Row.EditTriggersProperty );

      // The stat cell's converter parameter is kept as a string value.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCell ), new TypeConverterAttribute( typeof( StringConverter ) )
        , StatCell.ResultConverterParameterProperty );

      // The string format culture of StatCellConfiguration is entered as a culture name, like
      // DefaultCulture above.
      DesignTimeHelper.SetAttribute( builder, typeof( StatCellConfiguration ), new TypeConverterAttribute( typeof( CultureInfoConverter ) ),
        StatCellConfiguration.StringFormatCultureProperty );

      // ExpandableObjectConverter lets the Theme value be expanded in the property grid to show
      // and edit its own properties.
      DesignTimeHelper.SetAttribute( builder, typeof( ViewBase ), new TypeConverterAttribute( typeof( ExpandableObjectConverter ) ),
        ViewBase.ThemeProperty );
    }
  }
}
