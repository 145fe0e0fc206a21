/*
 * Wraps a PDF stream object that page content draws by reference. While it is being constructed,
 * it hands the stream's resource dictionary to the document's resource repository, keyed by this
 * object's reference, so names used inside its content can be resolved later. ProcessContent
 * parses the stream's operators and runs them through a processor bound to that same reference and
 * to the page's space. Write emits the object, and on a full rewrite also the objects it points
 * to, skipping anything already written, and then clears IsDirty. The watermark, header and footer
 * tests only read the stream dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  // Represents an XObject as per specification.
  internal class XObject
  {
    #region Fields declaration

    readonly PdfDocument m_pdfDoc;
    #endregion

    #region Constructors

    internal XObject( PdfDocument pdfDoc, StreamToken streamToken, IndirectObjectReference objectReference )
    {
      if( pdfDoc == null )
        throw new ArgumentNullException( "pdfDoc" );

      if( streamToken == null )
        throw new ArgumentNullException( "streamToken" );

      if( objectReference == null )
        throw new ArgumentNullException( "objectReference" );

      // Assigned before resources are registered, because the inline branch below passes this
      // property to AddResources as the key for those resources.
      this.ObjectReference = objectReference;

      IToken resourceToken;
      // A stream without a /Resources entry is accepted, and no resources are registered for it.
      if( streamToken.StreamDictionary.TryGetValue( NameToken.Resources, out resourceToken ) )
      {
        DictionaryToken dictionaryToken = resourceToken as DictionaryToken;
        if( dictionaryToken != null )
        {
          pdfDoc.ResourceRepository.AddResources( dictionaryToken.Data, this.ObjectReference );
        }
        else
        {
          IndirectObjectReferenceToken indirectObjectReferenceToken = resourceToken as IndirectObjectReferenceToken;
          if( indirectObjectReferenceToken != null )
          {
            // An indirect /Resources value is resolved through the object finder; if it does not
            // hold a dictionary, construction fails with InvalidDataException.
            ObjectToken resToken = pdfDoc.ObjectFinder.GetIndirectObject( indirectObjectReferenceToken.Data );
            DictionaryToken resourceDictToken = resToken.Data as DictionaryToken;
            if( resourceDictToken == null )
              throw new InvalidDataException( "Indirect object data in a Resource must be a DictionaryToken." );

            pdfDoc.ResourceRepository.AddResources( resourceDictToken.Data, objectReference );
          }
        }
      }

      m_pdfDoc = pdfDoc;
      this.StreamToken = streamToken;
    }

    #endregion

    #region Properties

    internal PdfDocument Document
    {
      get { return m_pdfDoc; }
    }

    /// <summary>
    /// Not set anywhere in this class; Write resets it to false.
    /// </summary>
    internal bool IsDirty { get; set; }

    internal IndirectObjectReference ObjectReference { get; set; }

    internal StreamToken StreamToken { get; private set; }
    #endregion

    #region Methods

    /// <summary>
    /// Returns only the objects written by this call; existingObjectTokens lists objects already
    /// written, and this object is checked against it so it is not written twice.
    /// </summary>
    internal IList<ObjectToken> Write( Stream stream, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions )
    {
      List<ObjectToken> newObjectTokens = new List<ObjectToken>();

      // The cleaned token is computed once and is used both to follow references and to write this
      // object.
      IToken cleanedToken = WriterHelper.CleanTokenForSave( m_pdfDoc, this.ObjectReference, this.StreamToken, saveOptions );
      if( saveOptions.FullRewrite() )
      {
        // On a full rewrite the objects this one refers to are written first, and their tokens are
        // included in the returned list.
        newObjectTokens.AddRange( WriterHelper.WriteIndirectObjectReferences( stream, m_pdfDoc, cleanedToken, existingObjectTokens, saveOptions ) );
      }

      // Write the main object itself if was not already written as part of the afftected objects check [this will be always true in case of full rewrite]
      if( !WriterHelper.IsObjectReferencePartOfList( this.ObjectReference, existingObjectTokens ) )
      {
        newObjectTokens.Add( WriterHelper.WriteObjectToken( stream, this.ObjectReference, cleanedToken,
                                                            saveOptions.WriteContext ) );
      }

      // Cleared even when the object itself was skipped because it was already in the list.
      this.IsDirty = false;

      return newObjectTokens;
    }
    #endregion

    #region Internal Methods

    internal bool IsWatermark()
    {
      return this.IsAdobeCompoundType( NameToken.Watermark );
    }

    internal bool IsHeader()
    {
      return this.IsAdobeCompoundType( NameToken.Header );
    }

    internal bool IsFooter()
    {
      return this.IsAdobeCompoundType( NameToken.Footer );
    }

    /// <summary>
    /// Uses the page's document and resource repository rather than m_pdfDoc, and returns the
    /// processor after ProcessAll so callers read the collected results from it.
    /// </summary>
    internal PageContentOperatorProcessor ProcessContent( Page page )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      List<PageContentOperator> contentOperators = Page.ExtractPageContentOperators( page.Document, this.StreamToken );
      PageContentOperatorProcessor processor = new PageContentOperatorProcessor( page.Document.ResourceRepository, page.PageSpace, this.ObjectReference, null, null );
      processor.ProcessAll( contentOperators );

      return processor;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Walks /PieceInfo, then /ADBE_CompoundType, then /Private; a missing key, or a level not held
    /// as a DictionaryToken, returns false instead of throwing. For /PieceInfo &lt;&lt;
    /// /ADBE_CompoundType &lt;&lt; /Private /Header &gt;&gt; &gt;&gt;, IsHeader returns true and
    /// IsWatermark returns false.
    /// </summary>
    private bool IsAdobeCompoundType( NameToken expectedType )
    {
      // An XObject is an Adobe Compound Type if its StreamData contains the 
      // key-valuepairs /PieceInfo/<</ADBE_CompoundType/Private/<token>>>>
      // where <token> is one of either /Watermark, /Header or /Footer.
      IToken pieceInfoToken;
      if( !this.StreamToken.StreamDictionary.TryGetValue( NameToken.PieceInfo, out pieceInfoToken ) )
        return false;

      DictionaryToken pieceInfoDictionary = pieceInfoToken as DictionaryToken;
      if( pieceInfoDictionary == null )
        return false;

      IToken compoundTypeToken;
      if( !pieceInfoDictionary.TryGetValue( NameToken.AdobeCompoundType, out compoundTypeToken ) )
        return false;

      DictionaryToken compoundTypeDictionary = compoundTypeToken as DictionaryToken;
      if( compoundTypeDictionary == null )
        return false;

      IToken privateToken;
      if( !compoundTypeDictionary.TryGetValue( NameToken.Private, out privateToken ) )
        return false;

      return expectedType.Equals( privateToken );
    }

    #endregion
  }
}
