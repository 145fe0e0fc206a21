/*
 * Wraps one DLL file name, picked in the designer through a file-name editor. ToString returns
 * that name, so a list of these entries shows each one by its path.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Xceed.Wf.Zip.Sfx
{
  public class DllToRegisterConfiguration
  {
    [Description( "The name of a DLL to register." )]
    [Editor( typeof( FileNameEditor ), typeof( UITypeEditor ) )]
    public string DllToRegister
    {
      get
      {
        return m_dllToRegister;
      }

      set
      {
        m_dllToRegister = value;
      }
    }


    public override string ToString()
    {
      return DllToRegister;
    }


    private string m_dllToRegister = string.Empty;
  }
}
