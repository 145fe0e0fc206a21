/*
 * Carries a caller's conversion request, reports its outcome, and routes preparation to the
 * converter for the chosen PDF/A profile. Results are built only through factories: a failure
 * carries either a validation result's errors or one message, and a success carries whatever
 * errors its validation result holds. The internal write options hold the switches that steer
 * writing. They also record which fonts, and which font resource names per resource context, were
 * used, so unused ones can be dropped when RemoveUnusedFontResources is on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xceed.PdfLibrary.NET
{
  public sealed class PdfStandardConversionOptions
  {
    public PdfStandardConversionOptions( PdfStandardOptions standard )
    {
      // Only the standard is required; ConversionMode keeps the enum default, and the font
      // provider and language stay null until set.
      Standard = standard ?? throw new ArgumentNullException( nameof( standard ) );
    }

    public PdfStandardConversionMode ConversionMode { get; set; }

    public FontSubstitutionProvider FontSubstitutionProvider { get; set; }

    public string Language { get; set; }

    public PdfStandardOptions Standard { get; }
  }

  public sealed class PdfStandardConversionResult
  {
    /// <summary>
    /// One shared empty collection, so Errors is never null even when no errors are passed in.
    /// </summary>
    private static readonly ReadOnlyCollection<string> EmptyErrors = new ReadOnlyCollection<string>( new string[ 0 ] );

    private PdfStandardConversionResult( bool succeeded, ReadOnlyCollection<string> errors )
    {
      Succeeded = succeeded;
      Errors = errors ?? EmptyErrors;
    }

    public ReadOnlyCollection<string> Errors
    {
      get;
    }

    public bool Succeeded
    {
      get;
    }

    internal static PdfStandardConversionResult CreateFailed( PdfStandardValidationResult validationResult )
    {
      if ( validationResult == null )
        throw new ArgumentNullException( nameof( validationResult ) );

      // Reuses the validation result's read-only view, which wraps its live list, so errors added
      // to that result later also appear here.
      return new PdfStandardConversionResult( false, validationResult.Errors );
    }

    internal static PdfStandardConversionResult CreateFailed( string error )
    {
      if ( string.IsNullOrWhiteSpace( error ) )
        throw new ArgumentException( nameof( error ) );

      return new PdfStandardConversionResult( false, new ReadOnlyCollection<string>( new[] { error } ) );
    }

    internal static PdfStandardConversionResult CreateNotSupported( PdfStandardOptions standards )
    {
      // A null standard yields a generic message instead of naming a profile.
      string error = standards == null
          ? "A PDF standard profile is required."
          : $"Conversion to {standards.Profile} is not supported.";

      return new PdfStandardConversionResult( false, new ReadOnlyCollection<string>( new[] { error } ) );
    }

    internal static PdfStandardConversionResult CreateSuccess( PdfStandardValidationResult validationResult )
    {
      // Accepts a null validation result, giving a success with no errors; a non-null one passes
      // on its errors even though Succeeded is true.
      return new PdfStandardConversionResult( true, validationResult?.Errors );
    }
  }

  internal sealed class PdfStandardConversionWriteOptions
  {
    /// <summary>
    /// Keyed by ObjectNumber alone, so two references with the same object number share one set of
    /// names.
    /// </summary>
    private readonly Dictionary<long, ISet<string>> m_usedFontResourceNamesByContext = new Dictionary<long, ISet<string>>();

    internal bool ConvertLzwDecodeToFlateDecode
    {
      get;
      set;
    }

    internal bool GenerateMissingAnnotationAppearances
    {
      get;
      set;
    }

    internal bool GenerateMissingToUnicodeMaps
    {
      get;
      set;
    }

    internal bool NormalizeAnnotations
    {
      get;
      set;
    }

    internal bool NormalizeColorSpaces
    {
      get;
      set;
    }

    internal bool NormalizeEmbeddedFiles
    {
      get;
      set;
    }

    internal bool NormalizeRendering
    {
      get;
      set;
    }

    internal bool RemoveDeviceDependentRendering
    {
      get;
      set;
    }

    internal bool RemoveDynamicBehavior
    {
      get;
      set;
    }

    internal bool RemoveEmbeddedFiles
    {
      get;
      set;
    }

    internal bool RemoveExistingEncryption
    {
      get;
      set;
    }

    internal bool RemoveExternalRenderingDependencies
    {
      get;
      set;
    }

    internal ISet<Font> UsedFonts
    {
      get;
    } = new HashSet<Font>( FontReferenceComparer.Instance );

    internal bool RemoveUnusedFontResources
    {
      get;
      set;
    }

    internal bool RemoveUnsupportedRenderingResources
    {
      get;
      set;
    }

    internal void AddUsedFont( Font font )
    {
      if ( font != null )
        UsedFonts.Add( font );
    }

    internal bool ShouldWriteFont( Font font )
    {
      // With removal off every font is written; with it on, a font never passed to AddUsedFont
      // returns false.
      return !RemoveUnusedFontResources || UsedFonts.Contains( font );
    }

    internal void AddUsedFontResource( IndirectObjectReference resourceContext, string fontResourceName )
    {
      // A null context or an empty name is ignored, so it is never recorded as used.
      if ( resourceContext == null || string.IsNullOrEmpty( fontResourceName ) )
        return;

      ISet<string> fontResourceNames;
      if ( !m_usedFontResourceNamesByContext.TryGetValue( resourceContext.ObjectNumber, out fontResourceNames ) )
      {
        fontResourceNames = new HashSet<string>( StringComparer.Ordinal );
        m_usedFontResourceNamesByContext.Add( resourceContext.ObjectNumber, fontResourceNames );
      }

      fontResourceNames.Add( fontResourceName );
    }

    internal bool ShouldWriteFontResource( IndirectObjectReference resourceContext, string fontResourceName )
    {
      if ( !RemoveUnusedFontResources )
        return true;

      // With removal on, a missing context or name counts as unused, matching AddUsedFontResource,
      // which never records such pairs.
      if ( resourceContext == null || string.IsNullOrEmpty( fontResourceName ) )
        return false;

      ISet<string> fontResourceNames;
      // A name is kept only if it was recorded under the same object number; for example, "F1"
      // recorded for object 12 does not keep "F1" for object 13.
      return m_usedFontResourceNamesByContext.TryGetValue( resourceContext.ObjectNumber, out fontResourceNames )
          && fontResourceNames.Contains( fontResourceName );
    }

    private sealed class FontReferenceComparer : IEqualityComparer<Font>
    {
      internal static readonly FontReferenceComparer Instance = new FontReferenceComparer();

      public bool Equals( Font x, Font y )
      {
        return ReferenceEquals( x, y );
      }

      public int GetHashCode( Font obj )
      {
        // Uses the identity-based hash so that it agrees with the ReferenceEquals test above,
        // whatever Font overrides.
        return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode( obj );
      }
    }
  }

  internal static class PdfStandardConverter
  {
    internal static PdfStandardValidationResult PrepareForConversion( PdfDocument document, SaveOptions saveOptions )
    {
      if ( saveOptions == null )
        throw new ArgumentNullException( nameof( saveOptions ) );

      // A null Standards makes the switch value null, which falls to the default branch and
      // throws; document is passed on unchecked.
      switch ( saveOptions.Standards?.Profile )
      {
        case PdfStandardProfile.PdfA_2A:
          return PdfA2AConverter.PrepareForConversion( document, saveOptions );
        case PdfStandardProfile.PdfA_2B:
          return PdfA2BConverter.PrepareForConversion( document, saveOptions );
        case PdfStandardProfile.PdfA_2U:
          return PdfA2UConverter.PrepareForConversion( document, saveOptions );
        case PdfStandardProfile.PdfA_3A:
          return PdfA3AConverter.PrepareForConversion( document, saveOptions );
        case PdfStandardProfile.PdfA_3B:
          return PdfA3BConverter.PrepareForConversion( document, saveOptions );
        case PdfStandardProfile.PdfA_3U:
          return PdfA3UConverter.PrepareForConversion( document, saveOptions );
        case PdfStandardProfile.PdfA_4:
          return PdfA4Converter.PrepareForConversion( document, saveOptions );
        case PdfStandardProfile.PdfA_4F:
          return PdfA4FConverter.PrepareForConversion( document, saveOptions );
        default:
          throw new NotSupportedException( "PDF/A conversion profile is not supported for conversion." );
      }
    }

    internal static bool CanConvertToProfile( PdfStandardProfile profile )
    {
      // Lists the same eight profiles that PrepareForConversion handles; adding a profile to one
      // needs the same change in the other.
      return profile == PdfStandardProfile.PdfA_2A
          || profile == PdfStandardProfile.PdfA_2B
          || profile == PdfStandardProfile.PdfA_2U
          || profile == PdfStandardProfile.PdfA_3A
          || profile == PdfStandardProfile.PdfA_3B
          || profile == PdfStandardProfile.PdfA_3U
          || profile == PdfStandardProfile.PdfA_4
          || profile == PdfStandardProfile.PdfA_4F;
    }
  }
}
