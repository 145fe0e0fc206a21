/*
 * STAND-IN for the maker's WPF data grid types that the designer metadata (005 and 015's
 * DataGridAttributesTable) names: plain types holding the dependency properties it registers
 * attributes for, placed in the namespaces its usings name.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Xceed.Wpf.DataGrid.Stats;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  [Flags]
  public enum CellEditorDisplayConditions
  {
    None = 0,
    RowIsBeingEdited = 1,
    MouseOverCell = 2,
    MouseOverRow = 4,
    RowIsCurrent = 8,
    CellIsCurrent = 16,
    Always = 31
  }

  [Flags]
  public enum EditTriggers
  {
    None = 0,
    BeginEditCommand = 1,
    ClickOnCurrentCell = 2,
    SingleClick = 4,
    CellIsCurrent = 8,
    ActivationGesture = 16,
    RowIsCurrent = 32
  }

  /// <summary>
  /// Every key is refused here with a LicenseException, and the getter always gives null; the Xceed
  /// grid's licenser keeps a key it accepts and returns it.
  /// </summary>
  public static class Licenser
  {
    public static string LicenseKey
    {
      get { return null; }
      set { throw new LicenseException( typeof( Licenser ), null, "The license key is invalid." ); }
    }
  }

  public class AsyncQueryInfoBase : DependencyObject { }

  public class AutoFilterControl : DependencyObject
  {
    /// <summary>
    /// Each registration in this file passes typeof(object) and no metadata, so SetValue takes a
    /// value of any type and an unset property reads null. Most of the Xceed properties are typed:
    /// there, a value of the wrong type makes SetValue throw ArgumentException, and an unset one
    /// gives its typed default.
    /// </summary>
    public static readonly DependencyProperty AutoFilterColumnProperty = DependencyProperty.Register( "AutoFilterColumn", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty AutoFilterContextProperty = DependencyProperty.Register( "AutoFilterContext", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty AutoFilterFieldNameProperty = DependencyProperty.Register( "AutoFilterFieldName", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty AutoFilterIndexProperty = DependencyProperty.Register( "AutoFilterIndex", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty ClearAutoFilterTextProperty = DependencyProperty.Register( "ClearAutoFilterText", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty DistinctValueItemContainerStyleProperty = DependencyProperty.Register( "DistinctValueItemContainerStyle", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty DistinctValueItemContainerStyleSelectorProperty = DependencyProperty.Register( "DistinctValueItemContainerStyleSelector", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty DistinctValueItemTemplateProperty = DependencyProperty.Register( "DistinctValueItemTemplate", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty DistinctValueItemTemplateSelectorProperty = DependencyProperty.Register( "DistinctValueItemTemplateSelector", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty HasAutoFilterValuesProperty = DependencyProperty.Register( "HasAutoFilterValues", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty HasDistinctValuesProperty = DependencyProperty.Register( "HasDistinctValues", typeof( object ), typeof( AutoFilterControl ) );
    public static readonly DependencyProperty SelectAllAutoFilterTextProperty = DependencyProperty.Register( "SelectAllAutoFilterText", typeof( object ), typeof( AutoFilterControl ) );
  }

  public class BindingProxy : DependencyObject
  {
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value", typeof( object ), typeof( BindingProxy ) );
  }

  /// <summary>
  /// The Xceed Cell is a ContentControl; this one is a plain DependencyObject, so it has no
  /// content, template or visual tree, and its registrations only store values.
  /// </summary>
  public class Cell : DependencyObject
  {
    public static readonly DependencyProperty CellErrorStyleProperty = DependencyProperty.Register( "CellErrorStyle", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty CoercedContentTemplateProperty = DependencyProperty.Register( "CoercedContentTemplate", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty CurrentBackgroundProperty = DependencyProperty.Register( "CurrentBackground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty CurrentForegroundProperty = DependencyProperty.Register( "CurrentForeground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register( "HasValidationError", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty InactiveSelectionBackgroundProperty = DependencyProperty.Register( "InactiveSelectionBackground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty InactiveSelectionForegroundProperty = DependencyProperty.Register( "InactiveSelectionForeground", typeof( object ), typeof( Cell ) );
    /// <summary>
    /// IsBeingEdited, IsCurrent and IsDirty are read-only in the Xceed grid, which sets them as
    /// editing and navigation go on; Register makes them writable here, and nothing sets them.
    /// </summary>
    public static readonly DependencyProperty IsBeingEditedProperty = DependencyProperty.Register( "IsBeingEdited", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsCellFocusScopeProperty = DependencyProperty.Register( "IsCellFocusScope", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register( "IsCurrent", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsCurrentSearchMatchProperty = DependencyProperty.Register( "IsCurrentSearchMatch", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register( "IsDirty", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsSearchMatchProperty = DependencyProperty.Register( "IsSearchMatch", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register( "IsSelected", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty IsValidationErrorRestrictiveProperty = DependencyProperty.Register( "IsValidationErrorRestrictive", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty ParentColumnProperty = DependencyProperty.Register( "ParentColumn", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty ParentForegroundProperty = DependencyProperty.Register( "ParentForeground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty ParentRowProperty = DependencyProperty.Register( "ParentRow", typeof( object ), typeof( Cell ) );
    /// <summary>
    /// The Xceed ReadOnly is a bool that defaults to false. Here an unset one reads null, and
    /// unboxing that with a (bool) cast throws NullReferenceException instead of giving false.
    /// </summary>
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register( "SelectionBackground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register( "SelectionForeground", typeof( object ), typeof( Cell ) );
    public static readonly DependencyProperty ValidationErrorProperty = DependencyProperty.Register( "ValidationError", typeof( object ), typeof( Cell ) );
  }

  public class CellEditor : DependencyObject { }

  /// <summary>
  /// The Xceed sources build on the WPF CollectionViewSource in System.Windows.Data. Inside this
  /// namespace, the simple name binds to this class instead, which holds two registrations and
  /// creates no view.
  /// </summary>
  public class CollectionViewSource : DependencyObject
  {
    public static readonly DependencyProperty CollectionViewTypeProperty = DependencyProperty.Register( "CollectionViewType", typeof( object ), typeof( CollectionViewSource ) );
    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register( "Source", typeof( object ), typeof( CollectionViewSource ) );
  }

  public class Column : ColumnBase
  {
    public static readonly DependencyProperty ForeignKeyConfigurationProperty = DependencyProperty.Register( "ForeignKeyConfiguration", typeof( object ), typeof( Column ) );
  }

  public class ColumnBase : DependencyObject
  {
    /// <summary>
    /// The Xceed grid computes ActualWidth during layout and offers it read-only; here nothing
    /// computes it, so it stays null unless set.
    /// </summary>
    public static readonly DependencyProperty ActualWidthProperty = DependencyProperty.Register( "ActualWidth", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty AdvancedFilterControlTitleProperty = DependencyProperty.Register( "AdvancedFilterControlTitle", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty AutoFilterControlStyleProperty = DependencyProperty.Register( "AutoFilterControlStyle", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CanBeCurrentWhenReadOnlyProperty = DependencyProperty.Register( "CanBeCurrentWhenReadOnly", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellContentStringFormatProperty = DependencyProperty.Register( "CellContentStringFormat", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellContentTemplateProperty = DependencyProperty.Register( "CellContentTemplate", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellContentTemplateSelectorProperty = DependencyProperty.Register( "CellContentTemplateSelector", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellEditorDisplayConditionsProperty = DependencyProperty.Register( "CellEditorDisplayConditions", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellEditorProperty = DependencyProperty.Register( "CellEditor", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellEditorSelectorProperty = DependencyProperty.Register( "CellEditorSelector", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellErrorStyleProperty = DependencyProperty.Register( "CellErrorStyle", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellHorizontalContentAlignmentProperty = DependencyProperty.Register( "CellHorizontalContentAlignment", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellRecyclingGroupProperty = DependencyProperty.Register( "CellRecyclingGroup", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellSpanningDirectionProperty = DependencyProperty.Register( "CellSpanningDirection", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty CellVerticalContentAlignmentProperty = DependencyProperty.Register( "CellVerticalContentAlignment", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty DefaultCultureProperty = DependencyProperty.Register( "DefaultCulture", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register( "Description", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty DraggableStatusProperty = DependencyProperty.Register( "DraggableStatus", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register( "FieldName", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty FilterExpressionEditorStyleProperty = DependencyProperty.Register( "FilterExpressionEditorStyle", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty FilteringDistinctValuesProperty = DependencyProperty.Register( "FilteringDistinctValues", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty GroupConfigurationProperty = DependencyProperty.Register( "GroupConfiguration", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty GroupDescriptionProperty = DependencyProperty.Register( "GroupDescription", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty GroupValueStringFormatProperty = DependencyProperty.Register( "GroupValueStringFormat", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty GroupValueTemplateProperty = DependencyProperty.Register( "GroupValueTemplate", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty GroupValueTemplateSelectorProperty = DependencyProperty.Register( "GroupValueTemplateSelector", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty HasFixedWidthProperty = DependencyProperty.Register( "HasFixedWidth", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register( "HasValidationError", typeof( object ), typeof( ColumnBase ) );
    /// <summary>
    /// The Xceed grid keeps IsFirstVisible and IsLastVisible up to date as columns are shown,
    /// hidden or moved; here nothing updates them.
    /// </summary>
    public static readonly DependencyProperty IsFirstVisibleProperty = DependencyProperty.Register( "IsFirstVisible", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty IsLastVisibleProperty = DependencyProperty.Register( "IsLastVisible", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register( "MaxWidth", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register( "MinWidth", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty OverrideReadOnlyForInsertionProperty = DependencyProperty.Register( "OverrideReadOnlyForInsertion", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty ShowInColumnChooserProperty = DependencyProperty.Register( "ShowInColumnChooser", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty SortDirectionCycleProperty = DependencyProperty.Register( "SortDirectionCycle", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register( "SortDirection", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty SortIndexProperty = DependencyProperty.Register( "SortIndex", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty TextTrimmingProperty = DependencyProperty.Register( "TextTrimming", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty TextWrappingProperty = DependencyProperty.Register( "TextWrapping", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register( "Title", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.Register( "TitleTemplate", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty TitleTemplateSelectorProperty = DependencyProperty.Register( "TitleTemplateSelector", typeof( object ), typeof( ColumnBase ) );
    public static readonly DependencyProperty VisiblePositionProperty = DependencyProperty.Register( "VisiblePosition", typeof( object ), typeof( ColumnBase ) );
    /// <summary>
    /// The Xceed Visible is a bool that defaults to true; here an unset Visible reads null, so a
    /// test against false treats the column as shown, but a cast to bool throws.
    /// </summary>
    public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register( "Visible", typeof( object ), typeof( ColumnBase ) );
    /// <summary>
    /// In the Xceed grid Width takes a column width, in pixels or as a star share; here any object
    /// is stored and no width is applied to anything.
    /// </summary>
    public static readonly DependencyProperty WidthProperty = DependencyProperty.Register( "Width", typeof( object ), typeof( ColumnBase ) );
  }

  public class ColumnChooserContextMenu : DependencyObject
  {
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register( "Columns", typeof( object ), typeof( ColumnChooserContextMenu ) );
    public static readonly DependencyProperty SortOrderProperty = DependencyProperty.Register( "SortOrder", typeof( object ), typeof( ColumnChooserContextMenu ) );
  }

  public class ColumnChooserControl : DependencyObject
  {
    public static readonly DependencyProperty CancelButtonContentProperty = DependencyProperty.Register( "CancelButtonContent", typeof( object ), typeof( ColumnChooserControl ) );
    public static readonly DependencyProperty HiddenColumnsSectionTitleProperty = DependencyProperty.Register( "HiddenColumnsSectionTitle", typeof( object ), typeof( ColumnChooserControl ) );
    public static readonly DependencyProperty HideColumnButtonToolTipProperty = DependencyProperty.Register( "HideColumnButtonToolTip", typeof( object ), typeof( ColumnChooserControl ) );
    public static readonly DependencyProperty MoveDownButtonToolTipProperty = DependencyProperty.Register( "MoveDownButtonToolTip", typeof( object ), typeof( ColumnChooserControl ) );
    public static readonly DependencyProperty MoveUpButtonToolTipProperty = DependencyProperty.Register( "MoveUpButtonToolTip", typeof( object ), typeof( ColumnChooserControl ) );
    public static readonly DependencyProperty NameColumnTitleProperty = DependencyProperty.Register( "NameColumnTitle", typeof( object ), typeof( ColumnChooserControl ) );
    public static readonly DependencyProperty OkButtonContentProperty = DependencyProperty.Register( "OkButtonContent", typeof( object ), typeof( ColumnChooserControl ) );
    public static readonly DependencyProperty OrderColumnTitleProperty = DependencyProperty.Register( "OrderColumnTitle", typeof( object ), typeof( ColumnChooserControl ) );
    public static readonly DependencyProperty ShowColumnButtonToolTipProperty = DependencyProperty.Register( "ShowColumnButtonToolTip", typeof( object ), typeof( ColumnChooserControl ) );
    public static readonly DependencyProperty VisibleColumnsSectionTitleProperty = DependencyProperty.Register( "VisibleColumnsSectionTitle", typeof( object ), typeof( ColumnChooserControl ) );
  }

  public class ColumnChooserControlBase : DependencyObject
  {
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register( "Columns", typeof( object ), typeof( ColumnChooserControlBase ) );
  }

  public class ColumnFilterContext : DependencyObject
  {
    public static readonly DependencyProperty AllowAdvancedFilterProperty = DependencyProperty.Register( "AllowAdvancedFilter", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty AllowAutoFilterProperty = DependencyProperty.Register( "AllowAutoFilter", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty AutoFilterValuesProperty = DependencyProperty.Register( "AutoFilterValues", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty CollectionViewProperty = DependencyProperty.Register( "CollectionView", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register( "Column", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty DataGridContextProperty = DependencyProperty.Register( "DataGridContext", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty FilterCriterionProperty = DependencyProperty.Register( "FilterCriterion", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty HasAutoFilterValuesProperty = DependencyProperty.Register( "HasAutoFilterValues", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty HasFilterCriterionProperty = DependencyProperty.Register( "HasFilterCriterion", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty HasFilterProperty = DependencyProperty.Register( "HasFilter", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty IsAdvancedFilteringEnabledProperty = DependencyProperty.Register( "IsAdvancedFilteringEnabled", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty IsAutoFilteringEnabledProperty = DependencyProperty.Register( "IsAutoFilteringEnabled", typeof( object ), typeof( ColumnFilterContext ) );
    public static readonly DependencyProperty ItemPropertyProperty = DependencyProperty.Register( "ItemProperty", typeof( object ), typeof( ColumnFilterContext ) );
  }

  public class ColumnFilterControl : DependencyObject
  {
    public static readonly DependencyProperty AllowAdvancedFilterProperty = DependencyProperty.Register( "AllowAdvancedFilter", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty AllowAutoFilterProperty = DependencyProperty.Register( "AllowAutoFilter", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty CanSelectAllAutoFilterProperty = DependencyProperty.Register( "CanSelectAllAutoFilter", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty ContentBackgroundProperty = DependencyProperty.Register( "ContentBackground", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty ContentBorderBrushProperty = DependencyProperty.Register( "ContentBorderBrush", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty ContentBorderThicknessProperty = DependencyProperty.Register( "ContentBorderThickness", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty HasAdvancedFilterProperty = DependencyProperty.Register( "HasAdvancedFilter", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty HasAutoFilterProperty = DependencyProperty.Register( "HasAutoFilter", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty ToolBarBackgroundProperty = DependencyProperty.Register( "ToolBarBackground", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty ToolBarBorderBrushProperty = DependencyProperty.Register( "ToolBarBorderBrush", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty ToolBarBorderThicknessProperty = DependencyProperty.Register( "ToolBarBorderThickness", typeof( object ), typeof( ColumnFilterControl ) );
    public static readonly DependencyProperty ToolBarSeparatorBrushProperty = DependencyProperty.Register( "ToolBarSeparatorBrush", typeof( object ), typeof( ColumnFilterControl ) );
  }

  public class ColumnFilterControlToggleButton : DependencyObject
  {
    public static readonly DependencyProperty CanFilterProperty = DependencyProperty.Register( "CanFilter", typeof( object ), typeof( ColumnFilterControlToggleButton ) );
    public static readonly DependencyProperty HasFilterProperty = DependencyProperty.Register( "HasFilter", typeof( object ), typeof( ColumnFilterControlToggleButton ) );
  }

  public class ColumnManagerCell : DependencyObject
  {
    public static readonly DependencyProperty IsBeingDraggedProperty = DependencyProperty.Register( "IsBeingDragged", typeof( object ), typeof( ColumnManagerCell ) );
    public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register( "IsPressed", typeof( object ), typeof( ColumnManagerCell ) );
  }

  public class ColumnManagerRow : DependencyObject
  {
    public static readonly DependencyProperty AllowAutoFilterProperty = DependencyProperty.Register( "AllowAutoFilter", typeof( object ), typeof( ColumnManagerRow ) );
    public static readonly DependencyProperty AllowColumnReorderProperty = DependencyProperty.Register( "AllowColumnReorder", typeof( object ), typeof( ColumnManagerRow ) );
    public static readonly DependencyProperty AllowColumnResizeProperty = DependencyProperty.Register( "AllowColumnResize", typeof( object ), typeof( ColumnManagerRow ) );
    public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register( "AllowSort", typeof( object ), typeof( ColumnManagerRow ) );
    public static readonly DependencyProperty ColumnChooserColumnsProperty = DependencyProperty.Register( "ColumnChooserColumns", typeof( object ), typeof( ColumnManagerRow ) );
    public static readonly DependencyProperty ColumnChooserTemplateProperty = DependencyProperty.Register( "ColumnChooserTemplate", typeof( object ), typeof( ColumnManagerRow ) );
  }

  /// <summary>
  /// This class shares only its name and its property names with the WPF ContentElement in
  /// System.Windows. Inside this namespace, the simple name ContentElement binds to it before any
  /// type brought in by a using directive.
  /// </summary>
  public class ContentElement : DependencyObject
  {
    public static readonly DependencyProperty AllowDropProperty = DependencyProperty.Register( "AllowDrop", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty FocusableProperty = DependencyProperty.Register( "Focusable", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register( "IsEnabled", typeof( object ), typeof( ContentElement ) );
    /// <summary>
    /// In WPF, IsFocused and each flag after it are read-only and kept by the input system; here
    /// they are writable and stay null unless set.
    /// </summary>
    public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.Register( "IsFocused", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsKeyboardFocusWithinProperty = DependencyProperty.Register( "IsKeyboardFocusWithin", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsKeyboardFocusedProperty = DependencyProperty.Register( "IsKeyboardFocused", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsMouseCaptureWithinProperty = DependencyProperty.Register( "IsMouseCaptureWithin", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsMouseCapturedProperty = DependencyProperty.Register( "IsMouseCaptured", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsMouseDirectlyOverProperty = DependencyProperty.Register( "IsMouseDirectlyOver", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsMouseOverProperty = DependencyProperty.Register( "IsMouseOver", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsStylusCaptureWithinProperty = DependencyProperty.Register( "IsStylusCaptureWithin", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsStylusCapturedProperty = DependencyProperty.Register( "IsStylusCaptured", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsStylusDirectlyOverProperty = DependencyProperty.Register( "IsStylusDirectlyOver", typeof( object ), typeof( ContentElement ) );
    public static readonly DependencyProperty IsStylusOverProperty = DependencyProperty.Register( "IsStylusOver", typeof( object ), typeof( ContentElement ) );
  }

  /// <summary>
  /// Here it derives straight from DependencyObject, while the Xceed type derives from
  /// DataGridCollectionViewSourceBase and through it from the WPF CollectionViewSource. It has no
  /// Source, no view and no descriptions.
  /// </summary>
  public class DataGridCollectionViewSource : DependencyObject { }

  public class DataGridCollectionViewSourceBase : DependencyObject
  {
    public static readonly DependencyProperty AutoCreateDetailDescriptionsProperty = DependencyProperty.Register( "AutoCreateDetailDescriptions", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty AutoCreateForeignKeyDescriptionsProperty = DependencyProperty.Register( "AutoCreateForeignKeyDescriptions", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty AutoCreateItemPropertiesProperty = DependencyProperty.Register( "AutoCreateItemProperties", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty AutoFilterModeProperty = DependencyProperty.Register( "AutoFilterMode", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty DefaultCalculateDistinctValuesProperty = DependencyProperty.Register( "DefaultCalculateDistinctValues", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty DistinctValuesConstraintProperty = DependencyProperty.Register( "DistinctValuesConstraint", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty DistinctValuesUpdateModeProperty = DependencyProperty.Register( "DistinctValuesUpdateMode", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty FilterCriteriaModeProperty = DependencyProperty.Register( "FilterCriteriaMode", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
    public static readonly DependencyProperty ItemTypeProperty = DependencyProperty.Register( "ItemType", typeof( object ), typeof( DataGridCollectionViewSourceBase ) );
  }

  public partial class DataGridControl
  {
    public static readonly DependencyProperty AllowDetailToggleProperty = DependencyProperty.Register( "AllowDetailToggle", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AllowDragProperty = DependencyProperty.Register( "AllowDrag", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AllowSearchProperty = DependencyProperty.Register( "AllowSearch", typeof( object ), typeof( DataGridControl ) );
    /// <summary>
    /// The Xceed AutoCreateColumns is a bool that defaults to true, so a grid there builds columns
    /// from its items unless told not to; here it reads null and nothing creates columns.
    /// </summary>
    public static readonly DependencyProperty AutoCreateColumnsProperty = DependencyProperty.Register( "AutoCreateColumns", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AutoCreateDetailConfigurationsProperty = DependencyProperty.Register( "AutoCreateDetailConfigurations", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AutoCreateForeignKeyConfigurationsProperty = DependencyProperty.Register( "AutoCreateForeignKeyConfigurations", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AutoRemoveColumnsAndDetailConfigurationsProperty = DependencyProperty.Register( "AutoRemoveColumnsAndDetailConfigurations", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty AutoScrollCurrentItemProperty = DependencyProperty.Register( "AutoScrollCurrentItem", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty CellEditorDisplayConditionsProperty = DependencyProperty.Register( "CellEditorDisplayConditions", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty CellErrorStyleProperty = DependencyProperty.Register( "CellErrorStyle", typeof( object ), typeof( DataGridControl ) );
    /// <summary>
    /// The Columns list that DataGridControl offers is a plain property that never goes through
    /// this registration; in the Xceed grid, Columns is read-only.
    /// </summary>
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register( "Columns", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ConnectionErrorProperty = DependencyProperty.Register( "ConnectionError", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ConnectionStateProperty = DependencyProperty.Register( "ConnectionState", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty CurrentColumnFieldNameProperty = DependencyProperty.Register( "CurrentColumnFieldName", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty CurrentColumnProperty = DependencyProperty.Register( "CurrentColumn", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register( "CurrentItem", typeof( object ), typeof( DataGridControl ) );
    /// <summary>
    /// DataGridContext and ParentDataGridControl are attached properties in the Xceed grid, which
    /// sets them on the elements it creates. Register declares them here as plain properties of
    /// this class, and nothing sets them.
    /// </summary>
    public static readonly DependencyProperty DataGridContextProperty = DependencyProperty.Register( "DataGridContext", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty DefaultDetailConfigurationProperty = DependencyProperty.Register( "DefaultDetailConfiguration", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty DefaultGroupConfigurationProperty = DependencyProperty.Register( "DefaultGroupConfiguration", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty DeferInitialLayoutPassProperty = DependencyProperty.Register( "DeferInitialLayoutPass", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty DetailConfigurationSelectorProperty = DependencyProperty.Register( "DetailConfigurationSelector", typeof( object ), typeof( DataGridControl ) );
    /// <summary>
    /// DetailConfigurations, GroupLevelDescriptions and VisibleColumns are read-only collections
    /// that the Xceed grid creates and fills; here nothing creates them, and each reads null.
    /// </summary>
    public static readonly DependencyProperty DetailConfigurationsProperty = DependencyProperty.Register( "DetailConfigurations", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty DragBehaviorProperty = DependencyProperty.Register( "DragBehavior", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty EditTriggersProperty = DependencyProperty.Register( "EditTriggers", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty GroupConfigurationSelectorProperty = DependencyProperty.Register( "GroupConfigurationSelector", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty GroupLevelDescriptionsProperty = DependencyProperty.Register( "GroupLevelDescriptions", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty HasExpandedDetailsProperty = DependencyProperty.Register( "HasExpandedDetails", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register( "HasValidationError", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty HideSelectionProperty = DependencyProperty.Register( "HideSelection", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsBeingEditedProperty = DependencyProperty.Register( "IsBeingEdited", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsCopyCommandEnabledProperty = DependencyProperty.Register( "IsCopyCommandEnabled", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsDeleteCommandEnabledProperty = DependencyProperty.Register( "IsDeleteCommandEnabled", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsFixedFootersHostProperty = DependencyProperty.Register( "IsFixedFootersHost", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsFixedHeadersHostProperty = DependencyProperty.Register( "IsFixedHeadersHost", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsGroupSelectionEnabledProperty = DependencyProperty.Register( "IsGroupSelectionEnabled", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty IsRefreshCommandEnabledProperty = DependencyProperty.Register( "IsRefreshCommandEnabled", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ItemScrollingBehaviorProperty = DependencyProperty.Register( "ItemScrollingBehavior", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ItemsPrimaryAxisProperty = DependencyProperty.Register( "ItemsPrimaryAxis", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ItemsSourceNameTemplateProperty = DependencyProperty.Register( "ItemsSourceNameTemplate", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty MaxGroupLevelsProperty = DependencyProperty.Register( "MaxGroupLevels", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty MaxSortLevelsProperty = DependencyProperty.Register( "MaxSortLevels", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty MergedHeadersProperty = DependencyProperty.Register( "MergedHeaders", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty NavigationBehaviorProperty = DependencyProperty.Register( "NavigationBehavior", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty PagingBehaviorProperty = DependencyProperty.Register( "PagingBehavior", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ParentDataGridControlProperty = DependencyProperty.Register( "ParentDataGridControl", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty PrintPreviewTemplateProperty = DependencyProperty.Register( "PrintPreviewTemplate", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty PrintViewProperty = DependencyProperty.Register( "PrintView", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register( "SearchText", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedCellRangesProperty = DependencyProperty.Register( "SelectedCellRanges", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register( "SelectedIndex", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register( "SelectedItem", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedItemRangesProperty = DependencyProperty.Register( "SelectedItemRanges", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register( "SelectedItems", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectedItemsSourceProperty = DependencyProperty.Register( "SelectedItemsSource", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register( "SelectionMode", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SelectionUnitProperty = DependencyProperty.Register( "SelectionUnit", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SpannedCellConfigurationSelectorProperty = DependencyProperty.Register( "SpannedCellConfigurationSelector", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SpannedCellConflictResolutionModeProperty = DependencyProperty.Register( "SpannedCellConflictResolutionMode", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SpannedCellSelectorProperty = DependencyProperty.Register( "SpannedCellSelector", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty StatCellConfigurationsProperty = DependencyProperty.Register( "StatCellConfigurations", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty StatContextProperty = DependencyProperty.Register( "StatContext", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SynchronizeCurrentProperty = DependencyProperty.Register( "SynchronizeCurrent", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty SynchronizeSelectionWithCurrentProperty = DependencyProperty.Register( "SynchronizeSelectionWithCurrent", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty UpdateSourceTriggerProperty = DependencyProperty.Register( "UpdateSourceTrigger", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty ViewProperty = DependencyProperty.Register( "View", typeof( object ), typeof( DataGridControl ) );
    public static readonly DependencyProperty VisibleColumnsProperty = DependencyProperty.Register( "VisibleColumns", typeof( object ), typeof( DataGridControl ) );
  }

  public class DataGridForeignKeyDescription : DependencyObject
  {
    public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register( "DisplayMemberPath", typeof( object ), typeof( DataGridForeignKeyDescription ) );
    public static readonly DependencyProperty ForeignKeyConverterProperty = DependencyProperty.Register( "ForeignKeyConverter", typeof( object ), typeof( DataGridForeignKeyDescription ) );
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register( "ItemsSource", typeof( object ), typeof( DataGridForeignKeyDescription ) );
    public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register( "ValuePath", typeof( object ), typeof( DataGridForeignKeyDescription ) );
  }

  public class DataGridGroupDescription : System.Windows.Data.PropertyGroupDescription
  {
    public DataGridGroupDescription()
    {
    }

    public DataGridGroupDescription( string propertyName )
      : base( propertyName )
    {
    }
  }

  /// <summary>
  /// Here the type derives straight from DependencyObject, while the Xceed one derives from
  /// DataGridItemPropertyBase, so code that expects that base does not accept it.
  /// </summary>
  public class DataGridItemProperty : DependencyObject
  {
    public DataGridItemProperty( string name )
    {
      this.Name = name;
      this.CalculateDistinctValues = true;
    }

    public string Name { get; private set; }

    public bool CalculateDistinctValues { get; set; }
  }

  public class DataGridItemPropertyBase : DependencyObject { }

  public class DataGridVirtualizingCollectionViewSourceBase : DependencyObject
  {
    public static readonly DependencyProperty CommitModeProperty = DependencyProperty.Register( "CommitMode", typeof( object ), typeof( DataGridVirtualizingCollectionViewSourceBase ) );
    public static readonly DependencyProperty MaxRealizedItemCountProperty = DependencyProperty.Register( "MaxRealizedItemCount", typeof( object ), typeof( DataGridVirtualizingCollectionViewSourceBase ) );
    public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register( "PageSize", typeof( object ), typeof( DataGridVirtualizingCollectionViewSourceBase ) );
    public static readonly DependencyProperty PreemptivePageQueryRatioProperty = DependencyProperty.Register( "PreemptivePageQueryRatio", typeof( object ), typeof( DataGridVirtualizingCollectionViewSourceBase ) );
  }

  public class DataGridVirtualizingQueryableCollectionViewSource : DependencyObject
  {
    public static readonly DependencyProperty QueryableSourceProperty = DependencyProperty.Register( "QueryableSource", typeof( object ), typeof( DataGridVirtualizingQueryableCollectionViewSource ) );
  }

  public class DataRelationDetailDescription : DependencyObject { }

  public class DataTableForeignKeyDescription : DependencyObject
  {
    public static readonly DependencyProperty ForeignKeyConstraintProperty = DependencyProperty.Register( "ForeignKeyConstraint", typeof( object ), typeof( DataTableForeignKeyDescription ) );
  }

  public class DefaultDetailConfiguration : DependencyObject
  {
    public static readonly DependencyProperty AllowDetailToggleProperty = DependencyProperty.Register( "AllowDetailToggle", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty DefaultGroupConfigurationProperty = DependencyProperty.Register( "DefaultGroupConfiguration", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty DetailIndicatorStyleProperty = DependencyProperty.Register( "DetailIndicatorStyle", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty FootersProperty = DependencyProperty.Register( "Footers", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty GroupConfigurationSelectorProperty = DependencyProperty.Register( "GroupConfigurationSelector", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty HeadersProperty = DependencyProperty.Register( "Headers", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty IsDeleteCommandEnabledProperty = DependencyProperty.Register( "IsDeleteCommandEnabled", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register( "ItemContainerStyle", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register( "ItemContainerStyleSelector", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty MaxGroupLevelsProperty = DependencyProperty.Register( "MaxGroupLevels", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty MaxSortLevelsProperty = DependencyProperty.Register( "MaxSortLevels", typeof( object ), typeof( DefaultDetailConfiguration ) );
    public static readonly DependencyProperty UseDefaultHeadersFootersProperty = DependencyProperty.Register( "UseDefaultHeadersFooters", typeof( object ), typeof( DefaultDetailConfiguration ) );
  }

  public class DetailConfiguration : DependencyObject
  {
    public static readonly DependencyProperty AllowDetailToggleProperty = DependencyProperty.Register( "AllowDetailToggle", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty AutoCreateColumnsProperty = DependencyProperty.Register( "AutoCreateColumns", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty AutoCreateDetailConfigurationsProperty = DependencyProperty.Register( "AutoCreateDetailConfigurations", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty AutoCreateForeignKeyConfigurationsProperty = DependencyProperty.Register( "AutoCreateForeignKeyConfigurations", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty AutoRemoveColumnsAndDetailConfigurationsProperty = DependencyProperty.Register( "AutoRemoveColumnsAndDetailConfigurations", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register( "Columns", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty DefaultDetailConfigurationProperty = DependencyProperty.Register( "DefaultDetailConfiguration", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty DefaultGroupConfigurationProperty = DependencyProperty.Register( "DefaultGroupConfiguration", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty DetailConfigurationsProperty = DependencyProperty.Register( "DetailConfigurations", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty DetailIndicatorStyleProperty = DependencyProperty.Register( "DetailIndicatorStyle", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty FootersProperty = DependencyProperty.Register( "Footers", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty GroupConfigurationSelectorProperty = DependencyProperty.Register( "GroupConfigurationSelector", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty GroupLevelDescriptionsProperty = DependencyProperty.Register( "GroupLevelDescriptions", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty HeadersProperty = DependencyProperty.Register( "Headers", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty IsDeleteCommandEnabledProperty = DependencyProperty.Register( "IsDeleteCommandEnabled", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register( "ItemContainerStyle", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register( "ItemContainerStyleSelector", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty MaxGroupLevelsProperty = DependencyProperty.Register( "MaxGroupLevels", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty MaxSortLevelsProperty = DependencyProperty.Register( "MaxSortLevels", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty MergedHeadersProperty = DependencyProperty.Register( "MergedHeaders", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty RelationNameProperty = DependencyProperty.Register( "RelationName", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty SpannedCellConfigurationSelectorProperty = DependencyProperty.Register( "SpannedCellConfigurationSelector", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty SpannedCellConflictResolutionModeProperty = DependencyProperty.Register( "SpannedCellConflictResolutionMode", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty SpannedCellSelectorProperty = DependencyProperty.Register( "SpannedCellSelector", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty StatCellConfigurationsProperty = DependencyProperty.Register( "StatCellConfigurations", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register( "Title", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.Register( "TitleTemplate", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty UseDefaultHeadersFootersProperty = DependencyProperty.Register( "UseDefaultHeadersFooters", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty VisibleColumnsProperty = DependencyProperty.Register( "VisibleColumns", typeof( object ), typeof( DetailConfiguration ) );
    public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register( "Visible", typeof( object ), typeof( DetailConfiguration ) );
  }

  public class FieldNameGroupConfigurationSelector : DependencyObject { }

  public class FieldNameGroupConfigurationSelectorItem : DependencyObject { }

  public class FilterCell : DependencyObject
  {
    public static readonly DependencyProperty ClearFilterButtonVisibilityProperty = DependencyProperty.Register( "ClearFilterButtonVisibility", typeof( object ), typeof( FilterCell ) );
    public static readonly DependencyProperty FilterEditorTemplateProperty = DependencyProperty.Register( "FilterEditorTemplate", typeof( object ), typeof( FilterCell ) );
    public static readonly DependencyProperty HasFilterProperty = DependencyProperty.Register( "HasFilter", typeof( object ), typeof( FilterCell ) );
  }

  public class FilterExpressionEditor : DependencyObject
  {
    public static readonly DependencyProperty AndTextProperty = DependencyProperty.Register( "AndText", typeof( object ), typeof( FilterExpressionEditor ) );
    public static readonly DependencyProperty CancelButtonContentProperty = DependencyProperty.Register( "CancelButtonContent", typeof( object ), typeof( FilterExpressionEditor ) );
    public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register( "Column", typeof( object ), typeof( FilterExpressionEditor ) );
    public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register( "DataType", typeof( object ), typeof( FilterExpressionEditor ) );
    public static readonly DependencyProperty FilterCriterionNotDisplayableTextProperty = DependencyProperty.Register( "FilterCriterionNotDisplayableText", typeof( object ), typeof( FilterExpressionEditor ) );
    public static readonly DependencyProperty FilterCriterionProperty = DependencyProperty.Register( "FilterCriterion", typeof( object ), typeof( FilterExpressionEditor ) );
    public static readonly DependencyProperty FilterOperatorsTextProperty = DependencyProperty.Register( "FilterOperatorsText", typeof( object ), typeof( FilterExpressionEditor ) );
    public static readonly DependencyProperty OkButtonContentProperty = DependencyProperty.Register( "OkButtonContent", typeof( object ), typeof( FilterExpressionEditor ) );
    public static readonly DependencyProperty OrTextProperty = DependencyProperty.Register( "OrText", typeof( object ), typeof( FilterExpressionEditor ) );
  }

  public class FilterExpressionTreeEditor : DependencyObject
  {
    public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register( "Column", typeof( object ), typeof( FilterExpressionTreeEditor ) );
    public static readonly DependencyProperty DataTypeProperty = DependencyProperty.Register( "DataType", typeof( object ), typeof( FilterExpressionTreeEditor ) );
    public static readonly DependencyProperty FilterCriterionProperty = DependencyProperty.Register( "FilterCriterion", typeof( object ), typeof( FilterExpressionTreeEditor ) );
    public static readonly DependencyProperty LogicalOperatorTemplateProperty = DependencyProperty.Register( "LogicalOperatorTemplate", typeof( object ), typeof( FilterExpressionTreeEditor ) );
  }

  public class FilterRow : DependencyObject
  {
    public static readonly DependencyProperty ApplyFilterDelayProperty = DependencyProperty.Register( "ApplyFilterDelay", typeof( object ), typeof( FilterRow ) );
    public static readonly DependencyProperty ClearFilterButtonVisibilityProperty = DependencyProperty.Register( "ClearFilterButtonVisibility", typeof( object ), typeof( FilterRow ) );
  }

  public class FlexibleCell : DependencyObject
  {
    public static readonly DependencyProperty DefaultContentProperty = DependencyProperty.Register( "DefaultContent", typeof( object ), typeof( FlexibleCell ) );
  }

  public class FlexibleRow : DependencyObject
  {
    public static readonly DependencyProperty ContentProperty = DependencyProperty.Register( "Content", typeof( object ), typeof( FlexibleRow ) );
  }

  public class ForeignKeyConfiguration : DependencyObject
  {
    public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register( "DisplayMemberPath", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ForeignKeyConverterProperty = DependencyProperty.Register( "ForeignKeyConverter", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ForeignKeyValueConverterCultureProperty = DependencyProperty.Register( "ForeignKeyValueConverterCulture", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ForeignKeyValueConverterParameterProperty = DependencyProperty.Register( "ForeignKeyValueConverterParameter", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ForeignKeyValueConverterProperty = DependencyProperty.Register( "ForeignKeyValueConverter", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register( "ItemContainerStyle", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register( "ItemContainerStyleSelector", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register( "ItemsSource", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty UseDefaultFilterCriterionProperty = DependencyProperty.Register( "UseDefaultFilterCriterion", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty UseDisplayedValueWhenExportingProperty = DependencyProperty.Register( "UseDisplayedValueWhenExporting", typeof( object ), typeof( ForeignKeyConfiguration ) );
    public static readonly DependencyProperty ValuePathProperty = DependencyProperty.Register( "ValuePath", typeof( object ), typeof( ForeignKeyConfiguration ) );
  }

  /// <summary>
  /// Inside this namespace the simple name binds to this class and not to the WPF
  /// FrameworkContentElement in System.Windows, whose DataContext inherits down the tree. Here a
  /// DataContext set on one object reaches no other.
  /// </summary>
  public class FrameworkContentElement : DependencyObject
  {
    public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.Register( "ContextMenu", typeof( object ), typeof( FrameworkContentElement ) );
    public static readonly DependencyProperty CursorProperty = DependencyProperty.Register( "Cursor", typeof( object ), typeof( FrameworkContentElement ) );
    public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register( "DataContext", typeof( object ), typeof( FrameworkContentElement ) );
    public static readonly DependencyProperty FocusVisualStyleProperty = DependencyProperty.Register( "FocusVisualStyle", typeof( object ), typeof( FrameworkContentElement ) );
    public static readonly DependencyProperty ForceCursorProperty = DependencyProperty.Register( "ForceCursor", typeof( object ), typeof( FrameworkContentElement ) );
    public static readonly DependencyProperty InputScopeProperty = DependencyProperty.Register( "InputScope", typeof( object ), typeof( FrameworkContentElement ) );
    public static readonly DependencyProperty LanguageProperty = DependencyProperty.Register( "Language", typeof( object ), typeof( FrameworkContentElement ) );
    public static readonly DependencyProperty ToolTipProperty = DependencyProperty.Register( "ToolTip", typeof( object ), typeof( FrameworkContentElement ) );
  }

  public class GroupByControl : DependencyObject
  {
    public static readonly DependencyProperty AllowGroupingModificationProperty = DependencyProperty.Register( "AllowGroupingModification", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register( "AllowSort", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty ConnectionLineAlignmentProperty = DependencyProperty.Register( "ConnectionLineAlignment", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty ConnectionLineOffsetProperty = DependencyProperty.Register( "ConnectionLineOffset", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty ConnectionLinePenProperty = DependencyProperty.Register( "ConnectionLinePen", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty NoGroupContentProperty = DependencyProperty.Register( "NoGroupContent", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty StairHeightProperty = DependencyProperty.Register( "StairHeight", typeof( object ), typeof( GroupByControl ) );
    public static readonly DependencyProperty StairSpacingProperty = DependencyProperty.Register( "StairSpacing", typeof( object ), typeof( GroupByControl ) );
  }

  public class GroupByItem : DependencyObject
  {
    public static readonly DependencyProperty IsBeingDraggedProperty = DependencyProperty.Register( "IsBeingDragged", typeof( object ), typeof( GroupByItem ) );
  }

  public class GroupConfiguration : DependencyObject
  {
    public static readonly DependencyProperty DefaultHeadersFootersTypeProperty = DependencyProperty.Register( "DefaultHeadersFootersType", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty FootersProperty = DependencyProperty.Register( "Footers", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty GroupLevelIndicatorStyleProperty = DependencyProperty.Register( "GroupLevelIndicatorStyle", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty HeadersProperty = DependencyProperty.Register( "Headers", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty InitiallyExpandedProperty = DependencyProperty.Register( "InitiallyExpanded", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register( "ItemContainerStyle", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty ItemContainerStyleSelectorProperty = DependencyProperty.Register( "ItemContainerStyleSelector", typeof( object ), typeof( GroupConfiguration ) );
    public static readonly DependencyProperty UseDefaultHeadersFootersProperty = DependencyProperty.Register( "UseDefaultHeadersFooters", typeof( object ), typeof( GroupConfiguration ) );
  }

  public class GroupHeaderControl : DependencyObject
  {
    public static readonly DependencyProperty InactiveSelectionBackgroundProperty = DependencyProperty.Register( "InactiveSelectionBackground", typeof( object ), typeof( GroupHeaderControl ) );
    public static readonly DependencyProperty InactiveSelectionForegroundProperty = DependencyProperty.Register( "InactiveSelectionForeground", typeof( object ), typeof( GroupHeaderControl ) );
    public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register( "SelectionBackground", typeof( object ), typeof( GroupHeaderControl ) );
    public static readonly DependencyProperty SelectionBehaviorProperty = DependencyProperty.Register( "SelectionBehavior", typeof( object ), typeof( GroupHeaderControl ) );
    public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register( "SelectionForeground", typeof( object ), typeof( GroupHeaderControl ) );
    public static readonly DependencyProperty SelectionStateProperty = DependencyProperty.Register( "SelectionState", typeof( object ), typeof( GroupHeaderControl ) );
  }

  public class GroupHeaderFooterItem : DependencyObject { }

  public class GroupHeaderFooterItemTemplate : DependencyObject { }

  public class GroupLevelIndicatorPane : DependencyObject
  {
    public static readonly DependencyProperty CurrentIndicatorCountProperty = DependencyProperty.Register( "CurrentIndicatorCount", typeof( object ), typeof( GroupLevelIndicatorPane ) );
    public static readonly DependencyProperty GroupLevelProperty = DependencyProperty.Register( "GroupLevel", typeof( object ), typeof( GroupLevelIndicatorPane ) );
    public static readonly DependencyProperty IndentedProperty = DependencyProperty.Register( "Indented", typeof( object ), typeof( GroupLevelIndicatorPane ) );
    public static readonly DependencyProperty IsLeafProperty = DependencyProperty.Register( "IsLeaf", typeof( object ), typeof( GroupLevelIndicatorPane ) );
    public static readonly DependencyProperty ShowIndicatorsProperty = DependencyProperty.Register( "ShowIndicators", typeof( object ), typeof( GroupLevelIndicatorPane ) );
    public static readonly DependencyProperty ShowVerticalBorderProperty = DependencyProperty.Register( "ShowVerticalBorder", typeof( object ), typeof( GroupLevelIndicatorPane ) );
  }

  public class GroupNavigationControl : DependencyObject
  {
    public static readonly DependencyProperty GroupProperty = DependencyProperty.Register( "Group", typeof( object ), typeof( GroupNavigationControl ) );
    public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register( "IsDropDownOpen", typeof( object ), typeof( GroupNavigationControl ) );
    public static readonly DependencyProperty MainItemTemplateProperty = DependencyProperty.Register( "MainItemTemplate", typeof( object ), typeof( GroupNavigationControl ) );
    public static readonly DependencyProperty MainItemTemplateSelectorProperty = DependencyProperty.Register( "MainItemTemplateSelector", typeof( object ), typeof( GroupNavigationControl ) );
    public static readonly DependencyProperty MaxDropDownHeightProperty = DependencyProperty.Register( "MaxDropDownHeight", typeof( object ), typeof( GroupNavigationControl ) );
  }

  public class GroupNavigationControlItem : DependencyObject
  {
    public static readonly DependencyProperty GroupProperty = DependencyProperty.Register( "Group", typeof( object ), typeof( GroupNavigationControlItem ) );
  }

  public class HeadersFootersEditorControl : DependencyObject
  {
    public static readonly DependencyProperty CancelButtonContentProperty = DependencyProperty.Register( "CancelButtonContent", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty ColumnManagerRowLabelProperty = DependencyProperty.Register( "ColumnManagerRowLabel", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty ConfigStatsButtonContentProperty = DependencyProperty.Register( "ConfigStatsButtonContent", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty CustomRowLabelProperty = DependencyProperty.Register( "CustomRowLabel", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty DetailFootersSectionTextProperty = DependencyProperty.Register( "DetailFootersSectionText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty DetailHeadersSectionTextProperty = DependencyProperty.Register( "DetailHeadersSectionText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty DetailSubHeaderTextProperty = DependencyProperty.Register( "DetailSubHeaderText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty FilterRowLabelProperty = DependencyProperty.Register( "FilterRowLabel", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty FixedFootersSectionTextProperty = DependencyProperty.Register( "FixedFootersSectionText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty FixedHeadersSectionTextProperty = DependencyProperty.Register( "FixedHeadersSectionText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty GridFootersSectionTextProperty = DependencyProperty.Register( "GridFootersSectionText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty GridHeadersSectionTextProperty = DependencyProperty.Register( "GridHeadersSectionText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty GridSubHeaderTextProperty = DependencyProperty.Register( "GridSubHeaderText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty GroupByRowLabelProperty = DependencyProperty.Register( "GroupByRowLabel", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty GroupFootersSectionTextProperty = DependencyProperty.Register( "GroupFootersSectionText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty GroupHeaderRowLabelProperty = DependencyProperty.Register( "GroupHeaderRowLabel", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty GroupHeadersSectionTextProperty = DependencyProperty.Register( "GroupHeadersSectionText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty GroupSubHeaderTextProperty = DependencyProperty.Register( "GroupSubHeaderText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register( "HeaderText", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty HierarchicalGroupByRowLabelProperty = DependencyProperty.Register( "HierarchicalGroupByRowLabel", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty InsertionRowLabelProperty = DependencyProperty.Register( "InsertionRowLabel", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register( "ItemContainerStyle", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty MergedColumnManagerRowLabelProperty = DependencyProperty.Register( "MergedColumnManagerRowLabel", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty OkButtonContentProperty = DependencyProperty.Register( "OkButtonContent", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty StatRowLabelProperty = DependencyProperty.Register( "StatRowLabel", typeof( object ), typeof( HeadersFootersEditorControl ) );
    public static readonly DependencyProperty VisibleWhenCollapsedTextProperty = DependencyProperty.Register( "VisibleWhenCollapsedText", typeof( object ), typeof( HeadersFootersEditorControl ) );
  }

  public class HierarchicalGroupByControl : DependencyObject
  {
    public static readonly DependencyProperty AllowGroupingModificationProperty = DependencyProperty.Register( "AllowGroupingModification", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register( "AllowSort", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty ConnectionLineAlignmentProperty = DependencyProperty.Register( "ConnectionLineAlignment", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty ConnectionLineOffsetProperty = DependencyProperty.Register( "ConnectionLineOffset", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty ConnectionLinePenProperty = DependencyProperty.Register( "ConnectionLinePen", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty NoGroupContentProperty = DependencyProperty.Register( "NoGroupContent", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty StairHeightProperty = DependencyProperty.Register( "StairHeight", typeof( object ), typeof( HierarchicalGroupByControl ) );
    public static readonly DependencyProperty StairSpacingProperty = DependencyProperty.Register( "StairSpacing", typeof( object ), typeof( HierarchicalGroupByControl ) );
  }

  public class HierarchicalGroupByControlNode : DependencyObject
  {
    public static readonly DependencyProperty AllowGroupingModificationProperty = DependencyProperty.Register( "AllowGroupingModification", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty AllowSortProperty = DependencyProperty.Register( "AllowSort", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty ConnectionLineAlignmentProperty = DependencyProperty.Register( "ConnectionLineAlignment", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty ConnectionLineOffsetProperty = DependencyProperty.Register( "ConnectionLineOffset", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty ConnectionLinePenProperty = DependencyProperty.Register( "ConnectionLinePen", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty NoGroupContentProperty = DependencyProperty.Register( "NoGroupContent", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty StairHeightProperty = DependencyProperty.Register( "StairHeight", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty StairSpacingProperty = DependencyProperty.Register( "StairSpacing", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register( "Title", typeof( object ), typeof( HierarchicalGroupByControlNode ) );
  }

  public class HierarchicalGroupByItem : DependencyObject
  {
    public static readonly DependencyProperty IsBeingDraggedProperty = DependencyProperty.Register( "IsBeingDragged", typeof( object ), typeof( HierarchicalGroupByItem ) );
  }

  public class InsertionRow : DependencyObject
  {
    public static readonly DependencyProperty InsertionModeProperty = DependencyProperty.Register( "InsertionMode", typeof( object ), typeof( InsertionRow ) );
  }

  /// <summary>
  /// The Xceed DataGridControl derives from the WPF ItemsControl in System.Windows.Controls. Inside
  /// this namespace, the simple name ItemsControl binds to this DependocyObject before any type
  /// brought in by a using directive, so a type here that names ItemsControl as its base gets no
  /// item generation, panel or template.
  /// </summary>
  public class ItemsControl : DependencyObject
  {
    public static readonly DependencyProperty GroupStyleSelectorProperty = DependencyProperty.Register( "GroupStyleSelector", typeof( object ), typeof( ItemsControl ) );
    /// <summary>
    /// In WPF, IsGrouping is read-only and follows the group descriptions of the items; here it is
    /// writable and never updated.
    /// </summary>
    public static readonly DependencyProperty IsGroupingProperty = DependencyProperty.Register( "IsGrouping", typeof( object ), typeof( ItemsControl ) );
    public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register( "ItemsPanel", typeof( object ), typeof( ItemsControl ) );
    /// <summary>
    /// DataGridControl's ItemsSource reads and writes through this registration, whose owner is
    /// this class and not the WPF ItemsControl, so no WPF item generation sees the source.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register( "ItemsSource", typeof( object ), typeof( ItemsControl ) );
  }

  public class KeyActivationGesture : DependencyObject { }

  public class LevelGroupConfigurationSelector : DependencyObject { }

  public class LevelGroupConfigurationSelectorItem : DependencyObject { }

  public class MergedColumn : ColumnBase
  {
    public static readonly DependencyProperty ChildColumnNamesProperty = DependencyProperty.Register( "ChildColumnNames", typeof( object ), typeof( MergedColumn ) );
  }

  public class MergedColumnEditorControl : DependencyObject
  {
    public static readonly DependencyProperty AddButtonToolTipProperty = DependencyProperty.Register( "AddButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty CanAddMergedColumnsProperty = DependencyProperty.Register( "CanAddMergedColumns", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty CanRemoveMergedColumnsProperty = DependencyProperty.Register( "CanRemoveMergedColumns", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty CanRenameMergedColumnsProperty = DependencyProperty.Register( "CanRenameMergedColumns", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty CancelButtonContentProperty = DependencyProperty.Register( "CancelButtonContent", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty DeleteButtonToolTipProperty = DependencyProperty.Register( "DeleteButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty MoveDownButtonToolTipProperty = DependencyProperty.Register( "MoveDownButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty MoveUpButtonToolTipProperty = DependencyProperty.Register( "MoveUpButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty OkButtonContentProperty = DependencyProperty.Register( "OkButtonContent", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty RemoveMergedColumnsPopupTextProperty = DependencyProperty.Register( "RemoveMergedColumnsPopupText", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty RenameButtonToolTipProperty = DependencyProperty.Register( "RenameButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register( "SearchText", typeof( object ), typeof( MergedColumnEditorControl ) );
    public static readonly DependencyProperty VisibleButtonToolTipProperty = DependencyProperty.Register( "VisibleButtonToolTip", typeof( object ), typeof( MergedColumnEditorControl ) );
  }

  public class MergedColumnEditorControlBase : DependencyObject
  {
    public static readonly DependencyProperty MergedHeadersProperty = DependencyProperty.Register( "MergedHeaders", typeof( object ), typeof( MergedColumnEditorControlBase ) );
  }

  public class MergedColumnEditorDataGridControl : DependencyObject
  {
    public static readonly DependencyProperty ColumnTitleProperty = DependencyProperty.Register( "ColumnTitle", typeof( object ), typeof( MergedColumnEditorDataGridControl ) );
    public static readonly DependencyProperty MergedColumnTitlesProperty = DependencyProperty.Register( "MergedColumnTitles", typeof( object ), typeof( MergedColumnEditorDataGridControl ) );
  }

  public class MergedColumnManagerRow : DependencyObject
  {
    public static readonly DependencyProperty LevelProperty = DependencyProperty.Register( "Level", typeof( object ), typeof( MergedColumnManagerRow ) );
  }

  public class MergedHeader : DependencyObject { }

  public class MultimodalResultConverter : System.ComponentModel.TypeConverter { }

  public class PassiveLayoutDecorator : DependencyObject
  {
    public static readonly DependencyProperty AxisProperty = DependencyProperty.Register( "Axis", typeof( object ), typeof( PassiveLayoutDecorator ) );
  }

  public class PropertyDetailDescription : DependencyObject { }

  /// <summary>
  /// The Xceed Row is an abstract Control that hosts its cells; here it can be created directly and
  /// only stores values.
  /// </summary>
  public class Row : DependencyObject
  {
    public static readonly DependencyProperty CellErrorStyleProperty = DependencyProperty.Register( "CellErrorStyle", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty CellsProperty = DependencyProperty.Register( "Cells", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty EditTriggersProperty = DependencyProperty.Register( "EditTriggers", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register( "HasValidationError", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty InactiveSelectionBackgroundProperty = DependencyProperty.Register( "InactiveSelectionBackground", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty InactiveSelectionForegroundProperty = DependencyProperty.Register( "InactiveSelectionForeground", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty IsBeingEditedProperty = DependencyProperty.Register( "IsBeingEdited", typeof( object ), typeof( Row ) );
    /// <summary>
    /// IsBeingEdited, IsCurrent and IsDirty are set by the Xceed grid and read-only there; here
    /// they are writable, and nothing sets them.
    /// </summary>
    public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register( "IsCurrent", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty IsDirtyProperty = DependencyProperty.Register( "IsDirty", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register( "IsSelected", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty IsValidationErrorRestrictiveProperty = DependencyProperty.Register( "IsValidationErrorRestrictive", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty NavigationBehaviorProperty = DependencyProperty.Register( "NavigationBehavior", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty ParentForegroundProperty = DependencyProperty.Register( "ParentForeground", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty SelectionBackgroundProperty = DependencyProperty.Register( "SelectionBackground", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty SelectionForegroundProperty = DependencyProperty.Register( "SelectionForeground", typeof( object ), typeof( Row ) );
    public static readonly DependencyProperty ValidationErrorProperty = DependencyProperty.Register( "ValidationError", typeof( object ), typeof( Row ) );
  }

  public class RowGroupHeaderControl : DependencyObject
  {
    public static readonly DependencyProperty RowBackgroundProperty = DependencyProperty.Register( "RowBackground", typeof( object ), typeof( RowGroupHeaderControl ) );
    public static readonly DependencyProperty RowForegroundProperty = DependencyProperty.Register( "RowForeground", typeof( object ), typeof( RowGroupHeaderControl ) );
    public static readonly DependencyProperty ShowGroupLabelProperty = DependencyProperty.Register( "ShowGroupLabel", typeof( object ), typeof( RowGroupHeaderControl ) );
  }

  public class RowSelector : DependencyObject
  {
    public static readonly DependencyProperty ContainerRectProperty = DependencyProperty.Register( "ContainerRect", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty HasValidationErrorProperty = DependencyProperty.Register( "HasValidationError", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty IsBeingEditedProperty = DependencyProperty.Register( "IsBeingEdited", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register( "IsCurrent", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register( "IsPressed", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty ItemIndexProperty = DependencyProperty.Register( "ItemIndex", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( RowSelector ) );
    public static readonly DependencyProperty RowTypeProperty = DependencyProperty.Register( "RowType", typeof( object ), typeof( RowSelector ) );
  }

  public class RowSelectorPane : DependencyObject
  {
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( RowSelectorPane ) );
  }

  public class SearchControl : DependencyObject
  {
    public static readonly DependencyProperty HasSearchTextProperty = DependencyProperty.Register( "HasSearchText", typeof( object ), typeof( SearchControl ) );
    public static readonly DependencyProperty IsNextSearchEndedProperty = DependencyProperty.Register( "IsNextSearchEnded", typeof( object ), typeof( SearchControl ) );
    public static readonly DependencyProperty IsPreviousSearchEndedProperty = DependencyProperty.Register( "IsPreviousSearchEnded", typeof( object ), typeof( SearchControl ) );
    public static readonly DependencyProperty IsSearchingProperty = DependencyProperty.Register( "IsSearching", typeof( object ), typeof( SearchControl ) );
    public static readonly DependencyProperty SearchStartDelayProperty = DependencyProperty.Register( "SearchStartDelay", typeof( object ), typeof( SearchControl ) );
    public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register( "Watermark", typeof( object ), typeof( SearchControl ) );
    public static readonly DependencyProperty WatermarkWhenNotFocusedProperty = DependencyProperty.Register( "WatermarkWhenNotFocused", typeof( object ), typeof( SearchControl ) );
  }

  public class SelectionCellRange : DependencyObject { }

  public class SelectionRange : DependencyObject { }

  public class SourceDataConverter : System.ComponentModel.TypeConverter { }

  public class SpannedCell : DependencyObject
  {
    public static readonly DependencyProperty CellContainerStyleProperty = DependencyProperty.Register( "CellContainerStyle", typeof( object ), typeof( SpannedCell ) );
    public static readonly DependencyProperty RowContainerStyleProperty = DependencyProperty.Register( "RowContainerStyle", typeof( object ), typeof( SpannedCell ) );
  }

  public class SpannedCellConfiguration : DependencyObject { }

  public class SpannedCellFragment : DependencyObject { }

  public class StatCell : DependencyObject
  {
    public static readonly DependencyProperty IsContentBindingAliveProperty = DependencyProperty.Register( "IsContentBindingAlive", typeof( object ), typeof( StatCell ) );
    public static readonly DependencyProperty LabelPlacementProperty = DependencyProperty.Register( "LabelPlacement", typeof( object ), typeof( StatCell ) );
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register( "Label", typeof( object ), typeof( StatCell ) );
    public static readonly DependencyProperty LabelSpacingProperty = DependencyProperty.Register( "LabelSpacing", typeof( object ), typeof( StatCell ) );
    public static readonly DependencyProperty ResultConverterCultureProperty = DependencyProperty.Register( "ResultConverterCulture", typeof( object ), typeof( StatCell ) );
    public static readonly DependencyProperty ResultConverterParameterProperty = DependencyProperty.Register( "ResultConverterParameter", typeof( object ), typeof( StatCell ) );
    public static readonly DependencyProperty ResultConverterProperty = DependencyProperty.Register( "ResultConverter", typeof( object ), typeof( StatCell ) );
    public static readonly DependencyProperty ResultPropertyNameProperty = DependencyProperty.Register( "ResultPropertyName", typeof( object ), typeof( StatCell ) );
  }

  public class StatGroupHeaderControl : DependencyObject
  {
    public static readonly DependencyProperty AutoCreateCellsProperty = DependencyProperty.Register( "AutoCreateCells", typeof( object ), typeof( StatGroupHeaderControl ) );
  }

  public class StatResultConverter : System.ComponentModel.TypeConverter { }

  public class StatRow : DependencyObject
  {
    public static readonly DependencyProperty AutoCreateCellsProperty = DependencyProperty.Register( "AutoCreateCells", typeof( object ), typeof( StatRow ) );
  }

  public class StatsEditorControl : DependencyObject
  {
    public static readonly DependencyProperty CancelButtonContentProperty = DependencyProperty.Register( "CancelButtonContent", typeof( object ), typeof( StatsEditorControl ) );
    public static readonly DependencyProperty ColumnsSectionTextProperty = DependencyProperty.Register( "ColumnsSectionText", typeof( object ), typeof( StatsEditorControl ) );
    public static readonly DependencyProperty DisplayColumnTextProperty = DependencyProperty.Register( "DisplayColumnText", typeof( object ), typeof( StatsEditorControl ) );
    public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register( "HeaderText", typeof( object ), typeof( StatsEditorControl ) );
    public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register( "ItemContainerStyle", typeof( object ), typeof( StatsEditorControl ) );
    public static readonly DependencyProperty LabelPlacementTextProperty = DependencyProperty.Register( "LabelPlacementText", typeof( object ), typeof( StatsEditorControl ) );
    public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register( "LabelText", typeof( object ), typeof( StatsEditorControl ) );
    public static readonly DependencyProperty OkButtonContentProperty = DependencyProperty.Register( "OkButtonContent", typeof( object ), typeof( StatsEditorControl ) );
    public static readonly DependencyProperty SettingsSectionTextProperty = DependencyProperty.Register( "SettingsSectionText", typeof( object ), typeof( StatsEditorControl ) );
    public static readonly DependencyProperty SourceColumnTextProperty = DependencyProperty.Register( "SourceColumnText", typeof( object ), typeof( StatsEditorControl ) );
    public static readonly DependencyProperty StatisticTextProperty = DependencyProperty.Register( "StatisticText", typeof( object ), typeof( StatsEditorControl ) );
  }

  public class StringFormatConverter : System.ComponentModel.TypeConverter { }

  public class TypeToVisibilityConverter : System.ComponentModel.TypeConverter { }

  public class UnboundColumn : ColumnBase
  {
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( UnboundColumn ) );
  }

  public class ViewConverter : System.ComponentModel.TypeConverter { }

  public class VirtualizingStackPanel : DependencyObject
  {
    public static readonly DependencyProperty ContentBorderBrushProperty = DependencyProperty.Register( "ContentBorderBrush", typeof( object ), typeof( VirtualizingStackPanel ) );
    public static readonly DependencyProperty ContentBorderThicknessProperty = DependencyProperty.Register( "ContentBorderThickness", typeof( object ), typeof( VirtualizingStackPanel ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( VirtualizingStackPanel ) );
    public static readonly DependencyProperty StableScrollingEnabledProperty = DependencyProperty.Register( "StableScrollingEnabled", typeof( object ), typeof( VirtualizingStackPanel ) );
    public static readonly DependencyProperty StableScrollingProportionProperty = DependencyProperty.Register( "StableScrollingProportion", typeof( object ), typeof( VirtualizingStackPanel ) );
  }
}

namespace Xceed.Wpf.DataGrid.Converters
{
  public class ThicknessConverter : System.ComponentModel.TypeConverter { }
}

namespace Xceed.Wpf.DataGrid.FilterCriteria
{
  public class FilterCriterion : DependencyObject { }

  public class AndFilterCriterion : FilterCriterion { }

  public class NotFilterCriterion : FilterCriterion { }

  public class OrFilterCriterion : FilterCriterion { }

  public class RelationalFilterCriterion : FilterCriterion { }
}

namespace Xceed.Wpf.DataGrid.Print
{
  public class PrintTableView : PrintViewBase
  {
    public static readonly DependencyProperty CanSpanHorizontallyProperty = DependencyProperty.Register( "CanSpanHorizontally", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty DetailIndicatorWidthProperty = DependencyProperty.Register( "DetailIndicatorWidth", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty FixedColumnCountProperty = DependencyProperty.Register( "FixedColumnCount", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty FixedColumnSplitterStyleProperty = DependencyProperty.Register( "FixedColumnSplitterStyle", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty FixedColumnSplitterWidthProperty = DependencyProperty.Register( "FixedColumnSplitterWidth", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty GroupLevelIndicatorWidthProperty = DependencyProperty.Register( "GroupLevelIndicatorWidth", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty HorizontalGridLineBrushProperty = DependencyProperty.Register( "HorizontalGridLineBrush", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty HorizontalGridLineThicknessProperty = DependencyProperty.Register( "HorizontalGridLineThickness", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty IsAlternatingRowStyleEnabledProperty = DependencyProperty.Register( "IsAlternatingRowStyleEnabled", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty ShowFixedColumnSplitterProperty = DependencyProperty.Register( "ShowFixedColumnSplitter", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty VerticalGridLineBrushProperty = DependencyProperty.Register( "VerticalGridLineBrush", typeof( object ), typeof( PrintTableView ) );
    public static readonly DependencyProperty VerticalGridLineThicknessProperty = DependencyProperty.Register( "VerticalGridLineThickness", typeof( object ), typeof( PrintTableView ) );
  }

  public class PrintViewBase : ViewBase
  {
    public static readonly DependencyProperty CurrentPageNumberProperty = DependencyProperty.Register( "CurrentPageNumber", typeof( object ), typeof( PrintViewBase ) );
    public static readonly DependencyProperty IsPrintingFirstPageProperty = DependencyProperty.Register( "IsPrintingFirstPage", typeof( object ), typeof( PrintViewBase ) );
    public static readonly DependencyProperty IsPrintingLastPageProperty = DependencyProperty.Register( "IsPrintingLastPage", typeof( object ), typeof( PrintViewBase ) );
    public static readonly DependencyProperty PageFootersProperty = DependencyProperty.Register( "PageFooters", typeof( object ), typeof( PrintViewBase ) );
    public static readonly DependencyProperty PageHeadersProperty = DependencyProperty.Register( "PageHeaders", typeof( object ), typeof( PrintViewBase ) );
    public static readonly DependencyProperty PagePrintOrderProperty = DependencyProperty.Register( "PagePrintOrder", typeof( object ), typeof( PrintViewBase ) );
    public static readonly DependencyProperty PageStyleProperty = DependencyProperty.Register( "PageStyle", typeof( object ), typeof( PrintViewBase ) );
    public static readonly DependencyProperty ProgressWindowContentTemplateProperty = DependencyProperty.Register( "ProgressWindowContentTemplate", typeof( object ), typeof( PrintViewBase ) );
    public static readonly DependencyProperty ProgressWindowDescriptionProperty = DependencyProperty.Register( "ProgressWindowDescription", typeof( object ), typeof( PrintViewBase ) );
    public static readonly DependencyProperty ProgressWindowStyleProperty = DependencyProperty.Register( "ProgressWindowStyle", typeof( object ), typeof( PrintViewBase ) );
    public static readonly DependencyProperty ProgressWindowTitleProperty = DependencyProperty.Register( "ProgressWindowTitle", typeof( object ), typeof( PrintViewBase ) );
  }

  public class PrintVirtualizingStackPanel : DependencyObject { }
}

namespace Xceed.Wpf.DataGrid.Stats
{
  public class CountFunction : StatFunction { }

  public class ModeFunction : StatFunction { }

  public class StandardDeviationFunction : StatFunction { }

  public partial class StatCellConfiguration
  {
    public static readonly DependencyProperty ExportFieldNameProperty = DependencyProperty.Register( "ExportFieldName", typeof( object ), typeof( StatCellConfiguration ) );
    public static readonly DependencyProperty LabelPlacementProperty = DependencyProperty.Register( "LabelPlacement", typeof( object ), typeof( StatCellConfiguration ) );
    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register( "Label", typeof( object ), typeof( StatCellConfiguration ) );
    public static readonly DependencyProperty ResultPropertyNameProperty = DependencyProperty.Register( "ResultPropertyName", typeof( object ), typeof( StatCellConfiguration ) );
    public static readonly DependencyProperty StringFormatCultureProperty = DependencyProperty.Register( "StringFormatCulture", typeof( object ), typeof( StatCellConfiguration ) );
    public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register( "StringFormat", typeof( object ), typeof( StatCellConfiguration ) );
  }

  public class VarianceFunction : StatFunction { }
}

namespace Xceed.Wpf.DataGrid.Views
{
  public class CardView : UIViewBase
  {
    public static readonly DependencyProperty AllowCardResizeProperty = DependencyProperty.Register( "AllowCardResize", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardResizeNorthSouthCursorProperty = DependencyProperty.Register( "CardResizeNorthSouthCursor", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardResizeWestEastCursorProperty = DependencyProperty.Register( "CardResizeWestEastCursor", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardTitleBackgroundProperty = DependencyProperty.Register( "CardTitleBackground", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardTitleForegroundProperty = DependencyProperty.Register( "CardTitleForeground", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardTitleTemplateProperty = DependencyProperty.Register( "CardTitleTemplate", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty CardWidthProperty = DependencyProperty.Register( "CardWidth", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty FilterCardTitleTemplateProperty = DependencyProperty.Register( "FilterCardTitleTemplate", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty HideEmptyCellsProperty = DependencyProperty.Register( "HideEmptyCells", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty InsertionCardTitleTemplateProperty = DependencyProperty.Register( "InsertionCardTitleTemplate", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty SeparatorLinePenProperty = DependencyProperty.Register( "SeparatorLinePen", typeof( object ), typeof( CardView ) );
    public static readonly DependencyProperty StatCardTitleTemplateProperty = DependencyProperty.Register( "StatCardTitleTemplate", typeof( object ), typeof( CardView ) );
  }

  public class CardViewItemsHost : DependencyObject
  {
    public static readonly DependencyProperty AllowCardResizeProperty = DependencyProperty.Register( "AllowCardResize", typeof( object ), typeof( CardViewItemsHost ) );
    public static readonly DependencyProperty FixedSizeProperty = DependencyProperty.Register( "FixedSize", typeof( object ), typeof( CardViewItemsHost ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( CardViewItemsHost ) );
    public static readonly DependencyProperty SeparatorLinePenProperty = DependencyProperty.Register( "SeparatorLinePen", typeof( object ), typeof( CardViewItemsHost ) );
  }

  public class DataGridVirtualizingPanel : DependencyObject
  {
    public static readonly DependencyProperty ItemIndexProperty = DependencyProperty.Register( "ItemIndex", typeof( object ), typeof( DataGridVirtualizingPanel ) );
  }

  public class FixedCellPanel : DependencyObject
  {
    public static readonly DependencyProperty ColumnStretchMinWidthProperty = DependencyProperty.Register( "ColumnStretchMinWidth", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty ColumnStretchModeProperty = DependencyProperty.Register( "ColumnStretchMode", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty FixedCellCountProperty = DependencyProperty.Register( "FixedCellCount", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty FixedColumnDropMarkPenProperty = DependencyProperty.Register( "FixedColumnDropMarkPen", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty ShowSplitterProperty = DependencyProperty.Register( "ShowSplitter", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty SplitterStyleProperty = DependencyProperty.Register( "SplitterStyle", typeof( object ), typeof( FixedCellPanel ) );
    public static readonly DependencyProperty SplitterWidthProperty = DependencyProperty.Register( "SplitterWidth", typeof( object ), typeof( FixedCellPanel ) );
  }

  public class LabeledCellPanel : DependencyObject
  {
    public static readonly DependencyProperty HasLabelProperty = DependencyProperty.Register( "HasLabel", typeof( object ), typeof( LabeledCellPanel ) );
    public static readonly DependencyProperty LabelPlacementProperty = DependencyProperty.Register( "LabelPlacement", typeof( object ), typeof( LabeledCellPanel ) );
    public static readonly DependencyProperty LabelSpacingProperty = DependencyProperty.Register( "LabelSpacing", typeof( object ), typeof( LabeledCellPanel ) );
  }

  public class MultiSurfaceViewBase : UIViewBase
  {
    public static readonly DependencyProperty CoercedSurfaceConfigurationProperty = DependencyProperty.Register( "CoercedSurfaceConfiguration", typeof( object ), typeof( MultiSurfaceViewBase ) );
    public static readonly DependencyProperty SurfaceConfigurationContextProperty = DependencyProperty.Register( "SurfaceConfigurationContext", typeof( object ), typeof( MultiSurfaceViewBase ) );
  }

  public class StaircasePanel : DependencyObject
  {
    public static readonly DependencyProperty ConnectionLineAlignmentProperty = DependencyProperty.Register( "ConnectionLineAlignment", typeof( object ), typeof( StaircasePanel ) );
    public static readonly DependencyProperty ConnectionLineOffsetProperty = DependencyProperty.Register( "ConnectionLineOffset", typeof( object ), typeof( StaircasePanel ) );
    public static readonly DependencyProperty ConnectionLinePenProperty = DependencyProperty.Register( "ConnectionLinePen", typeof( object ), typeof( StaircasePanel ) );
    public static readonly DependencyProperty StairHeightProperty = DependencyProperty.Register( "StairHeight", typeof( object ), typeof( StaircasePanel ) );
    public static readonly DependencyProperty StairSpacingProperty = DependencyProperty.Register( "StairSpacing", typeof( object ), typeof( StaircasePanel ) );
  }

  public class SynchronizedScrollViewer : DependencyObject { }

  public class TableView : UIViewBase
  {
    public static readonly DependencyProperty AllowCellSpanningProperty = DependencyProperty.Register( "AllowCellSpanning", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty AllowFixedColumnSplitterDragProperty = DependencyProperty.Register( "AllowFixedColumnSplitterDrag", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty AllowRowResizeProperty = DependencyProperty.Register( "AllowRowResize", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty AutoFillLastPageProperty = DependencyProperty.Register( "AutoFillLastPage", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty CanScrollHorizontallyProperty = DependencyProperty.Register( "CanScrollHorizontally", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty ClearSearchButtonGlyphProperty = DependencyProperty.Register( "ClearSearchButtonGlyph", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty CloseSearchButtonGlyphProperty = DependencyProperty.Register( "CloseSearchButtonGlyph", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty ColumnStretchMinWidthProperty = DependencyProperty.Register( "ColumnStretchMinWidth", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty ColumnStretchModeProperty = DependencyProperty.Register( "ColumnStretchMode", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty ColumnVirtualizationModeProperty = DependencyProperty.Register( "ColumnVirtualizationMode", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty DetailIndicatorWidthProperty = DependencyProperty.Register( "DetailIndicatorWidth", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty FixedColumnCountProperty = DependencyProperty.Register( "FixedColumnCount", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty FixedColumnDropMarkPenProperty = DependencyProperty.Register( "FixedColumnDropMarkPen", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty FixedColumnSplitterDraggedCursorProperty = DependencyProperty.Register( "FixedColumnSplitterDraggedCursor", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty FixedColumnSplitterStyleProperty = DependencyProperty.Register( "FixedColumnSplitterStyle", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty FixedColumnSplitterWidthProperty = DependencyProperty.Register( "FixedColumnSplitterWidth", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty GroupLevelIndicatorWidthProperty = DependencyProperty.Register( "GroupLevelIndicatorWidth", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty HorizontalGridLineBrushProperty = DependencyProperty.Register( "HorizontalGridLineBrush", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty HorizontalGridLineThicknessProperty = DependencyProperty.Register( "HorizontalGridLineThickness", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty IsAlternatingRowStyleEnabledProperty = DependencyProperty.Register( "IsAlternatingRowStyleEnabled", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty IsNextSearchEndedPresenterGlyphProperty = DependencyProperty.Register( "IsNextSearchEndedPresenterGlyph", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty IsPreviousSearchEndedPresenterGlyphProperty = DependencyProperty.Register( "IsPreviousSearchEndedPresenterGlyph", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty IsSearchingPresenterGlyphProperty = DependencyProperty.Register( "IsSearchingPresenterGlyph", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty NextSearchButtonGlyphProperty = DependencyProperty.Register( "NextSearchButtonGlyph", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty PreviousSearchButtonGlyphProperty = DependencyProperty.Register( "PreviousSearchButtonGlyph", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty RemoveColumnStretchingOnResizeProperty = DependencyProperty.Register( "RemoveColumnStretchingOnResize", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty RowSelectorPaneWidthProperty = DependencyProperty.Register( "RowSelectorPaneWidth", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty RowSelectorResizeNorthSouthCursorProperty = DependencyProperty.Register( "RowSelectorResizeNorthSouthCursor", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty RowSelectorResizeWestEastCursorProperty = DependencyProperty.Register( "RowSelectorResizeWestEastCursor", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty ShowFixedColumnSplitterProperty = DependencyProperty.Register( "ShowFixedColumnSplitter", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty ShowRowSelectorPaneProperty = DependencyProperty.Register( "ShowRowSelectorPane", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty VerticalGridLineBrushProperty = DependencyProperty.Register( "VerticalGridLineBrush", typeof( object ), typeof( TableView ) );
    public static readonly DependencyProperty VerticalGridLineThicknessProperty = DependencyProperty.Register( "VerticalGridLineThickness", typeof( object ), typeof( TableView ) );
  }

  public class TableViewItemsHost : DependencyObject { }

  public class TableViewScrollViewer : DependencyObject
  {
    public static readonly DependencyProperty HorizontalScrollBarVisibilityHintProperty = DependencyProperty.Register( "HorizontalScrollBarVisibilityHint", typeof( object ), typeof( TableViewScrollViewer ) );
    public static readonly DependencyProperty RowSelectorPaneWidthProperty = DependencyProperty.Register( "RowSelectorPaneWidth", typeof( object ), typeof( TableViewScrollViewer ) );
    public static readonly DependencyProperty ShowRowSelectorPaneProperty = DependencyProperty.Register( "ShowRowSelectorPane", typeof( object ), typeof( TableViewScrollViewer ) );
  }

  public class TableflowView : TableView
  {
    public static readonly DependencyProperty AreFootersStickyProperty = DependencyProperty.Register( "AreFootersSticky", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty AreGroupFootersStickyProperty = DependencyProperty.Register( "AreGroupFootersSticky", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty AreGroupHeadersStickyProperty = DependencyProperty.Register( "AreGroupHeadersSticky", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty AreGroupsFlattenedProperty = DependencyProperty.Register( "AreGroupsFlattened", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty AreHeadersStickyProperty = DependencyProperty.Register( "AreHeadersSticky", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty AreParentRowsStickyProperty = DependencyProperty.Register( "AreParentRowsSticky", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty ContainerHeightProperty = DependencyProperty.Register( "ContainerHeight", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty IsAnimatedColumnReorderingEnabledProperty = DependencyProperty.Register( "IsAnimatedColumnReorderingEnabled", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty IsDeferredLoadingEnabledProperty = DependencyProperty.Register( "IsDeferredLoadingEnabled", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty RowFadeInAnimationDurationProperty = DependencyProperty.Register( "RowFadeInAnimationDuration", typeof( object ), typeof( TableflowView ) );
    public static readonly DependencyProperty ScrollingAnimationDurationProperty = DependencyProperty.Register( "ScrollingAnimationDuration", typeof( object ), typeof( TableflowView ) );
  }

  public class TreeGridflowView : TableflowView
  {
    public static readonly DependencyProperty AllowMultiContextCellSpanningProperty = DependencyProperty.Register( "AllowMultiContextCellSpanning", typeof( object ), typeof( TreeGridflowView ) );
  }

  public class UIViewBase : ViewBase
  {
    public static readonly DependencyProperty AddAdvancedFilterButtonGlyphProperty = DependencyProperty.Register( "AddAdvancedFilterButtonGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty AddAdvancedFilterButtonToolTipProperty = DependencyProperty.Register( "AddAdvancedFilterButtonToolTip", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty AdvancedFilterModeProperty = DependencyProperty.Register( "AdvancedFilterMode", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty AllowColumnChooserProperty = DependencyProperty.Register( "AllowColumnChooser", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty AutoFilterDropDownGlyphProperty = DependencyProperty.Register( "AutoFilterDropDownGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty BusyCursorProperty = DependencyProperty.Register( "BusyCursor", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty CannotDropDraggedElementCursorProperty = DependencyProperty.Register( "CannotDropDraggedElementCursor", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ClearAdvancedFilterButtonGlyphProperty = DependencyProperty.Register( "ClearAdvancedFilterButtonGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ClearAdvancedFilterButtonToolTipProperty = DependencyProperty.Register( "ClearAdvancedFilterButtonToolTip", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ClearAllAutoFilterButtonGlyphProperty = DependencyProperty.Register( "ClearAllAutoFilterButtonGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ClearAllAutoFilterButtonToolTipProperty = DependencyProperty.Register( "ClearAllAutoFilterButtonToolTip", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ClearFilterButtonGlyphProperty = DependencyProperty.Register( "ClearFilterButtonGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ColumnChooserSortOrderProperty = DependencyProperty.Register( "ColumnChooserSortOrder", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ColumnResizeWestEastCursorProperty = DependencyProperty.Register( "ColumnResizeWestEastCursor", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ConnectionStateCommittingGlyphProperty = DependencyProperty.Register( "ConnectionStateCommittingGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ConnectionStateErrorGlyphProperty = DependencyProperty.Register( "ConnectionStateErrorGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ConnectionStateLoadingGlyphProperty = DependencyProperty.Register( "ConnectionStateLoadingGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty CurrentItemGlyphProperty = DependencyProperty.Register( "CurrentItemGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty DefaultDropMarkOrientationProperty = DependencyProperty.Register( "DefaultDropMarkOrientation", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty DefaultDropMarkPenProperty = DependencyProperty.Register( "DefaultDropMarkPen", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty DropMarkOrientationProperty = DependencyProperty.Register( "DropMarkOrientation", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty DropMarkPenProperty = DependencyProperty.Register( "DropMarkPen", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty EditingRowGlyphProperty = DependencyProperty.Register( "EditingRowGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty InsertionRowGlyphProperty = DependencyProperty.Register( "InsertionRowGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty IsConnectionStateGlyphEnabledProperty = DependencyProperty.Register( "IsConnectionStateGlyphEnabled", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty RemovingGroupCursorProperty = DependencyProperty.Register( "RemovingGroupCursor", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ScrollTipContentTemplateProperty = DependencyProperty.Register( "ScrollTipContentTemplate", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ScrollTipContentTemplateSelectorProperty = DependencyProperty.Register( "ScrollTipContentTemplateSelector", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty SelectAllAutoFilterButtonGlyphProperty = DependencyProperty.Register( "SelectAllAutoFilterButtonGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty SelectAllAutoFilterButtonToolTipProperty = DependencyProperty.Register( "SelectAllAutoFilterButtonToolTip", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ShowScrollTipProperty = DependencyProperty.Register( "ShowScrollTip", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty UpdateAdvancedFilterButtonGlyphProperty = DependencyProperty.Register( "UpdateAdvancedFilterButtonGlyph", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty UpdateAdvancedFilterButtonToolTipProperty = DependencyProperty.Register( "UpdateAdvancedFilterButtonToolTip", typeof( object ), typeof( UIViewBase ) );
    public static readonly DependencyProperty ValidationErrorGlyphProperty = DependencyProperty.Register( "ValidationErrorGlyph", typeof( object ), typeof( UIViewBase ) );
  }

  public partial class ViewBase : DependencyObject
  {
    public static readonly DependencyProperty AscendingSortGlyphProperty = DependencyProperty.Register( "AscendingSortGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty AutoFilterGlyphProperty = DependencyProperty.Register( "AutoFilterGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty CollapseGroupGlyphProperty = DependencyProperty.Register( "CollapseGroupGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty DescendingSortGlyphProperty = DependencyProperty.Register( "DescendingSortGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty ExpandGroupGlyphProperty = DependencyProperty.Register( "ExpandGroupGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty FilterRowGlyphProperty = DependencyProperty.Register( "FilterRowGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty FixedFootersProperty = DependencyProperty.Register( "FixedFooters", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty FixedHeadersProperty = DependencyProperty.Register( "FixedHeaders", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty FootersProperty = DependencyProperty.Register( "Footers", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty HeadersProperty = DependencyProperty.Register( "Headers", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty IsLastItemProperty = DependencyProperty.Register( "IsLastItem", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty ShowSortIndexProperty = DependencyProperty.Register( "ShowSortIndex", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty SortIndexGlyphProperty = DependencyProperty.Register( "SortIndexGlyph", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty ThemeProperty = DependencyProperty.Register( "Theme", typeof( object ), typeof( ViewBase ) );
    public static readonly DependencyProperty UseDefaultHeadersFootersProperty = DependencyProperty.Register( "UseDefaultHeadersFooters", typeof( object ), typeof( ViewBase ) );
  }

  public class VirtualizingCardPanel : DependencyObject
  {
    public static readonly DependencyProperty AllowCardResizeProperty = DependencyProperty.Register( "AllowCardResize", typeof( object ), typeof( VirtualizingCardPanel ) );
    public static readonly DependencyProperty FixedSizeProperty = DependencyProperty.Register( "FixedSize", typeof( object ), typeof( VirtualizingCardPanel ) );
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register( "Orientation", typeof( object ), typeof( VirtualizingCardPanel ) );
    public static readonly DependencyProperty SeparatorLinePenProperty = DependencyProperty.Register( "SeparatorLinePen", typeof( object ), typeof( VirtualizingCardPanel ) );
  }
}

namespace Xceed.Wpf.DataGrid.Views.Surfaces
{
  public class CompleteSurfaceConfiguration : SurfaceConfiguration
  {
    public static readonly DependencyProperty DataRegionConfigurationProperty = DependencyProperty.Register( "DataRegionConfiguration", typeof( object ), typeof( CompleteSurfaceConfiguration ) );
    public static readonly DependencyProperty ImageRegionConfigurationProperty = DependencyProperty.Register( "ImageRegionConfiguration", typeof( object ), typeof( CompleteSurfaceConfiguration ) );
    public static readonly DependencyProperty TitleRegionConfigurationProperty = DependencyProperty.Register( "TitleRegionConfiguration", typeof( object ), typeof( CompleteSurfaceConfiguration ) );
  }

  public class DataSurfaceConfiguration : SurfaceConfiguration
  {
    public static readonly DependencyProperty DataRegionConfigurationProperty = DependencyProperty.Register( "DataRegionConfiguration", typeof( object ), typeof( DataSurfaceConfiguration ) );
  }

  public class ImageAndDataSurfaceConfiguration : SurfaceConfiguration
  {
    public static readonly DependencyProperty DataRegionConfigurationProperty = DependencyProperty.Register( "DataRegionConfiguration", typeof( object ), typeof( ImageAndDataSurfaceConfiguration ) );
    public static readonly DependencyProperty ImageRegionConfigurationProperty = DependencyProperty.Register( "ImageRegionConfiguration", typeof( object ), typeof( ImageAndDataSurfaceConfiguration ) );
  }

  public class ImageAndTitleSurfaceConfiguration : SurfaceConfiguration
  {
    public static readonly DependencyProperty ImageRegionConfigurationProperty = DependencyProperty.Register( "ImageRegionConfiguration", typeof( object ), typeof( ImageAndTitleSurfaceConfiguration ) );
    public static readonly DependencyProperty TitleRegionConfigurationProperty = DependencyProperty.Register( "TitleRegionConfiguration", typeof( object ), typeof( ImageAndTitleSurfaceConfiguration ) );
  }

  public class ImageSurfaceConfiguration : SurfaceConfiguration
  {
    public static readonly DependencyProperty ImageRegionConfigurationProperty = DependencyProperty.Register( "ImageRegionConfiguration", typeof( object ), typeof( ImageSurfaceConfiguration ) );
  }

  public class RegionConfiguration : DependencyObject
  {
    public static readonly DependencyProperty FieldNamesProperty = DependencyProperty.Register( "FieldNames", typeof( object ), typeof( RegionConfiguration ) );
    public static readonly DependencyProperty ImageStretchDirectionProperty = DependencyProperty.Register( "ImageStretchDirection", typeof( object ), typeof( RegionConfiguration ) );
    public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register( "ImageStretch", typeof( object ), typeof( RegionConfiguration ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( RegionConfiguration ) );
    public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register( "Template", typeof( object ), typeof( RegionConfiguration ) );
  }

  public class RegionPresenter : DependencyObject
  {
    public static readonly DependencyProperty ImageStretchDirectionProperty = DependencyProperty.Register( "ImageStretchDirection", typeof( object ), typeof( RegionPresenter ) );
    public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register( "ImageStretch", typeof( object ), typeof( RegionPresenter ) );
    public static readonly DependencyProperty IsCellsHostProperty = DependencyProperty.Register( "IsCellsHost", typeof( object ), typeof( RegionPresenter ) );
    public static readonly DependencyProperty IsDefaultRegionProperty = DependencyProperty.Register( "IsDefaultRegion", typeof( object ), typeof( RegionPresenter ) );
    public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register( "ReadOnly", typeof( object ), typeof( RegionPresenter ) );
  }

  public class SurfaceConfiguration : DependencyObject
  {
    public static readonly DependencyProperty AutoFillDefaultRegionProperty = DependencyProperty.Register( "AutoFillDefaultRegion", typeof( object ), typeof( SurfaceConfiguration ) );
  }

  public class TitleAndDataSurfaceConfiguration : SurfaceConfiguration
  {
    public static readonly DependencyProperty DataRegionConfigurationProperty = DependencyProperty.Register( "DataRegionConfiguration", typeof( object ), typeof( TitleAndDataSurfaceConfiguration ) );
    public static readonly DependencyProperty TitleRegionConfigurationProperty = DependencyProperty.Register( "TitleRegionConfiguration", typeof( object ), typeof( TitleAndDataSurfaceConfiguration ) );
  }

  public class TitleSurfaceConfiguration : SurfaceConfiguration
  {
    public static readonly DependencyProperty TitleRegionConfigurationProperty = DependencyProperty.Register( "TitleRegionConfiguration", typeof( object ), typeof( TitleSurfaceConfiguration ) );
  }
}

namespace Xceed.Utils.Wpf.Converters
{
  public class FlagsEnumConverter<T> : EnumConverter where T : struct
  {
    public FlagsEnumConverter()
      : base( typeof( T ) )
    {
    }
  }
}
