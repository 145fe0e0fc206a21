/*
 * Confirms that resources named by page-content operators exist and carry usable data for PDF/A
 * output: fonts, external graphics states, XObjects with their image soft masks, inline images,
 * and the embedded output-intent profile. ValidateOperator dispatches on operator type and looks
 * each name up through the document's resource repository with the given resource context. Most
 * problems are recorded with AddError so checking continues; a missing output intent and an inline
 * image without data throw instead.
 */
using System;
using System.Reflection;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfARenderingResourceValidator
  {
    /// <summary>
    /// Only the presence of the profile as a manifest resource in the executing assembly is tested;
    /// the stream is disposed at once without being read.
    /// </summary>
    internal static void ValidateRequiredOutputIntentResources( PdfOutputIntent outputIntent, PdfStandardValidationContext context )
    {
      if( outputIntent == null )
        throw new InvalidOperationException( "PDF/A output requires an output intent profile." );

      using( System.IO.Stream outputProfileStream = Assembly.GetExecutingAssembly().GetManifestResourceStream( outputIntent.ResourceName ) )
      {
        if( outputProfileStream == null )
          context.AddError( "PDF/A output intent profile resource '" + outputIntent.ResourceName + "' was not found." );
      }
    }

    /// <summary>
    /// A null stream and a stream with null data give the same error; non-null data of length zero
    /// passes.
    /// </summary>
    internal static void ValidateStream( StreamToken streamToken, string source, PdfStandardValidationContext context )
    {
      if( streamToken == null )
      {
        context.AddError( "PDF/A output found missing stream data for " + source + "." );
        return;
      }

      if( streamToken.Data == null )
        context.AddError( "PDF/A output found missing stream data for " + source + "." );
    }

    /// <summary>
    /// The first matching operator type is handled and the method returns; other operators, and a
    /// null operator, fall through with no check.
    /// </summary>
    internal static void ValidateOperator( IndirectObjectReference resourceContext, PageContentOperator op, PdfStandardValidationContext validationContext )
    {
      TextFontAndSizeOperator textFontAndSizeOperator = op as TextFontAndSizeOperator;
      if( textFontAndSizeOperator != null )
      {
        ValidateFontResource( resourceContext, textFontAndSizeOperator, validationContext );
        return;
      }

      GraphicsStateParameterOperator graphicsStateParameterOperator = op as GraphicsStateParameterOperator;
      if( graphicsStateParameterOperator != null )
      {
        ValidateExternalGraphicsStateResource( resourceContext, graphicsStateParameterOperator, validationContext );
        return;
      }

      DrawObjectOperator drawObjectOperator = op as DrawObjectOperator;
      if( drawObjectOperator != null )
      {
        ValidateXObjectResource( resourceContext, drawObjectOperator, validationContext );
        return;
      }

      InlineImageOperator inlineImageOperator = op as InlineImageOperator;
      if( inlineImageOperator != null )
        ValidateInlineImage( inlineImageOperator, validationContext );
    }

    /// <summary>
    /// The resolved font is not inspected; only a failed lookup by font name is reported.
    /// </summary>
    static void ValidateFontResource( IndirectObjectReference resourceContext, TextFontAndSizeOperator op, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      Font font;
      if( !validationContext.Document.ResourceRepository.TryGetFont( op.FontObjectName, resourceContext, out font ) )
        validationContext.AddError( "PDF/A output found missing font resource '" + op.FontObjectName + "'." );
    }

    static void ValidateExternalGraphicsStateResource( IndirectObjectReference resourceContext, GraphicsStateParameterOperator op, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      ExternalGraphicsState externalGraphicsState;
      if( !validationContext.Document.ResourceRepository.TryGetExternalGraphicsState( op.Name, resourceContext, out externalGraphicsState ) )
        validationContext.AddError( "PDF/A output found missing external graphics state resource '" + op.Name + "'." );
    }

    /// <summary>
    /// A missing XObject records an error and stops. A found XObject must have stream data and
    /// parse as either an image or a form; image soft masks are then checked, forms are accepted as
    /// they are, and anything else is reported as unsupported.
    /// </summary>
    static void ValidateXObjectResource( IndirectObjectReference resourceContext, DrawObjectOperator op, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      XObject xObject;
      if( !validationContext.Document.ResourceRepository.TryGetXObject( op.DrawObjectName, resourceContext, out xObject ) )
      {
        validationContext.AddError( "PDF/A output found missing XObject resource '" + op.DrawObjectName + "'." );
        return;
      }

      ValidateStream( xObject.StreamToken, "XObject '" + op.DrawObjectName + "'", validationContext );
      if( xObject.StreamToken == null )
        return;

      ImageObjectDictionary imageDictionary;
      if( ImageObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out imageDictionary ) )
      {
        ValidateImageSoftMask( imageDictionary, validationContext );
        return;
      }

      FormObjectDictionary formDictionary;
      if( FormObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out formDictionary ) )
        return;

      validationContext.AddError( "PDF/A output found unsupported XObject resource '" + op.DrawObjectName + "'." );
    }

    /// <summary>
    /// A mask reference that does not resolve to a stream is an error; a resolved mask then gets
    /// the same stream-data check as its image.
    /// </summary>
    static void ValidateImageSoftMask( ImageObjectDictionary imageDictionary, PdfStandardValidationContext context )
    {
      IndirectObjectReference sMaskReference = imageDictionary.SMask;
      if( sMaskReference == null )
        return;

      StreamToken maskStream = context.Document.ObjectFinder.GetIndirectObject( sMaskReference )?.Data as StreamToken;
      if( maskStream == null )
      {
        context.AddError( "PDF/A output found a missing or invalid image soft mask stream." );
        return;
      }

      ValidateStream( maskStream, "image soft mask", context );
    }

    /// <summary>
    /// Data that is null or of length 0 throws. LZW is looked for under all four pairings of the
    /// full and abbreviated filter key and filter name, since an inline image dictionary may use
    /// either form.
    /// </summary>
    static void ValidateInlineImage( InlineImageOperator op, PdfStandardValidationContext context )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      if( op.Data == null || op.Data.Length == 0 )
        throw new InvalidOperationException( "PDF/A output found an inline image without image data." );

      if( PdfACommonValidator.ContainsFilter( op.Dictionary, NameToken.Filter, NameToken.LZWDecode )
        || PdfACommonValidator.ContainsFilter( op.Dictionary, NameToken.InlineImageFilter, NameToken.LZWDecode )
        || PdfACommonValidator.ContainsFilter( op.Dictionary, NameToken.Filter, NameToken.InlineImageLZWDecode )
        || PdfACommonValidator.ContainsFilter( op.Dictionary, NameToken.InlineImageFilter, NameToken.InlineImageLZWDecode ) )
      {
        context.AddError( "PDF/A output with LZWDecode filter in inline image is not supported." );
      }
    }
  }
}
