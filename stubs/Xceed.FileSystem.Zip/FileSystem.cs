/*
 * STAND-IN for the maker's Xceed.FileSystem component (FileSystemItem, AbstractFile, AbstractFolder,
 * DiskFile, DiskFolder, AbstractFileMetadataWrapper, FileSystemEvents...). Only the members the
 * callers use, doing the real work over System.IO.
 */
using System;
using System.IO;

namespace Xceed.FileSystem
{
  /// <summary>
  /// This stub's FileSystemEvents declares no events, so the sessions that OpenRead, OpenWrite and
  /// CreateWrite build carry nothing, and the Do* overrides ignore them. Xceed's FileSystemEvents
  /// raises progression and exception events during such operations.
  /// </summary>
  public class FileSystemEvents
  {
  }

  public class FileSystemEventsSession
  {
    public FileSystemEventsSession( FileSystemEvents events, object userData )
    {
      this.Events = events;
      this.UserData = userData;
    }

    public FileSystemEvents Events { get; private set; }
    public object UserData { get; private set; }
  }

  public class FileSystemException : Exception
  {
    public FileSystemException( string message, FileSystemItem item ) : base( message )
    {
      this.Item = item;
    }

    public FileSystemItem Item { get; private set; }
  }

  public class FileSystemNotSupportedException : FileSystemException
  {
    public FileSystemNotSupportedException( string message, FileSystemItem item ) : base( message, item )
    {
    }
  }

  public abstract class FileSystemItem
  {
    public abstract string Name { get; }
    public abstract string FullName { get; }
    public abstract bool Exists { get; }
    public abstract AbstractFolder ParentFolder { get; }

    public virtual bool HasLastWriteDateTime => false;
    public virtual bool HasLastAccessDateTime => false;
    public virtual bool HasCreationDateTime => false;
    public virtual bool HasAttributes => false;
    public virtual DateTime LastWriteDateTime => DateTime.MinValue;
    public virtual DateTime LastAccessDateTime => DateTime.MinValue;
    public virtual DateTime CreationDateTime => DateTime.MinValue;
    public virtual FileAttributes Attributes => 0;

    /// <summary>Same kind of item (file or folder) at the same place.</summary>
    public virtual bool IsSameAs( FileSystemItem item )
    {
      return item != null
        && ( item is AbstractFile ) == ( this is AbstractFile )
        && string.Equals( this.FullName, item.FullName, StringComparison.OrdinalIgnoreCase );
    }

    public override string ToString() => this.FullName;
  }

  public abstract class AbstractFolder : FileSystemItem
  {
  }

  public abstract class AbstractFile : FileSystemItem
  {
    public abstract long Size { get; }

    public Stream OpenRead() => this.OpenRead( null, null, FileShare.Read, FileOptions.None );

    public Stream OpenWrite( bool overwrite ) => this.OpenWrite( null, null, overwrite, FileShare.None, FileOptions.None );

    public Stream CreateWrite() => this.CreateWrite( null, null, FileShare.None, FileOptions.None );

    public Stream OpenRead( FileSystemEvents events, object userData, FileShare share, FileOptions fileOptions )
    {
      return this.DoOpenRead( new FileSystemEventsSession( events, userData ), share, fileOptions );
    }

    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      return this.DoOpenWrite( new FileSystemEventsSession( events, userData ), overwrite, share, fileOptions );
    }

    public Stream CreateWrite( FileSystemEvents events, object userData, FileShare share, FileOptions fileOptions )
    {
      return this.DoCreateWrite( new FileSystemEventsSession( events, userData ), share, fileOptions );
    }

