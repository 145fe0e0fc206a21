/*
 * Holds a registry key name, a value name and a value for the self-extractor, and converts them
 * into Xceed.Zip.Sfx.RegistryKey. That is the library type, not the Microsoft.Win32 class of the
 * same name. The key and value names start empty, while Value starts null.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Xceed.Zip.Sfx;

namespace Xceed.Wf.Zip.Sfx
{
  public class RegistryKeyConfiguration
  {
    [Description( "The name of the registry key." )]
    public string KeyName
    {
      get
      {
        return m_keyName;
      }

      set
      {
        m_keyName = value;
      }
    }

    [Description( "The name of the value to add. " )]
    public string ValueName
    {
      get
      {
        return m_valueName;
      }

      set
      {
        m_valueName = value;
      }
    }

    [Description( "The value of the registry key." )]
    public string Value
    {
      get
      {
        return m_value;
      }

      set
      {
        m_value = value;
      }
    }

    /// <summary>
    /// The arguments go in the order key name, value name, value.
    /// </summary>
    internal RegistryKey GetRegistryKey()
    {
      return new RegistryKey( this.KeyName, this.ValueName, this.Value );
    }


    public override string ToString()
    {
      return this.KeyName;
    }


    private string m_keyName = string.Empty;
    private string m_value;
    private string m_valueName = string.Empty;
  }
}
