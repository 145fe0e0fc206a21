/*
 * Removes embedded files and file attachments from the document's object structure. The catalog
 * and page entry points edit the dictionaries they are given in place. They drop the AF key, the
 * EmbeddedFiles entry of the Names dictionary, and annotations whose subtype is FileAttachment,
 * resolving indirect annotations through the document's object finder. CleanToken instead rebuilds
 * a whole token tree, dropping the AF, EF and EmbeddedFiles keys at every level. It also drops any
 * dictionary value or array element that is an indirect reference to an object
 * IsEmbeddedFileObject accepts.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfAEmbeddedFileCleaner
  {
    /// <summary>
    /// AF is removed before the names tree is cleaned. A null catalog is a no-op because both
    /// helpers return early on null.
    /// </summary>
    internal static void CleanCatalogDictionary( IDictionary<NameToken, IToken> dictionary )
    {
      CleanOwnerDictionary( dictionary );
      RemoveEmbeddedFilesNameTree( dictionary );
    }

    internal static void CleanOwnerDictionary( IDictionary<NameToken, IToken> dictionary )
    {
      if( dictionary == null )
        return;

      dictionary.Remove( NameToken.AF );
    }

    /// <summary>
    /// A null page dictionary is a no-op. A null document throws ArgumentNullException only once an
    /// annotation is actually examined.
    /// </summary>
    internal static void CleanPageDictionary( PdfDocument document, IDictionary<NameToken, IToken> pageDictionary )
    {
      CleanOwnerDictionary( pageDictionary );
      RemoveFileAttachmentAnnotations( document, pageDictionary );
    }

    /// <summary>
    /// A stream matches when its Type is the EmbeddedFile name. A dictionary matches when it
    /// contains an EF key. Every other token, including null, returns false.
    /// </summary>
    internal static bool IsEmbeddedFileObject( IToken token )
    {
      StreamToken streamToken = token as StreamToken;
      if( streamToken != null )
      {
        IToken typeToken;
        if( streamToken.StreamDictionary.TryGetValue( NameToken.Type, out typeToken ) )
        {
          NameToken typeName = typeToken as NameToken;
          if( typeName != null )
            return typeName.Equals( NameToken.EmbeddedFile );
        }

        return false;
      }

      DictionaryToken dictionaryToken = token as DictionaryToken;
      return ( dictionaryToken != null ) && dictionaryToken.Data.ContainsKey( NameToken.EF );
    }

    /// <summary>
    /// A Names value that is not a direct dictionary, such as an indirect reference, is removed
    /// entirely instead of being followed.
    /// </summary>
    internal static void RemoveEmbeddedFilesNameTree( IDictionary<NameToken, IToken> catalogDictionary )
    {
      if( catalogDictionary == null )
        return;

      IToken namesToken;
      if( !catalogDictionary.TryGetValue( NameToken.Names, out namesToken ) )
        return;

      DictionaryToken namesDictionary = namesToken as DictionaryToken;
      if( namesDictionary == null )
      {
        catalogDictionary.Remove( NameToken.Names );
        return;
      }

      Dictionary<NameToken, IToken> cleanedDictionary = new Dictionary<NameToken, IToken>( namesDictionary.Data );
      cleanedDictionary.Remove( NameToken.EmbeddedFiles );

      // When EmbeddedFiles was the only entry, the whole Names key is dropped instead of leaving
      // an empty dictionary.
      if( cleanedDictionary.Count == 0 )
      {
        catalogDictionary.Remove( NameToken.Names );
      }
      else
      {
        catalogDictionary[ NameToken.Names ] = new DictionaryToken( cleanedDictionary );
      }
    }

    internal static void RemoveFileAttachmentAnnotations( PdfDocument document, IDictionary<NameToken, IToken> pageDictionary )
    {
      if( pageDictionary == null )
        return;

      IToken annotationsToken;
      if( !pageDictionary.TryGetValue( NameToken.Annots, out annotationsToken ) )
        return;

      ArrayToken annotationsArray = annotationsToken as ArrayToken;
      // An Annots value that is not a direct array, such as an indirect reference, is left
      // unchanged.
      if( annotationsArray == null )
        return;

      List<IToken> cleanedAnnotations = new List<IToken>();
      foreach( IToken annotationToken in annotationsArray.Data )
      {
        if( IsFileAttachmentAnnotation( document, annotationToken ) )
          continue;

        cleanedAnnotations.Add( annotationToken );
      }

      // For example, with 3 annotations and 1 attachment, Annots becomes a 2-element array. With
      // no attachments the key is left untouched, and when all are attachments the key is removed.
      // Kept entries stay in their original form, so references remain references.
      if( cleanedAnnotations.Count == 0 )
      {
        pageDictionary.Remove( NameToken.Annots );
      }
      else if( cleanedAnnotations.Count != annotationsArray.Data.Count )
      {
        pageDictionary[ NameToken.Annots ] = new ArrayToken( cleanedAnnotations );
      }
    }

    /// <summary>
    /// Null returns null, and the container cleaners drop null results. Only dictionaries, arrays
    /// and streams are rebuilt; other tokens are returned as they are.
    /// </summary>
    internal static IToken CleanToken( PdfDocument document, IToken token )
    {
      if( token == null )
        return null;

      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
        return CleanDictionaryToken( document, dictionaryToken );

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null )
        return CleanArrayToken( document, arrayToken );

      StreamToken streamToken = token as StreamToken;
      if( streamToken != null )
        return CleanStreamToken( document, streamToken );

      return token;
    }

    /// <summary>
    /// Accepts a direct dictionary or an indirect reference resolved through the object finder. An
    /// unresolvable reference, a non-dictionary target or a missing or non-name Subtype returns
    /// false.
    /// </summary>
    private static bool IsFileAttachmentAnnotation( PdfDocument document, IToken annotationToken )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      DictionaryToken annotationDictionary = null;
      DictionaryToken dictionaryToken = annotationToken as DictionaryToken;
      if( dictionaryToken != null )
      {
        annotationDictionary = dictionaryToken;
      }
      else
      {
        IndirectObjectReferenceToken referenceToken = annotationToken as IndirectObjectReferenceToken;
        if( referenceToken != null )
        {
          ObjectToken indirectObject = document.ObjectFinder.GetIndirectObject( referenceToken.Data );
          annotationDictionary = ( indirectObject == null ) ? null : indirectObject.Data as DictionaryToken;
        }
      }

      if( annotationDictionary == null )
        return false;

      IToken subtypeToken;
      if( annotationDictionary.TryGetValue( NameToken.Subtype, out subtypeToken ) )
      {
        NameToken subtypeName = subtypeToken as NameToken;
        if( subtypeName != null )
          return subtypeName.Equals( NameToken.FileAttachment );
      }

      return false;
    }

    private static IToken CleanDictionaryToken( PdfDocument document, DictionaryToken dictionaryToken )
    {
      if( dictionaryToken == null )
        throw new ArgumentNullException( "dictionaryToken" );

      Dictionary<NameToken, IToken> cleanedDictionary = new Dictionary<NameToken, IToken>();
      foreach( KeyValuePair<NameToken, IToken> item in dictionaryToken.Data )
      {
        // These keys are skipped whatever their value is, at every dictionary level reached by the
        // recursion.
        if( item.Key.Equals( NameToken.AF ) || item.Key.Equals( NameToken.EF ) || item.Key.Equals( NameToken.EmbeddedFiles ) )
          continue;

        // A reference to an embedded file is dropped without being followed. Other references are
        // kept as references, since CleanToken does not resolve them.
        if( IsEmbeddedFileReference( document, item.Value ) )
          continue;

        IToken cleanedValue = CleanToken( document, item.Value );
        if( cleanedValue != null )
          cleanedDictionary[ item.Key ] = cleanedValue;
      }

      return new DictionaryToken( cleanedDictionary );
    }

    private static IToken CleanArrayToken( PdfDocument document, ArrayToken arrayToken )
    {
      if( arrayToken == null )
        throw new ArgumentNullException( "arrayToken" );

      List<IToken> cleanedArray = new List<IToken>();
      foreach( IToken item in arrayToken.Data )
      {
        if( IsEmbeddedFileReference( document, item ) )
          continue;

        IToken cleanedItem = CleanToken( document, item );
        if( cleanedItem != null )
          cleanedArray.Add( cleanedItem );
      }

      return new ArrayToken( cleanedArray );
    }

    private static IToken CleanStreamToken( PdfDocument document, StreamToken streamToken )
    {
      if( streamToken == null )
        throw new ArgumentNullException( "streamToken" );

      // The stream dictionary goes through the same key and reference filtering, while the stream
      // bytes are reused unchanged.
      DictionaryToken cleanedDictionary = CleanDictionaryToken( document, new DictionaryToken( streamToken.StreamDictionary ) ) as DictionaryToken;
      return new StreamToken( cleanedDictionary.Data, streamToken.Data );
    }

    /// <summary>
    /// Only indirect references are resolved and tested. Any other token returns false here and is
    /// handled by the recursive cleaners instead.
    /// </summary>
    private static bool IsEmbeddedFileReference( PdfDocument document, IToken token )
    {
      IndirectObjectReferenceToken reference = token as IndirectObjectReferenceToken;
      if( reference == null )
        return false;

      ObjectToken indirectObject = document.ObjectFinder.GetIndirectObject( reference.Data );
      return ( indirectObject != null ) && IsEmbeddedFileObject( indirectObject.Data );
    }
  }
}
