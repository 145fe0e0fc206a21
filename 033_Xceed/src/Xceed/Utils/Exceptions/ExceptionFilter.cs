/*
 * Checks an exception's type: true when it is one of seven listed types or derives from one, since
 * each is test also matches subclasses.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Security;


namespace Xceed.Utils.Exceptions
{
  internal class ExceptionFilter
  {
    /// <summary>
    /// A null exception returns false because every is test fails on null; ArgumentNullException
    /// and other ArgumentException subclasses pass.
    /// </summary>
    public static Boolean IsPublicException( Exception exception )
    {
      // Only catch the same exceptions as the .NET framework does for a TargetInvocationException
      return ( ( exception is ExecutionEngineException )
            || ( exception is LicenseException )
            || ( exception is OutOfMemoryException )
            || ( exception is SecurityException )
            || ( exception is UnauthorizedAccessException )
            || ( exception is ArgumentException )
            || ( exception is TargetInvocationException ) );
    }
  }
}
