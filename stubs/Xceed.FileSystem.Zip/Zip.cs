/*
 * STAND-IN for the maker's Xceed.Zip component (Licenser, QuickZip, QuickZipItem, ZipArchive,
 * ZippedFolder, SfxPrefix, the QuickZip callbacks and enums). Only the members the callers use;
 * archives are read and written with SharpZipLib: Stored or Deflated entries, Standard (ZipCrypto)
 * or WinZipAes (AES-256) encryption; a self-extractor's offsets count from the start of the file.
 * Xceed.Zip.Licenser refuses every key.
 * Not done here: split (spanned) archives, BZip2 / Deflated64 entries, and adding AES-encrypted files
 * to an existing archive (SharpZipLib's ZipFile refuses it).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Checksum;
using Xceed.Compression;
using Xceed.FileSystem;
using SharpZip = ICSharpCode.SharpZipLib.Zip;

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
        using( var zip = new SharpZip.ZipFile( this.Archive.ZipFile.OpenRead() ) )
          foreach( SharpZip.ZipEntry entry in zip )
            if( entry.Name.Replace( '\\', '/' ).StartsWith( m_path.Replace( '\\', '/' ).TrimEnd( '/' ) + "/", StringComparison.OrdinalIgnoreCase ) )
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
      if( splitSize > 0 )
        throw new NotSupportedException( "This replacement does not split archives." );
      if( compressionMethod != CompressionMethod.Stored && compressionMethod != CompressionMethod.Deflated )
        throw new NotSupportedException( "This replacement only stores or deflates." );
      password = string.IsNullOrEmpty( password ) ? null : password;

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

      // An existing archive is updated in place, keeping its other entries as they are; a new one is written out whole,
      // behind the self-extractor's prefix if one is given.
      bool exists = File.Exists( zipFileName );
      byte[] prefix = new byte[ 0 ];
      MemoryStream tail = exists ? ReadBehindPrefix( zipFileName, out prefix ) : new MemoryStream();
      if( !exists && sfxPrefix != null )
      {
        var prefixStream = new MemoryStream();
        sfxPrefix.WriteTo( prefixStream );
        prefix = prefixStream.ToArray();
      }
      using( SharpZip.ZipFile update = exists ? new SharpZip.ZipFile( tail ) { Password = password, IsStreamOwner = false } : null )
      {
        using( var output = exists ? null : new SharpZip.ZipOutputStream( tail ) { Password = password, IsStreamOwner = false } )
        {
          if( exists )
            update.BeginUpdate();

          long processed = 0;
          foreach( var file in files )
          {
            bool abort = false;
            if( itemProgression != null )
              itemProgression( file.Key, processed, total, Percent( processed, total ), ref abort, userParams );
            if( abort )
              break;

            long length = new FileInfo( file.Key ).Length;
            var entry = new SharpZip.ZipEntry( file.Value )
            {
              DateTime = File.GetLastWriteTime( file.Key ),
              Size = length,
              CompressionMethod = compressionMethod == CompressionMethod.Stored ? SharpZip.CompressionMethod.Stored : SharpZip.CompressionMethod.Deflated,
              AESKeySize = password != null && encryptionMethod == EncryptionMethod.WinZipAes ? 256 : 0
            };

            if( exists )
            {
              SharpZip.ZipEntry old = update.GetEntry( file.Value );
              if( old != null )
              {
                if( !replaceExistingFiles )
                  continue;
                update.Delete( old );
              }
              update.Add( new SharpZip.StaticDiskDataSource( file.Key ), entry );
            }
            else
            {
              output.PutNextEntry( entry );
              using( var input = File.OpenRead( file.Key ) )
                input.CopyTo( output );
            }

            processed += length;
            if( byteProgression != null )
              byteProgression( file.Key, length, length, 100, processed, total, Percent( processed, total ), userParams );
          }

          if( exists )
            update.CommitUpdate();
        }
      }
      PutBack( zipFileName, prefix, tail );
    }

    public static void Unzip( string zipFileName, string destinationFolder, string password, bool replaceExistingFiles, bool recursive,
      bool preservePaths, DiskRequiredCallback diskRequired, ByteProgressionCallback byteProgression, ItemProgressionCallback itemProgression,
      object userParams, params string[] filesToUnzip )
    {
      using( var zip = new SharpZip.ZipFile( zipFileName ) { Password = string.IsNullOrEmpty( password ) ? null : password } )
      {
        var entries = Select( zip, recursive, filesToUnzip );
        long total = 0, processed = 0;
        foreach( SharpZip.ZipEntry entry in entries )
          total += entry.Size;

        foreach( SharpZip.ZipEntry entry in entries )
        {
          bool abort = false;
          if( itemProgression != null )
            itemProgression( entry.Name, processed, total, Percent( processed, total ), ref abort, userParams );
          if( abort )
            break;

          string target = Path.Combine( destinationFolder, preservePaths ? entry.Name.Replace( '/', Path.DirectorySeparatorChar ) : Path.GetFileName( entry.Name ) );
          if( File.Exists( target ) && !replaceExistingFiles )
            continue;
          Directory.CreateDirectory( Path.GetDirectoryName( target ) );
          Extract( zip, entry, target );
          processed += entry.Size;
          if( byteProgression != null )
            byteProgression( entry.Name, entry.Size, entry.Size, 100, processed, total, Percent( processed, total ), userParams );
        }
      }
    }

    public static QuickZipItem[] GetZipContents( string zipFileName, bool recursive, params string[] filesToList )
    {
      var items = new List<QuickZipItem>();
      using( var zip = new SharpZip.ZipFile( zipFileName ) )
        foreach( SharpZip.ZipEntry entry in Select( zip, recursive, filesToList ) )
          items.Add( new QuickZipItem( entry.Name, entry.Size, entry.DateTime ) );
      return items.ToArray();
    }

    public static void Remove( string zipFileName, bool recursive, params string[] filesToRemove )
    {
      byte[] prefix;
      MemoryStream tail = ReadBehindPrefix( zipFileName, out prefix );
      using( var zip = new SharpZip.ZipFile( tail ) { IsStreamOwner = false } )
      {
        zip.BeginUpdate();
        foreach( SharpZip.ZipEntry entry in Select( zip, recursive, filesToRemove ) )
          zip.Delete( entry );
        zip.CommitUpdate();
      }
      PutBack( zipFileName, prefix, tail );
    }

    /// <summary>
    /// SharpZipLib updates no self-extracting archive, so an update works on the zip behind the prefix, read into
    /// memory as a plain zip; PutBack writes both again. The prefix is what lies before the first entry, whether
    /// the archive's offsets count from the start of the file (the usual layout) or from the prefix's end.
    /// </summary>
    private static MemoryStream ReadBehindPrefix( string zipFileName, out byte[] prefix )
    {
      byte[] data = File.ReadAllBytes( zipFileName );
      int end = FindEndRecord( data );
      int length = 0;
      if( end >= 0 )
      {
        // Where the directory lies, less its recorded offset, is where the offsets count from.
        int directory = end - BitConverter.ToInt32( data, end + 12 );
        int origin = directory - BitConverter.ToInt32( data, end + 16 );
        length = directory;
        foreach( int at in DirectoryEntries( data, end ) )
          length = Math.Min( length, origin + BitConverter.ToInt32( data, at + 42 ) );
        ShiftOffsets( data, end, origin - length );
      }
      prefix = new byte[ length ];
      Array.Copy( data, prefix, length );
      var tail = new MemoryStream();
      tail.Write( data, length, data.Length - length );
      tail.Position = 0;
      return tail;
    }

    /// <summary>Writes the prefix and the zip behind it, with the zip's offsets counted from the start of the file.</summary>
    private static void PutBack( string zipFileName, byte[] prefix, MemoryStream tail )
    {
      byte[] data = tail.ToArray();
      ShiftOffsets( data, FindEndRecord( data ), prefix.Length );
      using( var stream = new FileStream( zipFileName, FileMode.Create ) )
      {
        stream.Write( prefix, 0, prefix.Length );
        stream.Write( data, 0, data.Length );
      }
    }

    /// <summary>Where the end of central directory record starts, or -1.</summary>
    private static int FindEndRecord( byte[] data )
    {
      int end = data.Length - 22;
      while( end >= 0 && BitConverter.ToUInt32( data, end ) != 0x06054b50 )
        end--;
      return end;
    }

    /// <summary>Where each central directory entry starts; the directory ends where the end record starts.</summary>
    private static IEnumerable<int> DirectoryEntries( byte[] data, int end )
    {
      for( int at = end - BitConverter.ToInt32( data, end + 12 ); at < end; at += 46 + BitConverter.ToUInt16( data, at + 28 ) + BitConverter.ToUInt16( data, at + 30 ) + BitConverter.ToUInt16( data, at + 32 ) )
        yield return at;
    }

    /// <summary>Adds a count to the entries' offsets in the central directory and to the directory's own offset.</summary>
    private static void ShiftOffsets( byte[] data, int end, int by )
    {
      if( end < 0 || by == 0 )
        return;
      foreach( int at in DirectoryEntries( data, end ) )
        Array.Copy( BitConverter.GetBytes( BitConverter.ToInt32( data, at + 42 ) + by ), 0, data, at + 42, 4 );
      Array.Copy( BitConverter.GetBytes( BitConverter.ToInt32( data, end + 16 ) + by ), 0, data, end + 16, 4 );
    }

    /// <summary>
    /// Writes an entry out with its date. A wrong password fails on the entry's check value; as a
    /// Standard one lets 1 wrong password in 256 through, the data's CRC is checked too.
    /// </summary>
    private static void Extract( SharpZip.ZipFile zip, SharpZip.ZipEntry entry, string target )
    {
      var crc = new Crc32();
      var buffer = new byte[ 81920 ];
      using( Stream input = zip.GetInputStream( entry ) )
      using( var output = new FileStream( target, FileMode.Create ) )
        for( int count; ( count = input.Read( buffer, 0, buffer.Length ) ) > 0; )
        {
          crc.Update( new ArraySegment<byte>( buffer, 0, count ) );
          output.Write( buffer, 0, count );
        }
      // AES (AE-2) entries store no CRC; their own authentication code stands for it.
      if( entry.AESKeySize == 0 && crc.Value != entry.Crc )
        throw new SharpZip.ZipException( "Wrong password or damaged data in " + entry.Name + "." );
      File.SetLastWriteTime( target, entry.DateTime );
    }

    /// <summary>Entries (no folder entries) whose name matches a filter; without recursion, only the root ones.</summary>
    private static List<SharpZip.ZipEntry> Select( SharpZip.ZipFile zip, bool recursive, string[] filters )
    {
      var selected = new List<SharpZip.ZipEntry>();
      foreach( SharpZip.ZipEntry entry in zip )
      {
        if( !entry.IsFile || ( !recursive && entry.Name.IndexOf( '/' ) >= 0 ) )
          continue;
        if( Matches( Path.GetFileName( entry.Name ), filters ) )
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
