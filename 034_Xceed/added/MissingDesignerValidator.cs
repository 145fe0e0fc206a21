// Missing from the part: the validator and designer that FtpDeleteFilesQuickActivity and
// FtpGetContentsQuickActivity name, written like their Send/Receive/GetContents siblings.
using System.Drawing;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;

namespace Xceed.Wf.Ftp
{
  internal class FtpDeleteFilesQuickActivityValidator : AbstractFtpQuickActivityValidator
  {
    /// <summary>
    /// Starts from the base validator's errors and may add one more for missing file filters. It
    /// returns that same collection.
    /// </summary>
    public override ValidationErrorCollection Validate( ValidationManager manager, object obj )
    {
      // A direct cast: an object of another type throws here, while null passes through and is
      // skipped by the check below.
      FtpDeleteFilesQuickActivity activity = ( FtpDeleteFilesQuickActivity )obj;
      ValidationErrorCollection baseErrors = base.Validate( manager, obj );

      // Deleting needs at least one filter or a binding, as sending does.
      if( activity != null && activity.Parent != null )
      {
        // Only an activity that has a parent is checked. For example, FileFilters set to an empty
        // array with no binding on FileFiltersProperty adds one not-set error named "FileFilters";
        // a bound property passes even when its array is empty.
        if( ( ( activity.FileFilters == null ) || ( activity.FileFilters.Length == 0 ) )
            && ( activity.GetBinding( AbstractFtpQuickActivity.FileFiltersProperty ) == null ) )
        {
          baseErrors.Add( ValidationError.GetNotSetValidationError( AbstractFtpQuickActivity.FileFiltersProperty.Name ) );
        }
      }

      return baseErrors;
    }
  }

  /// <summary>
  /// The theme attribute links this designer to the theme class below.
  /// </summary>
  [ActivityDesignerTheme( typeof( FtpGetContentsQuickActivityDesignerTheme ) )]
  internal class FtpGetContentsQuickActivityDesigner : AbstractQuickActivityDesigner
  {
    public FtpGetContentsQuickActivityDesigner()
    {
      base.ProductMessage = "Ftp";
      base.FunctionMessage = "Get Contents";
      // The product text is dark blue and the function text black. The gradient runs white, then
      // pale blue, then white, inside a light-blue border.
      base.ProductMessageColor = Color.FromArgb( 29, 50, 139 );
      base.FunctionMessageColor = Color.FromArgb( 0, 0, 0 );
      base.StartColor = Color.FromArgb( 255, 255, 255 );
      base.MiddleColor = Color.FromArgb( 223, 228, 249 );
      base.EndColor = Color.FromArgb( 255, 255, 255 );
      base.BorderColor = Color.FromArgb( 180, 192, 241 );
    }
  }

  internal class FtpGetContentsQuickActivityDesignerTheme : AbstractQuickActivityDesignerTheme
  {
    /// <summary>
    /// Adds nothing to the base theme; it exists so the designer attribute has its own theme type.
    /// </summary>
    public FtpGetContentsQuickActivityDesignerTheme( WorkflowTheme theme )
      : base( theme )
    {
    }
  }
}
