/*
 * Configures how the renderer service is registered with Windows. The constructor pairs a service
 * installer and a process installer, with defaults of the LocalSystem account and manual start.
 * OnBeforeInstall then lets installer parameters named account, username, password and startuptype
 * override those defaults just before installation. Both installers are kept in fields so the
 * override step changes the same objects already added to Installers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using Xceed.Chart.Server.Service;

namespace Xceed.Chart.Renderer.Service
{
	/// <summary>
	/// Installs the chart renderer service.
	/// </summary>
	[RunInstaller(true), ServiceProcessDescription( "The Xceed Chart for ASP.NET Renderer Service controls the chart rendering." )]
	public class ChartRendererServiceInstaller : Installer
	{
		private ServiceInstaller		m_ServiceInstaller;
		private ServiceProcessInstaller	m_ProcessInstaller;

		/// <summary>
		/// Public Constructor for ChartRendererServiceInstaller.
		/// - Set ServiceAccount to LocalSystem.
		/// - Set StartType to Manual
		/// - Set ServiceName to Xceed.Chart.Renderer.Service
		/// - Set DisplayName to Xceed Chart for ASP.NET Renderer Service
		/// - Add the installers.
		/// </summary>
		public ChartRendererServiceInstaller()
		{
			// here are the instances of the two installers which
			// are required.
			m_ProcessInstaller = new ServiceProcessInstaller();
			m_ServiceInstaller = new ServiceInstaller();

			// set the privileges
			m_ProcessInstaller.Account = ServiceAccount.LocalSystem;

			m_ServiceInstaller.StartType = ServiceStartMode.Manual;
			m_ServiceInstaller.ServiceName = "Xceed.Chart.Renderer.Service";
			m_ServiceInstaller.DisplayName = "Xceed Chart for ASP.NET Renderer Service";

			// add the installers to the collection
			Installers.Add(m_ServiceInstaller);
			Installers.Add(m_ProcessInstaller);
		}


		/// <summary>
		/// Returns the named installer parameter, or an empty string when it is absent. A missing
		/// key makes the indexer yield null, and the exception from ToString is caught, so callers
		/// can test Length instead of null.
		/// </summary>
		public String GetContextParameter(String key)
		{
			String sValue = String.Empty;
			try
			{
				sValue = Context.Parameters[key].ToString();
			}
			catch
			{
				sValue = String.Empty;
			}

			return sValue;
		}


		protected override void OnBeforeInstall(IDictionary savedState)
		{
			base.OnBeforeInstall (savedState);
			bool isUser = false;

			String account = GetContextParameter("account");
			String username = GetContextParameter("username");
			String password = GetContextParameter("password");
			String startuptype = GetContextParameter("startuptype");

			// The account is changed only when an account or a username is given; a username alone
			// implies a user account.
			if (account.Length > 0 || username.Length > 0)
			{
				if (account.Length == 0)
				{
					account = "user";
				}

				// Matching ignores case, and any unrecognized name falls to User, so a misspelt
				// account still expects credentials.
				switch (account.ToLower())
				{
					case "user":
						this.m_ProcessInstaller.Account = ServiceAccount.User;
						isUser = true;
						break;
					case "localsystem":
						this.m_ProcessInstaller.Account = ServiceAccount.LocalSystem;
						break;
					case "localservice":
						this.m_ProcessInstaller.Account = ServiceAccount.LocalService;
						break;
					case "networkservice":
						this.m_ProcessInstaller.Account = ServiceAccount.NetworkService;
						break;
					default:
						this.m_ProcessInstaller.Account = ServiceAccount.User;
						isUser = true;
						break;
				}

				// Credentials are applied only for User; with a built-in account they are ignored.
				if (isUser)
				{
					this.m_ProcessInstaller.Username = username;
					this.m_ProcessInstaller.Password = password;
				}
			}

			// An empty or unknown startuptype keeps the Manual default from the constructor.
			if (startuptype.Length > 0)
			{
				switch (startuptype.ToLower())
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
					default:
						break;
				}
			}
		}
	}
}
