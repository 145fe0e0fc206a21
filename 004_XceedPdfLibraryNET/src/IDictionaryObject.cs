/*
 * Exposes an object's dictionary entries, keyed by name tokens.
 */
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal interface IDictionaryObject
  {
    Dictionary<NameToken, IToken> Entries { get; }
  }
}
