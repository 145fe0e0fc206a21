/*
 * Normalizes color use for archival output in two ways. CleanToken returns a copied token tree in
 * which stencil-mask image streams carry no color space entry. RewriteOperators lazily filters a
 * page's content operators: a fill or stroke color space that fails the checks becomes gray level
 * 0, and the color values that follow for it are dropped until another color choice. Image draws
 * are dropped when their color space or soft mask fails the checks, which resolve names through
 * the document's resource repository in the given resource context. Both entry points return their
 * input untouched unless NormalizeColorSpaces is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfAColorSpaceCleaner
  {
    /// <summary>
    /// Dictionaries and arrays are rebuilt with every element cleaned recursively, and other tokens
    /// come back as they are. A stream's data is not parsed; only its dictionary is copied and
    /// possibly edited.
    /// </summary>
    internal static IToken CleanToken( IToken token, SaveOptions saveOptions )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      if( !saveOptions.PdfWriteCleanupOptions.NormalizeColorSpaces )
        return token;

      StreamToken streamToken = token as StreamToken;
      if( streamToken != null )
      {
        // The new StreamToken is built from this copy with the same data, so removals made while
        // cleaning land in the copy.
        var streamDictionary = new Dictionary<NameToken, IToken>( streamToken.StreamDictionary );
        ImageObjectDictionary imageDictionary;
        if( ImageObjectDictionary.TryCreate( streamDictionary, out imageDictionary ) )
        {
          // Only stencil masks (ImageMask true) change here. Other image dictionaries pass through
          // unchanged; images with unsupported colors are handled when their Do operator is
          // rewritten.
          CleanImageDictionary( imageDictionary );
        }

        return new StreamToken( streamDictionary, streamToken.Data );
      }

      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
      {
        var dictionary = new Dictionary<NameToken, IToken>();
        foreach( var entry in dictionaryToken.Data )
        {
          dictionary[ entry.Key ] = PdfAColorSpaceCleaner.CleanToken( entry.Value, saveOptions );
        }

        return new DictionaryToken( dictionary );
      }

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null )
      {
        return new ArrayToken( arrayToken.Data.Select( item => PdfAColorSpaceCleaner.CleanToken( item, saveOptions ) ).ToList() );
      }

      return token;
    }

    /// <summary>
    /// When the option is off, the caller gets the very same sequence back. Otherwise the iterator
    /// is lazy: nothing is inspected, and its null check on operators does not run, until the
    /// result is enumerated.
    /// </summary>
    internal static IEnumerable<PageContentOperator> RewriteOperators( PdfDocument document, IndirectObjectReference resourceContext, IEnumerable<PageContentOperator> operators, SaveOptions saveOptions )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      if( !saveOptions.PdfWriteCleanupOptions.NormalizeColorSpaces )
        return operators;

      return RewriteOperatorsIterator( document, resourceContext, operators );
    }

    /// <summary>
    /// Judges a resolved color space by its family name. Unlike the name-based overload, this one
    /// accepts Separation, Indexed and ICCBased. DeviceN, Pattern, any other family and null are
    /// rejected.
    /// </summary>
    internal static bool IsSupportedColorSpace( ColorSpace colorSpace )
    {
      if( colorSpace == null )
        return false;

      switch( colorSpace.GetName() )
      {
      case "DeviceGray":
      case "DeviceCMYK":
      case "Separation":
      case "DeviceRGB":
      case "CalGray":
      case "Indexed":
      case "CalRGB":
      case "Lab":
      case "ICCBased":
        return true;

      default:
        return false;
      }
    }

    /// <summary>
    /// True means the image should be dropped: the XObject has no stream, or its dictionary parses
    /// as an image that fails IsSupportedImageColorSpace. A stream that does not parse as an image
    /// dictionary is kept.
    /// </summary>
    internal static bool ShouldRemoveImageXObject( PdfDocument document, IndirectObjectReference resourceContext, XObject xObject )
    {
      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      if( xObject.StreamToken == null )
        return true;

      ImageObjectDictionary imageDictionary;
      if( !ImageObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out imageDictionary ) )
        return false;

      return !IsSupportedImageColorSpace( document, resourceContext, imageDictionary );
    }

    /// <summary>
    /// Checks a name as used by a color space operator or image entry. Device, calibrated and Lab
    /// names pass, while the family names Separation, Indexed, DeviceN, Pattern and ICCBased fail
    /// by name alone. Any other name is looked up as a resource in resourceContext and judged by
    /// the object overload, and an unknown name fails. Example: /CS0 defined as an ICCBased space
    /// passes, while a bare /Pattern fails.
    /// </summary>
    private static bool IsSupportedColorSpace( PdfDocument document, IndirectObjectReference resourceContext, string colorSpaceName )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      if( string.IsNullOrEmpty( colorSpaceName ) )
        return false;

      switch( colorSpaceName )
      {
      case "DeviceGray":
      case "DeviceCMYK":
      case "DeviceRGB":
      case "CalGray":
      case "CalRGB":
      case "Lab":
        return true;

      case "Separation":
      case "Indexed":
      case "DeviceN":
      case "Pattern":
      case "ICCBased":
        return false;

      default:
        ColorSpace colorSpace;
        if( !document.ResourceRepository.TryGetColorSpace( colorSpaceName, resourceContext, out colorSpace ) )
          return false;

        return PdfAColorSpaceCleaner.IsSupportedColorSpace( colorSpace );
      }
    }

    /// <summary>
    /// A Do name that cannot be resolved in the resource context keeps its operator.
    /// </summary>
    private static bool ShouldRemoveImageXObject( PdfDocument document, IndirectObjectReference resourceContext, DrawObjectOperator op )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      XObject xObject;
      if( !document.ResourceRepository.TryGetXObject( op.DrawObjectName, resourceContext, out xObject ) )
        return false;

      return PdfAColorSpaceCleaner.ShouldRemoveImageXObject( document, resourceContext, xObject );
    }

    /// <summary>
    /// The soft mask is checked first, so a stencil mask with a failing soft mask is still
    /// rejected. A stencil mask otherwise passes whatever its color space. Any other image without
    /// a ColorSpace entry fails.
    /// </summary>
    private static bool IsSupportedImageColorSpace( PdfDocument document, IndirectObjectReference resourceContext, ImageObjectDictionary imageDictionary )
    {
      if( PdfAColorSpaceCleaner.HasUnsupportedImageSoftMask( document, resourceContext, imageDictionary ) )
        return false;

      if( imageDictionary.ImageMask )
        return true;

      IToken colorSpaceToken;
      if( !imageDictionary.Entries.TryGetValue( NameToken.ColorSpace, out colorSpaceToken ) )
        return false;

      return PdfAColorSpaceCleaner.IsSupportedColorSpaceToken( document, resourceContext, colorSpaceToken );
    }

    /// <summary>
    /// Inline images may use the abbreviated CS key and abbreviated names, so both keys are tried
    /// and names are expanded before the check. No soft mask check is made for inline images.
    /// </summary>
    private static bool IsSupportedInlineImageColorSpace( PdfDocument document, IndirectObjectReference resourceContext, InlineImageOperator inlineImage )
    {
      if( inlineImage == null )
        throw new ArgumentNullException( "inlineImage" );

      bool imageMask = ObjectDictionaryHelper.GetBooleanOrNull( inlineImage.Dictionary, NameToken.ImageMask ).GetValueOrDefault();
      if( imageMask )
        return true;

      IToken colorSpaceToken;
      if( !inlineImage.Dictionary.TryGetValue( NameToken.ColorSpace, out colorSpaceToken ) && !inlineImage.Dictionary.TryGetValue( NameToken.CS, out colorSpaceToken ) )
        return false;

      return IsSupportedColorSpaceToken( document, resourceContext, colorSpaceToken, normalizeInlineColorSpaceNames: true );
    }

    /// <summary>
    /// Accepts a name, a reference, or an array whose first element names the family. A reference
    /// is followed recursively; an object that cannot be found becomes null and fails. An array is
    /// built into a ColorSpace and judged by family, and any exception while building counts as
    /// unsupported. Any other token, including an empty array, fails.
    /// </summary>
    private static bool IsSupportedColorSpaceToken( PdfDocument document, IndirectObjectReference resourceContext, IToken token, bool normalizeInlineColorSpaceNames = false )
    {
      NameToken nameToken = token as NameToken;
      if( nameToken != null )
      {
        string colorSpaceName = NormalizeColorSpaceName( nameToken.Data, normalizeInlineColorSpaceNames );
        return PdfAColorSpaceCleaner.IsSupportedColorSpace( document, resourceContext, colorSpaceName );
      }

      IndirectObjectReferenceToken reference = token as IndirectObjectReferenceToken;
      if( reference != null )
      {
        ObjectToken referencedObject = document.ObjectFinder.GetIndirectObject( reference.Data );
        return IsSupportedColorSpaceToken( document, resourceContext, ( referencedObject == null ) ? null : referencedObject.Data, normalizeInlineColorSpaceNames );
      }

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null && arrayToken.Length > 0 )
      {
        NameToken colorSpaceFamily = arrayToken[ 0 ] as NameToken;
        if( colorSpaceFamily != null )
        {
          try
          {
            string colorSpaceName = NormalizeColorSpaceName( colorSpaceFamily.Data, normalizeInlineColorSpaceNames );
            IList<IToken> definition = arrayToken.Data;
            // The array is copied only when an abbreviation was expanded, so the caller's array is
            // never changed. Example: an inline [/I ...] array is built as [/Indexed ...] with the
            // remaining elements as they were.
            if( colorSpaceName != colorSpaceFamily.Data )
            {
              definition = arrayToken.Data.ToList();
              definition[ 0 ] = new NameToken( colorSpaceName );
            }

            return PdfAColorSpaceCleaner.IsSupportedColorSpace( ColorSpace.GetNewColorSpace( document.ObjectFinder, colorSpaceName, null, definition ) );
          }
          catch
          {
            return false;
          }
        }
      }

      return false;
    }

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

    private static void CleanImageDictionary( ImageObjectDictionary imageDictionary )
    {
      if( imageDictionary.ImageMask )
      {
        CleanImageMaskDictionary( imageDictionary.Entries );
      }
    }

    /// <summary>
    /// Both the full and the abbreviated key are removed, because inline image dictionaries may use
    /// either. Removing a key that is absent has no effect.
    /// </summary>
    private static void CleanImageMaskDictionary( IDictionary<NameToken, IToken> dictionary )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      dictionary.Remove( NameToken.ColorSpace );
      dictionary.Remove( NameToken.CS );
    }

    /// <summary>
    /// SMaskInData must be an integer from 0 to 2. Any nonzero value is rejected when an SMask
    /// entry is also present, and is otherwise accepted only when JPXDecode is among the filters.
    /// Example: SMaskInData 1 with a JPXDecode filter and no SMask passes, while 1.5 or 3 fails.
    /// </summary>
    private static bool HasUnsupportedImageSoftMask( PdfDocument document, IndirectObjectReference resourceContext, ImageObjectDictionary imageDictionary )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      IToken smaskInData;
      if( imageDictionary.Entries.TryGetValue( NameToken.Image_SMaskInData, out smaskInData ) )
      {
        int smaskInDataValue;
        if( !PdfAColorSpaceCleaner.TryGetInteger( smaskInData, out smaskInDataValue ) || smaskInDataValue < 0 || smaskInDataValue > 2 )
          return true;

        if( smaskInDataValue != 0 )
        {
          if( imageDictionary.SMask != null )
            return true;

          return !PdfACommonValidator.ContainsFilter( imageDictionary.Entries, NameToken.JPXDecode );
        }
      }

      // Without an SMask entry there is nothing more to check. Otherwise the mask must resolve to
      // an image stream whose ColorSpace is grayscale; an object that cannot be found, a
      // non-stream, a non-image or a missing ColorSpace each count as unsupported.
      IndirectObjectReference smaskReference = imageDictionary.SMask;
      if( smaskReference == null )
        return false;

      ObjectToken softMaskObject = document.ObjectFinder.GetIndirectObject( smaskReference );
      StreamToken softMaskStream = ( softMaskObject == null ) ? null : softMaskObject.Data as StreamToken;
      if( softMaskStream == null )
        return true;

      ImageObjectDictionary softMaskDictionary;
      if( !ImageObjectDictionary.TryCreate( softMaskStream.StreamDictionary, out softMaskDictionary ) )
        return true;

      IToken colorSpaceToken;
      if( !softMaskDictionary.Entries.TryGetValue( NameToken.ColorSpace, out colorSpaceToken ) )
        return true;

      return !PdfAColorSpaceCleaner.IsSupportedSoftMaskColorSpaceToken( document, resourceContext, colorSpaceToken );
    }

    /// <summary>
    /// Takes the same token shapes as IsSupportedColorSpaceToken, but only grayscale is accepted:
    /// DeviceGray, CalGray, a named resource resolving to a gray space, or an array built into one.
    /// Inline abbreviations are not expanded here.
    /// </summary>
    private static bool IsSupportedSoftMaskColorSpaceToken( PdfDocument document, IndirectObjectReference resourceContext, IToken token )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      NameToken nameToken = token as NameToken;
      if( nameToken != null )
      {
        if( nameToken.Data == "DeviceGray" || nameToken.Data == "CalGray" )
          return true;

        ColorSpace namedColorSpace;
        return document.ResourceRepository.TryGetColorSpace( nameToken.Data, resourceContext, out namedColorSpace ) && PdfAColorSpaceCleaner.IsGrayColorSpace( namedColorSpace );
      }

      IndirectObjectReferenceToken reference = token as IndirectObjectReferenceToken;
      if( reference != null )
      {
        ObjectToken referencedObject = document.ObjectFinder.GetIndirectObject( reference.Data );
        return IsSupportedSoftMaskColorSpaceToken( document, resourceContext, ( referencedObject == null ) ? null : referencedObject.Data );
      }

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null && arrayToken.Length > 0 )
      {
        NameToken colorSpaceFamily = arrayToken[ 0 ] as NameToken;
        if( colorSpaceFamily != null )
        {
          try
          {
            return PdfAColorSpaceCleaner.IsGrayColorSpace( ColorSpace.GetNewColorSpace( document.ObjectFinder, colorSpaceFamily.Data, null, arrayToken.Data ) );
          }
          catch
          {
            return false;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// An ICCBased space counts as gray only with one color component; an RGB or CMYK profile, with
    /// 3 or 4 components, does not.
    /// </summary>
    private static bool IsGrayColorSpace( ColorSpace colorSpace )
    {
      if( colorSpace == null )
        return false;

      if( colorSpace.GetName() == "DeviceGray" || colorSpace.GetName() == "CalGray" )
        return true;

      ICCBasedColorSpace iccBasedColorSpace = colorSpace as ICCBasedColorSpace;
      return iccBasedColorSpace != null && iccBasedColorSpace.ColorComponentCount == 1;
    }

    /// <summary>
    /// Accepts only a number token with no fractional part: 2.0 gives 2, while 2.5 or a non-number
    /// fails and leaves value at 0.
    /// </summary>
    private static bool TryGetInteger( IToken token, out int value )
    {
      value = 0;

      NumberToken numberToken = token as NumberToken;
      if( numberToken == null || numberToken.Data != Math.Truncate( numberToken.Data ) )
        return false;

      value = (int)numberToken.Data;
      return true;
    }

    private static IEnumerable<PageContentOperator> RewriteOperatorsIterator( PdfDocument document, IndirectObjectReference resourceContext, IEnumerable<PageContentOperator> operators )
    {
      if( operators == null )
        throw new ArgumentNullException( "operators" );

      // These stacks follow the save/restore nesting, so suppression switched on inside a saved
      // state ends when that state is restored.
      Stack<bool> fillColorSpaceCleanupStates = new Stack<bool>();
      Stack<bool> strokeColorSpaceCleanupStates = new Stack<bool>();
      bool suppressFillColorSpaceOperations = false;
      bool suppressStrokeColorSpaceOperations = false;

      foreach( PageContentOperator op in operators )
      {
        SaveGraphicStateOperator saveGraphicStateOperator = op as SaveGraphicStateOperator;
        if( saveGraphicStateOperator != null )
        {
          fillColorSpaceCleanupStates.Push( suppressFillColorSpaceOperations );
          strokeColorSpaceCleanupStates.Push( suppressStrokeColorSpaceOperations );
          yield return saveGraphicStateOperator;
          continue;
        }

        RestoreGraphicStateOperator restoreGraphicStateOperator = op as RestoreGraphicStateOperator;
        if( restoreGraphicStateOperator != null )
        {
          // A restore with nothing saved resets suppression to false instead of throwing.
          suppressFillColorSpaceOperations = fillColorSpaceCleanupStates.Count > 0 ? fillColorSpaceCleanupStates.Pop() : false;
          suppressStrokeColorSpaceOperations = strokeColorSpaceCleanupStates.Count > 0 ? strokeColorSpaceCleanupStates.Pop() : false;
          yield return restoreGraphicStateOperator;
          continue;
        }

        ColorFillColorSpace colorFillColorSpace = op as ColorFillColorSpace;
        if( colorFillColorSpace != null )
        {
          // An unsupported fill space is replaced by gray level 0, which is black. Suppression is
          // switched on, so the color values that follow, which were meant for the removed space,
          // are dropped below.
          if( !PdfAColorSpaceCleaner.IsSupportedColorSpace( document, resourceContext, colorFillColorSpace.ColorSpaceName ) )
          {
            suppressFillColorSpaceOperations = true;
            yield return new ColorFillGray( 0.0 );
          }
          else
          {
            // A supported space ends any earlier suppression, so later color values reach the
            // writer again.
            suppressFillColorSpaceOperations = false;
            yield return colorFillColorSpace;
          }

          continue;
        }

        ColorStrokeColorSpace colorStrokeColorSpace = op as ColorStrokeColorSpace;
        if( colorStrokeColorSpace != null )
        {
          if( !PdfAColorSpaceCleaner.IsSupportedColorSpace( document, resourceContext, colorStrokeColorSpace.ColorSpaceName ) )
          {
            suppressStrokeColorSpaceOperations = true;
            yield return new ColorStrokeGray( 0.0 );
          }
          else
          {
            suppressStrokeColorSpaceOperations = false;
            yield return colorStrokeColorSpace;
          }

          continue;
        }

        // While suppressed, color-value operators for that side are dropped entirely.
        if( ( suppressFillColorSpaceOperations && ( op is ColorFillFromColorSpace || op is ColorFillFromColorSpaceComplex ) ) ||
            ( suppressStrokeColorSpaceOperations && ( op is ColorStrokeFromColorSpace || op is ColorStrokeFromColorSpaceComplex ) ) )
        {
          continue;
        }

        // Gray, RGB and CMYK color operators choose their own device space, so they end
        // suppression. The operator itself still falls through and is yielded at the end of the
        // loop.
        if( op is ColorFillGray || op is ColorFillRGB || op is ColorFillCMYK )
        {
          suppressFillColorSpaceOperations = false;
        }

        if( op is ColorStrokeGray || op is ColorStrokeRGB || op is ColorStrokeCMYK )
        {
          suppressStrokeColorSpaceOperations = false;
        }

        // Drawing an image with unsupported colors or transparency removes the Do. Other Do
        // operators, including unresolvable names, are kept.
        DrawObjectOperator drawObjectOperator = op as DrawObjectOperator;
        if( drawObjectOperator != null )
        {
          if( PdfAColorSpaceCleaner.ShouldRemoveImageXObject( document, resourceContext, drawObjectOperator ) )
            continue;

          yield return op;
          continue;
        }

        InlineImageOperator inlineImageOperator = op as InlineImageOperator;
        if( inlineImageOperator != null )
        {
          // An inline stencil mask is kept, rebuilt from a copy of its dictionary without color
          // space keys. Any other inline image is kept only when its color space passes, and is
          // removed entirely otherwise.
          bool imageMask = ( ObjectDictionaryHelper.GetBooleanOrNull( inlineImageOperator.Dictionary, NameToken.ImageMask ) ?? ObjectDictionaryHelper.GetBooleanOrNull( inlineImageOperator.Dictionary, NameToken.InlineImageMask ) ).GetValueOrDefault();
          if( imageMask )
          {
            var imageDictionary = new Dictionary<NameToken, IToken>( inlineImageOperator.Dictionary );
            PdfAColorSpaceCleaner.CleanImageMaskDictionary( imageDictionary );
            yield return new InlineImageOperator( imageDictionary, inlineImageOperator.Data );
            continue;
          }

          if( !PdfAColorSpaceCleaner.IsSupportedInlineImageColorSpace( document, resourceContext, inlineImageOperator ) )
            continue;

          yield return inlineImageOperator;
          continue;
        }

        yield return op;
      }
    }
  }
}
