/*
 * PDF/A font rules. CollectOperatorFontUsage follows the font selected by Tf and records, for each
 * font, the character codes that the text-showing operators use, in the validation context.
 * ValidateFonts then requires every used font, as it will be written, to carry an embedded font
 * program, and ValidateUnicodeTextMappings requires every used code to map to Unicode text.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfAFontValidator
  {
    internal static void CollectOperatorFontUsage( IndirectObjectReference resourceContext, PageContentOperator op, ref IGraphicsState graphicsState, PdfStandardValidationContext validationContext )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );
      if( validationContext == null )
        throw new ArgumentNullException( "validationContext" );

      if( op is TextFontAndSizeOperator fontOperator )
      {
        graphicsState = graphicsState.SetTextFontObjectName( fontOperator.FontObjectName ).SetTextFontSize( fontOperator.FontSize );
        return;
      }

      IEnumerable<FontCharacterCodes> characterCodes = GetShownCharacterCodes( op );
      if( characterCodes == null )
        return;

      // Text shown before any Tf has no font to record.
      string fontName = graphicsState.TextFontObjectName;
      Font font;
      if( string.IsNullOrEmpty( fontName ) || !validationContext.Document.ResourceRepository.TryGetFont( fontName, resourceContext, out font ) )
        return;

      ISet<int> usedCodes;
      if( !validationContext.UsedCharacterCodesByFont.TryGetValue( font, out usedCodes ) )
      {
        usedCodes = new HashSet<int>();
        validationContext.UsedCharacterCodesByFont.Add( font, usedCodes );
      }

      // Codes are read in chunks of the font's source code length: one byte for simple fonts, two
      // for composite fonts.
      int codeLength = Math.Max( 1, font.ToUnicodeSourceCodeByteLength );
      foreach( FontCharacterCodes codes in characterCodes )
      {
        byte[] data = codes.Data;
        if( data == null )
          continue;

        for( int i = 0; i + codeLength <= data.Length; i += codeLength )
        {
          int code = 0;
          for( int j = 0; j < codeLength; j++ )
          {
            code = ( code << 8 ) | data[ i + j ];
          }

          usedCodes.Add( code );
        }
      }
    }

    internal static void ValidateFonts( PdfStandardValidationContext context )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      foreach( Font usedFont in context.UsedCharacterCodesByFont.Keys )
      {
        Font font = context.SaveOptions.GetEffectiveFont( usedFont );
        if( ( font == null ) || ( font.FontDescriptor == null ) || !font.FontDescriptor.CanWriteEmbeddedFontFile )
        {
          context.AddError( string.Format( "PDF/A output requires embedded fonts; font '{0}' is not embedded.", ( font ?? usedFont ).Name ) );
        }
      }
    }

    internal static void ValidateUnicodeTextMappings( PdfStandardValidationContext context )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      foreach( KeyValuePair<Font, ISet<int>> pair in context.UsedCharacterCodesByFont )
      {
        Font font = context.SaveOptions.GetEffectiveFont( pair.Key ) ?? pair.Key;
        foreach( int code in pair.Value )
        {
          string unicodeText;
          if( !font.TryGetUnicode( code, out unicodeText ) || string.IsNullOrEmpty( unicodeText ) )
          {
            context.AddError( string.Format( "PDF/A output requires Unicode text; character code {0} in font '{1}' has no Unicode mapping.", code, font.Name ) );
          }
        }
      }
    }

    private static IEnumerable<FontCharacterCodes> GetShownCharacterCodes( PageContentOperator op )
    {
      if( op is ShowTextOperator showText )
        return new[] { showText.CharacterCodes };

      if( op is MoveToNextLineShowTextOperator nextLineShowText )
        return new[] { nextLineShowText.CharacterCodes };

      if( op is MoveToNextLineShowTextWithCharacterAndWordSpacingOperator spacedShowText )
        return new[] { spacedShowText.CharacterCodes };

      if( op is ShowTextWithPositioningOperator positionedShowText )
      {
        var result = new List<FontCharacterCodes>();
        foreach( TextStringObject textString in positionedShowText.TextStrings )
        {
          result.Add( textString.CharacterCodes );
        }

        return result;
      }

      return null;
    }
  }
}
