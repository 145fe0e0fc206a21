/*
 * Holds three interface strings for the self-extractor as plain string properties: the folder
 * browser label, the progress gauge label and the window title. Each defaults to the text in its
 * DefaultValue attribute, and values are stored as given with no checks.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Xceed.Wf.Zip.Sfx
{
  /// <summary>
  /// A plain object edited as a nested value in the designer; ToString returns empty text, so no
  /// summary is displayed for it.
  /// </summary>
  public class DialogStringsConfiguration
  {
    [Description( "The string used in the folder browser to indicate the user-selected folder that the files will be unzipped to." )]
    [Category( "Strings" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "Current destination folder:" )]
    public string CurrentFolder
    {
      get
      {
        return m_currentFolderString;
      }

      set
      {
        m_currentFolderString = value;
      }
    }

    [Description( "The string used to explain the purpose of the progress gauge that shows the overall progress of the unzip operation." )]
    [Category( "String" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "Overall progress:" )]
    public string ProgressBar
    {
      get
      {
        return m_progressBarString;
      }

      set
      {
        m_progressBarString = value;
      }
    }

    [Description( "The string that appears in the title bar of every message box and dialog box displayed by the Xceed Zip Self-Extractor." )]
    [Category( "String" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "The Xceed Zip Self-Extractor" )]
    public string Title
    {
      get
      {
        return m_titleString;
      }

      set
      {
        m_titleString = value;
      }
    }


    public override string ToString()
    {
      return string.Empty;
    }


    /// <summary>
    /// Each initializer equals its property's DefaultValue attribute, which lets the designer skip
    /// serializing strings that were not changed.
    /// </summary>
    private string m_currentFolderString = "Current destination folder:";
    private string m_progressBarString = "Overall progress:";
    private string m_titleString = "The Xceed Zip Self-Extractor";
  }
}
