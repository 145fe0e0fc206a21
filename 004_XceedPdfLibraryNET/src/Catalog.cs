/*
 * Reads a PDF's root catalog through an object finder, checks that its Type is Catalog, and pulls
 * out the page tree, the AcroForm dictionary, the EmbeddedFiles name tree and the Outlines
 * dictionary, noting the indirect reference of each when it has one. Write builds a new catalog
 * dictionary and then merges in form fields, attachments, bookmarks, permissions and
 * standard-profile entries. It starts from a bare Type/Pages dictionary on a full rewrite, or from
 * a copy of the read one otherwise. It writes the result under the catalog's own reference.
 * ClearPageTargets edits RootDictionary and sets a dirty flag, so the next Write emits the catalog
 * even when no key was added.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal class Catalog
  {
    /// <summary>
    /// The reference the catalog was read from; Write reuses it, so the rewritten catalog replaces
    /// the old object instead of becoming a new one.
    /// </summary>
    private readonly IndirectObjectReference m_indirectObjectReference;
    /// <summary>
    /// Set only by ClearPageTargets after it removes OpenAction, and cleared at the end of Write.
    /// </summary>
    private bool m_isDirty;

    /// <summary>
    /// Each check throws InvalidDataException, so a Catalog never exists without a resolved catalog
    /// dictionary and a page tree. The Get* calls also fill the *ObjReference properties as a side
    /// effect.
    /// </summary>
    internal Catalog( IObjectFinder objectFinder, IndirectObjectReference catalogObjectReference )
    {
      if( objectFinder == null )
        throw new ArgumentNullException( "objectFinder" );

      if( catalogObjectReference == null )
        throw new ArgumentNullException( "catalogObjectReference" );

      m_indirectObjectReference = catalogObjectReference;
      ObjectToken catalogObjToken = objectFinder.GetIndirectObject( catalogObjectReference );
      if( catalogObjToken == null )
        throw new System.IO.InvalidDataException( "Can't find Catalog object in PDF." );

      DictionaryToken rootDictToken = catalogObjToken.Data as DictionaryToken;
      if( rootDictToken == null )
        throw new System.IO.InvalidDataException( "Catalog object must be a DictionaryToken." );

      if( !IsCatalog( rootDictToken ) )
        throw new System.IO.InvalidDataException( "Catalog object is not of type Catalog." );

      // RootDictionary holds the dictionary read from the token. Write copies it, while
      // ClearPageTargets removes entries from it directly.
      Dictionary<NameToken, IToken> rootDictionary = rootDictToken.Data;
      RootDictionary = rootDictionary;
      // Throws when Pages is missing or is not an indirect reference.
      Pages = CreatePageTreeNode( objectFinder, rootDictionary );
      FormFieldsDictionary = GetFormFieldsDictionary( objectFinder, rootDictionary );
      AttachmentsDictionary = GetAttachmentsDictionary( objectFinder, rootDictionary );
      BookmarksDictionary = GetBookmarksDictionary( objectFinder, rootDictionary );
    }

    /// <summary>
    /// Null when the catalog has no Names entry or Names has no EmbeddedFiles.
    /// </summary>
    internal IDictionary<NameToken, IToken> AttachmentsDictionary
    {
      get;
    }

    /// <summary>
    /// Set only when EmbeddedFiles is an indirect reference; it stays null for a direct dictionary.
    /// </summary>
    internal IndirectObjectReference AttachmentsObjReference
    {
      get;
      private set;
    }

    /// <summary>
    /// Null unless Outlines is an indirect reference that resolves to an object.
    /// </summary>
    internal IDictionary<NameToken, IToken> BookmarksDictionary
    {
      get;
    }

    internal IndirectObjectReference BookmarksObjReference
    {
      get;
      set;
    }

    /// <summary>
    /// Null when the catalog has no AcroForm entry.
    /// </summary>
    internal IDictionary<NameToken, IToken> FormFieldsDictionary
    {
      get;
    }

    internal IndirectObjectReference FormFieldsObjReference
    {
      get;
      private set;
    }

    /// <summary>
    /// When set, and the catalog being written has no Perms entry, Write adds a Perms dictionary
    /// whose DocMDP points here.
    /// </summary>
    internal IndirectObjectReference DocumentPermissionsObjReference
    {
      get;
      set;
    }

    internal PageTreeNode Pages
    {
      get;
    }

    internal IDictionary<NameToken, IToken> RootDictionary
    {
      get;
    }

    /// <summary>
    /// Returns the objects written in this call, with the catalog last, or an empty list when the
    /// catalog is left unchanged. existingObjectTokens is used only while writing the preserved
    /// root objects.
    /// </summary>
    internal IList<ObjectToken> Write( Stream stream, PdfDocument document, ObjectToken formFieldsObjToken, ObjectToken attachmentsObjToken,
                                       ObjectToken bookmarksObjToken, PdfStandardWriteResult pdfStandardWriterResult,
                                       IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions )
    {
      var rootObjectTokens = new List<ObjectToken>();
      Dictionary<NameToken, IToken> newCatalogDict;
      // A full rewrite keeps only Type and Pages; any other key is dropped unless a later step
      // adds it back.
      if( saveOptions.FullRewrite() )
      {
        newCatalogDict = new Dictionary<NameToken, IToken>
        {
            {
                  NameToken.Type,
                  NameToken.Catalog
            },
            {
                  NameToken.Pages,
                  new IndirectObjectReferenceToken( Pages.ObjectReference )
            }
        };
      }
      else
        newCatalogDict = new Dictionary<NameToken, IToken>( RootDictionary );

      // The four keys below are copied back only when unused objects are being removed and there
      // is neither a standard profile nor encryption.
      bool cleanObjects = saveOptions.RemoveUnusedObjects
                           && !saveOptions.HasStandardProfile()
                           && !saveOptions.HasEncryption();

      var rootObjectsToPreserve = new Dictionary<NameToken, IToken>();
      if( cleanObjects )
      {
        NameToken[] rootKeysToPreserve = new[]
        {
                    NameToken.Metadata,
                    NameToken.OutputIntents,
                    NameToken.AF,
                    NameToken.Lang
                };

        foreach( NameToken key in rootKeysToPreserve )
        {
          IToken value;
          if( RootDictionary.TryGetValue( key, out value ) )
          {
            // Have to possibly override the SaveOptions.RemoveUnusedObjects and standard profile.
            newCatalogDict[ key ] = value;
            // Write back the indirect reference or the object in the catalog dictionary itself.
            rootObjectsToPreserve[ key ] = value;
          }
        }
      }

      // Taken after the copy and after the preserved keys are restored, so the check below notices
      // only keys that the merge steps add or remove. Replacing the value of a key that already
      // exists leaves the count unchanged.
      int originalCount = newCatalogDict.Count;
      if( formFieldsObjToken != null )
        UpdateWithFormFields( formFieldsObjToken, newCatalogDict );

      if( attachmentsObjToken != null )
        UpdateWithAttachments( attachmentsObjToken, newCatalogDict );

      if( bookmarksObjToken != null )
        UpdateWithBookmarks( bookmarksObjToken, newCatalogDict );

      // An existing Perms entry is kept as it is.
      if( !newCatalogDict.TryGetValue( NameToken.Perms, out IToken permsToken ) && DocumentPermissionsObjReference != null )
        UpdateWithPermissions( newCatalogDict );

      if( pdfStandardWriterResult != null )
        UpdateWithPdfStandards( pdfStandardWriterResult, newCatalogDict );

      // Cleanup runs after the standard entries are merged, so the cleaners see the full
      // dictionary.
      if( pdfStandardWriterResult != null )
        CleanForPdfStandardConversion( document, newCatalogDict, saveOptions );

      // OpenAction is removed from RootDictionary before the copy, so the copy is already one key
      // smaller and the counts still match. m_isDirty is what forces the write in that case.
      if( !m_isDirty && (newCatalogDict.Count == originalCount) && !saveOptions.FullRewrite() )
        return rootObjectTokens;

      // Preserved values are written before the catalog, so the objects their references point to
      // are output too.
      if( rootObjectsToPreserve.Count > 0 )
      {
        List<ObjectToken> objectTokens = new List<ObjectToken>( existingObjectTokens );
        objectTokens.AddRange( rootObjectTokens );
        rootObjectTokens.AddRange( 
          WriterHelper.WriteIndirectObjectReferences( stream, document, new DictionaryToken( rootObjectsToPreserve ), objectTokens, saveOptions ) );
      }

      // Written under the original catalog reference, and added to the list last.
      ObjectToken rootObject = WriterHelper.WriteObjectToken( stream, m_indirectObjectReference, new DictionaryToken( newCatalogDict ), saveOptions.WriteContext );
      rootObjectTokens.Add( rootObject );

      m_isDirty = false;
      return rootObjectTokens;
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    // Removes the open action when it targets one of the removed pages; otherwise a corrupt pdf is generated.
    internal void ClearPageTargets( PdfDocument document, HashSet<Page> removedPages )
    {
      // A null set throws, while an empty set returns without doing anything.
      if( removedPages == null )
        throw new System.ArgumentNullException( "removedPages" );

      if( removedPages.Count == 0 )
        return;

      // Only references are compared. A destination array names its page by indirect reference,
      // not by Page instance.
      HashSet<IndirectObjectReference> setPageRef = new HashSet<IndirectObjectReference>();
      foreach( Page page in removedPages )
        setPageRef.Add( page.ObjectReference );

      IToken openActionToken;
      if( !RootDictionary.TryGetValue( NameToken.OpenAction, out openActionToken ) )
        return;

      // OpenAction may be indirect; an unresolved reference gives null, and the method then
      // returns at the array check.
      IToken targetToken = ResolvePageTargetToken( document, openActionToken );
      DictionaryToken dictionaryToken = targetToken as DictionaryToken;
      if( dictionaryToken != null )
      {
        // A document open action can refer to a page in a dictionary with  a Subtype of GoTo.
        IToken subTypeToken;

        // Only a GoTo action dictionary with a Dest entry is followed. Any other action is left
        // alone.
        if( !dictionaryToken.TryGetValue( NameToken.Action_Subtype, out subTypeToken ) || !NameToken.GoTo.Equals( subTypeToken ) ||
                !dictionaryToken.TryGetValue( NameToken.Action_Dest, out targetToken ) )
          return;

        // Dest may itself be an indirect reference.
        targetToken = ResolvePageTargetToken( document, targetToken );
      }

      // Only an explicit destination array is checked; a named destination is not an array and is
      // kept. The length check requires a page and a fit type, as in [12 0 R /Fit].
      ArrayToken arrayToken = targetToken as ArrayToken;
      if( arrayToken == null || (arrayToken.Length < 2) )
        return;

      IndirectObjectReferenceToken refToken = arrayToken[ 0 ] as IndirectObjectReferenceToken;
      if( refToken == null )
        return;

      if( !setPageRef.Contains( refToken.Data ) )
        return;

      // The flag is set only if the key was actually removed.
      if( RootDictionary.Remove( NameToken.OpenAction ) )
        m_isDirty = true;
    }

    #region Private Methods

    private static bool IsCatalog( DictionaryToken dictionaryToken )
    {
      IToken typeToken;
      // True only when Type is present, is a name, and equals Catalog; a missing Type gives false.
      if( (dictionaryToken != null) && dictionaryToken.TryGetValue( NameToken.Type, out typeToken ) && (typeToken is NameToken nameToken) )
        return nameToken.Equals( NameToken.Catalog );
      return false;
    }

    private static PageTreeNode CreatePageTreeNode( IObjectFinder objectFinder, IDictionary<NameToken, IToken> rootDictionary )
    {
      if( rootDictionary == null )
        throw new ArgumentNullException( nameof( rootDictionary ) );
      if( !rootDictionary.TryGetValue( NameToken.Pages, out IToken pagesToken ) )
        throw new InvalidDataException( "Can't find Pages Indirect object in Catalog." );
      if( !(pagesToken is IndirectObjectReferenceToken pagesRefToken) )
        throw new InvalidDataException( "pages token must be an IndirectObject Reference Token" );

      // The root node of the page tree has no parent, hence null.
      var newPageTreeNode = new PageTreeNode( objectFinder, pagesRefToken.Data, null );
      return newPageTreeNode;
    }

    /// <summary>
    /// An indirect reference is replaced by the object's data, or by null if the object is not
    /// found; any other token is returned unchanged. A null document throws even when the token is
    /// direct.
    /// </summary>
    private static IToken ResolvePageTargetToken( PdfDocument document, IToken token )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      IndirectObjectReferenceToken targetTokenRef = token as IndirectObjectReferenceToken;
      if( targetTokenRef != null )
      {
        ObjectToken targetObjToken = document.ObjectFinder.GetIndirectObject( targetTokenRef.Data );
        return (targetObjToken != null ? targetObjToken.Data : null);
      }
      return token;
    }

    private IDictionary<NameToken, IToken> GetFormFieldsDictionary( IObjectFinder objectFinder, IDictionary<NameToken, IToken> rootDictionary )
    {
      if( rootDictionary == null )
        return null;

      if( !rootDictionary.TryGetValue( NameToken.AcroForm, out IToken acroFormToken ) )
        return null;

      // Could be a direct dictionary token or an indirect dictionary.
      IndirectObjectReferenceToken acroFormRefToken = acroFormToken as IndirectObjectReferenceToken;
      // Only an indirect AcroForm gives a reference; a direct dictionary leaves
      // FormFieldsObjReference null.
      if( acroFormRefToken != null )
        FormFieldsObjReference = acroFormRefToken.Data;

      // Throws if AcroForm is neither a dictionary nor a reference that resolves to one.
      return GetDictionaryToken( objectFinder, acroFormToken, "AcroForm" )?.Data;
    }

    private IDictionary<NameToken, IToken> GetAttachmentsDictionary( IObjectFinder objectFinder, IDictionary<NameToken, IToken> rootDictionary )
    {
      if( rootDictionary == null )
        return null;

      // Could be a direct dictionary token or an indirect dictionary.
      if( !rootDictionary.TryGetValue( NameToken.Names, out IToken namesToken ) )
        return null;

      DictionaryToken namesDictToken = GetDictionaryToken( objectFinder, namesToken, "Names" );
      if( namesDictToken == null )
        return null;

      // A Names dictionary without EmbeddedFiles means the document has no attachments, and null
      // is returned.
      if( !namesDictToken.Data.TryGetValue( NameToken.EmbeddedFiles, out IToken embeddedFilesToken ) )
        return null;

      IndirectObjectReferenceToken embeddedFilesRefToken = embeddedFilesToken as IndirectObjectReferenceToken;
      if( embeddedFilesRefToken != null )
        AttachmentsObjReference = embeddedFilesRefToken.Data;

      return GetDictionaryToken( objectFinder, embeddedFilesToken, "EmbeddedFiles" )?.Data;
    }

    /// <summary>
    /// Returns the dictionary directly, or through one level of indirection. Any other token, or a
    /// reference that does not resolve to a dictionary, throws with the given name in the message.
    /// </summary>
    private static DictionaryToken GetDictionaryToken( IObjectFinder objectFinder, IToken token, string name )
    {
      if( objectFinder == null )
        throw new ArgumentNullException( "objectFinder" );

      // Could be a direct dictionary token or an indirect dictionary.
      DictionaryToken dict = token as DictionaryToken;
      if( dict != null )
        return dict;

      IndirectObjectReferenceToken dictRef = token as IndirectObjectReferenceToken;
      if( dictRef != null )
      {
        ObjectToken obj = objectFinder.GetIndirectObject( dictRef.Data );
        DictionaryToken objDict = obj?.Data as DictionaryToken;
        if( objDict != null )
          return objDict;
      }

      throw new InvalidDataException( name + " must be a DictionaryToken or an indirect DictionaryToken." );
    }

    private IDictionary<NameToken, IToken> GetBookmarksDictionary( IObjectFinder objectFinder, IDictionary<NameToken, IToken> rootDictionary )
    {
      if( rootDictionary == null )
        return null;

      if( rootDictionary.TryGetValue( NameToken.Outlines, out IToken outlineToken ) )
      {
        // A direct Outlines dictionary is ignored and gives null.
        IndirectObjectReferenceToken outlineRefToken = outlineToken as IndirectObjectReferenceToken;
        if( outlineRefToken != null )
        {
          // Recorded before resolution, so it stays set even when the object is missing and null
          // is returned.
          BookmarksObjReference = outlineRefToken.Data;

          ObjectToken outlinesObjectToken = objectFinder.GetIndirectObject( outlineRefToken.Data );
          if( outlinesObjectToken == null )
            return null;

          DictionaryToken outlinesDictToken = outlinesObjectToken.Data as DictionaryToken;
          // Unlike a missing object, an object that resolves to something other than a dictionary
          // throws.
          if( outlinesDictToken == null )
            throw new InvalidDataException( "outlinesObjectToken must be a DictionaryToken." );

          return outlinesDictToken.Data;
        }
      }

      return null;
    }

    private void UpdateWithFormFields( ObjectToken formFieldsObjToken, Dictionary<NameToken, IToken> newCatalogDict )
    {
      if( formFieldsObjToken == null )
        throw new ArgumentNullException( "formFieldsObjToken" );

      if( newCatalogDict == null )
        throw new ArgumentNullException( "newCatalogDict" );

      // A new AcroForm reference is put in whenever the catalog has no indirect AcroForm to keep.
      // When one already exists, its reference is kept and the entry is only removed when Fields
      // is empty.
      if( (FormFieldsDictionary == null) || !newCatalogDict.TryGetValue( NameToken.AcroForm, out IToken token ) || !(token is IndirectObjectReferenceToken) )
        newCatalogDict[ NameToken.AcroForm ] = new IndirectObjectReferenceToken( formFieldsObjToken.IndirectObjectReference );
      else
      {
        if( FormFieldsDictionary.TryGetValue( NameToken.Fields, out IToken fieldsToken ) )
        {
          ArrayToken fieldsArray = fieldsToken as ArrayToken;
          // An empty Fields array drops AcroForm from the catalog; a missing or non-array Fields
          // keeps it.
          if( (fieldsArray != null) && (fieldsArray.Length == 0))
            newCatalogDict.Remove( NameToken.AcroForm );
        }
      }
    }

    private void UpdateWithAttachments( ObjectToken attachmentsObjToken, Dictionary<NameToken, IToken> newCatalogDict )
    {
      if( attachmentsObjToken == null )
        throw new ArgumentNullException( "attachmentsObjToken" );

      if( newCatalogDict == null )
        throw new ArgumentNullException( "newCatalogDict" );

      // The new Names is a direct dictionary holding only EmbeddedFiles, so any other keys of an
      // existing Names entry are lost in this branch.
      if( (AttachmentsDictionary == null) || !newCatalogDict.TryGetValue( NameToken.Names, out IToken token ) )
      {
        // We don't have a Names to File Attachments dict so we need to create one.
        var embeddedFilesDict = new Dictionary<NameToken, IToken>
        {
            {
                  NameToken.EmbeddedFiles, new IndirectObjectReferenceToken( attachmentsObjToken.IndirectObjectReference )
            }
        };
        newCatalogDict[ NameToken.Names ] = new DictionaryToken( embeddedFilesDict );
      }
      else
      {
        // Here the existing name tree stays referenced; it is dropped from the catalog only when
        // its Names array is empty.
        if( AttachmentsDictionary.TryGetValue( NameToken.Names, out IToken namesToken ) )
        {
          ArrayToken namesArray = namesToken as ArrayToken;
          if( (namesArray != null) && (namesArray.Length == 0) )
            newCatalogDict.Remove( NameToken.Names );
        }
      }
    }

    private void UpdateWithBookmarks( ObjectToken bookmarksObjToken, Dictionary<NameToken, IToken> newCatalogDict )
    {
      if( bookmarksObjToken == null )
        throw new ArgumentNullException( "bookmarksObjToken" );

      if( newCatalogDict == null )
        throw new ArgumentNullException( nameof( newCatalogDict ) );

      // With no outlines read, or no Outlines key in the copy, the new outlines object is
      // referenced.
      if( (BookmarksDictionary == null) || !newCatalogDict.TryGetValue( NameToken.Outlines, out IToken token ) )
        newCatalogDict[ NameToken.Outlines ] = new IndirectObjectReferenceToken( bookmarksObjToken.IndirectObjectReference );
      else
      {
        // Otherwise the new outlines object's own dictionary is checked; if it has no Count,
        // Outlines is removed from the catalog.
        DictionaryToken outlinesDictionaryToken = bookmarksObjToken.Data as DictionaryToken;
        if( outlinesDictionaryToken != null )
        {
          if( !outlinesDictionaryToken.Data.TryGetValue( NameToken.Count, out IToken countToken ) )
            newCatalogDict.Remove( NameToken.Outlines );
        }
      }
    }

    private void UpdateWithPermissions( Dictionary<NameToken, IToken> newCatalogDict )
    {
      if( newCatalogDict == null )
        throw new ArgumentNullException( nameof( newCatalogDict ) );

      Dictionary<NameToken, IToken> permissionsDictionary = new Dictionary<NameToken, IToken>
      {
            {
            NameToken.DocMDP,
            new IndirectObjectReferenceToken( DocumentPermissionsObjReference )
            }
      };
      // Perms is written as a direct dictionary that holds only the DocMDP reference.
      newCatalogDict[ NameToken.Perms ] = new DictionaryToken( permissionsDictionary );
    }

    private void UpdateWithPdfStandards( PdfStandardWriteResult pdfStandardWriterResult, Dictionary<NameToken, IToken> newCatalogDict )
    {
      if( pdfStandardWriterResult == null )
        throw new ArgumentNullException( nameof( pdfStandardWriterResult ) );
      if( newCatalogDict == null )
        throw new ArgumentNullException( nameof( newCatalogDict ) );
      // Each entry below overwrites any existing value of the same key.
      if( pdfStandardWriterResult.MetadataObjToken != null )
        newCatalogDict[ NameToken.Metadata ] = new IndirectObjectReferenceToken( pdfStandardWriterResult.MetadataObjToken.IndirectObjectReference );

      // AF gets one indirect reference per associated file, in the same order.
      if( pdfStandardWriterResult.AssociatedFileReferences.Count > 0 )
      {
        var arrayTokens = new List<IToken>( pdfStandardWriterResult.AssociatedFileReferences.Count );

        foreach( var associatedFileReference in pdfStandardWriterResult.AssociatedFileReferences )
          arrayTokens.Add( new IndirectObjectReferenceToken( associatedFileReference ) );

        newCatalogDict[ NameToken.AF ] = new ArrayToken( arrayTokens );
      }

      // A structure tree root always brings MarkInfo with Marked set to true.
      if( pdfStandardWriterResult.StructureTreeRootObjToken != null )
      {
        // Force a mark to be set.
        var markToken = new DictionaryToken( new Dictionary<NameToken, IToken>()
        {
                { NameToken.Marked, BooleanToken.True }
        } );

        newCatalogDict[ NameToken.MarkInfo ] = markToken;
        newCatalogDict[ NameToken.StructTreeRoot ] = new IndirectObjectReferenceToken( pdfStandardWriterResult.StructureTreeRootObjToken.IndirectObjectReference );
      }

      // Only write out if there is a language set.
      if( !string.IsNullOrEmpty( pdfStandardWriterResult.Language ) )
        newCatalogDict[ NameToken.Lang ] = new StringToken( pdfStandardWriterResult.Language );

      PdfOutputIntent outputIntent = pdfStandardWriterResult.OutputIntent;
      // The output intent is written only when a profile object exists. It is a one-element array
      // whose subtype is GTS_PDFA1.
      if( (outputIntent?.ProfileObjToken) != null)
      {
        var outputIntentToken = new DictionaryToken( new Dictionary<NameToken, IToken>()
        {
                { NameToken.Type, NameToken.OutputIntent },
                { NameToken.OutputIntentSubtype, NameToken.GTS_PDFA1 },
                { NameToken.OutputConditionIdentifier, new StringToken( outputIntent.OutputConditionIdentifier ) },
                { NameToken.Info, new StringToken( outputIntent.Info ) },
                { NameToken.RegistryName, new StringToken( outputIntent.RegistryName ) },
                { NameToken.DestOutputProfile, new IndirectObjectReferenceToken( outputIntent.ProfileObjToken.IndirectObjectReference ) }
        } );

        newCatalogDict[ NameToken.OutputIntents ] = new ArrayToken( new List<IToken>() { outputIntentToken } );
      }
    }

    /// <summary>
    /// Each of the three cleanups is switched on or off separately by the save options, and each
    /// edits the catalog dictionary in place.
    /// </summary>
    private static void CleanForPdfStandardConversion( PdfDocument document, Dictionary<NameToken, IToken> catalogDictionary, SaveOptions saveOptions )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( nameof( saveOptions ) );

      if( saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles )
        PdfAEmbeddedFileCleaner.CleanCatalogDictionary( catalogDictionary );

      if( saveOptions.PdfWriteCleanupOptions.RemoveDynamicBehavior )
        PdfADynamicBehaviorCleaner.CleanCatalogDictionary( document, catalogDictionary );

      if( saveOptions.PdfWriteCleanupOptions.NormalizeAnnotations )
        PdfAAnnotationCleaner.CleanCatalogDictionary( catalogDictionary );
    }

    #endregion Private Methods
  }
}
