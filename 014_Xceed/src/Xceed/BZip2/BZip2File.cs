/*
 * Wraps a host file so that streams opened for reading give back decompressed bzip2 data and
 * streams opened for writing compress what is written. Each open method first opens the matching
 * stream on the host file, then wraps it in a BZip2CompressedStream. If building the wrapper
 * throws, the host stream is closed before the exception is rethrown. The write paths compress at
 * the level kept in m_compressionLevel, which every constructor sets through the CompressionLevel
 * property.
 */
#region USAGES


using System.IO;
using Xceed.Compression;
using Xceed.Compression.Formats;
using Xceed.FileSystem;


#endregion USAGES


namespace Xceed.BZip2
{
  /// <summary>
  /// Encapsulates an abstract file which exposes the BZip2 format.
  /// </summary>
  public class BZip2File : AbstractFileMetadataWrapper
  {
    #region PUBLIC CONSTANTS 

    /// <summary>
    /// The default compression level.
    /// </summary>
    public const CompressionLevel DefaultCompressionLevel = Xceed.Compression.CompressionLevel.Normal;

    #endregion PUBLIC CONSTANTS

    public BZip2File( AbstractFile hostFile )
      : this( hostFile, null )
    {
    }

    public BZip2File( AbstractFile hostFile, CompressionLevel? level )
      : base( hostFile )
    {
      // Passing null here stores DefaultCompressionLevel, so the field always holds a concrete
      // level.
      CompressionLevel = level;
    }

    public BZip2File( FileSystemEvents events, object userData, AbstractFile hostFile )
      : this( events, userData, hostFile, null )
    {
    }

    public BZip2File( FileSystemEvents events, object userData, AbstractFile hostFile, 
      CompressionLevel? level )
      : base( events, userData, hostFile )
    {
      CompressionLevel = level;
    }

    #region PUBLIC PROPERTIES 

    /// <summary>
    /// The getter never returns null: setting null and then reading gives back Normal, the default
    /// level.
    /// </summary>
    public CompressionLevel? CompressionLevel
    {
      get
      {
        return m_compressionLevel;
      }
      set
      {
        value = value ?? DefaultCompressionLevel;
        m_compressionLevel = ( CompressionLevel )value;
      }
    }

    #endregion PUBLIC PROPERTIES

    #region PROTECTED METHODS

    protected override Stream DoOpenRead( FileSystemEventsSession session,
      FileShare share, FileOptions fileOptions )
    {
      Stream innerStream = HostFileInternal.OpenRead( session.Events, session.UserData,
        share, fileOptions );

      try
      {
        innerStream = new BZip2CompressedStream( innerStream );
      }
      catch
      {
        // Closes the host stream so it is not left open when building the wrapper fails.
        if( innerStream != null )
          innerStream.Close();
        throw;
      }

      return innerStream;
    }

    protected override Stream DoOpenWrite( FileSystemEventsSession session,
      bool overwrite, FileShare share, FileOptions fileOptions )
    {
      // Appending (overwrite false) is refused before the host file is opened, so a refused call
      // leaves the host untouched.
      if( !overwrite )
        throw new FileSystemNotSupportedException( "Cannot open a BZip2File for appending.",
          this );

      // Any sharing mode other than None is refused, again before the host file is opened.
      if( share != FileShare.None )
        throw new FileSystemNotSupportedException( "Cannot open a BZip2File for writing"
          + " with sharing.", this );

      Stream innerStream = HostFileInternal.OpenWrite( session.Events, session.UserData,
        overwrite, share, fileOptions );

      try
      {
        // Unlike the read path, writing passes the stored level to the compressing stream.
        innerStream = new BZip2CompressedStream( innerStream, m_compressionLevel );
      }
      catch
      {
        if( innerStream != null )
          innerStream.Close();
        throw;
      }

      return innerStream;
    }

    protected override Stream DoCreateWrite( FileSystemEventsSession session,
      FileShare share, FileOptions fileOptions )
    {
      // This is the same sharing check as in DoOpenWrite; there is no overwrite flag to check
      // here.
      if( share != FileShare.None )
        throw new FileSystemNotSupportedException( "Cannot open a BZip2File for writing"
          + " with sharing.", this );

      Stream innerStream = HostFileInternal.CreateWrite( session.Events, session.UserData,
        share, fileOptions );

      try
      {
        innerStream = new BZip2CompressedStream( innerStream, m_compressionLevel );
      }
      catch
      {
        if( innerStream != null )
          innerStream.Close();
        throw;
      }

      return innerStream;
    }

    #endregion PROTECTED METHODS
    #region PRIVATE FIELDS

    /// <summary>
    /// This field is assigned only through the CompressionLevel setter, which replaces null with
    /// the default level.
    /// </summary>
    private CompressionLevel m_compressionLevel;

    #endregion
  }
}
