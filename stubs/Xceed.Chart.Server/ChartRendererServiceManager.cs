/*
 * STAND-IN for the maker's chart render server (Xceed.Chart.Server.Service), which cannot be had here.
 * ChartRendererServiceManager reads its settings (port, output folder) from ChartRendererService.xml
 * beside the program; ChartRendererServiceManagerRC is the object served over .NET Remoting: a render
 * request draws a plain image into the output folder and answers with the name of the file written.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

namespace Xceed.Chart.Server.Service
{
  public class ChartRendererServiceManager : IDisposable
  {
    public const string SettingsFileName = "ChartRendererService.xml";

    internal static ChartRendererServiceManager Current;

    public int Port { get; private set; }
    public string OutputFolder { get; private set; } = Path.GetTempPath();

    public void InitFromXML()
    {
      this.InitFromXML( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, SettingsFileName ) );
    }

    public void InitFromXML( string fileName )
    {
      XmlDocument document = new XmlDocument();
      document.Load( fileName );

      XmlElement root = document.DocumentElement;
      string folder = root.SelectSingleNode( "OutputFolder" )?.InnerText.Trim();

      this.Port = int.Parse( root.SelectSingleNode( "Port" ).InnerText.Trim() );

      if( !string.IsNullOrEmpty( folder ) )
        this.OutputFolder = folder;
    }

    public void Start()
    {
      if( this.Port <= 0 )
        throw new InvalidOperationException( "The server port is not set; call InitFromXML first." );

      Directory.CreateDirectory( this.OutputFolder );
      Current = this;
    }

    public void Stop()
    {
      if( Current == this )
        Current = null;
    }

    public void Dispose()
    {
      this.Stop();
    }

    internal string Render( string title, int width, int height )
    {
      if( Current != this )
        throw new InvalidOperationException( "The chart renderer service is not started." );

      if( width <= 0 || height <= 0 )
        throw new ArgumentOutOfRangeException( "width", "The image size must be positive." );

      string fileName = Path.Combine( this.OutputFolder, "chart_" + Guid.NewGuid().ToString( "N" ) + ".png" );

      using( Bitmap bitmap = new Bitmap( width, height ) )
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      using( Font font = new Font( FontFamily.GenericSansSerif, 10f ) )
      {
        graphics.Clear( Color.White );
        graphics.DrawRectangle( Pens.Black, 0, 0, width - 1, height - 1 );
        graphics.DrawString( title ?? string.Empty, font, Brushes.Black, 4f, 4f );
        bitmap.Save( fileName, ImageFormat.Png );
      }

      return fileName;
    }
  }

  public class ChartRendererServiceManagerRC : MarshalByRefObject
  {
    // Renders a chart image of the given size; answers with the name of the file written.
    public string RenderChart( string title, int width, int height )
    {
      ChartRendererServiceManager manager = ChartRendererServiceManager.Current;

      if( manager == null )
        throw new InvalidOperationException( "The chart renderer service is not started." );

      return manager.Render( title, width, height );
    }

    public override object InitializeLifetimeService()
    {
      return null;
    }
  }
}
