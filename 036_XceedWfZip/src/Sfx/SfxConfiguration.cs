/*
 * Holds designer-editable settings for a self-extracting archive and turns them into an
 * XceedSfxPrefix object. The constructor creates every nested settings object and list, so later
 * reads never start from null. The properties expose these settings to a property grid through
 * attributes, with browse editors for the two paths. CreateSfxPrefix is the one consumer: it
 * resolves the source binary path and loads that file, then copies captions, messages, strings,
 * the destination folder and each list's converted items into the prefix. The Reset methods either
 * swap in fresh default sub-objects or empty the lists in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms.Design;
using Xceed.Zip.Sfx;

namespace Xceed.Wf.Zip.Sfx
{
  /// <summary>
  /// ExpandableObjectConverter lets a property grid show this object's properties as child rows
  /// under the property that holds it.
  /// </summary>
  [TypeConverter( typeof( ExpandableObjectConverter ) )]
  public class SfxConfiguration
  {
    #region Fields

    /// <summary>
    /// The constructor creates these backing lists, and CreateSfxPrefix reads their Count with no
    /// null check, so they must stay non-null even when replaced through the setters.
    /// </summary>
    private List<ExecuteAfterConfiguration> m_executeAfter;
    private List<ExtensionAssociationConfiguration> m_extensionsToAssciate;
    private List<FileCopyConfiguration> m_filesToCopy;
    private List<DllToRegisterConfiguration> m_dllsToRegister;
    /// <summary>
    /// This must match the DefaultValue attribute on DefaultDestinationFolderPath, because the
    /// designer compares against that attribute to decide whether the value counts as changed and
    /// needs serializing.
    /// </summary>
    private string m_defaultDestinationFolderPath = @"C:\temp";
    private ProgramGroupConfiguration m_programGroupConfiguration;
    private List<RegistryKeyConfiguration> m_registryKeyList;
    /// <summary>
    /// An empty value means the path is unresolved, and the SourceModulePath getter then tries the
    /// registry.
    /// </summary>
    private string m_sourceModulePath = string.Empty;

    private ButtonCaptionsConfiguration m_buttonCaptions;
    private DialogStringsConfiguration m_dialogStrings;
    private DialogMessagesConfiguration m_dialogMessages;

    #endregion

    #region Constructors

    /// <summary>
    /// Because every sub-object and list is created here, CreateSfxPrefix can dereference them
    /// directly.
    /// </summary>
    public SfxConfiguration()
    {
      ButtonCaptionsConfiguration = new ButtonCaptionsConfiguration();
      DialogMessagesConfiguration = new DialogMessagesConfiguration();
      DialogStringsConfiguration = new DialogStringsConfiguration();
      ProgramGroupConfiguration = new ProgramGroupConfiguration();

      DllsToRegister = new List<DllToRegisterConfiguration>();
      ExecuteAfter = new List<ExecuteAfterConfiguration>();
      ExtensionsToAssociate = new List<ExtensionAssociationConfiguration>();
      FilesToCopy = new List<FileCopyConfiguration>();
      RegistryKeys = new List<RegistryKeyConfiguration>();
    }
    #endregion

    #region Properties

    [Browsable( true )]
    [Bindable( true )]
    [Description( "The captions of the buttons shown by self-extracting zip files created with the Xceed Zip Self-Extractor binary." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public ButtonCaptionsConfiguration ButtonCaptionsConfiguration
    {
      get
      {
        return m_buttonCaptions;
      }
      set
      {
        m_buttonCaptions = value;
      }
    }

    [Browsable( true )]
    [Bindable( true )]
    [Description( "The texts that are displayed by the various dialog boxes shown by self-extracting zip files created with the Xceed Zip Self-Extractor binary." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public DialogMessagesConfiguration DialogMessagesConfiguration
    {
      get
      {
        return m_dialogMessages;
      }
      set
      {
        m_dialogMessages = value;
      }
    }

    [Browsable( true )]
    [Bindable( true )]
    [Description( "The label captions and other miscellaneous texts that are found inside the dialog boxes displayed by self-extracting zip files created with the Xceed Zip Self-Extractor binary." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public DialogStringsConfiguration DialogStringsConfiguration
    {
      get
      {
        return m_dialogStrings;
      }
      set
      {
        m_dialogStrings = value;
      }
    }

    [Browsable( true )]
    [Bindable( true )]
    [Category( "Paths" )]
    [DefaultValue( @"C:\temp" )]
    [Description( "The path that the self-extracting zip file extracts files to by default." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Editor( typeof( FolderNameEditor ), typeof( UITypeEditor ) )]
    public string DefaultDestinationFolderPath
    {
      get
      {
        return m_defaultDestinationFolderPath;
      }
      set
      {
        m_defaultDestinationFolderPath = value;
      }
    }

    /// <summary>
    /// The strings passed to the prefix come from each item's ToString, through
    /// ConvertDllToRegisterConfigurationToString.
    /// </summary>
    [Browsable( true )]
    [Bindable( true )]
    [Description( "The list of DLLs to register using the regsvr32 executable available on 32-bit Windows operating systems once the files are unzipped." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public List<DllToRegisterConfiguration> DllsToRegister
    {
      get
      {
        return m_dllsToRegister;
      }
      set
      {
        m_dllsToRegister = value;
      }
    }

    [Browsable( true )]
    [Bindable( true )]
    [Description( "The list of paths and filenames of external programs or executables that the self-extracting zip file will run upon successfully extracting its files." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public List<ExecuteAfterConfiguration> ExecuteAfter
    {
      get
      {
        return m_executeAfter;
      }
      set
      {
        m_executeAfter = value;
      }
    }

    [Browsable( true )]
    [Bindable( true )]
    [Description( "The list of file extensions that the self-extractor will register with Windows." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public List<ExtensionAssociationConfiguration> ExtensionsToAssociate
    {
      get
      {
        return m_extensionsToAssciate;
      }
      set
      {
        m_extensionsToAssciate = value;
      }
    }

    [Browsable( true )]
    [Bindable( true )]
    [Description( "The list of files to copy to a different folder than the destination unzip folder once the files are unzipped." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public List<FileCopyConfiguration> FilesToCopy
    {
      get
      {
        return m_filesToCopy;
      }
      set
      {
        m_filesToCopy = value;
      }
    }

    [Browsable( true )]
    [Bindable( true )]
    [Description( "The information that the self-extracting zip file will use to create a program group after successfully unzipping its files." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    public ProgramGroupConfiguration ProgramGroupConfiguration
    {
      get
      {
        return m_programGroupConfiguration;
      }
      set
      {
        m_programGroupConfiguration = value;
      }
    }

    [Browsable( true )]
    [Bindable( true )]
    [Description( "The list of registry keys that the self-extracting zip file will add to or change in the system registry." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public List<RegistryKeyConfiguration> RegistryKeys
    {
      get
      {
        return m_registryKeyList;
      }
      set
      {
        m_registryKeyList = value;
      }
    }

    [Browsable( true )]
    [Bindable( true )]
    [Category( "Paths" )]
    [Description( "The path to the Xceed Self-Extractor binary that will be used to create self-extracting zip files." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Editor( typeof( FileNameEditor ), typeof( UITypeEditor ) )]
    public string SourceModulePath
    {
      // The path is resolved lazily: the registry is read only when the field is null or empty.
      // The result is cached only if a non-empty directory was found, so a failed lookup is
      // retried on the next read.
      get
      {
        if( string.IsNullOrEmpty( m_sourceModulePath ) )
        {
          // Any exception from the registry read or the string cast is swallowed, which leaves the
          // path empty instead of failing the getter.
          try
          {
            // Registry.GetValue returns null when the key is absent and the empty default when the
            // value is absent, and either case leaves the field empty.
            string installDirectory = (string)( Microsoft.Win32.Registry.GetValue( @"HKEY_LOCAL_MACHINE\SOFTWARE\Xceed Software\", "InstallDirectory", string.Empty ) );
            if( !string.IsNullOrEmpty( installDirectory ) )
            {
              // The directory is concatenated with no separator added; a stored value of C:\Tools\
              // gives C:\Tools\Bin\Sfx\xcdsfx32_asInvoker.bin.
              m_sourceModulePath = installDirectory + @"Bin\Sfx\xcdsfx32_asInvoker.bin";
            }
          }
          catch( Exception ) { }
        }
        return m_sourceModulePath;
      }
      set
      {
        m_sourceModulePath = value;
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Builds a new prefix from the current settings on each call. Values are read at call time, so
    /// later edits to this configuration need another call to take effect.
    /// </summary>
    public XceedSfxPrefix CreateSfxPrefix()
    {
      // Reading the property here is what fills m_sourceModulePath from the registry when it was
      // empty, and the lines below read the field directly and rely on that. An empty path fails
      // File.Exists, so the exception message then shows empty parentheses.
      if( !System.IO.File.Exists( SourceModulePath ) )
      {
        throw new ArgumentException( "Source module file does not exist (" + m_sourceModulePath + ")" );
      }

      Xceed.FileSystem.DiskFile file = new Xceed.FileSystem.DiskFile( m_sourceModulePath );
      Xceed.Zip.Sfx.XceedSfxPrefix sfxPrefix = new Xceed.Zip.Sfx.XceedSfxPrefix( file );

      // Each caption property is written to its matching Buttons slot, one line per caption. A
      // caption added to the configuration type is not carried over unless a line is added here.
      sfxPrefix.ButtonCaptions[ Buttons.Abort ] = ButtonCaptionsConfiguration.Abort;
      sfxPrefix.ButtonCaptions[ Buttons.Agree ] = ButtonCaptionsConfiguration.Agree;
      sfxPrefix.ButtonCaptions[ Buttons.AlwaysSkip ] = ButtonCaptionsConfiguration.AlwaysSkip;
      sfxPrefix.ButtonCaptions[ Buttons.Cancel ] = ButtonCaptionsConfiguration.Cancel;
      sfxPrefix.ButtonCaptions[ Buttons.Continue ] = ButtonCaptionsConfiguration.Continue;
      sfxPrefix.ButtonCaptions[ Buttons.Exit ] = ButtonCaptionsConfiguration.Exit;
      sfxPrefix.ButtonCaptions[ Buttons.No ] = ButtonCaptionsConfiguration.No;
      sfxPrefix.ButtonCaptions[ Buttons.Ok ] = ButtonCaptionsConfiguration.Ok;
      sfxPrefix.ButtonCaptions[ Buttons.OverwriteAll ] = ButtonCaptionsConfiguration.OverwriteAll;
      sfxPrefix.ButtonCaptions[ Buttons.OverwriteNone ] = ButtonCaptionsConfiguration.OverwriteNone;
      sfxPrefix.ButtonCaptions[ Buttons.Refuse ] = ButtonCaptionsConfiguration.Refuse;
      sfxPrefix.ButtonCaptions[ Buttons.Skip ] = ButtonCaptionsConfiguration.Skip;
      sfxPrefix.ButtonCaptions[ Buttons.Yes ] = ButtonCaptionsConfiguration.Yes;

      sfxPrefix.DefaultDestinationFolder = DefaultDestinationFolderPath;

      // Dialog messages use the same one-to-one mapping, keyed by the DialogMessages enum; the
      // three dialog strings below follow the same pattern.
      sfxPrefix.DialogMessages[ DialogMessages.AbortUnzip ] = DialogMessagesConfiguration.AbortUnzip;
      sfxPrefix.DialogMessages[ DialogMessages.CreateFolder ] = DialogMessagesConfiguration.CreateFolder;
      sfxPrefix.DialogMessages[ DialogMessages.DestinationFolder ] = DialogMessagesConfiguration.DestinationFolder;
      sfxPrefix.DialogMessages[ DialogMessages.Error ] = DialogMessagesConfiguration.Error;
      sfxPrefix.DialogMessages[ DialogMessages.ErrorCreatingFolder ] = DialogMessagesConfiguration.ErrorCreatingFolder;
      sfxPrefix.DialogMessages[ DialogMessages.InsertDisk ] = DialogMessagesConfiguration.InsertDisk;
      sfxPrefix.DialogMessages[ DialogMessages.InsertLastDisk ] = DialogMessagesConfiguration.InsertLastDisk;
      sfxPrefix.DialogMessages[ DialogMessages.Introduction ] = DialogMessagesConfiguration.Introduction;
      sfxPrefix.DialogMessages[ DialogMessages.License ] = DialogMessagesConfiguration.License;
      sfxPrefix.DialogMessages[ DialogMessages.Overwrite ] = DialogMessagesConfiguration.Overwrite;
      sfxPrefix.DialogMessages[ DialogMessages.Progress ] = DialogMessagesConfiguration.Progress;
      sfxPrefix.DialogMessages[ DialogMessages.Success ] = DialogMessagesConfiguration.Success;

      sfxPrefix.DialogStrings[ DialogStrings.Title ] = DialogStringsConfiguration.Title;
      sfxPrefix.DialogStrings[ DialogStrings.ProgressBar ] = DialogStringsConfiguration.ProgressBar;
      sfxPrefix.DialogStrings[ DialogStrings.CurrentFolder ] = DialogStringsConfiguration.CurrentFolder;

      // Each non-empty list is copied to an array, converted element by element by the private
      // helpers below, and appended to the prefix's matching collection.
      if( DllsToRegister.Count > 0 )
      {
        string[] dllsToRegisterToAdd = Array.ConvertAll( DllsToRegister.ToArray(), new Converter<DllToRegisterConfiguration, string>( ConvertDllToRegisterConfigurationToString ) );
        sfxPrefix.DllsToRegister.AddRange( dllsToRegisterToAdd );
      }

      if( ExecuteAfter.Count > 0 )
      {
        string[] executeAfterToAdd = Array.ConvertAll( ExecuteAfter.ToArray(), new Converter<ExecuteAfterConfiguration, string>( ConverExecuteAfterConfigurationToString ) );
        sfxPrefix.ExecuteAfter.AddRange( executeAfterToAdd );
      }

      if( FilesToCopy.Count > 0 )
      {
        FileCopy[] fileCopyToAdd = Array.ConvertAll( FilesToCopy.ToArray(), new Converter<FileCopyConfiguration, FileCopy>( ConvertFileCopyConfigurationToFileCopy ) );
        sfxPrefix.FilesToCopy.AddRange( fileCopyToAdd );
      }

      if( ExtensionsToAssociate.Count > 0 )
      {
        ExtensionAssociation[] extensionAssociationToAdd = Array.ConvertAll( ExtensionsToAssociate.ToArray(), new Converter<ExtensionAssociationConfiguration, ExtensionAssociation>( ConvertExtensionAssociationConfigurationToExtensionAssociation ) );
        sfxPrefix.ExtensionsToAssociate.AddRange( extensionAssociationToAdd );
      }

      // A null title is sent as an empty string.
      if( ProgramGroupConfiguration.Title != null )
      {
        sfxPrefix.ProgramGroup.Title = ProgramGroupConfiguration.Title;
      }
      else
      {
        sfxPrefix.ProgramGroup.Title = string.Empty;
      }
      // Items are added even when the list is empty, in which case ConvertAll yields an empty
      // array. ProgramGroupItems must be non-null here.
      ProgramGroupItem[] programGroupItemToAdd = ProgramGroupConfiguration.ProgramGroupItems.ConvertAll<ProgramGroupItem>( new Converter<ProgramGroupItemConfiguration, ProgramGroupItem>( ConvertProgramGroupItemConfigurationToProgramGroupItem ) ).ToArray();
      sfxPrefix.ProgramGroup.Items.AddRange( programGroupItemToAdd );

      if( RegistryKeys.Count > 0 )
      {
        RegistryKey[] registryKeyToAdd = Array.ConvertAll( RegistryKeys.ToArray(), new Converter<RegistryKeyConfiguration, RegistryKey>( ConvertRegistryKeyConfigurationToRegistryKey ) );
        sfxPrefix.RegistryKeys.AddRange( registryKeyToAdd );
      }

      return sfxPrefix;
    }

    /// <summary>
    /// The Reset methods for sub-objects replace the instance with a new default one, so a
    /// reference held to the old object no longer affects this configuration.
    /// </summary>
    public void ResetButtonCaptionsConfiguration()
    {
      ButtonCaptionsConfiguration = new ButtonCaptionsConfiguration();
    }

    public void ResetDialogMessagesConfiguration()
    {
      DialogMessagesConfiguration = new DialogMessagesConfiguration();
    }

    public void ResetDialogStringsConfiguration()
    {
      DialogStringsConfiguration = new DialogStringsConfiguration();
    }

    /// <summary>
    /// The list Reset methods clear the list in place, so that same instance is emptied, including
    /// one assigned through the setter and shared elsewhere.
    /// </summary>
    public void ResetDllsToRegister()
    {
      DllsToRegister.Clear();
    }

    public void ResetExecuteAfter()
    {
      ExecuteAfter.Clear();
    }

    public void ResetExtensionsToAssociate()
    {
      ExtensionsToAssociate.Clear();
    }

    public void ResetFilesToCopy()
    {
      FilesToCopy.Clear();
    }

    /// <summary>
    /// Returns an empty string, so anything that displays this object through ToString shows no
    /// text.
    /// </summary>
    public override string ToString()
    {
      return string.Empty;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// These helpers adapt each configuration type to the Converter delegates used by
    /// Array.ConvertAll and List.ConvertAll, and each only forwards to the item's own ToString or
    /// Get method.
    /// </summary>
    private string ConvertDllToRegisterConfigurationToString( DllToRegisterConfiguration dllToRegisterConfiguration )
    {
      return dllToRegisterConfiguration.ToString();
    }

    private string ConverExecuteAfterConfigurationToString( ExecuteAfterConfiguration executeAfterConfiguration )
    {
      return executeAfterConfiguration.ToString();
    }

    private ExtensionAssociation ConvertExtensionAssociationConfigurationToExtensionAssociation( ExtensionAssociationConfiguration extensionAssociationConfiguration )
    {
      return extensionAssociationConfiguration.GetExtensionAssociation();
    }

    private FileCopy ConvertFileCopyConfigurationToFileCopy( FileCopyConfiguration fileCopyConfiguration )
    {
      return fileCopyConfiguration.GetFileCopy();
    }

    private ProgramGroupItem ConvertProgramGroupItemConfigurationToProgramGroupItem( ProgramGroupItemConfiguration programGroupItemConfiguration )
    {
      return programGroupItemConfiguration.GetProgramGroupItem();
    }

    private RegistryKey ConvertRegistryKeyConfigurationToRegistryKey( RegistryKeyConfiguration registryKeyConfiguration )
    {
      return registryKeyConfiguration.GetRegistryKey();
    }

    #endregion
  }
}
