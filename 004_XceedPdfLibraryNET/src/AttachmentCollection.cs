/*
 * Holds the document's embedded files as an ordered list, loaded by walking the catalog's
 * embedded-files name tree, and tracks edits for saving. Add, Remove, RemoveAt and Clear change
 * the list, set a dirty flag, and record in a set the references of attachments taken out;
 * re-adding an attachment clears its reference from that set. Write first lets every attachment
 * write itself, which gives new ones their references. Then, when the list changed or a full
 * rewrite is requested, it rewrites the tree as one flat Names array of name/reference pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class AttachmentCollection : IEnumerable<Attachment>
  {
    PdfDocument m_pdfDocument;
    List<Attachment> m_attachments;
    bool m_isDirty = false;
    /// <summary>
    /// Reference of the catalog's embedded-files dictionary, or null when the document had none.
    /// Because the field is readonly, Write takes a new reference on every save in that case.
    /// </summary>
    readonly IndirectObjectReference m_objReference;
    /// <summary>
    /// References of removed attachments that already had one; the set holds each reference once,
    /// however often it is removed.
    /// </summary>
    readonly HashSet<IndirectObjectReference> m_removedAttachmentReferences = new HashSet<IndirectObjectReference>();

    #region Constructors

    /// <summary>
    /// Loading happens here, so malformed name-tree data makes construction throw
    /// InvalidDataException.
    /// </summary>
    internal AttachmentCollection( PdfDocument pdfDoc )
    {
      if( pdfDoc == null )
        throw new System.ArgumentNullException( "pdfDoc" );

      m_pdfDocument = pdfDoc;
      m_objReference = pdfDoc.Catalog.AttachmentsObjReference;
      this.InitAttachments( pdfDoc.Catalog.AttachmentsDictionary );
    }

    #endregion

    #region Public Properties

    public int Count
    {
      get
      {
        return m_attachments.Count;
      }
    }

    /// <summary>
    /// Checks the upper bound before the sign; both cases throw ArgumentOutOfRangeException with a
    /// message giving the index.
    /// </summary>
    public Attachment this[ int index ]
    {
      get
      {
        if( index >= this.Count )
          throw new System.ArgumentOutOfRangeException( "You are trying to get attachment index " + index.ToString() +
            " from an AttachmentCollection containing " + this.Count.ToString() + " attachments." );

        if( index < 0 )
          throw new System.ArgumentOutOfRangeException( "You are trying to get attachment index " + index.ToString() + ". The index must be greater than or equal to 0." );

        return m_attachments[ index ];
      }
    }

    #endregion

    internal ISet<IndirectObjectReference> RemovedAttachmentReferences
    {
      get
      {
        return m_removedAttachmentReferences;
      }
    }

    #region Public Methods

    /// <summary>
    /// A null attachment passes the null-conditional check, and AddCore then throws
    /// InvalidOperationException. Duplicates are not checked, so the same instance can appear
    /// twice.
    /// </summary>
    public void Add( Attachment attachment )
    {
      if( attachment?.ObjectReference != null )
        m_removedAttachmentReferences.Remove( attachment.ObjectReference );

      this.AddCore( attachment );
      m_isDirty = true;
    }

    /// <summary>
    /// List.Remove drops only the first occurrence. The flag and the removed set change only when
    /// something was removed, and the method returns false for null or absent attachments.
    /// </summary>
    public bool Remove( Attachment attachment )
    {
      if( attachment == null )
        return false;

      bool removed = m_attachments.Remove( attachment );
      if( removed )
      {
        if( attachment.ObjectReference != null )
          m_removedAttachmentReferences.Add( attachment.ObjectReference );

        m_isDirty = true;
      }

      return removed;
    }

    /// <summary>
    /// Goes through Remove, which deletes the first occurrence of that instance. With the same
    /// attachment at indexes 0 and 2, RemoveAt(2) removes the entry at 0.
    /// </summary>
    public void RemoveAt( int index )
    {
      if( index < 0 || index >= Count )
        throw new ArgumentOutOfRangeException(
          string.Format( "Removing an attachment can only be done between index 0 and the Attachments.Count - 1, and attachment count is currently {0}.", Count ) );

      Remove( this[ index ] );
    }

    /// <summary>
    /// An already empty collection is left untouched and not marked dirty.
    /// </summary>
    public void Clear()
    {
      if( m_attachments.Count > 0 )
      {
        foreach( var attachment in m_attachments )
        {
          if( attachment.ObjectReference != null )
            m_removedAttachmentReferences.Add( attachment.ObjectReference );
        }

        m_attachments.Clear();
        m_isDirty = true;
      }
    }

    /// <summary>
    /// Adds without setting the dirty flag, so loading through this method does not make a freshly
    /// read document look changed.
    /// </summary>
    internal void AddCore( Attachment attachment )
    {
      if( attachment == null )
        throw new InvalidOperationException( "Can't add a null attachment." );

      m_attachments.Add( attachment );
    }

    /// <returns>The list of the new indirect object written in the writing.</returns>
    internal IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      // Throws for null options before writing anything.
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      List<ObjectToken> objectTokensCreated = new List<ObjectToken>();

      // With the cleanup option to remove embedded files, neither the attachments nor the name
      // tree are written.
      if( saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles )
        return objectTokensCreated;

      // Attachments are written before the Names array is built, because new ones receive their
      // ObjectReference in Attachment.Write.
      foreach( var attachment in this )
      {
        objectTokensCreated.AddRange( attachment.Write( stream, m_pdfDocument, saveOptions ) );
      }

      // An edited attachment alone rewrites only itself; the tree is rewritten only after list
      // changes or on a full rewrite.
      if( !this.m_isDirty && !saveOptions.FullRewrite() )
        return objectTokensCreated;

      // Starts from a copy of the catalog's dictionary so other entries are kept, and drops Kids
      // so the former multi-level tree becomes a single node. The copy holds the same token
      // instances, so an ArrayToken reused below is the instance the catalog dictionary refers to.
      Dictionary<NameToken, IToken> attachmentCollectionDict = new Dictionary<NameToken, IToken>( m_pdfDocument.Catalog.AttachmentsDictionary ?? new Dictionary<NameToken, IToken>() );
      attachmentCollectionDict.Remove( NameToken.Kids );

      IToken arr;
      ArrayToken arrayFileSpecifications;
      // A missing Names entry, or one that is not an ArrayToken, is replaced by a new empty array.
      if( !attachmentCollectionDict.TryGetValue( NameToken.Names, out arr ) || !( ( arrayFileSpecifications = arr as ArrayToken ) != null ) )
      {
        var tokens = new List<IToken>();
        arrayFileSpecifications = new ArrayToken( tokens );
        attachmentCollectionDict[ NameToken.Names ] = arrayFileSpecifications;
      }

      // Refilled in list order as name/reference pairs, so two attachments give four entries.
      arrayFileSpecifications.Data.Clear();
      foreach( var attachment in this )
      {
        arrayFileSpecifications.Data.Add( new StringToken( attachment.Name ) );
        arrayFileSpecifications.Data.Add( new IndirectObjectReferenceToken( attachment.ObjectReference ) );
      }

      // Reuses the loaded dictionary's reference so existing links to it stay valid.
      IndirectObjectReference identifier = m_objReference ?? m_pdfDocument.GetNewIndirectObjectReference(); ;
      var objToken = WriterHelper.WriteObjectToken( stream, identifier, new DictionaryToken( attachmentCollectionDict ), saveOptions.WriteContext );
      objectTokensCreated.Add( objToken );
      m_isDirty = false;

      return objectTokensCreated;
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal bool IsAnyAttachmentDirty()
    {
      return m_attachments.Any( attachment => attachment.IsDirty() );
    }

    #endregion

    #region Private functions

    /// <summary>
    /// Creates the list before any check, so Count and enumeration work when the document has no
    /// embedded files.
    /// </summary>
    void InitAttachments( IDictionary<NameToken, IToken> attachmentCollectionDictionary )
    {
      m_attachments = new List<Attachment>();

      if( attachmentCollectionDictionary == null )
        return;

      InitAttachments( attachmentCollectionDictionary, new HashSet<IndirectObjectReference>() );
    }

    /// <summary>
    /// Handles one node: its Names pairs, then each Kids entry depth first, so attachments keep
    /// tree order. A node may have both. visited is shared across the whole walk, but only indirect
    /// kids are recorded, so the root and direct dictionaries are never checked for cycles.
    /// </summary>
    void InitAttachments( IDictionary<NameToken, IToken> attachmentNameTreeDictionary, HashSet<IndirectObjectReference> visited )
    {
      if( attachmentNameTreeDictionary == null )
        throw new System.ArgumentNullException( "attachmentNameTreeDictionary" );

      IToken token;
      if( attachmentNameTreeDictionary.TryGetValue( NameToken.Names, out token ) )
      {
        InitAttachmentsFromNamesArray( token );
      }

      if( attachmentNameTreeDictionary.TryGetValue( NameToken.Kids, out token ) )
      {
        ArrayToken kidsArray = token as ArrayToken;
        if( kidsArray == null )
          throw new System.IO.InvalidDataException( "EmbeddedFiles Kids must be an ArrayToken." );

        foreach( var kidToken in kidsArray.Data )
        {
          var kidDictionary = GetAttachmentNameTreeDictionary( kidToken, visited );
          InitAttachments( kidDictionary, visited );
        }
      }
    }

    void InitAttachmentsFromNamesArray( IToken namesToken )
    {
      var attachmentArray = namesToken as ArrayToken;

      if( attachmentArray == null )
        throw new System.IO.InvalidDataException( "Names for Attachments must be an ArrayToken." );

      // Each attachment takes two entries, a name then a reference. Six entries give three
      // attachments at i = 0, 2 and 4, while five entries are rejected.
      if( attachmentArray.Data.Count % 2 != 0 )
        throw new System.IO.InvalidDataException( "Names for Attachments must contain (name, indirectObjectReference) for each attachment." );

      for( int i = 0; i < attachmentArray.Data.Count; i += 2 )
      {
        var attachmentNameToken = attachmentArray.Data[ i ] as StringToken;
        if( attachmentNameToken == null )
          throw new System.IO.InvalidDataException( "FirstToken must be a String Token for an Attachment." );

        var attachmentObjectRefToken = attachmentArray.Data[ i + 1 ] as IndirectObjectReferenceToken;
        if( attachmentObjectRefToken == null )
          throw new System.IO.InvalidDataException( "SecondToken must be an IndirectObjectReference Token for an Attachment." );

        // The referenced object must hold a dictionary; it becomes the file specification for the
        // loading Attachment constructor, with the name-tree key as fallback name.
        var attachmentObjectToken = m_pdfDocument.ObjectFinder.GetIndirectObject( attachmentObjectRefToken.Data )?.Data as DictionaryToken;
        if( attachmentObjectToken == null )
          throw new System.IO.InvalidDataException( "attachmentObjectToken must be a DictionaryToken." );

        var attachment = new Attachment( m_pdfDocument, attachmentObjectRefToken.Data, attachmentObjectToken.Data, attachmentNameToken.Data );
        AddCore( attachment );
      }
    }

    /// <summary>
    /// Returns the dictionary for a Kids entry: a direct dictionary as is, an indirect one after
    /// resolving it. A reference already seen means the tree loops back and is rejected. An
    /// unresolvable reference, or any other token type, falls through to the final throw.
    /// </summary>
    IDictionary<NameToken, IToken> GetAttachmentNameTreeDictionary( IToken token, HashSet<IndirectObjectReference> visited )
    {
      if( visited == null )
        throw new System.ArgumentNullException( "visited" );

      DictionaryToken directDictionary = token as DictionaryToken;
      if( directDictionary != null )
        return directDictionary.Data;

      IndirectObjectReferenceToken indirectRef = token as IndirectObjectReferenceToken;
      if( indirectRef != null )
      {
        if( visited.Add( indirectRef.Data ) == false )
          throw new System.IO.InvalidDataException( "EmbeddedFiles name tree contains a cycle." );

        DictionaryToken indirectDictionary = m_pdfDocument.ObjectFinder.GetIndirectObject( indirectRef.Data )?.Data as DictionaryToken;
        if( indirectDictionary != null )
          return indirectDictionary.Data;
      }

      throw new System.IO.InvalidDataException( "EmbeddedFiles Kids entries must be DictionaryToken or indirect DictionaryToken." );
    }

    #endregion

    #region IEnumerable<T> Members

    /// <summary>
    /// Yields from the live list, so changing the collection while enumerating makes the list's
    /// enumerator throw InvalidOperationException.
    /// </summary>
    public IEnumerator<Attachment> GetEnumerator()
    {
      foreach( var attachment in m_attachments )
        yield return attachment;
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }


    #endregion
  }
}
