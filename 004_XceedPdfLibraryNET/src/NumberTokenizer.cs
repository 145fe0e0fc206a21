/*
 * Reads one number from raw file bytes starting at a caller-supplied position, advancing that
 * position past the bytes consumed. It collects accepted bytes into text and parses them as an
 * invariant-culture double. An E or e is taken as an exponent at most once, and only when
 * StartsExponent finds a digit after it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
	internal static class NumberTokenizer
	{
		internal static NumberToken GetNextToken( byte[] inputBytes, ref long inputBytesPosition )
		{
			if( inputBytes == null )
				throw new ArgumentNullException( "inputBytes" );

			if( inputBytes.Length == 0 )
				throw new ArgumentException( "inputBytes must not be empty.", "inputBytes" );

			if( ( inputBytesPosition < 0 ) || ( inputBytesPosition >= inputBytes.Length ) )
				throw new ArgumentOutOfRangeException( "inputBytesPosition", inputBytesPosition, "inputBytesPosition must be within the input bytes." );

			var buffer = new StringBuilder();
			bool sawExponent = false;

			// Stops at the first byte that is not accepted, leaving the position on it. For
			// example, "1.5e-3 " yields 0.0015 with the position on the space. If the very first
			// byte is rejected, the buffer is empty and parsing throws InvalidDataException.
			while( inputBytesPosition < inputBytes.Length )
			{
				byte inputByte = inputBytes[ ( int )inputBytesPosition ];
				if( ( inputByte == ( byte )'E' ) || ( inputByte == ( byte )'e' ) )
				{
					// For "12e" at the end of input, or "2ex", the e is not consumed, so the text
					// parsed is "12" or "2".
					if( sawExponent || !StartsExponent( inputBytes, inputBytesPosition ) )
						break;

					sawExponent = true;
				}
				else if( !ScannerHelper.IsNumberOrNumberSign( inputByte ) )
				{
					break;
				}

				buffer.Append( ( char )inputByte );
				inputBytesPosition++;
			}

			const NumberStyles g_numberStyle =
				NumberStyles.AllowLeadingWhite |
				NumberStyles.AllowTrailingWhite |
				NumberStyles.AllowLeadingSign |
				NumberStyles.AllowDecimalPoint |
				NumberStyles.AllowThousands |
				NumberStyles.AllowExponent;

			double value;
			if( !double.TryParse( buffer.ToString(), g_numberStyle, CultureInfo.InvariantCulture, out value ) )
				throw new InvalidDataException( "number is invalid." );

			return new NumberToken( value, null );
		}

		/// <summary>
		/// Looks past an optional sign for a digit: "e+5" and "e7" qualify, but "e+" at the end of
		/// input and "ex" do not.
		/// </summary>
		private static bool StartsExponent( byte[] inputBytes, long exponentPosition )
		{
			long digitPosition = ( exponentPosition + 1 );
			if( digitPosition >= inputBytes.Length )
				return false;

			if( ( inputBytes[ ( int )digitPosition ] == ( byte )'+' ) || ( inputBytes[ ( int )digitPosition ] == ( byte )'-' ) )
			{
				digitPosition++;
			}

			return ( digitPosition < inputBytes.Length )
				&& ( inputBytes[ ( int )digitPosition ] >= ( byte )'0' )
				&& ( inputBytes[ ( int )digitPosition ] <= ( byte )'9' );
		}
	}
}
