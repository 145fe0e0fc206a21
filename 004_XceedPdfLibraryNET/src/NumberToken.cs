/*
 * Holds a PDF number as a double, with an optional .NET numeric format string that, when present,
 * decides the text written for it.
 */
using System;
using System.Globalization;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
	internal sealed class NumberToken : IDataToken<double>
	{
		internal NumberToken( double data, string format = null )
		{
			this.Data = data;
			this.Format = format;
		}

		public double Data { get; private set; }

		internal string Format { get; private set; }

		/// <summary>
		/// Uses the invariant culture so a value such as 0.5 always prints as "0.5", never with a
		/// comma.
		/// </summary>
		public override string ToString()
		{
			return this.Data.ToString( CultureInfo.InvariantCulture );
		}

		public void Write( Stream stream )
		{
			// A non-empty Format wins: for example, Data 1.5 with Format "0.00" writes "1.50".
			// Without one, WriterHelper.WriteNumber decides the text.
			if( !string.IsNullOrEmpty( this.Format ) )
			{
				WriterHelper.WriteText( stream, this.Data.ToString( this.Format, CultureInfo.InvariantCulture ) );
			}
			else
			{
				WriterHelper.WriteNumber( stream, this.Data );
			}
		}

		/// <summary>
		/// Unwraps a token expected to hold a number. A null token, or any token that is not a
		/// NumberToken, raises ArgumentException.
		/// </summary>
		internal static double ReadNumber( IToken token )
		{
			NumberToken numberToken = token as NumberToken;
			if( token as NumberToken == null )
			{
				throw new ArgumentException( "The token is expected to be a NumberToken.", "token" );
			}

			return numberToken.Data;
		}
	}
}
