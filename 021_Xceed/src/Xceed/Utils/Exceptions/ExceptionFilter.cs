/*
 * Decides whether an exception may reach callers, returning true when it is, or derives from, one
 * of seven listed types and false for all others.
 */
using System;
using System.Security;
using System.Reflection;
using System.IO;
using System.ComponentModel;

namespace Xceed.Utils.Exceptions
{
    internal class ExceptionFilter
    {
        public static bool IsPublicException( Exception exception )
        {
            // Because "is" also matches subclasses, an ArgumentNullException returns true here.
            return ( exception is LicenseException
                || exception is OutOfMemoryException
                || exception is SecurityException
                || exception is UnauthorizedAccessException
                || exception is PathTooLongException
                || exception is ArgumentException
                || exception is TargetInvocationException );
        }
    }
}
