/*
 * Evaluates formula strings of the form "=..." against workbook cells, and rewrites cell
 * references when rows or columns shift. Evaluate scans the formula left to right. It replaces
 * each cell reference with its value as text and each function call with the function's result,
 * which leaves a plain arithmetic string. That string goes through a shunting-yard pass into
 * reverse Polish notation and is then computed on a stack of doubles. Function arguments are
 * collected into an object list and passed to a FormulaFunction looked up by name in the registry
 * dictionary. UpdateFormula works on its own, rebuilding the formula text token by token through
 * UpdateToken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  /// <summary>
  /// Holds the function registry for one workbook and provides evaluation and reference shifting
  /// for formulas in any of its worksheets.
  /// </summary>
  internal class FormulaEngine : WorkbookElement
  {
    /// <summary>
    /// Written in place of a reference that no longer points to a cell after a shift. It also
    /// replaces a range whose shifted end sorts before its start.
    /// </summary>
    private const string InvalidCellReference = "#REF!";

    /// <summary>
    /// Keys are stored lowercased, and GetRegisteredFormulaFunction lowercases the requested name,
    /// so function names in formulas match regardless of case.
    /// </summary>
    private readonly Dictionary<string, FormulaFunction> m_registeredFormulaFunctions = new Dictionary<string, FormulaFunction>();

    /// <summary>
    /// Both registrations run against the empty dictionary of this new instance. Between them they
    /// add SUM, SUBTOTAL, AVERAGE, COUNT, MAX and MIN.
    /// </summary>
    internal FormulaEngine( Workbook workbook ) : base( workbook )
    {
      // Register all the formula functions.
      MathTrig.RegisterFormulaFunctions( this );
      Statistical.RegisterFormulaFunctions( this );
    }

    /// <summary>
    /// Returns null when the text is not a formula; otherwise it returns the computed number.
    /// Example: with A1 = 3 and B1 = 4, "=A1+2*B1" becomes the string "3+2*4", which yields the RPN
    /// list [3, 2, 4, '*', '+'] and the result 11.
    /// </summary>
    internal double? Evaluate( Worksheet worksheet, string formula )
    {
      // Only text beginning with '=' is a formula, which is why the scan below starts at index 1.
      if( string.IsNullOrEmpty( formula ) || ( formula[ 0 ] != '=' ) )
        return null;

      int length = formula.Length;

      string updatedFormula = string.Empty;
      string token = string.Empty;
      // '(' is missing here because it gets its own branch. ',' and ':' are missing too, so
      // outside a function they simply stay in the token.
      char[] operators = new char[] { '+', '-', '*', '/', ')', '%', '^' };
      // The sheet the current token is read from. A "Sheet!" prefix switches it, and closing the
      // token switches it back to the formula's own sheet.
      Worksheet tokenWorksheet = worksheet;
      // True between a pair of apostrophes. While it is set, spaces are kept so that quoted sheet
      // names such as 'My Sheet' stay whole.
      bool gettingFunctionName = false;

      // Interpret the formula inside out - the formula variable is parsed char by char to find fully formed tokens.
      // Those tokens can be references to other cells in the workbook or simply constant values.
      for( int i = 1; i < length; i++ )
      {
        char c = formula[ i ];

        if( c == '\'' )
        {
          // The apostrophe itself is dropped; it only toggles whether spaces are kept.
          gettingFunctionName = !gettingFunctionName;
        }
        else if( c != ' ' || gettingFunctionName ) //Ignore whitespaces for parsing.
        {
          if( c == '$' ) //This '$' char means an absolute cell reference, it does not have a meaning for evaluation, discard it.
          {
          }
          else if( c == '!' ) //The current token references another worksheet, so we must update the current worksheet before getting the token's value.
          {
            // The text collected so far is the sheet name, so the next token is read from that
            // sheet.
            tokenWorksheet = tokenWorksheet.Workbook.Worksheets[ token ];
            token = string.Empty;
          }
          //There's no space handling since we know that a function name can't contain spaces and it is a supported character only inside simple quotes delimiting the worksheet a function belongs to.
          else if( c == '(' ) //This is a function
          {
            // A bare '(' is a grouping parenthesis and is passed through to the arithmetic string.
            if( string.IsNullOrEmpty( token ) )
            {
              updatedFormula += c;
            }
            else
            {
              // Text before '(' is a function name. GetValueFromFunction moves i to the matching
              // ')', so the loop resumes after the call, and the result is spliced in as text.
              updatedFormula += GetValueFromFunction( tokenWorksheet, token, formula, ref i );
            }

            token = string.Empty;
            tokenWorksheet = worksheet;
          }
          else if( operators.Contains( c ) ) //This is an operator, add token to variable closing the token.
          {
            if( !string.IsNullOrEmpty( token ) )
            {
              // Closing the token before the operator turns a reference such as B2 into its value
              // text, while a constant such as 2.5 stays as it is.
              updatedFormula += GetValueFromToken( tokenWorksheet, token );
              token = string.Empty;
              // A sheet prefix applies to a single reference only; the next token is read from the
              // formula's own sheet again.
              tokenWorksheet = worksheet;
            }

            updatedFormula += c;
          }
          else //This is a simple token/part of a token.
          {
            // Letters, digits, '.', ',' and ':' all collect here until an operator, '(' or the end
            // of the formula closes the token.
            token += formula[ i ].ToString();
          }
        }
      }

      //Close the last token.
      if( !string.IsNullOrEmpty( token ) )
      {
        // The final token has no operator after it, so it is resolved here. For example, in
        // "=A1+B1" B1 is converted only at this point.
        updatedFormula += GetValueFromToken( tokenWorksheet, token );
      }

      // By now updatedFormula holds only numbers, operators and parentheses.
      return EvaluateUpdatedFormula( updatedFormula );
    }

    /// <summary>
    /// Both the name and the delegate must be given. Repeating a name that is already registered
    /// throws InvalidDataException.
    /// </summary>
    internal void RegisterFormulaFunction( string formulaFunctionName, FormulaFunction formulaFunction )
    {
      if( string.IsNullOrEmpty( formulaFunctionName ) )
      {
        throw new InvalidDataException( "Can't register a formula function with an empty name." );
      }

      if( formulaFunction == null )
      {
        throw new ArgumentNullException( "Can't register a formula function with a null formula function." );
      }

      FormulaFunction existingFunction;
      if( m_registeredFormulaFunctions.TryGetValue( formulaFunctionName.ToLower(), out existingFunction ) )
      {
        throw new InvalidDataException( "Formula function with name " + formulaFunctionName + " is already registered." );
      }

      // All formula function are stored in lower-case.
      m_registeredFormulaFunctions.Add( formulaFunctionName.ToLower(), formulaFunction );
    }

    /// <summary>
    /// Shifts references when rows or columns are inserted (positive increment) or removed
    /// (negative increment), starting at the given zero-based ids. Example: inserting 2 rows at
    /// startRowId 5 turns "=A7+1" into "=A9+1", because A7 has RowId 6, which is at least 5 and so
    /// moves to 8.
    /// </summary>
    internal string UpdateFormula( string formula, int startRowId, int rowIncrement, int startColumnId, int columnIncrement )
    {
      //Identity.
      if( ( rowIncrement == 0 ) && ( columnIncrement == 0 ) )
        return formula;

      string updatedFormula = string.Empty;
      string tokenBuffer = string.Empty;
      // Stays set for the token directly after '!' as well, so that both the sheet name and the
      // other sheet's cell address are left unchanged.
      bool isReferencingOtherWorkSheet = false;
      // Set when the character that closes the current token is ':'.
      bool isStartingRange = false;
      // Set for the token that follows ':', so UpdateToken treats it as the end of a range.
      bool isEndingRange = false;
      bool isFirstToken = true;
      // The raw text of the token before the current one. The range-order check uses it to find
      // where the range starts in the output.
      string previousToken = string.Empty;

      //Remove spaces from formula, NetCore DateTime.ToString method puts spaces after digits for some culture. We need clean this up before splitting by tokens in order to avoid syntax error.
      formula = HelperFunctions.RemoveWhiteSpaces( formula );

      // A token is a run of letters, digits and '$'. Any other character closes the token and is
      // copied to the output unchanged.
      for( int i = 0; i < formula.Length; i++ )
      {
        char c = formula[ i ];

        if( char.IsLetterOrDigit( c ) || ( c == '$' ) )
        {
          tokenBuffer += c.ToString();
        }
        else
        {
          // The OR catches the '!' that closes a sheet name, so that name is not read as a cell
          // address.
          isReferencingOtherWorkSheet = ( c == '!' ) | isReferencingOtherWorkSheet;
          isStartingRange = ( c == ':' );

          // UpdateToken leaves empty tokens, constants and other-sheet references as they are.
          string updatedToken = UpdateToken( tokenBuffer, startRowId, rowIncrement, startColumnId, columnIncrement, isReferencingOtherWorkSheet, isStartingRange, isEndingRange );
          // The updated range end is compared against the raw start by column, then by row.
          if( ( isEndingRange ) && ( FormulaEngine.CompareCellTokens( updatedToken, previousToken ) < 0 ) )
          {
            //It's impossible to have the end range before the start range
            int index = updatedFormula.LastIndexOf( previousToken );
            // Everything from the start of the range onward is cut and replaced by the
            // invalid-reference marker, and the ':' is then appended after it.
            updatedFormula = updatedFormula.Substring( 0, index ) + FormulaEngine.InvalidCellReference;
          }
          else
          {
            updatedFormula += updatedToken;
          }

          updatedFormula += c.ToString();
          // Resets the flag, so that only the token after '!' inherits it.
          isReferencingOtherWorkSheet = ( c == '!' );
          // The token after ':' is the end of a range.
          isEndingRange = isStartingRange; //the current token has to be 'updated' one more time if it an end range
          isStartingRange = false;

          // Stores the raw text, not the updated token.
          previousToken = tokenBuffer;
          tokenBuffer = string.Empty;
        }
      }

      //For last remaining token
      updatedFormula += UpdateToken( tokenBuffer, startRowId, rowIncrement, startColumnId, columnIncrement, isReferencingOtherWorkSheet, isStartingRange, isEndingRange );

      return updatedFormula;
    }

    private static int CompareCellTokens( string token1, string token2 )
    {
      CellAddressObject cell1 = CellAddressObject.Create( token1.Replace( "$", "" ) );
      CellAddressObject cell2 = CellAddressObject.Create( token2.Replace( "$", "" ) );
      if( ( cell1 == null ) || ( cell2 == null ) )
        return token1.CompareTo( token2 );

      if( cell1.ColumnId != cell2.ColumnId )
        return cell1.ColumnId.CompareTo( cell2.ColumnId );

      return cell1.RowId.CompareTo( cell2.RowId );
    }

    /// <summary>
    /// Throws InvalidDataException for a name that was never registered, so an unknown function
    /// stops the whole evaluation.
    /// </summary>
    private FormulaFunction GetRegisteredFormulaFunction( string formulaFunctionName )
    {
      FormulaFunction formulaFunction;
      if( m_registeredFormulaFunctions.TryGetValue( formulaFunctionName.ToLower(), out formulaFunction ) )
      {
        return formulaFunction;
      }

      throw new InvalidDataException( "Formula function " + formulaFunctionName + " is not supported." );
    }

    /// <summary>
    /// Returns the token unchanged when it is not a cell address, which is how numeric constants
    /// pass through.
    /// </summary>
    private string GetValueFromToken( Worksheet worksheet, string token )
    {
      CellAddressObject celladdressObject = CellAddressObject.Create( token );

      // If the current token is a cell reference and not constant value, we should replace the token with the cell's constant value
      if( celladdressObject != null ) //Valid cell reference
      {
        object value = worksheet.Cells[ celladdressObject.RowId, celladdressObject.ColumnId ].Value;
        if( value == null )
        {
          // An empty cell counts as 0 in arithmetic.
          return "0";
        }

        // Invariant culture keeps '.' as the decimal separator, which the RPN parser expects.
        return System.Convert.ToString( value, CultureInfo.InvariantCulture );
      }
      else //Invalid/Not a cell reference, use the token as is.
      {
        return token;
      }
    }

    /// <summary>
    /// Expands a range such as A1:B2 into the numeric values of its cells. Empty cells and cells
    /// that are neither Number nor DateTime are left out.
    /// </summary>
    private IList<object> GetValuesFromTokens( Worksheet worksheet, string token1, string token2 )
    {
      if( string.IsNullOrEmpty( token1 ) || string.IsNullOrEmpty( token2 ) )
      {
        throw new InvalidDataException( "Some of the Formula function arguments are undefined in " + worksheet.Name + "." );
      }

      // A leading '-' on the first corner negates every value, and each trailing '%' on the second
      // corner divides by 100. For "-A1:B2%" the multiplier is -0.01.
      double multiplier = 1;
      while( token1.StartsWith( "-" ) )
      {
        token1 = token1.Substring( 1 );
        multiplier *= -1;
      }

      while( token2.EndsWith( "%" ) )
      {
        token2 = token2.Substring( 0, token2.Length - 1 );
        multiplier /= 100;
      }

      CellAddressObject cell1 = CellAddressObject.Create( token1 );
      CellAddressObject cell2 = CellAddressObject.Create( token2 );

      List<object> values = new List<object>();
      // The corners may be given in either order; they are normalized to a rectangle.
      int smallerColumn = ( cell1.ColumnId <= cell2.ColumnId ) ? cell1.ColumnId : cell2.ColumnId;
      int biggerColumn = ( cell1.ColumnId <= cell2.ColumnId ) ? cell2.ColumnId : cell1.ColumnId;
      int smallerRow = ( cell1.RowId <= cell2.RowId ) ? cell1.RowId : cell2.RowId;
      int biggerRow = ( cell1.RowId <= cell2.RowId ) ? cell2.RowId : cell1.RowId;

      // Values come out column by column, so A1:B2 yields A1, A2, B1, B2.
      for( int columnId = smallerColumn; columnId <= biggerColumn; columnId++ )
      {
        for( int rowId = smallerRow; rowId <= biggerRow; rowId++ )
        {
          Cell cell = worksheet.Cells[ rowId, columnId ];
          if( cell.Value != null )
          {
            switch( cell.DataType )
            {
              case DataType.Number:
                values.Add( System.Convert.ToDouble( cell.Value ) * multiplier );
                break;
              case DataType.DateTime:
                // A date is converted to its OLE Automation number so it can be summed and
                // compared like other numbers.
                values.Add( ( (DateTime)cell.Value ).ToOADate() * multiplier );
                break;
            }
          }
        }
      }

      return values;
    }
    /// <summary>
    /// On entry, index points at the '(' after the function name; on return, it points at the
    /// matching ')'. A leading '-' on the name negates a numeric result. Example: "-SUM(A1:A2)"
    /// with A1 = 1 and A2 = 2 returns "-3".
    /// </summary>
    private string GetValueFromFunction( Worksheet worksheet, string token, string formula, ref int index )
    {
      double multiplier = 1;
      while( token.StartsWith( "-" ) )
      {
        token = token.Substring( 1 );
        multiplier *= -1;
      }

      // Looking up the function before scanning means an unknown name throws before any of its
      // arguments are read.
      FormulaFunction function = GetRegisteredFormulaFunction( token );
      string functionArgument = string.Empty;
      List<object> functionArgs = new List<object>();
      int length = formula.Length;
      bool isWorksheetName = false;

      for( int i = index + 1; i < length; i++ )
      {
        char c = formula[ i ];

        // Apostrophes mark quoted sheet names inside arguments; spaces are kept only between them.
        if( c == '\'' )
        {
          isWorksheetName = !isWorksheetName;
        }
        else if( c != ' ' || isWorksheetName ) //Ignore whitespaces
        {
          if( c == ',' ) //The comma is used to separate arguments
          {
            // The finished argument is resolved and appended. A range can add many entries, an
            // empty argument adds one entry.
            functionArgs = UpdateFunctionArguments( worksheet, functionArgs, functionArgument );
            functionArgument = string.Empty;
          }
          //The current character is the end of a table column functionArgument, so the Table's column will be retrieved as an argument.
          else if( c == ']' )
          {
            // A table argument is resolved as soon as ']' is reached. Setting the text to null
            // makes the following ',' or ')' add one null entry through UpdateFunctionArguments.
            functionArgs = UpdateTableColumnArguments( worksheet, functionArgs, functionArgument + ']' );
            functionArgument = null;
          }
          else if( c == '(' ) //This is a nested function.
          {
            // The nested call moves i past its own ')', and its result text becomes the current
            // argument, so SUM(MAX(A1:A3),2) passes MAX's result as one argument.
            functionArgument = GetValueFromFunction( worksheet, functionArgument, formula, ref i );
          }
          else if( c == ')' ) //End of function reached!!
          {
            // An empty call such as SUM() is rejected.
            if( string.IsNullOrEmpty( functionArgument ) && ( functionArgs.Count == 0 ) )
            {
              throw new InvalidDataException( "A function needs a least 1 argument. Problem was found in workshet " + worksheet.Name + "." );
            }

            functionArgs = UpdateFunctionArguments( worksheet, functionArgs, functionArgument );
            // Reports back to the caller where the call ended.
            index = i;
            break;
          }
          else
          {
            functionArgument += formula[ i ].ToString();
          }
        }
      }

      // The delegate receives the argument list itself, which the built-in functions add to.
      object result = function.Invoke( functionArgs );

      if( result is double )
      {
        // The sign applies only to double results. Invariant culture keeps the text readable by
        // the RPN parser.
        return ( multiplier * (double)result ).ToString( CultureInfo.InvariantCulture );
      }

      return result.ToString();
    }

    /// <summary>
    /// Turns one argument's text into entries of args and returns the same list. The text may be a
    /// range, a single cell reference, an expression, a boolean or plain text.
    /// </summary>
    private List<object> UpdateFunctionArguments( Worksheet worksheet, List<object> args, string currentToken )
    {
      // An empty or null argument is kept as an entry rather than dropped.
      if( string.IsNullOrEmpty( currentToken ) )
      {
        //Some functions like Table.Query() uses empty strings as filtering parameters.
        args.Add( currentToken );
        return args;
      }

      string originalToken = currentToken;
      // Any ':' makes the argument a range. An optional sheet prefix before '!' has its
      // apostrophes stripped and selects the sheet the range is read from.
      int rangeOperatorIndex = currentToken.IndexOf( ':' );
      if( rangeOperatorIndex >= 0 ) // use Enumerate
      {
        Worksheet tokenWorksheet = worksheet;
        int referenceToWorksheetOperatorIndex = currentToken.IndexOf( '!' );
        if( referenceToWorksheetOperatorIndex >= 0 )
        {
          tokenWorksheet = worksheet.Workbook.Worksheets[ currentToken.Substring( 0, referenceToWorksheetOperatorIndex ).Replace( "'", "" ) ];
          currentToken = currentToken.Substring( referenceToWorksheetOperatorIndex + 1 );
          // The index is taken again because the sheet prefix has been cut off.
          rangeOperatorIndex = currentToken.IndexOf( ':' );
        }

        string token1 = currentToken.Substring( 0, rangeOperatorIndex );
        string token2 = currentToken.Substring( rangeOperatorIndex + 1 );
        args.AddRange( GetValuesFromTokens( tokenWorksheet, token1, token2 ) );
      }
      else
      {
        // Same sign and percent handling as for ranges: "-A1%" gives a multiplier of -0.01.
        double multiplier = 1;
        while( currentToken.StartsWith( "-" ) )
        {
          currentToken = currentToken.Substring( 1 );
          multiplier *= -1;
        }

        while( currentToken.EndsWith( "%" ) )
        {
          currentToken = currentToken.Substring( 0, currentToken.Length - 1 );
          multiplier /= 100;
        }

        CellAddressObject celladdressObject = CellAddressObject.Create( currentToken );
        if( celladdressObject != null ) //This is a reference to a cell
        {
          // Single references are always read from the formula's own sheet.
          object value = worksheet.Cells[ celladdressObject.RowId, celladdressObject.ColumnId ].Value;
          if( value != null )
          {
            double doubleValue;
            // Any value whose text parses as a number is added. Dates go through the DateTime
            // branch. Other text values and empty cells add nothing.
            if( double.TryParse( System.Convert.ToString( value, CultureInfo.InvariantCulture ), NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue ) )
            {
              args.Add( doubleValue * multiplier );
            }
            else if( value is DateTime )
            {
              args.Add( ( (DateTime)value ).ToOADate() * multiplier );
            }
          }
        }
        else
        {
          // Might be something else to compute.
          double? doubleValue = Evaluate( worksheet, "=" + originalToken );
          // Anything that is not a cell reference is evaluated as a formula of its own, so "2*3"
          // adds 6. The sign stays inside that expression, so no multiplier is applied.
          if( doubleValue.HasValue )
          {
            args.Add( doubleValue.Value );
          }
          else
          {
            // When no number comes out, "TRUE" or "false" becomes a bool, and anything else is
            // kept as the original string.
            bool boolValue;
            if( bool.TryParse( originalToken, out boolValue ) )
            {
              args.Add( boolValue );
            }
            else
            {
              args.Add( originalToken );
            }
          }
        }
      }

      return args;
    }

    /// <summary>
    /// Reads the argument and adds the Table's column as an argument.
    /// </summary>
    private List<object> UpdateTableColumnArguments( Worksheet worksheet, List<object> args, string currentToken )
    {
      // Reached with null after a nested function has already consumed the column; a null entry is
      // added.
      if( string.IsNullOrEmpty( currentToken ) )
      {
        args.Add( null );
        return args;
      }

      // Only the presence of both brackets is checked here.
      if( string.IsNullOrEmpty( currentToken ) || ( currentToken.Contains( '[' ) == false ) || ( currentToken.Contains( ']' ) == false ) )
      {
        throw new InvalidDataException( "TableColumn argument must be a string refering to a column header of a table in the format: Table2[MyColumn]. Problem was found in worksheet " + worksheet.Name + "." );
      }

      // For "Table2[MyColumn]" this yields the table name "Table2" and the header "MyColumn".
      int startIndex = currentToken.IndexOf( '[' );
      int endIndex = currentToken.LastIndexOf( ']' );
      string tableName = currentToken.Substring( 0, startIndex );
      string columnHeader = currentToken.Substring( startIndex + 1, endIndex - startIndex - 1 );

      // Every worksheet is searched, and the first table with that name wins, so a table can be
      // referenced from any sheet.
      Table table = this.Workbook.Worksheets.Select( sheet => sheet.Tables[ tableName ] ).FirstOrDefault( t => t != null );
      if( table == null )
      {
        throw new InvalidDataException( "Table with name " + tableName + " can not be found in Workbook." );
      }

      TableColumn column = table.Columns[ columnHeader ];
      if( column == null )
      {
        throw new InvalidDataException( "TableColumn with header " + columnHeader + " can not be found in Table " + tableName + " from worksheet " + table.Worksheet.Name + "." );
      }

      // The values come from the table's own worksheet, in the column where the table column
      // starts.
      ColumnCellCollection columnCells = table.Worksheet.Columns[ column.StartCell.ColumnId ].Cells;

      // The last row is the totals row when the table has one.
      int lastRowId = table.HasTotalRow ? column.EndCell.RowId - 1 : column.EndCell.RowId;

      //Column can have empty headers but they will have values.
      for( int i = column.StartCell.RowId + 1; i <= lastRowId; i++ )
      {
        args.Add( System.Convert.ToDouble( columnCells[ i ].Value ) );
      }

      return args;
    }

    /// <summary>
    /// Takes the arithmetic string built by Evaluate and returns its value, or null when it
    /// contains no number.
    /// </summary>
    private double? EvaluateUpdatedFormula( string updatedFormula )
    {
      if( string.IsNullOrEmpty( updatedFormula ) )
        return null;

      // A leading binary operator, '%' or ')' has no left operand. A leading '-' or '+' is
      // allowed.
      if( new char[] { '%', '^', '*', '/', ')' }.Contains( updatedFormula[ 0 ] ) )
      {
        throw new InvalidDataException( "Formula can't start with character " + updatedFormula[ 0 ] );
      }

      List<object> notation = GetReversePolishNotation( updatedFormula );

      return CalculateReversePolishNotation( notation );
    }

    /// <summary>
    /// Shunting-yard conversion. Numbers go to the output queue as doubles, operators as chars.
    /// Example: "2*-3" becomes [2, 3, '~', '*'], which evaluates to -6.
    /// </summary>
    private List<object> GetReversePolishNotation( string updatedFormula )
    {
      List<char> characterStack = new List<char>();
      List<object> queue = new List<object>(); //This List will hold doubles are char, better to put object.
      string variableNumber = string.Empty;

      // '(' and ')' have the lowest precedence, so no arithmetic operator can pop a '(' off the
      // stack; only ')' removes it.
      Dictionary<char, int> charPrecedencePairs = new Dictionary<char, int>()
            {
                {'~',5}, // '-' Sign
                {'^',4},
                {'%',4},
                {'/',3},
                {'*',3},
                {'+',2},
                {'-',2},
                {'(',1},
                {')',1}
            };

      // A '-' at the very start or directly after one of these characters is a sign, not a
      // subtraction.
      char[] signs = new char[] { '^', '/', '*', '+', '-', '(' };

      for( int i = 0; i < updatedFormula.Length; i++ )
      {
        var currentChar = updatedFormula[ i ];

        int precedenceOfCurrentChar;
        if( charPrecedencePairs.TryGetValue( currentChar, out precedenceOfCurrentChar ) )
        {
          //Find if '-' is a sub operator or a Negation operator
          if( currentChar == '-' )
          {
            if( ( i == 0 ) || ( signs.Contains( updatedFormula[ i - 1 ] ) ) )
            {
              currentChar = '~';
              // The sign gets its own symbol '~' with the highest precedence.
              charPrecedencePairs.TryGetValue( currentChar, out precedenceOfCurrentChar );
            }
          }

          double num;
          // Text that does not parse as a number is dropped here, not queued.
          if( !string.IsNullOrEmpty( variableNumber ) && ( double.TryParse( variableNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out num ) ) ) //When it's a number
          {
            queue.Add( num );
            variableNumber = string.Empty;
          }

          //Can be ')', stack until '(' and pops it but doesn't adds it.
          if( currentChar == ')' )
          {
            // Moves operators to the queue until the matching '(' is reached, then discards that
            // parenthesis.
            var lastChar = characterStack.Last();
            while( lastChar != '(' )
            {
              queue.Add( lastChar );
              characterStack.RemoveAt( characterStack.Count - 1 );
              lastChar = characterStack.Last();
            }

            //Pops the '(' and don't adds it.
            characterStack.RemoveAt( characterStack.Count - 1 );
          }
          else
          {
            // An opening parenthesis is always pushed without popping.
            if( ( currentChar != '(' ) && ( characterStack.Count > 0 ) )
            {
              //Gets the precedence of the last char in the Stack
              char lastChar = characterStack.Last();
              int precedenceOfLastChar = charPrecedencePairs[ lastChar ];

              // Binary operators pop operators of equal or higher precedence, which makes them
              // left-associative: "2^3^2" gives 64. A '~' pops only operators of strictly higher
              // precedence, so repeated signs stack up.
              while( ( ( currentChar == '~' ) && ( precedenceOfCurrentChar < precedenceOfLastChar ) )
                     || ( ( currentChar != '~' ) && ( precedenceOfCurrentChar <= precedenceOfLastChar ) ) )
              {
                queue.Add( lastChar );
                characterStack.RemoveAt( characterStack.Count - 1 );
                //No need for last check of the last char since we added the Dictionary.TryGetValue condition, it will discard any key/value that is not in the Dictionary see ()

                if( characterStack.Count <= 0 )
                {
                  break;
                }

                lastChar = characterStack.Last();
                precedenceOfLastChar = charPrecedencePairs[ lastChar ];
              }
            }

            // Pushed after the loop has popped whatever must come before it.
            characterStack.Add( currentChar );
          }
        }
        else
        {
          variableNumber += currentChar;
        }
      }

      double number;
      // The last number has no operator after it to flush it.
      if( !string.IsNullOrEmpty( variableNumber ) && ( double.TryParse( variableNumber, NumberStyles.Any, CultureInfo.InvariantCulture, out number ) ) )
      {
        queue.Add( number );
      }

      //Put the rest of the char in the Stack into the queue
      while( characterStack.Count > 0 )
      {
        //Popping the char at the end
        queue.Add( characterStack.Last() );
        characterStack.RemoveAt( characterStack.Count - 1 );
      }

      return queue;
    }

    /// <summary>
    /// Applies each operator to the top of the stack of doubles. Returns the bottom value, or null
    /// when the list held no number at all.
    /// </summary>
    private double? CalculateReversePolishNotation( List<object> notation )
    {
      List<double> pile = new List<double>();

      for( int i = 0; i < notation.Count; i++ )
      {
        var unit = notation[ i ];

        if( unit is double ) //Unit is a number, put it to the bottom of the pile
        {
          pile.Add( (double)unit );
        }
        else if( unit is char ) //Unit is an operator(so far), do an operation if possible.
        {
          // Fails with an operator and nothing to apply it to, such as a '%' with no number before
          // it.
          if( pile.Count == 0 ) //Empty stack!?
          {
            throw new InvalidDataException( "Can't apply operator since no operand exists." );
          }

          char op = (char)unit;

          // '%' and '~' work on the top value only.
          if( op == '%' ) //Percentage unary operator
          {
            pile[ pile.Count - 1 ] /= 100d;
          }
          else if( op == '~' )
          {
            pile[ pile.Count - 1 ] = pile[ pile.Count - 1 ] * ( -1d );
          }
          else if( pile.Count >= 2 ) //Binary operators
          {
            switch( op )
            {
              case '+':
                // Each binary operator writes its result into the second slot from the top, and
                // the top is then removed. So [6, 2, '/'] leaves [3].
                pile[ pile.Count - 2 ] += pile.Last();
                break;
              case '-':
                pile[ pile.Count - 2 ] -= pile.Last();
                break;
              case '*':
                pile[ pile.Count - 2 ] *= pile.Last();
                break;
              case '/':
                pile[ pile.Count - 2 ] /= pile.Last();
                break;
              case '^':
                pile[ pile.Count - 2 ] = Math.Pow( pile[ pile.Count - 2 ], pile.Last() );
                break;
              default:
                // It shouldn't be here of course, but just in case you put a new operator, you have to evaluate him!
                throw new InvalidDataException( "Unsupported operator." );
            }

            //Put out the last number.
            pile.RemoveAt( pile.Count - 1 );
          }
          else
          {
            throw new InvalidDataException( "Can't do operation '" + op.ToString() + "' on " + pile.Last().ToString() + "." );
          }
        }
        else
        {
          throw new InvalidDataException( "token must be a double or char." );
        }
      }

      // Only the first value is returned; any numbers left above it are ignored.
      return ( pile.Count >= 1 ) ? pile.First() : (double?)null;
    }

    /// <summary>
    /// Returns the reference shifted for the insert or removal. Returns the invalid-reference
    /// marker when a single cell was removed, and returns anything that is not a cell address
    /// unchanged.
    /// </summary>
    private string UpdateToken( string token, int startRowId, int rowIncrement, int startColumnId, int columnIncrement, bool isReferencingOtherWorksheet, bool isStartingRange, bool isEndingRange )
    {
      if( string.IsNullOrEmpty( token ) )
      {
        return token;
      }

      //Current token is a cell address of another worksheet, do not update it since it might not point to the same cell as in this worksheet.
      if( isReferencingOtherWorksheet )
        return token;

      // Leading and inner '$' marks are recorded so they can be put back on the rebuilt address.
      bool isLockedRow = token.StartsWith( "$" );
      bool isLockedColumn = ( token.IndexOf( "$", 1 ) == -1 ) ? false : true;
      // Marks are stripped before parsing, so "$A$7" parses as A7.
      CellAddressObject celladdressObject = CellAddressObject.Create( token.Replace( "$", "" ) );
      if( celladdressObject != null ) //Only cell addresses has to be updated and not constant numbers
      {
        //Row Update
        if( ( rowIncrement != 0 ) && ( celladdressObject.RowId >= startRowId ) )
        {
          // A negative increment removes the ids from startRowId to startRowId - rowIncrement - 1.
          // With startRowId 5 and increment -2, rows 5 and 6 are removed.
          if( ( rowIncrement < 0 ) && ( celladdressObject.RowId <= startRowId - rowIncrement - 1 ) )
          {
            // Removing a cell is different if it's a single cell or the start/end of a range.
            if( ( isStartingRange | isEndingRange ) )
            {
              // Inside the removed block, a range's start keeps its id, and the range's end is
              // pulled back by the removed count, clamped at 0.
              if( isEndingRange ) // Only the ending cell of the range has to be updated.
              {
                celladdressObject.RowId = Math.Max( 0, celladdressObject.RowId + rowIncrement );
              }
            }
            else
            {
              // A single reference into removed rows cannot survive; -1 makes it the
              // invalid-reference marker below.
              celladdressObject.RowId = -1;
            }
          }
          else
          {
            // References after the removed block, or any reference at or after the start of an
            // insert, move by the increment; ids never go below 0.
            celladdressObject.RowId = Math.Max( 0, celladdressObject.RowId + rowIncrement );
          }
        }

        //Column Update
        if( ( columnIncrement != 0 ) && ( celladdressObject.ColumnId >= startColumnId ) )
        {
          // Columns follow the same rules as rows. With startColumnId 2 and increment -1, only
          // column id 2 is removed.
          if( ( columnIncrement < 0 ) && ( celladdressObject.ColumnId <= startColumnId - columnIncrement - 1 ) )
          {
            if( ( isStartingRange | isEndingRange ) ) // Removing a cell is different if it's a single cell or the start/end of a range.
            {
              if( isEndingRange ) // Only the ending cell of the range has to be updated.
              {
                celladdressObject.ColumnId = Math.Max( 0, celladdressObject.ColumnId + columnIncrement );
              }
            }
            else
            {
              celladdressObject.ColumnId = -1;
            }
          }
          else
          {
            celladdressObject.ColumnId = Math.Max( 0, celladdressObject.ColumnId + columnIncrement );
          }
        }

        if( ( celladdressObject.RowId < 0 ) || ( celladdressObject.ColumnId < 0 ) )
          return InvalidCellReference;

        // The address is rebuilt from the updated ids, not patched in the original text.
        string updatedToken = HelperFunctions.CreateCellAddress( celladdressObject.RowId, celladdressObject.ColumnId );
        if( isLockedRow )
        {
          updatedToken = "$" + updatedToken;
        }

        if( isLockedColumn )
        {
          // The leading letters (and any leading '$') are kept, and the row is written again as
          // RowId + 1 behind a '$'. For example, an A7 that moved to RowId 8 becomes "A$9".
          updatedToken = new string( updatedToken.TakeWhile( ( c ) => char.IsLetter( c ) || c == '$' ).ToArray() ) + "$" + ( celladdressObject.RowId + 1 ).ToString(); //A letter means a column, the row part is rebuilt behind a '$'.
        }

        return updatedToken;
      }

      // Not a cell address, for example a number or a function name.
      return token;
    }
  }
}
