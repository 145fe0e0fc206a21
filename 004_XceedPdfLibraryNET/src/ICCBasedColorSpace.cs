/*
 * Models an ICC-based color space whose profile lives in a separate stream. The constructor
 * resolves that stream through the object finder only to read its N entry, which fixes
 * ColorComponentCount at 1, 3 or 4. GetPaint then treats the operands as gray, RGB or CMYK by that
 * count and reuses the device conversions. For saving, the space keeps only the stream reference
 * and writes it back either as its own indirect object or as an inline array.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class ICCBasedColorSpace : ColorSpace
  {
    #region Constants
    internal const string Name = "ICCBased";
    #endregion

    #region Constructors

    /// <summary>
    /// Expects [ /ICCBased reference ]; a wrong count or token type throws ArgumentException, and a
    /// reference that does not resolve to a stream throws InvalidOperationException.
    /// </summary>
    internal ICCBasedColorSpace( IObjectFinder objectFinder, IList<IToken> data )
    {
      if( objectFinder == null )
        throw new ArgumentNullException( "objectFinder" );

      if( data == null )
        throw new ArgumentNullException( "data" );

      if( data.Count != 2 )
        throw new ArgumentException( string.Format( "A ICCBasedColorSpace must be initialized with 2 Datas, not {0}.", data.Count ), "data" );

      NameToken colorSpaceDataToken = data[ 0 ] as NameToken;
      if( colorSpaceDataToken == null )
        throw new ArgumentException( "A ICCBasedColorSpace first data must be a NameToken.", "data" );

      if( colorSpaceDataToken.Data != Name )
        throw new ArgumentException( "A ICCBasedColorSpace first data must be the name ICCBased", "data" );

      IndirectObjectReferenceToken indirectObjectReferenceToken = data[ 1 ] as IndirectObjectReferenceToken;
      if( indirectObjectReferenceToken == null )
        throw new ArgumentException( "A ICCBasedColorSpace second data must be an IndirectObjectReferenceToken.", "data" );

      StreamToken streamToken = objectFinder.GetIndirectObject( indirectObjectReferenceToken.Data ).Data as StreamToken;
      if( streamToken == null )
        throw new InvalidOperationException( "A ICCBasedColorSpace second data must contain a StreamToken." );

      DataObjectToken = indirectObjectReferenceToken;

      IToken ccaToken;
      NumberToken integerToken;
      // Short-circuit evaluation assigns integerToken before its value is compared, so it is set
      // whenever the check passes. A missing N, a non-number N, or a value such as 2 throws.
      if( !( streamToken.StreamDictionary.TryGetValue( NameToken.N, out ccaToken ) && ( integerToken = ccaToken as NumberToken ) != null && ( integerToken.Data == 1 || integerToken.Data == 3 || integerToken.Data == 4 ) ) )
      {
        throw new InvalidOperationException( "A ICCBasedColorSpace StreamToken must contain a N value for 1, 3 or 4 values." );
      }
      // Example: N = 4 stores 4, so GetPaint then requires four operands and converts them as
      // CMYK.
      ColorComponentCount = ( ushort )integerToken.Data;
    }

    #endregion

    #region Properties

    internal ushort ColorComponentCount
    {
      get;
    }

    private IndirectObjectReferenceToken DataObjectToken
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
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      // The operand count must match the profile's N exactly before any conversion runs.
      if( parameters.Count != ColorComponentCount )
        throw new ArgumentException( string.Format( "ICCBasedColorSpace parameters must contain {0} items.", ColorComponentCount ), "parameters" );

      switch( parameters.Count )
      {
        case 1:
          return new RGBPaint( DeviceGrayColorSpace.ColorFromParameters( parameters ) );

        case 3:
          return new RGBPaint( DeviceRGBColorSpace.ColorFromParameters( parameters ) );

        case 4:
          return new RGBPaint( DeviceCMYKColorSpace.ColorFromParameters( parameters ) );

        default:
          throw new NotSupportedException( );
      }
    }

    internal override IList<ObjectToken> Write( Stream stream, PdfDocument pdfDoc, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions )
    {
      List<ObjectToken> writtenObjectTokens = new List<ObjectToken>( );

      // Nothing is written unless the space has its own reference that is not already in
      // existingObjectTokens; the referenced profile objects follow the array object.
      if( this.ObjectReference != null && !WriterHelper.IsObjectReferencePartOfList( this.ObjectReference, existingObjectTokens ) )
      {
        ArrayToken dataToken = new ArrayToken( new List<IToken> { new NameToken( Name ), DataObjectToken } );

        writtenObjectTokens.Add( WriterHelper.WriteObjectToken( stream, this.ObjectReference, dataToken, saveOptions.WriteContext ) );

        writtenObjectTokens.AddRange( WriterHelper.WriteIndirectObjectReferences( stream, pdfDoc, DataObjectToken, existingObjectTokens, saveOptions ) );
      }

      return writtenObjectTokens;
    }

    internal override IToken GetPageTokenToWrite( )
    {
      if( this.ObjectReference != null )
      {
        return new IndirectObjectReferenceToken( ObjectReference );
      }

      // Without its own reference the space is emitted inline as [ /ICCBased reference ], still
      // pointing at the profile stream.
      return new ArrayToken( new List<IToken> { new NameToken( Name ), DataObjectToken } );
    }

    #endregion
  }
}
