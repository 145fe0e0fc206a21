/*
 * Holds an Indexed color space in its four-token array form: base space, highest index and lookup
 * table, each kept as the token read from the document. No palette lookup is done; GetPaint
 * returns black whatever the index. The class carries those tokens through a save: Write emits the
 * array as its own indirect object, then any objects referenced by the base or lookup token.
 * GetPageTokenToWrite gives either the reference or the inline array.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class IndexedColorSpace : ColorSpace
  {
    #region Constants
    internal const string Name = "Indexed";
    #endregion

    #region Constructors

    /// <summary>
    /// Expects [ /Indexed base hival lookup ]: base may be a name, array or reference; hival a
    /// number; lookup a stream, string, hexadecimal string or reference. Anything else throws
    /// ArgumentException.
    /// </summary>
    internal IndexedColorSpace( IList<IToken> data)
    {
      if( data == null )
        throw new ArgumentNullException( "data" );

      if( data.Count != 4 )
        throw new ArgumentException( string.Format( "An IndexedColorSpace must be initialized with 4 Datas, not {0}.", data.Count ), "data" );

      NameToken colorSpaceDataToken = data[ 0 ] as NameToken;
      if( colorSpaceDataToken == null )
        throw new ArgumentException( "An IndexedColorSpace first data must be a NameToken.", "data" );

      if( colorSpaceDataToken.Data != Name )
        throw new ArgumentException( "An IndexedColorSpace first data must be the name Indexed", "data" );

      IToken baseDataToken = data[ 1 ];
      if( !( baseDataToken is NameToken ) && !( baseDataToken is ArrayToken ) && !( baseDataToken is IndirectObjectReferenceToken ) )
        throw new ArgumentException( "An IndexedColorSpace second data must be a NameToken, an ArrayToken or an IndirectObjectReferenceToken.", "data" );

      BaseDataToken = baseDataToken;

      NumberToken hivalDataToken = data[ 2 ] as NumberToken;
      if( hivalDataToken == null )
        throw new ArgumentException( "An IndexedColorSpace third data must be a NumberToken.", "data" );

      HivalDataToken = hivalDataToken;

      IToken lookupDataToken = data[ 3 ];
      if( !( lookupDataToken is StreamToken ) && !( lookupDataToken is StringToken ) && !( lookupDataToken is HexadecimalToken ) && !( lookupDataToken is IndirectObjectReferenceToken ) )
        throw new ArgumentException( "An IndexedColorSpace third data must be a StreamToken, StringToken or an IndirectObjectReferenceToken.", "data" );

      LookupDataToken = lookupDataToken;
    }

    #endregion

    #region Properties

    internal IToken BaseDataToken
    {
      get;
    }

    /// <summary>
    /// Highest valid index, kept as the original number token and written back unchanged.
    /// </summary>
    internal NumberToken HivalDataToken
    {
      get;
    }

    internal IToken LookupDataToken
    {
      get;
    }

    #endregion

    #region Methods

    internal override string GetName()
    {
      return Name;
    }

    internal override Paint GetPaint( IList<IToken> parameters )
    {
      return new RGBPaint( Color.Black );
    }

    internal override IList<ObjectToken> Write( Stream stream, PdfDocument pdfDoc, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions )
    {
      List<ObjectToken> writtenObjectTokens = new List<ObjectToken>( );

      // Writes only when the space has its own reference that is not already in
      // existingObjectTokens; otherwise the result is an empty list.
      if( this.ObjectReference != null && !WriterHelper.IsObjectReferencePartOfList( this.ObjectReference, existingObjectTokens ) )
      {
        ArrayToken dataToken = new ArrayToken( new List<IToken>
        {
          new NameToken( Name ),
          BaseDataToken,
          HivalDataToken,
          LookupDataToken
        } );

        writtenObjectTokens.Add( WriterHelper.WriteObjectToken( stream, ObjectReference, dataToken, saveOptions.WriteContext ) );

        // Objects referenced by the base token are written before those of the lookup token, and
        // both come after the array object; the hival token is not passed here.
        writtenObjectTokens.AddRange( WriterHelper.WriteIndirectObjectReferences( stream, pdfDoc, BaseDataToken, existingObjectTokens, saveOptions ) );
        writtenObjectTokens.AddRange( WriterHelper.WriteIndirectObjectReferences( stream, pdfDoc, LookupDataToken, existingObjectTokens, saveOptions ) );
      }

      return writtenObjectTokens;
    }

    internal override IToken GetPageTokenToWrite( )
    {
      if( this.ObjectReference != null )
      {
        return new IndirectObjectReferenceToken( this.ObjectReference );
      }

      return new ArrayToken( new List<IToken>
      {
        new NameToken( Name ),
        BaseDataToken,
        HivalDataToken,
        LookupDataToken
      } );
    }

    #endregion
  }
}
