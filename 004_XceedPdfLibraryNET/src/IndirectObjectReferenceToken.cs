/*
 * Wraps a non-null object reference and writes it in reference syntax "objectNumber generation R",
 * for example "12 0 R".
 */
using System;
using System.Globalization;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal class IndirectObjectReferenceToken : IDataToken<IndirectObjectReference>
  {
    internal IndirectObjectReferenceToken( IndirectObjectReference data )
    {
      if( data == null )
        throw new ArgumentNullException( nameof( data ) );

      this.Data = data;
    }

    public IndirectObjectReference Data { get; }

    public override string ToString()
    {
      return this.Data.ToString();
    }

    /// <summary>
    /// Numbers are formatted with the invariant culture, so the output does not depend on the
    /// machine's regional settings.
    /// </summary>
    public void Write( Stream stream )
    {
      WriterHelper.WriteText( stream, this.Data.ObjectNumber.ToString( CultureInfo.InvariantCulture ) );
      WriterHelper.WriteSpace( stream );
      WriterHelper.WriteText( stream, this.Data.Generation.ToString( CultureInfo.InvariantCulture ) );
      WriterHelper.WriteSpace( stream );
      WriterHelper.WriteText( stream, "R" );
    }
  }
}
