/*
 * Static helpers that each build one exception (argument, argument-out-of-range or component-model
 * LicenseException) from their arguments and throw it at once, so none returns normally. The
 * private constructor keeps the class from being instantiated.
 */
using System;
using System.ComponentModel;

namespace Xceed.Utils.Exceptions
{
  class ThrowException
  {
    private ThrowException()
    {
    }

    public static void ThrowArgumentException( string message, string paramName, Exception innerExcept )
    {
      throw new ArgumentException( message, paramName, innerExcept );
    }

    public static void ThrowArgumentOutOfRangeException( string paramName, object value, string message )
    {
      throw new ArgumentOutOfRangeException( paramName, value, message );
    }

    public static void ThrowLicenseException( Type type, object instance, string message )
    {
      throw new LicenseException( type, instance, message );
    }
  }
}
