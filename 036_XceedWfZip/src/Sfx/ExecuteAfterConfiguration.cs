/*
 * Holds the command the self-extractor runs after a successful extraction, starting as an empty
 * string. ToString returns the command, so a list of these shows each one by its text.
 */
using System.ComponentModel;

namespace Xceed.Wf.Zip.Sfx
{
  public class ExecuteAfterConfiguration
  {
    [Description( "The path and filename of an external program or executable that the self-extracting zip file will run upon successfully extracting its files." )]
    public string ExecuteCommand
    {
      get
      {
        return m_executeCommand;
      }

      set
      {
        m_executeCommand = value;
      }
    }


    public override string ToString()
    {
      return ExecuteCommand;
    }


    private string m_executeCommand = string.Empty;
  }
}
