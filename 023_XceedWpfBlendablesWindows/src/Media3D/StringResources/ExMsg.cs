/*
 * Looks up exception message strings by id from the embedded resource set named after this class,
 * loaded from the assembly that defines it. The ResourceManager is created once, by the static
 * field initializer. Each constant holds an id equal to its own name, so callers can pass
 * ExMsg.Name instead of a literal. GetMessage returns whatever ResourceManager.GetString gives,
 * which is null for an id missing from the resources.
 */
using System.Resources;

namespace Xceed.Wpf.Blendables.Windows.Media3D.StringResources
{
    internal static class ExMsg
    {
        private static ResourceManager _resourceManager = new ResourceManager( "Xceed.Wpf.Blendables.Windows.Media3D.StringResources.ExMsg", typeof( Xceed.Wpf.Blendables.Windows.Media3D.StringResources.ExMsg ).Assembly );

        public static string GetMessage( string msgId )
        {
            return _resourceManager.GetString( msgId );
        }

        public const string ContainedItemCollectionHasItemsSource = "ContainedItemCollectionHasItemsSource";
        public const string InvalidGrid3DLengthFormat = "InvalidGrid3DLengthFormat";
        public const string InvalidTypeForColumn3DDefinitionCollection = "InvalidTypeForColumn3DDefinitionCollection";
        public const string InvalidTypeForLayer3DDefinitionCollection = "InvalidTypeForLayer3DDefinitionCollection";
        public const string InvalidTypeForRow3DDefinitionCollection = "InvalidTypeForRow3DDefinitionCollection";
        public const string ItemMostBeActiveInItemModelManagerToBeRemoved = "ItemMostBeActiveInItemModelManagerToBeRemoved";
        public const string ItemMostBeActiveToSetVisibility = "ItemMostBeActiveToSetVisibility";
        public const string ItemCannotBeReleaseIfItWasNotFirstSetRemoved = "ItemCannotBeReleaseIfItWasNotFirstSetRemoved";
        public const string VisualChildrenOfItemsContainer3DCanNotBeManipulatedManually = "VisualChildrenOfItemsContainer3DCanNotBeManipulatedManually";
    }
}
