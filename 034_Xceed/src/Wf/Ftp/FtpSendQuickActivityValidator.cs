using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using Xceed.Ftp;
using Xceed.Wf.Ftp.ResourceStrings;
using System.Workflow.ComponentModel.Serialization;

namespace Xceed.Wf.Ftp
{
  internal class FtpSendQuickActivityValidator : AbstractFtpQuickActivityValidator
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
      // A null obj stays null through the cast, and any other type throws InvalidCastException.
      FtpSendQuickActivity activity = ( FtpSendQuickActivity )obj;


      // The base errors come first, and the send-specific errors are appended to the same
      // collection.
      ValidationErrorCollection baseErrors = base.Validate( manager, obj );


      // Checks run only once the activity has a parent workflow. A detached activity gets only the
      // base errors.
      if( activity != null && activity.Parent != null )
      {
        // We are bound to "something".
        ActivityBind destinationFolderBinding = activity.GetBinding( FtpSendQuickActivity.DestinationFolderProperty );
        ActivityBind fileFiltersBinding = activity.GetBinding( AbstractFtpQuickActivity.FileFiltersProperty );

        // Property "DestinationFolder" must be set or bound.
        if( string.IsNullOrEmpty( activity.DestinationFolder ) && ( destinationFolderBinding == null ) )
        {
          // A bound but empty value passes, since the binding supplies the folder at run time.
          baseErrors.Add( ValidationError.GetNotSetValidationError( FtpSendQuickActivity.DestinationFolderProperty.Name ) );
        }

        // Null and zero-length arrays are both treated as no filters. Sending needs at least one
        // filter or a binding.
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
