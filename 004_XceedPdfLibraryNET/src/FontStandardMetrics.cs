/*
 * Holds a font's overall Ascent and Descent plus a table of per-character entries keyed by string,
 * each with a code, name, width and bounding box. The table starts empty and is filled by callers.
 */
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal class FontStandardMetricsCharacter
  {
    internal Rectangle BoundingBox
    {
      get; set;
    }
    internal int Code
    {
      get; set;
    }
    internal string Name
    {
      get; set;
    }
    internal double Width
    {
      get; set;
    }

    public override string ToString()
    {
      return string.Format( "{0} [{1}] Width:{2}", Name, Code, Width );
    }
  }

  // From the AFM file for the font.
  internal class FontStandardMetrics
  {
    internal FontStandardMetrics()
    {
      this.Characters = new Dictionary<string, FontStandardMetricsCharacter>();
    }
    internal double Ascent
    {
      get; set;
    }
    internal Dictionary<string, FontStandardMetricsCharacter> Characters
    {
      get;
    }
    internal double Descent
    {
      get; set;
    }
  }
}
