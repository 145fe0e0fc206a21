/*
 * Holds the text of the self-extractor's messages and prompts as plain string properties, each
 * initialized from a field whose default matches its DefaultValue attribute. Some defaults embed
 * angle-bracket tokens such as <DestinationFolder>, <ErrorNumber>, <DiskNumber> or
 * <DestinationFile>. This class stores those tokens as literal text and replaces none of them.
 * Each Description states which token, if any, its message supports, so anyone editing a default
 * should keep that token spelled exactly as shown.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Xceed.Wf.Zip.Sfx
{
  /// <summary>
  /// Every property is browsable, marked Bindable and placed in the Messages category, so they
  /// appear grouped together in the designer. The setters accept any string, null included.
  /// </summary>
  public class DialogMessagesConfiguration
  {
    /// <summary>
    /// The description allows no variables in this prompt, unlike CreateFolder below.
    /// </summary>
    [Description( "The prompt that asks users if they wish to abort the self-extracting process after having clicked on the Abort button. Variables cannot be used in the prompt." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "Are you sure you want to abort the unzipping process?" )]
    public string AbortUnzip
    {
      get
      {
        return m_abortUnzipMessage;
      }

      set
      {
        m_abortUnzipMessage = value;
      }
    }

    /// <summary>
    /// Only &lt;DestinationFolder&gt; is listed as supported here. The same token appears in
    /// ErrorCreatingFolder, and both messages concern the destination folder.
    /// </summary>
    [Description( "The message displayed in the Create Folder dialog. Only the <DestinationFolder> variable is supported." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "Folder <DestinationFolder> does not exist. Do you want to create it?" )]
    public string CreateFolder
    {
      get
      {
        return m_createFolderMessage;
      }

      set
      {
        m_createFolderMessage = value;
      }
    }

    /// <summary>
    /// The description rules out tokens in this prompt, even though the neighbouring CreateFolder
    /// and ErrorCreatingFolder messages accept &lt;DestinationFolder&gt;.
    /// </summary>
    [Description( "The prompt displayed in the Destination Folder dialog box. Variables cannot be used in the dialog box." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "Select the folder where you want to unzip the files to." )]
    public string DestinationFolder
    {
      get
      {
        return m_destinationFolderMessage;
      }

      set
      {
        m_destinationFolderMessage = value;
      }
    }

    /// <summary>
    /// Pairs with CreateFolder: both list &lt;DestinationFolder&gt; as their only supported token.
    /// </summary>
    [Description( "The message displayed in the Error Creating Folder dialog box. Only the <DestinationFolder> variable is supported." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "Unable to create folder <DestinationFolder>." )]
    public string ErrorCreatingFolder
    {
      get
      {
        return m_errorCreatingFolderMessage;
      }

      set
      {
        m_errorCreatingFolderMessage = value;
      }
    }

    /// <summary>
    /// &lt;ErrorNumber&gt; is the only token listed for this message, and the default text uses it
    /// once at the end.
    /// </summary>
    [Description( "The message displayed in the Error dialog box if an error occurs during the extraction process. Only the <ErrorNumber> variable is supported." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "An error occurred while unzipping. One or more files were not successfully unzipped. The error code is <ErrorNumber>." )]
    public string Error
    {
      get
      {
        return m_errorMessage;
      }

      set
      {
        m_errorMessage = value;
      }
    }

    /// <summary>
    /// The default places a literal # directly before &lt;DiskNumber&gt;, the one token this prompt
    /// lists.
    /// </summary>
    [Description( "The prompt that asks the user to insert a specific disk from the multi-disk set containing the self-extracting zip file. Only the <DiskNumber> variable is supported." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "Please insert disk #<DiskNumber>." )]
    public string InsertDisk
    {
      get
      {
        return m_insertDiskMessage;
      }

      set
      {
        m_insertDiskMessage = value;
      }
    }

    /// <summary>
    /// Unlike InsertDisk, this prompt names no disk number and takes no token.
    /// </summary>
    [Description( "The prompt that asks the user to insert the last disk of the multi-disk set containing the self-extracting zip file." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "This self-extracting zip file is part of a multi-disk zip file. Please insert the last disk of the set." )]
    public string InsertLastDisk
    {
      get
      {
        return m_insertLastDiskMessage;
      }

      set
      {
        m_insertLastDiskMessage = value;
      }
    }

    /// <summary>
    /// No token is supported; the default is a complete welcome sentence.
    /// </summary>
    [Description( "The message displayed in the Introduction dialog box. Variables cannot be used in the dialog box." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "Welcome to the Xceed Zip Self-Extractor. This program will unzip some files onto your system." )]
    public string Introduction
    {
      get
      {
        return m_introductionMessage;
      }

      set
      {
        m_introductionMessage = value;
      }
    }

    /// <summary>
    /// The only message whose default is empty: License starts as string.Empty rather than a
    /// sentence.
    /// </summary>
    [Description( "The message displayed in the License Agreement dialog box. Variables cannot be used in the License Agreement dialog box." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "" )]
    public string License
    {
      get
      {
        return m_licenseMessage;
      }

      set
      {
        m_licenseMessage = value;
      }
    }

    /// <summary>
    /// &lt;DestinationFile&gt; is the one token listed here; it is distinct from the
    /// &lt;DestinationFolder&gt; token used by the folder messages.
    /// </summary>
    [Description( "The prompt that asks the user if they wish to overwrite a file that already exists. Only the <DestinationFile> variable is supported." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "The file <DestinationFile> already exists. Do you want to overwrite it?" )]
    public string Overwrite
    {
      get
      {
        return m_overwriteMessage;
      }

      set
      {
        m_overwriteMessage = value;
      }
    }

    /// <summary>
    /// The default ends with a colon and names no file; the description rules out tokens, so no
    /// file name is part of this text.
    /// </summary>
    [Description( "The prompt that asks the user to enter a password for a given file. Variables cannot be used in the password prompt." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "A password is required for file:" )]
    public string Password
    {
      get
      {
        return m_passwordMessage;
      }

      set
      {
        m_passwordMessage = value;
      }
    }

    /// <summary>
    /// Like Password, the default ends with a colon and carries no token.
    /// </summary>
    [Description( "The string used in the Progress dialog box to indicate which file is currently being extracted. Variables cannot be used in the Progress dialog box." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "Unzipping file:" )]
    public string Progress
    {
      get
      {
        return m_progressMessage;
      }

      set
      {
        m_progressMessage = value;
      }
    }

    /// <summary>
    /// Described as shown only when every file in the archive was extracted, in contrast to Error.
    /// </summary>
    [Description( "The message displayed in the Success dialog box upon successful extraction of all the files in the archive. Variables cannot be used in the Success dialog box." )]
    [Category( "Messages" )]
    [Browsable( true )]
    [Bindable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( "All files were successfully unzipped." )]
    public string Success
    {
      get
      {
        return m_successMessage;
      }

      set
      {
        m_successMessage = value;
      }
    }


    /// <summary>
    /// Returns an empty string so the object shows no summary text when displayed as a single
    /// value.
    /// </summary>
    public override string ToString()
    {
      return string.Empty;
    }

    #region Private Members

    /// <summary>
    /// The field initializers must stay identical to the DefaultValue attributes above, including
    /// token spelling; otherwise the designer misjudges which messages were changed.
    /// </summary>
    private string m_abortUnzipMessage = "Are you sure you want to abort the unzipping process?";
    private string m_createFolderMessage = "Folder <DestinationFolder> does not exist. Do you want to create it?";
    private string m_destinationFolderMessage = "Select the folder where you want to unzip the files to.";
    private string m_errorMessage = "An error occurred while unzipping. One or more files were not successfully unzipped. The error code is <ErrorNumber>.";
    private string m_errorCreatingFolderMessage = "Unable to create folder <DestinationFolder>.";
    private string m_insertDiskMessage = "Please insert disk #<DiskNumber>.";
    private string m_insertLastDiskMessage = "This self-extracting zip file is part of a multi-disk zip file. Please insert the last disk of the set.";
    private string m_introductionMessage = "Welcome to the Xceed Zip Self-Extractor. This program will unzip some files onto your system.";
    private string m_licenseMessage = string.Empty;
    private string m_overwriteMessage = "The file <DestinationFile> already exists. Do you want to overwrite it?";
    private string m_passwordMessage = "A password is required for file:";
    private string m_progressMessage = "Unzipping file:";
    private string m_successMessage = "All files were successfully unzipped.";

    #endregion Private Members
  }
}
