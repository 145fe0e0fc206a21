// The Tar quick activities named by this part's designers and validators (missing from the part),
// written after the Zip ones: each checks the licence first, then hands its settings to QuickTar
// (archive and extract also hand over the base's progress callbacks, which raise its events).
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using Xceed.Tar;

namespace Xceed.Wf.Tar
{
  /// <summary>
  /// Archive and remove use their own validators, while extract and get-contents use the generic
  /// QuickActivityValidator.
  /// </summary>
  [ActivityValidator( typeof( TarArchiveQuickActivityValidator ) )]
  [Designer( typeof( TarArchiveQuickActivityDesigner ), typeof( System.ComponentModel.Design.IDesigner ) )]
  public class TarArchiveQuickActivity : AbstractQuickActivity
  {
    /// <summary>
    /// The default of true comes from the registration metadata. The DefaultValue attribute below
    /// only tells the designer which value counts as unchanged, so both must be changed together.
    /// </summary>
    public static DependencyProperty PreservePathsProperty = DependencyProperty.Register( "PreservePaths", typeof( bool ), typeof( TarArchiveQuickActivity ), new PropertyMetadata( true ) );

    [DefaultValue( true )]
    [Category( "Configuration" )]
    public bool PreservePaths
    {
      get { return (bool)this.GetValue( PreservePathsProperty ); }
      set { this.SetValue( PreservePathsProperty, value ); }
    }

    /// <summary>
    /// Every Execute in this file calls VerifyLicense before touching any archive, so a failed
    /// licence check stops the activity before QuickTar runs. Each then does its work synchronously
    /// and reports Closed in the same call.
    /// </summary>
    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      Licenser.VerifyLicense();
      // Recursive, UserParams and FileFilters come from the base activity. The two progress
      // callbacks let QuickTar's progress reach the base activity's events.
      QuickTar.Tar( this.FileName, this.Recursive, this.PreservePaths, this.ByteProgressionCallback, this.ItemProgressionCallback, this.UserParams, this.FileFilters );
      return ActivityExecutionStatus.Closed;
    }
  }

  [ActivityValidator( typeof( QuickActivityValidator ) )]
  [Designer( typeof( TarExtractQuickActivityDesigner ), typeof( System.ComponentModel.Design.IDesigner ) )]
  public class TarExtractQuickActivity : AbstractQuickActivity
  {
    /// <summary>
    /// DestinationFolder defaults to an empty string rather than null. ReplaceExistingFiles
    /// defaults to false, and PreservePaths to true as in the archive activity.
    /// </summary>
    public static DependencyProperty DestinationFolderProperty = DependencyProperty.Register( "DestinationFolder", typeof( string ), typeof( TarExtractQuickActivity ), new PropertyMetadata( "" ) );
    public static DependencyProperty ReplaceExistingFilesProperty = DependencyProperty.Register( "ReplaceExistingFiles", typeof( bool ), typeof( TarExtractQuickActivity ), new PropertyMetadata( false ) );
    public static DependencyProperty PreservePathsProperty = DependencyProperty.Register( "PreservePaths", typeof( bool ), typeof( TarExtractQuickActivity ), new PropertyMetadata( true ) );

    [DefaultValue( "" )]
    [Category( "Configuration" )]
    public string DestinationFolder
    {
      get { return (string)this.GetValue( DestinationFolderProperty ); }
      set { this.SetValue( DestinationFolderProperty, value ); }
    }

    [DefaultValue( false )]
    [Category( "Configuration" )]
    public bool ReplaceExistingFiles
    {
      get { return (bool)this.GetValue( ReplaceExistingFilesProperty ); }
      set { this.SetValue( ReplaceExistingFilesProperty, value ); }
    }

    [DefaultValue( true )]
    [Category( "Configuration" )]
    public bool PreservePaths
    {
      get { return (bool)this.GetValue( PreservePathsProperty ); }
      set { this.SetValue( PreservePathsProperty, value ); }
    }

    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      Licenser.VerifyLicense();
      // The argument order differs from Tar: the destination folder and replace flag sit between
      // FileName and PreservePaths.
      QuickTar.Untar( this.FileName, this.DestinationFolder, this.ReplaceExistingFiles, this.PreservePaths, this.ByteProgressionCallback, this.ItemProgressionCallback,
        this.UserParams, this.FileFilters );
      return ActivityExecutionStatus.Closed;
    }
  }

  [ActivityValidator( typeof( QuickActivityValidator ) )]
  [Designer( typeof( TarGetContentsQuickActivityDesigner ), typeof( System.ComponentModel.Design.IDesigner ) )]
  public class TarGetContentsQuickActivity : AbstractQuickActivity
  {
    /// <summary>
    /// Registered without metadata, so Items is null until Execute has run.
    /// </summary>
    public static DependencyProperty ItemsProperty = DependencyProperty.Register( "Items", typeof( string[] ), typeof( TarGetContentsQuickActivity ) );

    [Category( "Results" )]
    public string[] Items
    {
      // There is no public setter; only Execute stores a value, through SetValue.
      get { return (string[])this.GetValue( ItemsProperty ); }
    }

    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      Licenser.VerifyLicense();
      // Items holds whatever GetTarContents returns for the archive, filtered by FileFilters.
      this.SetValue( ItemsProperty, QuickTar.GetTarContents( this.FileName, this.FileFilters ) );
      return ActivityExecutionStatus.Closed;
    }
  }

  [ActivityValidator( typeof( TarRemoveFilesQuickActivityValidator ) )]
  [Designer( typeof( TarRemoveFilesQuickActivityDesigner ), typeof( System.ComponentModel.Design.IDesigner ) )]
  public class TarRemoveFilesQuickActivity : AbstractQuickActivity
  {
    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      Licenser.VerifyLicense();
      // Remove takes only the archive name and the filters. No progress callbacks or UserParams
      // are passed, so this activity raises no progress events.
      QuickTar.Remove( this.FileName, this.FileFilters );
      return ActivityExecutionStatus.Closed;
    }
  }
}
