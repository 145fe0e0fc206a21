/*
 * Holds the settings for a digital signature and writes part of them into a PDF signature
 * dictionary. Labels, Show flags, image placement, spacing, padding, alignment and date format are
 * only stored here. Write copies author, date, location, reason and contact info into a dictionary
 * the caller supplies. It then adds one Reference entry: a DocMDP transform when IsCertified is
 * set, otherwise a FieldMDP transform when a lock-fields method is chosen. The constructor fills
 * in the default labels, format, spacing, padding and current date, and turns on name, date and
 * labels.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  public class SignatureOptions : ISignatureData
  {
    #region Public Properties

    public string Author { get; set; }

    public string ContactInfo { get; set; }

    public DateTime? Date { get; set; }

    public string DateLabel { get; set; }

    internal const string DefaultDateLabel = "Date: ";

    /// <summary>
    /// The format must be non-empty, so null or "" throws ArgumentException and leaves the previous
    /// value in place; the constructor sets the default through this setter.
    /// </summary>
    public string DateTimeFormat
    {
      get { return m_dateTimeFormat; }
      set
      {
        if( string.IsNullOrEmpty( value ) )
          throw new ArgumentException( "DateTimeFormat cannot be null or empty.", "value" );

        if( m_dateTimeFormat != value )
          m_dateTimeFormat = value;
      }
    }

    internal const string DefaultDateTimeFormat = "yyyy.MM.dd HH:mm:ss zzz";

    public string DistinguishedNameLabel { get; set; }

    internal const string DefaultDistinguishedNameLabel = "DN: ";

    public DocumentSignaturePermissions DocumentPermissions { get; set; }

    public ImageSource Image { get; set; }

    /// <summary>
    /// Rejects NaN, infinities and negative values; zero is allowed. For example -1 throws, while 0
    /// is stored.
    /// </summary>
    public double Padding
    {
      get { return m_padding; }
      set
      {
        if( double.IsNaN( value ) || double.IsInfinity( value ) || value < 0 )
          throw new ArgumentOutOfRangeException( "Padding must be finite and non-negative." );

        if( m_padding != value )
          m_padding = value;
      }
    }

    internal const double DefaultPadding = 4;


    public SignatureImagePlacement ImagePlacement { get; set; }

    internal const SignatureImagePlacement DefaultImagePlacement = SignatureImagePlacement.Right;

    /// <summary>
    /// Same rule as Padding: NaN, infinities and negatives throw, and 0 is accepted.
    /// </summary>
    public double ImageTextSpacing
    {
      get { return m_imageTextSpacing; }
      set
      {
        if( double.IsNaN( value ) || double.IsInfinity( value ) || value < 0 )
          throw new ArgumentOutOfRangeException( "ImageTextSpacing must be finite and non-negative." );

        if( m_imageTextSpacing != value )
          m_imageTextSpacing = value;
      }
    }


    internal const double DefaultImageTextSpacing = 4;

    public bool IsCertified { get; set; }

    /// <summary>
    /// Field names sent as the FieldMDP Fields entry. Write reads them only when IsCertified is
    /// false and LockFieldsMethod is not None.
    /// </summary>
    public string[] LockFields { get; set; }

    public LockFieldsMethod LockFieldsMethod { get; set; }

    public string NameLabel { get; set; }

    internal const string DefaultNameLabel = "Digitally signed by ";

    public string PhysicalLocation { get; set; }

    public string PhysicalLocationLabel { get; set; }

    internal const string DefaultPhysicalLocationLabel = "Location: ";

    public string Reason { get; set; }

    public string ReasonLabel { get; set; }

    internal const string DefaultReasonLabel = "Reason: ";

    public bool ShowDate { get; set; }

    public bool ShowDistinguishedName { get; set; }

    public bool ShowLabels { get; set; }

    public bool ShowName { get; set; }

    public bool ShowPhysicalLocation { get; set; }

    public bool ShowReason { get; set; }

    public HorizontalAlignment TextAlignment { get; set; }


    #endregion

    #region Constructor

    public SignatureOptions()
    {
      this.NameLabel = SignatureOptions.DefaultNameLabel;
      this.DistinguishedNameLabel = SignatureOptions.DefaultDistinguishedNameLabel;
      this.DateLabel = SignatureOptions.DefaultDateLabel;
      this.DateTimeFormat = SignatureOptions.DefaultDateTimeFormat;
      this.PhysicalLocationLabel = SignatureOptions.DefaultPhysicalLocationLabel;
      this.ReasonLabel = SignatureOptions.DefaultReasonLabel;

      // The date defaults to the local time at construction, so Write emits a Modified entry
      // unless the caller sets Date to null.
      this.Date = DateTime.Now;
      this.ImagePlacement = SignatureImagePlacement.Right;
      this.ImageTextSpacing = DefaultImageTextSpacing;
      this.Padding = DefaultPadding;

      this.ShowName = true;
      this.ShowDate = true;
      this.ShowLabels = true;
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Only sets keys whose values are present, so an entry already in the dictionary is left as it
    /// was when the matching property is null or empty. IsCertified takes precedence: when it is
    /// true, any LockFieldsMethod setting is not written.
    /// </summary>
    internal void Write( IDictionary<NameToken, IToken> signatureOptionsDict )
    {
      if( !string.IsNullOrEmpty( this.Author ) )
        signatureOptionsDict[ NameToken.Name ] = new StringToken( this.Author );

      if( this.Date.HasValue )
        signatureOptionsDict[ NameToken.Modified ] = new StringToken( WriterHelper.ToPdfDateString( this.Date.Value ) );

      if( !string.IsNullOrEmpty( this.PhysicalLocation ) )
        signatureOptionsDict[ NameToken.Location ] = new StringToken( this.PhysicalLocation );

      if( !string.IsNullOrEmpty( this.Reason ) )
        signatureOptionsDict[ NameToken.Reason ] = new StringToken( this.Reason );

      if( !string.IsNullOrEmpty( this.ContactInfo ) )
        signatureOptionsDict[ NameToken.ContactInfo ] = new StringToken( this.ContactInfo );

      // Document Permission Level works only for Certified Signature
      if( this.IsCertified )
      {
        // P carries the DocMDP permission level (1 to 3) and V the transform version;
        // GetDocumentPermissionLevel throws for any other enum value, but only when the signature
        // is certified.
        var transformParamsDict = new Dictionary<NameToken, IToken>
        {
          {NameToken.Type, NameToken.TransformParams},
          {
            NameToken.P,
            new NumberToken( GetDocumentPermissionLevel( this.DocumentPermissions ), null )
          },
          {NameToken.V, new NameToken( "1.2" )}
        };

        // Reference is an array holding one SigRef dictionary that names the transform method and
        // SHA256 as the digest method.
        var referenceDictionary = new Dictionary<NameToken, IToken>
        {
          {NameToken.Type, NameToken.SigRef},
          {NameToken.TransformMethod, NameToken.DocMDP},
          {NameToken.DigestMethod, NameToken.SHA256},
          {NameToken.TransformParams, new DictionaryToken( transformParamsDict )}
        };

        signatureOptionsDict[ NameToken.Reference ] = new ArrayToken( new List<IToken> { new DictionaryToken( referenceDictionary ) } );
      }

      // Lock Fields works only for not certified signatures
      else if( this.LockFieldsMethod != LockFieldsMethod.None )
      {
        // Action comes from the lock method; Fields is left out when LockFields is null or empty,
        // since the writer cannot write a null value.
        var transformParamsDict = new Dictionary<NameToken, IToken>
        {
          {NameToken.Type, NameToken.TransformParams},
          {NameToken.V, new NameToken( "1.2" )},
          {NameToken.Action, GetActionNameTokenFromLockFieldsMethod( this.LockFieldsMethod )}
        };

        ArrayToken fieldsToken = GetFieldsTokenFromLockFields( this.LockFields );
        if( fieldsToken != null )
          transformParamsDict[ NameToken.Fields ] = fieldsToken;

        var referenceDictionary = new Dictionary<NameToken, IToken>
        {
          {NameToken.Type, NameToken.SigRef},
          {NameToken.TransformMethod, NameToken.FieldMDP},
          {NameToken.DigestMethod, NameToken.SHA256},
          {NameToken.TransformParams, new DictionaryToken( transformParamsDict )}
        };

        signatureOptionsDict[ NameToken.Reference ] = new ArrayToken( new List<IToken> { new DictionaryToken( referenceDictionary ) } );
      }
    }
    /// <summary>
    /// Maps the permission enum to the DocMDP P number: NoChange is 1, AllowFillFormFields is 2,
    /// and fields plus annotations is 3. Any other value throws NotSupportedException.
    /// </summary>
    private static int GetDocumentPermissionLevel( DocumentSignaturePermissions permissions )
    {
      switch( permissions )
      {
        case DocumentSignaturePermissions.NoChange:
          return 1;

        case DocumentSignaturePermissions.AllowFillFormFields:
          return 2;

        case DocumentSignaturePermissions.AllowsFillFormFieldsAndAnnotations:
          return 3;

        default:
          throw new NotSupportedException( "permissions must be 1, 2 or 3." );
      }
    }
    /// <summary>
    /// None never reaches this method, because Write checks for it first; any value other than
    /// Include, Exclude or All throws.
    /// </summary>
    private static NameToken GetActionNameTokenFromLockFieldsMethod( LockFieldsMethod lockFieldsMethod )
    {
      switch( lockFieldsMethod )
      {
        case LockFieldsMethod.Include:
          return NameToken.Include;

        case LockFieldsMethod.Exclude:
          return NameToken.Exclude;

        case LockFieldsMethod.All:
          return NameToken.All;

        default:
          throw new NotSupportedException( "SignatureOptions can't get LockFields method." );
      }
    }

    /// <summary>
    /// Returns null for a null or empty array. Otherwise it keeps the order, so ["a","b"] becomes
    /// an array of two string tokens.
    /// </summary>
    private static ArrayToken GetFieldsTokenFromLockFields( string[] lockFields )
    {
      if( lockFields == null || lockFields.Length == 0 )
        return null;

      StringToken[] fieldsToken = new StringToken[ lockFields.Length ];

      for( int i = 0; i < lockFields.Length; i++ )
      {
        fieldsToken[ i ] = new StringToken( lockFields[ i ] );
      }

      // Array covariance lets the StringToken[] be passed where IToken[] is expected.
      IToken[] tokenArray = fieldsToken;

      return new ArrayToken( tokenArray );
    }

    #endregion
    #region Private Members

    /// <summary>
    /// Backing fields for the validated setters.
    /// </summary>
    private double m_padding;
    private double m_imageTextSpacing;
    private string m_dateTimeFormat;

    #endregion
  }
}
