/*
 * Chains the archival rewrite passes for one content stream. If no cleanup option and no font
 * substitution is active, the operators are returned as they are. Otherwise they flow through the
 * font, LZW, color space and rendering rewriters in that order, then through a pass that records
 * the fonts chosen by text operators. Each stage wraps the previous enumerable, so no rewriting or
 * font recording happens until the caller enumerates the result, and that recording writes into
 * saveOptions.PdfWriteCleanupOptions.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfAContentOperatorRewriter
  {
    /// <summary>
    /// True when any stage could change something. A null FontSubstitutionResult counts as having
    /// no substitutions.
    /// </summary>
    internal static bool ShouldRewriteOperators( SaveOptions saveOptions )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      return ( saveOptions.FontSubstitutionResult?.HasSubstitutions ?? false ) ||
        saveOptions.PdfWriteCleanupOptions.ConvertLzwDecodeToFlateDecode ||
        saveOptions.PdfWriteCleanupOptions.NormalizeRendering ||
        saveOptions.PdfWriteCleanupOptions.RemoveExternalRenderingDependencies ||
        saveOptions.PdfWriteCleanupOptions.RemoveUnsupportedRenderingResources ||
        saveOptions.PdfWriteCleanupOptions.NormalizeColorSpaces ||
        saveOptions.PdfWriteCleanupOptions.RemoveUnusedFontResources;
    }

    internal static IEnumerable<PageContentOperator> RewriteOperators( PdfDocument document, IndirectObjectReference resourceContext, IEnumerable<PageContentOperator> operators, SaveOptions saveOptions, PdfStandardValidationResult result = null )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      if( !ShouldRewriteOperators( saveOptions ) )
        return operators;

      // Font rewriting runs first, so every later stage, and the font tracker, works on its
      // output.
      IEnumerable<PageContentOperator> rewritten = PdfAFontOperatorRewriter.RewriteOperators( document.ResourceRepository, resourceContext, operators, saveOptions, result );
      rewritten = PdfALzwStreamConverter.RewriteOperators( rewritten, saveOptions );
      rewritten = PdfAColorSpaceCleaner.RewriteOperators( document, resourceContext, rewritten, saveOptions );
      rewritten = PdfARenderingCleaner.RewriteOperators( document, resourceContext, rewritten, saveOptions );

      // Tracking wraps the final sequence, so it sees only the operators that survived the earlier
      // passes.
      return TrackUsedFontResources( document, resourceContext, rewritten, saveOptions );
    }

    private static IEnumerable<PageContentOperator> TrackUsedFontResources( PdfDocument document, IndirectObjectReference resourceContext, IEnumerable<PageContentOperator> operators, SaveOptions saveOptions )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      if( operators == null )
        throw new ArgumentNullException( "operators" );

      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      foreach( PageContentOperator op in operators )
      {
        // The option is read for each operator; when it is off, operators pass through unrecorded.
        if( saveOptions.PdfWriteCleanupOptions.RemoveUnusedFontResources )
        {
          TextFontAndSizeOperator fontSelection = op as TextFontAndSizeOperator;
          if( fontSelection != null )
          {
            // The font name is recorded even when it cannot be resolved. The font object itself is
            // recorded only when resourceContext is set and the name resolves, and what is
            // recorded is the result of GetEffectiveFont.
            saveOptions.PdfWriteCleanupOptions.AddUsedFontResource( resourceContext, fontSelection.FontObjectName );

            Font font;
            if( resourceContext != null && document.ResourceRepository.TryGetFont( fontSelection.FontObjectName, resourceContext, out font ) )
            {
              saveOptions.PdfWriteCleanupOptions.AddUsedFont( saveOptions.GetEffectiveFont( font ) );
            }
          }
        }

        yield return op;
      }
    }
  }
}
