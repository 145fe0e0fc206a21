/*
 * Formatting of a cell, row or column: font, alignment, number format (a predefined format id or a
 * custom format text) and the built-in named style it belongs to. Styles compare by value, so the
 * workbook's style pool keeps one entry per distinct formatting. A new style has the default font
 * (Calibri 11) and the General number format (id 0).
 */
using System;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class Style
  {
    internal const int DefaultGeneralPredefinedFormat = 0;
    internal const int DefaultDatePredefinedFormat = 14;
    internal const int DefaultDateTimePredefinedFormat = 22;

    /// <summary>
    /// Day 0 of the spreadsheet OLE date serials; a TimeSpan is stored as this date plus the span.
    /// </summary>
    internal static readonly DateTime DefaultOLEDate = new DateTime( 1899, 12, 30 );

    internal static readonly Font DefaultFont = new Font();

    /// <summary>
    /// The built-in number formats by id (General, id 0, has no format text).
    /// </summary>
    internal static readonly Dictionary<int, string> DefaultPredefinedNumberFormat = new Dictionary<int, string>()
    {
      { 1, "0" }, { 2, "0.00" }, { 3, "#,##0" }, { 4, "#,##0.00" }, { 9, "0%" }, { 10, "0.00%" }, { 11, "0.00E+00" },
      { 12, "# ?/?" }, { 13, "# ??/??" }, { 14, "mm-dd-yy" }, { 15, "d-mmm-yy" }, { 16, "d-mmm" }, { 17, "mmm-yy" },
      { 18, "h:mm AM/PM" }, { 19, "h:mm:ss AM/PM" }, { 20, "h:mm" }, { 21, "h:mm:ss" }, { 22, "m/d/yy h:mm" },
      { 37, "#,##0 ;(#,##0)" }, { 38, "#,##0 ;[Red](#,##0)" }, { 39, "#,##0.00;(#,##0.00)" }, { 40, "#,##0.00;[Red](#,##0.00)" },
      { 45, "mm:ss" }, { 46, "[h]:mm:ss" }, { 47, "mmss.0" }, { 48, "##0.0E+0" }, { 49, "@" }
    };

    public Font Font { get; set; } = new Font();

    public Alignment Alignment { get; set; } = new Alignment();

    public int PredefinedNumberFormatId { get; set; } = DefaultGeneralPredefinedFormat;

    public string CustomFormat { get; set; }

    public BuiltinStyleType BuiltinType { get; set; }

    /// <summary>
    /// The built-in date and time formats: ids 14 to 22 and 45 to 47.
    /// </summary>
    internal static bool IsPredefinedFormatDateId( int predefinedNumberFormatId )
    {
      return ( ( predefinedNumberFormatId >= 14 ) && ( predefinedNumberFormatId <= 22 ) )
          || ( ( predefinedNumberFormatId >= 45 ) && ( predefinedNumberFormatId <= 47 ) );
    }

    /// <summary>
    /// DateTime for a date format (a built-in date id, or a custom format with a date or time part
    /// outside quotes and brackets such as "yyyy-mm-dd"), Text for "@", Number otherwise.
    /// </summary>
    internal static DataType GetDataTypeFromFormat( Style style )
    {
      if( !string.IsNullOrEmpty( style.CustomFormat ) )
      {
        if( style.CustomFormat == "@" )
          return DataType.Text;

        bool inQuotes = false;
        bool inBrackets = false;
        foreach( char c in style.CustomFormat )
        {
          if( c == '"' )
            inQuotes = !inQuotes;
          else if( !inQuotes && ( c == '[' ) )
            inBrackets = true;
          else if( !inQuotes && ( c == ']' ) )
            inBrackets = false;
          else if( !inQuotes && !inBrackets && ( "ymdhs".IndexOf( char.ToLowerInvariant( c ) ) >= 0 ) )
            return DataType.DateTime;
        }

        return DataType.Number;
      }

      if( style.PredefinedNumberFormatId == 49 )
        return DataType.Text;

      return IsPredefinedFormatDateId( style.PredefinedNumberFormatId ) ? DataType.DateTime : DataType.Number;
    }

    /// <summary>
    /// The first style with, for each part it leaves at its default, the second style's part.
    /// Example: a bold cell style merged with a centred row style gives a bold, centred style.
    /// </summary>
    internal static Style MergeStyles( Style style, Style baseStyle )
    {
      var result = style.Clone();
      if( object.Equals( result.Font, Style.DefaultFont ) )
        result.Font = baseStyle.Font?.Clone();
      if( object.Equals( result.Alignment, new Alignment() ) )
        result.Alignment = baseStyle.Alignment?.Clone();
      if( ( result.PredefinedNumberFormatId == DefaultGeneralPredefinedFormat ) && string.IsNullOrEmpty( result.CustomFormat ) )
      {
        result.PredefinedNumberFormatId = baseStyle.PredefinedNumberFormatId;
        result.CustomFormat = baseStyle.CustomFormat;
      }
      if( result.BuiltinType == BuiltinStyleType.Normal )
        result.BuiltinType = baseStyle.BuiltinType;

      return result;
    }

    /// <summary>
    /// Back to the default formatting.
    /// </summary>
    internal void Reset()
    {
      this.Font = new Font();
      this.Alignment = new Alignment();
      this.PredefinedNumberFormatId = DefaultGeneralPredefinedFormat;
      this.CustomFormat = null;
      this.BuiltinType = BuiltinStyleType.Normal;
    }

    internal Style Clone()
    {
      return new Style()
      {
        Font = this.Font?.Clone(),
        Alignment = this.Alignment?.Clone(),
        PredefinedNumberFormatId = this.PredefinedNumberFormatId,
        CustomFormat = this.CustomFormat,
        BuiltinType = this.BuiltinType
      };
    }

    public override bool Equals( object obj )
    {
      var other = obj as Style;
      return ( other != null )
          && object.Equals( this.Font, other.Font )
          && object.Equals( this.Alignment, other.Alignment )
          && ( this.PredefinedNumberFormatId == other.PredefinedNumberFormatId )
          && ( string.IsNullOrEmpty( this.CustomFormat ) ? string.IsNullOrEmpty( other.CustomFormat ) : ( this.CustomFormat == other.CustomFormat ) )
          && ( this.BuiltinType == other.BuiltinType );
    }

    public override int GetHashCode()
    {
      return ( this.Font?.GetHashCode() ?? 0 ) ^ this.PredefinedNumberFormatId;
    }
  }

  internal class Font
  {
    public string Name { get; set; } = "Calibri";

    /// <summary>
    /// In points.
    /// </summary>
    public double Size { get; set; } = 11d;

    public bool Bold { get; set; }

    public bool Italic { get; set; }

    internal Font Clone()
    {
      return ( Font )this.MemberwiseClone();
    }

    public override bool Equals( object obj )
    {
      var other = obj as Font;
      return ( other != null ) && ( other.Name == this.Name ) && ( other.Size == this.Size ) && ( other.Bold == this.Bold ) && ( other.Italic == this.Italic );
    }

    public override int GetHashCode()
    {
      return ( this.Name ?? string.Empty ).GetHashCode() ^ this.Size.GetHashCode();
    }
  }
}
