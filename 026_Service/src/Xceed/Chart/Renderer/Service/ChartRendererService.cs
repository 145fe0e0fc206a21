using System;
using System.ServiceProcess;
using Xceed.Chart.Server.Service;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;

namespace Xceed.Chart.Renderer.Service
{
	/// <summary>
	/// The Xceed Chart for .NET Render Service responds to render requests
	/// and returns the url (filename) for further retreival.
	/// </summary>
	[ServiceProcessDescription( "The Xceed Chart for ASP.NET Renderer Service controls the chart rendering." )]
	public class ChartRendererService : ServiceBase
	{
		private System.ComponentModel.Container components;
		protected ChartRendererServiceManager m_Manager;
		protected HttpChannel m_HttpChannel;

		public ChartRendererService()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_Manager = new ChartRendererServiceManager();
			this.ServiceName = "Xceed.Chart.Renderer.Service";
		}

		// The main entry point for the process
		static void Main()
		{
			ServiceBase[] ServicesToRun;
		
			ServicesToRun = new ServiceBase[] { new ChartRendererService() };

			ServiceBase.Run(ServicesToRun);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			// 
			// ChartRendererService
			// 
			this.ServiceName = "Xceed.Chart.Renderer.Service";

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				
				this.m_Manager.Dispose();
			}
			base.Dispose( disposing );
		}
		
		// called when the service is started
		protected override void OnStart( string[] args )
		{
			try
			{
				m_Manager.InitFromXML();
				m_Manager.Start();

				if (m_HttpChannel == null)
				{
					m_HttpChannel = new HttpChannel( m_Manager.Port );
					ChannelServices.RegisterChannel( m_HttpChannel );
					RemotingConfiguration.RegisterWellKnownServiceType( typeof( ChartRendererServiceManagerRC ), "ChartRendererServiceManagerRC", WellKnownObjectMode.Singleton );					
				}
			}
			catch( Exception )
			{
				throw;
			}

		}
 
		// called when the service is stopped 
		protected override void OnStop() 
		{
			m_Manager.Stop();
		}


	}
}
