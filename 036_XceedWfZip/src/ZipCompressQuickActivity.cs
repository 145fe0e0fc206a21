/*
 * A workflow activity that compresses files into a zip archive, and can optionally make the
 * archive self-extracting. Its settings are workflow dependency properties, so the designer can
 * bind, serialize and reset them. Execute checks the license and runs the base execution. When
 * UseSfx is set, it builds a self-extractor prefix from SfxConfiguration, after copying the
 * password into it. It then makes a single QuickZip.Zip call with these settings and the inherited
 * callbacks and returns Closed. The class attributes attach the validator, designer and toolbox
 * image.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using Xceed.Utils.Licensing;
using Xceed.Utils.Exceptions;
using Xceed.Zip;
using Xceed.Compression;
using Xceed.FileSystem;
using System.Security.Permissions;
using System.Drawing;

namespace Xceed.Wf.Zip
{
  [ActivityValidator( typeof( ZipCompressQuickActivityValidator ) )]
  [ToolboxBitmap( typeof( ZipCompressQuickActivity ), "Xceed.Wf.Zip.gif" )]
  [Description( "Enables compressing files into a Zip archive." )]
  [Designer( typeof( ZipCompressQuickActivityDesigner ), typeof( IDesigner ) )]
  public class ZipCompressQuickActivity : AbstractZipQuickActivity
  {
    public ZipCompressQuickActivity()
      : base()
    {
      // SfxConfigurationProperty is registered without a default value. Creating an object here
      // means Execute and the validator, which read its members directly, find an object on a new
      // instance.
      this.SfxConfiguration = new Sfx.SfxConfiguration();
    }

    /// <summary>
    /// The DefaultValue attribute matches the registered default of Deflated, so the designer
    /// treats Deflated as unchanged when it serializes or resets the property.
    /// </summary>
    public static DependencyProperty CompressionMethodProperty = DependencyProperty.Register( "CompressionMethod", typeof( Xceed.Compression.CompressionMethod ), typeof( ZipCompressQuickActivity ), new PropertyMetadata( Xceed.Compression.CompressionMethod.Deflated ) );
    [Browsable( true )]
    [Description( "The compression algorithm to be used when compressing data. " )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( Xceed.Compression.CompressionMethod.Deflated )]
    [Category( "Configuration" )]
    public Xceed.Compression.CompressionMethod CompressionMethod
    {
      get
      {
        return ( Xceed.Compression.CompressionMethod )GetValue( CompressionMethodProperty );
      }
      set
      {
        SetValue( CompressionMethodProperty, value );
      }
    }

    public static DependencyProperty EncryptionMethodProperty = DependencyProperty.Register( "EncryptionMethod", typeof( Xceed.Zip.EncryptionMethod ), typeof( ZipCompressQuickActivity ), new PropertyMetadata( Xceed.Zip.EncryptionMethod.Standard ) );
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( Xceed.Zip.EncryptionMethod.Standard )]
    [Category( "Configuration" )]
    [Browsable( true )]
    [Description( "The encryption method that will be used to encrypt the files. If WinZipAes is passed, an encryption strength of 256 will be used." )]
    public Xceed.Zip.EncryptionMethod EncryptionMethod
    {
      get
      {
        return ( Xceed.Zip.EncryptionMethod )GetValue( EncryptionMethodProperty );
      }
      set
      {
        SetValue( EncryptionMethodProperty, value );
      }
    }

    public static DependencyProperty SfxConfigurationProperty = DependencyProperty.Register( "SfxConfiguration", typeof( Wf.Zip.Sfx.SfxConfiguration ), typeof( ZipCompressQuickActivity ) );
    [Browsable( true )]
    [Description( "The properties of a self-extracting zip file created with the Xceed Self-Extractor binary." )]
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    [Category( "Sfx" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public Wf.Zip.Sfx.SfxConfiguration SfxConfiguration
    {
      get
      {
        return ( Wf.Zip.Sfx.SfxConfiguration )GetValue( SfxConfigurationProperty );
      }
      set
      {
        SetValue( SfxConfigurationProperty, value );
      }
    }

    /// <summary>
    /// default(SplitNameFormat) is the enum's zero value. It is used both as the registered default
    /// and as the designer default, so the two stay in step.
    /// </summary>
    public static DependencyProperty SplitNameFormatProperty = DependencyProperty.Register( "SplitNameFormat", typeof( Xceed.Zip.SplitNameFormat ), typeof( ZipCompressQuickActivity ), new PropertyMetadata( default( Xceed.Zip.SplitNameFormat ) ) );
    [Description( "The naming convention the split zip file parts will follow." )]
    [DefaultValue( default( Xceed.Zip.SplitNameFormat ) )]
    [Category( "Configuration" )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public Xceed.Zip.SplitNameFormat SplitNameFormat
    {
      get
      {
        return ( Xceed.Zip.SplitNameFormat )GetValue( SplitNameFormatProperty );
      }
      set
      {
        SetValue( SplitNameFormatProperty, value );
      }
    }

    public static DependencyProperty SplitSizeProperty = DependencyProperty.Register( "SplitSize", typeof( long ), typeof( ZipCompressQuickActivity ), new PropertyMetadata( DependencyPropertyOptions.None ) );
    [Category( "Configuration" )]
    [Description( "The size, in bytes, of each split zip file part that will be created." )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( 0 )]
    public long SplitSize
    {
      get
      {
        return ( long )GetValue( SplitSizeProperty );
      }
      set
      {
        SetValue( SplitSizeProperty, value );
      }
    }

    /// <summary>
    /// While this is false, Execute builds no prefix and passes null to QuickZip.Zip.
    /// </summary>
    public static DependencyProperty UseSfxProperty = DependencyProperty.Register( "UseSfx", typeof( bool ), typeof( ZipCompressQuickActivity ), new PropertyMetadata( false ) );
    [Description( "Indicates whether to use the Xceed Self-Extractor binary to create a self-extracting zip file." )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( false )]
    [Category( "Sfx" )]
    public bool UseSfx
    {
      get
      {
        return ( bool )GetValue( UseSfxProperty );
      }
      set
      {
        SetValue( UseSfxProperty, value );
      }
    }

    /// <summary>
    /// The property grid finds a public Reset&lt;PropertyName&gt; method by reflection. This method
    /// gives SfxConfiguration, which has no DefaultValue attribute, a working Reset command that
    /// installs a fresh configuration.
    /// </summary>
    public void ResetSfxConfiguration()
    {
      this.SfxConfiguration = new Sfx.SfxConfiguration();
    }

    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      // The license check comes before any archive work. If no key has been set, it creates a
      // license from an empty key at run time.
      Licenser.VerifyLicense();

      // The base status is not used; this method always reports Closed itself once the zip call
      // returns.
      base.Execute( executionContext );

      Xceed.Zip.Sfx.XceedSfxPrefix sfxPrefix = null;

      if( this.UseSfx == true )
      {
        // The password is written into the stored configuration object before CreateSfxPrefix
        // runs. The prefix therefore carries the same password that is passed to QuickZip.Zip, and
        // the value stays in the configuration after Execute.
        this.SfxConfiguration.DialogMessagesConfiguration.Password = this.Password;
        sfxPrefix = this.SfxConfiguration.CreateSfxPrefix();
      }

      // The whole archive is written by this one call, which blocks until it finishes. Progress
      // and disk-required notifications go through the callback fields inherited from the base
      // class.
      Xceed.Zip.QuickZip.Zip( this.FileName,
        this.Password,
        this.EncryptionMethod,
        this.CompressionMethod,
        this.ReplaceExistingFiles,
        this.Recursive,
        this.PreservePaths,
        this.SplitSize,
        this.SplitNameFormat,
        sfxPrefix,
        this.m_diskRequiredCallback,
        this.m_byteProgressionCallBack,
        this.m_itemProgressionCallBack,
        this.UserParams,
        this.FileFilters );

      // Returning Closed tells the workflow runtime that the activity finished synchronously
      // inside Execute.
      return ActivityExecutionStatus.Closed;
    }
  }
}
