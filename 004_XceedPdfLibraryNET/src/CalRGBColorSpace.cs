/*
 * Holds a CalRGB color space built from its two-token array form, keeping the parameter dictionary
 * or its reference as DataObjectToken. Painting returns black regardless of the operands. On save,
 * Write emits the color space as its own indirect object plus the objects its data refers to.
 * GetPageTokenToWrite supplies what a page resource should hold: a reference when the space has
 * one, otherwise the inline array.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class CalRGBColorSpace : ColorSpace
  {
    #region Constants
    internal const string Name = "CalRGB";
    #endregion

    #region Constructors

    /// <summary>
    /// Expects exactly [ /CalRGB dictionary-or-reference ]; any other count, first token or second
    /// token type throws ArgumentException.
    /// </summary>
    internal CalRGBColorSpace( IList<IToken> data )
    {
      if( data == null )
        throw new ArgumentNullException( "data" );

      if( data.Count != 2 )
        throw new ArgumentException( string.Format( "A CalRGBColorSpace must be initialized with 2 Datas, not {0}.", data.Count ), "data" );

      NameToken colorSpaceDataToken = data[0] as NameToken;
      if( colorSpaceDataToken == null )
        throw new ArgumentException( "A CalRGBColorSpace first data must be a NameToken.", "data" );

      if( colorSpaceDataToken.Data != Name )
        throw new ArgumentException( "A CalRGBColorSpace first data must be the name CalRGB", "data" );

      IToken dataObjectToken = data[ 1 ];
      if( !( dataObjectToken is DictionaryToken ) && !( dataObjectToken is IndirectObjectReferenceToken ) )
        throw new ArgumentException( "An CalRGBColorSpace third data must be a DictionaryToken or an IndirectObjectReferenceToken.", "data" );

      DataObjectToken = dataObjectToken;
    }

    #endregion

    #region Properties

    private IToken DataObjectToken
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

      // Writes only when the space owns an indirect reference and that reference is not already
      // among existingObjectTokens, so an object already in the list is not emitted again;
      // otherwise the result is an empty list.
      if( this.ObjectReference != null && !WriterHelper.IsObjectReferencePartOfList( this.ObjectReference, existingObjectTokens ) )
      {
        ArrayToken dataToken = new ArrayToken( new List<IToken>
        {
          new NameToken( Name ),
          DataObjectToken
        } );

        writtenObjectTokens.Add( WriterHelper.WriteObjectToken( stream, this.ObjectReference, dataToken, saveOptions.WriteContext ) );

        // Objects reached from the data token are written after the color space object and
        // appended to the same result list.
        writtenObjectTokens.AddRange( WriterHelper.WriteIndirectObjectReferences( stream, pdfDoc, DataObjectToken, existingObjectTokens, saveOptions ) );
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
        DataObjectToken
      } );
    }

    #endregion
  }
}
