/*
 * Holds the state for one validation run. It keeps the document, the options and the target PDF
 * version, a result that collects error messages, and the collections that validators fill while
 * walking the document: character codes per font, annotation normal appearance streams,
 * associated file references and the form XObjects being walked. Errors pass through AddError
 * into the one result object, which callers read once validation ends.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PdfStandardValidationContext
  {
    internal PdfStandardValidationContext( PdfDocument document, SaveOptions saveOptions, bool isSaveValidation = false, double? pdfVersion = null )
    {
      Document = document ?? throw new ArgumentNullException( nameof( document ) );
      SaveOptions = saveOptions ?? throw new ArgumentNullException( nameof( saveOptions ) );
      IsSaveValidation = isSaveValidation;
      // When no version is given, 1.7 is assumed.
      PdfVersion = pdfVersion ?? 1.7;
      Result = new PdfStandardValidationResult();
      // Uses Font's default equality, unlike the reference-identity set in the conversion write
      // options.
      UsedCharacterCodesByFont = new Dictionary<Font, ISet<int>>();
      AnnotationNormalAppearanceStreams = new List<KeyValuePair<IndirectObjectReference, StreamToken>>();
      AssociatedFileReferences = new HashSet<IndirectObjectReference>();
      FormXObjectsInProgress = new HashSet<IndirectObjectReference>();
    }

    internal IList<KeyValuePair<IndirectObjectReference, StreamToken>> AnnotationNormalAppearanceStreams
    {
      get;
    }

    internal ISet<IndirectObjectReference> AssociatedFileReferences
    {
      get;
    }

    internal PdfDocument Document
    {
      get;
    }

    /// <summary>
    /// Form XObjects whose content is being walked, so a form that draws itself is not entered
    /// again.
    /// </summary>
    internal ISet<IndirectObjectReference> FormXObjectsInProgress
    {
      get;
    }

    internal PdfOutputIntent OutputIntent
    {
      get;
      set;
    }

    internal double PdfVersion
    {
      get;
    }

    internal PdfStandardValidationResult Result
    {
      get;
    }

    internal SaveOptions SaveOptions
    {
      get;
    }

    internal IDictionary<Font, ISet<int>> UsedCharacterCodesByFont
    {
      get;
    }

    internal bool IsSaveValidation
    {
      get;
    }

    internal void AddError( string message )
    {
      Result.AddError( message );
    }

    internal string GetProfileName()
    {
      // Requires SaveOptions.Standards to be non-null, or the property access throws; unlisted
      // profiles fall back to the plain "PDF/A".
      switch ( SaveOptions.Standards.Profile )
      {
        case PdfStandardProfile.PdfA_2A:
          return "PDF/A-2A";
        case PdfStandardProfile.PdfA_2B:
          return "PDF/A-2B";
        case PdfStandardProfile.PdfA_2U:
          return "PDF/A-2U";
        case PdfStandardProfile.PdfA_3A:
          return "PDF/A-3A";
        case PdfStandardProfile.PdfA_3B:
          return "PDF/A-3B";
        case PdfStandardProfile.PdfA_3U:
          return "PDF/A-3U";
        case PdfStandardProfile.PdfA_4:
          return "PDF/A-4";
        case PdfStandardProfile.PdfA_4F:
          return "PDF/A-4F";
        default:
          return "PDF/A";
      }
    }
  }

  public sealed class PdfStandardValidationResult
  {
    private readonly System.Collections.Generic.List<string> m_errors;
    private readonly System.Collections.ObjectModel.ReadOnlyCollection<string> m_errorsView;

    internal PdfStandardValidationResult()
    {
      m_errors = new System.Collections.Generic.List<string>();
      // The view is created once over the live list, so Errors reflects every later AddError
      // without being rebuilt.
      m_errorsView = new System.Collections.ObjectModel.ReadOnlyCollection<string>( m_errors );
    }

    public bool IsValid
    {
      get
      {
        return m_errors.Count == 0;
      }
    }

    public System.Collections.ObjectModel.ReadOnlyCollection<string> Errors => m_errorsView;

    internal void AddError( string message )
    {
      // Null or whitespace-only messages are dropped, so they never make IsValid false.
      if ( !string.IsNullOrWhiteSpace( message ) )
      {
        m_errors.Add( message );
      }
    }
  }
}
