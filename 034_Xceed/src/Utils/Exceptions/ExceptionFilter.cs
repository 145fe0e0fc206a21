using System;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.ComponentModel;

namespace Xceed.Utils.Exceptions
{
  // This class offers an exception type filter for the
  // exception handling of the library. Exceptions inheriting 
  // from these exceptions will be allowed even if when not caught.
  internal class ExceptionFilter
  {
    public static bool IsPublicException( Exception exception )
    {
      // Tested with "is", so subclasses also match. For example, ArgumentNullException and
      // ArgumentOutOfRangeException pass through the ArgumentException check.
      return ( exception is ExecutionEngineException )
        || ( exception is LicenseException )
        || ( exception is OutOfMemoryException )
        || ( exception is SecurityException )
        || ( exception is UnauthorizedAccessException )
        || ( exception is ArgumentException )
        || ( exception is TargetInvocationException );
    }
  }
}
