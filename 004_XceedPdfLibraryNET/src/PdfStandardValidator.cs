/*
 * Both entry points build a validation context through one shared routine. When no standard is
 * selected, the context is returned with no checks run. Otherwise the routine runs the validator
 * for the selected profile and then the metadata validator, and callers read the errors from the
 * returned context's result.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfStandardValidator
  {
    internal static PdfStandardValidationContext Validate( PdfDocument document, SaveOptions saveOptions, double? pdfVersion = null )
    {
      return ValidateCore( document, saveOptions, pdfVersion );
    }

    internal static PdfStandardValidationContext ValidateForSave( PdfDocument document, SaveOptions saveOptions )
    {
      // Save validation always uses the computed output version and marks the context as a save
      // validation.
      return ValidateCore( document, saveOptions, null, isSaveValidation: true );
    }

    private static PdfStandardValidationContext ValidateCore( PdfDocument document, SaveOptions saveOptions, double? pdfVersion = null, bool isSaveValidation = false )
    {
      // An explicit version wins; otherwise the version comes from
      // WriterHelper.GetOutputPdfVersion for this document and these options.
      var context = new PdfStandardValidationContext(
          document,
          saveOptions,
          isSaveValidation,
          pdfVersion ?? WriterHelper.GetOutputPdfVersion( document, saveOptions ) );

      if ( context.SaveOptions.Standards == null )
        return context;

      switch ( context.SaveOptions.Standards.Profile )
      {
        case PdfStandardProfile.PdfA_2A:
          PdfA2AValidator.Validate( context );
          break;
        case PdfStandardProfile.PdfA_2B:
          PdfA2BValidator.Validate( context );
          break;
        case PdfStandardProfile.PdfA_2U:
          PdfA2UValidator.Validate( context );
          break;
        case PdfStandardProfile.PdfA_3A:
          PdfA3AValidator.Validate( context );
          break;
        case PdfStandardProfile.PdfA_3B:
          PdfA3BValidator.Validate( context );
          break;
        case PdfStandardProfile.PdfA_3U:
          PdfA3UValidator.Validate( context );
          break;
        case PdfStandardProfile.PdfA_4:
          PdfA4Validator.Validate( context );
          break;
        case PdfStandardProfile.PdfA_4F:
          PdfA4FValidator.Validate( context );
          break;
        default:
          throw new NotSupportedException( "PDF Standards Profile is not supported." );
      }

      // Runs after each supported profile's own checks and adds its errors to the same result.
      PdfAMetadataValidator.Validate( context );

      return context;
    }
  }
}
