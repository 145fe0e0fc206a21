/*
 * Describes one program group for the self-extractor: a title, empty by default, and a list of
 * item configurations that the constructor creates empty. The list setter replaces the reference
 * itself and accepts null; ToString shows the title.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wf.Zip.Sfx
{
  public class ProgramGroupConfiguration
  {
    private string m_title;
    private List<ProgramGroupItemConfiguration> m_items;

    public ProgramGroupConfiguration()
    {
      m_title = string.Empty;
      this.ProgramGroupItems = new List<ProgramGroupItemConfiguration>();
    }

    [Description( "A list of program group items that the program group will contain." )]
    public List<ProgramGroupItemConfiguration> ProgramGroupItems
    {
      get
      {
        return m_items;
      }

      set
      {
        m_items = value;
      }
    }

    [Description( "The title of the program group." )]
    public string Title
    {
      get
      {
        return m_title;
      }

      set
      {
        m_title = value;
      }
    }


    public override string ToString()
    {
      return this.Title;
    }
  }
}
