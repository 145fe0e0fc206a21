/*
 * Static helpers that each build and throw one framework exception from the given arguments, so
 * argument, range and license errors are raised through one place. The methods are declared void
 * but never return normally, so code after a call to them does not run.
 */
using System;
using System.Security;
using System.ComponentModel;


namespace Xceed.Utils.Exceptions
{
  // This class holds all that will be thrown when something bad appens...
  internal class ThrowException
  {
    #region Constructors

    /// <summary>
    /// Private so the class can't be instantiated and is used only through its static methods.
    /// </summary>
    private ThrowException()
    {
    }

    #endregion // Constructors


    #region Static exception methods

      public static void ThrowArgumentException( string message, string paramName, Exception innerExcept )
    {
      throw new ArgumentException( message, paramName, innerExcept );
    }

    public static void ThrowArgumentOutOfRangeException( string paramName, object value, string message )
    {
      throw new ArgumentOutOfRangeException( paramName, value, message );
    }

    #endregion // Static exception methods

    #region Static exception methods

    public static void ThrowLicenseException( Type type, object instance, string message )
    {
      throw new LicenseException( type, instance, message );
    }

    #endregion // Static exception methods

  }
}
