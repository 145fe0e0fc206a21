/*
 * Runs the chart rendering manager as a Windows service. Main hands a single instance to the
 * service control manager, and the constructor creates the manager. OnStart loads the manager's
 * settings from XML, starts it, and then, once per process, opens an HTTP remoting channel on the
 * manager's port and publishes a singleton remotable manager type. OnStop stops the manager, and
 * Dispose releases it together with the designer container.
 */
namespace Xceed.Chart.Renderer.Service
{
  using System;
  using System.ServiceProcess;
  using System.ComponentModel;
  using System.Configuration.Install;
  using System.Runtime.Remoting;
  using System.Runtime.Remoting.Channels.Http;
  using System.Runtime.Remoting.Channels;
  using Xceed.Chart.Server.Service;

  [ServiceProcessDescriptionAttribute("The Xceed Chart for ASP.NET Renderer Service controls the chart rendering.")]
  public class ChartRendererService : ServiceBase
  {
    private System.ComponentModel.Container components = null;

    protected ChartRendererServiceManager m_Manager;
    protected HttpChannel m_HttpChannel;

    public ChartRendererService()
    {
      this.InitializeComponent();
      // The manager is created here and nowhere else, which is why Dispose and OnStop use it
      // without a null check.
      m_Manager = new ChartRendererServiceManager();
      ServiceName = "Xceed.Chart.Renderer.Service";
    }

    // The main entry point for the process
    static void Main()
    {
      System.ServiceProcess.ServiceBase[] ServicesToRun;
    
      ServicesToRun = new System.ServiceProcess.ServiceBase[] { new ChartRendererService() };
      System.ServiceProcess.ServiceBase.Run(ServicesToRun);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.ServiceName = "Xceed.Chart.Renderer.Service";
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if(disposing)
      {
        if(components != null)
        {
          components.Dispose();
        }

        m_Manager.Dispose();
      }
      base.Dispose( disposing );
    }

    protected override void OnStart(string[] args)
    {
      try
      {
        // The manager is loaded and started before the channel is built, so m_Manager.Port is read
        // only after this setup.
        m_Manager.InitFromXML();

        m_Manager.Start();

        // OnStop leaves the channel registered, so this check keeps a later stop and start from
        // registering the same channel again, which remoting rejects.
        if(m_HttpChannel == null)
        {
          m_HttpChannel = new HttpChannel(m_Manager.Port);
          ChannelServices.RegisterChannel(m_HttpChannel);

          // In Singleton mode, one server object at this URI answers every remote call.
          RemotingConfiguration.RegisterWellKnownServiceType(
              typeof(Xceed.Chart.Server.Service.ChartRendererServiceManagerRC), "ChartRendererServiceManagerRC", WellKnownObjectMode.Singleton);
        }
      }
      catch(Exception ex)
      {
        // The error is logged to the service's event log and then rethrown, so the start fails and
        // the failure is visible in the log.
        EventLog.WriteEntry(ex.ToString());
        throw;
      }
    }
 
    protected override void OnStop()
    {
      m_Manager.Stop();
    }
  }
}
