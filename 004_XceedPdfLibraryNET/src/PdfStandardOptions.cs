/*
 * Defines the eight PDF/A profile settings as shared static instances that are built once. Each
 * instance records the profile's part number, optional revision and optional conformance letter.
 * The constructor is private, so these instances are the only ones that exist, and callers pick
 * one through the public static properties.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public sealed class PdfStandardOptions
  {
    private static readonly PdfStandardOptions m_pdfA2A = new PdfStandardOptions( PdfStandardProfile.PdfA_2A );
    private static readonly PdfStandardOptions m_pdfA2B = new PdfStandardOptions( PdfStandardProfile.PdfA_2B );
    private static readonly PdfStandardOptions m_pdfA2U = new PdfStandardOptions( PdfStandardProfile.PdfA_2U );
    private static readonly PdfStandardOptions m_pdfA3A = new PdfStandardOptions( PdfStandardProfile.PdfA_3A );
    private static readonly PdfStandardOptions m_pdfA3B = new PdfStandardOptions( PdfStandardProfile.PdfA_3B );
    private static readonly PdfStandardOptions m_pdfA3U = new PdfStandardOptions( PdfStandardProfile.PdfA_3U );
    private static readonly PdfStandardOptions m_pdfA4 = new PdfStandardOptions( PdfStandardProfile.PdfA_4 );
    private static readonly PdfStandardOptions m_pdfA4F = new PdfStandardOptions( PdfStandardProfile.PdfA_4F );

    private PdfStandardOptions( PdfStandardProfile profile )
    {
      Profile = profile;

      // Parts 2 and 3 take a conformance letter and no revision; part 4 takes revision "2020",
      // with conformance "F" only for 4F.
      switch ( profile )
      {
        case PdfStandardProfile.PdfA_2A:
          SetMetadata( 2, null, "A" );
          break;
        case PdfStandardProfile.PdfA_2B:
          SetMetadata( 2, null, "B" );
          break;
        case PdfStandardProfile.PdfA_2U:
          SetMetadata( 2, null, "U" );
          break;
        case PdfStandardProfile.PdfA_3A:
          SetMetadata( 3, null, "A" );
          break;
        case PdfStandardProfile.PdfA_3B:
          SetMetadata( 3, null, "B" );
          break;
        case PdfStandardProfile.PdfA_3U:
          SetMetadata( 3, null, "U" );
          break;
        case PdfStandardProfile.PdfA_4:
          SetMetadata( 4, "2020", null );
          break;
        case PdfStandardProfile.PdfA_4F:
          SetMetadata( 4, "2020", "F" );
          break;
        default:
          // An unlisted profile value throws, so a new profile must get a case here before it gets
          // a static instance.
          throw new NotSupportedException( $"The PDF/A profile {profile} is not supported." );
      }
    }

    public static PdfStandardOptions PdfA_2A => m_pdfA2A;

    public static PdfStandardOptions PdfA_2B => m_pdfA2B;

    public static PdfStandardOptions PdfA_2U => m_pdfA2U;

    public static PdfStandardOptions PdfA_3A => m_pdfA3A;

    public static PdfStandardOptions PdfA_3B => m_pdfA3B;

    public static PdfStandardOptions PdfA_3U => m_pdfA3U;

    public static PdfStandardOptions PdfA_4 => m_pdfA4;

    public static PdfStandardOptions PdfA_4F => m_pdfA4F;

    public PdfStandardProfile Profile
    {
      get;
    }

    internal string Conformance
    {
      get;
      private set;
    }

    internal int Part
    {
      get;
      private set;
    }

    internal string Revision
    {
      get;
      private set;
    }

    internal bool IsPdfA_4()
    {
      // True for both part-4 profiles, which differ from parts 2 and 3 by having a revision.
      return Profile == PdfStandardProfile.PdfA_4 || Profile == PdfStandardProfile.PdfA_4F;
    }

    /// <summary>
    /// Changes apply to the shared static instance, so every holder of that profile sees them.
    /// </summary>
    internal void SetMetadata( int part, string revision, string conformance )
    {
      Part = part;
      Revision = revision;
      Conformance = conformance;
    }
  }
}
