/*
 * Registers SUM and SUBTOTAL with a FormulaEngine. SUBTOTAL picks one of SUM, AVERAGE, COUNT, MAX
 * or MIN by its first argument and passes the remaining arguments on to it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal static class MathTrig
  {
    /// <summary>
    /// A null engine is ignored.
    /// </summary>
    internal static void RegisterFormulaFunctions( FormulaEngine formulaStore )
    {
      if( formulaStore == null )
      {
        return;
      }

      formulaStore.RegisterFormulaFunction( "SUM", Sum );
      formulaStore.RegisterFormulaFunction( "SUBTOTAL", SubTotal );
    }

    /// <summary>
    /// Sums the doubles in the argument list. Non-empty strings are rejected, while empty strings
    /// and nulls are skipped.
    /// </summary>
    private static object Sum( IList<object> values )
    {
      if( ( values.Count < 1 ) || ( values.Count > 255 ) )
      {
        throw new InvalidDataException( "SUM function must have between 1 and 255 arguments." );
      }

      if( values.Any( val => ( val is string ) && ( Statistical.IsEmptyString( val ) == false ) ) )
      {
        throw new InvalidDataException( "SUM function cannot accept strings." );
      }

      var bools = values.Where( val => val is bool ).ToList();
      // Each bool appends a 1 or 0 to the caller's list. The bools themselves are then excluded by
      // the double filter below.
      foreach( bool boolean in bools )
      {
        values.Add( boolean == true ? 1d : 0d );
      }

      return values.Where( val => val is double ).Cast<double>().Sum();
    }

    /// <summary>
    /// Example: SUBTOTAL(9, A1:A3) with values 1, 2, 3 drops the 9 and returns SUM of 1, 2, 3,
    /// which is 6.
    /// </summary>
    private static object SubTotal( IList<object> values )
    {
      if( ( values.Count < 2 ) || ( values.Count > 255 ) )
      {
        throw new InvalidDataException( "SUBTOTAL function must have between 2 and 255 arguments." );
      }

      int option = System.Convert.ToInt32( values.First() );
      // Options 1–11 and 101–111 pass this check, but only 1, 2, 4, 5 and 9 (and 101, 102, 104,
      // 105, 109) are handled below.
      if( ( option <= 0 ) || ( option >= 12 && option <= 100 ) || ( option > 111 ) )
      {
        throw new InvalidDataException( $"SUBTOTAL function's first parameter must be a value from 1-11 or 101-111." );
      }

      FormulaFunction function;

      switch( option )
      {
        case 1:
        case 101:
          function = Statistical.Average;
          break;
        case 2:
        case 102:
          function = Statistical.Count;
          break;
        case 4:
        case 104:
          function = Statistical.Max;
          break;
        case 5:
        case 105:
          function = Statistical.Min;
          break;
        case 9:
        case 109:
          function = Sum;
          break;
        default:
          throw new InvalidDataException( "SUBTOTAL function's first parameter " + option + " is not supported yet." );
      }

      // The option is removed so the chosen function sees only the values.
      values.RemoveAt( 0 );

      return function.Invoke( values );
    }
  }
}
