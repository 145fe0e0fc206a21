/*
 * Keeps the document information fields, either read from the existing info dictionary or starting
 * with only the Producer set. The string fields can be edited and mark the object dirty, while the
 * two dates are read-only to callers. Write chooses between returning nothing, copying the
 * original dictionary unchanged, or emitting a fresh dictionary with the current fields and dates.
 * It clears the dirty flag only after emitting a fresh dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  public class DocumentInformations
  {
    /// <summary>
    /// The Producer value for instances created through Default.
    /// </summary>
    internal const string DefaultProducer = "Xceed.PdfLibrary.NET";

    private string m_author;
    private string m_creator;
    private string m_keywords;
    private string m_producer;
    private string m_subject;
    private string m_title;
    /// <summary>
    /// Set by every string setter, including the assignments made by Init and the private
    /// constructor, and cleared only after Write emits a new dictionary.
    /// </summary>
    private bool m_isDirty;

    /// <summary>
    /// Loads from an existing info object; a missing object or one that is not a dictionary throws
    /// InvalidDataException, and the reference is kept so that Write reuses the same object number.
    /// </summary>
    internal DocumentInformations( PdfDocument pdfDoc, IndirectObjectReference documentInfoObjectReference )
    {
      if( pdfDoc == null )
        throw new ArgumentNullException( "pdfDoc" );

      if( documentInfoObjectReference == null )
        throw new ArgumentNullException( "documentInfoObjectReference" );

      var documentInfoObject = pdfDoc.ObjectFinder.GetIndirectObject( documentInfoObjectReference );
      if( documentInfoObject == null )
        throw new InvalidDataException( "Can't find Document Information object in PDF." );

      var documentInfoDictionaryToken = documentInfoObject.Data as DictionaryToken;
      if( documentInfoDictionaryToken == null )
        throw new InvalidDataException( "DocumentInformation object must be a DictionaryToken." );

      this.ObjectReference = documentInfoObjectReference;
      this.Init( documentInfoDictionaryToken.Data );
    }

    /// <summary>
    /// Reached only through Default.
    /// </summary>
    private DocumentInformations()
    {
      this.Producer = DefaultProducer;
    }

    #region Public properties

    /// <summary>
    /// Gets or sets the Author property of the Information Dictionnary.
    /// </summary>
    public string Author
    {
      get
      {
        return m_author;
      }
      set
      {
        m_author = value;
        m_isDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the CreationDate property of the Information Dictionnary.
    /// </summary>
    public DateTime? CreationDate
    {
      // Null when the file had no entry; Write then writes the save time instead but leaves this
      // property null.
      get;
      private set;
    }

    /// <summary>
    /// Gets or sets the Creator property of the Information Dictionnary.
    /// </summary>
    public string Creator
    {
      get
      {
        return m_creator;
      }
      set
      {
        m_creator = value;
        m_isDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the Keywords property of the Information Dictionnary.
    /// </summary>
    public string Keywords
    {
      get
      {
        return m_keywords;
      }
      set
      {
        m_keywords = value;
        m_isDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the ModifiedDate property of the Information Dictionnary.
    /// </summary>
    public DateTime? ModifiedDate
    {
      // Set only by Init and Clear; Write always writes the save time as the modification date,
      // whatever this holds.
      get;
      private set;
    }

    /// <summary>
    /// Gets or sets the Producer property of the Information Dictionnary.
    /// </summary>
    public string Producer
    {
      get
      {
        return m_producer;
      }
      set
      {
        m_producer = value;
        m_isDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the Subject property of the Information Dictionnary.
    /// </summary>
    public string Subject
    {
      get
      {
        return m_subject;
      }
      set
      {
        m_subject = value;
        m_isDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the Title property of the Information Dictionnary.
    /// </summary>
    public string Title
    {
      get
      {
        return m_title;
      }
      set
      {
        m_title = value;
        m_isDirty = true;
      }
    }

    #endregion Public properties

    internal static DocumentInformations Default
    {
      get
      {
        // A new instance on each access, so callers never share edits.
        return new DocumentInformations();
      }
    }

    internal IndirectObjectReference ObjectReference
    {
      get;
      private set;
    }

    /// <summary>
    /// Clear all informations.
    /// </summary>
    public void Clear()
    {
      // CreationDate is left as it is; after Clear, Write still emits both dates and leaves out
      // Producer, which is now null.
      this.Author = null;
      this.Creator = null;
      this.Keywords = null;
      this.ModifiedDate = null;
      this.Producer = null;
      this.Subject = null;
      this.Title = null;
    }

    internal IList<ObjectToken> Write( Stream stream, PdfDocument pdfDoc, SaveOptions saveOptions, DateTime writeDate )
    {
      var objectTokens = new List<ObjectToken>();

      // Unchanged information is skipped entirely unless the save rewrites the whole file.
      if( !m_isDirty && !saveOptions.FullRewrite() )
        return objectTokens;

      // Unchanged information under a full rewrite is copied as it is when unused objects are
      // being removed, there is no standard profile and no encryption, an info object already
      // exists, and the catalog has a Metadata entry; the original dictionary and the objects it
      // references are written instead of a rebuilt one.
      if( !m_isDirty && saveOptions.RemoveUnusedObjects && !saveOptions.HasStandardProfile() && !saveOptions.HasEncryption()
        && ( ( this.ObjectReference != null ) && pdfDoc.Catalog.RootDictionary.ContainsKey( NameToken.Metadata ) ) )
      {
        var infoObject = pdfDoc.ObjectFinder.GetIndirectObject( this.ObjectReference );
        var infoDictionaryToken = infoObject?.Data as DictionaryToken;
        if( infoDictionaryToken == null )
          throw new InvalidDataException( "The original document information dictionary is missing." );

        // Referenced objects are written before the dictionary itself.
        objectTokens.AddRange( WriterHelper.WriteIndirectObjectReferences( stream, pdfDoc, infoDictionaryToken, objectTokens, saveOptions ) );
        objectTokens.Add( WriterHelper.WriteObjectToken( stream, this.ObjectReference, infoDictionaryToken, saveOptions.WriteContext ) );
        return objectTokens;
      }

      // A document with no info object gets a fresh object number the first time it is written and
      // keeps it for later saves.
      if( this.ObjectReference == null )
        this.ObjectReference = pdfDoc.GetNewIndirectObjectReference();

      var dictionaryEntries = new Dictionary<NameToken, IToken>();

      if( this.Author != null )
        dictionaryEntries[ NameToken.Author ] = new StringToken( this.Author );

      // An unknown creation date is written as writeDate.
      dictionaryEntries[ NameToken.CreationDate ] = new StringToken( WriterHelper.ToPdfDateString( this.CreationDate.GetValueOrDefault( writeDate ) ) );

      if( this.Creator != null )
        dictionaryEntries[ NameToken.Creator ] = new StringToken( this.Creator );

      if( this.Keywords != null )
        dictionaryEntries[ NameToken.Keywords ] = new StringToken( this.Keywords );

      // ModDate is always the save time.
      dictionaryEntries[ NameToken.ModifiedDate ] = new StringToken( WriterHelper.ToPdfDateString( writeDate ) );

      if( this.Producer != null )
        dictionaryEntries[ NameToken.Producer ] = new StringToken( this.Producer );

      if( this.Subject != null )
        dictionaryEntries[ NameToken.Subject ] = new StringToken( this.Subject );

      if( this.Title != null )
        dictionaryEntries[ NameToken.Title ] = new StringToken( this.Title );

      var infoObjectToken = WriterHelper.WriteObjectToken( stream, this.ObjectReference, new DictionaryToken( dictionaryEntries ), saveOptions.WriteContext );
      objectTokens.Add( infoObjectToken );

      // Cleared only on this path; the copy path above and the early return leave the flag as it
      // was.
      m_isDirty = false;

      return objectTokens;
    }

    private static string GetStringOrHexEntry( IDictionary<NameToken, IToken> infoDictionary, NameToken entry )
    {
      if( infoDictionary == null )
        throw new ArgumentNullException( "infoDictionary" );

      // Missing entries give null; present entries must be literal or hexadecimal strings, and any
      // other token type throws.
      if( !infoDictionary.TryGetValue( entry, out var token ) )
        return null;

      var tokenAsString = token as StringToken;
      if( tokenAsString != null )
        return tokenAsString.Data;

      var tokenAsHexadecimal = token as HexadecimalToken;
      if( tokenAsHexadecimal != null )
        return tokenAsHexadecimal.Data;

      throw new InvalidDataException( "Token must be a StringToken or an HexadecimalToken." );
    }

    private static DateTime? GetDateTimeEntry( IDictionary<NameToken, IToken> infoDictionary, NameToken entry )
    {
      if( infoDictionary == null )
        throw new ArgumentNullException( "infoDictionary" );

      if( !infoDictionary.TryGetValue( entry, out var token ) )
        return null;

      // Dates must be literal or hexadecimal strings; any other token type throws here.
      string pdfDate;
      var tokenAsString = token as StringToken;
      if( tokenAsString != null )
      {
        pdfDate = tokenAsString.Data;
      }
      else
      {
        var tokenAsHexadecimal = token as HexadecimalToken;
        if( tokenAsHexadecimal == null )
          throw new InvalidDataException( "Token must be a StringToken or an HexadecimalToken." );

        pdfDate = tokenAsHexadecimal.Data;
      }

      return WriterHelper.GetDateTimeFromPdfString( pdfDate );
    }

    /// <summary>
    /// Runs every field through the public setters, so each entry that is not found becomes null
    /// and the object ends up dirty.
    /// </summary>
    private void Init( IDictionary<NameToken, IToken> infoDictionary )
    {
      this.Title = DocumentInformations.GetStringOrHexEntry( infoDictionary, NameToken.Title );
      this.Author = DocumentInformations.GetStringOrHexEntry( infoDictionary, NameToken.Author );
      this.Subject = DocumentInformations.GetStringOrHexEntry( infoDictionary, NameToken.Subject );
      this.Keywords = DocumentInformations.GetStringOrHexEntry( infoDictionary, NameToken.Keywords );
      this.Creator = DocumentInformations.GetStringOrHexEntry( infoDictionary, NameToken.Creator );
      this.Producer = DocumentInformations.GetStringOrHexEntry( infoDictionary, NameToken.Producer );
      this.CreationDate = DocumentInformations.GetDateTimeEntry( infoDictionary, NameToken.CreationDate );
      this.ModifiedDate = DocumentInformations.GetDateTimeEntry( infoDictionary, NameToken.ModifiedDate );
    }
  }
}
