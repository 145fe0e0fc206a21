/*
 * Registers the renderer service when run by the .NET installer tools, because RunInstaller(true)
 * marks it for them. By default it installs under LocalSystem with manual start. OnBeforeInstall
 * can replace the account, credentials and start mode with values passed as install-time context
 * parameters.
 */
using System;
using System.Collections;
using System.ServiceProcess; 
using System.Configuration.Install; 
using System.ComponentModel;

namespace Xceed.Chart.Renderer.Service
{
  [ServiceProcessDescriptionAttribute("The Xceed Chart for ASP.NET Renderer Service controls the chart rendering.")]
  [RunInstaller(true)]
  public class ChartRendererServiceInstaller : Installer
  {
    private ServiceInstaller m_ServiceInstaller; 
    private ServiceProcessInstaller m_ProcessInstaller;

    public ChartRendererServiceInstaller() 
    {
      m_ProcessInstaller = new ServiceProcessInstaller();
      m_ServiceInstaller = new ServiceInstaller();

      m_ProcessInstaller.Account = ServiceAccount.LocalSystem; 

      m_ServiceInstaller.StartType = ServiceStartMode.Manual;
     
      // This name matches the ServiceName the service sets on itself.
      m_ServiceInstaller.ServiceName = "Xceed.Chart.Renderer.Service";
      m_ServiceInstaller.DisplayName = "Xceed Chart for ASP.NET Renderer Service";

      Installers.Add(m_ServiceInstaller); 
      Installers.Add(m_ProcessInstaller);
    }

    //defines a context parameter lookup given a key string
    //ex: string username = GetContextParameter("username");
    public string GetContextParameter(string key) 
    {
      string returnString = string.Empty;

      try 
      {
        // A missing key makes the indexer return null, and ToString then throws; the catch turns
        // that, or any other failure, into an empty string.
        returnString =  this.Context.Parameters[key].ToString();
      }
      catch 
      {
        returnString = string.Empty; 
      }

      return returnString; 
    }

    protected override void OnBeforeInstall(IDictionary savedState) 
    {
      base.OnBeforeInstall(savedState);

      bool customUser = false; 

      // Read the context parameters passed in from the user 
      String account = GetContextParameter("account");
      String username = GetContextParameter("username"); 
      String password = GetContextParameter("password"); 
      String startuptype = GetContextParameter("startuptype");

      // If only a username is given, the account defaults to "user". For example, passing
      // username=svc with password=pw installs the service under that user with that password.
      if(account.Length > 0 || username.Length > 0) 
      {
        if(account.Length == 0) 
        {
          account = "user";
        }
            
        // Matching is case-insensitive. An unknown value such as "admin" falls to the default case
        // and is treated as a user account.
        switch(account.ToLower())
        {
        case "user":
          m_ProcessInstaller.Account = ServiceAccount.User;
          customUser = true;
          break;

        case "localsystem":  
          m_ProcessInstaller.Account = ServiceAccount.LocalSystem;
          break;

        case "localservice":
          m_ProcessInstaller.Account = ServiceAccount.LocalService;
          break;

        case "networkservice": 
          m_ProcessInstaller.Account = ServiceAccount.NetworkService;
          break;

        default: 
          m_ProcessInstaller.Account = ServiceAccount.User;
          customUser = true;
          break;

        }

        // Credentials are applied only for user accounts; for the built-in accounts, username and
        // password are ignored.
        if(customUser) 
        {
          m_ProcessInstaller.Username = username;
          m_ProcessInstaller.Password = password;
        } 
      }

      // A missing or unrecognised start type leaves the Manual default set in the constructor.
      if (startuptype.Length > 0)
      {
        switch(startuptype.ToLower())
        {
        case "automatic":
          m_ServiceInstaller.StartType = ServiceStartMode.Automatic; 
          break;

        case "manual":
          m_ServiceInstaller.StartType = ServiceStartMode.Manual; 
          break;

        case "disabled":
          m_ServiceInstaller.StartType = ServiceStartMode.Disabled; 
          break; 

        }
      }
    }
  }
}
