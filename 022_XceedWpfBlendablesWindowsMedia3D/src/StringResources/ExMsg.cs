/*
 * Holds the keys of exception messages and looks up their text in the assembly's ExMsg string
 * resources. Each constant's value equals its name, so callers pass ExMsg.X to GetMessage and get
 * the localized text.
 */
using System.Resources;

namespace Xceed.Wpf.Blendables.Windows.Media3D.StringResources
{
  internal static class ExMsg
  {
    /// <summary>
    /// These values are resource keys, not message text.
    /// </summary>
    public const string ContainedItemCollectionHasItemsSource = "ContainedItemCollectionHasItemsSource";
    public const string InvalidGrid3DLengthFormat = "InvalidGrid3DLengthFormat";
    public const string InvalidTypeForColumn3DDefinitionCollection = "InvalidTypeForColumn3DDefinitionCollection";
    public const string InvalidTypeForLayer3DDefinitionCollection = "InvalidTypeForLayer3DDefinitionCollection";
    public const string InvalidTypeForRow3DDefinitionCollection = "InvalidTypeForRow3DDefinitionCollection";
    public const string ItemMostBeActiveInItemModelManagerToBeRemoved = "ItemMostBeActiveInItemModelManagerToBeRemoved";
    public const string ItemMostBeActiveToSetVisibility = "ItemMostBeActiveToSetVisibility";
    public const string ItemCannotBeReleaseIfItWasNotFirstSetRemoved = "ItemCannotBeReleaseIfItWasNotFirstSetRemoved";
    public const string VisualChildrenOfItemsContainer3DCanNotBeManipulatedManually = "VisualChildrenOfItemsContainer3DCanNotBeManipulatedManually";
    public const string ElementAndSourceCannotBothBeSet = "ElementAndSourceCannotBothBeSet";
    public const string GetItemTransformsMustReturnOneTransformPerModel = "GetItemTransformsMustReturnOneTransformPerModel";
    public const string Definition3DBaseCanOnlyBelongToOneGrid3DLayout = "Definition3DBaseCanOnlyBelongToOneGrid3DLayout";
    public const string InvalidTypeForPropertySourceCollection = "InvalidTypeForPropertySourceCollection";
    public const string AssertCameraNull = "AssertCameraNull";
    public const string AssertUnsupportedCameraType = "AssertUnsupportedCameraType";
    public const string ArgMustBeVisual3D = "ArgMustBeVisual3D";
    public const string ExpectedModelVisual3DTree = "ExpectedModelVisual3DTree";

    /// <summary>
    /// Created once in the static constructor, which runs before GetMessage is first used.
    /// </summary>
    private static readonly ResourceManager _resourceManager;

    static ExMsg()
    {
      // The base name must match the embedded resource's full name in this assembly, or lookups
      // fail with MissingManifestResourceException.
      ExMsg._resourceManager = new ResourceManager( "Xceed.Wpf.Blendables.Windows.Media3D.StringResources.ExMsg", typeof( ExMsg ).Assembly );
    }

    // Define a static method that takes the name of a
    // string in the resource file and returns the associated resource string.
    public static string GetMessage( string msgId )
    {
      // Uses the current UI culture and falls back through parent cultures; an unknown key returns
      // null rather than throwing.
      return _resourceManager.GetString( msgId );
    }
  }
}
