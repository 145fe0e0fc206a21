/*
 * Pairs a source file name and a destination file name for the self-extractor and converts them
 * into the library's FileCopy type. Both names are picked with a file-name editor and start empty.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms.Design;
using Xceed.Zip.Sfx;

namespace Xceed.Wf.Zip.Sfx
{
  public class FileCopyConfiguration
  {
    [Description( "The path and name of the file to copy." )]
    [Editor( typeof( FileNameEditor ), typeof( UITypeEditor ) )]
    public string SourceFileName
    {
      get
      {
        return m_sourceFileName;
      }

      set
      {
        m_sourceFileName = value;
      }
    }

    [Description( "The path and name of the destination file." )]
    [Editor( typeof( FileNameEditor ), typeof( UITypeEditor ) )]
    public string DestinationFileName
    {
      get
      {
        return m_destFileName;
      }

      set
      {
        m_destFileName = value;
      }
    }

    internal FileCopy GetFileCopy()
    {
      return new FileCopy( this.SourceFileName, this.DestinationFileName );
    }


    /// <summary>
    /// Shows only the file name part of the source; for example "C:\setup\readme.txt" becomes
    /// "readme.txt". If Path.GetFileName throws on an invalid path, the empty string is returned
    /// instead.
    /// </summary>
    public override string ToString()
    {
      string result = string.Empty;

      try
      {
        result = Path.GetFileName( this.SourceFileName );
      }
      catch( Exception )
      {
      }

      return result;
    }


    private string m_sourceFileName = string.Empty;
    private string m_destFileName = string.Empty;
  }
}
