/*
 * Wraps a token as a numbered indirect object and writes it with its object number, generation,
 * and start and end markers. Writing records the stream offset where the object began. When a
 * write context is given, the body may be replaced by the context's encrypted form.
 */
using System;
using System.Globalization;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
	internal class ObjectToken : IDataToken<IToken>
	{
		/// <summary>
		/// Both arguments are required; a null reference or a null token throws.
		/// </summary>
		internal ObjectToken( IndirectObjectReference reference, IToken token )
		{
			if( reference == null )
				throw new ArgumentNullException( "reference" );

			if( token == null )
				throw new ArgumentNullException( "token" );

			this.IndirectObjectReference = reference;
			this.Data = token;
		}

		public IToken Data { get; private set; }

		internal long Index { get; private set; }

		internal IndirectObjectReference IndirectObjectReference { get; private set; }

		public void Write( Stream stream )
		{
			this.Write( stream, null );
		}

		internal void Write( Stream stream, PdfWriteContext writeContext )
		{
			if( stream == null )
				throw new ArgumentNullException( "stream" );

			// Captured before anything is written, so Index is the offset of the object number's
			// first byte. It stays 0 until Write runs.
			this.Index = stream.Position;

			WriterHelper.WriteText( stream, this.IndirectObjectReference.ObjectNumber.ToString( CultureInfo.InvariantCulture ) );
			WriterHelper.WriteSpace( stream );
			WriterHelper.WriteText( stream, this.IndirectObjectReference.Generation.ToString( CultureInfo.InvariantCulture ) );
			WriterHelper.WriteSpace( stream );
			WriterHelper.WriteText( stream, WriterHelper.ObjStart );
			WriterHelper.WriteNewLine( stream );

			// The unencrypted Data is written when no context is given, or when Encrypt returns
			// null.
			var tokenToWrite = ( writeContext == null ) ? this.Data : ( writeContext.Encrypt( this.Data, this.IndirectObjectReference ) ?? this.Data );
			tokenToWrite.Write( stream );

			WriterHelper.WriteNewLine( stream );
			WriterHelper.WriteText( stream, WriterHelper.ObjEnd );
			WriterHelper.WriteNewLine( stream );
		}
	}
}
