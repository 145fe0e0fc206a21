/*
 * STAND-IN for the maker's grid export base (Xceed.Wpf.DataGrid.Export): the Excel exporter base
 * with its export call (to a stream or a file, walking the grid's visible columns, groups, items and
 * stat functions through the hooks), its export hooks and options, the export context, and the
 * Excel formula converters registered per stat function and exporter type, with only the members
 * the workbook exporter and its callers use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using Xceed.Wpf.DataGrid.Stats;

namespace Xceed.Wpf.DataGrid.Export
{
  public class ExportContext
  {
    public int FieldIndex { get; set; }

    public int DetailLevel { get; set; }
  }

  /// <summary>
  /// A visible grid column as exported: the item property it shows and its header text (the
  /// column's Title, else its FieldName).
  /// </summary>
  public class ExportColumn
  {
    internal ExportColumn( ColumnBase column )
    {
      this.FieldName = column.GetValue( ColumnBase.FieldNameProperty ) as string;
      this.Title = Convert.ToString( column.GetValue( ColumnBase.TitleProperty ) ?? this.FieldName );
    }

    public string FieldName { get; }

    public string Title { get; }
  }

  /// <summary>
  /// Writes a stat function as an Excel function call over the given ranges, e.g. SUM(A2:A4,A7).
  /// </summary>
  public class ExcelFormulaConverter
  {
    public ExcelFormulaConverter( string excelFunctionName )
    {
      this.ExcelFunctionName = excelFunctionName;
    }

    public string ExcelFunctionName { get; }

    public virtual string GetFormula( StatFunction statFunction, string[] fieldRangeNames )
    {
      return this.ExcelFunctionName + "(" + string.Join( ",", fieldRangeNames ) + ")";
    }
  }

  public abstract class ExcelExporterBase
  {
    private static readonly Dictionary<Tuple<Type, Type>, ExcelFormulaConverter> s_converters = new Dictionary<Tuple<Type, Type>, ExcelFormulaConverter>();

    protected ExcelExporterBase( DataGridControl dataGridControl )
    {
      this.DataGridControl = dataGridControl;
    }

    public DataGridControl DataGridControl { get; }

    public bool ExportStatFunctionsAsFormulas { get; set; }

    public bool IncludeColumnHeaders { get; set; }

    public bool IsHeaderFixed { get; set; }

    public int FixedColumnCount { get; set; }

    public int DetailDepth { get; set; }

    public bool AlignDetailsWithParentColumns { get; set; }

    protected internal Stream BaseStream { get; set; }

    /// <summary>
    /// Exports the grid: StartExport, the header (StartHeader, then StartHeaderField per visible
    /// column) when IncludeColumnHeaders, the items of the grid's view (each group: StartGroup, its
    /// subgroups or items, its summary, EndGroup; each item: StartDataItem, StartDataItemField per
    /// visible column, EndDataItem), the summary of all items, and EndExport. A summary is
    /// StartSummary, StartSummaryField per stat function of the grid in the column of its first
    /// source property (-1 when no visible column shows it; the stand-in computes no stat value),
    /// and EndSummary; without stat functions there is none.
    /// </summary>
    public void Export( Stream stream )
    {
      var columns = this.DataGridControl.Columns.Where( column => !false.Equals( column.GetValue( ColumnBase.VisibleProperty ) ) )
        .Select( column => new ExportColumn( column ) ).ToList();
      var exportContext = new ExportContext();
      this.BaseStream = stream;
      this.StartExport( exportContext );
      if( this.IncludeColumnHeaders )
      {
        this.StartHeader( exportContext, columns );
        for( int i = 0; i < columns.Count; i++ )
        {
          exportContext.FieldIndex = i;
          this.StartHeaderField( exportContext, columns[ i ].Title );
        }
      }
      // The items as the grid's default view of its source shows them: filtered, sorted, grouped.
      ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView( this.DataGridControl.ItemsSource );
      if( view != null )
        this.ExportItems( exportContext, columns, view, view.Groups ?? (IEnumerable)view, 0 );
      this.ExportSummary( exportContext, columns );
      this.EndExport( exportContext );
      this.BaseStream = null;
    }

    public void Export( string fileName )
    {
      using( var stream = File.Create( fileName ) )
      {
        this.Export( stream );
      }
    }

    public static void RegisterExcelFormulaConverter( Type statFunctionType, Type exporterType, ExcelFormulaConverter converter )
    {
      s_converters[ Tuple.Create( statFunctionType, exporterType ) ] = converter;
    }

    protected virtual ExcelFormulaConverter GetExcelFormulaConverter( StatFunction statFunction, Type exporterType )
    {
      if( statFunction == null )
        return null;
      ExcelFormulaConverter converter;
      return s_converters.TryGetValue( Tuple.Create( statFunction.GetType(), exporterType ), out converter ) ? converter : null;
    }

    protected bool AlignDetailsWithParent( ExportContext exportContext )
    {
      return this.AlignDetailsWithParentColumns;
    }

    protected string GenerateGroupHeaderValue( ExportContext exportContext, CollectionViewGroup group,
      GroupLevelDescription groupLevelDescription, string fieldName, string title )
    {
      var header = title ?? groupLevelDescription?.Title?.ToString() ?? fieldName;
      return header + ": " + group?.Name;
    }

    private void ExportItems( ExportContext exportContext, List<ExportColumn> columns, ICollectionView view, IEnumerable items, int groupLevel )
    {
      foreach( object item in items )
      {
        var group = item as CollectionViewGroup;
        if( group != null )
        {
          // The group's field is the property of its level's group description; its title is the
          // title of the visible column showing that field, if any.
          string fieldName = ( view.GroupDescriptions[ groupLevel ] as PropertyGroupDescription )?.PropertyName;
          string title = columns.FirstOrDefault( column => column.FieldName == fieldName )?.Title;
          this.StartGroup( exportContext, group, null, fieldName, title );
          this.ExportItems( exportContext, columns, view, group.Items, groupLevel + 1 );
          this.ExportSummary( exportContext, columns );
          this.EndGroup( exportContext, group, title );
          continue;
        }

        this.StartDataItem( exportContext, item );
        var properties = TypeDescriptor.GetProperties( item );
        for( int i = 0; i < columns.Count; i++ )
        {
          exportContext.FieldIndex = i;
          this.StartDataItemField( exportContext, properties[ columns[ i ].FieldName ]?.GetValue( item ) );
        }
        this.EndDataItem( exportContext, item );
      }
    }

    private void ExportSummary( ExportContext exportContext, List<ExportColumn> columns )
    {
      var statFunctions = this.DataGridControl.StatFunctions;
      if( statFunctions.Count == 0 )
        return;

      this.StartSummary( exportContext, statFunctions );
      foreach( var statFunction in statFunctions )
      {
        string sourceName = statFunction.SourcePropertyName?.Split( ',' )[ 0 ];
        exportContext.FieldIndex = columns.FindIndex( column => column.FieldName == sourceName );
        this.StartSummaryField( exportContext, statFunction, null, null );
      }
      this.EndSummary( exportContext, statFunctions );
    }

    protected virtual void StartExport( ExportContext exportContext ) { }
    protected virtual void EndExport( ExportContext exportContext ) { }
    protected virtual void StartHeader( ExportContext exportContext, IList<ExportColumn> columns ) { }
    protected virtual void StartHeaderField( ExportContext exportContext, string headerValue ) { }
    protected virtual void StartGroup( ExportContext exportContext, CollectionViewGroup group,
      GroupLevelDescription groupLevelDescription, string fieldName, string title ) { }
    protected virtual void EndGroup( ExportContext exportContext, CollectionViewGroup group, string title ) { }
    protected virtual void StartSummary( ExportContext exportContext, StatFunctionCollection statFunctions ) { }
    protected virtual void EndSummary( ExportContext exportContext, StatFunctionCollection statFunctions ) { }
    protected virtual void StartSummaryField( ExportContext exportContext, StatFunction statFunction, object value, StatCellConfiguration statCellConfiguration ) { }
    protected virtual void StartDataItem( ExportContext exportContext, object dataItem ) { }
    protected virtual void EndDataItem( ExportContext exportContext, object dataItem ) { }
    protected virtual void StartDataItemField( ExportContext exportContext, object fieldValue ) { }
  }

  public class ExcelExporter : ExcelExporterBase
  {
    public ExcelExporter( DataGridControl dataGridControl )
      : base( dataGridControl )
    {
    }
  }
}
