/*
 * Checks every page's annotations for archival PDF output and gathers the normal appearance
 * streams of the visible ones, paired with the object reference that owns each stream.
 * ValidateAnnotationAppearanceStreams checks the form's NeedAppearances entry first, then drives
 * the lazy collectors, which check each annotation's flags, opacity and blend mode and then take a
 * widget or a non-widget path to its appearances. Content problems are recorded through
 * context.AddError and the walk goes on, while entries that cannot be resolved to the expected
 * array or dictionary throw InvalidOperationException and end it. The NormalizeAnnotations cleanup
 * option turns off most of these checks, and resources of collected streams are registered with
 * the document's resource repository as they are found.
 */
using System;
using System.Collections.Generic;
using PdfAnnotationFlags = Xceed.PdfLibrary.NET.AnnotationFlags;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfAAppearanceValidator
  {
    /// <summary>
    /// Entry point. The collectors are iterators, so the per-annotation checks and resource
    /// registration run only as this loop pulls items, and their errors are interleaved with those
    /// from ValidateAppearanceStream.
    /// </summary>
    internal static void ValidateAnnotationAppearanceStreams( PdfStandardValidationContext context )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      ValidateNeedAppearances( context );

      // Enumerating CollectAnnotationNormalAppearanceStreams again elsewhere would repeat its
      // errors and its resource registrations, since nothing here records that an annotation was
      // already visited.
      foreach( KeyValuePair<IndirectObjectReference, StreamToken> appearanceStream in CollectAnnotationNormalAppearanceStreams( context ) )
      {
        // A stream that fails these checks is still added on the next line; the failure is
        // reported only as an error in the context.
        ValidateAppearanceStream( appearanceStream.Value, context );
        context.AnnotationNormalAppearanceStreams.Add( appearanceStream );
      }
    }

    /// <summary>
    /// Reports a NeedAppearances entry that is not a boolean or that is true. A missing catalog,
    /// form dictionary or key is not an error, and the check is skipped when annotations are being
    /// normalized.
    /// </summary>
    private static void ValidateNeedAppearances( PdfStandardValidationContext context )
    {
      if( context.SaveOptions.PdfWriteCleanupOptions.NormalizeAnnotations )
        return;

      // The null-conditional makes a document without a catalog behave like one without a form
      // dictionary.
      IDictionary<NameToken, IToken> formFieldsDictionary = context.Document.Catalog?.FormFieldsDictionary;
      if( formFieldsDictionary == null )
        return;

      IToken needAppearanceToken;
      if( !formFieldsDictionary.TryGetValue( NameToken.NeedAppearances, out needAppearanceToken ) )
        return;

      BooleanToken needAppearances = needAppearanceToken as BooleanToken;
      if( needAppearances == null )
      {
        context.AddError( "PDF/A output requires AcroForm NeedAppearances to be a boolean value." );
        return;
      }

      if( needAppearances.Data )
        context.AddError( "PDF/A output does not support AcroForm NeedAppearances set to true." );
    }

    /// <summary>
    /// True only for a widget during save validation with a full rewrite and appearance generation
    /// enabled; such a widget's existing appearances are then neither collected nor checked.
    /// </summary>
    private static bool ShouldRegenerateWidgetAppearance( IDictionary<NameToken, IToken> annotationDictionary, PdfStandardValidationContext context )
    {
      if( annotationDictionary == null )
        throw new ArgumentNullException( "annotationDictionary" );
      if( context == null )
        throw new ArgumentNullException( "context" );

      return context.IsSaveValidation
        && context.SaveOptions.FullRewrite()
        && context.SaveOptions.PdfWriteCleanupOptions.GenerateMissingAnnotationAppearances
        && IsWidgetAnnotation( annotationDictionary );
    }

    /// <summary>
    /// Same test as ShouldRegenerateWidgetAppearance without the save-validation condition; used
    /// only to decide whether a missing widget appearance is reported.
    /// </summary>
    private static bool CanGenerateMissingWidgetAppearance( IDictionary<NameToken, IToken> annotationDictionary, PdfStandardValidationContext context )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( !context.SaveOptions.FullRewrite()
        || !context.SaveOptions.PdfWriteCleanupOptions.GenerateMissingAnnotationAppearances )
        return false;

      return IsWidgetAnnotation( annotationDictionary );
    }

    /// <summary>
    /// Non-widget path: requires /AP with an /N entry that is a stream, inline or referenced. An /N
    /// holding a dictionary of appearance states fails TryResolveStream here and is reported, not
    /// expanded. Returns null whenever an error was added.
    /// </summary>
    private static KeyValuePair<IndirectObjectReference, StreamToken>? CollectNonWidgetNormalAppearanceStream( IndirectObjectReference annotationContext, IDictionary<NameToken, IToken> annotationDictionary, PdfStandardValidationContext validationContext )
    {
      if( annotationDictionary == null )
        throw new ArgumentNullException( "annotationDictionary" );

      IToken appearanceToken;
      if( !annotationDictionary.TryGetValue( NameToken.Appearance, out appearanceToken ) )
      {
        validationContext.AddError( "PDF/A output requires visible annotations to have an appearance dictionary." );
        return null;
      }

      // Throws rather than reporting when /AP is neither a dictionary nor a reference to one.
      IDictionary<NameToken, IToken> appearanceDictionary = ResolveDictionary( validationContext.Document, appearanceToken, "annotation appearance" );
      IToken normalAppearanceToken;
      if( !appearanceDictionary.TryGetValue( NameToken.Normal, out normalAppearanceToken ) )
      {
        validationContext.AddError( "PDF/A output requires visible annotations to have a normal appearance." );
        return null;
      }

      StreamToken streamToken;
      IndirectObjectReference streamContext;
      if( !TryResolveStream( normalAppearanceToken, annotationContext, validationContext, out streamToken, out streamContext ) )
      {
        validationContext.AddError( "PDF/A output requires visible annotation normal appearances to be streams." );
        return null;
      }

      // Resources are registered under the stream's context, which is the annotation's context for
      // an inline stream and the stream's own reference otherwise.
      AddAppearanceResources( streamContext, streamToken, validationContext );

      return new KeyValuePair<IndirectObjectReference, StreamToken>( streamContext, streamToken );
    }

    /// <summary>
    /// Under NormalizeAnnotations, a state other than the annotation's current /AS is skipped. For
    /// example, with /AS Off and states On and Off, On is skipped. With /AS missing or not a name,
    /// nothing is skipped.
    /// </summary>
    private static bool ShouldIgnoreUnusedNormalAppearanceState( IDictionary<NameToken, IToken> annotationDictionary, NameToken appearanceState, PdfStandardValidationContext validationContext )
    {
      if( annotationDictionary == null )
        throw new ArgumentNullException( "annotationDictionary" );
      if( appearanceState == null )
        throw new ArgumentNullException( "appearanceState" );
      if( validationContext == null )
        throw new ArgumentNullException( "validationContext" );

      if( !validationContext.SaveOptions.PdfWriteCleanupOptions.NormalizeAnnotations )
        return false;

      IToken currentAppearanceState;
      NameToken currentAppearance;
      if( !annotationDictionary.TryGetValue( NameToken.AppearanceState, out currentAppearanceState )
        || (currentAppearance = currentAppearanceState as NameToken) == null )
        return false;

      return !appearanceState.Equals( currentAppearance );
    }

    /// <summary>
    /// True for a button field, with /FT inherited through /Parent, whose inherited flags lack
    /// PushButton, which the error message raising it calls checkboxes and radio buttons. A widget
    /// with no resolvable field type returns false.
    /// </summary>
    private static bool RequiresAppearanceSubdictionary( IDictionary<NameToken, IToken> annotationDictionary, PdfStandardValidationContext validationContext )
    {
      NameToken fieldType;
      if( !TryGetInheritedFieldType( annotationDictionary, validationContext, out fieldType ) )
        return false;

      if( !fieldType.Equals( NameToken.ButtonType ) )
        return false;

      // A field with no numeric /Ff anywhere in its chain gets 0, so it counts as not a push
      // button.
      ButtonFormFieldFlags flags = (ButtonFormFieldFlags)GetInheritedFieldFlags( annotationDictionary, validationContext );
      return !flags.HasFlag( ButtonFormFieldFlags.PushButton );
    }

    /// <summary>
    /// Walks the /Parent chain and returns the first numeric /Ff found. A non-numeric /Ff is passed
    /// over and the search goes upward. The visited set ends the walk when a dictionary comes back,
    /// so a cycle yields 0 instead of looping.
    /// </summary>
    private static uint GetInheritedFieldFlags( IDictionary<NameToken, IToken> dictionary, PdfStandardValidationContext validationContext )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      HashSet<IDictionary<NameToken, IToken>> visited = new HashSet<IDictionary<NameToken, IToken>>();
      IDictionary<NameToken, IToken> current = dictionary;
      while( visited.Add( current ) )
      {
        IToken fieldFlagsToken;
        if( current.TryGetValue( NameToken.FieldFlag, out fieldFlagsToken ) )
        {
          NumberToken fieldFlags = fieldFlagsToken as NumberToken;
          if( fieldFlags != null )
            return (uint)fieldFlags.Data;
        }

        IToken parentToken;
        if( !current.TryGetValue( NameToken.Parent, out parentToken ) )
          break;

        // An unresolvable /Parent throws instead of ending the walk.
        current = ResolveDictionary( validationContext.Document, parentToken, "parent form field" );
      }

      return 0u;
    }

    /// <summary>
    /// Unlike GetInheritedFieldFlags, the first /FT found ends the search: if it is not a name the
    /// method returns false without looking at ancestors.
    /// </summary>
    private static bool TryGetInheritedFieldType( IDictionary<NameToken, IToken> dictionary, PdfStandardValidationContext validationContext, out NameToken fieldType )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      fieldType = null;

      HashSet<IDictionary<NameToken, IToken>> visited = new HashSet<IDictionary<NameToken, IToken>>();
      IDictionary<NameToken, IToken> current = dictionary;
      while( visited.Add( current ) )
      {
        IToken fieldTypeToken;
        if( current.TryGetValue( NameToken.FieldType, out fieldTypeToken ) )
        {
          fieldType = fieldTypeToken as NameToken;
          return fieldType != null;
        }

        IToken parentToken;
        if( !current.TryGetValue( NameToken.Parent, out parentToken ) )
          break;

        current = ResolveDictionary( validationContext.Document, parentToken, "parent form field" );
      }

      return false;
    }

    /// <summary>
    /// Reports only the first problem found: a null stream, a stream without data, or a stream
    /// dictionary that FormObjectDictionary.TryCreate rejects as a Form XObject.
    /// </summary>
    private static void ValidateAppearanceStream( StreamToken streamToken, PdfStandardValidationContext context )
    {
      if( streamToken == null )
      {
        context.AddError( "PDF/A output requires widget annotation appearances to be streams." );
        return;
      }

      if( streamToken.Data == null )
      {
        context.AddError( "PDF/A output found a widget annotation appearance stream without data." );
        return;
      }

      FormObjectDictionary formObjectDictionary;
      if( !FormObjectDictionary.TryCreate( streamToken.StreamDictionary, out formObjectDictionary ) )
        context.AddError( "PDF/A output requires widget annotation appearance streams to be Form XObjects." );
    }

    /// <summary>
    /// A missing or non-name /Subtype counts as not a widget, so such annotations take the
    /// non-widget path.
    /// </summary>
    private static bool IsWidgetAnnotation( IDictionary<NameToken, IToken> annotationDictionary )
    {
      if( annotationDictionary == null )
        throw new ArgumentNullException( "annotationDictionary" );

      IToken subtypeToken;
      if( annotationDictionary.TryGetValue( NameToken.Subtype, out subtypeToken ) )
      {
        NameToken subtype = subtypeToken as NameToken;
        if( subtype != null )
          return subtype.Equals( NameToken.Widget );
      }

      return false;
    }

    /// <summary>
    /// A missing /F means visible. A non-numeric /F is visible under NormalizeAnnotations. Without
    /// that option it is reported and treated as hidden, so its appearances are skipped.
    /// </summary>
    private static bool IsVisibleAnnotation( IDictionary<NameToken, IToken> annotationDictionary, PdfStandardValidationContext context )
    {
      if( annotationDictionary == null )
        throw new ArgumentNullException( "annotationDictionary" );
      if( context == null )
        throw new ArgumentNullException( "context" );

      IToken annotationFlagsToken;
      if( !annotationDictionary.TryGetValue( NameToken.AnnotationFlags, out annotationFlagsToken ) )
        return true;

      NumberToken annotationFlags = annotationFlagsToken as NumberToken;
      if( annotationFlags == null )
      {
        if( context.SaveOptions.PdfWriteCleanupOptions.NormalizeAnnotations )
          return true;

        context.AddError( "PDF/A output requires annotation flags to be numeric." );
        return false;
      }

      int flags = (int)annotationFlags.Data;
      // Normalization sets Print and clears NoView, Invisible and Hidden on this local copy only,
      // as the cleaner does, so under it every annotation is visible.
      if( context.SaveOptions.PdfWriteCleanupOptions.NormalizeAnnotations )
      {
        flags |= (int)PdfAnnotationFlags.Print;
        flags &= ~(int)( PdfAnnotationFlags.NoView | PdfAnnotationFlags.Invisible | PdfAnnotationFlags.Hidden );
      }

      return ( flags & (int)PdfAnnotationFlags.Invisible ) == 0
        && ( flags & (int)PdfAnnotationFlags.Hidden ) == 0
        && ( flags & (int)PdfAnnotationFlags.NoView ) == 0;
    }

    /// <summary>
    /// Accepts an inline array or a reference that resolves directly to one. A reference to
    /// anything else, or one the object finder cannot resolve, throws with the source text in the
    /// message.
    /// </summary>
    private static ArrayToken ResolveArrayToken( PdfDocument document, IToken token, string source )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null )
        return arrayToken;

      IndirectObjectReferenceToken indirectReference = token as IndirectObjectReferenceToken;
      if( indirectReference != null )
      {
        ArrayToken resolved = document.ObjectFinder.GetIndirectObject( indirectReference.Data )?.Data as ArrayToken;
        if( resolved != null )
          return resolved;
      }

      throw new InvalidOperationException( "PDF/A output found invalid " + source + " array." );
    }

    /// <summary>
    /// Same resolution rule as ResolveArrayToken for dictionaries. The returned map is the token's
    /// own Data, not a separate dictionary.
    /// </summary>
    private static IDictionary<NameToken, IToken> ResolveDictionary( PdfDocument document, IToken token, string source )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
        return dictionaryToken.Data;

      IndirectObjectReferenceToken indirectReference = token as IndirectObjectReferenceToken;
      if( indirectReference != null )
      {
        DictionaryToken resolved = document.ObjectFinder.GetIndirectObject( indirectReference.Data )?.Data as DictionaryToken;
        if( resolved != null )
          return resolved.Data;
      }

      throw new InvalidOperationException( "PDF/A output found invalid " + source + " dictionary." );
    }

    /// <summary>
    /// An inline stream inherits fallbackContext, the annotation's reference or its page's, and a
    /// referenced stream takes its own reference as context. Any other token, including null,
    /// returns false with both outputs null.
    /// </summary>
    private static bool TryResolveStream( IToken token, IndirectObjectReference fallbackContext, PdfStandardValidationContext validationContext, out StreamToken streamToken, out IndirectObjectReference context )
    {
      StreamToken stream = token as StreamToken;
      if( stream != null )
      {
        streamToken = stream;
        context = fallbackContext;
        return true;
      }

      IndirectObjectReferenceToken indirectReference = token as IndirectObjectReferenceToken;
      if( indirectReference != null )
      {
        StreamToken resolved = validationContext.Document.ObjectFinder.GetIndirectObject( indirectReference.Data )?.Data as StreamToken;
        if( resolved != null )
        {
          streamToken = resolved;
          context = indirectReference.Data;
          return true;
        }
      }

      streamToken = null;
      context = null;
      return false;
    }

    /// <summary>
    /// Registers a stream's /Resources under resourceContext. A stream without /Resources needs no
    /// context; one with resources and a null context throws. Inline and one-level referenced
    /// dictionaries are accepted, and anything else throws.
    /// </summary>
    private static void AddAppearanceResources( IndirectObjectReference resourceContext, StreamToken streamToken, PdfStandardValidationContext validationContext )
    {
      if( streamToken == null )
        throw new ArgumentNullException( "streamToken" );

      IToken resourceToken;
      if( !streamToken.StreamDictionary.TryGetValue( NameToken.Resources, out resourceToken ) )
        return;

      if( resourceContext == null )
        throw new InvalidOperationException( "PDF/A output found widget annotation appearance resources without a valid context." );

      DictionaryToken resourceDictionaryToken = resourceToken as DictionaryToken;
      if( resourceDictionaryToken != null )
      {
        validationContext.Document.ResourceRepository.AddResources( resourceDictionaryToken.Data, resourceContext );
        return;
      }

      IndirectObjectReferenceToken resourceReference = resourceToken as IndirectObjectReferenceToken;
      if( resourceReference != null )
      {
        DictionaryToken resolved = validationContext.Document.ObjectFinder.GetIndirectObject( resourceReference.Data )?.Data as DictionaryToken;
        if( resolved == null )
          throw new InvalidOperationException( "PDF/A output found invalid widget annotation appearance resources." );

        validationContext.Document.ResourceRepository.AddResources( resolved.Data, resourceContext );
        return;
      }

      throw new InvalidOperationException( "PDF/A output found invalid widget annotation appearance resources." );
    }

    /// <summary>
    /// Skipped under NormalizeAnnotations. Otherwise /F must exist and be a whole number: for
    /// example 4.5 fails the Truncate comparison. Print must be set and NoView clear, and both of
    /// these errors can be added for one annotation.
    /// </summary>
    private static void ValidateAnnotationFlags( IDictionary<NameToken, IToken> annotationDictionary, PdfStandardValidationContext context )
    {
      if( annotationDictionary == null )
        throw new ArgumentNullException( "annotationDictionary" );
      if( context == null )
        throw new ArgumentNullException( "context" );
      if( context.SaveOptions.PdfWriteCleanupOptions.NormalizeAnnotations )
        return;

      IToken annotationFlagsToken;
      if( !annotationDictionary.TryGetValue( NameToken.AnnotationFlags, out annotationFlagsToken ) )
      {
        context.AddError( "PDF/A output requires annotations to have annotation flags." );
        return;
      }

      NumberToken annotationFlags = annotationFlagsToken as NumberToken;
      if( annotationFlags == null || annotationFlags.Data != Math.Truncate( annotationFlags.Data ) )
      {
        context.AddError( "PDF/A output requires annotation flags to be an integer." );
        return;
      }

      int flags = (int)annotationFlags.Data;
      if( ( flags & (int)PdfAnnotationFlags.Print ) == 0 )
        context.AddError( "PDF/A output requires annotations to have the Print flag set." );

      if( ( flags & (int)PdfAnnotationFlags.NoView ) != 0 )
        context.AddError( "PDF/A output does not support annotations with the NoView flag set." );
    }

    /// <summary>
    /// A missing /CA passes. A present one must be a number exactly equal to 1, so a non-number or
    /// a value such as 0.5 is reported.
    /// </summary>
    private static void ValidateAnnotationOpacity( IDictionary<NameToken, IToken> annotationDictionary, PdfStandardValidationContext context )
    {
      if( annotationDictionary == null )
        throw new ArgumentNullException( "annotationDictionary" );
      if( context == null )
        throw new ArgumentNullException( "context" );
      if( context.SaveOptions.PdfWriteCleanupOptions.NormalizeAnnotations )
        return;

      IToken annotationOpacityToken;
      if( !annotationDictionary.TryGetValue( NameToken.AnnotationOpacity, out annotationOpacityToken ) )
        return;

      NumberToken annotationOpacity = annotationOpacityToken as NumberToken;
      if( annotationOpacity == null || annotationOpacity.Data != 1 )
        context.AddError( "PDF/A output requires annotation opacity CA to be 1.0." );
    }

    /// <summary>
    /// Only a single name matching Normal passes, compared by its Data. Any other token type for
    /// /BM, such as an array, is reported.
    /// </summary>
    private static void ValidateAnnotationBlendMode( IDictionary<NameToken, IToken> annotationDictionary, PdfStandardValidationContext context )
    {
      if( annotationDictionary == null )
        throw new ArgumentNullException( "annotationDictionary" );
      if( context == null )
        throw new ArgumentNullException( "context" );
      if( context.SaveOptions.PdfWriteCleanupOptions.NormalizeAnnotations )
        return;

      IToken blendModeToken;
      if( !annotationDictionary.TryGetValue( NameToken.BlendMode, out blendModeToken ) )
        return;

      NameToken blendMode = blendModeToken as NameToken;
      if( blendMode == null || blendMode.Data != NameToken.BlendModeNormal.Data )
        context.AddError( "PDF/A output requires annotation blend mode BM to be Normal." );
    }

    /// <summary>
    /// Pages are visited in Document.Pages order, and nothing runs until the result is enumerated.
    /// </summary>
    internal static IEnumerable<KeyValuePair<IndirectObjectReference, StreamToken>> CollectAnnotationNormalAppearanceStreams( PdfStandardValidationContext context )
    {
      foreach( Page page in context.Document.Pages )
      {
        foreach( KeyValuePair<IndirectObjectReference, StreamToken> appearanceStream in CollectAnnotationNormalAppearanceStreams( page, context ) )
          yield return appearanceStream;
      }
    }

    /// <summary>
    /// A page without /Annots yields nothing. An /Annots entry or annotation that cannot be
    /// resolved throws partway through the enumeration.
    /// </summary>
    private static IEnumerable<KeyValuePair<IndirectObjectReference, StreamToken>> CollectAnnotationNormalAppearanceStreams( Page page, PdfStandardValidationContext context )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      IToken annotsToken;
      if( !page.PageTreeNode.Dictionary.TryGetValue( NameToken.Annots, out annotsToken ) )
        yield break;

      ArrayToken annotsArray = ResolveArrayToken( context.Document, annotsToken, "page annotations" );
      foreach( IToken annotationToken in annotsArray.Data )
      {
        IDictionary<NameToken, IToken> annotationDictionary = ResolveDictionary( context.Document, annotationToken, "annotation" );
        // These three checks run for every annotation, hidden ones included, before the visibility
        // test.
        ValidateAnnotationFlags( annotationDictionary, context );
        ValidateAnnotationOpacity( annotationDictionary, context );
        ValidateAnnotationBlendMode( annotationDictionary, context );

        if( !IsVisibleAnnotation( annotationDictionary, context ) )
          continue;

        // An annotation stored by reference is its own context; an inline annotation uses its
        // page's reference.
        IndirectObjectReference annotationContext = annotationToken is IndirectObjectReferenceToken ? ( annotationToken as IndirectObjectReferenceToken ).Data : page.ObjectReference;
        if( IsWidgetAnnotation( annotationDictionary ) )
        {
          foreach( KeyValuePair<IndirectObjectReference, StreamToken> appearanceStream in CollectWidgetNormalAppearanceStreams( annotationContext, annotationDictionary, context ) )
            yield return appearanceStream;

          continue;
        }

        KeyValuePair<IndirectObjectReference, StreamToken>? appearanceS = CollectNonWidgetNormalAppearanceStream( annotationContext, annotationDictionary, context );
        if( appearanceS.HasValue )
          yield return appearanceS.Value;
      }
    }

    /// <summary>
    /// Widget path. A widget marked for regeneration is skipped outright. A missing /AP or /N is
    /// reported unless an appearance could be generated, and either way nothing is yielded.
    /// </summary>
    private static IEnumerable<KeyValuePair<IndirectObjectReference, StreamToken>> CollectWidgetNormalAppearanceStreams( IndirectObjectReference annotationContext, IDictionary<NameToken, IToken> annotationDictionary, PdfStandardValidationContext context )
    {
      if( annotationDictionary == null ) throw new ArgumentNullException( "annotationDictionary" );

      if( ShouldRegenerateWidgetAppearance( annotationDictionary, context ) )
        yield break;

      IToken appearanceToken;
      if( !annotationDictionary.TryGetValue( NameToken.Appearance, out appearanceToken ) )
      {
        if( !CanGenerateMissingWidgetAppearance( annotationDictionary, context ) )
          context.AddError( "PDF/A output requires visible widget annotations to have an appearance dictionary." );
        yield break;
      }

      IDictionary<NameToken, IToken> appearanceDictionary = ResolveDictionary( context.Document, appearanceToken, "annotation appearance" );
      IToken normalAppearanceToken;
      if( !appearanceDictionary.TryGetValue( NameToken.Normal, out normalAppearanceToken ) )
      {
        if( !CanGenerateMissingWidgetAppearance( annotationDictionary, context ) )
          context.AddError( "PDF/A output requires visible widget annotations to have a normal appearance." );
        yield break;
      }

      foreach( KeyValuePair<IndirectObjectReference, StreamToken> appearanceStream in ResolveNormalAppearanceStreams( annotationContext, annotationDictionary, normalAppearanceToken, context ) )
      {
        // Resources are registered before each stream is yielded, so they are recorded even if the
        // consumer stops early after this item.
        AddAppearanceResources( appearanceStream.Key, appearanceStream.Value, context );
        yield return appearanceStream;
      }
    }

    /// <summary>
    /// /N is either one stream or a dictionary of named appearance states. A single stream is
    /// rejected for checkbox and radio widgets, so nothing is yielded for them. Anything that is
    /// neither a stream nor a dictionary reaches ResolveDictionary and throws.
    /// </summary>
    private static IEnumerable<KeyValuePair<IndirectObjectReference, StreamToken>> ResolveNormalAppearanceStreams( IndirectObjectReference annotationContext, IDictionary<NameToken, IToken> annotationDictionary, IToken normalAppearanceToken, PdfStandardValidationContext validationContext )
    {
      if( annotationDictionary == null )
        throw new ArgumentNullException( "annotationDictionary" );

      StreamToken normalStream;
      IndirectObjectReference streamContext;
      if( TryResolveStream( normalAppearanceToken, annotationContext, validationContext, out normalStream, out streamContext ) )
      {
        if( RequiresAppearanceSubdictionary( annotationDictionary, validationContext ) )
        {
          validationContext.AddError( "PDF/A output requires checkbox and radio button widget normal appearances to be an appearance subdictionary." );
          yield break;
        }

        yield return new KeyValuePair<IndirectObjectReference, StreamToken>( streamContext, normalStream );
        yield break;
      }

      IDictionary<NameToken, IToken> appearanceStates = ResolveDictionary( validationContext.Document, normalAppearanceToken, "normal annotation appearance" );
      IToken currentAppearanceState;
      NameToken currentAppearance;
      // With a state dictionary, /AS must be a name that is one of its keys. A missing or non-name
      // /AS gets its own error.
      if( annotationDictionary.TryGetValue( NameToken.AppearanceState, out currentAppearanceState )
        && ( currentAppearance = currentAppearanceState as NameToken ) != null )
      {
        if( !appearanceStates.ContainsKey( currentAppearance ) )
          validationContext.AddError( "PDF/A output requires widget annotation appearance state '" + currentAppearance.Data + "' to exist in the normal appearance dictionary." );
      }
      else
        validationContext.AddError( "PDF/A output requires widget annotations with appearance states to have a valid AS entry." );

      // The states are still walked after an /AS error. For example, with states On and Off and
      // /AS Off, both are yielded normally but only Off under NormalizeAnnotations. A state that
      // is not a stream is reported and skipped.
      foreach( KeyValuePair<NameToken, IToken> appearanceState in appearanceStates )
      {
        if( ShouldIgnoreUnusedNormalAppearanceState( annotationDictionary, appearanceState.Key, validationContext ) )
          continue;

        StreamToken appearanceStream;
        IndirectObjectReference appearanceStreamContext;
        if( !TryResolveStream( appearanceState.Value, annotationContext, validationContext, out appearanceStream, out appearanceStreamContext ) )
        {
          validationContext.AddError( "PDF/A output requires widget annotation appearance state '" + appearanceState.Key.Data + "' to be a stream." );
          continue;
        }

        yield return new KeyValuePair<IndirectObjectReference, StreamToken>( appearanceStreamContext, appearanceStream );
      }
    }
  }
}
