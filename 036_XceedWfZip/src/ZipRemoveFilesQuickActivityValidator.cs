/*
 * Workflow validator that adds a not-set error when a ZipRemoveFilesQuickActivity placed in a
 * workflow has neither file filters nor a binding for them.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace Xceed.Wf.Zip
{
  class ZipRemoveFilesQuickActivityValidator : QuickActivityValidator
  {
    public override ValidationErrorCollection Validate( ValidationManager manager, object obj )
    {
      // This is a direct cast: an object of another type throws InvalidCastException, while null
      // passes and skips the check below.
      ZipRemoveFilesQuickActivity quickActivity = ( ZipRemoveFilesQuickActivity )obj;
      ValidationErrorCollection errors = base.Validate( manager, obj );

      // only check if the activity is in a workflow
      if( quickActivity != null && quickActivity.Parent != null )
      {
        // FileFilters is required when no binding is set for it
        ActivityBind bindFileFilters = quickActivity.GetBinding( ZipRemoveFilesQuickActivity.FileFiltersProperty );
        // An empty array counts the same as null.
        if( ( ( quickActivity.FileFilters == null ) || ( quickActivity.FileFilters.Length == 0 ) )
            && ( bindFileFilters == null ) )
        {
          errors.Add( ValidationError.GetNotSetValidationError( ZipRemoveFilesQuickActivity.FileFiltersProperty.Name ) );
        }
      }

      return errors;
    }
  }
}
