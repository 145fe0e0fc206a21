/*
 * Decides which document fonts need substitutes for PDF/A output and stores each pair under the
 * original font's object reference. CreateSubstitutionResult asks the configured provider for a
 * substitute for each font that cannot be embedded. It checks that the substitute is embeddable,
 * gives it an object reference if it has none, and records problems as errors. GetEffectiveFont
 * then maps any font to its substitute, or to itself.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET {
  internal static class PdfAFontSubstituter {
    internal static PdfAFontSubstitutionResult CreateSubstitutionResult( PdfDocument document, SaveOptions saveOptions ) {
      if( document == null )
        throw new ArgumentNullException( "document" );
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      var result = new PdfAFontSubstitutionResult();
      // Without a provider, the result has no substitutions and no errors, so HasSubstitutions is
      // false.
      if( saveOptions.FontSubstitutionProvider == null )
        return result;

      foreach( Font sourceFont in document.ResourceRepository.Fonts ) {
        if( CanWritePdfAFont( sourceFont ) == true )
          continue;

        Font substituteFont = saveOptions.FontSubstitutionProvider.GetSubstituteFont( document, sourceFont );
        if( substituteFont == null ) {
          // A missing substitute is an error only when unused font resources are kept; with that
          // cleanup enabled, the font is skipped without an error.
          if( saveOptions.PdfWriteCleanupOptions.RemoveUnusedFontResources == false ) {
            result.AddError( "PDF/A conversion requires an embeddable substitute for font '" + sourceFont.Name + "'." );
          }
          continue;
        }

        if( CanWritePdfAFont( substituteFont ) == false ) {
          result.AddError( "The substitute font for '" + sourceFont.Name + "' cannot be embedded." );
          continue;
        }

        // A substitute without a reference gets a fresh one and is marked dirty.
        // RewriteFontResourceReferences throws for a substitute that has no reference.
        if( substituteFont.ObjectReference == null ) {
          substituteFont.ObjectReference = document.GetNewIndirectObjectReference();
          substituteFont.IsDirty = true;
        }

        result.AddSubstituteFont( sourceFont, substituteFont );
      }

      return result;
    }

    /// <summary>
    /// False when the font or its descriptor is null, or when the descriptor's flag is false.
    /// </summary>
    internal static bool CanWritePdfAFont( Font font ) {
      return font?.FontDescriptor?.CanWriteEmbeddedFontFile == true;
    }
  }

  internal sealed class PdfAFontSubstitutionResult {
    /// <summary>
    /// Keyed by the original font's object reference; adding a second substitute for the same
    /// reference replaces the first.
    /// </summary>
    private readonly Dictionary<IndirectObjectReference, Font> m_substituteFonts = new Dictionary<IndirectObjectReference, Font>();

    public PdfAFontSubstitutionResult() {
      this.ValidationResult = new PdfStandardValidationResult();
    }

    internal PdfStandardValidationResult ValidationResult {
      get;
    }

    internal System.Collections.ObjectModel.ReadOnlyCollection<string> Errors {
      get {
        return this.ValidationResult.Errors;
      }
    }

    internal bool HasSubstitutions {
      get {
        return m_substituteFonts.Count > 0;
      }
    }

    /// <summary>
    /// Reflects only recorded errors, so a result with no substitutions still succeeds.
    /// </summary>
    internal bool Succeeded {
      get {
        return this.ValidationResult.IsValid;
      }
    }

    internal void AddError( string message ) {
      this.ValidationResult.AddError( message );
    }

    internal void AddSubstituteFont( Font originalFont, Font substituteFont ) {
      if( originalFont == null )
        throw new ArgumentNullException( "originalFont" );
      // The original font must have an object reference because that reference is the lookup key.
      if( originalFont.ObjectReference == null )
        throw new ArgumentNullException( "ObjectReference" );

      m_substituteFonts[originalFont.ObjectReference] = substituteFont;
    }

    /// <summary>
    /// Fonts without a reference or without an entry map to themselves; callers compare the result
    /// by reference to detect a substitution.
    /// </summary>
    internal Font GetEffectiveFont( Font font ) {
      Font substituteFont;
      if( font?.ObjectReference != null
        && m_substituteFonts.TryGetValue( font.ObjectReference, out substituteFont ) == true ) {
        return substituteFont;
      }

      return font;
    }

    /// <summary>
    /// Linear scan over the stored substitutes, comparing with the == operator on
    /// IndirectObjectReference.
    /// </summary>
    internal bool ContainsSubstituteFontReference( IndirectObjectReference objectReference ) {
      if( objectReference == null )
        return false;

      foreach( Font substituteFont in m_substituteFonts.Values ) {
        if( substituteFont?.ObjectReference == objectReference )
          return true;
      }

      return false;
    }
  }
}
