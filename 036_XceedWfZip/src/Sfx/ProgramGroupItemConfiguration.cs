/*
 * Describes one entry in a program group, made of a description and a file to open, and converts
 * it into the library's ProgramGroupItem. Both fields start as null rather than empty strings, so
 * ToString returns null until Description is set.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Xceed.Zip.Sfx;

namespace Xceed.Wf.Zip.Sfx
{
  public class ProgramGroupItemConfiguration
  {
    private string m_description;
    private string m_fileToOpen;

    [Description( "The path and name of the file to open when selected." )]
    [Editor( typeof( FileNameEditor ), typeof( UITypeEditor ) )]
    public string FileToOpen
    {
      get
      {
        return m_fileToOpen;
      }

      set
      {
        m_fileToOpen = value;
      }
    }

    [Description( "The description of the program group item." )]
    public string Description
    {
      get
      {
        return m_description;
      }

      set
      {
        m_description = value;
      }
    }

    /// <summary>
    /// Passes the description first and the file second to the ProgramGroupItem constructor.
    /// </summary>
    internal ProgramGroupItem GetProgramGroupItem()
    {
      return new ProgramGroupItem( this.Description, this.FileToOpen );
    }


    public override string ToString()
    {
      return this.Description;
    }
  }
}
