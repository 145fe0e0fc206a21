/*
 * Represents a content-stream operator by its text, compared ordinally and written as a bare
 * keyword through WriterHelper.WriteText.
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
			// Writes the bare Data as a keyword, the same text that ToString returns.
			WriterHelper.WriteText( stream, this.Data );
		}

		internal static readonly OperatorToken R = new OperatorToken( "R" );
	}
}
