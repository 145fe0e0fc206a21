/*
 * Adds one rule to the base validation of the Tar Remove Files activity. Once the activity has a
 * parent, FileFilters must hold at least one entry or be bound, or else a not-set error is added
 * to the errors from the base validation.
 */
using System.Workflow.ComponentModel.Compiler;
namespace Xceed.Wf.Tar
{
  internal class TarRemoveFilesQuickActivityValidator : QuickActivityValidator
  {
    override public ValidationErrorCollection Validate( ValidationManager manager, object obj )
    {
      TarRemoveFilesQuickActivity activity = ( TarRemoveFilesQuickActivity )obj;
      ValidationErrorCollection errors = base.Validate( manager, obj );

      // An activity without a parent skips the FileFilters check.
      if( ( activity != null ) && ( activity.Parent != null ) )
      {
        System.Workflow.ComponentModel.ActivityBind fileFiltersBinding = activity.GetBinding( TarRemoveFilesQuickActivity.FileFiltersProperty );

        if( ( activity.FileFilters == null ) || ( activity.FileFilters.Length == 0 ) )
        {
          // A binding counts as set even when the current value is null or empty.
          if( fileFiltersBinding == null )
            errors.Add( ValidationError.GetNotSetValidationError( TarRemoveFilesQuickActivity.FileFiltersProperty.Name ) );
        }
      }

      return errors;
    }
  }
}
