/*
 * Keeps a text form field's date or time value and its display format in step with the field's
 * text, and converts that format to and from the date and time formatting scripts stored in the
 * field's additional-actions dictionary. When a field is read from a document, Initialize pulls
 * the formatting script, turns its numbered or explicit format into a .NET format by swapping m
 * and M, and parses the stored value with it. The constructor and the Format and Value setters
 * each call UpdateText, so Text holds the value rendered in the invariant culture. When a field is
 * written, GetBaseFormFieldDict renders the value and builds formatting and keystroke scripts from
 * the current format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
	/// <summary>
	/// Represents DateTime FormField holder.
	/// </summary>
	public class DateTimeFormField : TextBoxBaseFormField
	{
		/// <summary>
		/// Initializes a new instance of the DateTimeFormField class.
		/// </summary>
		/// <param name="value">Date and Time value assigned to the DateTimeFormField.</param>
		/// <param name="bounds">Area in which the FormField should be drawn on a page.</param>
		/// <param name="textStyle">Specifies the style in which the DateTimeFormField will be drawn.</param>
		public DateTimeFormField(DateTime value, Rectangle bounds, TextStyle textStyle = null)
			: base(bounds, textStyle)
		{
			// The value is stored before UpdateText runs, so Text is rendered with the default
			// format: 8 March 2012 gives 3/8/12.
			m_value = value;
			UpdateText();
		}

		/// <summary>
		/// The value stays null and the format keeps its default until Initialize reads them from
		/// the field dictionary.
		/// </summary>
		internal DateTimeFormField(Page parentPage)
			: base(parentPage)
		{
		}

		/// <summary>
		/// The format that will be used when displaying the Date and Time Value.
		/// If you want the date, month and year set this format to
		///   "M/d/yyyy" -> 3/8/2012
		///   "M/d/yy" -> 3/8/12
		///   "MM/dd/yy" -> 03/08/12
		/// For Date (Month) and Year
		///   "M/yy" -> 3/12,
		///   "M/yyyy" -> 3/2012
		///   "M.yy" -> 3.12
		///   "M.yyyy" -> 3.2012
		/// For Time (just time)
		///   "h:m tt" -> 4:15 PM
		///   "HH:mm" -> 16:15
		///   "H:mm" -> 16:15
		/// M for Months
		/// m for Minutes, use it always in a date followed by at least one y to avoid ambiguity
		/// d for Days
		/// H for hours, 24h format
		/// h for hours
		/// y for Year
		/// tt for meridian Indicator
		/// </summary>
		public string Format
		{
			get
			{
				return m_format;
			}
			set
			{
				// Storing the format before UpdateText lets the current value be re-rendered with
				// it; a null or empty format empties Text.
				m_format = value;
				UpdateText();
				SetIsDirty(true);
			}
		}

		/// <summary>
		/// Gets or sets the DateTime object represented in the Text object of the DateTimeFormField.
		/// </summary>
		public DateTime? Value
		{
			get
			{
				return m_value;
			}
			set
			{
				m_value = value;
				UpdateText();
				SetIsDirty(true);
			}
		}

		/// <summary>
		/// Indicates if the provided string object contains a valid JavaScript for date/time format.
		/// </summary>
		/// <param name="jsString">The string object to be checked.</param>
		/// <returns>True if the provided string object contains a valid JavaScript for date/time format,
		/// false otherwise.</returns>
		internal static bool IsDateTimeFormField( string jsString )
		{
			if( string.IsNullOrEmpty( jsString ) )
				return false;

			return jsString.Contains( "AFDate_Format" ) || jsString.Contains( "AFTime_Format" );
		}

		/// <summary>
		/// Follows the field dictionary to its additional-actions dictionary and then to the
		/// formatting action, which may be inline or an indirect reference resolved through the
		/// document's object finder, and returns that action's JS string. Returns null when an
		/// entry along the way is absent or the JS entry is not a string; a referenced object that
		/// is not a dictionary throws.
		/// </summary>
		internal static string GetAdditionalActionsFormattingJavascript(PdfDocument pdfDoc, IDictionary<NameToken, IToken> dict)
		{
			if( pdfDoc == null )
				throw new ArgumentNullException( "pdfDoc" );

			if( dict == null )
				throw new ArgumentNullException( "dict" );

			IToken additionalActions;
			if (dict.TryGetValue(NameToken.AdditionalActions, out additionalActions))
			{
				var dictionaryToken = additionalActions as DictionaryToken;
				if (dictionaryToken != null)
				{
					IToken formatting;
					if (dictionaryToken.Data.TryGetValue(NameToken.Formatting, out formatting))
					{
						Dictionary<NameToken, IToken> formattingDictionary = null;
						DictionaryToken formattingDictionaryToken = formatting as DictionaryToken;
						if( formattingDictionaryToken != null )
						{
							formattingDictionary = formattingDictionaryToken.Data;
						}
						else
						{
							IndirectObjectReferenceToken formattingIndirectObject = formatting as IndirectObjectReferenceToken;
							if (formattingIndirectObject != null)
							{
								ObjectToken pdfIndirectObject = pdfDoc.ObjectFinder.GetIndirectObject(formattingIndirectObject.Data);
								DictionaryToken tmpFormatting = pdfIndirectObject.Data as DictionaryToken;
								if( tmpFormatting == null )
									throw new InvalidDataException( "AdditionalActions Formatting must be a DictionaryToken." );

								formattingDictionary = tmpFormatting.Data;
							}
						}

						IToken formattingJS;
						if (formattingDictionary.TryGetValue(NameToken.JS, out formattingJS))
						{
							var stringToken = formattingJS as StringToken;
							if (stringToken != null)
							{
								return stringToken.Data;
							}
						}
					}
				}
			}

			return null;
		}

		internal override string GetTextToDisplay()
		{
			return Text;
		}

		internal override void Initialize(IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict)
		{
			base.Initialize(objectReference, dict);

			// The parent page's document is used to resolve an indirectly referenced formatting
			// action, and a field without a formatting script is rejected.
			string javascript = GetAdditionalActionsFormattingJavascript( this.GetParentPage().Document, dict );
			if (javascript == null)
				throw new InvalidDataException("Javascript of AdditionalActions Formatting must be defined for a DateTimeFormField.");

			string formatString = null;

			// The offsets assume the script begins with the function name: AFDate_Format( is 14
			// characters, so AFDate_Format(2); gives endIndex 15, Substring(14, 1) is 2, and the
			// format becomes mm/dd/yy. The Ex names do not contain AFDate_Format( or
			// AFTime_Format(, so they fall through to the third branch.
			if( javascript.Contains( "AFDate_Format(" ) )
			{
				var endIndex = javascript.LastIndexOf( ")" );
				formatString = GetFormatFromDate( int.Parse( javascript.Substring( 14, endIndex - 14 ) ) );
			}
			else if( javascript.Contains( "AFTime_Format(" ) )
			{
				// Only the single character after AFTime_Format( is read, which covers the time
				// styles 0 to 3.
				formatString = GetFormatFromTime( int.Parse( javascript.Substring( 14, 1 ) ) );
			}
			else if( javascript.Contains( "AFDate_FormatEx(" ) || javascript.Contains( "AFTime_FormatEx(" ) )
			{
				// AFDate_FormatEx(" and AFTime_FormatEx(" are both 17 characters long, so the text
				// between the opening quote and the last quote is taken, for example dd.mm.yyyy
				// from AFDate_FormatEx("dd.mm.yyyy");.
				var endIndex = javascript.LastIndexOf( "\"" );
				formatString = javascript.Substring( 17, endIndex - 17 );
			}
			else
			{
				throw new InvalidDataException("A DateTimeFormField should contain a formatting.");
			}

			// The script format uses m for months and M for minutes, so swapping the two gives the
			// .NET format: mm/dd/yy becomes MM/dd/yy.
			m_format = FormatToCSharp( formatString );

			IToken value;
			if( dict.TryGetValue( NameToken.Value, out value ) )
			{
				// An empty stored value leaves Value null; otherwise it is parsed with the format
				// just derived, and a string that neither that format nor a general invariant
				// parse accepts throws.
				string valueString = GetValueText(value);

				m_value = string.IsNullOrEmpty( valueString )
					? ( DateTime? )null
					: GetDateTimeFromString( valueString, this.Format );
			}

			UpdateText();
		}

		internal override Dictionary<NameToken, IToken> GetBaseFormFieldDict()
		{
			Dictionary<NameToken, IToken> dict = base.GetBaseFormFieldDict();

			// An empty string is written when there is no value; otherwise the text uses the same
			// invariant-culture format as Text, so it parses back with that format on load.
			dict[NameToken.Value] = new StringToken(Value.HasValue ? Value.Value.ToString(Format, CultureInfo.InvariantCulture) : string.Empty);

			// Additional dictionary is a catalog of event names and corresponding action dictionaries
			Dictionary<NameToken, IToken> additionalActions = new Dictionary<NameToken, IToken>();

			// The formatting action's JS is what Initialize reads back, so CreateFormattingString
			// and the parsing offsets there must stay matched.
			Dictionary<NameToken, IToken> formattingDictionary = new Dictionary<NameToken, IToken>();
			formattingDictionary[NameToken.JS] = new StringToken(CreateFormattingString());
			formattingDictionary[NameToken.Action_Subtype] = NameToken.JavaScript; // action's type (JavaScript)
			additionalActions[NameToken.Formatting] = new DictionaryToken(formattingDictionary);

			Dictionary<NameToken, IToken> keyStrokeDictionary = new Dictionary<NameToken, IToken>();
			keyStrokeDictionary[NameToken.JS] = new StringToken(CreateKeyStrokeString());
			keyStrokeDictionary[NameToken.Action_Subtype] = NameToken.JavaScript; // action's type (JavaScript)
			additionalActions[NameToken.KeyStroke] = new DictionaryToken(keyStrokeDictionary);

			// The whole additional-actions entry is replaced, so any other actions the base
			// dictionary held under that key are not kept.
			dict[NameToken.AdditionalActions] = new DictionaryToken(additionalActions);

			return dict;
		}

		/// <summary>
		/// Maps the numbered date styles of AFDate_Format to script format strings, where m is
		/// month and M is minute; GetDateFormatTypeFromFormatString is its exact inverse and
		/// returns -1 for any other string.
		/// </summary>
		private static string GetFormatFromDate( int formatValue )
		{
			switch( formatValue )
			{
			case 0:
				return "m/d";
			case 1:
				return "m/d/yy";
			case 2:
				return "mm/dd/yy";
			case 3:
				return "mm/yy";
			case 4:
				return "d-mmm";
			case 5:
				return "d-mmm-yy";
			case 6:
				return "dd-mmm-yy";
			case 7:
				return "yy-mm-dd";
			case 8:
				return "mmm-yy";
			case 9:
				return "mmmm-yy";
			case 10:
				return "mmm d, yyyy";
			case 11:
				return "mmmm d, yyyy";
			case 12:
				return "m/d/yy h-MM tt";
			case 13:
				return "m/d/yy HH:MM";
			default:
				throw new InvalidDataException("Unknown formatValue for Date in DateTimeFormField.");
			}
		}

		private static int GetDateFormatTypeFromFormatString( string formatString )
		{
			switch( formatString )
			{
			case "m/d":
				return 0;
			case "m/d/yy":
				return 1;
			case "mm/dd/yy":
				return 2;
			case "mm/yy":
				return 3;
			case "d-mmm":
				return 4;
			case "d-mmm-yy":
				return 5;
			case "dd-mmm-yy":
				return 6;
			case "yy-mm-dd":
				return 7;
			case "mmm-yy":
				return 8;
			case "mmmm-yy":
				return 9;
			case "mmm d, yyyy":
				return 10;
			case "mmmm d, yyyy":
				return 11;
			case "m/d/yy h-MM tt":
				return 12;
			case "m/d/yy HH:MM":
				return 13;
			default:
				return -1;
			}
		}

		private static string GetFormatFromTime( int formatValue )
		{
			switch( formatValue )
			{
			case 0:
				return "HH:MM";
			case 1:
				return "h:MM tt";
			case 2:
				return "HH:MM:ss";
			case 3:
				return "h:MM:ss tt";
			default:
				throw new InvalidDataException("Unknown formatValue for Time in DateTimeFormField.");
			}
		}

		private static int GetTimeFormatTypeFromFormatString( string formatString )
		{
			switch( formatString )
			{
			case "HH:MM":
				return 0;
			case "h:MM tt":
				return 1;
			case "HH:MM:ss":
				return 2;
			case "h:MM:ss tt":
				return 3;
			default:
				return -1;
			}
		}

		/// <summary>
		/// Converts a Pdf format for DateTime into a C# format for DateTime.
		/// Please be aware that not all representations of the DateTime in Pdf are possible in C#.
		/// Months (MM, M) and minutes (mm, m) are not supported correctly and are formatted accordingly
		/// (months are converted to uppercase and minutes to lowercase).
		/// </summary>
		/// <param name="format">The Pdf format to be converted into a C# format.</param>
		/// <returns>The C# format inferred from the given Pdf format.</returns>
		public static string FormatToCSharp( string format )
		{
			// Swaps every m and M through a placeholder character so that neither replacement
			// undoes the other; for example m/d/yy h-MM tt becomes M/d/yy h-mm tt. Empty input
			// gives null, which UpdateText treats as no format.
			if( string.IsNullOrEmpty( format ) )
				return null;

			return format.Replace( "m", "§" ).Replace( "M", "m" ).Replace( "§", "M" );
		}

		/// <summary>
		/// Converts a C# format for DateTime into a Pdf format for DateTime.
		/// Please be aware that not all representations of the DateTime in C# are possible in Pdf.
		/// Months (MM, M) and minutes (mm, m) are not supported correctly and are formatted accordingly
		/// (months are converted to lowercase and minutes to uppercase).
		/// </summary>
		/// <param name="format">The C# format to be converted into a Pdf format.</param>
		/// <returns>The Pdf format inferred from the given C# format.</returns>
		public static string FormatToPDF( string format )
		{
			if( string.IsNullOrEmpty( format ) )
				return format;

			// The reverse swap of FormatToCSharp, so HH:mm becomes HH:MM; unlike that method, null
			// or empty input is returned unchanged.
			return format.Replace( "M", "§" ).Replace( "m", "M" ).Replace( "§", "m" );
		}

		/// <summary>
		/// Tries the exact format first and then a general invariant-culture parse of the trimmed
		/// text; a blank input or format yields null, and text that neither parse accepts throws.
		/// </summary>
		private static DateTime? GetDateTimeFromString(string input, string format)
		{
			if( string.IsNullOrWhiteSpace( input ) )
				return null;

			if( string.IsNullOrWhiteSpace( format ) )
				return null;

			DateTime result;
			if( DateTime.TryParseExact( input, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out result ) )
			{
				return result;
			}

			string dateTimeString = input.Trim();
			if( DateTime.TryParse( dateTimeString, CultureInfo.InvariantCulture, DateTimeStyles.None, out result ) )
			{
				return result;
			}

			throw new InvalidDataException( "Can't get DateTime for " + input + " when using format " + format );
		}

		/// <summary>
		/// Works on the .NET format, where M is month and m is minute, so HH:mm counts as time only
		/// while M/d/yy does not; a null or empty format counts as a date.
		/// </summary>
		private static bool IsTimeOnlyFormat( string format )
		{
			if( string.IsNullOrEmpty( format ) )
				return false;

			var dateTokens = new char[]
			{
				'y',
				'Y',
				'M',
				'd',
				'D'
			};

			return !format.Any( c => dateTokens.Contains( c ) );
		}

		#region private methods

		/// <summary>
		/// Text is empty when either the value or the format is missing; otherwise 8 March 2012
		/// 16:15 with M/d/yy gives 3/8/12.
		/// </summary>
		private void UpdateText()
		{
			if (this.Value == null)
			{
				Text = string.Empty;
				return;
			}

			if (string.IsNullOrEmpty(Format))
			{
				Text = string.Empty;
				return;
			}

			Text = Value.Value.ToString(this.Format, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Prefers the numbered script when the converted format is one of the table entries, and
		/// otherwise writes the explicit Ex form. For example the default M/d/yy becomes m/d/yy,
		/// style 1, giving AFDate_Format(1);, HH:mm gives AFTime_Format(0);, and dd.MM.yyyy gives
		/// AFDate_FormatEx("dd.mm.yyyy");.
		/// </summary>
		private string CreateFormattingString()
		{
			var pdfFormat = FormatToPDF( this.Format );

			if( IsTimeOnlyFormat( this.Format ) )
			{
				var timeFormatString = GetTimeFormatTypeFromFormatString( pdfFormat );
				if( timeFormatString >= 0 )
				{
					return string.Format( "{0}({1});", "AFTime_Format", timeFormatString );
				}
				else
				{
					return "AFTime_FormatEx(\"" + pdfFormat + "\");";
				}
			}

			var dateFormatString = GetDateFormatTypeFromFormatString( pdfFormat );

			if( dateFormatString >= 0 )
			{
				return string.Format( "{0}({1});", "AFDate_Format", dateFormatString );
			}
			else
			{
				return "AFDate_FormatEx(\"" + pdfFormat + "\");";
			}
		}

		/// <summary>
		/// Date formats get a keystroke script that carries the explicit script format, while
		/// time-only formats use the time keystroke with no argument.
		/// </summary>
		private string CreateKeyStrokeString()
		{
			var pdfFormat = FormatToPDF( this.Format );

			if( !IsTimeOnlyFormat( this.Format ) )
			{
				// Create key stroke string for Date.
				return "AFDate_KeystrokeEx(\"" + pdfFormat + "\");";
			}
			else
			{
				// Create key stroke string for Time.
				return "AFTime_Keystroke();";
			}
		}

		#endregion

		#region private members

		private DateTime? m_value;
		/// <summary>
		/// Holds the .NET form of the format, with M for months; it is converted to the script form
		/// only when the scripts are written.
		/// </summary>
		private string m_format = "M/d/yy";

		#endregion
	}
}
