/*
 * Registers AVERAGE, COUNT, MAX and MIN with a FormulaEngine. Each function takes the argument
 * list built by the engine and treats bools as 1 or 0. Empty strings can still change the result:
 * AVERAGE counts them in its divisor, COUNT counts them, and MAX/MIN treat them as 0. Non-empty
 * strings make AVERAGE, MAX and MIN throw, while COUNT skips them. The list passed in is extended
 * in place.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal static class Statistical
  {
    internal static void RegisterFormulaFunctions( FormulaEngine formulaStore )
    {
      if( formulaStore == null )
      {
        return;
      }

      formulaStore.RegisterFormulaFunction( "AVERAGE", Average );
      formulaStore.RegisterFormulaFunction( "COUNT", Count );
      formulaStore.RegisterFormulaFunction( "MAX", Max );
      formulaStore.RegisterFormulaFunction( "MIN", Min );
    }

    /// <summary>
    /// True only for a null or empty string value; non-strings, including null, give false.
    /// </summary>
    internal static bool IsEmptyString( object val )
    {
      if( val is string str )
      {
        return string.IsNullOrEmpty( str );
      }
      return false;
    }

    /// <summary>
    /// Divides the sum of the doubles by the number of non-null entries. For [2, 4, ""] that is 6 /
    /// 3 = 2, because the empty string counts in the divisor.
    /// </summary>
    internal static object Average( IList<object> values )
    {
      if( ( values.Count < 1 ) || ( values.Count > 255 ) )
      {
        throw new InvalidDataException( "AVERAGE function must have between 1 and 255 arguments." );
      }

      if( values.Any( val => ( val is string ) && ( IsEmptyString( val ) == false ) ) )
      {
        throw new InvalidDataException( "AVERAGE function cannot accept strings." );
      }

      var bools = values.Where( val => val is bool ).ToList();
      foreach( bool boolean in bools )
      {
        //count TRUE as 1 and FALSE as 0
        values.Add( boolean == true ? 1d : 0d );
        // Each bool is appended as 1 or 0, and one equal bool is then removed, so it is counted
        // once in the sum and once in the divisor.
        values.Remove( boolean );
      }

      return values.Where( val => val is double ).Cast<double>().Sum() / values.Count( val => ( val != null ) );
    }

    /// <summary>
    /// Counts doubles and empty strings. Each bool adds a 1 or 0 double and so counts once, while
    /// nulls and non-empty strings are not counted.
    /// </summary>
    internal static object Count( IList<object> values )
    {
      if( values.Count > 255 )
      {
        throw new InvalidDataException( "COUNT function must have less than 255 arguments." );
      }

      //dirty way of counting TRUE as 1, FALSE as 0, blank strings and numbers
      var bools = values.Where( val => val is bool ).ToList();
      foreach( bool boolean in bools )
      {
        values.Add( boolean == true ? 1d : 0d );
      }

      return values.Where( val => ( val is double ) || ( IsEmptyString( val ) == true ) ).Count();
    }

    internal static object Max( IList<object> values )
    {
      if( values.Count > 255 )
      {
        throw new InvalidDataException( "MAX function must have less than 255 arguments." );
      }

      if( values.Any( val => ( val is string ) && ( IsEmptyString( val ) == false ) ) )
      {
        throw new InvalidDataException( "MAX function cannot accept strings." );
      }

      // Empty strings contribute 0 and bools 1 or 0, so [-5, ""] gives a maximum of 0.
      var booleansAndStr = values.Where( val => IsEmptyString( val ) || ( val is bool ) ).ToList();
      foreach( object booleanOrStr in booleansAndStr )
      {
        //count TRUE as 1 and FALSE as 0 empty strings is 0
        values.Add( ( booleanOrStr is bool ) && ( (bool)booleanOrStr ) == true ? 1d : 0d );
      }

      // With no doubles at all, Enumerable.Max throws InvalidOperationException.
      return values.Where( val => ( val is double ) ).Cast<double>().Max();
    }

    internal static object Min( IList<object> values )
    {
      if( values.Count > 255 )
      {
        throw new InvalidDataException( "MIN function must have less than 255 arguments." );
      }

      if( values.Any( val => ( val is string ) && ( IsEmptyString( val ) == false ) ) )
      {
        throw new InvalidDataException( "MIN function cannot accept strings." );
      }

      // Empty strings contribute 0 and bools 1 or 0, so [5, ""] gives a minimum of 0.
      var booleansAndStr = values.Where( val => IsEmptyString( val ) || ( val is bool ) ).ToList();
      foreach( object booleanOrStr in booleansAndStr )
      {
        //count TRUE as 1 and FALSE as 0 empty strings is 0
        values.Add( ( booleanOrStr is bool ) && ( (bool)booleanOrStr ) == true ? 1d : 0d );
      }

      // With no doubles at all, Enumerable.Min throws InvalidOperationException.
      return values.Where( val => ( val is double ) ).Cast<double>().Min();
    }
  }
}
