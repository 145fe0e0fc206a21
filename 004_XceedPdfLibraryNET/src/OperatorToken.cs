/*
 * Represents a content-stream operator by its text, compared ordinally and written through
 * WriterHelper.EscapeText.
 */
using System.IO;

namespace Xceed.PdfLibrary.NET
{
	internal class OperatorToken : IDataToken<string>
	{
		internal OperatorToken( string data )
		{
			// Null becomes the empty string, so Equals and GetHashCode never see null.
			this.Data = data ?? string.Empty;
		}

		public string Data { get; private set; }

		public override string ToString()
		{
			return this.Data;
		}

		public override bool Equals( object obj )
		{
			var @operator = obj as OperatorToken;
			if( @operator == null )
				return false;

			return ( @operator.Data == this.Data );
		}

		public override int GetHashCode()
		{
			return this.Data.GetHashCode();
		}

		public void Write( Stream stream )
		{
			// Writes the escaped Data wrapped in parentheses, whereas ToString returns the bare
			// text.
			WriterHelper.WriteText( stream, "(" + WriterHelper.EscapeText( this.Data ) + ")" );
		}

		internal static readonly OperatorToken R = new OperatorToken( "R" );
	}
}
