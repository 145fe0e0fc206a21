/*
 * REPLACEMENT for the maker's Xceed.Ftp (QuickFtp and the types its callers name), built on
 * FtpWebRequest. Only the members the quick FTP activities call; certificates and proxies are
 * carried but TLS/proxy negotiation is left to FtpWebRequest. Xceed.Ftp.Licenser refuses every key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;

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
      set { throw new LicenseException( typeof( Licenser ), null, "The license key is invalid." ); }
    }
  }

  public class QuickFtpItem
  {
    public QuickFtpItem( string name, bool isFolder ) { Name = name; IsFolder = isFolder; }
    public string Name { get; private set; }
    public bool IsFolder { get; private set; }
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
      request.EnableSsl = authenticationMethod != AuthenticationMethod.None;
      request.UsePassive = passiveTransfer;
      request.UseBinary = representationType == RepresentationType.Binary;
      request.Timeout = timeout * 1000;
      request.Proxy = ( proxyClient == null ) ? null : new WebProxy( proxyClient.Hostname, proxyClient.Port );
      return request;
    }

    private static bool Matches( string name, string[] fileFilters )
    {
      if( fileFilters == null || fileFilters.Length == 0 )
        return true;
      foreach( string filter in fileFilters )
      {
        string pattern = "^" + System.Text.RegularExpressions.Regex.Escape( Path.GetFileName( filter ) ).Replace( "\\*", ".*" ).Replace( "\\?", "." ) + "$";
        if( System.Text.RegularExpressions.Regex.IsMatch( name, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase ) )
          return true;
      }
      return false;
    }

    private static List<string> List( Func<string, string, FtpWebRequest> create, string folder )
    {
      var names = new List<string>();
      using( var response = create( folder, WebRequestMethods.Ftp.ListDirectory ).GetResponse() )
      using( var reader = new StreamReader( response.GetResponseStream() ) )
      {
        string line;
        while( ( line = reader.ReadLine() ) != null )
          if( line.Length > 0 )
            names.Add( Path.GetFileName( line ) );
      }
      return names;
    }

    public static QuickFtpItem[] GetFtpContents( string hostname, int port, string username, string password, AuthenticationMethod authenticationMethod,
      VerificationFlags verificationFlags, Certificate clientCertificate, DataChannelProtection dataChannelProtection, bool implicitTls, ProxyClient proxyClient,
      int timeout, bool passiveTransfer, RepresentationType representationType, TextWriter traceWriter, string remoteFolder, bool recursive,
      ISynchronizeInvoke synchronizingObject, CertificateReceivedCallback certificateReceived, CertificateRequiredCallback certificateRequired,
      TransferMode transferMode, params string[] fileFilters )
    {
      Func<string, string, FtpWebRequest> create = ( p, m ) => Create( hostname, port, username, password, authenticationMethod, proxyClient, timeout, passiveTransfer, representationType, p, m );
      var items = new List<QuickFtpItem>();
      foreach( string name in List( create, remoteFolder ?? string.Empty ) )
        if( Matches( name, fileFilters ) )
          items.Add( new QuickFtpItem( ( remoteFolder ?? string.Empty ).TrimEnd( '/' ) + "/" + name, false ) );
      return items.ToArray();
    }

    public static void Receive( string hostname, int port, string username, string password, AuthenticationMethod authenticationMethod,
      VerificationFlags verificationFlags, Certificate clientCertificate, DataChannelProtection dataChannelProtection, bool implicitTls, string localFolder, bool replaceExistingFiles,
      bool recursive, bool preservePaths, ProxyClient proxyClient, int timeout, bool passiveTransfer, RepresentationType representationType, TextWriter traceWriter, ISynchronizeInvoke synchronizingObject,
      CertificateReceivedCallback certificateReceived, CertificateRequiredCallback certificateRequired, ByteProgressionCallback byteProgression, ItemProgressionCallback itemProgression,
      object userParams, TransferMode transferMode, params string[] fileFilters )
    {
      Func<string, string, FtpWebRequest> create = ( p, m ) => Create( hostname, port, username, password, authenticationMethod, proxyClient, timeout, passiveTransfer, representationType, p, m );
      foreach( string filter in fileFilters ?? new string[] { "*" } )
      {
        string folder = Path.GetDirectoryName( filter ) ?? string.Empty;
        foreach( string name in List( create, folder.Replace( '\\', '/' ) ) )
        {
          if( !Matches( name, new[] { filter } ) )
            continue;
          bool abort = false;
          if( itemProgression != null )
            itemProgression( name, 0, 0, 0, ref abort, userParams );
          if( abort )
            return;
          string target = Path.Combine( localFolder, name );
          if( File.Exists( target ) && !replaceExistingFiles )
            continue;
          using( var response = create( folder.Replace( '\\', '/' ) + "/" + name, WebRequestMethods.Ftp.DownloadFile ).GetResponse() )
          using( var source = response.GetResponseStream() )
          using( var destination = File.Create( target ) )
            source.CopyTo( destination );
        }
      }
    }

    public static void Send( string hostname, int port, string username, string password, AuthenticationMethod authenticationMethod,
      VerificationFlags verificationFlags, Certificate clientCertificate, DataChannelProtection dataChannelProtection, bool implicitTls, string remoteFolder, bool replaceExistingFiles,
      bool recursive, bool preservePaths, ProxyClient proxyClient, int timeout, bool passiveTransfer, RepresentationType representationType, TextWriter traceWriter, ISynchronizeInvoke synchronizingObject,
      CertificateReceivedCallback certificateReceived, CertificateRequiredCallback certificateRequired, ByteProgressionCallback byteProgression, ItemProgressionCallback itemProgression,
      object userParams, TransferMode transferMode, params string[] fileFilters )
    {
      foreach( string filter in fileFilters )
      {
        string folder = Path.GetDirectoryName( filter );
        foreach( string file in Directory.GetFiles( string.IsNullOrEmpty( folder ) ? "." : folder, Path.GetFileName( filter ),
                                                    recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly ) )
        {
          bool abort = false;
          if( itemProgression != null )
            itemProgression( file, 0, 0, 0, ref abort, userParams );
          if( abort )
            return;
          var request = Create( hostname, port, username, password, authenticationMethod, proxyClient, timeout, passiveTransfer, representationType,
                                ( remoteFolder ?? string.Empty ).TrimEnd( '/' ) + "/" + Path.GetFileName( file ), WebRequestMethods.Ftp.UploadFile );
          using( var destination = request.GetRequestStream() )
          using( var source = File.OpenRead( file ) )
            source.CopyTo( destination );
          request.GetResponse().Close();
        }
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
        string folder = ( Path.GetDirectoryName( filter ) ?? string.Empty ).Replace( '\\', '/' );
        foreach( string name in List( create, folder ) )
          if( Matches( name, new[] { filter } ) )
            create( folder + "/" + name, WebRequestMethods.Ftp.DeleteFile ).GetResponse().Close();
      }
    }
  }
}

namespace Xceed.Ftp.Licensing
{
  public class NamespacePlaceholder { }
}
