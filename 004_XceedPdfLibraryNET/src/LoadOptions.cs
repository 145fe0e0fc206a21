/*
 * Holds the password used when opening a document, defaulting to an empty string.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public sealed class LoadOptions
  {
    /// <summary>
    /// Builds a new instance on every access, so changing one does not affect others.
    /// </summary>
    public static LoadOptions Default
    {
      get
      {
        return new LoadOptions
        {
          Password = String.Empty
        };
      }
    }

    public string Password { get; set; }

    internal LoadOptions Clone()
    {
      return new LoadOptions
      {
        Password = this.Password
      };
    }
  }
}
