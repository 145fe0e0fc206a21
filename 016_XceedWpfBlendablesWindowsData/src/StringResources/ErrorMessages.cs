/*
 * Added from the callers: looks up the assembly's error and trace messages by id in the embedded
 * ErrorMessages string resources (StringResources/ErrorMessages.resx).
 */
using System.Resources;

namespace Xceed.Wpf.Blendables.Windows.StringResources
{
  internal static class ErrorMessages
  {
    private static readonly ResourceManager _resourceManager =
      new ResourceManager( "Xceed.Wpf.Blendables.Windows.StringResources.ErrorMessages", typeof( ErrorMessages ).Assembly );

    public static string GetMessage( string msgId )
    {
      return _resourceManager.GetString( msgId );
    }
  }
}
