/*
 * Represents one embedded file: its bytes, name, description, relationship and dates, built from a
 * disk file, from a caller's stream, or from a file-specification dictionary read out of a loaded
 * document. Editing Description or Relationship sets a dirty flag. Write weighs that flag, the
 * document's new-object check and the save options to decide whether to emit anything. When it
 * writes, it emits the embedded stream object and then the specification pointing to it, assigning
 * ObjectReference on first write; AttachmentCollection.Write relies on that reference when it
 * builds its names array afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xceed.PdfLibrary;

namespace Xceed.PdfLibrary.NET
{
  public class Attachment
  {
    private string m_name;
    private string m_description;
    private AttachmentRelationship m_relationship;
    /// <summary>
    /// Set only by the Description and Relationship setters and cleared by Write; every constructor
    /// leaves it false.
    /// </summary>
    bool m_isDirty = false;

    #region Constructors

    /// <summary>
    /// Throws FileNotFoundException when the path names no existing file; otherwise the whole file
    /// is read into memory and both dates come from the file system. Name is only the file-name
    /// part, so "dir\a.pdf" gives "a.pdf".
    /// </summary>
    public Attachment( string path )
    {
      if( !File.Exists( path ) )
        throw new FileNotFoundException( path );

      this.Data = File.ReadAllBytes( path );
      this.CreationDate = File.GetCreationTime( path );
      this.ModifiedDate = File.GetLastWriteTime( path );
      m_name = System.IO.Path.GetFileName( path );
    }

    /// <summary>
    /// The stream is checked before the name, so a null stream is reported even when the name is
    /// also empty. Both dates are set to the local time at construction.
    /// </summary>
    public Attachment( string name, Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( string.IsNullOrEmpty( name ) )
        throw new ArgumentNullException( "name" );

      byte[] bytes = null;

      // Itiso imperative to seek to stream start else CopyTo() won't take all the stream.
      if( stream.CanSeek )
        stream.Position = 0;

      // Stream from a MemoryStream has a non standard ToArray() function.
      var mStream = stream as MemoryStream;
      // MemoryStream.ToArray returns the whole contents whatever the current position, so no copy
      // step is needed for that case.
      if( mStream != null )
      {
        bytes = mStream.ToArray();
      }
      else
      {
        int length = 0;
        // For seekable streams the length becomes the initial capacity, so CopyTo need not grow
        // the buffer; lengths above int.MaxValue are refused before any allocation. Non-seekable
        // streams start at capacity 0 and grow while copying.
        if( stream.CanSeek )
        {
          // CopyTo() doesn't support streams bigger than max allowed memory length.
          if( stream.Length > int.MaxValue )
            throw new OutOfMemoryException( "Stream too large for a single byte[]." );

          length = (int)Math.Max( stream.Length, 0 );
        }

        using( var memStream = new MemoryStream( length ) )
        {
          stream.CopyTo( memStream );
          bytes = memStream.ToArray();
        }
      }

      this.Data = bytes;
      this.CreationDate = DateTime.Now;
      this.ModifiedDate = DateTime.Now;
      m_name = name;
    }

    /// <summary>
    /// Every entry is optional and type-checked. A missing or wrongly typed entry leaves its value
    /// at the default (null Data, default(DateTime) dates, default relationship) instead of
    /// throwing. fallbackName, which AttachmentCollection passes as the name-tree key, is kept
    /// unless the dictionary holds a string FileName.
    /// </summary>
    internal Attachment( PdfDocument pdfDoc, IndirectObjectReference attachmentObjectReference,
      IDictionary<NameToken, IToken> attachmentDictionary, string fallbackName )
    {
      if( pdfDoc == null )
        throw new System.ArgumentNullException( "pdfDoc" );

      if( attachmentObjectReference == null )
        throw new System.ArgumentNullException( "attachmentObjectReference" );

      if( attachmentDictionary == null )
        throw new System.ArgumentNullException( "attachmentDictionary" );

      //Name
      this.m_name = fallbackName;
      IToken token;
      if( attachmentDictionary.TryGetValue( NameToken.FileName, out token ) )
      {
        StringToken fileNameStringToken = token as StringToken;
        if( fileNameStringToken != null )
          this.m_name = fileNameStringToken.Data;
      }

      //ObjectReference
      this.ObjectReference = attachmentObjectReference;

      //Description
      IToken descriptionToken;
      if( attachmentDictionary.TryGetValue( NameToken.Desc, out descriptionToken ) )
      {
        StringToken descriptionStringToken = descriptionToken as StringToken;
        if( descriptionStringToken != null )
          this.m_description = descriptionStringToken.Data;
      }

      //Relationship
      IToken relationshipToken;
      if( attachmentDictionary.TryGetValue( NameToken.AFRelationship, out relationshipToken ) )
      {
        NameToken relationShipNameToken = relationshipToken as NameToken;
        if( relationShipNameToken != null )
        {
          AttachmentRelationship relationship;
          // Enum.TryParse also accepts numeric strings, so a name such as "7" could parse to an
          // undefined value. IsDefined rejects that case and the relationship stays at its
          // default.
          if( Enum.TryParse( relationShipNameToken.Data, out relationship ) && Enum.IsDefined( typeof( AttachmentRelationship ), relationship ) )
            this.m_relationship = relationship;
        }
      }

      //Data (and try to populate some more info from Params)
      if( attachmentDictionary.TryGetValue( NameToken.EF, out token ) )
      {
        DictionaryToken attachmentType = token as DictionaryToken;
        if( attachmentType != null )
        {
          IToken attachmentTypeFile;
          // Inside EF the stream is looked up under the same FileName key that Write uses, and it
          // must be an indirect reference to a stream object.
          if( attachmentType.TryGetValue( NameToken.FileName, out attachmentTypeFile ) )
          {
            IndirectObjectReferenceToken objectReferenceToken = attachmentTypeFile as IndirectObjectReferenceToken;
            if( objectReferenceToken != null )
            {
              ObjectToken foundObject = pdfDoc.ObjectFinder.GetIndirectObject( objectReferenceToken.Data );
              if( foundObject != null )
              {
                StreamToken attachmentStreamToken = foundObject.Data as StreamToken;
                if( attachmentStreamToken != null )
                {
                  // Data is set only when the whole chain EF, FileName, indirect object, stream
                  // resolves; the creation and modification dates are read only in that case too.
                  this.Data = attachmentStreamToken.Decode();

                  //Try to populate additional info from Params
                  IToken paramToken;
                  if( attachmentStreamToken.StreamDictionary.TryGetValue( NameToken.Params, out paramToken ) )
                  {
                    DictionaryToken paramsDic = paramToken as DictionaryToken;
                    if( paramsDic != null )
                    {
                      IToken creationDateToken;
                      if( paramsDic.Data.TryGetValue( NameToken.CreationDate, out creationDateToken ) )
                      {
                        StringToken creationStringToken = creationDateToken as StringToken;
                        if( creationStringToken != null )
                        {
                          // A null result from GetDateTimeFromPdfString (an unconvertible string)
                          // is ignored, so the date keeps its default; the modified date below
                          // follows the same rule.
                          DateTime? creationDate = WriterHelper.GetDateTimeFromPdfString( creationStringToken.Data );
                          if( creationDate.HasValue )
                            this.CreationDate = creationDate.Value;
                        }
                      }

                      IToken modifiedDateToken;
                      if( paramsDic.Data.TryGetValue( NameToken.ModifiedDate, out modifiedDateToken ) )
                      {
                        StringToken modifiedStringToken = modifiedDateToken as StringToken;
                        if( modifiedStringToken != null )
                        {
                          DateTime? modifiedDate = WriterHelper.GetDateTimeFromPdfString( modifiedStringToken.Data );
                          if( modifiedDate.HasValue )
                            this.ModifiedDate = modifiedDate.Value;
                        }
                      }
                    }

                  }
                }
              }
            }
          }

        }
      }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Get-only auto-property, assignable only in constructors. It cannot be edited afterwards, and
    /// it is default(DateTime) when a loaded attachment has no usable Params date.
    /// </summary>
    public DateTime CreationDate
    {
      get;
    }

    /// <summary>
    /// The setter marks the attachment dirty even when the new value equals the old one.
    /// </summary>
    public string Description
    {
      get
      {
        return m_description;
      }
      set
      {
        this.m_description = value;
        this.m_isDirty = true;
      }
    }

    public DateTime ModifiedDate
    {
      get;
    }

    /// <summary>
    /// The private setter rejects null or empty values with InvalidDataException; the constructors
    /// assign m_name directly.
    /// </summary>
    public string Name
    {
      get
      {
        return m_name;
      }
      private set
      {
        if( string.IsNullOrEmpty( value ) )
          throw new System.IO.InvalidDataException( "Attachmet Name must contain something." );

        m_name = value;
      }
    }

    /// <summary>
    /// Unlike Description, only an actual change of value marks the attachment dirty.
    /// </summary>
    public AttachmentRelationship Relationship
    {
      get
      {
        return m_relationship;
      }
      set
      {
        if( m_relationship != value )
        {
          this.m_relationship = value;
          this.m_isDirty = true;
        }
      }
    }

    #endregion

    /// <summary>
    /// File bytes; null for a loaded attachment whose embedded stream could not be resolved.
    /// </summary>
    internal byte[] Data
    {
      get;
    }

    /// <summary>
    /// Null for attachments built from a path or stream until their first Write assigns one; loaded
    /// attachments keep the reference they were read from.
    /// </summary>
    internal IndirectObjectReference ObjectReference
    {
      get;
      private set;
    }

    /// <summary>
    /// Reflects only the Description and Relationship edits made since construction or the last
    /// Write.
    /// </summary>
    internal bool IsDirty()
    {
      return this.m_isDirty;
    }

    /// <returns>The list of the new indirect object written in the writing.</returns>
    internal IList<ObjectToken> Write( System.IO.Stream stream, PdfDocument pdfDoc, SaveOptions saveOptions )
    {
      // Returns an empty list when nothing is written; otherwise it returns two objects, the
      // embedded stream and then the file specification.
      List<ObjectToken> objectTokensCreated = new List<ObjectToken>();

      // Skipped only when all three hold: the reference belongs to an existing object, nothing was
      // edited, and the save is not a full rewrite.
      if(! pdfDoc.IsNewObject( this.ObjectReference ) && !this.m_isDirty && !saveOptions.FullRewrite() )
        return objectTokensCreated;

      // The specification keeps its existing reference, or takes a new one the first time, while
      // the embedded stream below gets a fresh reference on every write.
      this.ObjectReference = this.ObjectReference ?? pdfDoc.GetNewIndirectObjectReference();

      var embeddedToken = WriterHelper.WriteEmbeddedObjectStreamToken( stream, pdfDoc.GetNewIndirectObjectReference(), this, saveOptions.WriteContext );
      objectTokensCreated.Add( embeddedToken );

      //Encode as Hexadecimal so that it support unicode 
      byte[] utf16Name = System.Text.Encoding.BigEndianUnicode.GetBytes( this.Name );
      // Two extra bytes make room for the marker written at the front. The five-character name
      // "a.txt" encodes to 10 bytes, so bytesName has 12.
      byte[] bytesName = new byte[utf16Name.Length + 2];

      //BigEndianUnicode is UTF-16 Encoded and is needed to store unicode.
      //https://en.wikipedia.org/wiki/UTF-16
      bytesName[0] = 0xFE;
      bytesName[1] = 0xFF;
      System.Buffer.BlockCopy( utf16Name, 0, bytesName, 2, utf16Name.Length );

      // The marked UTF-16 bytes are turned into hexadecimal ASCII for the UnicodeFileName entry,
      // while FileName receives the plain string.
      byte[] hexadecimalName = WriterHelper.ToHexAsciiBytes( bytesName );
      var hexadecimalNameToken = new HexadecimalToken( hexadecimalName );

      // EF links the specification to the stream just written, along the same path the loading
      // constructor follows to read Data back.
      Dictionary<NameToken, IToken> attachmentDict = new Dictionary<NameToken, IToken>()
        {
          {NameToken.Type, NameToken.FileSpec},
          {NameToken.FileName, new StringToken(this.Name)}, // must be ascii
          {NameToken.UnicodeFileName, hexadecimalNameToken},
          {NameToken.Desc, new StringToken(this.Description)}, // must be unicode
          {NameToken.EF, new DictionaryToken( new Dictionary<NameToken,IToken>()
            {
              {NameToken.FileName, new IndirectObjectReferenceToken( embeddedToken.IndirectObjectReference ) },
            })},
          { NameToken.AFRelationship, new NameToken(this.Relationship.ToString()) },
        };

      // Written under ObjectReference, so references to this specification, such as those in the
      // collection's names array, stay valid.
      var attachmentObjectToken = WriterHelper.WriteObjectToken( stream, ObjectReference, new DictionaryToken( attachmentDict ), saveOptions.WriteContext );
      objectTokensCreated.Add( attachmentObjectToken );

      // After this, a later save skips the attachment unless it is edited again, the save is a
      // full rewrite, or its object is still counted as new.
      m_isDirty = false;

      return objectTokensCreated;
    }
  }
}
