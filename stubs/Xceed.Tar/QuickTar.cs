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

    public static void Tar( string tarFileName, bool recursive, bool preservePaths, params string[] filesToTar )
    {
      using( var archive = TarArchive.CreateOutputTarArchive( File.Create( tarFileName ) ) )
      {
        foreach( string filter in filesToTar )
        {
          string folder = Path.GetDirectoryName( filter );
          folder = string.IsNullOrEmpty( folder ) ? "." : folder;
          foreach( string file in Directory.GetFiles( folder, Path.GetFileName( filter ), recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly ) )
          {
            TarEntry entry = TarEntry.CreateEntryFromFile( file );
            entry.Name = preservePaths ? file.Substring( folder.Length ).TrimStart( Path.DirectorySeparatorChar, '/' ).Replace( '\\', '/' ) : Path.GetFileName( file );
            archive.WriteEntry( entry, false );
          }
        }
      }
    }

    public static void Untar( string tarFileName, string destinationFolder, bool replaceExistingFiles, bool preservePaths, params string[] filesToUntar )
    {
      using( var input = new TarInputStream( File.OpenRead( tarFileName ), null ) )
      {
        TarEntry entry;
        while( ( entry = input.GetNextEntry() ) != null )
        {
          if( entry.IsDirectory || !Matches( entry.Name, filesToUntar ) )
            continue;
          string target = Path.Combine( destinationFolder, preservePaths ? entry.Name : Path.GetFileName( entry.Name ) );
          if( File.Exists( target ) && !replaceExistingFiles )
            continue;
          Directory.CreateDirectory( Path.GetDirectoryName( target ) );
          using( var output = File.Create( target ) )
            input.CopyEntryContents( output );
        }
      }
    }

    public static string[] GetTarContents( string tarFileName, params string[] filters )
    {
      var names = new List<string>();
      using( var input = new TarInputStream( File.OpenRead( tarFileName ), null ) )
      {
        TarEntry entry;
        while( ( entry = input.GetNextEntry() ) != null )
          if( Matches( entry.Name, filters ) )
            names.Add( entry.Name );
      }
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
