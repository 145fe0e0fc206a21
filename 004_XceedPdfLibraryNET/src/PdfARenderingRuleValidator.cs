/*
 * Enforces PDF/A drawing rules on page-content operators and the resources they reach:
 * transparency groups, external graphics states, soft masks, blend modes, image interpolation and
 * rendering intents, device-dependent entries and external rendering dependencies. Three operator
 * entry points dispatch on operator type and look the named resource up through the document's
 * resource repository against the given resource context. They then descend into stream
 * dictionaries, soft masks and groups, following a single indirect reference at each step.
 * Malformed structure mostly throws InvalidOperationException, while rule breaches are mostly
 * recorded through AddError so checking can go on. The transparency paths return a color family
 * gathered from group color spaces, and several checks are skipped when matching cleanup options
 * are set in the save options.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfARenderingRuleValidator
  {
    /// <summary>
    /// Looks up the Group entry of a stream or form dictionary; with no entry there is no group and
    /// the result is None. The group must resolve to a dictionary whose group subtype is
    /// Transparency, or the method throws. Its CS entry, if present, goes to the color-space
    /// validator, whose color family becomes the result; Isolated and Knockout, if present, must be
    /// booleans.
    /// </summary>
    internal static PdfAColorFamily ValidateTransparencyGroup( IndirectObjectReference resourceContext, IDictionary<NameToken, IToken> dictionary, string source, PdfStandardValidationContext validationContext )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      IToken groupToken;
      if( !dictionary.TryGetValue( NameToken.Group, out groupToken ) )
        return PdfAColorFamily.None;

      // The group may be given inline or through one indirect reference; anything else resolves to
      // null and is treated as invalid.
      DictionaryToken groupDictionary = ResolveDictionaryToken( validationContext.Document, groupToken );
      if( groupDictionary == null )
        throw new InvalidOperationException( "PDF/A output found invalid transparency group in " + source + "." );

      IToken subtypeToken;
      NameToken subtypeName;
      // A missing subtype, a subtype that is not a name, or any name other than Transparency
      // throws; names are compared by their string data.
      if( !groupDictionary.Data.TryGetValue( NameToken.GroupSubtype, out subtypeToken )
        || ( subtypeName = subtypeToken as NameToken ) == null || subtypeName.Data != NameToken.Transparency.Data )
      {
        throw new InvalidOperationException( "PDF/A output found invalid transparency group subtype in " + source + "." );
      }

      PdfAColorFamily colorFamily = PdfAColorFamily.None;
      IToken colorSpaceToken;
      // A group without CS passes and leaves the family at None.
      if( groupDictionary.Data.TryGetValue( NameToken.CS, out colorSpaceToken ) )
      {
        colorFamily = PdfAColorSpaceValidator.ValidateColorSpaceToken(
          resourceContext,
          colorSpaceToken,
          "transparency group color space in " + source,
          validationContext,
          false );
      }

      ValidateBooleanToken( groupDictionary.Data, NameToken.Isolated, source );
      ValidateBooleanToken( groupDictionary.Data, NameToken.Knockout, source );

      return colorFamily;
    }

    /// <summary>
    /// Stream form of the transparency-group check, used for drawn XObjects, image soft masks and
    /// soft-mask groups alike.
    /// </summary>
    internal static PdfAColorFamily ValidateStreamAllowedTransparency( IndirectObjectReference resourceContext, StreamToken streamToken, string source, PdfStandardValidationContext validationContext )
    {
      if( streamToken == null )
        throw new ArgumentNullException( "streamToken" );

      return ValidateTransparencyGroup( resourceContext, streamToken.StreamDictionary, source, validationContext );
    }

    /// <summary>
    /// Only draw-object and inline-image operators are examined; every other operator passes
    /// untouched. Inline images pass true so the abbreviated inline key for Interpolate is also
    /// recognised.
    /// </summary>
    internal static void ValidateOperatorRenderingRequirements( IndirectObjectReference resourceContext, PageContentOperator op, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      DrawObjectOperator drawObjectOperator = op as DrawObjectOperator;
      if( drawObjectOperator != null )
      {
        ValidateDrawnXObjectRenderingRequirements( resourceContext, drawObjectOperator, validationContext );
        return;
      }

      InlineImageOperator inlineImageOperator = op as InlineImageOperator;
      if( inlineImageOperator != null )
      {
        ValidateImageRenderingRules( inlineImageOperator.Dictionary, "inline image", validationContext, true );
        ValidateDictionaryHasNoExternalRenderingDependencies( inlineImageOperator.Dictionary, "inline image", validationContext );
      }
    }

    /// <summary>
    /// Only graphics-state parameter and draw-object operators can bring transparency in; every
    /// other operator returns None.
    /// </summary>
    internal static PdfAColorFamily ValidateOperatorAllowedTransparency( IndirectObjectReference resourceContext, PageContentOperator op, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      GraphicsStateParameterOperator graphicsStateParameterOperator = op as GraphicsStateParameterOperator;
      if( graphicsStateParameterOperator != null )
        return ValidateExternalGraphicsStateAllowedTransparency( resourceContext, graphicsStateParameterOperator, validationContext );

      DrawObjectOperator drawObjectOperator = op as DrawObjectOperator;
      if( drawObjectOperator != null )
        return ValidateDrawnXObjectAllowedTransparency( resourceContext, drawObjectOperator, validationContext );

      return PdfAColorFamily.None;
    }

    /// <summary>
    /// An unknown graphics state name throws here, whereas the resource validator records a missing
    /// resource as an error and goes on.
    /// </summary>
    internal static void ValidateOperatorNoDeviceDependentRendering( IndirectObjectReference resourceContext, PageContentOperator op, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      GraphicsStateParameterOperator graphicsStateParameterOperator = op as GraphicsStateParameterOperator;
      if( graphicsStateParameterOperator == null )
        return;

      ExternalGraphicsState externalGraphicsState;
      if( !validationContext.Document.ResourceRepository.TryGetExternalGraphicsState( graphicsStateParameterOperator.Name, resourceContext, out externalGraphicsState ) )
        throw new InvalidOperationException( "PDF/A output found unknown external graphics state resource '" + graphicsStateParameterOperator.Name + "'." );

      ValidateExternalGraphicsStateNoDeviceDependentRendering(
        externalGraphicsState,
        graphicsStateParameterOperator.Name,
        validationContext );
    }

    /// <summary>
    /// When cleanup is set to remove device-dependent rendering, nothing is checked. Otherwise the
    /// mere presence of any transfer, halftone, black-generation or undercolor-removal key, in
    /// either variant, is an error whatever its value.
    /// </summary>
    internal static void ValidateExternalGraphicsStateNoDeviceDependentRendering( ExternalGraphicsState externalGraphicsState, string source, PdfStandardValidationContext context )
    {
      if( externalGraphicsState == null )
        throw new ArgumentNullException( "externalGraphicsState" );

      if( context.SaveOptions.PdfWriteCleanupOptions.RemoveDeviceDependentRendering )
        return;

      if( ContainsAny( externalGraphicsState.Entries,
        NameToken.TransferFunction, NameToken.TransferFunction2, NameToken.Halftone, NameToken.BlackGeneration, NameToken.BlackGeneration2, NameToken.UndercolorRemoval, NameToken.UndercolorRemoval2 ) )
      {
        context.AddError( "PDF/A output with device-dependent rendering entries in external graphics state '" + source + "' is not supported." );
      }
    }

    /// <summary>
    /// The external-dependency check honours its cleanup option, but the PostScript subtype check
    /// that follows runs either way, so a PostScript XObject is reported even with that cleanup
    /// enabled.
    /// </summary>
    internal static void ValidateStreamNoExternalRenderingDependencies( StreamToken streamToken, string source, PdfStandardValidationContext context )
    {
      if( streamToken == null )
        throw new ArgumentNullException( "streamToken" );

      ValidateDictionaryHasNoExternalRenderingDependencies( streamToken.StreamDictionary, source, context );

      IToken subtypeToken;
      if( streamToken.StreamDictionary.TryGetValue( NameToken.Subtype, out subtypeToken ) )
      {
        NameToken subtypeName = subtypeToken as NameToken;
        if( subtypeName != null && subtypeName.Data == NameToken.PostScript.Data )
          context.AddError( "PDF/A output with PostScript XObject in " + source + " is not supported." );
      }
    }

    /// <summary>
    /// Overload for a graphics state already looked up; source names it in messages. With
    /// NormalizeRendering set every check is skipped and None is returned. Otherwise alpha values
    /// must lie in 0..1, blend modes must be known, AlphaIsShape and TextKnockout must be booleans,
    /// and only the soft mask contributes a color family.
    /// </summary>
    internal static PdfAColorFamily ValidateExternalGraphicsStateAllowedTransparency( IndirectObjectReference resourceContext, ExternalGraphicsState externalGraphicsState, string source, PdfStandardValidationContext validationContext )
    {
      if( externalGraphicsState == null )
        throw new ArgumentNullException( "externalGraphicsState" );

      IDictionary<NameToken, IToken> entries = externalGraphicsState.Entries;
      if( validationContext.SaveOptions.PdfWriteCleanupOptions.NormalizeRendering )
        return PdfAColorFamily.None;

      ValidateAlphaToken( entries, NameToken.FillAlpha, source );
      ValidateAlphaToken( entries, NameToken.StrokeAlpha, source );
      ValidateBlendMode( entries, source, validationContext );
      PdfAColorFamily colorFamily = ValidateSoftMask( resourceContext, entries, source, validationContext );
      ValidateBooleanToken( entries, NameToken.AlphaIsShape, source );
      ValidateBooleanToken( entries, NameToken.TextKnockout, source );

      return colorFamily;
    }

    /// <summary>
    /// Overload reached from operators: resolves the named resource first and throws if it is not
    /// found.
    /// </summary>
    static PdfAColorFamily ValidateExternalGraphicsStateAllowedTransparency( IndirectObjectReference resourceContext, GraphicsStateParameterOperator op, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      ExternalGraphicsState externalGraphicsState;
      if( !validationContext.Document.ResourceRepository.TryGetExternalGraphicsState( op.Name, resourceContext, out externalGraphicsState ) )
        throw new InvalidOperationException( "PDF/A output found unknown external graphics state resource '" + op.Name + "'." );

      return ValidateExternalGraphicsStateAllowedTransparency( resourceContext, externalGraphicsState, op.Name, validationContext );
    }

    /// <summary>
    /// Every drawn XObject gets the external-dependency and PostScript checks; the image rules and
    /// the soft-mask dependency check apply only when the stream dictionary parses as an image.
    /// </summary>
    static void ValidateDrawnXObjectRenderingRequirements( IndirectObjectReference resourceContext, DrawObjectOperator op, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      XObject xObject;
      if( !validationContext.Document.ResourceRepository.TryGetXObject( op.DrawObjectName, resourceContext, out xObject ) )
        throw new InvalidOperationException( "PDF/A output found unknown XObject resource '" + op.DrawObjectName + "'." );

      ValidateStreamNoExternalRenderingDependencies(
        xObject.StreamToken,
        "XObject '" + op.DrawObjectName + "'",
        validationContext );

      ImageObjectDictionary imageDictionary;
      if( ImageObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out imageDictionary ) )
      {
        ValidateImageRenderingRules( imageDictionary, "image XObject '" + op.DrawObjectName + "'", validationContext );
        ValidateImageNoExternalRenderingDependencies( imageDictionary, validationContext );
      }
    }

    /// <summary>
    /// The XObject's own Group gives the first color family; for an image, the family from its soft
    /// mask is merged in through CombineColorFamily, so both shape the result.
    /// </summary>
    static PdfAColorFamily ValidateDrawnXObjectAllowedTransparency( IndirectObjectReference resourceContext, DrawObjectOperator op, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      XObject xObject;
      if( !validationContext.Document.ResourceRepository.TryGetXObject( op.DrawObjectName, resourceContext, out xObject ) )
        throw new InvalidOperationException( "PDF/A output found unknown XObject resource '" + op.DrawObjectName + "'." );

      PdfAColorFamily colorFamily = ValidateStreamAllowedTransparency(
        resourceContext,
        xObject.StreamToken,
        "XObject '" + op.DrawObjectName + "'",
        validationContext );

      ImageObjectDictionary imageDictionary;
      if( ImageObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out imageDictionary ) )
      {
        ValidateImageRenderingRules( imageDictionary, "image XObject '" + op.DrawObjectName + "'", validationContext );
        PdfAColorFamily imageColorFamily = ValidateImageAllowedTransparency( resourceContext, imageDictionary, validationContext );
        colorFamily = PdfAColorSpaceValidator.CombineColorFamily( colorFamily, imageColorFamily, validationContext );
      }

      return colorFamily;
    }

    /// <summary>
    /// An image with no SMask adds nothing. A present SMask must resolve to a stream that parses as
    /// an image dictionary, or the method throws; the mask then gets the image rendering rules and
    /// its own transparency-group check, whose family is returned.
    /// </summary>
    static PdfAColorFamily ValidateImageAllowedTransparency( IndirectObjectReference resourceContext, ImageObjectDictionary imageDictionary, PdfStandardValidationContext validationContext )
    {
      IndirectObjectReference sMaskReference = imageDictionary.SMask;
      if( sMaskReference == null )
        return PdfAColorFamily.None;

      // A reference that does not resolve yields null through the null-conditional and leads to
      // the throw below.
      StreamToken maskStream = validationContext.Document.ObjectFinder.GetIndirectObject( sMaskReference )?.Data as StreamToken;
      if( maskStream == null )
        throw new InvalidOperationException( "PDF/A output with an invalid image soft mask is not supported." );

      ImageObjectDictionary maskDictionary;
      if( !ImageObjectDictionary.TryCreate( maskStream.StreamDictionary, out maskDictionary ) )
        throw new InvalidOperationException( "PDF/A output with an invalid image soft mask is not supported." );

      ValidateImageRenderingRules( maskDictionary, "image soft mask", validationContext );
      return ValidateStreamAllowedTransparency( resourceContext, maskStream, "image soft mask", validationContext );
    }

    /// <summary>
    /// Records a single error if any of the external-file, OPI, Ref or Alternates keys is present;
    /// their values are not inspected. Skipped when cleanup removes external rendering
    /// dependencies.
    /// </summary>
    static void ValidateDictionaryHasNoExternalRenderingDependencies( Dictionary<NameToken, IToken> dictionary, string source, PdfStandardValidationContext context )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      if( context.SaveOptions.PdfWriteCleanupOptions.RemoveExternalRenderingDependencies )
        return;

      if( dictionary.ContainsKey( NameToken.ExternalFile )
        || dictionary.ContainsKey( NameToken.ExternalFileFilter )
        || dictionary.ContainsKey( NameToken.ExternalFileDecodeParameters )
        || dictionary.ContainsKey( NameToken.OPI )
        || dictionary.ContainsKey( NameToken.Ref )
        || dictionary.ContainsKey( NameToken.Alternates ) )
      {
        context.AddError( "PDF/A output with external rendering dependency in " + source + " is not supported." );
      }
    }

    /// <summary>
    /// Same soft-mask resolution and exceptions as ValidateImageAllowedTransparency, but followed
    /// by the rendering rules and the stream dependency checks on the mask.
    /// </summary>
    static void ValidateImageNoExternalRenderingDependencies( ImageObjectDictionary imageDictionary, PdfStandardValidationContext context )
    {
      IndirectObjectReference sMaskReference = imageDictionary.SMask;
      if( sMaskReference == null )
        return;

      StreamToken maskStream = context.Document.ObjectFinder.GetIndirectObject( sMaskReference )?.Data as StreamToken;
      if( maskStream == null )
        throw new InvalidOperationException( "PDF/A output with an invalid image soft mask is not supported." );

      ImageObjectDictionary maskDictionary;
      if( !ImageObjectDictionary.TryCreate( maskStream.StreamDictionary, out maskDictionary ) )
        throw new InvalidOperationException( "PDF/A output with an invalid image soft mask is not supported." );

      ValidateImageRenderingRules( maskDictionary, "image soft mask", context );
      ValidateStreamNoExternalRenderingDependencies( maskStream, "image soft mask", context );
    }

    /// <summary>
    /// Returns true at the first listed key that is present; an empty name list returns false.
    /// </summary>
    static bool ContainsAny( IDictionary<NameToken, IToken> dictionary, params NameToken[] names )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      foreach( NameToken name in names )
      {
        if( dictionary.ContainsKey( name ) )
          return true;
      }

      return false;
    }

    /// <summary>
    /// An absent alpha passes. A present value must be a number between 0 and 1 inclusive: 0.5
    /// passes, while 1.5, -0.1 or a non-number throws.
    /// </summary>
    static void ValidateAlphaToken( IDictionary<NameToken, IToken> entries, NameToken name, string source )
    {
      if( entries == null )
        throw new ArgumentNullException( "entries" );

      IToken token;
      if( !entries.TryGetValue( name, out token ) )
        return;

      NumberToken numberToken = token as NumberToken;
      if( numberToken == null || numberToken.Data < 0 || numberToken.Data > 1 )
        throw new InvalidOperationException( "PDF/A output found invalid alpha value '" + name.Data + "' in external graphics state '" + source + "'." );
    }

    /// <summary>
    /// Only the type is checked: a present key must hold a BooleanToken, true or false; an absent
    /// key passes.
    /// </summary>
    static void ValidateBooleanToken( IDictionary<NameToken, IToken> entries, NameToken name, string source )
    {
      if( entries == null )
        throw new ArgumentNullException( "entries" );

      IToken token;
      if( entries.TryGetValue( name, out token ) && !( token is BooleanToken ) )
        throw new InvalidOperationException( "PDF/A output found invalid boolean value '" + name.Data + "' in " + source + "." );
    }

    /// <summary>
    /// The soft mask may be the name None, meaning no mask, or a dictionary given inline or through
    /// one indirect reference. Anything else, including a reference that does not resolve, is
    /// recorded as an error and yields None.
    /// </summary>
    static PdfAColorFamily ValidateSoftMask( IndirectObjectReference resourceContext, IDictionary<NameToken, IToken> entries, string source, PdfStandardValidationContext validationContext )
    {
      if( entries == null )
        throw new ArgumentNullException( "entries" );

      IToken softMaskToken;
      if( !entries.TryGetValue( NameToken.SoftMask, out softMaskToken ) )
        return PdfAColorFamily.None;

      NameToken name = softMaskToken as NameToken;
      if( name != null && name.Data == NameToken.TransparencyNone.Data )
        return PdfAColorFamily.None;

      // The resolved object replaces the token, so the dictionary test below covers the inline and
      // the indirect form alike.
      IndirectObjectReferenceToken reference = softMaskToken as IndirectObjectReferenceToken;
      if( reference != null )
        softMaskToken = validationContext.Document.ObjectFinder.GetIndirectObject( reference.Data )?.Data;

      DictionaryToken softMaskDictionary = softMaskToken as DictionaryToken;
      if( softMaskDictionary == null )
      {
        validationContext.AddError( "PDF/A output found invalid ExtGState soft mask in external graphics state '" + source + "'." );
        return PdfAColorFamily.None;
      }

      return ValidateSoftMaskDictionary( resourceContext, softMaskDictionary.Data, source, validationContext );
    }

    /// <summary>
    /// Checks run in order and a bad subtype does not stop them; only a missing or unusable group
    /// ends the method early. The subtype must be Alpha or Luminosity.
    /// </summary>
    static PdfAColorFamily ValidateSoftMaskDictionary( IndirectObjectReference resourceContext, IDictionary<NameToken, IToken> dictionary, string source, PdfStandardValidationContext validationContext )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      IToken subtypeToken;
      NameToken name;
      if( !dictionary.TryGetValue( NameToken.SoftMaskSubtype, out subtypeToken )
        || ( ( name = subtypeToken as NameToken ) == null || ( name.Data != "Alpha" && name.Data != "Luminosity" ) ) )
      {
        validationContext.AddError( "PDF/A output found invalid soft mask subtype in external graphics state '" + source + "'." );
      }

      IToken groupToken;
      if( !dictionary.TryGetValue( NameToken.SoftMaskGroup, out groupToken ) )
      {
        validationContext.AddError( "PDF/A output found soft mask without a group in external graphics state '" + source + "'." );
        return PdfAColorFamily.None;
      }

      IndirectObjectReferenceToken reference = groupToken as IndirectObjectReferenceToken;
      if( reference != null )
        groupToken = validationContext.Document.ObjectFinder.GetIndirectObject( reference.Data )?.Data;

      // The group has to be a stream, because its transparency-group dictionary and color space
      // are read from the stream dictionary.
      StreamToken groupStreamToken = groupToken as StreamToken;
      if( groupStreamToken == null )
      {
        validationContext.AddError( "PDF/A output found invalid soft mask group in external graphics state '" + source + "'." );
        return PdfAColorFamily.None;
      }
      else if( !groupStreamToken.StreamDictionary.ContainsKey( NameToken.Group ) )
      {
        validationContext.AddError( "PDF/A output found soft mask group without a transparency group dictionary in external graphics state '" + source + "'." );
        return PdfAColorFamily.None;
      }

      // The group's transparency check supplies the returned color family; the component count is
      // read separately so the backdrop color can be sized against it.
      PdfAColorFamily colorFamily = ValidateStreamAllowedTransparency( resourceContext, groupStreamToken, "soft mask group in external graphics state '" + source + "'", validationContext );
      int groupColorComponentCount = GetTransparencyGroupColorComponentCount( resourceContext, groupStreamToken, source, validationContext );

      IToken backdropColorToken;
      // BC is optional; when present it needs one number per group color component. For a group
      // without CS the count is 1, so [0.5] passes and [0 0 0] is an error.
      if( dictionary.TryGetValue( NameToken.BackdropColor, out backdropColorToken ) )
      {
        ArrayToken backdropColorArray = backdropColorToken as ArrayToken;
        if( backdropColorArray == null || !ContainsOnlyNumbers( backdropColorArray ) || backdropColorArray.Length != groupColorComponentCount )
          validationContext.AddError( "PDF/A output found invalid soft mask backdrop color in external graphics state '" + source + "'." );
      }

      ValidateSoftMaskTransferFunction( dictionary, source, validationContext );

      return colorFamily;
    }

    /// <summary>
    /// An absent transfer function or the name Identity passes; anything else, after one indirect
    /// hop, must be a function with one input and one output.
    /// </summary>
    static void ValidateSoftMaskTransferFunction( IDictionary<NameToken, IToken> dictionary, string source, PdfStandardValidationContext context )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      IToken transferFunctionToken;
      if( !dictionary.TryGetValue( NameToken.TransferFunction, out transferFunctionToken ) )
        return;

      NameToken transferFunctionName = transferFunctionToken as NameToken;
      if( transferFunctionName != null && transferFunctionName.Data == "Identity" )
        return;

      IndirectObjectReferenceToken reference = transferFunctionToken as IndirectObjectReferenceToken;
      if( reference != null )
        transferFunctionToken = context.Document.ObjectFinder.GetIndirectObject( reference.Data )?.Data;

      ValidateFunctionShape( transferFunctionToken, 1, 1, source, context );
    }

    /// <summary>
    /// Accepts a function given as a dictionary or a stream; any other token, including null from
    /// an unresolved reference, is a single error. Domain and Range need two numbers per input and
    /// per output, so with counts of 1 and 1 each must hold exactly 2 numbers, such as [0 1].
    /// Domain and Range errors do not stop the type check.
    /// </summary>
    static void ValidateFunctionShape( IToken functionToken, int expectedInputCount, int expectedOutputCount, string source, PdfStandardValidationContext context )
    {
      Dictionary<NameToken, IToken> functionDictionary = null;

      DictionaryToken dictionaryToken = functionToken as DictionaryToken;
      if( dictionaryToken != null )
      {
        functionDictionary = dictionaryToken.Data;
      }
      else
      {
        StreamToken streamToken = functionToken as StreamToken;
        if( streamToken != null )
          functionDictionary = streamToken.StreamDictionary;
      }

      if( functionDictionary == null )
      {
        context.AddError( "PDF/A output found invalid function in " + source + "." );
        return;
      }

      IToken domainToken;
      ArrayToken domainArray;
      if( !functionDictionary.TryGetValue( NameToken.Domain, out domainToken )
        || ( ( domainArray = domainToken as ArrayToken ) == null || domainArray.Length != expectedInputCount * 2 || !ContainsOnlyNumbers( domainArray ) ) )
      {
        context.AddError( "PDF/A output found invalid function domain in " + source + "." );
      }

      IToken rangeToken;
      ArrayToken rangeArray;
      if( !functionDictionary.TryGetValue( NameToken.Range, out rangeToken )
        || ( ( rangeArray = rangeToken as ArrayToken ) == null || rangeArray.Length != expectedOutputCount * 2 || !ContainsOnlyNumbers( rangeArray ) ) )
      {
        context.AddError( "PDF/A output found invalid function range in " + source + "." );
      }

      IToken functionTypeToken;
      NumberToken functionTypeNumber;
      // FunctionType must be a whole number: 2.5 is recorded as an invalid type and ends the
      // check, while 5 passes this test and is then reported as unsupported.
      if( !functionDictionary.TryGetValue( NameToken.FunctionType, out functionTypeToken )
        || ( ( functionTypeNumber = functionTypeToken as NumberToken ) == null || functionTypeNumber.Data != Math.Truncate( functionTypeNumber.Data ) ) )
      {
        context.AddError( "PDF/A output found invalid function type in " + source + "." );
        return;
      }

      // Types 0 through 4 are accepted; any other whole number is recorded as unsupported.
      int functionType = (int)functionTypeNumber.Data;
      if( functionType < 0 || functionType > 4 )
        context.AddError( "PDF/A output found unsupported function type in " + source + "." );
    }

    /// <summary>
    /// An empty array counts as all numbers and returns true; callers that need a particular size
    /// check the length themselves.
    /// </summary>
    static bool ContainsOnlyNumbers( ArrayToken arrayToken )
    {
      if( arrayToken == null )
        throw new ArgumentNullException( "arrayToken" );

      foreach( IToken token in arrayToken.Data )
      {
        if( !( token is NumberToken ) )
          return false;
      }

      return true;
    }

    /// <summary>
    /// BM may be a single known name or a non-empty array of names. In an array every item must be
    /// a known name; the first bad item records one error and stops. A single unknown name, an
    /// empty array or any other token type reaches the error at the end.
    /// </summary>
    static void ValidateBlendMode( IDictionary<NameToken, IToken> entries, string source, PdfStandardValidationContext context )
    {
      if( entries == null )
        throw new ArgumentNullException( "entries" );

      IToken blendModeToken;
      if( !entries.TryGetValue( NameToken.BlendMode, out blendModeToken ) )
        return;

      NameToken blendMode = blendModeToken as NameToken;
      if( blendMode != null && IsValidBlendMode( blendMode.Data ) )
        return;

      ArrayToken blendModeArray = blendModeToken as ArrayToken;
      if( blendModeArray != null && blendModeArray.Length > 0 )
      {
        foreach( IToken itemToken in blendModeArray.Data )
        {
          NameToken itemName = itemToken as NameToken;
          if( itemName == null || !IsValidBlendMode( itemName.Data ) )
          {
            context.AddError( "PDF/A output found invalid blend mode in external graphics state '" + source + "'." );
            return;
          }
        }
        return;
      }

      context.AddError( "PDF/A output found invalid blend mode in external graphics state '" + source + "'." );
    }

    /// <summary>
    /// Comparison is exact and case-sensitive, so normal or NORMAL is rejected.
    /// </summary>
    static bool IsValidBlendMode( string name )
    {
      switch( name )
      {
        case "Normal":
        case "Screen":
        case "Darken":
        case "Compatible":
        case "ColorDodge":
        case "Difference":
        case "Saturation":
        case "Luminosity":
        case "Multiply":
        case "Overlay":
        case "Lighten":
        case "ColorBurn":
        case "HardLight":
        case "SoftLight":
        case "Exclusion":
        case "Hue":
        case "Color":
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Returns a direct dictionary, or the object one indirect reference points at if that is a
    /// dictionary; null for any other token or for a reference that does not resolve.
    /// </summary>
    static DictionaryToken ResolveDictionaryToken( PdfDocument document, IToken token )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
        return dictionaryToken;

      IndirectObjectReferenceToken reference = token as IndirectObjectReferenceToken;
      if( reference != null )
        return document.ObjectFinder.GetIndirectObject( reference.Data )?.Data as DictionaryToken;

      return null;
    }

    /// <summary>
    /// Falls back to 1 component at each missing step: no Group, a group that does not resolve to a
    /// dictionary, or no CS. Otherwise the count comes from the color-space validator for the
    /// group's CS.
    /// </summary>
    static int GetTransparencyGroupColorComponentCount( IndirectObjectReference resourceContext, StreamToken groupStreamToken, string source, PdfStandardValidationContext validationContext )
    {
      if( groupStreamToken == null )
        throw new ArgumentNullException( "groupStreamToken" );

      IToken groupToken;
      if( !groupStreamToken.StreamDictionary.TryGetValue( NameToken.Group, out groupToken ) )
        return 1;

      DictionaryToken groupDictionary = ResolveDictionaryToken( validationContext.Document, groupToken );
      if( groupDictionary == null )
        return 1;

      IToken colorSpaceToken;
      if( !groupDictionary.Data.TryGetValue( NameToken.CS, out colorSpaceToken ) )
        return 1;

      return PdfAColorSpaceValidator.GetColorComponentCount(
        resourceContext,
        colorSpaceToken,
        "soft mask group color space in " + source,
        validationContext,
        false );
    }

    /// <summary>
    /// Image XObjects and soft masks are looked up by the full key names only.
    /// </summary>
    static void ValidateImageRenderingRules( ImageObjectDictionary imageDictionary, string source, PdfStandardValidationContext context )
    {
      ValidateImageRenderingRules( imageDictionary.Entries, source, context, false );
    }

    /// <summary>
    /// With NormalizeRendering set nothing is checked. Interpolate, when present, must be the
    /// boolean false; true or a non-boolean value is an error. An Intent entry must be one of the
    /// four rendering intent names.
    /// </summary>
    static void ValidateImageRenderingRules( Dictionary<NameToken, IToken> dictionary, string source, PdfStandardValidationContext context, bool normalizeInlineImageNames )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      if( context.SaveOptions.PdfWriteCleanupOptions.NormalizeRendering )
        return;

      IToken interpolateToken;
      if( TryGetImageRenderingRuleToken( dictionary, NameToken.Interpolate, NameToken.InlineImageInterpolate, normalizeInlineImageNames, out interpolateToken ) )
      {
        BooleanToken interpolateBoolean = interpolateToken as BooleanToken;
        if( interpolateBoolean == null || interpolateBoolean.Data )
          context.AddError( "PDF/A image interpolation must be false in " + source + "." );
      }

      IToken renderingIntentToken;
      // The rendering intent is looked up by its full key only, even for inline images.
      if( dictionary.TryGetValue( NameToken.RenderingIntent, out renderingIntentToken ) )
      {
        NameToken renderingIntentName = renderingIntentToken as NameToken;
        if( renderingIntentName == null || !IsValidRenderingIntent( renderingIntentName ) )
          context.AddError( "PDF/A image rendering intent is invalid in " + source + "." );
      }
    }

    /// <summary>
    /// The full key is tried first; the inline abbreviation is tried only when the caller allows
    /// it, so for image XObjects only the full key is read.
    /// </summary>
    static bool TryGetImageRenderingRuleToken( Dictionary<NameToken, IToken> dictionary, NameToken name, NameToken inlineName, bool normalizeInlineImageNames, out IToken token )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      if( dictionary.TryGetValue( name, out token ) )
        return true;

      if( normalizeInlineImageNames && dictionary.TryGetValue( inlineName, out token ) )
        return true;

      token = null;
      return false;
    }

    /// <summary>
    /// Exact, case-sensitive match against the four intents; any other name is rejected.
    /// </summary>
    static bool IsValidRenderingIntent( NameToken intentName )
    {
      return intentName.Data == "AbsoluteColorimetric"
        || intentName.Data == "RelativeColorimetric"
        || intentName.Data == "Saturation"
        || intentName.Data == "Perceptual";
    }
  }
}