    protected abstract Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions );
    protected abstract Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions );
    protected abstract Stream DoCreateWrite( FileSystemEventsSession session, FileShare share, FileOptions fileOptions );
  }

  public class DiskFile : AbstractFile
  {
    public DiskFile( string fullName )
    {
      m_info = new FileInfo( fullName );
    }

    public override string Name => m_info.Name;
    public override string FullName => m_info.FullName;
    public override bool Exists { get { m_info.Refresh(); return m_info.Exists; } }
    public override AbstractFolder ParentFolder => m_info.Directory == null ? null : new DiskFolder( m_info.DirectoryName );
    public override long Size { get { m_info.Refresh(); return m_info.Length; } }
    public override bool HasLastWriteDateTime => true;
    public override bool HasLastAccessDateTime => true;
    public override bool HasCreationDateTime => true;
    public override bool HasAttributes => true;
    public override DateTime LastWriteDateTime => File.GetLastWriteTime( this.FullName );
    public override DateTime LastAccessDateTime => File.GetLastAccessTime( this.FullName );
    public override DateTime CreationDateTime => File.GetCreationTime( this.FullName );
    public override FileAttributes Attributes => File.GetAttributes( this.FullName );

    protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      return new FileStream( this.FullName, FileMode.Open, FileAccess.Read, share, 4096, fileOptions );
    }

    protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      return new FileStream( this.FullName, overwrite ? FileMode.Create : FileMode.Append, FileAccess.Write, share, 4096, fileOptions );
    }

    protected override Stream DoCreateWrite( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      return new FileStream( this.FullName, FileMode.CreateNew, FileAccess.Write, share, 4096, fileOptions );
    }

    private FileInfo m_info;
  }

  public class DiskFolder : AbstractFolder
  {
    public DiskFolder( string fullName )
    {
      m_info = new DirectoryInfo( fullName );
    }

    public override string Name => m_info.Name;
    public override string FullName => m_info.FullName.TrimEnd( Path.DirectorySeparatorChar ).Length == 0 ? m_info.FullName : m_info.FullName.TrimEnd( Path.DirectorySeparatorChar );
    public override bool Exists { get { m_info.Refresh(); return m_info.Exists; } }
    public override AbstractFolder ParentFolder => m_info.Parent == null ? null : new DiskFolder( m_info.Parent.FullName );
    public override bool HasLastWriteDateTime => true;
    public override bool HasCreationDateTime => true;
    public override bool HasAttributes => true;
    public override DateTime LastWriteDateTime => Directory.GetLastWriteTime( this.FullName );
    public override DateTime CreationDateTime => Directory.GetCreationTime( this.FullName );
    public override FileAttributes Attributes => File.GetAttributes( this.FullName );

    private DirectoryInfo m_info;
  }

  /// <summary>A file that takes its name, place and dates from a host file and changes only its data.</summary>
  public abstract class AbstractFileMetadataWrapper : AbstractFile
  {
    protected AbstractFileMetadataWrapper( AbstractFile hostFile )
      : this( null, null, hostFile )
    {
    }

    /// <summary>
    /// The events and userData given here are dropped, so a wrapper built this way raises no
    /// events, unlike Xceed's class, which keeps them for its operations.
    /// </summary>
    protected AbstractFileMetadataWrapper( FileSystemEvents events, object userData, AbstractFile hostFile )
    {
      if( hostFile == null )
        throw new ArgumentNullException( "hostFile" );

      m_hostFile = hostFile;
    }

    protected AbstractFile HostFileInternal => m_hostFile;

    public override string Name => m_hostFile.Name;
    public override string FullName => m_hostFile.FullName;
    public override bool Exists => m_hostFile.Exists;
    public override AbstractFolder ParentFolder => m_hostFile.ParentFolder;
    public override long Size => m_hostFile.Size;
    public override bool HasLastWriteDateTime => m_hostFile.HasLastWriteDateTime;
    public override bool HasLastAccessDateTime => m_hostFile.HasLastAccessDateTime;
    public override bool HasCreationDateTime => m_hostFile.HasCreationDateTime;
    public override bool HasAttributes => m_hostFile.HasAttributes;
    public override DateTime LastWriteDateTime => m_hostFile.LastWriteDateTime;
    public override DateTime LastAccessDateTime => m_hostFile.LastAccessDateTime;
    public override DateTime CreationDateTime => m_hostFile.CreationDateTime;
    public override FileAttributes Attributes => m_hostFile.Attributes;

    private AbstractFile m_hostFile;
  }
}
