/*
 * Loads and saves the twelve colours of a theme's colour scheme from an XML theme document. Read
 * finds the first clrScheme element, records its name and creates a fresh Colors set, adding one
 * entry per slot it can read. Write edits that same element in place, replacing each slot's
 * content with an srgbClr holding the current colour. Colors is assigned only in Read, so Write
 * needs Read to have run first.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class Theme : WorkbookElement
  {
    internal Theme( Workbook workbook )
      : base( workbook )
    {
    }

    public WorkbookThemeColors Colors { get; private set; }

    public string Name { get; set; }

    internal void Read( XDocument themeDoc )
    {
      if( themeDoc == null )
        throw new ArgumentNullException( "themeDoc" );

      // Only the first clrScheme in the document is used; without one, Name and Colors keep their
      // earlier values.
      var clrScheme = themeDoc.Root.Descendants( XName.Get( "clrScheme", Workbook.DrawingMainNamespaceName ) ).FirstOrDefault();
      if( clrScheme != null )
      {
        // The name attribute is read unconditionally, so a clrScheme lacking it throws
        // NullReferenceException.
        this.Name = clrScheme.Attribute( "name" ).Value;
        this.Colors = new WorkbookThemeColors();

        this.ReadThemeColor( clrScheme, "dk1", ThemeColorType.Text1 );
        this.ReadThemeColor( clrScheme, "lt1", ThemeColorType.Background1 );
        this.ReadThemeColor( clrScheme, "dk2", ThemeColorType.Text2 );
        this.ReadThemeColor( clrScheme, "lt2", ThemeColorType.Background2 );
        this.ReadThemeColor( clrScheme, "accent1", ThemeColorType.Accent1 );
        this.ReadThemeColor( clrScheme, "accent2", ThemeColorType.Accent2 );
        this.ReadThemeColor( clrScheme, "accent3", ThemeColorType.Accent3 );
        this.ReadThemeColor( clrScheme, "accent4", ThemeColorType.Accent4 );
        this.ReadThemeColor( clrScheme, "accent5", ThemeColorType.Accent5 );
        this.ReadThemeColor( clrScheme, "accent6", ThemeColorType.Accent6 );
        this.ReadThemeColor( clrScheme, "hlink", ThemeColorType.Hyperlink );
        this.ReadThemeColor( clrScheme, "folHlink", ThemeColorType.FollowedHyperlink );
      }
    }

    internal void Write( XDocument themeDoc )
    {
      if( themeDoc == null )
        throw new ArgumentNullException( "themeDoc" );

      var clrScheme = themeDoc.Root.Descendants( XName.Get( "clrScheme", Workbook.DrawingMainNamespaceName ) ).FirstOrDefault();
      if( clrScheme != null )
      {
        // SetAttributeValue with a null Name removes the attribute rather than writing an empty
        // one.
        clrScheme.SetAttributeValue( "name", this.Name );

        this.WriteThemeColor( clrScheme, "dk1", ThemeColorType.Text1 );
        this.WriteThemeColor( clrScheme, "lt1", ThemeColorType.Background1 );
        this.WriteThemeColor( clrScheme, "dk2", ThemeColorType.Text2 );
        this.WriteThemeColor( clrScheme, "lt2", ThemeColorType.Background2 );
        this.WriteThemeColor( clrScheme, "accent1", ThemeColorType.Accent1 );
        this.WriteThemeColor( clrScheme, "accent2", ThemeColorType.Accent2 );
        this.WriteThemeColor( clrScheme, "accent3", ThemeColorType.Accent3 );
        this.WriteThemeColor( clrScheme, "accent4", ThemeColorType.Accent4 );
        this.WriteThemeColor( clrScheme, "accent5", ThemeColorType.Accent5 );
        this.WriteThemeColor( clrScheme, "accent6", ThemeColorType.Accent6 );
        this.WriteThemeColor( clrScheme, "hlink", ThemeColorType.Hyperlink );
        this.WriteThemeColor( clrScheme, "folHlink", ThemeColorType.FollowedHyperlink );
      }
    }

    /// <summary>
    /// A direct srgbClr child is taken first; otherwise a sysClr child contributes its lastClr
    /// attribute. A slot with neither, or missing entirely, adds no entry to Colors.
    /// </summary>
    private void ReadThemeColor( XElement clrScheme, string elementName, ThemeColorType themeColorType )
    {
      if( clrScheme == null )
        throw new ArgumentNullException( "clrScheme" );

      if( string.IsNullOrEmpty( elementName ) )
        throw new ArgumentNullException( "elementName" );

      var colorElement = clrScheme.Element( XName.Get( elementName, Workbook.DrawingMainNamespaceName ) );
      if( colorElement != null )
      {
        var srgbColor = colorElement.Element( XName.Get( "srgbClr", Workbook.DrawingMainNamespaceName ) );
        if( srgbColor != null )
        {
          this.Colors.Add( themeColorType, ColorHelper.ToColor( srgbColor.Attribute( "val" ).Value ) );
        }
        else
        {
          var systemColor = colorElement.Element( XName.Get( "sysClr", Workbook.DrawingMainNamespaceName ) );
          if( systemColor != null )
            this.Colors.Add( themeColorType, ColorHelper.ToColor( systemColor.Attribute( "lastClr" ).Value ) );
        }
      }
    }

    /// <summary>
    /// Every slot already present is rewritten as srgbClr, so a slot read from a sysClr is saved
    /// afterwards as a plain RGB value; slots absent from the XML are not added.
    /// </summary>
    private void WriteThemeColor( XElement clrScheme, string elementName, ThemeColorType themeColorType )
    {
      if( clrScheme == null )
        throw new ArgumentNullException( "clrScheme" );

      if( string.IsNullOrEmpty( elementName ) )
        throw new ArgumentNullException( "elementName" );

      var colorElement = clrScheme.Element( XName.Get( elementName, Workbook.DrawingMainNamespaceName ) );
      if( colorElement != null )
      {
        // Replace the previous color with the current one
        colorElement.RemoveAll();

        var srgbClrElement = new XElement( XName.Get( "srgbClr", Workbook.DrawingMainNamespaceName ),
                                           new XAttribute( "val", ColorHelper.ToHex( this.Colors[ themeColorType ].Color, false ) ) );

        colorElement.Add( srgbClrElement );
      }
    }
  }
}
