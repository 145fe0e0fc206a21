/*
 * Encodes raw pixel buffers as complete PNG streams made of signature, IHDR, optional PLTE and
 * tRNS, one IDAT and IEND. The WriteFrom entry points mostly pick a component count and color-type
 * flags and forward to Write. WriteFromIndexedRgba is the exception: it expands each palette index
 * to an 8-bit RGBA pixel itself. Both paths build each scanline with a leading filter byte of 0
 * and feed it to a DeflateStream over a MemoryStream that already holds a two-byte zlib header,
 * keeping a running Adler-32 over the same uncompressed bytes and appending it once the deflate
 * stream is closed. WriteChunk then frames every chunk with its length and CRC.
 */
using System;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  internal static class PngImageWriter
  {
    /// <summary>
    /// Three components per pixel with only the Color flag; data holds rows of packed RGB samples
    /// and no alpha.
    /// </summary>
    internal static void WriteFromRgb( Stream stream, byte[] rgbData, int width, int height, int bitsPerComponent )
    {
      Write( stream, rgbData, null, width, height, bitsPerComponent, 3,
        PngColorType.Color, "rgbData", null );
    }

    /// <summary>
    /// Color and alpha arrive in separate buffers; Write interleaves them per pixel, which it
    /// allows only at 8 or 16 bits.
    /// </summary>
    internal static void WriteFromRgba( Stream stream, byte[] rgbData, byte[] alphaData, int width, int height, int bitsPerComponent )
    {
      Write( stream, rgbData, alphaData, width, height, bitsPerComponent, 3,
        PngColorType.Color | PngColorType.Alpha, "rgbData", "alphaData" );
    }

    /// <summary>
    /// With no color-type flag set the image is written as grayscale, one component per pixel.
    /// </summary>
    internal static void WriteFromGray( Stream stream, byte[] grayData, int width, int height, int bitsPerComponent )
    {
      Write( stream, grayData, null, width, height, bitsPerComponent, 1,
        PngColorType.None, "grayData", null );
    }

    /// <summary>
    /// The Alpha flag alone gives gray plus alpha; each output pixel is a gray sample followed by
    /// its alpha sample.
    /// </summary>
    internal static void WriteFromGrayAlpha( Stream stream, byte[] grayData, byte[] alphaData, int width, int height, int bitsPerComponent )
    {
      Write( stream, grayData, alphaData, width, height, bitsPerComponent, 1,
        PngColorType.Alpha, "grayData", "alphaData" );
    }

    /// <summary>
    /// Palette|Color gives an indexed image whose packed indexes are copied as they are;
    /// paletteData becomes PLTE and paletteAlphaData, when not null, becomes tRNS.
    /// </summary>
    internal static void WriteFromIndexed( Stream stream, byte[] indexData, byte[] paletteData, byte[] paletteAlphaData, int width, int height, int bitsPerComponent )
    {
      Write( stream, indexData, null, width, height, bitsPerComponent, 1,
        PngColorType.Palette | PngColorType.Color, "indexData", null, paletteData, paletteAlphaData );
    }

    /// <summary>
    /// The palette is not kept in the output here: each index is looked up and written as an 8-bit
    /// RGBA pixel, with alpha taken from a separate buffer of one byte per pixel whatever
    /// bitsPerComponent is.
    /// </summary>
    internal static void WriteFromIndexedRgba( Stream stream, byte[] indexData, byte[] paletteData, byte[] alphaData, int width, int height, int bitsPerComponent )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( indexData == null )
        throw new ArgumentNullException( "indexData" );

      if( paletteData == null )
        throw new ArgumentNullException( "paletteData" );

      if( alphaData == null )
        throw new ArgumentNullException( "alphaData" );

      if( width <= 0 )
        throw new ArgumentOutOfRangeException( "width", "Width must be greater than zero." );

      if( height <= 0 )
        throw new ArgumentOutOfRangeException( "height", "Height must be greater than zero." );

      ValidatePngBitDepth( bitsPerComponent, PngColorType.Palette | PngColorType.Color );

      if( paletteData.Length == 0 || paletteData.Length % 3 != 0 )
        throw new ArgumentException( "The indexed PNG palette must contain RGB triplets.", "paletteData" );

      // Indexes are packed per row and each row is padded to a whole byte, e.g. width 5 at 2 bits
      // needs 2 bytes per row.
      int expectedIndexLength = checked( GetPackedRowLength( width, bitsPerComponent, 1 ) * height );
      if( indexData.Length != expectedIndexLength )
        throw new ArgumentException( "The indexed image data length does not match the image dimensions.", "indexData" );

      // Alpha is one unpacked byte per pixel, independent of the index bit depth.
      int expectedAlphaLength = checked( width * height );
      if( alphaData.Length != expectedAlphaLength )
        throw new ArgumentException( "The alpha data length does not match the image dimensions.", "alphaData" );

      int paletteEntryCount = paletteData.Length / 3;
      // Each expanded pixel takes four bytes, so an 8-pixel row becomes 32 bytes plus the filter
      // byte.
      int rgbaRowLength = checked( width * 4 );
      byte[] idatData;
      using( var compressed = CreateCompressedPngDataStream() )
      {
        // Adler-32 starts at A = 1, B = 0 and is updated over the uncompressed scanlines, because
        // the zlib trailer checksums the data before compression.
        int adlerA = 1;
        int adlerB = 0;
        // One buffer is reused for every row; byte 0 holds the PNG filter type.
        byte[] scanline = new byte[ rgbaRowLength + 1 ];

        // leaveOpen keeps the MemoryStream usable after the deflate stream is disposed, which is
        // when its final block is flushed; the Adler-32 trailer has to follow that block.
        using( DeflateStream deflateStream = new DeflateStream( compressed, CompressionMode.Compress, leaveOpen: true ) )
        {
          for( int y = 0; y < height; y++ )
          {
            // Filter type 0 (None): the row bytes are stored unchanged.
            scanline[ 0 ] = 0;

            for( int x = 0; x < width; x++ )
            {
              int paletteIndex = GetPackedSampleValue( indexData, x, y, width, bitsPerComponent );
              // An index past the last RGB triplet cannot be expanded, so the whole write fails
              // before anything has been written to the output stream.
              if( paletteIndex >= paletteEntryCount )
                throw new NotSupportedException( "The indexed image data references a palette entry that does not exist." );

              int paletteOffset = paletteIndex * 3;
              int sourceAlphaIndex = checked( ( y * width ) + x );
              // Offset 1 skips the filter byte; pixel x occupies scanline bytes 1 + 4x through 4 +
              // 4x.
              int targetPixelIndex = 1 + ( x * 4 );

              scanline[ targetPixelIndex ] = paletteData[ paletteOffset ];
              scanline[ targetPixelIndex + 1 ] = paletteData[ paletteOffset + 1 ];
              scanline[ targetPixelIndex + 2 ] = paletteData[ paletteOffset + 2 ];
              scanline[ targetPixelIndex + 3 ] = alphaData[ sourceAlphaIndex ];
            }

            WriteCompressedScanline( deflateStream, scanline, ref adlerA, ref adlerB );
          }
        }

        // Runs only after the using block has disposed the deflate stream, so the checksum lands
        // after all compressed data.
        FinishCompressedPngDataStream( compressed, adlerA, adlerB );
        idatData = compressed.ToArray();
      }

      // the palette is expanded, so the image is written as 8-bit RGBA
      stream.Write( PngImageHeader.Signature, 0, PngImageHeader.Signature.Length );
      // bitsPerComponent only governed how indexes were read; the header describes the expanded
      // one-byte-per-channel pixels.
      WriteChunk( stream, "IHDR", CreateIHDR( width, height, 8, PngColorType.Color | PngColorType.Alpha ) );
      WriteChunk( stream, "IDAT", idatData );
      WriteChunk( stream, "IEND", new byte[ 0 ] );
    }

    /// <summary>
    /// Leaves the table of allowed depths to PngImageHeader.IsBitDepthAllowed and turns a rejection
    /// into NotSupportedException rather than an argument exception.
    /// </summary>
    internal static void ValidatePngBitDepth( int bitsPerComponent, PngColorType colorType )
    {
      if( !PngImageHeader.IsBitDepthAllowed( bitsPerComponent, colorType ) )
        throw new NotSupportedException( "The bit depth is not valid for this PNG color type." );
    }

    /// <summary>
    /// Shared encoder for the forwarding entry points: it validates sizes against bit depth and
    /// component count, builds each scanline by copying a packed row or by interleaving color and
    /// alpha samples, then writes the chunks. dataParameterName and alphaDataParameterName only
    /// label the length-mismatch exceptions.
    /// </summary>
    private static void Write( Stream stream, byte[] data, byte[] alphaData, int width, int height, int bitsPerComponent, int componentCount, PngColorType colorType,
      string dataParameterName, string alphaDataParameterName, byte[] paletteData = null, byte[] paletteAlphaData = null )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( data == null )
        throw new ArgumentNullException( "data" );

      if( width <= 0 )
        throw new ArgumentOutOfRangeException( "width", "Width must be greater than zero." );

      if( height <= 0 )
        throw new ArgumentOutOfRangeException( "height", "Height must be greater than zero." );

      ValidatePngBitDepth( bitsPerComponent, colorType );

      // Only the exact Palette|Color combination counts as indexed, and only then are PLTE and
      // tRNS written.
      bool hasPalette = colorType == ( PngColorType.Palette | PngColorType.Color );
      if( hasPalette && ( paletteData == null || paletteData.Length == 0 || paletteData.Length % 3 != 0 ) )
        throw new ArgumentException( "The indexed PNG palette must contain RGB triplets.", "paletteData" );

      if( paletteAlphaData != null )
      {
        if( !hasPalette )
          throw new ArgumentException( "Palette transparency data is only valid for indexed PNG images.", "paletteAlphaData" );

        // tRNS may be shorter than the palette but not longer; e.g. a 12-byte palette has 4
        // entries, so at most 4 alpha bytes.
        if( paletteAlphaData.Length > paletteData.Length / 3 )
          throw new ArgumentException( "The indexed PNG transparency data cannot be longer than the palette.", "paletteAlphaData" );
      }

      // The packed length is rounded up to whole bytes, e.g. RGB at 8 bits and width 10 gives 30
      // bytes; gray at 1 bit and width 10 gives 2 bytes.
      int packedRowLength = GetPackedRowLength( width, bitsPerComponent, componentCount );
      int expectedDataLength = checked( packedRowLength * height );
      if( data.Length != expectedDataLength )
        throw new ArgumentException( "The image data length does not match the image dimensions.", dataParameterName );

      bool hasAlpha = alphaData != null;
      int alphaRowLength = 0;
      // Whole bytes per sample: 1 or 2, and 0 below 8 bits. The switch below accepts alpha only at
      // 8 or 16.
      int bytesPerSample = bitsPerComponent / 8;
      if( hasAlpha )
      {
        switch( bitsPerComponent )
        {
          case 8:
          case 16:
            // One alpha sample per pixel, e.g. width 10 at 16 bits gives a 20-byte alpha row.
            alphaRowLength = checked( width * bytesPerSample );
            int expectedAlphaLength = checked( alphaRowLength * height );
            if( alphaData.Length != expectedAlphaLength )
              throw new ArgumentException( "The alpha data length does not match the image dimensions.", alphaDataParameterName );
            break;

          default:
            throw new NotSupportedException( "Only 8-bit and 16-bit alpha PNG export is currently supported." );
        }
      }

      // generate IDAT encoded data from raw encoded bytes (RGB(A))
      // the encoded data is compressed using a scanline prefixed zlib stream
      int bytesPerScanline = hasAlpha ? componentCount + 1 : componentCount;
      // bytesPerScanline holds the components per pixel with alpha included, e.g. RGBA at 8 bits
      // and width 2 gives 2*4*8 bits = 8 bytes, and the buffer adds one filter byte.
      int packedScanlineLength = GetPackedRowLength( width, bitsPerComponent, bytesPerScanline );
      byte[] idatData;
      using( var compressed = CreateCompressedPngDataStream() )
      {
        int adlerA = 1;
        int adlerB = 0;
        byte[] scanline = new byte[ packedScanlineLength + 1 ];

        using( DeflateStream deflateStream = new DeflateStream( compressed, CompressionMode.Compress, leaveOpen: true ) )
        {
          // Color bytes per pixel and color-plus-alpha bytes per pixel, e.g. 6 and 8 for RGBA at
          // 16 bits. Both stay 0 without alpha, since that path copies whole rows.
          int packedColorSampleLength = hasAlpha ? checked( componentCount * bytesPerSample ) : 0;
          int packedScanlineSampleLength = hasAlpha ? checked( bytesPerScanline * bytesPerSample ) : 0;

          for( int y = 0; y < height; y++ )
          {
            int rowSourceIndex = y * packedRowLength;
            scanline[ 0 ] = 0;

            if( !hasAlpha )
            {
              // Without alpha the source row already matches PNG packing, so it is copied directly
              // after the filter byte.
              Buffer.BlockCopy( data, rowSourceIndex, scanline, 1, packedRowLength );
            }
            else
            {
              int rowAlphaIndex = y * alphaRowLength;
              for( int x = 0; x < width; x++ )
              {
                // Pixel x gets its color bytes from data and then its alpha bytes from alphaData,
                // written side by side; e.g. for RGBA at 8 bits, pixel 1 reads data[row+3..row+5]
                // and alpha[rowAlpha+1] and fills scanline bytes 5 to 8.
                int sourcePixelIndex = rowSourceIndex + ( x * packedColorSampleLength );
                int sourceAlphaIndex = rowAlphaIndex + ( x * bytesPerSample );
                int targetPixelIndex = 1 + ( x * packedScanlineSampleLength );

                Buffer.BlockCopy( data, sourcePixelIndex, scanline, targetPixelIndex, packedColorSampleLength );
                Buffer.BlockCopy( alphaData, sourceAlphaIndex, scanline, targetPixelIndex + packedColorSampleLength, bytesPerSample );
              }
            }

            WriteCompressedScanline( deflateStream, scanline, ref adlerA, ref adlerB );
          }
        }

        FinishCompressedPngDataStream( compressed, adlerA, adlerB );
        idatData = compressed.ToArray();
      }

      // write the PNG data
      stream.Write( PngImageHeader.Signature, 0, PngImageHeader.Signature.Length );
      // The checked cast throws OverflowException for a depth that does not fit in a byte.
      WriteChunk( stream, "IHDR", CreateIHDR( width, height, checked( (byte)bitsPerComponent ), colorType ) );
      // PNG requires PLTE and tRNS before IDAT, so they are written between the header and the
      // image data.
      if( hasPalette )
      {
        WriteChunk( stream, "PLTE", paletteData );
        if( paletteAlphaData != null )
          WriteChunk( stream, "tRNS", paletteAlphaData );
      }
      WriteChunk( stream, "IDAT", idatData );
      WriteChunk( stream, "IEND", new byte[ 0 ] );
    }

    /// <summary>
    /// Reads sample x of row y from rows packed most-significant-bit first, each row padded to a
    /// byte. E.g. at 2 bits with x = 5: byte (5*2)/8 = 1 of the row, bit offset 2, shift 8-2-2 = 4,
    /// mask 3, which selects bits 5 and 4. At 8 bits the buffer is indexed directly as y*width+x.
    /// </summary>
    private static int GetPackedSampleValue( byte[] data, int x, int y, int width, int bitsPerComponent )
    {
      if( data == null )
        throw new ArgumentNullException( "data" );

      if( bitsPerComponent == 8 )
        return data[ checked( ( y * width ) + x ) ];

      int packedRowLength = checked( ( width * bitsPerComponent + 7 ) / 8 );
      int byteIndex = checked( ( y * packedRowLength ) + ( ( x * bitsPerComponent ) / 8 ) );
      int bitOffset = ( x * bitsPerComponent ) % 8;
      int shift = 8 - bitsPerComponent - bitOffset;
      int mask = ( 1 << bitsPerComponent ) - 1;
      return ( data[ byteIndex ] >> shift ) & mask;
    }

    /// <summary>
    /// Rounds the bit count up to whole bytes, e.g. width 5, 1 component, 2 bits: 10 bits, (10+7)/8
    /// = 2 bytes; checked makes an oversized width throw instead of wrapping.
    /// </summary>
    private static int GetPackedRowLength( int width, int bitsPerComponent, int componentCount )
    {
      int bitsPerPixel = checked( width * componentCount * bitsPerComponent );
      return ( bitsPerPixel + 7 ) / 8;
    }

    /// <summary>
    /// Builds the 13-byte IHDR body: width, height, bit depth and color type, then compression,
    /// filter method and interlace, which are all 0.
    /// </summary>
    private static byte[] CreateIHDR( int width, int height, byte bitDepth, PngColorType colorType )
    {
      byte[] data = new byte[ 13 ];

      WriterHelper.WriteUInt32( data.AsSubList( 0, 4 ), ( uint )width );
      WriterHelper.WriteUInt32( data.AsSubList( 4, 4 ), ( uint )height );
      data[ 8 ] = bitDepth;
      data[ 9 ] = ( byte )colorType;
      data[ 10 ] = 0; // DEFLATE compression method
      data[ 11 ] = 0; // adaptive filtering
      data[ 12 ] = 0; // no interlace

      return data;
    }

    /// <summary>
    /// Frames one chunk as length, four ASCII type bytes, data and a CRC computed over type then
    /// data but not over the length. Null data is written like an empty chunk, as IEND is.
    /// </summary>
    private static void WriteChunk( Stream stream, string type, byte[] data )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      byte[] typeBytes = Encoding.ASCII.GetBytes( type );

      WriterHelper.WriteUInt32( stream, ( uint )( data != null ? data.Length : 0 ) );
      stream.Write( typeBytes, 0, typeBytes.Length );
      if( data != null && data.Length > 0 )
        stream.Write( data, 0, data.Length );

      PngCrc32 crc = PngCrc32.Start.Add( typeBytes );
      if( data != null )
        crc = crc.Add( data );

      WriterHelper.WriteUInt32( stream, crc.Calculate() );
    }

    /// <summary>
    /// Adler-32 step: A sums the bytes and B sums the running A, both modulo 65521; reducing at
    /// every byte keeps both well within int range.
    /// </summary>
    private static void UpdateAdler32( byte[] data, int offset, int count, ref int adlerA, ref int adlerB )
    {
      for( int i = 0; i < count; i++ )
      {
        adlerA = ( adlerA + data[ offset + i ] ) % 65521;
        adlerB = ( adlerB + adlerA ) % 65521;
      }
    }

    /// <summary>
    /// Returns a MemoryStream already holding the two-byte zlib header, so the raw DeflateStream
    /// output written after it becomes a zlib stream once the checksum is appended.
    /// </summary>
    private static MemoryStream CreateCompressedPngDataStream()
    {
      MemoryStream stream = new MemoryStream();
      stream.WriteByte( 0x78 ); // 32K window, DEFLATE
      stream.WriteByte( 0x01 ); // no dictionary, lowest compression
      return stream;
    }

    /// <summary>
    /// The checksum and the compressor see the same bytes, filter byte included, in the same order.
    /// </summary>
    private static void WriteCompressedScanline( DeflateStream deflateStream, byte[] scanline, ref int adlerA, ref int adlerB )
    {
      if( deflateStream == null )
        throw new ArgumentNullException( "deflateStream" );

      if( scanline == null )
        throw new ArgumentNullException( "scanline" );

      UpdateAdler32( scanline, 0, scanline.Length, ref adlerA, ref adlerB );
      deflateStream.Write( scanline, 0, scanline.Length );
    }

    /// <summary>
    /// Appends the zlib trailer with B in the high 16 bits and A in the low 16, e.g. A = 0x0102 and
    /// B = 0x0304 give 0x03040102.
    /// </summary>
    private static void FinishCompressedPngDataStream( MemoryStream stream, int adlerA, int adlerB )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      int adler = ( adlerB << 16 ) | adlerA;
      WriterHelper.WriteUInt32( stream, ( uint )adler );
    }
  }
}
