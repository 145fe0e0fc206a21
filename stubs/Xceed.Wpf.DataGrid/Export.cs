/*
 * STAND-IN for the maker's grid export base (Xceed.Wpf.DataGrid.Export): the Excel exporter base
 * with its export hooks and options, the export context, and the Excel formula converters
 * registered per stat function and exporter type, with only the members the workbook exporter
 * calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Data;
using Xceed.Wpf.DataGrid.Stats;

namespace Xceed.Wpf.DataGrid.Export
{
  public class ExportContext
  {
    public int FieldIndex { get; set; }

    public int DetailLevel { get; set; }
  }

  public class ExportColumn
  {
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
