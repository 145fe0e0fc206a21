/*
 * Public enumerations of the library that no file of the part held, written from their callers:
 * the member names come from the callers; numeric values follow the PDF reference where the
 * callers write the value (Tr mode 0-7, page rotation in degrees).
 */
namespace Xceed.PdfLibrary.NET
{
  public enum TextOverflow
  {
    Visible,
    Clip
  }

  public enum TextWrapping
  {
    NoWrap,
    Wrap,
    WrapOnSoftBreaks
  }

  // Values are the PDF /Rotate degrees (PageImporter casts to int).
  public enum Rotation
  {
    Degrees0 = 0,
    Degrees90 = 90,
    Degrees180 = 180,
    Degrees270 = 270
  }

  public enum ThousandsSeparator
  {
    None,
    Comma,
    Period,
    Apostrophe
  }

  public enum SymbolLocation
  {
    BeforeWithSpace,
    BeforeNoSpace,
    AfterWithSpace,
    AfterNoSpace
  }

  // Values are the PDF text rendering modes written by the Tr operator (PDF 32000-1, 9.3.6).
  public enum TextRenderingMode : byte
  {
    Fill = 0,
    Stroke = 1,
    FillThenStroke = 2,
    FillAndStroke = FillThenStroke,
    Neither = 3,
    None = Neither,
    Invisible = Neither,
    FillClip = 4,
    StrokeClip = 5,
    FillThenStrokeClip = 6,
    NeitherClip = 7
  }

  public enum TextMarkupType
  {
    Highlight,
    Underline,
    Squiggly,
    SquigglyUnderline = Squiggly,
    Strikethrough
  }

  public enum StandardFontType
  {
    TimesRoman,
    TimesBold,
    TimesItalic,
    TimesBoldOblique,
    Helvetica,
    HelveticaBold,
    HelveticaOblique,
    HelveticaBoldOblique,
    Courier,
    CourierBold,
    CourierOblique,
    CourierBoldOblique,
    Symbol,
    ZapfDingbats
  }

  public enum VerticalAlignment
  {
    Top,
    Centered,
    Bottom
  }

  public enum TextEditOperation
  {
    Replace,
    Remove,
    UpdateStyle
  }

  public enum SignatureImagePlacement
  {
    Left,
    Center,
    Right
  }

  public enum SignatureValidationStatus
  {
    Unsigned,
    Valid,
    ValidButChanged,
    CertifiedNoChanges,
    Untrusted,
    InvalidDigest,
    InvalidSignature,
    InvalidDocumentModified,
    InvalidFormat
  }

  // The four PDF rendering intents (PDF 32000-1, 8.6.5.8).
  public enum RenderingIntent
  {
    AbsoluteColorimetric,
    RelativeColorimetric,
    Saturation,
    Perceptual
  }
}
