/*
 * Added from the callers: looks up the assembly's error messages by id in the embedded ErrorMessages
 * string resources (Essentials/StringResources/ErrorMessages.resx).
 */
using System.Resources;

namespace Xceed.Wpf.Blendables.Windows.Essentials.StringResources
{
  internal static class ErrorMessages
  {
    private static readonly ResourceManager _resourceManager =
      new ResourceManager( "Xceed.Wpf.Blendables.Windows.Essentials.StringResources.ErrorMessages", typeof( ErrorMessages ).Assembly );

    public static string GetMessage( string msgId )
    {
      return _resourceManager.GetString( msgId );
    }
  }
}
