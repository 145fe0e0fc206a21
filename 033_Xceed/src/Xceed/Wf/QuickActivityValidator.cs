/*
 * Runs the base checks, then adds a not-set error for FileName when an activity inside a parent
 * has neither a FileName value nor a binding.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;

namespace Xceed.Wf
{
  public class QuickActivityValidator : ActivityValidator
  {
    public override ValidationErrorCollection Validate( ValidationManager manager, object obj )
    {
      AbstractQuickActivity activity = (AbstractQuickActivity)obj;

      ValidationErrorCollection errors = base.Validate( manager, obj );

      // Activities without a parent are not checked; a binding counts as a value even when
      // FileName itself is empty.
      if( activity != null && activity.Parent != null )
      {
        ActivityBind fileNameBinding = activity.GetBinding( AbstractQuickActivity.FileNameProperty );

        if( string.IsNullOrEmpty( activity.FileName ) && fileNameBinding == null )
        {
          errors.Add( ValidationError.GetNotSetValidationError(
              AbstractQuickActivity.FileNameProperty.Name ) );
        }
      }

      return errors;
    }
  }
}
