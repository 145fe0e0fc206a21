using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using Xceed.Ftp;
using Xceed.Wf.Ftp.ResourceStrings;

namespace Xceed.Wf.Ftp
{
  internal class FtpReceiveQuickActivityValidator : AbstractFtpQuickActivityValidator
  {
    #region Validate(ValidationManager, Object) short description

    //Summary
    //If you override this method in a class that inherits from ActivityValidator, you can add your own validation logic to determine whether the activity meets your requirements.

    //Parameters
    //manager  
    //Type: System.Workflow.ComponentModel.Compiler.ValidationManager
    //The ValidationManager that is provided by the workflow infrastructure. This parameter is reserved for use by the system.

    //obj  
    //Type: System.Object
    //The activity that the ActivityValidator class validates.

    //Return Value
    //Type: System.Workflow.ComponentModel.Compiler.ValidationErrorCollection
    //The validation errors. The ValidationErrorCollection class is a collection of errors that returns where the activity fails to meet validation criteria.

    #endregion // Validate(ValidationManager, Object) short description

    public override ValidationErrorCollection Validate( ValidationManager manager, object obj )
    {
      // A direct cast: a null obj passes through as null, and any other type throws
      // InvalidCastException.
      FtpReceiveQuickActivity activity = ( FtpReceiveQuickActivity )obj;


      // The shared errors are collected first, and the checks below append to the same collection.
      ValidationErrorCollection baseErrors = base.Validate( manager, obj );


      // Skipped while the activity is not placed in a workflow; such an activity gets only the
      // base errors.
      if( activity != null && activity.Parent != null )
      {
        // We are bound to "something".
        ActivityBind destinationFolderBinding = activity.GetBinding( FtpReceiveQuickActivity.DestinationFolderProperty );
        ActivityBind fileFiltersBinding = activity.GetBinding( AbstractFtpQuickActivity.FileFiltersProperty );

        // Property "DestinationFolder" must be set or bound.
        if( string.IsNullOrEmpty( activity.DestinationFolder ) && ( destinationFolderBinding == null ) )
        {
          // A binding counts as set because its value is only known at run time.
          baseErrors.Add( ValidationError.GetNotSetValidationError( FtpReceiveQuickActivity.DestinationFolderProperty.Name ) );
        }

        // Null and zero-length arrays both count as unset. Receiving needs at least one filter or
        // a binding.
        if( ( activity.FileFilters == null ) || ( activity.FileFilters.Length == 0 ) )
        {
          if( fileFiltersBinding == null )
          {
            baseErrors.Add( ValidationError.GetNotSetValidationError( AbstractFtpQuickActivity.FileFiltersProperty.Name ) );
          }
        }
      }

      return baseErrors;
    }

  }
}
