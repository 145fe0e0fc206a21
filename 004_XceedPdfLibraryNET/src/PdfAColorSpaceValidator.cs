/*
 * Classifies every color use in page content, page color space resources, images and image soft
 * masks as None, Gray, Rgb or Cmyk, and adds an error to the validation context for each color
 * definition it cannot accept. ValidateOperator takes one content operator at a time and replaces
 * the caller's graphics state by reference, so operators must arrive in stream order: a later sc,
 * SC, scn or SCN is checked against the space that an earlier cs or CS installed. Name,
 * indirect-reference and array color space tokens all pass through ValidateColorSpaceToken, which
 * follows indirect objects and Indexed base spaces recursively. CombineColorFamily merges
 * families, and GetOutputIntent turns the merged family into the output intent. Some malformed
 * input throws InvalidOperationException or ArgumentNullException instead of adding an error.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfAColorSpaceValidator
  {
    /// <summary>
    /// Only Cmyk gets the CMYK intent; Gray, Rgb and None all fall through to the sRGB intent. A
    /// document with no color use, or only gray, therefore still gets an sRGB profile.
    /// </summary>
    internal static PdfOutputIntent GetOutputIntent( PdfAColorFamily colorFamily )
    {
      if( colorFamily == PdfAColorFamily.Cmyk )
      {
        return PdfOutputIntent.CreateCmyk();
      }

      return PdfOutputIntent.CreateSRgb2014();
    }

    /// <summary>
    /// Merges a running family with a newly seen one and returns the new running value. None is
    /// checked first, so it never replaces anything: None+Rgb gives Rgb and Rgb+None gives Rgb.
    /// Gray yields to the other side, so Gray+Cmyk gives Cmyk and Cmyk+Gray gives Cmyk. Equal
    /// values pass through.
    /// </summary>
    internal static PdfAColorFamily CombineColorFamily( PdfAColorFamily current, PdfAColorFamily next, PdfStandardValidationContext context )
    {
      if( current == PdfAColorFamily.None )
      {
        return next;
      }

      if( next == PdfAColorFamily.None )
      {
        return current;
      }

      if( current == next )
      {
        return current;
      }

      if( current == PdfAColorFamily.Gray )
      {
        return next;
      }

      if( next == PdfAColorFamily.Gray )
      {
        return current;
      }

      // All pairs involving None, equal pairs and pairs involving Gray have already returned, so
      // only differing non-gray families reach this point. The first family stays the result, so
      // Rgb then Cmyk keeps Rgb and adds one error per conflicting call.
      context.AddError( "PDF/A output with both RGB and CMYK color spaces is not supported yet." );

      return current;
    }

    /// <summary>
    /// Returns the family that this operator paints with, or None for operators that set no color.
    /// graphicsState is replaced by the value that Apply returns, so the caller must pass the same
    /// variable back for the next operator.
    /// </summary>
    internal static PdfAColorFamily ValidateOperator( IndirectObjectReference resourceContext, PageContentOperator op, ref IGraphicsState graphicsState, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      // Save and restore only push or pop state. Skipping them would leave the fill and stroke
      // spaces out of step after a Q, and later sc or SC checks would use the wrong space.
      if( op is SaveGraphicStateOperator )
      {
        graphicsState = graphicsState.Apply( (SaveGraphicStateOperator)op );
        return PdfAColorFamily.None;
      }

      if( op is RestoreGraphicStateOperator )
      {
        graphicsState = graphicsState.Apply( (RestoreGraphicStateOperator)op );
        return PdfAColorFamily.None;
      }

      // The device color operators imply their family directly. Their operands are not checked
      // here.
      if( op is ColorFillGray )
      {
        graphicsState = graphicsState.Apply( (ColorFillGray)op );
        return PdfAColorFamily.Gray;
      }

      if( op is ColorStrokeGray )
      {
        graphicsState = graphicsState.Apply( (ColorStrokeGray)op );
        return PdfAColorFamily.Gray;
      }

      if( op is ColorFillRGB )
      {
        graphicsState = graphicsState.Apply( (ColorFillRGB)op );
        return PdfAColorFamily.Rgb;
      }

      if( op is ColorStrokeRGB )
      {
        graphicsState = graphicsState.Apply( (ColorStrokeRGB)op );
        return PdfAColorFamily.Rgb;
      }

      if( op is ColorFillCMYK )
      {
        graphicsState = graphicsState.Apply( (ColorFillCMYK)op );
        return PdfAColorFamily.Cmyk;
      }

      if( op is ColorStrokeCMYK )
      {
        graphicsState = graphicsState.Apply( (ColorStrokeCMYK)op );
        return PdfAColorFamily.Cmyk;
      }

      // Apply runs first so that the name given to cs is resolved through the page resources into
      // graphicsState.FillColorSpace. The resolved space is then validated, not the raw operand.
      if( op is ColorFillColorSpace )
      {
        graphicsState = graphicsState.Apply( (ColorFillColorSpace)op, validationContext.Document.ResourceRepository, resourceContext );
        return ValidateGraphicsStateColorSpace( resourceContext, graphicsState.FillColorSpace, "fill color space", validationContext );
      }

      if( op is ColorStrokeColorSpace )
      {
        graphicsState = graphicsState.Apply( (ColorStrokeColorSpace)op, validationContext.Document.ResourceRepository, resourceContext );
        return ValidateGraphicsStateColorSpace( resourceContext, graphicsState.StrokeColorSpace, "stroke color space", validationContext );
      }

      // The operands are checked against the fill space set by an earlier cs before Apply records
      // the new color. ValidateColorTokens throws on a wrong operand count or a non-number
      // operand, while the space check only adds errors.
      if( op is ColorFillFromColorSpace )
      {
        ColorFillFromColorSpace colorOperator = (ColorFillFromColorSpace)op;
        PdfAColorFamily colorResult = ValidateGraphicsStateColorSpace( resourceContext, graphicsState.FillColorSpace, "sc color operator", validationContext );
        ValidateColorTokens( colorOperator.Tokens, graphicsState.FillColorSpace, "sc color operator" );

        graphicsState = graphicsState.Apply( colorOperator );
        return colorResult;
      }

      if( op is ColorStrokeFromColorSpace )
      {
        ColorStrokeFromColorSpace colorOperator = (ColorStrokeFromColorSpace)op;
        PdfAColorFamily colorResult = ValidateGraphicsStateColorSpace( resourceContext, graphicsState.StrokeColorSpace, "SC color operator", validationContext );
        ValidateColorTokens( colorOperator.Tokens, graphicsState.StrokeColorSpace, "SC color operator" );

        graphicsState = graphicsState.Apply( colorOperator );
        return colorResult;
      }

      if( op is ColorFillFromColorSpaceComplex )
      {
        ColorFillFromColorSpaceComplex colorOperator = (ColorFillFromColorSpaceComplex)op;
        PdfAColorFamily colorResult = ValidateGraphicsStateColorSpace( resourceContext, graphicsState.FillColorSpace, "scn color operator", validationContext );
        ValidateColorTokens( colorOperator.Tokens, graphicsState.FillColorSpace, "scn color operator" );

        graphicsState = graphicsState.Apply( colorOperator );
        return colorResult;
      }

      if( op is ColorStrokeFromColorSpaceComplex )
      {
        ColorStrokeFromColorSpaceComplex colorOperator = (ColorStrokeFromColorSpaceComplex)op;
        PdfAColorFamily colorResult = ValidateGraphicsStateColorSpace( resourceContext, graphicsState.StrokeColorSpace, "SCN color operator", validationContext );
        ValidateColorTokens( colorOperator.Tokens, graphicsState.StrokeColorSpace, "SCN color operator" );

        graphicsState = graphicsState.Apply( colorOperator );
        return colorResult;
      }

      // Do operators are judged by the XObject they name; see ValidateDrawnXObject.
      if( op is DrawObjectOperator )
      {
        return ValidateDrawnXObject( resourceContext, (DrawObjectOperator)op, validationContext );
      }

      if( op is InlineImageOperator )
      {
        return ValidateInlineImageColorSpace( resourceContext, (InlineImageOperator)op, validationContext );
      }

      return PdfAColorFamily.None;
    }

    /// <summary>
    /// Visits every color space resource of every page in the order the repository yields them and
    /// folds their families with CombineColorFamily. No pages, or pages without color space
    /// resources, give None.
    /// </summary>
    internal static PdfAColorFamily ValidateColorSpaceResources( IEnumerable<Page> pages, PdfStandardValidationContext context )
    {
      if( pages == null )
        throw new ArgumentNullException( "pages" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      PdfAColorFamily colorFamily = PdfAColorFamily.None;

      foreach( Page page in pages )
      {
        var colorSpaces = context.Document.ResourceRepository.GetColorSpaces( page.ObjectReference );
        foreach( KeyValuePair<ResourceKey, ColorSpace> colorSpace in colorSpaces )
        {
          // When the NormalizeColorSpaces cleanup option is on, a space that PdfAColorSpaceCleaner
          // does not support is skipped quietly: it adds no error and does not affect the family.
          if( context.SaveOptions.PdfWriteCleanupOptions.NormalizeColorSpaces &&
            !PdfAColorSpaceCleaner.IsSupportedColorSpace( colorSpace.Value ) )
            continue;

          // The source text names the resource key so that errors point to the offending entry,
          // for example "color space resource 'CS0'".
          PdfAColorFamily resourceColorFamily = ValidateColorSpaceResource( page.ObjectReference, colorSpace.Value, "color space resource '" + colorSpace.Key.Name + "'", context );
          colorFamily = CombineColorFamily( colorFamily, resourceColorFamily, context );
        }
      }

      return colorFamily;
    }

    /// <summary>
    /// Returns how many color operands the space expects, or 0 after adding an error when the space
    /// cannot be resolved. With normalizeInlineColorSpaceNames true, the inline abbreviation RGB
    /// becomes DeviceRGB and gives 3; Lab also gives 3.
    /// </summary>
    internal static int GetColorComponentCount( IndirectObjectReference resourceContext, IToken colorSpaceToken, string source, PdfStandardValidationContext validationContext, bool normalizeInlineColorSpaceNames = false )
    {
      if( colorSpaceToken is NameToken )
      {
        string colorSpaceName = NormalizeColorSpaceName( ((NameToken)colorSpaceToken).Data, normalizeInlineColorSpaceNames );
        switch( colorSpaceName )
        {
          case "DeviceGray":
          case "CalGray":
            return 1;
          case "DeviceRGB":
          case "CalRGB":
          case "Lab":
            return 3;
          case "DeviceCMYK":
            return 4;
          default:
            ColorSpace colorSpaceResource;
            // Any other name is looked up as a named resource of resourceContext, and the operand
            // count comes from the ColorSpace built for it.
            if( validationContext.Document.ResourceRepository.TryGetColorSpace( colorSpaceName, resourceContext, out colorSpaceResource ) )
            {
              return ColorSpace.GetExpectedColorOperandCount( colorSpaceResource );
            }

            validationContext.AddError( "PDF/A output found unknown color space resource '" + colorSpaceName + "' in " + source + "." );
            return 0;
        }
      }

      if( colorSpaceToken is IndirectObjectReferenceToken )
      {
        ObjectToken indirectObject = validationContext.Document.ObjectFinder.GetIndirectObject( ( (IndirectObjectReferenceToken)colorSpaceToken ).Data );
        // A reference to a missing object passes null. No type test matches null, so the call ends
        // at the invalid-color-space error and returns 0.
        return GetColorComponentCount( resourceContext, indirectObject?.Data, source, validationContext, normalizeInlineColorSpaceNames );
      }

      if( colorSpaceToken is ArrayToken )
      {
        ArrayToken colorSpaceArray = (ArrayToken)colorSpaceToken;
        // Only arrays headed by a name are built into a ColorSpace. Empty arrays, and arrays whose
        // first element is not a name, fall through to the error below.
        if( colorSpaceArray.Length > 0 && colorSpaceArray[0] is NameToken )
        {
          return ColorSpace.GetExpectedColorOperandCount( ColorSpace.GetNewColorSpace( validationContext.Document.ObjectFinder, ( (NameToken)colorSpaceArray[0] ).Data, null, colorSpaceArray.Data ) );
        }
      }

      validationContext.AddError( "PDF/A output found invalid color space in " + source + "." );
      return 0;
    }

    /// <summary>
    /// Returns the family of a color space written as a name, an indirect reference or an array.
    /// Names are first expanded from inline abbreviations when normalizeInlineColorSpaceNames is
    /// set, which only the inline-image path does.
    /// </summary>
    internal static PdfAColorFamily ValidateColorSpaceToken( IndirectObjectReference resourceContext, IToken colorSpaceToken, string source, PdfStandardValidationContext validationContext, bool normalizeInlineColorSpaceNames = false )
    {
      if( colorSpaceToken is NameToken )
      {
        string colorSpaceName = NormalizeColorSpaceName( ( (NameToken)colorSpaceToken ).Data, normalizeInlineColorSpaceNames );
        return ValidateColorSpaceReference( resourceContext, colorSpaceName, validationContext );
      }

      if( colorSpaceToken is IndirectObjectReferenceToken )
      {
        ObjectToken indirectObject = validationContext.Document.ObjectFinder.GetIndirectObject( ( (IndirectObjectReferenceToken)colorSpaceToken ).Data );
        // A dangling reference yields null, which fails every type test below and ends at the
        // invalid-token error with None.
        return ValidateColorSpaceToken( resourceContext, indirectObject?.Data, source, validationContext, normalizeInlineColorSpaceNames );
      }

      if( colorSpaceToken is ArrayToken )
      {
        ArrayToken colorSpaceArray = (ArrayToken)colorSpaceToken;
        // An Indexed, ICCBased or other array form needs its family name first. Anything else
        // cannot be classified, so None is returned after the error.
        if( colorSpaceArray.Length == 0 || !(colorSpaceArray[0] is NameToken) )
        {
          validationContext.AddError( "PDF/A output with invalid color space array in " + source + " is not supported." );
          return PdfAColorFamily.None;
        }

        string colorSpaceName = NormalizeColorSpaceName( ( (NameToken)colorSpaceArray[0] ).Data, normalizeInlineColorSpaceNames );
        switch( colorSpaceName )
        {
          case "ICCBased":
          case "CalRGB":
          case "CalGray":
          case "Separation":
            // These heads need the array's parameters, so a ColorSpace is built from the whole
            // array. ICCBased is then judged by its component count and Separation by its
            // alternate space.
            return ValidateColorSpace( ColorSpace.GetNewColorSpace( validationContext.Document.ObjectFinder, ( (NameToken)colorSpaceArray[0] ).Data, null, colorSpaceArray.Data ), validationContext );
          case "Indexed":
            return ValidateIndexedColorSpaceToken( resourceContext, colorSpaceArray, source, validationContext, normalizeInlineColorSpaceNames );
          default:
            // Other heads are judged by name alone. [/DeviceN ...] or [/Pattern ...] gets a
            // not-supported-yet error, while [/Lab ...] returns None without an error.
            return ValidateColorSpaceReference( resourceContext, colorSpaceName, validationContext );
        }
      }

      validationContext.AddError( "PDF/A output with invalid color space token in " + source + " is not supported." );
      return PdfAColorFamily.None;
    }

    /// <summary>
    /// ICCBased spaces are classified by component count: 1 gives Gray, 3 gives Rgb and 4 gives
    /// Cmyk. Any other count adds an error and returns None. Separation is delegated to its
    /// alternate space, and all other spaces are classified by their name.
    /// </summary>
    private static PdfAColorFamily ValidateColorSpace( ColorSpace colorSpace, PdfStandardValidationContext context )
    {
      if( colorSpace is ICCBasedColorSpace )
      {
        switch( ((ICCBasedColorSpace)colorSpace).ColorComponentCount )
        {
          case 1:
            return PdfAColorFamily.Gray;
          case 3:
            return PdfAColorFamily.Rgb;
          case 4:
            return PdfAColorFamily.Cmyk;
          default:
            context.AddError( "PDF/A output with unsupported ICCBased color space is not supported." );
            return PdfAColorFamily.None;
        }
      }

      if( colorSpace is SeparationColorSpace )
      {
        return ValidateSeparationColorSpace( (SeparationColorSpace)colorSpace, context );
      }

      return ValidateColorSpaceName( colorSpace.GetName(), context );
    }

    /// <summary>
    /// Lab returns None with no error, so it neither blocks output nor influences which output
    /// intent is chosen. ICCBased and Indexed are rejected as bare names because their parameters
    /// are missing.
    /// </summary>
    private static PdfAColorFamily ValidateColorSpaceName( string colorSpaceName, PdfStandardValidationContext context )
    {
      switch( colorSpaceName )
      {
        case "DeviceRGB":
          return PdfAColorFamily.Rgb;
        case "DeviceGray":
          return PdfAColorFamily.Gray;
        case "DeviceCMYK":
          return PdfAColorFamily.Cmyk;
        case "CalRGB":
          return PdfAColorFamily.Rgb;
        case "CalGray":
          return PdfAColorFamily.Gray;
        case "ICCBased":
          context.AddError( "PDF/A output with a direct ICCBased color space name is not supported." );
          break;
        case "Indexed":
          context.AddError( "PDF/A output with a direct Indexed color space name is not supported. The Indexed color space must be defined as an array or resource." );
          break;
        case "Lab":
          return PdfAColorFamily.None;
        case "Separation":
        case "DeviceN":
        case "Pattern":
          context.AddError( "PDF/A output with " + colorSpaceName + " color space is not supported yet." );
          break;
        default:
          context.AddError( "PDF/A output with " + colorSpaceName + " color space is not supported." );
          break;
      }

      return PdfAColorFamily.None;
    }

    /// <summary>
    /// An empty name throws rather than adding an error. Standard family names are classified by
    /// name. Any other name is looked up as a resource of resourceContext, and unknown names add an
    /// error and return None.
    /// </summary>
    private static PdfAColorFamily ValidateColorSpaceReference( IndirectObjectReference resourceContext, string colorSpaceName, PdfStandardValidationContext validationContext )
    {
      if( string.IsNullOrEmpty( colorSpaceName ) )
        throw new InvalidOperationException( "PDF/A output found an empty color space name." );

      switch( colorSpaceName )
      {
        case "DeviceRGB":
        case "DeviceGray":
        case "DeviceCMYK":
        case "Separation":
        case "CalRGB":
        case "CalGray":
        case "DeviceN":
        case "Pattern":
        case "Indexed":
        case "Lab":
          return ValidateColorSpaceName( colorSpaceName, validationContext );
        case "ICCBased":
          // This gives a more specific message than the generic ICCBased case in
          // ValidateColorSpaceName, which is never reached from here for that name.
          validationContext.AddError( "PDF/A output with a direct ICCBased color space name is not supported. The ICCBased color space must be declared as a page resource." );
          return PdfAColorFamily.None;
      }

      ColorSpace colorSpace;
      if( validationContext.Document.ResourceRepository.TryGetColorSpace( colorSpaceName, resourceContext, out colorSpace ) )
      {
        // An Indexed resource is checked through its base, hival and lookup tokens, so it takes
        // the family of its base. For example, an Indexed space over DeviceRGB yields Rgb.
        if( colorSpace is IndexedColorSpace )
        {
          IndexedColorSpace indexedColorSpace = (IndexedColorSpace)colorSpace;
          return ValidateIndexedColorSpace( resourceContext, indexedColorSpace.BaseDataToken, indexedColorSpace.HivalDataToken, indexedColorSpace.LookupDataToken, "Indexed color space resource", validationContext );
        }

        return ValidateColorSpace( colorSpace, validationContext );
      }

      validationContext.AddError( "PDF/A output found unknown color space resource '" + colorSpaceName + "'." );
      return PdfAColorFamily.None;
    }

    /// <summary>
    /// The hival and lookup checks only add errors and do not stop the base-space check, so one
    /// malformed Indexed space can add several errors and still report its base family.
    /// </summary>
    private static PdfAColorFamily ValidateIndexedColorSpace( IndirectObjectReference resourceContext, IToken baseColorSpaceToken, NumberToken hivalToken, IToken lookupToken, string source, PdfStandardValidationContext validationContext, bool normalizeInlineColorSpaceNames = false )
    {
      ValidateIndexedHival( hivalToken, source, validationContext );
      ValidateIndexedLookup( lookupToken, source, validationContext );

      return ValidateColorSpaceToken( resourceContext, baseColorSpaceToken, "Indexed base color space", validationContext, normalizeInlineColorSpaceNames );
    }

    private static void ValidateIndexedHival( NumberToken hivalToken, string source, PdfStandardValidationContext context )
    {
      if( hivalToken == null )
        throw new ArgumentNullException( "hivalToken" );

      // hival must be a whole number from 0 to 255. For example, 255 passes, while 256, -1 and
      // 12.5 each add an error.
      if( hivalToken.Data < 0 || hivalToken.Data > 255 || hivalToken.Data != System.Math.Truncate( hivalToken.Data ) )
      {
        context.AddError( "PDF/A output with Indexed color space hival outside the 0-255 range in " + source + " is not supported." );
      }
    }

    /// <summary>
    /// Accepts a string, hexadecimal string or stream lookup without checking its length against
    /// hival. Indirect references are followed, and a missing target becomes null, which adds the
    /// invalid-lookup error.
    /// </summary>
    private static void ValidateIndexedLookup( IToken lookupToken, string source, PdfStandardValidationContext context )
    {
      if( lookupToken is IndirectObjectReferenceToken )
      {
        ObjectToken indirectObject = context.Document.ObjectFinder.GetIndirectObject( ((IndirectObjectReferenceToken)lookupToken).Data );
        ValidateIndexedLookup( indirectObject?.Data, source, context );
        return;
      }

      if( lookupToken is StringToken || lookupToken is HexadecimalToken || lookupToken is StreamToken )
      {
        return;
      }

      context.AddError( "PDF/A output with invalid Indexed color space lookup in " + source + " is not supported." );
    }

    /// <summary>
    /// Expands only G, RGB, CMYK and I, and only when the flag is set. Every other name, and every
    /// name when the flag is false, is returned unchanged.
    /// </summary>
    private static string NormalizeColorSpaceName( string colorSpaceName, bool normalizeInlineColorSpaceNames )
    {
      if( !normalizeInlineColorSpaceNames )
        return colorSpaceName;

      switch( colorSpaceName )
      {
        case "G":
          return "DeviceGray";
        case "RGB":
          return "DeviceRGB";
        case "CMYK":
          return "DeviceCMYK";
        case "I":
          return "Indexed";
        default:
          return colorSpaceName;
      }
    }

    /// <summary>
    /// An Indexed array must be exactly [/Indexed base hival lookup]. Element 2 must be a number,
    /// and elements 1 and 3 are passed on unchecked for type.
    /// </summary>
    private static PdfAColorFamily ValidateIndexedColorSpaceToken( IndirectObjectReference resourceContext, ArrayToken indexedColorSpaceToken, string source, PdfStandardValidationContext validationContext, bool normalizeInlineColorSpaceNames )
    {
      if( indexedColorSpaceToken == null )
        throw new ArgumentNullException( "indexedColorSpaceToken" );

      if( indexedColorSpaceToken.Length != 4 )
      {
        validationContext.AddError( "PDF/A output with invalid Indexed color space in " + source + " is not supported." );
        return PdfAColorFamily.None;
      }

      NumberToken hivalToken = indexedColorSpaceToken[2] as NumberToken;
      if( hivalToken == null )
      {
        validationContext.AddError( "PDF/A output with Indexed color space without a valid hival in " + source + " is not supported." );
        return PdfAColorFamily.None;
      }

      return ValidateIndexedColorSpace( resourceContext, indexedColorSpaceToken[1], hivalToken, indexedColorSpaceToken[3], source, validationContext, normalizeInlineColorSpaceNames );
    }

    /// <summary>
    /// Resolves the XObject named by the Do operator in resourceContext. An image is checked for
    /// color; a form XObject returns None here without inspecting its content, and any other kind
    /// adds an error.
    /// </summary>
    private static PdfAColorFamily ValidateDrawnXObject( IndirectObjectReference resourceContext, DrawObjectOperator op, PdfStandardValidationContext validationContext )
    {
      XObject xObject;
      if( !validationContext.Document.ResourceRepository.TryGetXObject( op.DrawObjectName, resourceContext, out xObject ) )
      {
        validationContext.AddError( "PDF/A output found unknown XObject resource '" + op.DrawObjectName + "'." );
        return PdfAColorFamily.None;
      }

      ImageObjectDictionary imageDictionary;
      if( ImageObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out imageDictionary ) )
      {
        return ValidateImageColorSpace( resourceContext, imageDictionary, validationContext );
      }

      FormObjectDictionary formDictionary;
      if( FormObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out formDictionary ) )
      {
        return PdfAColorFamily.None;
      }

      validationContext.AddError( "PDF/A output with XObject '" + op.DrawObjectName + "' is not supported." );
      return PdfAColorFamily.None;
    }

    /// <summary>
    /// Looks for the ColorSpace key first and the CS key second. The name is normalized so that
    /// abbreviations such as /G or /RGB map to device spaces.
    /// </summary>
    private static PdfAColorFamily ValidateInlineImageColorSpace( IndirectObjectReference resourceContext, InlineImageOperator op, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      IToken colorSpaceToken;
      if( !op.Dictionary.TryGetValue( NameToken.ColorSpace, out colorSpaceToken ) && !op.Dictionary.TryGetValue( NameToken.CS, out colorSpaceToken ) )
      {
        // Only an explicit ImageMask (or its inline abbreviation IM) true excuses a missing color
        // space. An absent or false entry adds the error.
        bool? isMask = ObjectDictionaryHelper.GetBooleanOrNull( op.Dictionary, NameToken.ImageMask ) ?? ObjectDictionaryHelper.GetBooleanOrNull( op.Dictionary, NameToken.InlineImageMask );
        if( isMask == true )
          return PdfAColorFamily.None;

        validationContext.AddError( "PDF/A output with inline images without an explicit color space is not supported yet." );
        return PdfAColorFamily.None;
      }

      return ValidateColorSpaceToken( resourceContext, colorSpaceToken, "inline image", validationContext, normalizeInlineColorSpaceNames: true );
    }

    /// <summary>
    /// Image masks carry no color space and return before any check, including the soft mask check.
    /// An image without a ColorSpace entry also returns before its soft mask is examined.
    /// </summary>
    private static PdfAColorFamily ValidateImageColorSpace( IndirectObjectReference resourceContext, ImageObjectDictionary imageDictionary, PdfStandardValidationContext validationContext )
    {
      if( imageDictionary.ImageMask )
        return PdfAColorFamily.None;

      IToken colorSpaceToken;
      if( !imageDictionary.Entries.TryGetValue( NameToken.ColorSpace, out colorSpaceToken ) )
      {
        validationContext.AddError( "PDF/A output with image XObjects without an explicit color space is not supported yet." );
        return PdfAColorFamily.None;
      }

      PdfAColorFamily colorSpaceResult = ValidateColorSpaceToken( resourceContext, colorSpaceToken, "image XObject", validationContext );
      // Soft mask problems only add errors. The returned family always comes from the image's own
      // color space.
      ValidateSoftMask( resourceContext, imageDictionary, validationContext );

      return colorSpaceResult;
    }

    /// <summary>
    /// When SMaskInData is 1 or 2, the mask lives in the JPX data, so an SMask entry as well is an
    /// error and the SMask stream is not inspected. Otherwise the SMask reference must resolve to
    /// an image stream with a gray color space.
    /// </summary>
    private static void ValidateSoftMask( IndirectObjectReference resourceContext, ImageObjectDictionary imageDictionary, PdfStandardValidationContext validationContext )
    {
      if( ValidateSMaskInData( imageDictionary, validationContext ) != 0 )
      {
        if( imageDictionary.SMask != null )
        {
          validationContext.AddError( "PDF/A output with both SMask and SMaskInData is not supported." );
        }

        return;
      }

      IndirectObjectReference softMaskReference = imageDictionary.SMask;
      if( softMaskReference == null )
        return;

      // A reference to a missing object, or to an object that is not a stream, leaves
      // softMaskToken null and adds the invalid-soft-mask error.
      ObjectToken softMaskObject = validationContext.Document.ObjectFinder.GetIndirectObject( softMaskReference );
      StreamToken softMaskToken = softMaskObject?.Data as StreamToken;
      if( softMaskToken == null )
      {
        validationContext.AddError( "PDF/A output with an invalid image soft mask is not supported." );
        return;
      }

      ImageObjectDictionary softMaskDictionary;
      if( !ImageObjectDictionary.TryCreate( softMaskToken.StreamDictionary, out softMaskDictionary ) )
      {
        validationContext.AddError( "PDF/A output with a soft mask that is not an image is not supported." );
        return;
      }

      IToken colorSpaceToken;
      if( !softMaskDictionary.Entries.TryGetValue( NameToken.ColorSpace, out colorSpaceToken ) )
      {
        validationContext.AddError( "PDF/A output with an image soft mask without an explicit color space is not supported yet." );
        return;
      }

      ValidateSoftMaskColorSpaceToken( resourceContext, colorSpaceToken, validationContext );
    }

    /// <summary>
    /// Returns 0, 1 or 2. Every invalid case adds an error and returns 0, which makes
    /// ValidateSoftMask go on to check a separate SMask. For example, 1.5 and 3 are invalid values,
    /// and 1 without a JPXDecode filter is rejected.
    /// </summary>
    private static int ValidateSMaskInData( ImageObjectDictionary imageDictionary, PdfStandardValidationContext context )
    {
      IToken smaskInDataToken;
      if( !imageDictionary.Entries.TryGetValue( NameToken.Image_SMaskInData, out smaskInDataToken ) )
        return 0;

      NumberToken smaskInDataNumber = smaskInDataToken as NumberToken;
      // The comparison with Truncate rejects fractional values before the cast below can drop the
      // fraction.
      if( smaskInDataNumber == null || smaskInDataNumber.Data != System.Math.Truncate( smaskInDataNumber.Data ) )
      {
        context.AddError( "PDF/A output found invalid SMaskInData value." );
        return 0;
      }

      int smaskInData = (int)smaskInDataNumber.Data;
      if( smaskInData < 0 || smaskInData > 2 )
      {
        context.AddError( "PDF/A output found invalid SMaskInData value." );
        return 0;
      }

      if( smaskInData == 0 )
        return 0;

      if( !PdfACommonValidator.ContainsFilter( imageDictionary.Entries, NameToken.JPXDecode ) )
      {
        context.AddError( "PDF/A output with SMaskInData requires JPXDecode image data." );
        return 0;
      }

      return smaskInData;
    }

    /// <summary>
    /// Accepts only gray soft masks: the names DeviceGray and CalGray, a named resource that is a
    /// one-component ICCBased space or is named DeviceGray or CalGray, or an array that builds a
    /// CalGray space or a one-component ICCBased space. Names are not normalized here, so /G is
    /// looked up as a resource.
    /// </summary>
    private static void ValidateSoftMaskColorSpaceToken( IndirectObjectReference resourceContext, IToken colorSpaceToken, PdfStandardValidationContext validationContext )
    {
      NameToken colorSpaceName = colorSpaceToken as NameToken;
      if( colorSpaceName != null )
      {
        if( colorSpaceName.Data == "DeviceGray" || colorSpaceName.Data == "CalGray" )
          return;

        ColorSpace colorSpaceResource;
        if( validationContext.Document.ResourceRepository.TryGetColorSpace( colorSpaceName.Data, resourceContext, out colorSpaceResource ) )
        {
          ICCBasedColorSpace iccColorSpace = colorSpaceResource as ICCBasedColorSpace;
          if( iccColorSpace != null && iccColorSpace.ColorComponentCount == 1 )
            return;

          if( colorSpaceResource.GetName() == "DeviceGray" || colorSpaceResource.GetName() == "CalGray" )
            return;
        }

        validationContext.AddError( "PDF/A output with a non-gray image soft mask is not supported." );
        return;
      }

      IndirectObjectReferenceToken indirectColorSpace = colorSpaceToken as IndirectObjectReferenceToken;
      if( indirectColorSpace != null )
      {
        ObjectToken indirectObject = validationContext.Document.ObjectFinder.GetIndirectObject( indirectColorSpace.Data );
        // A dangling reference passes null, which matches none of the branches and reaches the
        // final non-gray error.
        ValidateSoftMaskColorSpaceToken( resourceContext, indirectObject?.Data, validationContext );
        return;
      }

      ArrayToken colorSpaceArray = colorSpaceToken as ArrayToken;
      if( colorSpaceArray != null && colorSpaceArray.Length > 0 )
      {
        NameToken colorSpaceArrayName = colorSpaceArray[0] as NameToken;
        if( colorSpaceArrayName != null )
        {
          ColorSpace colorSpace = ColorSpace.GetNewColorSpace( validationContext.Document.ObjectFinder, colorSpaceArrayName.Data, null, colorSpaceArray.Data );
          if( colorSpace.GetName() == "CalGray" )
            return;

          ICCBasedColorSpace iccColorSpace = colorSpace as ICCBasedColorSpace;
          if( iccColorSpace != null && iccColorSpace.ColorComponentCount == 1 )
            return;
        }
      }

      validationContext.AddError( "PDF/A output with a non-gray image soft mask is not supported." );
    }

    /// <summary>
    /// A null current space throws instead of adding an error, so the exception reaches the caller
    /// of ValidateOperator. An Indexed space is checked through its parts and gets the family of
    /// its base.
    /// </summary>
    private static PdfAColorFamily ValidateGraphicsStateColorSpace( IndirectObjectReference resouceContext, ColorSpace colorSpace, string source, PdfStandardValidationContext validationContext )
    {
      if( colorSpace == null )
        throw new InvalidOperationException( "PDF/A output with missing color space in " + source + " is not supported." );

      if( colorSpace is IndexedColorSpace )
      {
        IndexedColorSpace indexedColorSpace = (IndexedColorSpace)colorSpace;
        return ValidateIndexedColorSpace( resouceContext, indexedColorSpace.BaseDataToken, indexedColorSpace.HivalDataToken, indexedColorSpace.LookupDataToken, source, validationContext );
      }

      return ValidateColorSpace( colorSpace, validationContext );
    }

    /// <summary>
    /// The operand count must equal what GetExpectedColorOperandCount gives for the current space,
    /// and every operand must be a NumberToken. A failure throws instead of adding an error, so an
    /// operator with a name operand, such as a pattern name given to scn, stops validation.
    /// </summary>
    private static void ValidateColorTokens( IList<IToken> tokens, ColorSpace colorSpace, string source )
    {
      if( tokens == null )
        throw new ArgumentNullException( "tokens" );

      int expectedOperandCount = ColorSpace.GetExpectedColorOperandCount( colorSpace );
      if( tokens.Count != expectedOperandCount )
      {
        throw new InvalidOperationException( "PDF/A output with invalid color operand count in " + source + " is not supported." );
      }

      foreach( IToken token in tokens )
      {
        if( !(token is NumberToken) )
        {
          throw new InvalidOperationException( "PDF/A output with invalid color operands in " + source + " is not supported." );
        }
      }
    }

    /// <summary>
    /// A missing colorant name and a missing tint transform each add an error, but checking
    /// continues. The family always comes from the alternate space.
    /// </summary>
    private static PdfAColorFamily ValidateSeparationColorSpace( SeparationColorSpace colorSpace, PdfStandardValidationContext context )
    {
      if( colorSpace == null )
        throw new ArgumentNullException( "colorSpace" );

      if( colorSpace.ColorantName == null )
      {
        context.AddError( "PDF/A output with a Separation color space without a colorant name is not valid." );
      }

      if( colorSpace.TintTransformToken == null )
      {
        context.AddError( "PDF/A output with a Separation color space without a tint transform function is not valid." );
      }

      return ValidateColorSpace( colorSpace.AlternateColorSpace, context );
    }

    /// <summary>
    /// Validates a page color space resource. It matches ValidateGraphicsStateColorSpace, except
    /// that a null space raises ArgumentNullException, and source names the resource in Indexed
    /// errors.
    /// </summary>
    private static PdfAColorFamily ValidateColorSpaceResource( IndirectObjectReference resourceContext, ColorSpace colorSpace, string source, PdfStandardValidationContext validationContext )
    {
      if( colorSpace == null )
        throw new ArgumentNullException( "colorSpace" );

      if( colorSpace is IndexedColorSpace )
      {
        IndexedColorSpace indexedColorSpace = (IndexedColorSpace)colorSpace;
        return ValidateIndexedColorSpace( resourceContext, indexedColorSpace.BaseDataToken, indexedColorSpace.HivalDataToken, indexedColorSpace.LookupDataToken, source, validationContext );
      }

      return ValidateColorSpace( colorSpace, validationContext );
    }
  }
}
