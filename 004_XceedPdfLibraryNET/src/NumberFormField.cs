/*
 * Holds a nullable number, rebuilds the field's visible Text from it on every change, and stores
 * its formatting as an AFNumber_Format viewer script. Each property setter stores its value, calls
 * UpdateText and marks the field dirty. Initialize, used when loading, parses the stored value
 * with the invariant culture and reads the settings back from the arguments of the formatting
 * script; it throws if that script is missing. GetBaseFormFieldDict writes the value and the
 * scripts back out. The private static helpers translate between the script's integer codes and
 * the library's enums in both directions, so each decode table must stay in step with its encode
 * table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class NumberFormField : TextBoxBaseFormField
  {
    #region Constructors

    /// <summary>
    /// Formats the value at once so Text is valid before any setter runs. The other settings start
    /// from their field defaults: 2 decimals, a comma thousands separator, and the default values
    /// of the remaining enums.
    /// </summary>
    public NumberFormField( double value, Rectangle bounds, TextStyle textStyle = null )
      : base( bounds, textStyle )
    {
      m_value = value;
      this.UpdateText();
    }

    /// <summary>
    /// Loading path: m_value stays null and Text is not built until Initialize runs.
    /// </summary>
    internal NumberFormField( Page parentPage )
      : base( parentPage )
    {
    }

    #endregion //Constructors

    #region Public Properties

    public string CurrencySymbol
    {
      get
      {
        return m_currencySymbol;
      }
      set
      {
        m_currencySymbol = value;
        this.UpdateText();
        this.SetIsDirty( true );
      }
    }

    public int DecimalPlaces
    {
      get
      {
        return m_decimalPlaces;
      }
      set
      {
        // Zero is allowed and gives the "N0" format, which has no decimal part.
        if( value < 0 )
        {
          throw new InvalidDataException( "Decimal places must be greater than or equal to 0." );
        }

        m_decimalPlaces = value;
        this.UpdateText();
        this.SetIsDirty( true );
      }
    }

    public DecimalSeparator DecimalSeparator
    {
      get
      {
        return m_decimalSeparator;
      }
      set
      {
        m_decimalSeparator = value;
        this.UpdateText();
        this.SetIsDirty( true );
      }
    }

    public NegativeNumbersStyle NegativeNumbersStyle
    {
      get
      {
        return m_negativeNumberStyle;
      }
      set
      {
        m_negativeNumberStyle = value;
        this.UpdateText();
        this.SetIsDirty( true );
      }
    }

    public SymbolLocation SymbolLocation
    {
      get
      {
        return m_symbolLocation;
      }
      set
      {
        m_symbolLocation = value;
        this.UpdateText();
        this.SetIsDirty( true );
      }
    }

    public ThousandsSeparator ThousandsSeparator
    {
      get
      {
        return m_thousandSeparator;
      }
      set
      {
        m_thousandSeparator = value;
        this.UpdateText();
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Setting null makes UpdateText clear Text, and the field is saved with an empty value string.
    /// </summary>
    public double? Value
    {
      get
      {
        return m_value;
      }
      set
      {
        m_value = value;
        this.UpdateText();
        this.SetIsDirty( true );
      }
    }

    #endregion //Public Properties

    #region Internal Methods

    /// <summary>
    /// Detection only looks for the function name anywhere in the script, without the opening
    /// parenthesis that Initialize requires before it parses arguments; null or empty input gives
    /// false.
    /// </summary>
    internal static bool IsNumberFormField( string jsString )
    {
      if( string.IsNullOrEmpty( jsString ) )
      {
        return false;
      }

      return jsString.Contains( "AFNumber_Format" );
    }

    #endregion //Internal Methods

    #region Internal Override Methods

    internal override string GetTextToDisplay()
    {
      return this.Text;
    }

    internal override void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
    {
      base.Initialize( objectReference, dict );

      IToken valueToken;
      if( dict.TryGetValue( NameToken.Value, out valueToken ) )
      {
        string valueText = TextBoxBaseFormField.GetValueText( valueToken );
        // An empty stored value becomes null; any other value must use invariant formatting, for
        // example "1234.5".
        m_value = string.IsNullOrEmpty( valueText ) ? (double?)null : double.Parse( valueText, CultureInfo.InvariantCulture );
      }

      string jsFormattingString = DateTimeFormField.GetAdditionalActionsFormattingJavascript( this.GetParentPage().Document, dict );

      if( jsFormattingString == null )
      {
        throw new InvalidDataException( "Javascript of AdditionalActions Formatting must be defined for a NumberFormField." );
      }

      // Parsing is positional: every comma's index in the script is collected, and each argument
      // is the text between two consecutive commas.
      if( jsFormattingString.Contains( "AFNumber_Format(" ) )
      {
        var commaArray = jsFormattingString
          .Select( ( ch, idx ) => new { ch, idx } )
          .Where( x => x.ch == ',' )
          .Select( x => x.idx )
          .ToList();
        int commaIndex = commaArray.ElementAtOrDefault( 0 );
        // 16 is the length of "AFNumber_Format(", so the call is assumed to start the script. For
        // "AFNumber_Format(2, 0, ..." the first comma is at index 17, and Substring(16, 1) gives
        // "2".
        m_decimalPlaces = Int32.Parse( jsFormattingString.Substring( 16, commaIndex - 16 ) );

        int commaIndex2 = commaArray.ElementAtOrDefault( 1 );
        // The second argument is the sepStyle code, which sets both separators at once.
        int separatorStyle = Int32.Parse( jsFormattingString.Substring( commaIndex + 1, commaIndex2 - ( commaIndex + 1 ) ).Trim() );
        m_thousandSeparator = NumberFormField.GetThousandsSeparator( separatorStyle );
        m_decimalSeparator = NumberFormField.GetDecimalSeparator( separatorStyle );

        int commaIndex3 = commaArray.ElementAtOrDefault( 2 );
        int negNumsStyle = Int32.Parse( jsFormattingString.Substring( commaIndex2 + 1, commaIndex3 - ( commaIndex2 + 1 ) ).Trim() );
        m_negativeNumberStyle = NumberFormField.GetNegativeNumbersStyleFromEnum( negNumsStyle );

        int commaIndex4 = commaArray.ElementAtOrDefault( 3 );
        int commaIndex5 = commaArray.ElementAtOrDefault( 4 );
        // The fourth argument (currStyle) between the third and fourth commas is never read.
        // Quotes are removed only after the outer trim, so a space inside the quotes survives and
        // marks a spaced symbol location.
        string currencySymbolHex = jsFormattingString.Substring( commaIndex4 + 1, commaIndex5 - ( commaIndex4 + 1 ) ).Trim().Replace( "\"", "" );
        bool isUsingSpace = currencySymbolHex.StartsWith( " " ) || currencySymbolHex.EndsWith( " " );
        currencySymbolHex = currencySymbolHex.Trim();
        string[] symbols = currencySymbolHex.Split( new string[] { "\\u" }, StringSplitOptions.RemoveEmptyEntries );
        string symbol = null;
        foreach( var symbolHex in symbols )
        {
          int symbolInt = System.Convert.ToInt32( symbolHex, 16 );
          // Concatenating onto null yields just the new character, so the first piece needs no
          // special case.
          symbol += Char.ConvertFromUtf32( symbolInt );
        }

        m_currencySymbol = symbol;

        // With no symbol, the sixth argument is not parsed and m_symbolLocation keeps its current
        // value.
        if( symbol != null )
        {
          int lastIndex = jsFormattingString.LastIndexOf( ')' );
          // The sixth argument is bCurrencyPrepend: the text between the fifth comma and the last
          // ')', parsed by bool.Parse.
          bool isSymbolBefore = bool.Parse( jsFormattingString.Substring( commaIndex5 + 1, lastIndex - ( commaIndex5 + 1 ) ).Trim() );
          m_symbolLocation = NumberFormField.GetSymbolLocationFromEnum( isSymbolBefore, isUsingSpace );
        }
      }

      // Runs after every setting has been read so the rebuilt text reflects all of them together.
      this.UpdateText();
    }

    internal override Dictionary<NameToken, IToken> GetBaseFormFieldDict()
    {
      var dict = base.GetBaseFormFieldDict();

      // A null value is written as an empty string, which Initialize reads back as null.
      dict[ NameToken.Value ] = new StringToken( this.Value.HasValue ? this.Value.Value.ToString( CultureInfo.InvariantCulture ) : string.Empty );

      var jsActions = new Dictionary<NameToken, IToken>();
      var formatActionDict = new Dictionary<NameToken, IToken>();
      formatActionDict[ NameToken.JS ] = new StringToken( this.CreateFormattingString() );
      formatActionDict[ NameToken.Action_Subtype ] = NameToken.JavaScript;
      jsActions[ NameToken.Formatting ] = new DictionaryToken( formatActionDict );
      var keyStrokeActionDict = new Dictionary<NameToken, IToken>();
      keyStrokeActionDict[ NameToken.JS ] = new StringToken( this.CreateKeyStrokeString() );
      keyStrokeActionDict[ NameToken.Action_Subtype ] = NameToken.JavaScript;
      jsActions[ NameToken.KeyStroke ] = new DictionaryToken( keyStrokeActionDict );

      // Replaces the whole additional-actions entry from the base dictionary with just these two
      // scripts.
      dict[ NameToken.AdditionalActions ] = new DictionaryToken( jsActions );

      return dict;
    }

    #endregion Internal Override Methods

    #region Private Static Methods

    /// <summary>
    /// Decodes sepStyle: 0 = "1,234.56", 1 = "1234.56", 2 = "1.234,56", 3 = "1234,56", 4 =
    /// "1'234.56". GetDecimalSeparator decodes the same codes for the other separator. Any other
    /// code throws.
    /// </summary>
    private static ThousandsSeparator GetThousandsSeparator( int separatorStyle )
    {
      switch( separatorStyle )
      {
        case 0:
          return ThousandsSeparator.Comma;
        case 1:
        case 3:
          return ThousandsSeparator.None;
        case 2:
          return ThousandsSeparator.Period;
        case 4:
          return ThousandsSeparator.Apostrophe;
        default:
          throw new NotSupportedException( "Unsupported Separator Style for NumberFormField." );
      }
    }

    private static string GetStringSeparatorFromThousandsSeparator( ThousandsSeparator separatorStyle )
    {
      switch( separatorStyle )
      {
        case ThousandsSeparator.Comma:
          return ",";
        case ThousandsSeparator.None:
          return string.Empty;
        case ThousandsSeparator.Period:
          return ".";
        case ThousandsSeparator.Apostrophe:
          return "'";
        default:
          throw new NotSupportedException( "Unsupported Separator Style for NumberFormField." );
      }
    }

    private static DecimalSeparator GetDecimalSeparator( int separatorStyle )
    {
      switch( separatorStyle )
      {
        case 0:
        case 1:
        case 4:
          return DecimalSeparator.Period;
        case 2:
        case 3:
          return DecimalSeparator.Comma;
        default:
          throw new NotSupportedException( "Unsupported Separator Style for NumberFormField." );
      }
    }

    private static string GetStringSeparatorFromDecimalSeparator( DecimalSeparator separatorStyle )
    {
      switch( separatorStyle )
      {
        case DecimalSeparator.Period:
          return ".";
        case DecimalSeparator.Comma:
          return ",";
        default:
          throw new NotSupportedException( "Unsupported Separator Style for NumberFormField." );
      }
    }

    /// <summary>
    /// Encodes the five supported pairs. Any other pair, such as Period with Period, throws here.
    /// Setters and UpdateText do not call this, so such a pair is accepted until the field is
    /// saved.
    /// </summary>
    private static int GetIntFromThousandsAndDecimalSeparators( ThousandsSeparator thousandseparator, DecimalSeparator decimalSeparator )
    {
      if( ( thousandseparator == ThousandsSeparator.Comma ) && ( decimalSeparator == DecimalSeparator.Period ) )
      {
        return 0;
      }

      if( ( thousandseparator == ThousandsSeparator.None ) && ( decimalSeparator == DecimalSeparator.Period ) )
      {
        return 1;
      }

      if( ( thousandseparator == ThousandsSeparator.Period ) && ( decimalSeparator == DecimalSeparator.Comma ) )
      {
        return 2;
      }

      if( ( thousandseparator == ThousandsSeparator.None ) && ( decimalSeparator == DecimalSeparator.Comma ) )
      {
        return 3;
      }

      if( ( thousandseparator == ThousandsSeparator.Apostrophe ) && ( decimalSeparator == DecimalSeparator.Period ) )
      {
        return 4;
      }

      throw new NotSupportedException( "Unsupported Separator Style for NumberFormField. Supported formats are: 1,234.56 or 1234.56 or 1.234,56 or 1234,56 or 1'234.56." );
    }

    private static SymbolLocation GetSymbolLocationFromEnum( bool isSymbolBefore, bool isUsingSpace )
    {
      // The space flag comes from padding inside the quoted currency string, because the script
      // has no separate argument for it.
      if( isSymbolBefore && isUsingSpace )
      {
        return SymbolLocation.BeforeWithSpace;
      }

      if( isSymbolBefore && !isUsingSpace )
      {
        return SymbolLocation.BeforeNoSpace;
      }

      if( !isSymbolBefore && isUsingSpace )
      {
        return SymbolLocation.AfterWithSpace;
      }

      return SymbolLocation.AfterNoSpace;
    }

    /// <summary>
    /// negStyle codes 0 to 3; GetIntFromNegativeNumbersStyle must use the same numbering.
    /// </summary>
    private static NegativeNumbersStyle GetNegativeNumbersStyleFromEnum( int style )
    {
      switch( style )
      {
        case 0:
          return NegativeNumbersStyle.Dash;
        case 1:
          return NegativeNumbersStyle.Red;
        case 2:
          return NegativeNumbersStyle.Parenthesis;
        case 3:
          return NegativeNumbersStyle.RedAndParenthesis;
        default:
          throw new NotSupportedException( string.Format( "{0} is not supported.", style ) );
      }
    }

    private static int GetIntFromNegativeNumbersStyle( NegativeNumbersStyle style )
    {
      switch( style )
      {
        case NegativeNumbersStyle.Dash:
          return 0;
        case NegativeNumbersStyle.Red:
          return 1;
        case NegativeNumbersStyle.Parenthesis:
          return 2;
        case NegativeNumbersStyle.RedAndParenthesis:
          return 3;
        default:
          throw new NotSupportedException( string.Format( "{0} is not supported.", style ) );
      }
    }

    private static string GetCurrencySymbolHexString( string symbolString, SymbolLocation symbolLocation )
    {
      var symbolHexString = string.Empty;

      if( string.IsNullOrEmpty( symbolString ) ) { return symbolHexString; }

      foreach( var ch in symbolString )
      {
        symbolHexString += @"\u" + ( (int)ch ).ToString( "x4" );
      }

      if( symbolLocation == SymbolLocation.AfterWithSpace )
      {
        symbolHexString = symbolHexString.Insert( 0, " " );
      }
      else if( symbolLocation == SymbolLocation.BeforeWithSpace )
      {
        symbolHexString += " ";
      }

      return symbolHexString;
    }

    /// <summary>
    /// Produces the bCurrencyPrepend literal, written unquoted so Initialize can read it with
    /// bool.Parse.
    /// </summary>
    private static string GetIsCurrencySymbolBefore( SymbolLocation symbolLocation )
    {
      switch( symbolLocation )
      {
        case SymbolLocation.BeforeWithSpace:
        case SymbolLocation.BeforeNoSpace:
          return "true";
        case SymbolLocation.AfterWithSpace:
        case SymbolLocation.AfterNoSpace:
          return "false";
        default:
          throw new NotSupportedException( "Unsupported currency symbol." );
      }
    }

    #endregion Private Static Methods

    #region Private Methods

    private string CreateFormattingString()
    {
      // AFNumber_Format(nDec, sepStyle, negStyle, currStyle, strCurrency, bCurrencyPrepend)
      return string.Format( "AFNumber_Format({0}, ", this.DecimalPlaces )
        + string.Format( "{0}, ", NumberFormField.GetIntFromThousandsAndDecimalSeparators( this.ThousandsSeparator, this.DecimalSeparator ) )
        + string.Format( "{0}, ", NumberFormField.GetIntFromNegativeNumbersStyle( this.NegativeNumbersStyle ) )
        + "0, \""
        + NumberFormField.GetCurrencySymbolHexString( this.CurrencySymbol, this.SymbolLocation )
        + "\", "
        + NumberFormField.GetIsCurrencySymbolBefore( this.SymbolLocation )
        + ");";
    }

    /// <summary>
    /// Runs only while typing, not at commit. The pattern is not anchored, so a change passes if
    /// any one of its characters is a digit, period, minus or, with a comma decimal separator,
    /// comma. Deletions, where event.change is
    /// empty, always pass.
    /// </summary>
    private string CreateKeyStrokeString()
    {
      return "if( !event.willCommit ){ "
        + " var allowed = /[0-9\\.\\-" + ( this.DecimalSeparator == DecimalSeparator.Comma ? "," : string.Empty ) + "]/; "
        + " if( event.change && !allowed.test( event.change ) ) "
        + " { "
        + "    event.rc = false; "
        + " }"
        + "}";
    }

    /// <summary>
    /// Order matters: the number is formatted first, then the symbol is added, then the negative
    /// style is applied, so the minus sign is stripped wherever the symbol put it. Example:
    /// -1234.5, "$" BeforeNoSpace, Parenthesis: "-1,234.50" becomes "$-1,234.50" and then
    /// "($1,234.50)".
    /// </summary>
    private void UpdateText()
    {
      if( !this.Value.HasValue )
      {
        this.Text = string.Empty;
        return;
      }

      // A fresh NumberFormatInfo keeps its invariant defaults, including a leading "-" for
      // negatives; only the two separators are overridden.
      var numberFormatInfo = new NumberFormatInfo()
      {
        NumberGroupSeparator = NumberFormField.GetStringSeparatorFromThousandsSeparator( this.ThousandsSeparator ),
        NumberDecimalSeparator = NumberFormField.GetStringSeparatorFromDecimalSeparator( this.DecimalSeparator ),
      };

      // The "N" format groups digits in threes. For 1234.5 with 2 decimals, a Period thousands
      // separator and a Comma decimal separator, it gives "1.234,50".
      var text = this.Value.Value.ToString( string.Format( "N{0}", this.DecimalPlaces ), numberFormatInfo );
      if( this.CurrencySymbol != null )
      {
        switch( this.SymbolLocation )
        {
          case SymbolLocation.AfterNoSpace:
            text += this.CurrencySymbol;
            break;
          case SymbolLocation.AfterWithSpace:
            text += " " + this.CurrencySymbol;
            break;
          case SymbolLocation.BeforeNoSpace:
            text = text.Insert( 0, this.CurrencySymbol );
            break;
          case SymbolLocation.BeforeWithSpace:
            text = text.Insert( 0, this.CurrencySymbol + " " );
            break;
          default:
            throw new InvalidDataException( "Unknown CurrencySymbolLocation." );
        }
      }

      if( this.Value.Value < 0 )
      {
        if( this.NegativeNumbersStyle == NegativeNumbersStyle.Parenthesis || this.NegativeNumbersStyle == NegativeNumbersStyle.RedAndParenthesis )
        {
          text = text.Replace( "-", "" );
          text = text.Insert( 0, "(" );
          text += ")";
        }
        else if( this.NegativeNumbersStyle == NegativeNumbersStyle.Red )
        {
          text = text.Replace( "-", "" );
        }
      }

      this.Text = text;
    }

    #endregion Private Methods

    #region Private Properties

    /// <summary>
    /// Null means no value; UpdateText then shows empty text.
    /// </summary>
    private double? m_value;

    private int m_decimalPlaces = 2;
    /// <summary>
    /// The fields without an initializer start at their enum's default value.
    /// </summary>
    private SymbolLocation m_symbolLocation;
    private ThousandsSeparator m_thousandSeparator = ThousandsSeparator.Comma;
    private NegativeNumbersStyle m_negativeNumberStyle;
    private DecimalSeparator m_decimalSeparator;
    private string m_currencySymbol;

    #endregion //Private Properties
  }
}
