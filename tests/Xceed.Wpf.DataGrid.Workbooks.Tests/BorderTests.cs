/*
 * Tests the workbook border types. Setting Color clears ThemeColor. Clone(true) gives an equal
 * copy that refuses edits with InvalidDataException. Merge fills only the properties still unset.
 * In a BorderCollection, an edit to one side is raised as PropertyChanged under that side's name,
 * and a None outline removes the sides instead of storing them.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class BorderTests
  {
    [Fact]
    public void Border_ColorAndThemeColorReplaceEachOther_AndReadonlyCloneRefusesEdits()
    {
      var border = new Border { Style = LineStyle.Thin, ThemeColor = new ThemeColor( ThemeColorType.Accent1 ) };

      border.Color = Color.Red;

      Assert.Null( border.ThemeColor );
      // Equality with the original is checked before the clone is edited, so the copy carries
      // Style and Color but not the cleared ThemeColor.
      var clone = border.Clone( true );
      Assert.Equal( border, clone );
      Assert.Throws<InvalidDataException>( () => clone.Style = LineStyle.Thick );
    }

    [Fact]
    public void Border_MergeFillsOnlyWhatIsMissing()
    {
      var border = new Border { Style = LineStyle.Thin };

      // Style stays Thin because it was already set; Color was unset, so it is taken from the
      // other border.
      border.Merge( new Border { Style = LineStyle.Thick, Color = Color.Red } );

      Assert.Equal( LineStyle.Thin, border.Style );
      // Colors are compared through ToArgb so only the channel values matter.
      Assert.Equal( Color.Red.ToArgb(), border.Color.Value.ToArgb() );
    }

    [Fact]
    public void BorderCollection_RaisesSideEditsUnderTheSideName_AndNoneOutlineLeavesSidesEmpty()
    {
      var borders = new BorderCollection();
      borders.SetOutline( LineStyle.Medium );
      var names = new List<string>();
      // Subscribed after the first outline is set, so only the two later edits are recorded.
      borders.PropertyChanged += ( sender, e ) => names.Add( e.PropertyName );

      borders[ BorderType.Top ].Color = Color.Blue;
      borders.SetOutline( LineStyle.None );

      Assert.Equal( "Top.Color", names[ 0 ] );
      Assert.Contains( "Left.Border", names );
      // After the None outline, no side is stored at all, and Count drops to 0.
      Assert.False( borders.TryGetValue( BorderType.Left, out _ ) );
      Assert.Equal( 0, borders.Count );
    }

    [Fact]
    public void LineStyle_NamesRoundTrip_AndUnknownNameIsRejected()
    {
      Assert.Equal( "mediumDashDot", Border.GetLineStyleAsString( Border.GetLineStyleFromString( "mediumDashDot" ) ) );
      // An unknown name throws InvalidDataException instead of mapping to any style.
      Assert.Throws<InvalidDataException>( () => Border.GetLineStyleFromString( "DashDot" ) );
    }
  }
}
