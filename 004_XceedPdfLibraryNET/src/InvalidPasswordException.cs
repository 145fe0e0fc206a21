/*
 * Reports that a password did not unlock an encrypted PDF; the parameterless constructor supplies
 * a fixed message.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    public sealed class InvalidPasswordException : Exception
    {
        public InvalidPasswordException()
            : base( "The password is invalid for this encrypted PDF document." )
        {
        }

        public InvalidPasswordException( string message )
            : base( message )
        {
        }

        public InvalidPasswordException( string message, Exception innerException )
            : base( message, innerException )
        {
        }
    }
}
