/*
 * REPLACEMENT for the maker's Xceed.Tar (QuickTar, Licenser), built on SharpZipLib's tar support.
 * Only what the Tar quick activities call. Xceed.Tar.Licenser refuses every key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using ICSharpCode.SharpZipLib.Tar;

namespace Xceed.Tar
{
  public static class Licenser
  {
    public static string LicenseKey
    {
      // The getter always gives an empty string whatever was assigned, while the Xceed licenser
      // returns the key it holds.
      get { return string.Empty; }
      set { throw new LicenseException( typeof( Licenser ), null, "The license key is invalid." ); }
    }
  }

  public static class QuickTar
  {
    private static bool Matches( string name, string[] filters )
    {
      if( filters == null || filters.Length == 0 )
        return true;
      foreach( string filter in filters )
      {
        string pattern = "^" + System.Text.RegularExpressions.Regex.Escape( Path.GetFileName( filter ) ).Replace( "\\*", ".*" ).Replace( "\\?", "." ) + "$";
        if( System.Text.RegularExpressions.Regex.IsMatch( Path.GetFileName( name ), pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase ) )
          return true;
      }
      return false;
    }

    public delegate void ByteProgressionCallback( string currentFileName, long currentFileBytesProcessed, long currentFileTotalBytes, byte currentFilePercent, long allFilesBytesProcessed, long allFilesTotalBytes, byte allFilesPercent, object userParams );
    public delegate void ItemProgressionCallback( string currentFileName, long allFilesBytesProcessed, long allFilesTotalBytes, byte allFilesPercent, ref bool abort, object userParams );

    private static byte Percent( long done, long total )
    {
      return (byte)( total <= 0 ? 100 : Math.Min( 100, done * 100 / total ) );
    }

    // Calls itemProgression before an item and byteProgression once its bytes are written; false when a handler aborts.
    private static bool Progress( string name, long size, ref long processed, long total, Action write, ByteProgressionCallback byteProgression, ItemProgressionCallback itemProgression, object userParams )
    {
      bool abort = false;
      if( itemProgression != null )
        itemProgression( name, processed, total, Percent( processed, total ), ref abort, userParams );
      if( abort )
        return false;
      write();
      processed += size;
      if( byteProgression != null )
        byteProgression( name, size, size, 100, processed, total, Percent( processed, total ), userParams );
      return true;
    }

    // The archive's entries that match the filters, in order; the caller reads an entry's contents from input before asking for the next.
    private static IEnumerable<TarEntry> Entries( TarInputStream input, string[] filters )
    {
      TarEntry entry;
      while( ( entry = input.GetNextEntry() ) != null )
        if( Matches( entry.Name, filters ) )
          yield return entry;
    }

    public static void Tar( string tarFileName, bool recursive, bool preservePaths, ByteProgressionCallback byteProgression, ItemProgressionCallback itemProgression,
      object userParams, params string[] filesToTar )
    {
      var entries = new List<TarEntry>();
      long total = 0, processed = 0;
      foreach( string filter in filesToTar )
      {
        string folder = Path.GetDirectoryName( filter );
        folder = string.IsNullOrEmpty( folder ) ? "." : folder;
        foreach( string file in Directory.GetFiles( folder, Path.GetFileName( filter ), recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly ) )
        {
          TarEntry entry = TarEntry.CreateEntryFromFile( file );
          entry.Name = preservePaths ? file.Substring( folder.Length ).TrimStart( Path.DirectorySeparatorChar, '/' ).Replace( '\\', '/' ) : Path.GetFileName( file );
          entries.Add( entry );
          total += entry.Size;
        }
      }

      using( var archive = TarArchive.CreateOutputTarArchive( File.Create( tarFileName ) ) )
        foreach( TarEntry entry in entries )
          if( !Progress( entry.File, entry.Size, ref processed, total, () => archive.WriteEntry( entry, false ), byteProgression, itemProgression, userParams ) )
            break;
    }

    public static void Untar( string tarFileName, string destinationFolder, bool replaceExistingFiles, bool preservePaths, ByteProgressionCallback byteProgression,
      ItemProgressionCallback itemProgression, object userParams, params string[] filesToUntar )
    {
      long total = 0, processed = 0;
      using( var input = new TarInputStream( File.OpenRead( tarFileName ), null ) )
        foreach( TarEntry entry in Entries( input, filesToUntar ) )
          total += entry.IsDirectory ? 0 : entry.Size;

      using( var input = new TarInputStream( File.OpenRead( tarFileName ), null ) )
      {
        foreach( TarEntry entry in Entries( input, filesToUntar ) )
        {
          if( entry.IsDirectory )
            continue;
          string target = Path.Combine( destinationFolder, preservePaths ? entry.Name : Path.GetFileName( entry.Name ) );
          if( File.Exists( target ) && !replaceExistingFiles )
            continue;
          Directory.CreateDirectory( Path.GetDirectoryName( target ) );
          Action write = () =>
          {
            using( var output = File.Create( target ) )
              input.CopyEntryContents( output );
          };
          if( !Progress( entry.Name, entry.Size, ref processed, total, write, byteProgression, itemProgression, userParams ) )
            break;
        }
      }
    }

    public static string[] GetTarContents( string tarFileName, params string[] filters )
    {
      var names = new List<string>();
      using( var input = new TarInputStream( File.OpenRead( tarFileName ), null ) )
        foreach( TarEntry entry in Entries( input, filters ) )
          names.Add( entry.Name );
      return names.ToArray();
    }

    public static void Remove( string tarFileName, params string[] filesToRemove )
    {
      string temp = tarFileName + ".tmp";
      using( var input = new TarInputStream( File.OpenRead( tarFileName ), null ) )
      using( var output = new TarOutputStream( File.Create( temp ), null ) )
      {
        TarEntry entry;
        while( ( entry = input.GetNextEntry() ) != null )
        {
          if( Matches( entry.Name, filesToRemove ) )
            continue;
          output.PutNextEntry( entry );
          input.CopyEntryContents( output );
          output.CloseEntry();
        }
      }
      File.Delete( tarFileName );
      File.Move( temp, tarFileName );
    }
  }
}
