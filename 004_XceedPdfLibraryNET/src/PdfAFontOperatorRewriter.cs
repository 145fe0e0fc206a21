/*
 * Re-encodes text in content streams and rewrites font resource entries so that pages use the
 * substitute fonts held in SaveOptions.FontSubstitutionResult. RewriteOperators walks the
 * operators lazily and tracks the current font through font-selection, save and restore operators.
 * Each text-showing operator goes through TryRewriteCharacterCodes, which decodes the bytes with
 * the original font and encodes the resulting string for the substitute.
 * RewriteFontResourceReferences edits the matching Resources dictionary so each font name points
 * to the substitute's object reference, and records the fonts still in use. Encoding failures
 * become errors on the passed validation result, or an InvalidDataException when none is passed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET {
  internal static class PdfAFontOperatorRewriter {
    /// <summary>
    /// When there is no substitution, the input sequence is returned unchanged and no graphics
    /// state is tracked. The operators null check sits inside the iterator, so a null sequence
    /// throws only when enumeration begins, not at this call.
    /// </summary>
    internal static IEnumerable<PageContentOperator> RewriteOperators( IResourceProvider resourceProvider, IndirectObjectReference resourceContext, IEnumerable<PageContentOperator> operators, SaveOptions saveOptions, PdfStandardValidationResult result = null ) {
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      // ?. yields null when no substitution result exists, and != true treats that null like
      // false.
      if( saveOptions.FontSubstitutionResult?.HasSubstitutions != true )
        return operators;

      return RewriteOperatorsIterator( resourceProvider, resourceContext, operators, saveOptions, result );
    }

    /// <summary>
    /// Copies Resources and its Font dictionary before editing, so the source maps, including ones
    /// reached by reference, are not modified; the copies are then stored inline in
    /// streamDictionary. A missing Resources entry leaves streamDictionary untouched. A Resources
    /// value that is neither a dictionary nor a reference is also left as it was.
    /// </summary>
    internal static void RewriteFontResourceReferences( PdfDocument document, IndirectObjectReference resourceContext, Dictionary<NameToken, IToken> streamDictionary, SaveOptions saveOptions ) {
      if( streamDictionary == null )
        throw new ArgumentNullException( "streamDictionary" );
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      IToken resourcesToken;
      if( streamDictionary.TryGetValue( NameToken.Resources, out resourcesToken ) == false )
        return;

      DictionaryToken resourcesDictionary = GetDictionaryCopy( document, resourcesToken, "Resources" );
      if( resourcesDictionary == null )
        return;

      IToken fontResourcesToken;
      if( resourcesDictionary.Data.TryGetValue( NameToken.Font, out fontResourcesToken ) == false ) {
        // Even without a Font entry, the copied Resources replaces the original, so an indirect
        // Resources value becomes an inline dictionary.
        streamDictionary[NameToken.Resources] = resourcesDictionary;
        return;
      }

      DictionaryToken fontResourcesDictionary = GetDictionaryCopy( document, fontResourcesToken, "Font resources" );
      if( fontResourcesDictionary == null ) {
        streamDictionary[NameToken.Resources] = resourcesDictionary;
        return;
      }

      // ToList takes a snapshot because entries are removed or replaced inside the loop, and
      // changing a Dictionary while enumerating it throws.
      foreach( KeyValuePair<NameToken, IToken> fontResource in fontResourcesDictionary.Data.ToList() ) {
        // Font names that the cleanup options decline for this resource context are dropped from
        // the copy.
        if( saveOptions.PdfWriteCleanupOptions.ShouldWriteFontResource( resourceContext, fontResource.Key.Data ) == false ) {
          fontResourcesDictionary.Data.Remove( fontResource.Key );
          continue;
        }

        Font font;
        // Names the repository cannot resolve to a font stay in the copy but are not recorded as
        // used.
        if( document.ResourceRepository.TryGetFont( fontResource.Key.Data, resourceContext, out font ) == false )
          continue;

        Font effectiveFont = saveOptions.GetEffectiveFont( font );
        // The effective font, not the source font, is recorded as used.
        saveOptions.PdfWriteCleanupOptions.AddUsedFont( effectiveFont );
        if( ReferenceEquals( font, effectiveFont ) == true )
          continue;

        // The entry must point at the substitute object, so a substitute without an object
        // reference throws instead of silently keeping the original font.
        if( effectiveFont.ObjectReference == null )
          throw new InvalidDataException( "PDF/A conversion substitute font '" + effectiveFont.Name + "' has no object reference." );

        fontResourcesDictionary.Data[fontResource.Key] = new IndirectObjectReferenceToken( effectiveFont.ObjectReference );
      }

      resourcesDictionary.Data[NameToken.Font] = fontResourcesDictionary;
      streamDictionary[NameToken.Resources] = resourcesDictionary;
    }

    /// <summary>
    /// Handles four text-showing operator types. Any other operator, and any text whose font has no
    /// substitute, comes back as the same instance. The spacing variant keeps its word and
    /// character spacing values unchanged.
    /// </summary>
    private static PageContentOperator RewriteOperator( IResourceProvider resourceProvider, IndirectObjectReference resourceContext, PageContentOperator op, IGraphicsState graphicsState, SaveOptions saveOptions, PdfStandardValidationResult result ) {
      if( graphicsState == null )
        throw new ArgumentNullException( "graphicsState" );
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      ShowTextOperator showTextOperator = op as ShowTextOperator;
      if( showTextOperator != null ) {
        FontCharacterCodes rewrittenCharacterCodes;
        if( TryRewriteCharacterCodes( resourceProvider, resourceContext, graphicsState, saveOptions, showTextOperator.CharacterCodes, result, out rewrittenCharacterCodes ) == false )
          return op;

        return new ShowTextOperator( rewrittenCharacterCodes );
      }

      MoveToNextLineShowTextOperator moveShowTextOperator = op as MoveToNextLineShowTextOperator;
      if( moveShowTextOperator != null ) {
        FontCharacterCodes rewrittenCharacterCodes;
        if( TryRewriteCharacterCodes( resourceProvider, resourceContext, graphicsState, saveOptions, moveShowTextOperator.CharacterCodes, result, out rewrittenCharacterCodes ) == false )
          return op;

        return new MoveToNextLineShowTextOperator( rewrittenCharacterCodes );
      }

      MoveToNextLineShowTextWithCharacterAndWordSpacingOperator moveShowTextWithSpacingOperator = op as MoveToNextLineShowTextWithCharacterAndWordSpacingOperator;
      if( moveShowTextWithSpacingOperator != null ) {
        FontCharacterCodes rewrittenCharacterCodes;
        if( TryRewriteCharacterCodes( resourceProvider, resourceContext, graphicsState, saveOptions, moveShowTextWithSpacingOperator.CharacterCodes, result, out rewrittenCharacterCodes ) == false )
          return op;

        return new MoveToNextLineShowTextWithCharacterAndWordSpacingOperator(
          moveShowTextWithSpacingOperator.WordSpacing,
          moveShowTextWithSpacingOperator.CharacterSpacing,
          rewrittenCharacterCodes );
      }

      // In the positioned form each string is rewritten separately, each keeps its offset, and
      // empty strings are skipped. ToList forces the lambda to run before hasRewrite is read;
      // without it the flag would still be false. If no string changed, the original operator is
      // returned.
      ShowTextWithPositioningOperator showTextWithPositioningOperator = op as ShowTextWithPositioningOperator;
      if( showTextWithPositioningOperator != null ) {
        bool hasRewrite = false;
        var rewrittenStrings = showTextWithPositioningOperator.TextStrings
          .Select( textString => {
            FontCharacterCodes rewrittenCharacterCodes;
            if( textString.CharacterCodes.IsEmpty
              || TryRewriteCharacterCodes( resourceProvider, resourceContext, graphicsState, saveOptions, textString.CharacterCodes, result, out rewrittenCharacterCodes ) == false ) {
              return textString;
            }

            hasRewrite = true;
            return new TextStringObject( rewrittenCharacterCodes, textString.Offset );
          } )
          .ToList();

        if( hasRewrite == false )
          return op;

        return new ShowTextWithPositioningOperator( new ReadOnlyCollection<TextStringObject>( rewrittenStrings ) );
      }

      return op;
    }

    /// <summary>
    /// Decodes the bytes to text with the original font, then encodes that text for the substitute.
    /// On one of the three caught exception types with a result object present, the error is
    /// recorded and the codes become empty, so that text shows nothing. Without a result object,
    /// the failure is rethrown as InvalidDataException wrapping the cause. Other exception types
    /// propagate unchanged.
    /// </summary>
    private static FontCharacterCodes RewriteCharacterCodes( Font originalFont, Font substituteFont, FontCharacterCodes characterCodes, PdfStandardValidationResult result ) {
      if( characterCodes.IsEmpty == true )
        return characterCodes;

      try {
        return StringHelper.Encode( originalFont.GetStringFromBytes( characterCodes.Data ), substituteFont );
      } catch( Exception ex ) when(
        ex is InvalidDataException
          || ex is InvalidOperationException
          || ex is ArgumentException ) {
        string message =
          "PDF/A conversion could not re-encode text from font '" + originalFont.Name
          + "' to substitute font '" + substituteFont.Name + "': " + ex.Message;

        if( result != null ) {
          result.AddError( message );
          return FontCharacterCodes.Empty;
        }

        throw new InvalidDataException( message, ex );
      }
    }

    /// <summary>
    /// Only font selection, save and restore change the tracked state here; other operators leave
    /// it as it is. The caller replaces its state with the returned one.
    /// </summary>
    private static IGraphicsState ApplyFontState( PageContentOperator op, IGraphicsState graphicsState ) {
      TextFontAndSizeOperator fontOperator = op as TextFontAndSizeOperator;
      if( fontOperator != null )
        return graphicsState.Apply( fontOperator );

      SaveGraphicStateOperator saveOperator = op as SaveGraphicStateOperator;
      if( saveOperator != null )
        return graphicsState.Apply( saveOperator );

      RestoreGraphicStateOperator restoreOperator = op as RestoreGraphicStateOperator;
      if( restoreOperator != null )
        return graphicsState.Apply( restoreOperator );

      return graphicsState;
    }

    /// <summary>
    /// Returns a shallow copy with a new top-level map, so adding or removing keys does not touch
    /// the source; nested values are shared. A reference that does not resolve to a dictionary
    /// throws, with name in the message. Other token types give null.
    /// </summary>
    private static DictionaryToken GetDictionaryCopy( PdfDocument document, IToken token, string name ) {
      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
        return new DictionaryToken( new Dictionary<NameToken, IToken>( dictionaryToken.Data ) );

      IndirectObjectReferenceToken indirectReference = token as IndirectObjectReferenceToken;
      if( indirectReference != null ) {
        var objectToken = document.ObjectFinder.GetIndirectObject( indirectReference.Data );
        DictionaryToken indirectDictionary = objectToken?.Data as DictionaryToken;
        if( indirectDictionary != null )
          return new DictionaryToken( new Dictionary<NameToken, IToken>( indirectDictionary.Data ) );

        throw new InvalidDataException( "PDF/A conversion found an invalid " + name + " dictionary." );
      }

      return null;
    }

    /// <summary>
    /// Returns false with the codes unchanged when the current state has no resolvable font or the
    /// font has no substitute; GetEffectiveFont returning the same instance means there is no
    /// substitute. A true result may still carry empty codes when re-encoding failed and the error
    /// was recorded.
    /// </summary>
    private static bool TryRewriteCharacterCodes( IResourceProvider resourceProvider, IndirectObjectReference resourceContext, IGraphicsState graphicsState, SaveOptions saveOptions, FontCharacterCodes characterCodes, PdfStandardValidationResult result, out FontCharacterCodes rewrittenCharacterCodes ) {
      if( graphicsState == null )
        throw new ArgumentNullException( "graphicsState" );
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      rewrittenCharacterCodes = characterCodes;

      Font sourceFont;
      if( graphicsState.TryGetFont( resourceProvider, resourceContext, out sourceFont ) == false )
        return false;

      Font effectiveFont = saveOptions.GetEffectiveFont( sourceFont );
      if( ReferenceEquals( sourceFont, effectiveFont ) == true )
        return false;

      rewrittenCharacterCodes = RewriteCharacterCodes( sourceFont, effectiveFont, characterCodes, result );
      return true;
    }

    /// <summary>
    /// State starts from GraphicsState.Default on every call, so nothing carries over between
    /// operator sequences. Each operator is rewritten with the state that was in force before it,
    /// then the state is advanced. A font selection therefore affects only the operators after it.
    /// </summary>
    private static IEnumerable<PageContentOperator> RewriteOperatorsIterator( IResourceProvider resourceProvider, IndirectObjectReference resourceContext, IEnumerable<PageContentOperator> operators, SaveOptions saveOptions, PdfStandardValidationResult result ) {
      if( operators == null )
        throw new ArgumentNullException( "operators" );

      IGraphicsState graphicsState = GraphicsState.Default;

      foreach( PageContentOperator op in operators ) {
        yield return PdfAFontOperatorRewriter.RewriteOperator( resourceProvider, resourceContext, op, graphicsState, saveOptions, result );
        graphicsState = PdfAFontOperatorRewriter.ApplyFontState( op, graphicsState );
      }
    }
  }
}
