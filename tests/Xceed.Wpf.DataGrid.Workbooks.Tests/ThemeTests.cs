/*
 * Checks that a theme reads its colour scheme from a DrawingML theme document, taking both
 * explicit RGB colours and system colours. It also checks that the theme writes each colour back
 * as RGB. A second test checks the range and equality rules of ThemeColor values.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class ThemeTests
  {
    /// <summary>
    /// This is the DrawingML main namespace; every element built and queried below lives in it.
    /// </summary>
    private static readonly XNamespace A = "http://schemas.openxmlformats.org/drawingml/2006/main";

    /// <summary>
    /// Builds a minimal scheme with three slots: dk1 as a system colour whose lastClr is 000000,
    /// and lt1 and accent1 as srgbClr values.
    /// </summary>
    private static XDocument CreateThemeDocument()
    {
      return new XDocument(
        new XElement( A + "theme",
          new XElement( A + "themeElements",
            new XElement( A + "clrScheme", new XAttribute( "name", "Office" ),
              new XElement( A + "dk1", new XElement( A + "sysClr", new XAttribute( "val", "windowText" ), new XAttribute( "lastClr", "000000" ) ) ),
              new XElement( A + "lt1", new XElement( A + "srgbClr", new XAttribute( "val", "FFFFFF" ) ) ),
              new XElement( A + "accent1", new XElement( A + "srgbClr", new XAttribute( "val", "4472C4" ) ) ) ) ) ) );
    }

    [Fact]
    public void Read_TakesSrgbAndSystemColors_AndWriteSavesThemAsSrgb()
    {
      var doc = CreateThemeDocument();
      var theme = new Theme( null );

      theme.Read( doc );

      Assert.Equal( "Office", theme.Name );
      Assert.Equal( Color.FromArgb( 0x44, 0x72, 0xC4 ).ToArgb(), theme.Colors[ ThemeColorType.Accent1 ].Color.ToArgb() );
      // dk1 maps to Text1 and, being a sysClr, is expected to resolve to its lastClr value 000000,
      // which is black.
      Assert.Equal( Color.Black.ToArgb(), theme.Colors[ ThemeColorType.Text1 ].Color.ToArgb() );
      // Slots absent from the scheme are not added.
      Assert.Throws<InvalidDataException>( () => theme.Colors[ ThemeColorType.Accent2 ] );

      // Changing the colour that was read from sysClr before writing shows how such a slot is
      // written back.
      theme.Colors[ ThemeColorType.Text1 ].Color = Color.Red;
      theme.Write( doc );

      var dk1 = doc.Descendants( A + "dk1" ).Single();
      // The sysClr child is expected to be replaced rather than kept alongside, and Red is written
      // as srgbClr FF0000.
      Assert.Null( dk1.Element( A + "sysClr" ) );
      Assert.Equal( "FF0000", dk1.Element( A + "srgbClr" ).Attribute( "val" ).Value );
    }

    [Fact]
    public void ThemeColor_RejectsTintOutsideMinusOneToOne()
    {
      // A tint of 1.5 lies outside -1 to 1 and is refused when the value is built.
      Assert.Throws<InvalidDataException>( () => new ThemeColor( ThemeColorType.Accent1, 1.5 ) );
      // Two separately built values with the same slot and tint compare equal, so equality is by
      // value.
      Assert.Equal( new ThemeColor( ThemeColorType.Accent1, -0.25 ), new ThemeColor( ThemeColorType.Accent1, -0.25 ) );
      // The same tint on a different slot must not compare equal.
      Assert.NotEqual( new ThemeColor( ThemeColorType.Accent1, 0.5 ), new ThemeColor( ThemeColorType.Accent2, 0.5 ) );
    }
  }
}
