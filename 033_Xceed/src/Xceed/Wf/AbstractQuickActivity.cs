/*
 * Abstract workflow activity that keeps its settings (file name, filters, recursion flag, user
 * data) and two sets of progress handlers in dependency properties, not in fields. Derived
 * activities call the protected callbacks while they work. Each callback wraps its arguments in an
 * event args object and invokes every registered handler in turn on the calling thread. The item
 * callback also returns an abort request to its caller through its ref parameter once all handlers
 * have run.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Xml.Serialization;

namespace Xceed.Wf
{
  /// <summary>
  /// The validator attribute makes workflow validation run QuickActivityValidator against every
  /// instance of a derived activity.
  /// </summary>
  [ActivityValidator( typeof( QuickActivityValidator ) )]
  public abstract class AbstractQuickActivity : Activity
  {
    // Dependency Properties
    public static DependencyProperty FileNameProperty
       = DependencyProperty.Register( "FileName", typeof( string ), typeof( AbstractQuickActivity ),
           new PropertyMetadata( string.Empty ) );

    /// <summary>
    /// Registered without metadata, so FileFilters reads null until something sets it;
    /// ResetFileFilters stores an empty array instead.
    /// </summary>
    public static DependencyProperty FileFiltersProperty
       = DependencyProperty.Register( "FileFilters", typeof( string [ ] ), typeof( AbstractQuickActivity ) );

    /// <summary>
    /// The metadata default of true matches the DefaultValue attribute on Recursive, and it lets
    /// the getter unbox a bool even when nothing was set.
    /// </summary>
    public static DependencyProperty RecursiveProperty
       = DependencyProperty.Register( "Recursive", typeof( bool ), typeof( AbstractQuickActivity ),
           new PropertyMetadata( true ) );

    public static DependencyProperty UserParamsProperty
       = DependencyProperty.Register( "UserParams", typeof( object ), typeof( AbstractQuickActivity ) );

    /// <summary>
    /// Used as an event key rather than a value: AddHandler stores delegates under it, and the
    /// callbacks read them back with GetInvocationList.
    /// </summary>
    public static DependencyProperty QuickByteProgressionEvent
       = DependencyProperty.Register( "QuickByteProgression", typeof( EventHandler<QuickByteProgressionEventArgs> ), typeof( AbstractQuickActivity ) );

    public static DependencyProperty QuickItemProgressionEvent
       = DependencyProperty.Register( "QuickItemProgression", typeof( EventHandler<QuickItemProgressionEventArgs> ), typeof( AbstractQuickActivity ) );

    protected AbstractQuickActivity()
    {
    }

    [DescriptionAttribute( "Raised for every 64k of bytes processed when an item is being processed." )]
    [CategoryAttribute( "Handlers" )]
    [BrowsableAttribute( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public event EventHandler<QuickByteProgressionEventArgs> QuickByteProgression
    {
      // Handlers go into the activity's dependency property store, so they live with the other
      // activity data instead of in a delegate field.
      add
      {
        this.AddHandler( AbstractQuickActivity.QuickByteProgressionEvent, value );
      }
      remove
      {
        this.RemoveHandler( AbstractQuickActivity.QuickByteProgressionEvent, value );
      }
    }

    [DescriptionAttribute( "Raised every time an item is about to be processed.")]
    [CategoryAttribute( "Handlers" )]
    [BrowsableAttribute( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public event EventHandler<QuickItemProgressionEventArgs> QuickItemProgression
    {
      add
      {
        this.AddHandler( AbstractQuickActivity.QuickItemProgressionEvent, value );
      }
      remove
      {
        this.RemoveHandler( AbstractQuickActivity.QuickItemProgressionEvent, value );
      }
    }

    [DescriptionAttribute( "The fully qualified path and name of the archive or compressed file to work with." )]
    [CategoryAttribute( "Configuration" )]
    [DefaultValueAttribute( "" )]
    [BrowsableAttribute( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public string FileName
    {
      get
      {
        // The metadata default is string.Empty, so an unset FileName reads as empty, not null.
        return (string)this.GetValue( AbstractQuickActivity.FileNameProperty );
      }

      set
      {
        this.SetValue( AbstractQuickActivity.FileNameProperty, value );
      }
    }

    [DescriptionAttribute( "A list of filters to apply to the files being processed." )]
    [CategoryAttribute( "Configuration" )]
    [BrowsableAttribute( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public string[] FileFilters
    {
      get
      {
        return (string [ ])this.GetValue( AbstractQuickActivity.FileFiltersProperty );
      }

      set
      {
        this.SetValue( AbstractQuickActivity.FileFiltersProperty, value );
      }
    }

    /// <summary>
    /// Named after the designer Reset pattern for FileFilters; it leaves an empty array rather than
    /// clearing the value to null.
    /// </summary>
    public void ResetFileFilters()
    {
      this.FileFilters = new string[ 0 ];
    }

    [DescriptionAttribute( "Indicates whether items in sub-folders should be processed." )]
    [CategoryAttribute( "Configuration" )]
    [DefaultValueAttribute( true )]
    [BrowsableAttribute( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public bool Recursive
    {
      get
      {
        return (bool)this.GetValue( AbstractQuickActivity.RecursiveProperty );
      }

      set
      {
        this.SetValue( AbstractQuickActivity.RecursiveProperty, value );
      }
    }

    [DescriptionAttribute( "User-defined data that will be passed to the activity's event handlers." )]
    [CategoryAttribute( "Configuration" )]
    [DefaultValueAttribute( null )]
    [BrowsableAttribute( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public object UserParams
    {
      get
      {
        return this.GetValue( AbstractQuickActivity.UserParamsProperty );
      }

      set
      {
        this.SetValue( AbstractQuickActivity.UserParamsProperty, value );
      }
    }

    /// <summary>
    /// Copies the seven progress figures into a single QuickByteProgressionEventArgs that all
    /// handlers share, so a handler must not count on receiving its own copy.
    /// </summary>
    protected void ByteProgressionCallback( string currentFileName,
                                            long currentFileBytesProcessed,
                                            long currentFileTotalBytes,
                                            byte currentFilePercent,
                                            long allFilesBytesProcessed,
                                            long allFilesTotalBytes,
                                            byte allfilesPercent,
                                            object userParams )
    {
      QuickByteProgressionEventArgs eventArgs
         = new QuickByteProgressionEventArgs( currentFileName,
                                              currentFileBytesProcessed,
                                              currentFileTotalBytes,
                                              currentFilePercent,
                                              allFilesBytesProcessed,
                                              allFilesTotalBytes,
                                              allfilesPercent );

      EventHandler<QuickByteProgressionEventArgs>[] handlerList
         = this.GetInvocationList<EventHandler<QuickByteProgressionEventArgs>>( QuickByteProgressionEvent );

      // The null test protects the foreach; when no handler is registered the method returns
      // without doing anything.
      if( handlerList != null && handlerList.Length > 0 )
      {
        foreach( EventHandler<QuickByteProgressionEventArgs> handler in handlerList )
        {
          handler( this, eventArgs );
        }
      }
    }

    /// <summary>
    /// The args start with the caller's abort value, so handlers see the current request. Because
    /// one args object is shared, a later handler sees, and can undo, an abort set by an earlier
    /// one.
    /// </summary>
    protected void ItemProgressionCallback( string currentFileName,
                                            long allFilesBytesProcessed,
                                            long allFilesTotalBytes,
                                            byte allFilesPercent,
                                            ref bool abort,
                                            object userParams )
    {
      QuickItemProgressionEventArgs eventArgs
         = new QuickItemProgressionEventArgs( currentFileName,
                                              allFilesBytesProcessed,
                                              allFilesTotalBytes,
                                              allFilesPercent,
                                              abort );

      EventHandler<QuickItemProgressionEventArgs>[] handlerList
         = this.GetInvocationList<EventHandler<QuickItemProgressionEventArgs>>( QuickItemProgressionEvent );

      // If a handler throws, the remaining handlers are skipped and the exception leaves before
      // abort is copied back, so the caller's value stays as it was.
      if( handlerList != null && handlerList.Length > 0 )
      {
        foreach( EventHandler<QuickItemProgressionEventArgs> handler in handlerList )
        {
          handler( this, eventArgs );
        }
      }

      // Get the value back from the event args
      abort = eventArgs.Abort;
    }
  }
}
