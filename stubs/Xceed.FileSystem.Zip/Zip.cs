/*
 * STAND-IN for the maker's Xceed.Zip component (Licenser, QuickZip, QuickZipItem, ZipArchive,
 * ZippedFolder, SfxPrefix, the QuickZip callbacks and enums). Only the members the callers use;
 * archives are read and written with System.IO.Compression. Xceed.Zip.Licenser refuses every key.
 * Not done here: encryption (a password), split (spanned) archives, BZip2 / Deflated64 entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using Xceed.Compression;
using Xceed.FileSystem;

namespace Xceed.Zip
{
  public static class Licenser
  {
    public static string LicenseKey
    {
      get { return string.Empty; }
      set { throw new LicenseException( typeof( Licenser ), null, "The license key is invalid." ); }
    }
  }

  public enum EncryptionMethod
  {
    Standard = 0,
    WinZipAes = 1
  }

  public enum SplitNameFormat
  {
    PkZip = 0
  }

  /// <summary>Bytes written in front of an archive to make it self-extracting.</summary>
  public abstract class SfxPrefix
  {
    public abstract void WriteTo( Stream stream );
  }

  public class QuickZipItem
  {
    public QuickZipItem( string fullName, long size, DateTime lastWriteDateTime )
    {
      this.FullName = fullName;
      this.Size = size;
      this.LastWriteDateTime = lastWriteDateTime;
    }

    public string FullName { get; private set; }
    public long Size { get; private set; }
    public DateTime LastWriteDateTime { get; private set; }
  }

  public class ZippedFolder : AbstractFolder
  {
    internal ZippedFolder( ZipArchive archive, string path )
    {
      m_archive = archive;
      m_path = path;
    }

    public override string Name => m_path.Length == 0 ? string.Empty : Path.GetFileName( m_path );
    public override string FullName => "\\" + m_path.Replace( '/', '\\' );
    public override AbstractFolder ParentFolder
      => m_path.Length == 0 ? null : new ZippedFolder( this.Archive, Path.GetDirectoryName( m_path.Replace( '/', '\\' ) ) ?? string.Empty );

    public override bool Exists
    {
      get
      {
        if( !this.Archive.ZipFile.Exists )
          return false;
        if( m_path.Length == 0 )
          return true;
        using( var zip = new System.IO.Compression.ZipArchive( this.Archive.ZipFile.OpenRead(), ZipArchiveMode.Read ) )
          foreach( ZipArchiveEntry entry in zip.Entries )
            if( entry.FullName.Replace( '\\', '/' ).StartsWith( m_path.Replace( '\\', '/' ).TrimEnd( '/' ) + "/", StringComparison.OrdinalIgnoreCase ) )
              return true;
        return false;
      }
    }

    public override bool IsSameAs( FileSystemItem item )
    {
      ZippedFolder folder = item as ZippedFolder;
      return folder != null && folder.Archive.ZipFile.IsSameAs( this.Archive.ZipFile ) && base.IsSameAs( item );
    }

    // Null for the archive itself.
    private ZipArchive Archive => m_archive ?? ( ZipArchive )this;
    private ZipArchive m_archive;
    private string m_path;
  }

  /// <summary>The root folder of a zip file.</summary>
  public class ZipArchive : ZippedFolder
  {
    public ZipArchive( AbstractFile zipFile )
      : base( null, string.Empty )
    {
      if( zipFile == null )
        throw new ArgumentNullException( "zipFile" );
      this.ZipFile = zipFile;
    }

    public AbstractFile ZipFile { get; private set; }
    public override string Name => this.ZipFile.Name;
  }

  public static class QuickZip
  {
    public delegate bool DiskRequiredCallback( string zipFileName, int diskNumber, object userParams );

    public delegate void ByteProgressionCallback( string currentFileName, long currentFileBytesProcessed, long currentFileTotalBytes,
      byte currentFilePercent, long allFilesBytesProcessed, long allFilesTotalBytes, byte allFilesPercent, object userParams );

    public delegate void ItemProgressionCallback( string currentFileName, long allFilesBytesProcessed, long allFilesTotalBytes,
      byte allFilesPercent, ref bool abort, object userParams );

    public static void Zip( string zipFileName, string password, EncryptionMethod encryptionMethod, CompressionMethod compressionMethod,
      bool replaceExistingFiles, bool recursive, bool preservePaths, long splitSize, SplitNameFormat splitNameFormat, SfxPrefix sfxPrefix,
      DiskRequiredCallback diskRequired, ByteProgressionCallback byteProgression, ItemProgressionCallback itemProgression,
      object userParams, params string[] filesToZip )
    {
      if( !string.IsNullOrEmpty( password ) )
        throw new NotSupportedException( "This replacement does not encrypt." );
      if( splitSize > 0 )
        throw new NotSupportedException( "This replacement does not split archives." );

      System.IO.Compression.CompressionLevel level;
      if( compressionMethod == CompressionMethod.Stored )
        level = System.IO.Compression.CompressionLevel.NoCompression;
      else if( compressionMethod == CompressionMethod.Deflated )
        level = System.IO.Compression.CompressionLevel.Optimal;
      else
        throw new NotSupportedException( "This replacement only stores or deflates." );

      // (full path, entry name) of every file the filters select.
      var files = new List<KeyValuePair<string, string>>();
      long total = 0;
      foreach( string filter in filesToZip ?? new string[ 0 ] )
      {
        string folder = Path.GetDirectoryName( filter );
        folder = string.IsNullOrEmpty( folder ) ? "." : folder;
        string pattern = Path.GetFileName( filter );
        foreach( string file in Directory.GetFiles( folder, pattern.Length == 0 ? "*" : pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly ) )
        {
          string entryName = preservePaths ? file.Substring( folder.Length ).TrimStart( '\\', '/' ) : Path.GetFileName( file );
          files.Add( new KeyValuePair<string, string>( file, entryName.Replace( '\\', '/' ) ) );
          total += new FileInfo( file ).Length;
        }
      }

      bool exists = File.Exists( zipFileName );
      using( var stream = new FileStream( zipFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite ) )
      {
        if( !exists && sfxPrefix != null )
          sfxPrefix.WriteTo( stream );

        using( var zip = new System.IO.Compression.ZipArchive( stream, exists ? ZipArchiveMode.Update : ZipArchiveMode.Create ) )
        {
          long processed = 0;
          foreach( var file in files )
          {
            bool abort = false;
            if( itemProgression != null )
              itemProgression( file.Key, processed, total, Percent( processed, total ), ref abort, userParams );
            if( abort )
              break;

            if( exists )
            {
              ZipArchiveEntry old = zip.GetEntry( file.Value );
              if( old != null )
              {
                if( !replaceExistingFiles )
                  continue;
                old.Delete();
              }
            }

            zip.CreateEntryFromFile( file.Key, file.Value, level );
            long length = new FileInfo( file.Key ).Length;
            processed += length;
            if( byteProgression != null )
              byteProgression( file.Key, length, length, 100, processed, total, Percent( processed, total ), userParams );
          }
        }
      }
    }

    public static void Unzip( string zipFileName, string destinationFolder, string password, bool replaceExistingFiles, bool recursive,
      bool preservePaths, DiskRequiredCallback diskRequired, ByteProgressionCallback byteProgression, ItemProgressionCallback itemProgression,
      object userParams, params string[] filesToUnzip )
    {
      using( var zip = System.IO.Compression.ZipFile.OpenRead( zipFileName ) )
      {
        var entries = Select( zip, recursive, filesToUnzip );
        long total = 0, processed = 0;
        foreach( ZipArchiveEntry entry in entries )
          total += entry.Length;

        foreach( ZipArchiveEntry entry in entries )
        {
          bool abort = false;
          if( itemProgression != null )
            itemProgression( entry.FullName, processed, total, Percent( processed, total ), ref abort, userParams );
          if( abort )
            break;

          string target = Path.Combine( destinationFolder, preservePaths ? entry.FullName.Replace( '/', Path.DirectorySeparatorChar ) : entry.Name );
          if( File.Exists( target ) && !replaceExistingFiles )
            continue;
          Directory.CreateDirectory( Path.GetDirectoryName( target ) );
          entry.ExtractToFile( target, true );
          processed += entry.Length;
          if( byteProgression != null )
            byteProgression( entry.FullName, entry.Length, entry.Length, 100, processed, total, Percent( processed, total ), userParams );
        }
      }
    }

    public static QuickZipItem[] GetZipContents( string zipFileName, bool recursive, params string[] filesToList )
    {
      var items = new List<QuickZipItem>();
      using( var zip = System.IO.Compression.ZipFile.OpenRead( zipFileName ) )
        foreach( ZipArchiveEntry entry in Select( zip, recursive, filesToList ) )
          items.Add( new QuickZipItem( entry.FullName, entry.Length, entry.LastWriteTime.LocalDateTime ) );
      return items.ToArray();
    }

    public static void Remove( string zipFileName, bool recursive, params string[] filesToRemove )
    {
      using( var zip = System.IO.Compression.ZipFile.Open( zipFileName, ZipArchiveMode.Update ) )
        foreach( ZipArchiveEntry entry in Select( zip, recursive, filesToRemove ) )
          entry.Delete();
    }

    /// <summary>Entries (no folder entries) whose name matches a filter; without recursion, only the root ones.</summary>
    private static List<ZipArchiveEntry> Select( System.IO.Compression.ZipArchive zip, bool recursive, string[] filters )
    {
      var selected = new List<ZipArchiveEntry>();
      foreach( ZipArchiveEntry entry in zip.Entries )
      {
        if( entry.Name.Length == 0 || ( !recursive && entry.FullName.IndexOf( '/' ) >= 0 ) )
          continue;
        if( Matches( entry.Name, filters ) )
          selected.Add( entry );
      }
      return selected;
    }

    private static bool Matches( string name, string[] filters )
    {
      if( filters == null || filters.Length == 0 )
        return true;
      foreach( string filter in filters )
      {
        string pattern = "^" + Regex.Escape( Path.GetFileName( filter ) ).Replace( "\\*", ".*" ).Replace( "\\?", "." ) + "$";
        // "*.*" also selects names without a dot, as on Windows.
        if( Regex.IsMatch( name, pattern, RegexOptions.IgnoreCase ) || Path.GetFileName( filter ) == "*.*" )
          return true;
      }
      return false;
    }

    private static byte Percent( long processed, long total ) => total == 0 ? ( byte )100 : ( byte )( processed * 100 / total );
  }
}
