/*
 * Adds one not-set error to the base validator's errors when a decompress activity inside a
 * workflow has neither a destination folder value nor a binding for it.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

using Xceed.Zip;

namespace Xceed.Wf.Zip
{
  internal class ZipDecompressQuickActivityValidator : QuickActivityValidator
  {
    public override ValidationErrorCollection Validate( ValidationManager manager, object obj )
    {
      ZipDecompressQuickActivity zipDecompressQuickActivity = ( ZipDecompressQuickActivity )obj;
      ValidationErrorCollection errors = base.Validate( manager, obj );

      if( zipDecompressQuickActivity != null )
      {
        if( zipDecompressQuickActivity.Parent != null )
        {
          ActivityBind destinationFolderBinding = zipDecompressQuickActivity.GetBinding( ZipDecompressQuickActivity.DestinationFolderProperty );

          // An empty string counts as unset, the same as null. Any binding satisfies the rule,
          // even one whose runtime value turns out empty.
          if( string.IsNullOrEmpty( zipDecompressQuickActivity.DestinationFolder ) && destinationFolderBinding == null )
          {
            errors.Add( ValidationError.GetNotSetValidationError( ZipDecompressQuickActivity.DestinationFolderProperty.Name ) );
          }
        }
      }

      return errors;
    }
  }
}
