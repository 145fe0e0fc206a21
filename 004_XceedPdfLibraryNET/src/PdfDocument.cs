/*
 * Represents one PDF document held entirely in memory. The factory methods read the whole source
 * into a byte array, and LoadInputBytes parses the header, cross-reference table, encryption and
 * catalog; the form-field, attachment and bookmark collections are built lazily on first access.
 * Saving goes through SaveCore, which either copies the original bytes and appends changed objects
 * or writes a full rewrite, then adds a new cross-reference section and, if needed, patches in a
 * signature. After each Save the produced bytes are reloaded, so the cross-reference table, object
 * cache and encryption match the written file. New objects take their numbers from a counter that
 * every load resets to one past the highest number in use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  public sealed class PdfDocument : IDisposable
  {
    private const string PDFExtension = ".pdf";
    /// <summary>
    /// Source size at or below which ConvertToPdfStandard(string, ...) converts into a
    /// MemoryStream. 67108864 is 64 × 1024 × 1024 bytes, that is 64 MiB; larger sources go through
    /// a temporary file.
    /// </summary>
    private const long ConvertToPdfStandardMemoryThreshold = 67108864L;
    
    #region MEMBERS

    /// <summary>
    /// Scanner over the current normalized input bytes. It is replaced on every load, including the
    /// reload after Save, and an incremental save copies its InputBytes first.
    /// </summary>
    private DocumentScanner m_documentScanner;
    /// <summary>
    /// Created once, on the first load. The lambda reads m_documentScanner only when first
    /// evaluated, so a version not yet read reflects the most recently loaded bytes.
    /// </summary>
    private LazyProperty<double> m_version;

    /// <summary>
    /// Parsed on the first load; later loads merge the new section into this same instance instead
    /// of reparsing it.
    /// </summary>
    private CrossReferenceTable m_crossReferenceTable;

    /// <summary>
    /// Lazy so that an incremental save can tell through IsValueCreated whether the collection was
    /// ever created; a collection that never existed has no changes to write.
    /// </summary>
    private Lazy<FormFieldCollection<FormField>> m_formFields;
    private Lazy<AttachmentCollection> m_attachments;
    private Lazy<BookmarkCollection> m_bookmarks;

    // Pdf document properties
    private string m_filename;
    /// <summary>
    /// Stream target set by Create(Stream) or SaveAs(Stream). The caller owns it and it is never
    /// disposed here; when m_filename is also set, the filename wins.
    /// </summary>
    private Stream m_stream;

    // Write properties
    private long m_uniqueObjectNumberCounter;

    private PageSettings m_pageSettings;
    /// <summary>
    /// Copy of the options used for the last load. Save reuses it to reload the written bytes,
    /// setting its password when new encryption was applied.
    /// </summary>
    private LoadOptions m_loadOptions;
    private TaggedPdfStructureResolver m_taggedPdfStructureResolver;
    #endregion

    #region CONSTRUCTORS

    /// <summary>
    /// Only the factory methods call this, and it sets up only what does not depend on file
    /// content. Pages, Catalog, Informations and the lazy collections stay null until
    /// LoadInputBytes runs, so an instance is usable only after CreateBlankDocument or LoadCore.
    /// The license check runs first, so a failing check stops construction before any collection is
    /// created.
    /// </summary>
    private PdfDocument()
    {
      Licenser.VerifyLicense();

      this.ObjectFinder = new ObjectFinder();
      this.ResourceRepository = new ResourceRepository( this );

      this.Fonts = new FontCollection( this );
      this.PageSettings = Xceed.PdfLibrary.NET.PageSettings.Default;

      this.HeaderFooterManager = new HeaderFooterManager( this );

      this.Watermarks = new WatermarkDefinitionCollection( this );
      this.Hyperlinks = new HyperlinkCollection( this );
      this.TextMarkups = new TextMarkupCollection( this );
      this.Comments = new CommentCollection( this );
      this.Images = new ImageDefinitionCollection( this );
      
      this.Paths = new PathObjectCollection( this );
    }

    #endregion CONSTRUCTORS

    #region PUBLIC PROPERTIES

    /// <summary>
    /// Enumerates the whole bookmark tree, whereas Bookmarks returns the collection itself; reading
    /// either one forces the lazy bookmark collection to be created.
    /// </summary>
    public IEnumerable<Bookmark> AllBookmarks
    {
      get { return m_bookmarks.Value.EnumerateAll(); }
    }

    public AttachmentCollection Attachments
    {
      get { return m_attachments.Value; }
    }

    public BookmarkCollection Bookmarks
    {
      get { return m_bookmarks.Value; }
    }

    public CommentCollection Comments { get; }

    public FontCollection Fonts { get; }

    /// <summary>
    /// Both reading and writing go through HeaderFooterManager, which holds the definition.
    /// </summary>
    public FooterDefinition Footer
    {
      get { return this.HeaderFooterManager.FooterDefinition; }
      set { this.HeaderFooterManager.SetFooterDefinition( value ); }
    }

    public FormFieldCollection<FormField> FormFields
    {
      get { return m_formFields.Value; }
    }

    public HeaderDefinition Header
    {
      get { return this.HeaderFooterManager.HeaderDefinition; }
      set { this.HeaderFooterManager.SetHeaderDefinition( value ); }
    }
    
    public HyperlinkCollection Hyperlinks { get; }

    public ImageDefinitionCollection Images { get; }

    public DocumentInformations Informations { get; private set; }

    public bool IsEncrypted
    {
      // The document counts as encrypted whenever an Encryption object exists, whether it came
      // from the loaded file or from SaveOptions applied during a save.
      get { return this.Encryption != null; }
    }

    public string Name { get; private set; }

    public PageCollection Pages { get; private set; }

    public PageSettings PageSettings
    {
      get
      {
        return m_pageSettings;
      }
      set
      {
        // Rejecting null means the property always holds a value: the constructor sets the
        // default, and every later assignment is checked.
        if( value == null )
          throw new ArgumentNullException( "value" );

        m_pageSettings = value;
      }
    }

    public PathObjectCollection Paths { get; }

    public Permissions Permissions
    {
      get
      {
        // An unencrypted document imposes no restrictions, so it reports all permissions;
        // otherwise the flags come from the Encryption object.
        if( this.Encryption == null )
          return Xceed.PdfLibrary.NET.Permissions.All;

        return this.Encryption.Permissions;
      }
    }

    public TextMarkupCollection TextMarkups { get; }

    public double Version
    {
      get { return m_version.Value; }
    }

    public WatermarkDefinitionCollection Watermarks { get; }

    #endregion PUBLIC PROPERTIES

    #region INTERNAL PROPERTIES

    internal Catalog Catalog { get; private set; }

    internal CrossReferenceTable CrossReferenceTable
    {
      get { return m_crossReferenceTable; }
    }

    internal HeaderFooterManager HeaderFooterManager { get; }

    internal ObjectFinder ObjectFinder { get; }

    internal ResourceRepository ResourceRepository { get; }

    /// <summary>
    /// Set by Sign and cleared by SaveCore once the signature is written. While it is set, standard
    /// conversion is refused.
    /// </summary>
    internal PendingSignatureRequest PendingSignatureRequest { get; private set; }

    /// <summary>
    /// Comes from the loaded file, or is replaced by CreateEncryption when SaveOptions carries new
    /// encryption settings.
    /// </summary>
    internal Encryption Encryption { get; private set; }

    #endregion INTERNAL PROPERTIES

    #region PUBLIC METHODS

    /// <summary>
    /// Dispatches on the runtime type of options. Page-based and bookmark-based options go to
    /// SplitterHelper; any other SplitOptions subtype raises NotSupportedException naming that
    /// type.
    /// </summary>
    public void Split( SplitOptions options )
    {
      if( options == null )
        throw new ArgumentNullException( "options" );

      SplitByPageOptions splitByPageOptions = options as SplitByPageOptions;
      if( splitByPageOptions != null )
      {
        SplitterHelper.SplitByPage( this, splitByPageOptions );
        return;
      }
      
      SplitByBookmarkOptions splitByBookmarkOptions = options as SplitByBookmarkOptions;
      if( splitByBookmarkOptions != null )
      {
        SplitterHelper.SplitByBookmark( this, splitByBookmarkOptions );
        return;
      }

      throw new NotSupportedException(
        string.Format(
          "Split option type {0} is not supported.",
          options.GetType().Name ) );
    }

    public void Merge( MergeOptions options )
    {
      if( options == null )
        throw new ArgumentNullException( "options" );

      MergeHelper.Merge( this, options );
    }

    /// <summary>
    /// The filename is normalized, so a missing extension gets .pdf, and kept as the save target;
    /// nothing is written to disk until Save. Example: Create("out") targets "out.pdf". The blank
    /// content is generated and loaded from memory.
    /// </summary>
    public static PdfDocument Create( string filename )
    {
      PdfDocument doc = new PdfDocument();
      {
        doc.m_filename = ValidateFileName( filename, PDFExtension );

        doc.Name = System.IO.Path.GetFileName( doc.m_filename );
        doc.CreateBlankDocument();
      }

      return doc;
    }

    /// <summary>
    /// The blank document is built before the stream is assigned, so loading the blank content
    /// never touches the caller's stream. Name stays null here. The stream is written only on Save,
    /// which requires it to be seekable.
    /// </summary>
    public static PdfDocument Create( Stream stream )
    {
      PdfDocument doc = new PdfDocument();
      {
        doc.CreateBlankDocument();

        doc.m_stream = stream;
      }

      return doc;
    }

    /// <summary>
    /// Reads the whole file into memory, and the loaded file becomes the target for a later Save.
    /// </summary>
    public static PdfDocument Load( string filename, LoadOptions loadOptions = null )
    {
      PdfDocument doc = new PdfDocument();
      {
        doc.LoadCore( filename, loadOptions );
      }
      return doc;
    }

    /// <summary>
    /// The stream is read once, from position 0 when it is seekable. No save target is recorded, so
    /// saving requires SaveAs.
    /// </summary>
    public static PdfDocument Load( Stream stream, LoadOptions loadOptions = null )
    {
      PdfDocument doc = new PdfDocument();
      {
        doc.LoadCore( stream, loadOptions );
      }
      return doc;
    }

    /// <summary>
    /// Validation against any requested standard runs before the target is opened, so a failed
    /// validation leaves an existing file untouched. SaveCore then writes everything, and the
    /// written bytes are reloaded so this instance keeps working on what was saved. Without options
    /// the save is incremental.
    /// </summary>
    public void Save( SaveOptions saveOptions = null )
    {
      // With a trial license, an image watermark is added to the document before validation and
      // writing.
      if( Licenser.License != null && Licenser.License.IsTrial )
        AddWatermarkPicture();

      saveOptions = saveOptions ?? SaveOptions.Incremental;
      PdfStandardValidationContext validationContext = PdfStandardValidator.ValidateForSave( this, saveOptions );
      if( !validationContext.Result.IsValid )
        throw new InvalidOperationException( string.Join( Environment.NewLine, validationContext.Result.Errors ) );

      Stream destinationStream = null;
      bool disposeDestinationStream = false;

      try
      {
        // For a filename this opens a FileStream that SaveCore truncates only once the output is
        // complete. That works even when saving over the source file, because the original bytes
        // are already held in memory.
        destinationStream = this.GetDocumentDestinationStream( out disposeDestinationStream );
        SaveCoreResult saveCoreResult = SaveCore( saveOptions, validationContext, destinationStream );
        LoadOptions reloadLoadOptions = m_loadOptions;
        // When new encryption was applied, the reload must open the just-written output with a
        // password. The owner password is preferred, and the user password is used when no owner
        // password was set.
        if( saveOptions?.Encryption != null )
        {
          reloadLoadOptions.Password = saveOptions.Encryption.OwnerPassword ?? saveOptions.Encryption.UserPassword;
        }

        // SaveCore returns the MemoryStream's internal buffer, which can be longer than the data,
        // so exactly Length bytes are copied before reloading.
        byte[] savedPdfBytes = new byte[saveCoreResult.Length];
        Buffer.BlockCopy( saveCoreResult.Buffer, 0, savedPdfBytes, 0, saveCoreResult.Length );
        // The reload merges the appended cross-reference section into the existing table, evicts
        // updated objects from the object cache and resets the new-object counter. The existing
        // Pages, Catalog and collection instances are kept.
        LoadInputBytes( savedPdfBytes, reloadLoadOptions );
      }
      finally
      {
        // Only a FileStream opened from m_filename is closed; a stream supplied by the caller
        // stays open.
        if( disposeDestinationStream )
        {
          destinationStream?.Dispose();
        }
      }
    }

    /// <summary>
    /// Clearing the stream target makes GetDocumentDestinationStream pick the new file.
    /// </summary>
    public void SaveAs( string filename, SaveOptions saveOptions = null )
    {
      m_filename = ValidateFileName( filename, PDFExtension );
      m_stream = null;

      Save( saveOptions );
    }

    /// <summary>
    /// The stream replaces any file target; it must be writable and seekable when Save runs.
    /// </summary>
    public void SaveAs( Stream stream, SaveOptions saveOptions = null )
    {
      m_filename = null;
      m_stream = stream;

      Save( saveOptions );
    }

    /// <summary>
    /// Only checks and writes nothing. The standard options are attached to optimized save options
    /// and validated against the document's current header version.
    /// </summary>
    public PdfStandardValidationResult ValidatePdfStandard( PdfStandardOptions pdfStandardOptions )
    {
      if( pdfStandardOptions == null )
        throw new ArgumentNullException( "pdfStandardOptions" );

      SaveOptions saveOptions = SaveOptions.Optimized;
      saveOptions.Standards = pdfStandardOptions;
      return PdfStandardValidator.Validate( this, saveOptions, Version ).Result;
    }

    /// <summary>
    /// Example: a 10 MB source is converted into a MemoryStream and copied to the file only if
    /// conversion succeeded, so a failed conversion never creates or overwrites the target. A 100
    /// MB source goes through a temporary file instead. With no file or seekable stream behind the
    /// document, the estimate is 0 and the in-memory path is used.
    /// </summary>
    public PdfStandardConversionResult ConvertToPdfStandard( string filename, PdfStandardConversionOptions conversionOptions )
    {
      if( conversionOptions == null )
        throw new ArgumentNullException( "conversionOptions" );

      filename = ValidateFileName( filename, PDFExtension );
      if( GetEstimatedSourceSize() <= ConvertToPdfStandardMemoryThreshold )
      {
        using( MemoryStream output = new MemoryStream() )
        {
          PdfStandardConversionResult result = ConvertToPdfStandard( output, conversionOptions );
          if( result.Succeeded )
          {
            using( FileStream filestream = new FileStream( filename, FileMode.Create, FileAccess.Write ) )
            {
              output.Position = 0;
              output.CopyTo( filestream );
            }
          }

          return result;
        }
      }

      return ConvertToPdfStandardUsingTemporaryFile( filename, conversionOptions );
    }

    /// <summary>
    /// Bad arguments and an unwritable stream throw. An unsupported profile, a pending signature,
    /// failed preparation, failed validation and exceptions during writing are returned as
    /// not-supported or failed results instead. Unlike Save, the document is not reloaded from the
    /// converted output.
    /// </summary>
    public PdfStandardConversionResult ConvertToPdfStandard( Stream stream, PdfStandardConversionOptions conversionOptions )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );
      if( conversionOptions == null )
        throw new ArgumentNullException( "conversionOptions" );
      if( conversionOptions.Standard == null )
        throw new ArgumentException( "A PDF standard profile is required.", "conversionOptions" );
      if( !PdfStandardConverter.CanConvertToProfile( conversionOptions.Standard.Profile ) )
        return PdfStandardConversionResult.CreateNotSupported( conversionOptions.Standard );
      if( !stream.CanWrite )
        throw new InvalidDataException( "The destination stream must be writable." );
      if( this.PendingSignatureRequest != null )
        return PdfStandardConversionResult.CreateFailed( "PDF standard conversion is not supported while a signature request is pending." );

      SaveOptions saveOptions = new SaveOptions
      {
        Standards = conversionOptions.Standard,
        Language = conversionOptions.Language,
        FontSubstitutionProvider = conversionOptions.FontSubstitutionProvider,
        ConversionMode = conversionOptions.ConversionMode
      };

      // Preparation comes first; if it reports errors, validation and writing are skipped.
      PdfStandardValidationResult prepareResult = PdfStandardConverter.PrepareForConversion( this, saveOptions );
      if( !prepareResult.IsValid )
        return PdfStandardConversionResult.CreateFailed( prepareResult );

      PdfStandardValidationContext validationContext = PdfStandardValidator.ValidateForSave( this, saveOptions );
      if( !validationContext.Result.IsValid )
        return PdfStandardConversionResult.CreateFailed( validationContext.Result );

      // When unused fonts are to be dropped, each font the validator saw character codes for is
      // registered, mapped through GetEffectiveFont to the font actually written, so the cleanup
      // keeps it.
      if( saveOptions.PdfWriteCleanupOptions.RemoveUnusedFontResources )
      {
        foreach( Font usedFont in validationContext.UsedCharacterCodesByFont.Keys )
        {
          saveOptions.PdfWriteCleanupOptions.AddUsedFont( saveOptions.GetEffectiveFont( usedFont ) );
        }
      }

      try
      {
        this.SaveCore( saveOptions, validationContext, stream );
        return PdfStandardConversionResult.CreateSuccess( validationContext.Result );
      }
      catch( Exception exception )
      {
        // A write failure becomes a failed result that carries only the exception message.
        return PdfStandardConversionResult.CreateFailed( exception.Message );
      }
    }

    /// <summary>
    /// Signing happens as part of a save. The field is marked dirty so it gets written, and the
    /// request is stored. Save, incremental by default, then writes the file, and
    /// WriteSignatureData patches the signature in before SaveCore clears the request. Only
    /// credentials implementing IInternalSigningCredential are accepted, and the field must be one
    /// of this document's form fields and not yet signed.
    /// </summary>
    public void Sign( SignatureFormField formField, ISigningCredential credential, SignatureOptions signatureOptions = null )
    {
      if( formField == null )
        throw new ArgumentNullException( "formField" );
      if( credential == null )
        throw new ArgumentNullException( "credential" );

      IInternalSigningCredential internalCredential = credential as IInternalSigningCredential;
      if( internalCredential == null )
        throw new InvalidDataException( "Unsupported signing credential. Use PfxSigningCredential, StoreSigningCredential or ExternalSigningCredential." );
      if( !FormFields.Contains( formField ) )
        throw new ArgumentException( "The SignatureFormField must be part of this PdfDocument to sign." );
      if( formField.IsSigned )
        throw new InvalidOperationException( "The SignatureFormField is already signed." );

      formField.SetIsDirty( true );
      this.PendingSignatureRequest = new PendingSignatureRequest( formField, internalCredential, signatureOptions );

      Save();
    }

    /// <summary>
    /// Only marks the field dirty, so the cleared state reaches the file on the next save; a
    /// certification signature is refused.
    /// </summary>
    public void ClearSignature( SignatureFormField formField )
    {
      if( formField == null )
        throw new ArgumentNullException( "formField" );

      if( formField.SignatureInfo?.IsCertified == true )
        throw new InvalidOperationException( "Cannot clear a certification signature. Clearing would remove document certification and invalidate the signed revision." );

      formField.SetIsDirty( true );
    }

    /// <summary>
    /// Returns one result per signature field, in form-field order; a document without signature
    /// fields gets an empty array. The query is enumerated twice, once to size the array and once
    /// to fill it.
    /// </summary>
    public SignatureValidationResult[] ValidateSignatures()
    {
      IEnumerable<SignatureFormField> signatures = FormFields.OfType<SignatureFormField>();
      int nbrOfSignatures = signatures.Count();
      SignatureValidationResult[] returnValue = new SignatureValidationResult[ nbrOfSignatures ];
      if( nbrOfSignatures == 0 )
        return returnValue;

      int i = 0;
      foreach( SignatureFormField signature in signatures )
      {
        returnValue[ i++ ] = signature.ValidateSignature();
      }

      return returnValue;
    }

    #endregion PUBLIC METHODS

    #region INTERNAL METHODS
    
    /// <summary>
    /// The extension comparison is case-sensitive, and expectedExtension gets a leading dot if it
    /// has none. Examples with ".pdf": "a" becomes "a.pdf" and "a.pdf" is returned unchanged.
    /// "a.txt" and "a.PDF" throw ArgumentException. A null filename throws ArgumentNullException
    /// because Path.GetExtension returns null for it.
    /// </summary>
    internal static string ValidateFileName( string filename, string expectedExtension )
    {
      if( string.IsNullOrEmpty( expectedExtension ) )
        throw new ArgumentNullException( "expectedExtension" );

      string currentExtension = System.IO.Path.GetExtension( filename );
      if( currentExtension == null )
        throw new ArgumentNullException( "filename" );

      if( !expectedExtension.StartsWith( "." ) )
        expectedExtension = expectedExtension.Insert( 0, "." );

      if( currentExtension.EndsWith( expectedExtension ) )
        return filename;

      if( currentExtension.Length <= 0 )
        return filename + expectedExtension;

      throw new ArgumentException( "File name " + filename + " extension is invalid.", "filename" );
    }

    internal bool IsNewObject( IndirectObjectReference objReference )
    {
      return !this.ObjectFinder.IsIndirectObjectExists( objReference );
    }

    /// <summary>
    /// Values below 1 are rejected, since object number 0 is reserved in PDF cross-reference
    /// tables.
    /// </summary>
    internal void SetUniqueObjectNumberCounter( long uniqueObjectNumberCounter )
    {
      if( uniqueObjectNumberCounter < 1 )
        throw new InvalidDataException( "uniqueObjectNumberCounter must be greater than or equal to 1." );

      m_uniqueObjectNumberCounter = uniqueObjectNumberCounter;
    }

    /// <summary>
    /// Post-increment: each call returns the current number and then advances it, so every call
    /// yields a distinct generation-0 reference. Example: after loading a file whose biggest object
    /// number is 57, calls return 58, then 59, and so on.
    /// </summary>
    internal IndirectObjectReference GetNewIndirectObjectReference()
    {
      return new IndirectObjectReference( m_uniqueObjectNumberCounter++, 0 );
    }

    internal bool IsFormFieldsValueCreated()
    {
      return m_formFields.IsValueCreated;
    }

    internal DocumentScanner GetDocumentScanner()
    {
      return m_documentScanner;
    }

    /// <summary>
    /// Throws only when three things hold at once: the document is encrypted, the owner password
    /// was not authenticated, and the permissions lack the flag. HasFlag with a combined value
    /// needs every bit, so passing two flags demands both.
    /// </summary>
    internal void EnsurePermission( Permissions requiredPermission, string operationName )
    {
      if( this.IsEncrypted && !this.Encryption.IsOwnerAuthenticated && !this.Permissions.HasFlag( requiredPermission ) )
      {
        throw new InvalidOperationException(
          string.Format( "The operation '{0}' is not allowed by the PDF document permissions.", operationName ) );
      }
    }

    /// <summary>
    /// Invalidates, in one call, all five collections that are built from page content.
    /// </summary>
    internal void InvalidatePageObjectCollections()
    {
      this.Images.Invalidate();
      this.Paths.Invalidate();
      this.Hyperlinks.Invalidate();
      this.TextMarkups.Invalidate();
      this.Comments.Invalidate();
    }

    /// <summary>
    /// Looks up the alternate description of a marked-content scope through the tagged structure.
    /// The resolver is built on the first call and reused for the life of the document.
    /// </summary>
    internal bool TryGetTaggedPdfAlternateDescription(
      IndirectObjectReference contentOwner,
      MarkedContentScope scope,
      out string alternateDescription )
    {
      if( m_taggedPdfStructureResolver == null )
        m_taggedPdfStructureResolver = TaggedPdfStructureResolver.Create( this );

      return m_taggedPdfStructureResolver.TryGetAlternateDescription(
        contentOwner,
        scope,
        out alternateDescription );
    }

    #endregion INTERNAL METHODS

    #region PRIVATE METHODS

    // Bytes before "%PDF-" and after the last "%%EOF" are removed to produce clean output.
    private static byte[] NormalizePdfBytes(byte[] inputBytes)
    {
      // Example: 3 stray bytes, then the PDF body, "%%EOF\r\n" and 20 trailing bytes. headerIndex
      // is 3, endIndex stops after the "\r\n", and the copy drops the bytes at both ends. When
      // nothing needs trimming, the input array itself is returned without copying.
      if (inputBytes == null)
        throw new ArgumentNullException(nameof(inputBytes));

      byte[] pdfHeader = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D }; // %PDF-
      byte[] eofMarker = new byte[] { 0x25, 0x25, 0x45, 0x4F, 0x46 }; // %%EOF

      int headerIndex = IndexOf(inputBytes, pdfHeader, 0);
      if (headerIndex < 0)
        throw new InvalidDataException("Can't find PDF header '%PDF-'.");

      int eofIndex = LastIndexOf(inputBytes, eofMarker);
      // A -1 from LastIndexOf is also below any valid headerIndex, so this one test covers both a
      // missing marker and a marker that appears only before the header.
      if (eofIndex < headerIndex)
        throw new InvalidDataException("Can't find PDF end marker '%%EOF'.");

      int endIndex = eofIndex + eofMarker.Length;
      // Whitespace following %%EOF is kept.
      while (endIndex < inputBytes.Length && ScannerHelper.IsWhitespace(inputBytes[endIndex]))
        endIndex++;

      if (headerIndex == 0 && endIndex == inputBytes.Length)
        return inputBytes;

      byte[] normalized = new byte[endIndex - headerIndex];
      Buffer.BlockCopy(inputBytes, headerIndex, normalized, 0, normalized.Length);
      return normalized;
    }

    /// <summary>
    /// Compares byte by byte and returns the first match at or after startIndex, or -1. When value
    /// is longer than the rest of source, the loop does not run.
    /// </summary>
    private static int IndexOf(byte[] source, byte[] value, int startIndex)
    {
      if (source == null)
        throw new ArgumentNullException(nameof(source));

      for (int i = startIndex; i <= source.Length - value.Length; i++)
      {
        bool found = true;
        for (int j = 0; j < value.Length; j++)
        {
          if (source[i + j] != value[j])
          {
            found = false;
            break;
          }
        }
        if (found)
          return i;
      }

      return -1;
    }

    /// <summary>
    /// Scans backward from the last start position where value still fits, so the match nearest the
    /// end wins. With several %%EOF markers left by incremental updates, this finds the final one.
    /// </summary>
    private static int LastIndexOf(byte[] source, byte[] value)
    {
      if (source == null)
        throw new ArgumentNullException(nameof(source));

      for (int i = source.Length - value.Length; i >= 0; i--)
      {
        bool found = true;
        for (int j = 0; j < value.Length; j++)
        {
          if (source[i + j] != value[j])
          {
            found = false;
            break;
          }
        }
        if (found)
          return i;
      }

      return -1;
    }

    /// <summary>
    /// m_filename is assigned only after loading succeeds, so a failed load never records a save
    /// target.
    /// </summary>
    private void LoadCore( string filename, LoadOptions loadOptions = null )
    {
      string finalFilename = ValidateFileName( filename, PDFExtension );
      Name = System.IO.Path.GetFileName( finalFilename );
      if( !File.Exists( finalFilename ) )
        throw new FileNotFoundException( finalFilename );

      byte[] inputBytes = File.ReadAllBytes( finalFilename );
      this.LoadInputBytes( inputBytes, loadOptions );
      m_filename = finalFilename;
    }

    private void LoadCore( Stream inputStream, LoadOptions loadOptions = null )
    {
      if( inputStream == null )
        throw new ArgumentNullException( nameof(inputStream) );

      byte[] inputBytes = null;

      // Rewinding makes the load independent of where the caller left the stream; a non-seekable
      // stream is read from its current position.
      if( inputStream.CanSeek )
        inputStream.Position = 0;
      MemoryStream memStream = inputStream as MemoryStream;
      if( memStream != null )
      {
        // ToArray copies the whole content regardless of Position, so MemoryStream input skips the
        // intermediate copy.
        inputBytes = memStream.ToArray();
      }
      else
      {
        int capacity = 0;
        if( inputStream.CanSeek )
        {
          // Byte arrays are indexed by int, so a seekable stream longer than int.MaxValue is
          // rejected up front. For a non-seekable stream the capacity starts at 0 and the buffer
          // grows during the copy.
          if( inputStream.Length > int.MaxValue )
            throw new OutOfMemoryException( "Stream too large for a single byte[]." );

          capacity = (int)Math.Max( inputStream.Length, 0 );
        }

        using( MemoryStream ms = new MemoryStream( capacity ) )
        {
          inputStream.CopyTo( ms );
          inputBytes = ms.ToArray();
        }
      }

      this.LoadInputBytes( inputBytes, loadOptions );
    }

    /// <summary>
    /// Serves both the first load and the reload after Save. Everything tied to the bytes is
    /// refreshed every time: scanner, cross-reference data, object finder, encryption and the
    /// new-object counter. Objects already handed to callers, such as Informations, Catalog, Pages,
    /// the lazy collections and the version, are created only once and survive reloads.
    /// </summary>
    private void LoadInputBytes( byte[] inputBytes, LoadOptions loadOptions = null )
    {
      if (inputBytes == null)
        throw new ArgumentNullException(nameof(inputBytes));

      inputBytes = NormalizePdfBytes(inputBytes);
      // The options are cloned, so later changes by the caller do not affect the reload after
      // Save; without options, LoadOptions.Default is used.
      m_loadOptions = loadOptions != null ? loadOptions.Clone() : Xceed.PdfLibrary.NET.LoadOptions.Default;

      m_documentScanner = new DocumentScanner( inputBytes );
      if( m_version == null )
      {
        m_version = new LazyProperty<double>( () =>
        {
          return HeaderParser.GetVersion( this.m_documentScanner );
        } );
      }

      if( m_crossReferenceTable == null )
      {
        m_crossReferenceTable =
          CrossReferenceTableParser.GetCrossReferenceTable( m_documentScanner );
      }
      else
      {
        // A later load holds the earlier revision plus the appended sections. The update merges
        // them, and each object changed by the new section is dropped from the finder's cache so
        // it is read again. The list is then cleared for the next save.
        CrossReferenceTableParser.UpdateCrossReferenceTable( m_documentScanner, ref m_crossReferenceTable );

        foreach( IndirectObjectReference objRef in m_crossReferenceTable.UpdatedIndirectObjects )
        {
          this.ObjectFinder.RemoveFromCache( objRef );
        }

        m_crossReferenceTable.UpdatedIndirectObjects.Clear();
      }

      // The finder must be initialized with the bytes and table before the encryption object is
      // read through the table. It receives that encryption only afterwards.
      this.ObjectFinder.Init( inputBytes, m_crossReferenceTable );
      this.Encryption = m_crossReferenceTable.GetEncryptionObject( this, m_loadOptions );
      this.ObjectFinder.SetEncryption( this.Encryption );

      if( this.Informations == null )
      {
        this.Informations = m_crossReferenceTable.DocumentInfo != null ?
          new DocumentInformations( this, m_crossReferenceTable.DocumentInfo ) : DocumentInformations.Default;
      }

      if( this.Catalog == null )
      {
        this.Catalog = new Catalog( this.ObjectFinder, m_crossReferenceTable.CatalogRoot );
      }

      if( this.Pages == null )
      {
        this.Pages = new PageCollection( this, this.Catalog.Pages );
      }

      if( m_formFields == null )
      {
        m_formFields = new Lazy<FormFieldCollection<FormField>>(
          () =>
          {
            return new FormFieldCollection<FormField>( this );
          } );
      }

      if( m_attachments == null )
      {
        m_attachments = new Lazy<AttachmentCollection>(
          () =>
          {
            return new AttachmentCollection( this );
          } );
      }

      if (m_bookmarks == null)
      {
        m_bookmarks = new Lazy<BookmarkCollection>(
          () =>
          {
            return new BookmarkCollection( this );
          } );
      }

      // Example: a table whose biggest object number is 57 sets the counter to 58, so new objects
      // never reuse a number from the file.
      this.SetUniqueObjectNumberCounter( m_crossReferenceTable.GetBiggestObjNumber() + 1 );
    }

    /// <summary>
    /// A blank document is made by writing a minimal PDF to memory and loading it through the
    /// regular stream path, so new and loaded documents are set up by the same code.
    /// </summary>
    private void CreateBlankDocument()
    {
      using( MemoryStream outputStream = new MemoryStream() )
      {
        WriterHelper.WriteBlankDocument( outputStream, this );
        this.LoadCore( outputStream );
      }
    }

    /// <summary>
    /// Inspects the last token returned by the bookmark write. If it is a dictionary whose /Type is
    /// /Outlines, it is the outline root that the catalog must reference.
    /// </summary>
    private bool IsLastItemOutlines( IList<ObjectToken> objectTokens )
    {
      if( objectTokens.Count > 0 )
      {
        DictionaryToken dictionary = objectTokens.Last().Data as DictionaryToken;
        IToken typeValue;
        if( dictionary != null && dictionary.TryGetValue( NameToken.Type, out typeValue ) )
        {
          NameToken typeName = typeValue as NameToken;
          if( typeName != null )
          {
            return typeName.Equals( NameToken.Outlines );
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Same test for the attachments write: a last dictionary with a /Names entry is taken as the
    /// names tree for the catalog.
    /// </summary>
    private bool IsLastItemNames( IList<ObjectToken> objectTokens )
    {
      if( objectTokens.Count > 0 )
      {
        DictionaryToken dictionary = objectTokens.Last().Data as DictionaryToken;
        if( dictionary != null )
        {
          IToken value;
          return dictionary.TryGetValue( NameToken.Names, out value );
        }
      }

      return false;
    }

    /// <summary>
    /// Same test for the form-field write: a last dictionary with a /Fields entry is taken as the
    /// form dictionary for the catalog.
    /// </summary>
    private bool IsLastItemFormFields( IList<ObjectToken> objectTokens )
    {
      if( objectTokens.Count > 0 )
      {
        DictionaryToken dictionary = objectTokens.Last().Data as DictionaryToken;
        if( dictionary != null )
        {
          IToken value;
          return dictionary.TryGetValue( NameToken.Fields, out value );
        }
      }

      return false;
    }

    /// <summary>
    /// An incremental save writes form fields only when the lazy collection exists and it, or one
    /// of its fields, is dirty. A full rewrite writes them whenever any exist, and reading Count
    /// creates the collection.
    /// </summary>
    private bool IsFormFieldsNeedUpdate( SaveOptions saveOptions )
    {
      if( !saveOptions.FullRewrite() )
      {
        return this.IsFormFieldsValueCreated() &&
               ( this.FormFields.IsDirty() || this.FormFields.IsAnyFormFieldDirty() );
      }

      return ( this.FormFields.Count > 0 );
    }

    /// <summary>
    /// Removing embedded files takes precedence: attachments are then never written, even in a full
    /// rewrite. Otherwise the rule is the same as for form fields.
    /// </summary>
    private bool IsAttachmentsNeedUpdate(SaveOptions saveOptions)
    {
      if( saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles )
        return false;

      if (!saveOptions.FullRewrite())
      {
        return m_attachments.IsValueCreated &&
          ( Attachments.IsDirty() || Attachments.IsAnyAttachmentDirty() );
      }

      return ( Attachments.Count > 0 );
    }

    private bool IsBookmarksNeedUpdate(SaveOptions saveOptions)
    {
      if (!saveOptions.FullRewrite())
      {
        return m_bookmarks.IsValueCreated &&
          ( Bookmarks.IsDirty() || Bookmarks.IsAnyBookmarkDirty() );
      }

      return ( Bookmarks.Count > 0 );
    }

    /// <summary>
    /// Fills in the signature placeholders in place, once the whole file, including its
    /// cross-reference section, is in the stream, because the byte range covers the entire file. It
    /// finds /Contents &lt;...&gt; and /ByteRange after the field's recorded start position and
    /// writes the real byte range over the placeholder without changing any length. It then signs
    /// everything except the hex string and writes the hex signature into the reserved space. The
    /// stream position is restored at the end.
    /// </summary>
    private void WriteSignatureData( Stream stream )
    {
      long initialPosition = stream.Position;

      // Repositioning...
      stream.Seek( this.PendingSignatureRequest.Field.SignatureObjectStartPosition, SeekOrigin.Begin );
      long contentIndex = WriterHelper.IndexOf( stream, Encoding.ASCII.GetBytes( "/Contents" ) );
      stream.Seek( contentIndex + "/Contents".Length, SeekOrigin.Begin );
      int currentByte;
      do
      {
        // Skips whitespace after /Contents; the first byte that is not whitespace must open the
        // hex string.
        currentByte = stream.ReadByte();
      } while( currentByte == ' ' || currentByte == '\t' || currentByte == '\n' || currentByte == '\r' );

      if( currentByte != '<' )
        throw new InvalidDataException( "Expected '<' after /Contents." );

      // The position is now just past '<', so contentsStartIndex - 1 is the offset of '<' itself.
      long contentsStartIndex = stream.Position;
      long contentsEndIndex = WriterHelper.IndexOf( stream, Encoding.ASCII.GetBytes( ">" ) );
      if( contentsEndIndex < 0 )
        throw new InvalidDataException( "Missing '>' for /Contents." );

      stream.Seek( this.PendingSignatureRequest.Field.SignatureObjectStartPosition, SeekOrigin.Begin );
      long byteRangeIndex = WriterHelper.IndexOf( stream, Encoding.ASCII.GetBytes( "/ByteRange" ) );
      stream.Seek( byteRangeIndex + "/ByteRange".Length, SeekOrigin.Begin );
      do
      {
        currentByte = stream.ReadByte();
      } while( currentByte == ' ' || currentByte == '\t' || currentByte == '\n' || currentByte == '\r' );

      // Steps back onto the first byte that is not whitespace, so the new value is written over
      // the placeholder from its start.
      stream.Position--;

      // Example: with '<' at offset 1000, '>' at 9193 and a 12000-byte file, the value is [ 0 1000
      // 9194 2806 ]. The first range ends just before '<'; the second starts just after '>' and
      // runs to the end of the file.
      string byteRangeValueTemplate = string.Format( "[ 0 {0} {1} {2} ]", contentsStartIndex - 1, contentsEndIndex + 1, stream.Length - ( contentsEndIndex + 1 ) );
      byte[] valueBytes = Encoding.ASCII.GetBytes( byteRangeValueTemplate );
      stream.Write( valueBytes, 0, valueBytes.Length );

      long currentPosition = stream.Position;
      // The search starts after the new text, so it finds the closing bracket of the old
      // placeholder. The bytes up to and including that bracket are then blanked with spaces,
      // which keeps every offset in the file unchanged.
      long endBracketPos = WriterHelper.IndexOf( stream, Encoding.ASCII.GetBytes( "]" ) );
      if( endBracketPos < 0 )
        throw new InvalidDataException( "Missing ']' for /ByteRange." );

      int byteRangeFieldLength = checked( (int)( endBracketPos + 1 - currentPosition ) );

      // Clean the area.
      stream.Seek( currentPosition, SeekOrigin.Begin );
      for( int i = 0; i < byteRangeFieldLength; i++ )
      {
        stream.WriteByte( (byte)' ' );
      }

      //  Update the field's byterange to its original position
      if ( contentsStartIndex - 1 > int.MaxValue
        || contentsEndIndex + 1 > int.MaxValue
        || stream.Length - ( contentsEndIndex + 1 ) > int.MaxValue )
      {
        throw new ArgumentOutOfRangeException();
      }


      // The field keeps its own copy of the byte range, matching what was written; the check above
      // keeps these int casts from overflowing.
      this.PendingSignatureRequest.Field.UpdateByteRange( 0, (int)contentsStartIndex - 1, (int)contentsEndIndex + 1, (int)( stream.Length - ( contentsEndIndex + 1 ) ) );

      //  Compute bytes to sign, sign & write the signature to the contents value field
      stream.Seek( 0, SeekOrigin.Begin );
      byte[] bytesToSign;
      // The whole file is copied to an array. The signer receives the two range starts and the
      // second range's length; the first range is implied to start at 0.
      using( MemoryStream ms = new MemoryStream( (int)stream.Length ) )
      {
        stream.CopyTo( ms );
        bytesToSign = ms.ToArray();
      }
      byte[] pkcsSignature = Pkcs7SignerHelper.ComputeDetachedPkcs7(
        payload: bytesToSign,
        byteRange1Start: (int)contentsStartIndex - 1,
        byteRange2Start: (int)contentsEndIndex + 1,
        byteRange2Len: (int)(stream.Length - contentsEndIndex - 1),
        credential: this.PendingSignatureRequest.Credential );

      // Continuing the example: 9193 - 1001 = 8192 hex characters of room, which fits a signature
      // of up to 4096 bytes because each byte takes two hex characters. A larger signature throws.
      int reservedHexLen = (int)(contentsEndIndex - contentsStartIndex);
      byte[] hexBytes = WriterHelper.ToHexAsciiBytes(pkcsSignature);

      if (hexBytes.Length > reservedHexLen)
        throw new InvalidOperationException("Signature /Contents placeholder too small. Reserved=" + reservedHexLen + " hex chars, needed=" + hexBytes.Length + ".");

      if ((reservedHexLen & 1) != 0)
        throw new InvalidOperationException("Reserved hex length must be even.");

      if ((hexBytes.Length & 1) != 0)
        throw new InvalidOperationException("CMS hex length must be even.");

      // Writing starts right after '<'. A shorter signature leaves the rest of the reserved space
      // as it was.
      stream.Seek(contentsStartIndex, SeekOrigin.Begin);
      stream.Write(hexBytes, 0, hexBytes.Length);
      // The field's raw signature, range and signature info are updated so its state matches the
      // patched file without a reload.
      this.PendingSignatureRequest.Field.UpdateContents(pkcsSignature, (int)contentsStartIndex - 1, (int)contentsEndIndex + 1);
      this.PendingSignatureRequest.Field.UpdateSignatureInfo(this.PendingSignatureRequest.Options);

      stream.Position = initialPosition;
    }

    /// <summary>
    /// Reuses the document ID stored in the cross-reference table when there is one. Otherwise two
    /// identifiers are built from new GUIDs as 32-character uppercase hex text and stored in the
    /// table, so later saves reuse them.
    /// </summary>
    private ArrayToken GetOrCreateDocumentId()
    {
      if( m_crossReferenceTable.DocumentId != null )
        return m_crossReferenceTable.DocumentId;

      string firstId = Guid.NewGuid().ToString( "N" ).ToUpperInvariant();
      string secondId = Guid.NewGuid().ToString( "N" ).ToUpperInvariant();
      ArrayToken documentId = new ArrayToken( new List<IToken>
      {
        new HexadecimalToken( StringHelper.Iso88591.GetBytes( firstId ), -1, -1 ),
        new HexadecimalToken( StringHelper.Iso88591.GetBytes( secondId ), -1, -1 )
      } );

      m_crossReferenceTable.SetDocumentId( documentId );

      return documentId;
    }

    /// <summary>
    /// Returns the bytes of the first ID element, whether it is a hex or a literal string;
    /// Encryption.Create takes these bytes together with the settings.
    /// </summary>
    private byte[] GetOrCreateDocumentIdBytes()
    {
      ArrayToken documentId = this.GetOrCreateDocumentId();

      HexadecimalToken hexToken = documentId[ 0 ] as HexadecimalToken;
      if( hexToken != null )
        return hexToken.DataBytes;

      StringToken stringToken = documentId[ 0 ] as StringToken;
      if( stringToken != null )
        return StringHelper.Iso88591.GetBytes( stringToken.Data );

      throw new InvalidDataException( "Unknown Token type for DocumentId." );
    }

    /// <summary>
    /// Replaces saveOptions through ref with a copy that carries a write context, but only when
    /// there is something to carry. That is either an encryption object reference or a tagged-PDF
    /// writer, for profiles that support tagged objects. Otherwise the caller's options are used
    /// unchanged.
    /// </summary>
    private void CreateWriteContext( ref SaveOptions saveOptions )
    {
      IndirectObjectReference stampStructureTreeRoot = this.CreateEncryption( saveOptions );
      PdfATaggedPdfWriter taggedPdfWriter = PdfStandardWriter.SupportTaggedObjects( saveOptions.Standards?.Profile ) ?
        new PdfATaggedPdfWriter( this ) : null;
      if( stampStructureTreeRoot == null && taggedPdfWriter == null )
        return;

      saveOptions = saveOptions.CreateWithWriteContext(
        new PdfWriteContext( this.Encryption, stampStructureTreeRoot, taggedPdfWriter ) );
    }

    /// <summary>
    /// Returns the reference under which the encryption dictionary will be written, or null when
    /// the output is unencrypted. New settings in SaveOptions replace this.Encryption and keep the
    /// existing dictionary's object number, or take a new number if the file had none. Changing
    /// settings on an encrypted document requires owner authentication. Without new settings, an
    /// existing encryption keeps its reference, and removing encryption returns null.
    /// </summary>
    private IndirectObjectReference CreateEncryption( SaveOptions saveOptions )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );
      if( saveOptions.PdfWriteCleanupOptions.RemoveExistingEncryption )
        return null;

      if( saveOptions.Encryption != null )
      {
        saveOptions.Encryption.ValidateForSave();
        if( this.IsEncrypted && !this.Encryption.IsOwnerAuthenticated )
          throw new InvalidOperationException( "Changing PDF encryption settings requires the owner password." );

        this.Encryption = Xceed.PdfLibrary.NET.Encryption.Create(
          saveOptions.Encryption,
          this.GetOrCreateDocumentIdBytes() );

        return m_crossReferenceTable.EncryptionObjectReference
          ?? this.GetNewIndirectObjectReference();
      }

      if( this.Encryption != null )
        return m_crossReferenceTable.EncryptionObjectReference;

      return null;
    }

    /// <summary>
    /// The filename takes priority and yields a stream that the caller must dispose. A stream
    /// target is returned only when it is seekable.
    /// </summary>
    private Stream GetDocumentDestinationStream( out bool disposeDestinationStream )
    {
      disposeDestinationStream = false;

      if( m_filename != null )
      {
        disposeDestinationStream = true;
        return new FileStream( m_filename, FileMode.OpenOrCreate, FileAccess.Write );
      }

      if( m_stream != null && m_stream.CanSeek )
        return m_stream;

      throw new InvalidDataException( "A filename or a stream is necessary in order to save the pdf document." );
    }

    /// <summary>
    /// Builds the whole output in a MemoryStream and writes nothing to destinationStream until the
    /// output is complete. The order is fixed: pages and collections come first, then the objects
    /// the standard requires, then the catalog that references their roots. Info, shared resources,
    /// encryption and imported objects follow, and finally the cross-reference section for every
    /// collected token. The signature patch comes last because its byte range spans the finished
    /// file.
    /// </summary>
    private SaveCoreResult SaveCore( SaveOptions saveOptions, PdfStandardValidationContext validationContext, Stream destinationStream )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );
      if( destinationStream == null )
        throw new ArgumentNullException( "destinationStream" );
      if( !destinationStream.CanWrite )
        throw new InvalidDataException( "The destination stream must be writable." );

      // A single timestamp is taken, so the standard-required objects and the info dictionary
      // carry the same saving time.
      DateTime savingTimeStamp = DateTime.Now;
      this.CreateWriteContext( ref saveOptions );
      byte[] pdfBytes;
      int pdfBytesLength;

      using( MemoryStream outputStream = new MemoryStream() )
      {
        if( saveOptions.FullRewrite() )
        {
          double outputPdfVersion = WriterHelper.GetOutputPdfVersion( this, saveOptions );
          WriterHelper.WriteHeader( outputStream, outputPdfVersion );
        }
        else
        {
          // An incremental save starts from the exact loaded bytes and appends changed objects
          // after them, leaving earlier revisions and their signed byte ranges intact.
          outputStream.Write( this.m_documentScanner.InputBytes, 0, this.m_documentScanner.InputBytes.Length );
        }

        List<ObjectToken> updatedIndirectObjectTokens = new List<ObjectToken>();

        updatedIndirectObjectTokens.AddRange( this.Pages.Write( outputStream, saveOptions ) );

        ObjectToken formFieldsTokens = null;
        ObjectToken attachmentsTokens = null;
        ObjectToken outlinesTokens = null;

        if( this.IsFormFieldsNeedUpdate( saveOptions ) )
        {
          updatedIndirectObjectTokens.AddRange( this.FormFields.Write( outputStream, saveOptions ) );
          // The root for the catalog is taken from the last written token; when the collection is
          // now empty, the last token is taken as it is.
          if( IsLastItemFormFields( updatedIndirectObjectTokens ) || FormFields.Count == 0 )
            formFieldsTokens = updatedIndirectObjectTokens.Last();
        }

        if( this.IsAttachmentsNeedUpdate( saveOptions ) )
        {
          updatedIndirectObjectTokens.AddRange( this.Attachments.Write( outputStream, saveOptions ) );
          if( IsLastItemNames( updatedIndirectObjectTokens ) || Attachments.Count == 0 )
            attachmentsTokens = updatedIndirectObjectTokens.Last();
        }

        if( this.IsBookmarksNeedUpdate( saveOptions ) )
        {
          // Every bookmark needs an object reference before writing, because outline entries point
          // to each other by reference.
          Bookmarks.EnsureAllBookmarksHaveObjReference( this );

          updatedIndirectObjectTokens.AddRange( this.Bookmarks.Write( outputStream, this, saveOptions ) );
          if( IsLastItemOutlines( updatedIndirectObjectTokens ) )
            outlinesTokens = updatedIndirectObjectTokens.Last();
        }

        PdfStandardWriteResult standardWriteResult = new PdfStandardWriteResult();
        if( saveOptions.HasStandardProfile() )
        {
          standardWriteResult = PdfStandardWriter.WriteRequiredObjects(
            this,
            outputStream,
            saveOptions,
            validationContext,
            savingTimeStamp,
            updatedIndirectObjectTokens );
          updatedIndirectObjectTokens.AddRange( standardWriteResult.ObjectTokens );
        }

        // The catalog is rewritten when it changed itself or when one of the roots it points to
        // was rewritten; otherwise an incremental save keeps the old catalog.
        if( saveOptions.FullRewrite() || this.Catalog.IsDirty() || formFieldsTokens != null || attachmentsTokens != null || outlinesTokens != null )
          updatedIndirectObjectTokens.AddRange( this.Catalog.Write( outputStream, this, formFieldsTokens, attachmentsTokens, outlinesTokens, standardWriteResult, updatedIndirectObjectTokens, saveOptions ) );

        if( WriterHelper.CanWriteInfo( saveOptions ) )
          updatedIndirectObjectTokens.AddRange( this.Informations.Write( outputStream, this, saveOptions, savingTimeStamp ) );

        updatedIndirectObjectTokens.AddRange( this.ResourceRepository.WriteXObjects( outputStream, updatedIndirectObjectTokens, saveOptions ) );
        updatedIndirectObjectTokens.AddRange( this.ResourceRepository.WriteFonts( outputStream, saveOptions ) );
        updatedIndirectObjectTokens.AddRange( this.ResourceRepository.WriteColorSpaces( outputStream, updatedIndirectObjectTokens, saveOptions ) );

        // When existing encryption is being removed, no dictionary is written; CreateEncryption
        // has already returned null for its reference.
        if( this.Encryption != null && !saveOptions.PdfWriteCleanupOptions.RemoveExistingEncryption )
          updatedIndirectObjectTokens.AddRange( this.Encryption.Write( outputStream, this, updatedIndirectObjectTokens, saveOptions ) );

        this.Pages.WriteImportedObjects( outputStream, updatedIndirectObjectTokens, saveOptions );

        WriterHelper.WriteUpdatedCrossReferenceTable( outputStream, updatedIndirectObjectTokens, m_crossReferenceTable, this.Informations, saveOptions );

        if( this.PendingSignatureRequest != null )
        {
          WriteSignatureData( outputStream );
          // Clearing the request means the next save does not sign again.
          this.PendingSignatureRequest = null;
        }

        // GetBuffer returns the stream's internal array without copying. It may be longer than the
        // data, hence the separate length, and it stays usable after the stream is disposed
        // because it is still referenced here.
        pdfBytes = outputStream.GetBuffer();
        pdfBytesLength = checked( (int)outputStream.Length );

        if( destinationStream.CanSeek )
        {
          // Truncating a seekable destination first keeps stale bytes from a longer earlier
          // content from remaining past the new end.
          destinationStream.SetLength( 0 );
          destinationStream.Position = 0;
        }

        destinationStream.Write( pdfBytes, 0, pdfBytesLength );
      }

      return new SaveCoreResult( pdfBytes, pdfBytesLength );
    }

    /// <summary>
    /// Size of the loaded file or of the seekable stream behind the document, or 0 when neither
    /// exists; it only chooses the conversion path.
    /// </summary>
    private long GetEstimatedSourceSize()
    {
      if( !string.IsNullOrEmpty( m_filename ) && File.Exists( m_filename ) )
        return new FileInfo( m_filename ).Length;

      if( m_stream != null && m_stream.CanSeek )
        return m_stream.Length;

      return 0;
    }

    /// <summary>
    /// Pairs the internal output buffer with its real length, so Save can copy exactly the written
    /// bytes.
    /// </summary>
    private readonly struct SaveCoreResult
    {
      internal SaveCoreResult( byte[] buffer, int length )
      {
        this.Buffer = buffer;
        this.Length = length;
      }

      internal byte[] Buffer { get; }

      internal int Length { get; }
    }

    /// <summary>
    /// The temporary file sits in the target's directory and is created with CreateNew, so an
    /// existing file is never reused. It is closed before being copied over the target on success,
    /// and it is deleted in every case.
    /// </summary>
    private PdfStandardConversionResult ConvertToPdfStandardUsingTemporaryFile(
      string filename,
      PdfStandardConversionOptions conversionOptions )
    {
      string temporaryFilename = System.IO.Path.Combine( System.IO.Path.GetDirectoryName( filename ), System.IO.Path.GetRandomFileName() );
      PdfStandardConversionResult result = null;

      try
      {
        using( FileStream temporaryStream = new FileStream( temporaryFilename, FileMode.CreateNew, FileAccess.ReadWrite ) )
        {
          result = ConvertToPdfStandard( temporaryStream, conversionOptions );
        }

        if( result.Succeeded )
          File.Copy( temporaryFilename, filename, true );

        return result;
      }
      finally
      {
        if( File.Exists( temporaryFilename ) )
          File.Delete( temporaryFilename );
      }
    }

    /// <summary>
    /// If the embedded image resource is missing, nothing is added and the save goes on without it.
    /// </summary>
    private void AddWatermarkPicture()
    {
      Stream imageStream = Assembly.GetExecutingAssembly().GetManifestResourceStream( "Xceed.PdfLibrary.NET.Resources.xceed.png" );
      if( imageStream != null )
      {
        WatermarkDefinition xceedLogoWatermark = new WatermarkDefinition();
        ImageSource imageSource = ImageSource.FromStream( imageStream );
        xceedLogoWatermark.AddImage( imageSource );

        this.Watermarks.Add( xceedLogoWatermark );
      }
    }

    #endregion PRIVATE METHODS

    #region IDisposable

    /// <summary>
    /// Nothing is released here: streams given by the caller remain the caller's, and the
    /// FileStream opened for a save is closed within Save.
    /// </summary>
    void IDisposable.Dispose()
    {
    }

    #endregion IDisposable
  }
}
