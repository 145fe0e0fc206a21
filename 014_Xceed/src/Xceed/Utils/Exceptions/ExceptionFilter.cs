/*
 * Decides whether an exception is one of a fixed set of system types, such as out of memory,
 * security, access, path length, argument or invocation errors.
 */
using System;
using System.Security;
using System.Reflection;
using System.IO;

namespace Xceed.Utils.Exceptions
{
  internal class ExceptionFilter
  {
    /// <summary>
    /// Uses "is" checks, so subclasses also match; for example, ArgumentNullException returns true
    /// because it derives from ArgumentException.
    /// </summary>
    public static bool IsPublicException( Exception exception )
    {
      return ( exception is System.OutOfMemoryException )
        || ( exception is System.Security.SecurityException )
        || ( exception is System.UnauthorizedAccessException )
        || ( exception is System.IO.PathTooLongException )
        || ( exception is System.ArgumentException )
        || ( exception is System.Reflection.TargetInvocationException );
    }
  }
}
