/*
 * Represents the pattern colour space in one of two forms: the bare Pattern name, or, when built
 * from a two-entry list, that name paired with a second name token. GetPaint turns colour operands
 * into a pattern paint. Write and GetPageTokenToWrite serialise the space, and GetPageTokenToWrite
 * prefers an indirect reference when one is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PatternColorSpace : ColorSpace
  {
    #region Public Fields

    internal const string Name = "Pattern";
    #endregion

    #region Constructors

    internal PatternColorSpace( IList<IToken> data )
    {
      // Null data or any other count leaves DataToken null, which is how PaintHelper creates the
      // bare form.
      if( data != null && data.Count == 2 )
      {
        var nameToken = data[ 0 ] as NameToken;
        if( nameToken == null )
          throw new ArgumentException( "A PatternColorSpace first data must be a NameToken.", "data" );

        if( nameToken.Data != Name )
          throw new ArgumentException( "A PatternColorSpace first data must be the name Pattern", "data" );

        var arrayToken = data[ 1 ] as NameToken;
        if( arrayToken == null )
          throw new ArgumentException( "A PatternColorSpace second data must be a NameToken.", "data" );

        DataToken = arrayToken;
      }
    }

    #endregion

    #region Private Properties

    private IToken DataToken
    {
      get;
    }

    #endregion

    #region Internal Methods

    internal override string GetName()
    {
      return Name;
    }

    internal override IList<ObjectToken> Write( Stream stream, PdfDocument pdfDoc, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions )
    {
      var objectTokens = new List<ObjectToken>();

      // Writes only when a reference exists and is not already in existingObjectTokens, so the
      // same object is not emitted twice. The bare form writes nothing and returns an empty list.
      if( ObjectReference != null && WriterHelper.IsObjectReferencePartOfList( ObjectReference, existingObjectTokens ) == false )
      {
        if( DataToken == null )
          return objectTokens;

        var arrayToken = new ArrayToken( new List<IToken>()
        {
          new NameToken( Name ),
          DataToken,
        } );

        objectTokens.Add( WriterHelper.WriteObjectToken( stream, ObjectReference, arrayToken, saveOptions.WriteContext ) );
      }

      return objectTokens;
    }

    internal override IToken GetPageTokenToWrite()
    {
      if( ObjectReference != null )
        return new IndirectObjectReferenceToken( ObjectReference );

      if( DataToken == null )
        return new NameToken( Name );

      return new ArrayToken( new List<IToken>()
      {
        new NameToken( Name ),
        DataToken,
      } );
    }

    internal override Paint GetPaint( IList<IToken> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      // The last name token is taken as the pattern name: for example, operands 0.5, 0.2, 0.1
      // followed by the name P1 give P1. All operands, numbers included, are kept in the paint.
      var patternName = parameters.OfType<NameToken>().LastOrDefault()?.Data;

      if( string.IsNullOrEmpty( patternName ) )
        throw new InvalidDataException( "Pattern color requires a pattern name." );

      return new PatternPaint( patternName, parameters );
    }

    #endregion
  }
}
