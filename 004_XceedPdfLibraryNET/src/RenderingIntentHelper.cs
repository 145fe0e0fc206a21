/*
 * Converts rendering intents to and from their enum member names. Parsing is case-sensitive and
 * throws ArgumentException for unknown names.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal static class RenderingIntentHelper
  {
    internal static String RenderingIntentToString( RenderingIntent value )
    {
      return Enum.GetName( typeof( RenderingIntent ), value );
    }

    internal static RenderingIntent RenderingIntentFromString( String value )
    {
      return ( RenderingIntent )Enum.Parse( typeof( RenderingIntent ), value );
    }
  }
}
