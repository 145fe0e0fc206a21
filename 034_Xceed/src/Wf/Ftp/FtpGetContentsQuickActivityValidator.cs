/*
 * Validates the get-contents activity by returning the base FTP validator's errors unchanged, with
 * no checks of its own on SourceFolder or other properties.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using Xceed.Ftp;
using Xceed.Wf.Ftp.ResourceStrings;

namespace Xceed.Wf.Ftp
{
  internal class FtpGetContentsQuickActivityValidator : AbstractFtpQuickActivityValidator
  {
    public override ValidationErrorCollection Validate( ValidationManager manager, object obj )
    {
      return base.Validate( manager, obj );
    }
  }
}
