/*
 * Describes one ICC output profile. It holds the name of an embedded .icc.gz resource, the
 * profile's colour component count, and the identifier, info and registry strings. Two factories
 * supply an RGB preset and a CMYK preset.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class PdfOutputIntent
  {
    internal PdfOutputIntent( string resourceName, int colorComponentCount, string outputConditionIdentifier, string info, string registryName )
    {
      ResourceName = resourceName;
      ColorComponentCount = colorComponentCount;
      OutputConditionIdentifier = outputConditionIdentifier;
      Info = info;
      RegistryName = registryName;
    }

    internal int ColorComponentCount
    {
      get;
    }

    internal string Info
    {
      get;
    }

    internal string OutputConditionIdentifier
    {
      get;
    }

    /// <summary>
    /// The only settable member; the constructor leaves it null, so it stays unset until other code
    /// assigns it.
    /// </summary>
    internal ObjectToken ProfileObjToken
    {
      get;
      set;
    }

    internal string RegistryName
    {
      get;
    }

    internal string ResourceName
    {
      get;
    }

    internal static PdfOutputIntent CreateSRgb2014()
    {
      // Three components, matching the RGB profile resource.
      return new PdfOutputIntent(
          resourceName: "Xceed.PdfLibrary.NET.Resources.sRGB2014.icc.gz",
          colorComponentCount: 3,
          outputConditionIdentifier: "sRGB IEC61966-2.1",
          info: "sRGB IEC61966-2.1",
          registryName: "http://www.color.org" );
    }

    internal static PdfOutputIntent CreateCmyk()
    {
      // Four components, matching the CMYK profile resource.
      return new PdfOutputIntent(
          resourceName: "Xceed.PdfLibrary.NET.Resources.eciCMYK_v2.icc.gz",
          colorComponentCount: 4,
          outputConditionIdentifier: "eciCMYK v2",
          info: "eciCMYK v2 (FOGRA53)",
          registryName: "http://www.eci.org" );
    }
  }
}
