/*
 * A function callable from a formula, such as SUM or AVERAGE. The FormulaEngine passes the
 * resolved argument list (doubles, bools, strings, nulls) and splices the returned value into the
 * formula text.
 */
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal delegate object FormulaFunction( IList<object> values );
}
