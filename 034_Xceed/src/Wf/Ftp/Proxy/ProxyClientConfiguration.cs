/*
 * Holds the proxy host, port and credentials as a serializable object that the property grid can
 * expand, and turns them into an Xceed.Ftp HTTP proxy client on request. Fields start empty with
 * port 21, and the shorter constructors fill the missing values with empty strings and port 21.
 * ToString builds the summary text shown when the object is collapsed.
 */
using System;
using System.Drawing.Design;

namespace Xceed.Wf.Ftp.Proxy
{
  [Serializable]
  [System.ComponentModel.TypeConverter( typeof( System.ComponentModel.ExpandableObjectConverter ) )]
  public class ProxyClientConfiguration
  {
    private const int DEFAULT_PORT = 21;

    string m_hostname = string.Empty;
    string m_username = string.Empty;
    string m_password = string.Empty;
    int m_port = DEFAULT_PORT;

    public ProxyClientConfiguration()
    {
    }

    /// <summary>
    /// Chains to the four-argument constructor with empty credentials, so GetProxyClient later
    /// picks the client without credentials.
    /// </summary>
    public ProxyClientConfiguration( string hostname )
      : this( hostname, DEFAULT_PORT, string.Empty, string.Empty )
    {
    }

    public ProxyClientConfiguration( string hostname, int port )
      : this( hostname, port, string.Empty, string.Empty )
    {
    }

    /// <summary>
    /// Values are stored as given, with no null or range checks.
    /// </summary>
    public ProxyClientConfiguration( string hostname, int port, string username, string password )
    {
      m_hostname = hostname;
      m_port = port;
      m_password = password;
      m_username = username;
    }

    [System.ComponentModel.DefaultValue( "" )]
    [System.ComponentModel.Description( "The hostname or IP address of the proxy server this proxy client connects to." )]
    [System.ComponentModel.Browsable( true )]
    public string Hostname
    {
      get
      {
        return m_hostname;
      }
      set
      {
        m_hostname = value;
      }
    }

    [System.ComponentModel.DefaultValue( "" )]
    [System.ComponentModel.Description( "The username that the proxy client will use to connect to the FTP server." )]
    [System.ComponentModel.Browsable( true )]
    public string Username
    {
      get
      {
        return m_username;
      }
      set
      {
        m_username = value;
      }
    }

    [System.ComponentModel.DefaultValue( "" )]
    [System.ComponentModel.PasswordPropertyText( true )]
    [System.ComponentModel.Description( "The password that the proxy client will use to connect to the FTP server." )]
    [System.ComponentModel.Browsable( true )]
    public string Password
    {
      get
      {
        return m_password;
      }
      set
      {
        m_password = value;
      }
    }

    /// <summary>
    /// Uses the same constant as the field, so the grid shows port 21 as the unchanged default.
    /// </summary>
    [System.ComponentModel.DefaultValue( DEFAULT_PORT )]
    [System.ComponentModel.Description( "The port that the proxy client will use to connect to the FTP server." )]
    [System.ComponentModel.Browsable( true )]
    public int Port
    {
      get
      {
        return m_port;
      }
      set
      {
        m_port = value;
      }
    }

    public override string ToString()
    {
      string displayText = string.Empty;
      // With no hostname the text stays empty, even if a port or username is set.
      if (!string.IsNullOrEmpty(this.Hostname))
      {
        // For example, host "proxy", port 8080 and user "u1" give "proxy:8080, user = u1"; the
        // password is never included.
        displayText = this.Hostname + ":" + this.Port;

        if (!string.IsNullOrEmpty(this.Username))
        {
          displayText += ", user = " + this.Username;
        }
      }

      return displayText;
    }


    #region Public internal methods


    /// <summary>
    /// Returns an HttpProxyClient in both branches, never null; a new instance is built on each
    /// call.
    /// </summary>
    internal Xceed.Ftp.ProxyClient GetProxyClient()
    {
      Xceed.Ftp.ProxyClient proxyClient = null;


      // Manage the username and password of the proxy...
      if( !string.IsNullOrEmpty( this.Username ) )
      {
        // Credentials are passed only when a username is set, so a password given without a
        // username is dropped by the two-argument call below.
        proxyClient = new Xceed.Ftp.HttpProxyClient( this.Hostname, this.Port, this.Username, this.Password );
      }
      else
      {
        proxyClient = new Xceed.Ftp.HttpProxyClient( this.Hostname, this.Port );
      }


      return proxyClient;
    }


    #endregion // Public internal methods
  }
}
