/*
 * STAND-IN for the maker's Xceed.Document.NET (PackagePartStream). Only what the workbook code
 * calls: a stream over a package part's stream that passes every call through to it.
 */
using System.IO;

namespace Xceed.Document.NET
{
  public class PackagePartStream : Stream
  {
    private readonly Stream m_stream;

    public PackagePartStream( Stream stream )
    {
      m_stream = stream;
    }

    public override bool CanRead { get { return m_stream.CanRead; } }
    public override bool CanSeek { get { return m_stream.CanSeek; } }
    public override bool CanWrite { get { return m_stream.CanWrite; } }
    public override long Length { get { return m_stream.Length; } }

    public override long Position
    {
      get { return m_stream.Position; }
      set { m_stream.Position = value; }
    }

    public override void Flush()
    {
      m_stream.Flush();
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      return m_stream.Read( buffer, offset, count );
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      return m_stream.Seek( offset, origin );
    }

    public override void SetLength( long value )
    {
      m_stream.SetLength( value );
    }

    /// <summary>
    /// Write and Flush go straight to the inner stream here with no lock, unlike
    /// Xceed.Document.NET, whose PackagePartStream serialises them under one shared static lock.
    /// </summary>
    public override void Write( byte[] buffer, int offset, int count )
    {
      m_stream.Write( buffer, offset, count );
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing )
        m_stream.Dispose();

      base.Dispose( disposing );
    }
  }
}
