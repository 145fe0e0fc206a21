/*
 * STAND-IN for the maker's grid statistics (Xceed.Wpf.DataGrid.Stats): stat functions, their
 * collection, the summary cell configuration and the stat error exception, with only the members
 * the workbook exporter calls.
 */
using System;
using System.Collections.ObjectModel;

namespace Xceed.Wpf.DataGrid.Stats
{
  public class StatFunction
  {
    public string SourcePropertyName { get; set; }
  }

  public class StatFunctionCollection : Collection<StatFunction>
  {
  }

  public enum CellLabelPlacement
  {
    Before,
    After,
    Left,
    Right
  }

  public partial class StatCellConfiguration
  {
    public object Label { get; set; }

    public CellLabelPlacement LabelPlacement { get; set; }
  }

  public class InvalidValueException : Exception
  {
    public InvalidValueException()
    {
    }

    public InvalidValueException( string message )
      : base( message )
    {
    }
  }
}
