/*
 * Static helpers that each build one framework exception from their arguments and throw it, so a
 * call never returns normally.
 */
using System;
using System.ComponentModel;

namespace Xceed.Utils.Exceptions
{
  internal class ThrowException
  {
    /// <summary>
    /// Private so that no instance of this helper holder can be created.
    /// </summary>
    private ThrowException()
    {
    }

		public static void ThrowArgumentException( String message, String paramName, Exception innerExcept )
		{
			throw new ArgumentException( message, paramName, innerExcept );
		}


		public static void ThrowArgumentOutOfRangeException( String paramName, Object value, String message )
		{
			throw new ArgumentOutOfRangeException( paramName, value, message );
		}


		public static void ThrowLicenseException( Type type, Object instance, String message )
		{
			throw new LicenseException( type, instance, message );
		}
  }
}
