/*
 * Images placed on a worksheet. Each picture is stored as a media part /xl/media/<Name>.<Format>
 * with content type image/<Format>, and is reached from the worksheet's drawing part. A picture
 * is dirty until it has been written.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum PictureFormat
  {
    png,
    jpeg,
    gif,
    bmp,
    tiff
  }

  internal partial class Picture : WorksheetElement
  {
    private bool m_isDirty = true;

    internal Picture( Worksheet worksheet, Stream stream, string name, PictureFormat format )
      : base( worksheet )
    {
      this.Stream = stream;
      this.Name = name;
      this.Format = format;
    }

    public string Name { get; private set; }

    public PictureFormat Format { get; private set; }

    internal Stream Stream { get; private set; }

    /// <summary>
    /// The media part holding the image; null until the picture is written.
    /// </summary>
    internal string UriString { get; set; }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal void SetIsDirty( bool newValue )
    {
      m_isDirty = newValue;
    }
  }

  internal partial class PictureCollection : WorksheetElement, IEnumerable<Picture>
  {
    private readonly List<Picture> m_pictures = new List<Picture>();

    internal PictureCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public int Count
    {
      get
      {
        return m_pictures.Count;
      }
    }

    public IEnumerator<Picture> GetEnumerator()
    {
      return m_pictures.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
