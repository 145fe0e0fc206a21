/*
 * Starts ChartRendererService in process by calling its protected OnStart through reflection. It
 * then reaches the remoted manager object over an HTTP client channel on localhost port 8085 and
 * asks it to render a chart named test at 120 by 80. The returned file must exist and is deleted.
 * After OnStop, the same proxy call must throw InvalidOperationException.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.ServiceProcess;
using Xceed.Chart.Renderer.Service;
using Xceed.Chart.Server.Service;
using Xunit;

namespace Xceed.Chart.Tests
{
  public class ChartRendererServiceTests
  {
    [Fact]
    public void StartedServiceAnswersARenderRequestOverRemotingUntilStopped()
    {
      using( ChartRendererService service = new ChartRendererService() )
      {
        Invoke( service, "OnStart", new object[] { new string[ 0 ] } );

        ChannelServices.RegisterChannel( new HttpClientChannel(), false );
        ChartRendererServiceManagerRC client = ( ChartRendererServiceManagerRC )Activator.GetObject(
          typeof( ChartRendererServiceManagerRC ), "http://localhost:8085/ChartRendererServiceManagerRC" );

        string fileName = client.RenderChart( "test", 120, 80 );
        Assert.True( File.Exists( fileName ) );
        File.Delete( fileName );

        Invoke( service, "OnStop", new object[ 0 ] );
        Assert.Throws<InvalidOperationException>( () => client.RenderChart( "test", 120, 80 ) );
      }
    }

    private static void Invoke( ServiceBase service, string method, object[] args )
    {
      // The method is looked up on ChartRendererService itself, so the service passed in must be
      // of that type.
      typeof( ChartRendererService ).GetMethod( method, BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( service, args );
    }
  }
}
