/*
 * STAND-IN for the maker's Xceed.Compression component: compression levels and methods, and the
 * BZip2 stream format, which is handed to SharpZipLib.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace Xceed.Compression
{
  public enum CompressionLevel
  {
    None = 0,
    Lowest = 1,
    Normal = 6,
    Highest = 9
  }

  public enum CompressionMethod
  {
    Stored = 0,
    Deflated = 8,
    Deflated64 = 9,
    BZip2 = 12
  }
}

namespace Xceed.Compression.Formats
{
  /// <summary>Read-only stream expanding BZip2 data, or write-only stream compressing to BZip2.</summary>
  public class BZip2CompressedStream : Stream
  {
    public BZip2CompressedStream( Stream inner )
    {
      m_stream = new BZip2InputStream( inner );
    }

    public BZip2CompressedStream( Stream inner, CompressionLevel level )
    {
      // BZip2 block size runs 1 to 9 (x 100k); there is no stored mode.
      m_stream = new BZip2OutputStream( inner, Math.Max( 1, Math.Min( 9, ( int )level ) ) );
    }

    public override bool CanRead => m_stream.CanRead;
    public override bool CanSeek => false;
    public override bool CanWrite => m_stream.CanWrite;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override void Flush() => m_stream.Flush();
    public override int Read( byte[] buffer, int offset, int count ) => m_stream.Read( buffer, offset, count );
    public override void Write( byte[] buffer, int offset, int count ) => m_stream.Write( buffer, offset, count );
    public override long Seek( long offset, SeekOrigin origin ) => throw new NotSupportedException();
    public override void SetLength( long value ) => throw new NotSupportedException();

    protected override void Dispose( bool disposing )
    {
      if( disposing )
        m_stream.Dispose();
      base.Dispose( disposing );
    }

    private Stream m_stream;
  }
}
