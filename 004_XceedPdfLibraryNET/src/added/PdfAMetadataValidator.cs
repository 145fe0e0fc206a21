/*
 * PDF/A metadata rule. The XMP metadata stream is written from the document information, so each
 * information string must hold only characters that XML 1.0 allows; a string with, for example, a
 * U+0001 control character adds one error naming the entry.
 */
using System;
using System.Xml;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfAMetadataValidator
  {
    internal static void Validate( PdfStandardValidationContext context )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      DocumentInformations infos = context.Document.Informations;
      if( infos == null )
        return;

      ValidateText( context, "Title", infos.Title );
      ValidateText( context, "Author", infos.Author );
      ValidateText( context, "Subject", infos.Subject );
      ValidateText( context, "Keywords", infos.Keywords );
      ValidateText( context, "Creator", infos.Creator );
      ValidateText( context, "Producer", infos.Producer );
    }

    private static void ValidateText( PdfStandardValidationContext context, string entryName, string value )
    {
      if( string.IsNullOrEmpty( value ) )
        return;

      for( int i = 0; i < value.Length; i++ )
      {
        char c = value[ i ];
        if( char.IsHighSurrogate( c ) && ( i + 1 < value.Length ) && XmlConvert.IsXmlSurrogatePair( value[ i + 1 ], c ) )
        {
          i++;
          continue;
        }

        if( !XmlConvert.IsXmlChar( c ) )
        {
          context.AddError( string.Format( "PDF/A metadata cannot hold the document information {0}: it contains a character not allowed in XMP.", entryName ) );
          return;
        }
      }
    }
  }
}
