/*
 * Runs the PDF/A checks shared by every standard level, mostly by delegating to specialised
 * validators, and each problem found is reported through context.AddError. ValidateIndirectObjects
 * makes one pass over the objects the ObjectFinder returns, scanning them for LZWDecode filters
 * and collecting embedded-file references. It returns that set so ValidateNoEmbeddedFiles and
 * ValidateAssociatedFiles can be given it afterwards. Several checks read PdfWriteCleanupOptions
 * first and stay silent when the matching cleanup is enabled, so an issue the writer will remove
 * is not reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfACommonValidator
  {
    /// <summary>
    /// Reports one error if the save options add encryption, or if the source is encrypted and
    /// RemoveExistingEncryption is off; an encrypted source with that option on passes.
    /// </summary>
    internal static void ValidateNoEncryption( PdfStandardValidationContext context )
    {
      if( context.SaveOptions.HasEncryption()
        || ( context.Document.IsEncrypted
          && !context.SaveOptions.PdfWriteCleanupOptions.RemoveExistingEncryption ) )
      {
        context.AddError( "PDF/A documents cannot be encrypted." );
      }
    }

    /// <summary>
    /// Only the checks whose flag is set in rules run; with neither flag the objects are still
    /// enumerated and an empty set is returned.
    /// </summary>
    internal static ISet<IndirectObjectReference> ValidateIndirectObjects( PdfStandardValidationContext context, PdfAObjectValidationRules rules )
    {
      HashSet<IndirectObjectReference> embeddedFileReferences = new HashSet<IndirectObjectReference>();

      foreach( ObjectToken objectToken in context.Document.ObjectFinder.GetAllObjects() )
      {
        if( ( rules & PdfAObjectValidationRules.NoLzwDecode ) != 0 )
        {
          ValidateTokenNoLzwDecode( objectToken.Data, string.Format( "object {0}", objectToken.IndirectObjectReference ), context );
        }

        if( ( rules & PdfAObjectValidationRules.EmbeddedFileSpecifications ) != 0 )
        {
          // Receives the set this method returns, so anything the validator records there reaches
          // the caller.
          PdfAAssociatedFileValidator.ValidateEmbeddedFileSpecification( objectToken, context, embeddedFileReferences );
        }
      }

      return embeddedFileReferences;
    }

    /// <summary>
    /// Returns without error when RemoveEmbeddedFiles is on; otherwise either an attachment or a
    /// collected reference triggers the caller's message, and a null set counts as empty.
    /// </summary>
    internal static void ValidateNoEmbeddedFiles( PdfStandardValidationContext context, ISet<IndirectObjectReference> embeddedFileReferences, string message )
    {
      if( context.SaveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles )
        return;

      if( context.Document.Attachments.Count > 0
        || ( embeddedFileReferences != null && embeddedFileReferences.Count > 0 ) )
      {
        context.AddError( message );
      }
    }

    internal static void ValidateAnnotationAppearanceStreams( PdfStandardValidationContext context )
    {
      PdfAAppearanceValidator.ValidateAnnotationAppearanceStreams( context );
    }

    internal static void ValidateNoDynamicBehavior( PdfStandardValidationContext context )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      // The delegate repeats this option check, so calling it directly gives the same outcome.
      if( context.SaveOptions.PdfWriteCleanupOptions.RemoveDynamicBehavior )
        return;

      PdfADynamicBehaviorValidator.ValidateNoDynamicBehavior( context );
    }

    internal static void ValidateFonts( PdfStandardValidationContext context )
    {
      PdfAFontValidator.ValidateFonts( context );
    }

    internal static void ValidateAssociatedFiles( PdfStandardValidationContext context, ISet<IndirectObjectReference> embeddedFileReferences )
    {
      PdfAAssociatedFileValidator.ValidateAssociatedFiles( context, embeddedFileReferences );
    }

    internal static void ValidateContent( PdfStandardValidationContext context, PdfAContentValidationRules rules )
    {
      PdfAContentValidator.Validate( context, rules );
    }

    internal static bool ContainsFilter( Dictionary<NameToken, IToken> dictionary, NameToken expectedFilter )
    {
      return ContainsFilter( dictionary, NameToken.Filter, expectedFilter );
    }

    internal static bool ContainsFilter( Dictionary<NameToken, IToken> dictionary, NameToken filterKey, NameToken expectedFilter )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );
      if( filterKey == null )
        throw new ArgumentNullException( "filterKey" );
      if( expectedFilter == null )
        throw new ArgumentNullException( "expectedFilter" );

      // The helper reads the entry as a name or an array of names; a missing entry yields null,
      // which counts as not containing the filter.
      var filters = ObjectDictionaryHelper.GetNameOrArrayOrDefault( dictionary, filterKey );
      if( filters == null )
        return false;

      // Compares by the name's Data, so /Filter [/ASCII85Decode /LZWDecode] matches LZWDecode.
      return filters.Contains( expectedFilter.Data );
    }

    internal static void PrepareMissingToUnicodeCMapsForConversion( PdfStandardValidationContext context )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );
      // With generation on, every error in the generator's result is copied into the context.
      if( !context.SaveOptions.PdfWriteCleanupOptions.GenerateMissingToUnicodeMaps )
        return;

      var toUnicodeResult = PdfAToUnicodeCMapGenerator.PrepareMissingToUnicodeCMapsForConversion(
        context.Document,
        context.SaveOptions,
        context );

      foreach( var error in toUnicodeResult.Errors )
      {
        context.AddError( error );
      }
    }

    /// <summary>
    /// Walks a token tree depth-first: a stream is checked for its own filter and then its
    /// dictionary values, dictionaries and arrays recurse into their children, and other tokens,
    /// including indirect references, are ignored. The same source label is passed down, so a
    /// nested finding still names the top-level object.
    /// </summary>
    private static void ValidateTokenNoLzwDecode( IToken token, string source, PdfStandardValidationContext context )
    {
      if( token == null )
        return;

      StreamToken streamToken = token as StreamToken;
      if( streamToken != null )
      {
        ValidateStreamNoLzwDecode( streamToken, source, context );
        ValidateDictionaryNoLzwDecode( streamToken.StreamDictionary, source, context );
        return;
      }

      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
      {
        ValidateDictionaryNoLzwDecode( dictionaryToken.Data, source, context );
        return;
      }

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null )
      {
        foreach( IToken child in arrayToken.Data )
        {
          ValidateTokenNoLzwDecode( child, source, context );
        }
      }
    }

    private static void ValidateDictionaryNoLzwDecode( IDictionary<NameToken, IToken> dictionary, string source, PdfStandardValidationContext context )
    {
      if( dictionary == null )
        return;

      foreach( KeyValuePair<NameToken, IToken> entry in dictionary )
      {
        ValidateTokenNoLzwDecode( entry.Value, source, context );
      }
    }

    private static void ValidateStreamNoLzwDecode( StreamToken streamToken, string source, PdfStandardValidationContext context )
    {
      if( streamToken == null )
        throw new ArgumentNullException( "streamToken" );

      if( !ContainsFilter( streamToken.StreamDictionary, NameToken.LZWDecode ) )
        return;

      // An LZWDecode stream passes only when conversion is enabled and the converter accepts this
      // stream; otherwise one error is added for it.
      if( context.SaveOptions.PdfWriteCleanupOptions.ConvertLzwDecodeToFlateDecode
        && PdfALzwStreamConverter.CanConvert( streamToken ) )
      {
        return;
      }

      context.AddError( "PDF/A output with LZWDecode filter in " + source + " is not supported." );
    }
  }
}
