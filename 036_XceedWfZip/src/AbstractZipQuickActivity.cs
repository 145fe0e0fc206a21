/*
 * Exposes the password, path-preservation and overwrite settings shared by the Zip activities as
 * workflow dependency properties, plus a QuickDiskRequired event for spanned archives. Execute
 * looks at which handlers are attached to the disk-required, byte-progression and item-progression
 * events. For each kind that has at least one handler, it stores a matching callback delegate in
 * an internal field. A derived activity calls this Execute first and then passes those fields to
 * its QuickZip call, so the zip library reaches subscribers through DiskRequiredCallback or the
 * inherited progression methods.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Workflow.ComponentModel;
using static Xceed.Zip.QuickZip;

namespace Xceed.Wf.Zip
{
  /// <summary>
  /// Subclasses read Password, PreservePaths, ReplaceExistingFiles and the three callback fields
  /// after calling base Execute; the callback fields are only assigned during Execute.
  /// </summary>
  public abstract class AbstractZipQuickActivity : AbstractQuickActivity
  {
    /// <summary>
    /// The value lives in the activity's dependency property store, not in a field. The
    /// DefaultValue here matches the PropertyMetadata default of string.Empty, which the designer
    /// uses to decide whether to serialize the value.
    /// </summary>
    [Description( "The password that will be used to encrypt or decrypt the files." )]
    [Category( "Configuration" )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [PasswordPropertyText( true )]
    [DefaultValue( "" )]
    public string Password
    {
      get
      {
        return ( string )GetValue( PasswordProperty );
      }

      set
      {
        SetValue( PasswordProperty, value );
      }
    }

    [Description( "Indicates whether the directory structure should be preserved." )]
    [Category( "Configuration" )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( false )]
    public bool PreservePaths
    {
      get
      {
        return ( bool )GetValue( PreservePathsProperty );
      }

      set
      {
        SetValue( PreservePathsProperty, value );
      }
    }

    [Description( "Indicates whether existing files should be overwritten." )]
    [Category( "Configuration" )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( false )]
    public bool ReplaceExistingFiles
    {
      get
      {
        return ( bool )GetValue( ReplaceExistingFilesProperty );
      }

      set
      {
        SetValue( ReplaceExistingFilesProperty, value );
      }
    }

    [Description( "Called when a disk is required for a spanned Zip archive." )]
    [Category( "Handlers" )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public event EventHandler<QuickDiskRequiredEventArgs> QuickDiskRequired
    {
      add
      {
        this.AddHandler( QuickDiskRequiredEvent, value );
      }

      remove
      {
        this.RemoveHandler( QuickDiskRequiredEvent, value );
      }
    }

    /// <summary>
    /// Adapts the QuickZip disk-required callback signature to the event. The three arguments are
    /// wrapped in one QuickDiskRequiredEventArgs instance that every handler receives. Handlers run
    /// synchronously, so an exception from one stops the rest and propagates into the zip call.
    /// </summary>
    internal bool DiskRequiredCallback( string zipFileName, int diskNumber, object userParams )
    {
      QuickDiskRequiredEventArgs e
        = new QuickDiskRequiredEventArgs( zipFileName, diskNumber, userParams );

      EventHandler<QuickDiskRequiredEventArgs>[] invocationList
        = this.GetInvocationList<EventHandler<QuickDiskRequiredEventArgs>>( QuickDiskRequiredEvent );

      if( ( invocationList != null ) && ( invocationList.Length > 0 ) )
      {
        foreach( EventHandler<QuickDiskRequiredEventArgs> handler in invocationList )
        {
          handler( this, e );
        }
      }

      // The result is true whether or not any handler ran and whatever the handlers did with the
      // event arguments.
      return true;
    }

    /// <summary>
    /// Runs before the derived class starts any zip work. A callback field is set only when its
    /// event has subscribers; otherwise that field is not assigned here.
    /// </summary>
    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      EventHandler<QuickDiskRequiredEventArgs>[] invocationList
        = this.GetInvocationList<EventHandler<QuickDiskRequiredEventArgs>>( QuickDiskRequiredEvent );

      if( ( invocationList != null ) && ( invocationList.Length > 0 ) )
      {
        // Method group conversion binds the delegate to this instance, so QuickZip calls back into
        // this activity's DiskRequiredCallback.
        m_diskRequiredCallback = this.DiskRequiredCallback;
      }

      EventHandler<QuickByteProgressionEventArgs>[] invocationListBytes
        = this.GetInvocationList<EventHandler<QuickByteProgressionEventArgs>>( AbstractQuickActivity.QuickByteProgressionEvent );

      if( ( invocationListBytes != null ) && ( invocationListBytes.Length > 0 ) )
      {
        // ByteProgressionCallback and ItemProgressionCallback are inherited from
        // AbstractQuickActivity.
        m_byteProgressionCallBack = new ByteProgressionCallback( this.ByteProgressionCallback );
      }

      EventHandler<QuickItemProgressionEventArgs>[] invocationListItems
        = this.GetInvocationList<EventHandler<QuickItemProgressionEventArgs>>( AbstractQuickActivity.QuickItemProgressionEvent );

      if( ( invocationListItems != null ) && ( invocationListItems.Length > 0 ) )
      {
        m_itemProgressionCallBack = new ItemProgressionCallback( this.ItemProgressionCallback );
      }

      // The base status is returned unchanged; ZipDecompressQuickActivity ignores it and reports
      // Closed itself.
      return base.Execute( executionContext );
    }

    /// <summary>
    /// Each property is registered once per type with a default that matches its DefaultValue
    /// attribute; keep the two in sync when changing a default.
    /// </summary>
    static public DependencyProperty PasswordProperty
      = DependencyProperty.Register( "Password", typeof( string ), typeof( AbstractZipQuickActivity ), new PropertyMetadata( string.Empty ) );

    static public DependencyProperty PreservePathsProperty
      = DependencyProperty.Register( "PreservePaths", typeof( bool ), typeof( AbstractZipQuickActivity ), new PropertyMetadata( false ) );

    static public DependencyProperty ReplaceExistingFilesProperty
      = DependencyProperty.Register( "ReplaceExistingFiles", typeof( bool ), typeof( AbstractZipQuickActivity ), new PropertyMetadata( false ) );

    /// <summary>
    /// Registered without metadata; it serves only as the key for AddHandler, RemoveHandler and
    /// GetInvocationList.
    /// </summary>
    static public DependencyProperty QuickDiskRequiredEvent
      = DependencyProperty.Register( "QuickDiskRequired", typeof( EventHandler<QuickDiskRequiredEventArgs> ), typeof( AbstractZipQuickActivity ) );

    /// <summary>
    /// Internal so derived activities in this assembly can pass them straight to QuickZip methods.
    /// </summary>
    internal DiskRequiredCallback m_diskRequiredCallback;
    internal ByteProgressionCallback m_byteProgressionCallBack;
    internal ItemProgressionCallback m_itemProgressionCallBack;
  }
}
