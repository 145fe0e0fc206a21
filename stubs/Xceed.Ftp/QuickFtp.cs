/*
 * REPLACEMENT for the maker's Xceed.Ftp (QuickFtp and the types its callers name), built on
 * FtpWebRequest. Only the members the quick FTP activities call; certificates and proxies are
 * carried but TLS/proxy negotiation is left to FtpWebRequest; folders are told by the server's unix-style
 * LIST lines. Xceed.Ftp.Licenser refuses every key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace Xceed.Ftp
{
  public enum AuthenticationMethod { None, Tls, Ssl }
  public enum DataChannelProtection { Clear, Private }
  public enum RepresentationType { Ascii, Binary }
  public enum TransferMode { Stream, ZLibCompressed }
  [Flags] public enum VerificationFlags { None = 0, IgnoreAll = 0xFF }
  public enum VerificationAction { Accept, Reject }
  [Flags] public enum VerificationStatus { Valid = 0, Invalid = 1 }

  public class Certificate
  {
  }

  public abstract class ProxyClient
  {
    protected ProxyClient( string hostname, int port, string username, string password )
    {
      Hostname = hostname; Port = port; Username = username; Password = password;
    }
    public string Hostname { get; private set; }
    public int Port { get; private set; }
    public string Username { get; private set; }
    public string Password { get; private set; }
  }

  public class HttpProxyClient : ProxyClient
  {
    public HttpProxyClient( string hostname, int port ) : base( hostname, port, null, null ) { }
    public HttpProxyClient( string hostname, int port, string username, string password ) : base( hostname, port, username, password ) { }
  }

  public static class Licenser
  {
    public static string LicenseKey
    {
      get { return string.Empty; }
      // In this stub the key always reads as empty, and every key that is set is refused with a
      // LicenseException; Xceed's Licenser accepts a valid key.
      set { throw new LicenseException( typeof( Licenser ), null, "The license key is invalid." ); }
    }
  }

  public class QuickFtpItem
  {
    public QuickFtpItem( string name, bool isFolder ) { Name = name; IsFolder = isFolder; }
    public string Name { get; private set; }
    public bool IsFolder { get; private set; }
    internal long Size { get; set; }
  }

  public static class QuickFtp
  {
    public delegate void ByteProgressionCallback( string currentFileName, long currentFileBytesProcessed, long currentFileTotalBytes, byte currentFilePercent, long allFilesBytesProcessed, long allFilesTotalBytes, byte allFilesPercent, object userParams );
    public delegate void ItemProgressionCallback( string currentFileName, long allFilesBytesProcessed, long allFilesTotalBytes, byte allFilesPercent, ref bool abort, object userParams );
    public delegate void CertificateReceivedCallback( Certificate serverCertificate, ref VerificationAction verificationAction, ref VerificationFlags verificationFlags, VerificationStatus verificationStatus );
    public delegate void CertificateRequiredCallback( Certificate certificate );

    private static FtpWebRequest Create( string hostname, int port, string username, string password, AuthenticationMethod authenticationMethod,
                                         ProxyClient proxyClient, int timeout, bool passiveTransfer, RepresentationType representationType, string path, string method )
    {
      var request = (FtpWebRequest)WebRequest.Create( new Uri( "ftp://" + hostname + ":" + port + "/" + path.TrimStart( '/' ) ) );
      request.Method = method;
      request.Credentials = new NetworkCredential( username, password );
      // Tls and Ssl both only turn on EnableSsl, which FtpWebRequest runs as explicit TLS. The
      // implicitTls argument of the public methods never reaches here, so the implicit TLS that
      // Xceed's QuickFtp offers is not available.
      request.EnableSsl = authenticationMethod != AuthenticationMethod.None;
      request.UsePassive = passiveTransfer;
      request.UseBinary = representationType == RepresentationType.Binary;
      request.Timeout = timeout * 1000;
      // The proxy's Username and Password are not passed on, and WebProxy is given only the host
      // and port; Xceed's HttpProxyClient authenticates to the proxy with the credentials it is
      // given.
      request.Proxy = ( proxyClient == null ) ? null : new WebProxy( proxyClient.Hostname, proxyClient.Port );
      return request;
    }

    private static bool Matches( string name, string[] fileFilters )
    {
      if( fileFilters == null || fileFilters.Length == 0 )
        return true;
      foreach( string filter in fileFilters )
      {
        string pattern = "^" + Regex.Escape( Path.GetFileName( filter ) ).Replace( "\\*", ".*" ).Replace( "\\?", "." ) + "$";
        if( Regex.IsMatch( name, pattern, RegexOptions.IgnoreCase ) )
          return true;
      }
      return false;
    }

    /// <summary>
    /// Only unix-style LIST lines match. Lines in another layout, such as MS-DOS style listings,
    /// are dropped, so such a server yields no items here, whereas Xceed's QuickFtp also reads the
    /// MS-DOS layout.
    /// </summary>
    private static readonly Regex s_unixListLine = new Regex( @"^(\S)\S*\s+\S+\s+\S+\s+\S+\s+(\d+)\s+\S+\s+\S+\s+\S+\s+(.+)$" );

    // The items of a remote folder from its unix-style LIST lines ('d' in front marks a folder), each named by its remote path.
    private static List<QuickFtpItem> Details( Func<string, string, FtpWebRequest> create, string folder )
    {
      var items = new List<QuickFtpItem>();
      using( var response = create( folder, WebRequestMethods.Ftp.ListDirectoryDetails ).GetResponse() )
      using( var reader = new StreamReader( response.GetResponseStream() ) )
      {
        string line;
        while( ( line = reader.ReadLine() ) != null )
        {
          Match match = s_unixListLine.Match( line );
          if( match.Success && match.Groups[ 3 ].Value != "." && match.Groups[ 3 ].Value != ".." )
            items.Add( new QuickFtpItem( folder.TrimEnd( '/' ) + "/" + match.Groups[ 3 ].Value, match.Groups[ 1 ].Value == "d" ) { Size = long.Parse( match.Groups[ 2 ].Value ) } );
        }
      }
      return items;
    }

    // Adds the items of folder whose names match the filters, and when recursive those of its sub-folders.
    private static void Walk( Func<string, string, FtpWebRequest> create, string folder, string[] filters, bool recursive, List<QuickFtpItem> found )
    {
      foreach( QuickFtpItem item in Details( create, folder ) )
      {
        if( Matches( Path.GetFileName( item.Name ), filters ) )
          found.Add( item );
        if( recursive && item.IsFolder )
          Walk( create, item.Name, filters, true, found );
      }
    }

    private static string RemoteFolder( string filter )
    {
      return ( Path.GetDirectoryName( filter ) ?? string.Empty ).Replace( '\\', '/' );
    }

    private static byte Percent( long done, long total )
    {
      return (byte)( total <= 0 ? 100 : Math.Min( 100, done * 100 / total ) );
    }

    // Copies one file's bytes, reporting them to byteProgression after each read.
    private static void Copy( Stream source, Stream destination, string name, long size, ref long processed, long total, ByteProgressionCallback byteProgression, object userParams )
    {
      var buffer = new byte[ 65536 ];
      long done = 0;
      int read;
      while( ( read = source.Read( buffer, 0, buffer.Length ) ) > 0 )
      {
        destination.Write( buffer, 0, read );
        done += read;
        processed += read;
        if( byteProgression != null )
          byteProgression( name, done, size, Percent( done, size ), processed, total, Percent( processed, total ), userParams );
      }
    }

    public static QuickFtpItem[] GetFtpContents( string hostname, int port, string username, string password, AuthenticationMethod authenticationMethod,
      VerificationFlags verificationFlags, Certificate clientCertificate, DataChannelProtection dataChannelProtection, bool implicitTls, ProxyClient proxyClient,
      int timeout, bool passiveTransfer, RepresentationType representationType, TextWriter traceWriter, string remoteFolder, bool recursive,
      ISynchronizeInvoke synchronizingObject, CertificateReceivedCallback certificateReceived, CertificateRequiredCallback certificateRequired,
      TransferMode transferMode, params string[] fileFilters )
    {
      // verificationFlags, clientCertificate, dataChannelProtection, implicitTls, traceWriter,
      // synchronizingObject, both certificate callbacks and transferMode are never used. As a
      // result nothing is traced, no certificate callback is raised and no ZLib compression is
      // done, while Xceed's QuickFtp honours these arguments. The same holds for Receive, Send and
      // Delete below.
      Func<string, string, FtpWebRequest> create = ( p, m ) => Create( hostname, port, username, password, authenticationMethod, proxyClient, timeout, passiveTransfer, representationType, p, m );
      var items = new List<QuickFtpItem>();
      Walk( create, remoteFolder ?? string.Empty, fileFilters, recursive, items );
      return items.ToArray();
    }

    public static void Receive( string hostname, int port, string username, string password, AuthenticationMethod authenticationMethod,
      VerificationFlags verificationFlags, Certificate clientCertificate, DataChannelProtection dataChannelProtection, bool implicitTls, string localFolder, bool replaceExistingFiles,
      bool recursive, bool preservePaths, ProxyClient proxyClient, int timeout, bool passiveTransfer, RepresentationType representationType, TextWriter traceWriter, ISynchronizeInvoke synchronizingObject,
      CertificateReceivedCallback certificateReceived, CertificateRequiredCallback certificateRequired, ByteProgressionCallback byteProgression, ItemProgressionCallback itemProgression,
      object userParams, TransferMode transferMode, params string[] fileFilters )
    {
      Func<string, string, FtpWebRequest> create = ( p, m ) => Create( hostname, port, username, password, authenticationMethod, proxyClient, timeout, passiveTransfer, representationType, p, m );
      // (remote file, local target) of every file the filters select.
      var files = new List<KeyValuePair<QuickFtpItem, string>>();
      long total = 0, processed = 0;
      foreach( string filter in fileFilters ?? new string[] { "*" } )
      {
        string folder = RemoteFolder( filter );
        var found = new List<QuickFtpItem>();
        Walk( create, folder, new[] { filter }, recursive, found );
        foreach( QuickFtpItem item in found )
          if( !item.IsFolder )
          {
            files.Add( new KeyValuePair<QuickFtpItem, string>( item, Path.Combine( localFolder, preservePaths ? item.Name.Substring( folder.Length ).TrimStart( '/' ) : Path.GetFileName( item.Name ) ) ) );
            total += item.Size;
          }
      }

      foreach( var file in files )
      {
        bool abort = false;
        if( itemProgression != null )
          itemProgression( file.Key.Name, processed, total, Percent( processed, total ), ref abort, userParams );
        if( abort )
          return;
        if( File.Exists( file.Value ) && !replaceExistingFiles )
          continue;
        Directory.CreateDirectory( Path.GetDirectoryName( file.Value ) );
        using( var response = create( file.Key.Name, WebRequestMethods.Ftp.DownloadFile ).GetResponse() )
        using( var source = response.GetResponseStream() )
        using( var destination = File.Create( file.Value ) )
          Copy( source, destination, file.Key.Name, file.Key.Size, ref processed, total, byteProgression, userParams );
      }
    }

    public static void Send( string hostname, int port, string username, string password, AuthenticationMethod authenticationMethod,
      VerificationFlags verificationFlags, Certificate clientCertificate, DataChannelProtection dataChannelProtection, bool implicitTls, string remoteFolder, bool replaceExistingFiles,
      bool recursive, bool preservePaths, ProxyClient proxyClient, int timeout, bool passiveTransfer, RepresentationType representationType, TextWriter traceWriter, ISynchronizeInvoke synchronizingObject,
      CertificateReceivedCallback certificateReceived, CertificateRequiredCallback certificateRequired, ByteProgressionCallback byteProgression, ItemProgressionCallback itemProgression,
      object userParams, TransferMode transferMode, params string[] fileFilters )
    {
      Func<string, string, FtpWebRequest> create = ( p, m ) => Create( hostname, port, username, password, authenticationMethod, proxyClient, timeout, passiveTransfer, representationType, p, m );
      // (local file, path under the remote folder) of every file the filters select.
      var files = new List<KeyValuePair<string, string>>();
      long total = 0, processed = 0;
      foreach( string filter in fileFilters )
      {
        string folder = Path.GetDirectoryName( filter );
        folder = string.IsNullOrEmpty( folder ) ? "." : folder;
        foreach( string file in Directory.GetFiles( folder, Path.GetFileName( filter ), recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly ) )
        {
          files.Add( new KeyValuePair<string, string>( file, preservePaths ? file.Substring( folder.Length ).TrimStart( '\\', '/' ).Replace( '\\', '/' ) : Path.GetFileName( file ) ) );
          total += new FileInfo( file ).Length;
        }
      }

      string root = ( remoteFolder ?? string.Empty ).TrimEnd( '/' );
      foreach( var file in files )
      {
        bool abort = false;
        if( itemProgression != null )
          itemProgression( file.Key, processed, total, Percent( processed, total ), ref abort, userParams );
        if( abort )
          return;

        // The sub-folders of a preserved path are made one by one; one that is already there refuses MKD.
        string target = root;
        string[] parts = file.Value.Split( '/' );
        for( int i = 0; i < parts.Length - 1; i++ )
        {
          target += "/" + parts[ i ];
          try
          {
            create( target, WebRequestMethods.Ftp.MakeDirectory ).GetResponse().Close();
          }
          catch( WebException )
          {
          }
        }

        target += "/" + parts[ parts.Length - 1 ];
        if( !replaceExistingFiles && Details( create, RemoteFolder( target ) ).Exists( item => item.Name == target && !item.IsFolder ) )
          continue;
        var request = create( target, WebRequestMethods.Ftp.UploadFile );
        using( var destination = request.GetRequestStream() )
        using( var source = File.OpenRead( file.Key ) )
          Copy( source, destination, file.Key, source.Length, ref processed, total, byteProgression, userParams );
        request.GetResponse().Close();
      }
    }

    public static void Delete( string hostname, int port, string username, string password, AuthenticationMethod authenticationMethod,
      VerificationFlags verificationFlags, Certificate clientCertificate, DataChannelProtection dataChannelProtection, bool implicitTls, bool recursive,
      ProxyClient proxyClient, int timeout, bool passiveTransfer, RepresentationType representationType, TextWriter traceWriter, ISynchronizeInvoke synchronizingObject,
      CertificateReceivedCallback certificateReceived, CertificateRequiredCallback certificateRequired, object userParams, TransferMode transferMode, params string[] fileFilters )
    {
      Func<string, string, FtpWebRequest> create = ( p, m ) => Create( hostname, port, username, password, authenticationMethod, proxyClient, timeout, passiveTransfer, representationType, p, m );
      foreach( string filter in fileFilters )
      {
        var found = new List<QuickFtpItem>();
        Walk( create, RemoteFolder( filter ), new[] { filter }, recursive, found );
        foreach( QuickFtpItem item in found )
          if( !item.IsFolder )
            create( item.Name, WebRequestMethods.Ftp.DeleteFile ).GetResponse().Close();
      }
    }
  }
}

namespace Xceed.Ftp.Licensing
{
  public class NamespacePlaceholder { }
}
