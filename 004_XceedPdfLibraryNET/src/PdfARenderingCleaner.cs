/*
 * Strips rendering settings that the archival output disallows, both from object tokens and from
 * page content operators. CleanToken walks dictionaries and arrays recursively. Stream
 * dictionaries lose external-file and device-dependent keys, and image streams also get
 * interpolation turned off and invalid rendering intents removed; plain dictionaries lose only
 * device-dependent keys. RewriteOperators lazily filters a page's operators against the document's
 * resources for one resource context. It drops operators that name a missing font, graphics state
 * or XObject, drops text shown after a missing font, and cleans inline images like image streams.
 * Each step is gated by its own cleanup option, and the two entry points test different option
 * sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfARenderingCleaner
  {
    /// <summary>
    /// This gate does not include RemoveUnsupportedRenderingResources, so that option alone leaves
    /// tokens untouched here. For a stream, only the dictionary is copied and cleaned; the data
    /// bytes are reused, and values nested inside the stream dictionary are not recursed into.
    /// </summary>
    internal static IToken CleanToken( IToken token, SaveOptions saveOptions )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      if( ( !saveOptions.PdfWriteCleanupOptions.NormalizeRendering )
       && ( !saveOptions.PdfWriteCleanupOptions.RemoveDeviceDependentRendering )
       && ( !saveOptions.PdfWriteCleanupOptions.RemoveExternalRenderingDependencies ) )
        return token;

      StreamToken streamToken = token as StreamToken;
      if( streamToken != null )
      {
        Dictionary<NameToken, IToken> cleanedStreamDictionary = new Dictionary<NameToken, IToken>( streamToken.StreamDictionary );
        CleanExternalRenderingDependencies( cleanedStreamDictionary, saveOptions );
        CleanDeviceDependentRendering( cleanedStreamDictionary, saveOptions );

        ImageObjectDictionary imageObjectDictionary;
        // The image test runs on the already cleaned copy. Only whether TryCreate succeeds decides
        // if image rendering cleanup applies.
        if( ImageObjectDictionary.TryCreate( cleanedStreamDictionary, out imageObjectDictionary ) )
          CleanImageRendering( cleanedStreamDictionary, saveOptions, false );

        return new StreamToken( cleanedStreamDictionary, streamToken.Data );
      }

      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
      {
        Dictionary<NameToken, IToken> cleanedDictionary = new Dictionary<NameToken, IToken>();
        foreach( KeyValuePair<NameToken, IToken> item in dictionaryToken.Data )
        {
          cleanedDictionary.Add( item.Key, CleanToken( item.Value, saveOptions ) );
        }

        // Children are cleaned before their parent, so device-dependent keys are removed at every
        // dictionary level. External-file keys are removed only from stream dictionaries.
        CleanDeviceDependentRendering( cleanedDictionary, saveOptions );
        return new DictionaryToken( cleanedDictionary );
      }

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null )
        return new ArrayToken( arrayToken.Data.Select( item => CleanToken( item, saveOptions ) ).ToList() );

      return token;
    }

    /// <summary>
    /// This gate tests RemoveUnsupportedRenderingResources instead of
    /// RemoveDeviceDependentRendering, because operator rewriting never touches device-dependent
    /// keys.
    /// </summary>
    internal static IEnumerable<PageContentOperator> RewriteOperators( PdfDocument document, IndirectObjectReference resourceContext, IEnumerable<PageContentOperator> operators, SaveOptions saveOptions )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      if( ( !saveOptions.PdfWriteCleanupOptions.NormalizeRendering )
       && ( !saveOptions.PdfWriteCleanupOptions.RemoveExternalRenderingDependencies )
       && ( !saveOptions.PdfWriteCleanupOptions.RemoveUnsupportedRenderingResources ) )
        return operators;

      return RewriteOperatorsIterator( document, resourceContext, operators, saveOptions );
    }

    /// <summary>
    /// skipTextForMissingFont is state shared with the iterator through ref. A font operator sets
    /// it to true when the font lookup fails and false when it succeeds, and text-showing operators
    /// are dropped while it is true. For example, after "/F9 12 Tf" with F9 missing, that Tf and
    /// every following Tj are removed until a resolvable Tf or a restore. When the option is off,
    /// the method returns false without touching the flag.
    /// </summary>
    private static bool ShouldRemoveUnsupportedRenderingOperator( PdfDocument document, IndirectObjectReference resourceContext, PageContentOperator op, SaveOptions saveOptions, ref bool skipTextForMissingFont )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      if( !saveOptions.PdfWriteCleanupOptions.RemoveUnsupportedRenderingResources )
        return false;

      TextFontAndSizeOperator fontOperator = op as TextFontAndSizeOperator;
      if( fontOperator != null )
      {
        Font font;
        if( !document.ResourceRepository.TryGetFont( fontOperator.FontObjectName, resourceContext, out font ) )
        {
          skipTextForMissingFont = true;
          return true;
        }

        skipTextForMissingFont = false;
        return false;
      }

      // Reached only by operators other than font operators, so a successful Tf has already
      // cleared the flag before any text that follows it.
      if( skipTextForMissingFont && IsTextShowingOperator( op ) )
        return true;

      GraphicsStateParameterOperator gsOperator = op as GraphicsStateParameterOperator;
      if( gsOperator != null )
      {
        ExternalGraphicsState gs;
        // The operator is dropped when the named graphics state cannot be found in the resource
        // context.
        return !document.ResourceRepository.TryGetExternalGraphicsState( gsOperator.Name, resourceContext, out gs );
      }

      DrawObjectOperator drawObjectOperator = op as DrawObjectOperator;
      if( drawObjectOperator != null )
      {
        XObject xObject;
        // An XObject is kept only when it resolves, has a stream, and its dictionary parses as an
        // image or a form. A missing name, a null stream, or any other dictionary drops the Do
        // operator.
        if( !document.ResourceRepository.TryGetXObject( drawObjectOperator.DrawObjectName, resourceContext, out xObject ) )
          return true;

        if( xObject.StreamToken == null )
          return true;

        ImageObjectDictionary imageObjectDictionary;
        if( ImageObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out imageObjectDictionary ) )
          return false;

        FormObjectDictionary formObjectDictionary;
        return !FormObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out formObjectDictionary );
      }

      return false;
    }

    /// <summary>
    /// Only these four operator types count as showing text. Positioning and text-state operators
    /// survive even while text is being skipped.
    /// </summary>
    private static bool IsTextShowingOperator( PageContentOperator op )
    {
      return op is ShowTextOperator
          || op is MoveToNextLineShowTextOperator
          || op is MoveToNextLineShowTextWithCharacterAndWordSpacingOperator
          || op is ShowTextWithPositioningOperator;
    }

    /// <summary>
    /// Does nothing when RemoveExternalRenderingDependencies is off. IDictionary.Remove ignores
    /// absent keys, so any dictionary can be passed.
    /// </summary>
    private static void CleanExternalRenderingDependencies( IDictionary<NameToken, IToken> dictionary, SaveOptions saveOptions )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      if( !saveOptions.PdfWriteCleanupOptions.RemoveExternalRenderingDependencies )
        return;

      dictionary.Remove( NameToken.ExternalFile );
      dictionary.Remove( NameToken.ExternalFileFilter );
      dictionary.Remove( NameToken.ExternalFileDecodeParameters );
      dictionary.Remove( NameToken.OPI );
      dictionary.Remove( NameToken.Ref );
      dictionary.Remove( NameToken.Alternates );
    }

    /// <summary>
    /// Does nothing when RemoveDeviceDependentRendering is off. Both the plain keys and their
    /// numbered variants are removed.
    /// </summary>
    private static void CleanDeviceDependentRendering( IDictionary<NameToken, IToken> dictionary, SaveOptions saveOptions )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      if( !saveOptions.PdfWriteCleanupOptions.RemoveDeviceDependentRendering )
        return;

      dictionary.Remove( NameToken.TransferFunction );
      dictionary.Remove( NameToken.TransferFunction2 );
      dictionary.Remove( NameToken.Halftone );
      dictionary.Remove( NameToken.BlackGeneration );
      dictionary.Remove( NameToken.BlackGeneration2 );
      dictionary.Remove( NameToken.UndercolorRemoval );
      dictionary.Remove( NameToken.UndercolorRemoval2 );
    }

    /// <summary>
    /// The inlineImage flag picks the abbreviated interpolate key for inline image dictionaries.
    /// The rendering intent key is the same for both forms.
    /// </summary>
    private static void CleanImageRendering( IDictionary<NameToken, IToken> dictionary, SaveOptions saveOptions, bool inlineImage )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      if( !saveOptions.PdfWriteCleanupOptions.NormalizeRendering )
        return;

      NameToken interpolateName = inlineImage ? NameToken.InlineImageInterpolate : NameToken.Interpolate;
      // Only an existing interpolate entry is forced to false; no entry is added when it is
      // absent.
      if( dictionary.ContainsKey( interpolateName ) )
        dictionary[ interpolateName ] = BooleanToken.False;

      IToken renderingIntentToken;
      if( dictionary.TryGetValue( NameToken.RenderingIntent, out renderingIntentToken ) )
      {
        NameToken renderingIntentName = renderingIntentToken as NameToken;
        // The intent is removed when its value is not a name, or is a name outside the four
        // accepted ones; for example, /Intent /Custom is removed.
        if( ( renderingIntentName == null ) || !IsValidRenderingIntent( renderingIntentName ) )
          dictionary.Remove( NameToken.RenderingIntent );
      }
    }

    /// <summary>
    /// Case-sensitive match against the four intent names; null returns false.
    /// </summary>
    private static bool IsValidRenderingIntent( NameToken intent )
    {
      if( intent == null )
        return false;

      switch( intent.Data )
      {
        case "AbsoluteColorimetric":
        case "RelativeColorimetric":
        case "Saturation":
        case "Perceptual":
          return true;
        default:
          return false;
      }
    }

    private static IEnumerable<PageContentOperator> RewriteOperatorsIterator( PdfDocument document, IndirectObjectReference resourceContext, IEnumerable<PageContentOperator> operators, SaveOptions saveOptions )
    {
      if( operators == null )
        throw new ArgumentNullException( "operators" );

      // The stack mirrors q/Q nesting so that a restore brings back the skip flag from its
      // matching save. For example, with the flag false, "q", a missing font sets it true, and "Q"
      // pops false, so later text is kept.
      Stack<bool> graphicsStateSkipTextStack = new Stack<bool>();
      bool skipTextForMissingFont = false;

      foreach( PageContentOperator op in operators )
      {
        // Save and restore operators are handled before the removal check, so they are never
        // dropped and the nesting stays balanced.
        if( op is SaveGraphicStateOperator )
        {
          graphicsStateSkipTextStack.Push( skipTextForMissingFont );
          yield return op;
          continue;
        }

        if( op is RestoreGraphicStateOperator )
        {
          // A restore with an empty stack resets the flag to false instead of throwing.
          skipTextForMissingFont = ( graphicsStateSkipTextStack.Count > 0 ) ? graphicsStateSkipTextStack.Pop() : false;
          yield return op;
          continue;
        }

        if( ShouldRemoveUnsupportedRenderingOperator( document, resourceContext, op, saveOptions, ref skipTextForMissingFont ) )
          continue;

        InlineImageOperator inlineImage = op as InlineImageOperator;
        if( inlineImage != null )
        {
          // Inline images get external-file and image rendering cleanup, but not device-dependent
          // key removal. Their data bytes are reused.
          Dictionary<NameToken, IToken> inlineImageDictionary = new Dictionary<NameToken, IToken>( inlineImage.Dictionary );
          CleanExternalRenderingDependencies( inlineImageDictionary, saveOptions );
          CleanImageRendering( inlineImageDictionary, saveOptions, true );
          yield return new InlineImageOperator( inlineImageDictionary, inlineImage.Data );
          continue;
        }

        yield return op;
      }
    }
  }
}
