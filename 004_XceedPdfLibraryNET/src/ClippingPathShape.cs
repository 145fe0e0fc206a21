/*
 * Pairs one filling rule with the subpaths it applies to, forming one entry of a clipping path;
 * the subpaths must not be null and are kept as the given read-only collection.
 */
using System;
using System.Collections.ObjectModel;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class ClippingPathShape
  {
    internal ClippingPathShape( FillingRule fillingRule, ReadOnlyCollection<SubpathObject> subpaths )
    {
      if( subpaths == null )
        throw new ArgumentNullException( "subpaths" );

      this.FillingRule = fillingRule;
      this.Subpaths = subpaths;
    }

    internal FillingRule FillingRule
    {
      get;
    }

    internal ReadOnlyCollection<SubpathObject> Subpaths
    {
      get;
    }
  }
}
