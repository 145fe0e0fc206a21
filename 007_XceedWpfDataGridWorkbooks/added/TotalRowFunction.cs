/*
 * What a table column shows in the totals row. The values are the SUBTOTAL function numbers
 * written into the totals cell ("=SUBTOTAL(109,Table1[Amount])" for Sum); the 10x numbers skip
 * hidden rows.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum TotalRowFunction
  {
    None = 0,
    Average = 101,
    CountNumbers = 102,
    Count = 103,
    Maximum = 104,
    Minimum = 105,
    StandardDeviation = 107,
    Sum = 109,
    Variance = 110,
    CustomFormula = 1000
  }
}
