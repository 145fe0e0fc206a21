/*
 * Collects a file extension, the application that opens it and a description, and converts them
 * into the Xceed.Zip.Sfx ExtensionAssociation type used by the self-extractor library. All three
 * start as empty strings, and ToString shows the extension.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using Xceed.Zip.Sfx;

namespace Xceed.Wf.Zip.Sfx
{
  public class ExtensionAssociationConfiguration
  {
    [Description( "A file extension to associate with an application that the Xceed Self-Extractor will register with Windows." )]
    public string Extension
    {
      get
      {
        return m_extension;
      }

      set
      {
        m_extension = value;
      }
    }

    [Description( "The name and path of an application that the Xceed Self-Extractor will register with Windows." )]
    [Editor( typeof( FileNameEditor ), typeof( UITypeEditor ) )]
    public string Application
    {
      get
      {
        return m_application;
      }

      set
      {
        m_application = value;
      }
    }

    [Description( "The description of the files ending with the provided extension (displayed in Windows Explorer, for example)." )]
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
    /// Builds a new ExtensionAssociation on each call from the current values, in the order
    /// extension, application, description. It is internal, so only this assembly performs the
    /// conversion.
    /// </summary>
    internal ExtensionAssociation GetExtensionAssociation()
    {
      return new ExtensionAssociation( this.Extension, this.Application, this.Description );
    }


    public override string ToString()
    {
      return this.Extension;
    }


    private string m_extension = string.Empty;
    private string m_application = string.Empty;
    private string m_description = string.Empty;
  }
}
