/*
 * Holds what is read from one cross-reference section of a PDF file: the byte offset of each
 * in-use and free object, keyed by object number and generation, plus references taken from the
 * trailer. Entries arrive either as three-token rows from a table subsection or directly by
 * number. Duplicates are ignored unless the caller is updating, in which case the offset is
 * overwritten and the object is recorded. Setting the trailer fills CatalogRoot, DocumentInfo,
 * EncryptionObjectReference, DocumentId and the previous section offset, and GetEncryptionObject
 * then combines the Encrypt reference, the first ID entry and the load password into an Encryption
 * instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>Represents the cross reference table of a PDF document.</summary>
  internal class CrossReferenceTable
  {
    private IDictionary<NameToken, IToken> m_trailer;

    /// <summary>
    /// The offset is checked before the maps are created, so a negative offset throws before
    /// anything is built.
    /// </summary>
    internal CrossReferenceTable( long startXRefIndex )
    {
      this.SetIndex( startXRefIndex );

      // Values in both maps are the byte offsets given in the table rows.
      this.FreeIndirectObjectReferences = new Dictionary<IndirectObjectReference, long>();
      this.UsedIndirectObjectReferences = new Dictionary<IndirectObjectReference, long>();
      this.UpdatedIndirectObjects = new List<IndirectObjectReference>();
    }

    internal IndirectObjectReference CatalogRoot {get; private set;}

    /// <summary>Gets The document id entry.</summary>
    internal ArrayToken DocumentId
    {
      get;
      private set;
    }

    internal IndirectObjectReference DocumentInfo {get; private set;}
    internal IndirectObjectReference EncryptionObjectReference {get; private set;}
    internal Dictionary<IndirectObjectReference, long> FreeIndirectObjectReferences {get;}
    internal long Index {get; private set;}

    /// <summary>
    /// The sum of the free and in-use entries.
    /// </summary>
    internal int IndirectObjectReferenceCount {get {return this.FreeIndirectObjectReferences.Count + this.UsedIndirectObjectReferences.Count;} }

    internal long PreviousCrossReferenceTableIndex {get; private set;}

    /// <summary>Gets and sets the trailer for the CrossReferenceTable.</summary>
    internal IDictionary<NameToken, IToken> Trailer
    {
      get
      {
        return this.m_trailer;
      }
      set
      {
        this.m_trailer = value;
        // A null trailer is stored but leaves the values derived from an earlier trailer in place;
        // keys missing from a new trailer also keep their earlier values, except the previous
        // offset.
        if( this.m_trailer != null )
        {
          if( this.m_trailer.TryGetValue( NameToken.Root, out var rootToken ) )
          {
            // Entries that are not indirect references are ignored.
            var rootIndirectObjectReferenceToken = rootToken as IndirectObjectReferenceToken;
            if( rootIndirectObjectReferenceToken != null )
              this.CatalogRoot = rootIndirectObjectReferenceToken.Data;
          }

          if( this.m_trailer.TryGetValue( NameToken.Info, out var infoToken ) )
          {
            var infoIndirectObjectReferenceToken = infoToken as IndirectObjectReferenceToken;
            if( infoIndirectObjectReferenceToken != null )
              this.DocumentInfo = infoIndirectObjectReferenceToken.Data;
          }

          if( this.m_trailer.TryGetValue( NameToken.Encrypt, out var encryptToken ) )
          {
            var encryptIndirectObjectReferenceToken = encryptToken as IndirectObjectReferenceToken;
            if( encryptIndirectObjectReferenceToken != null )
              this.EncryptionObjectReference = encryptIndirectObjectReferenceToken.Data;
          }

          if( this.m_trailer.TryGetValue( NameToken.Id, out var idToken ) )
          {
            var idArrayToken = idToken as ArrayToken;
            if( idArrayToken != null )
              this.DocumentId = idArrayToken;
          }

          // Prev is read as a number; when it is absent or not a number, the offset becomes -1,
          // meaning no previous offset was found.
          if( this.m_trailer.TryGetValue( NameToken.Prev, out var lengthToken ) )
          {
            var numberToken = lengthToken as NumberToken;
            if( numberToken != null )
            {
              this.PreviousCrossReferenceTableIndex = ( long )numberToken.Data;
              // Returning here skips the -1 default below.
              return;
            }
          }

          this.PreviousCrossReferenceTableIndex = -1;
        }
      }
    }

    internal IList<IndirectObjectReference> UpdatedIndirectObjects {get; private set;}
    internal Dictionary<IndirectObjectReference, long> UsedIndirectObjectReferences {get;}

    internal void AddOrUpdateIndirectObjectReference( IList<IToken> tokens, ref long objectNumberId, bool isUpdating = false )
    {
      // A row is exactly an offset, a generation and a keyword, as in "0000001234 00000 n".
      if( ( tokens == null ) || ( tokens.Count != 3 ) )
        throw new InvalidDataException( "tokens read for CrossReference Table SubSection are invalid." );

      var indexToken = tokens[ 0 ] as NumberToken;
      if( indexToken == null )
        throw new InvalidDataException( "Index token for CrossReference Table SubSection is invalid" );

      var generationToken = tokens[ 1 ] as NumberToken;
      if( generationToken == null )
        throw new InvalidDataException( "Generation token for CrossReference Table SubSection is invalid" );

      var usedToken = tokens[ 2 ] as OperatorToken;
      if( usedToken == null )
        throw new InvalidDataException( "Used token for CrossReference Table SubSection is invalid" );

      // The generation is truncated to ushort; "n" means in use, and any other keyword is treated
      // as free.
      var index = ( long )indexToken.Data;
      var generation = ( ushort )generationToken.Data;
      var inUse = ( usedToken.Data == "n" );
      // The object number comes from the caller's running counter, not from the row; e.g. a
      // subsection starting at 10 with the row "0000001234 00000 n" records object 10, generation
      // 0, at offset 1234, and leaves the counter at 11.
      var objRef = new IndirectObjectReference( objectNumberId, generation );

      if( inUse )
      {
        // On plain reads the first occurrence wins; with isUpdating a repeat overwrites the offset
        // and is listed in UpdatedIndirectObjects, once for each repeated update.
        if( !this.UsedIndirectObjectReferences.ContainsKey( objRef ) )
          this.UsedIndirectObjectReferences.Add( objRef, index );
        else if( isUpdating )
        {
          this.UsedIndirectObjectReferences[ objRef ] = index;
          this.UpdatedIndirectObjects.Add( objRef );
        }
      }
      else
      {
        if( !this.FreeIndirectObjectReferences.ContainsKey( objRef ) )
          this.FreeIndirectObjectReferences.Add( objRef, index );
        else if( isUpdating )
        {
          this.FreeIndirectObjectReferences[ objRef ] = index;
          this.UpdatedIndirectObjects.Add( objRef );
        }
      }

      // Incremented for every row, including free and duplicate ones, so numbering stays aligned
      // with the row's position.
      objectNumberId++;
    }

    /// <summary>
    /// Adds one entry by explicit number; if an entry for the same reference already exists, it is
    /// kept and this call does nothing.
    /// </summary>
    internal void AddIndirectObjectReference( long objectNumberId, ushort generation, long index, bool isInUse = true )
    {
      var objRef = new IndirectObjectReference( objectNumberId, generation );

      if( isInUse )
      {
        if( !this.UsedIndirectObjectReferences.ContainsKey( objRef ) )
          this.UsedIndirectObjectReferences.Add( objRef, index );
      }
      else
      {
        if( !this.FreeIndirectObjectReferences.ContainsKey( objRef ) )
          this.FreeIndirectObjectReferences.Add( objRef, index );
      }
    }

    /// <summary>
    /// Gets the encryption object.
    /// </summary>
    internal Encryption GetEncryptionObject( PdfDocument pdfDoc, LoadOptions loadOptions )
    {
      if( pdfDoc == null )
        throw new ArgumentNullException( "pdfDoc" );

      // A table whose trailer has no Encrypt reference gives null.
      if( this.EncryptionObjectReference == null )
        return null;

      var encryptionObject = pdfDoc.ObjectFinder.GetIndirectObject( this.EncryptionObjectReference );
      if( encryptionObject == null )
        throw new InvalidDataException( "Can't find Encryption object in PDF." );

      var encryptionDictionaryToken = encryptionObject.Data as DictionaryToken;
      if( encryptionDictionaryToken == null )
        throw new InvalidDataException( "Encryption object must be a DictionaryToken." );

      byte[] sanitizedDocumentId = null;
      // The first ID string is used only when the ID array holds exactly two entries; otherwise
      // null is passed on.
      if( ( this.DocumentId != null ) && ( this.DocumentId.Length == 2 ) )
      {
        var idToken0AsHex = this.DocumentId[ 0 ] as HexadecimalToken;
        if( idToken0AsHex != null )
          sanitizedDocumentId = idToken0AsHex.DataBytes;
        else
        {
          var idToken0AsString = this.DocumentId[ 0 ] as StringToken;
          if( idToken0AsString != null )
            sanitizedDocumentId = StringHelper.Iso88591.GetBytes( idToken0AsString.Data );
          else
            throw new InvalidDataException( "Unknown Token type for DocumentId." );
        }
      }

      // A missing LoadOptions gives a null password.
      return Encryption.Create( encryptionDictionaryToken.Data, sanitizedDocumentId, loadOptions == null ? null : loadOptions.Password );
    }

    internal void SetIndex( long startXRefIndex )
    {
      // Zero is accepted; only negative offsets throw.
      if( startXRefIndex < 0 )
        throw new ArgumentOutOfRangeException( "CrossReferenceTable Index must be greater than 0." );

      this.Index = startXRefIndex;
    }

    internal long GetBiggestObjNumber()
    {
      // The largest object number across in-use and free entries, or 0 when both are empty; e.g.
      // in-use numbers {1, 2, 5} and free numbers {0, 7} give 7.
      var usedAndFree = this.UsedIndirectObjectReferences.Select( ( kvp ) => kvp.Key.ObjectNumber ).DefaultIfEmpty( 0 ).Max();
      var usedAndOccupied = this.FreeIndirectObjectReferences.Select( ( kvp ) => kvp.Key.ObjectNumber ).DefaultIfEmpty( 0 ).Max();

      return System.Math.Max( usedAndFree, usedAndOccupied );
    }

    internal void SetDocumentId( ArrayToken documentId )
    {
      if( documentId == null )
        throw new ArgumentNullException( "documentId" );

      this.DocumentId = documentId;
    }
  }
}
