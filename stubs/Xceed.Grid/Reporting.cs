/*
 * STAND-IN for the maker's grid reporting (Xceed.Grid.Reporting): report styles kept on the grid,
 * its columns, rows and groups; style sheets saved to and loaded from a small XML file; a report
 * that lays the grid's groups and rows out on pages (page header from the style sheet) and shows
 * them in a preview window drawn by itself, without the printing system.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Xceed.Grid.Reporting
{
  public enum ReportLineThickness { None, Thin, Medium, Thick, Double }
  public enum RowHeightExpansion { None, RowMinimums, HeightFit }
  public enum Unit { HundredthsOfAnInch, Inches, Millimeters, Centimeters, Points }

  public static class UnitConverter
  {
    public static int ToHundredthsOfAnInch( double value, Unit unit )
    {
      switch( unit )
      {
        case Unit.Inches: return ( int )Math.Round( value * 100 );
        case Unit.Millimeters: return ( int )Math.Round( value * 100 / 25.4 );
        case Unit.Centimeters: return ( int )Math.Round( value * 100 / 2.54 );
        case Unit.Points: return ( int )Math.Round( value * 100 / 72 );
        default: return ( int )Math.Round( value );
      }
    }
  }

  public class ReportBorder { public ReportLineThickness Thickness { get; set; } }

  public class ReportSettings { public string Title { get; set; } }

  public class ReportStyle
  {
    public Font Font { get; set; }
    public Color BackColor { get; set; } = Color.Empty;
    public Color ForeColor { get; set; } = Color.Empty;
    public HorizontalAlignment HorizontalAlignment { get; set; }
    public VerticalAlignment VerticalAlignment { get; set; }
    public bool WordWrap { get; set; }
    public ReportBorder TopBorder { get; } = new ReportBorder();
    public ReportBorder BottomBorder { get; } = new ReportBorder();
    public int TopMargin { get; set; }
    public int BottomMargin { get; set; }
  }

  public class RowReportStyle : ReportStyle
  {
    public bool RepeatOnEachPage { get; set; }
    public RowHeightExpansion RowHeightExpansion { get; set; }
    public int RowHeightExpansionLimit { get; set; }
  }

  public class ColumnReportStyle : ReportStyle { public int Width { get; set; } }

  public class GroupReportStyle : ReportStyle
  {
    public bool KeepTogether { get; set; }
    public RowReportStyle HeaderRow { get; } = new RowReportStyle();
    public RowReportStyle SummaryRow { get; } = new RowReportStyle();
  }

  public class GridReportStyle : GroupReportStyle
  {
    // One style per group level, the first for the outermost groups.
    public List<GroupReportStyle> GroupLevels { get; } = new List<GroupReportStyle>();
  }

  public class ReportElement { public string TextFormat { get; set; } }

  public class PageHeaderFooterStyle : ReportStyle
  {
    public ReportElement LeftElement { get; } = new ReportElement();
    public ReportElement RightElement { get; } = new ReportElement();
  }

  public class ReportStyleSheet
  {
    public ReportStyleSheet() { }
    private ReportStyleSheet( string name, string fontName, float fontSize, Color headerBackColor )
    {
      this.Name = name;
      this.PageHeader.Font = new Font( fontName, fontSize, FontStyle.Bold );
      this.PageHeader.BackColor = headerBackColor;
      this.PageHeader.LeftElement.TextFormat = "%Title%";
      this.PageHeader.RightElement.TextFormat = "Page %Page%";
    }

    public string Name { get; set; }
    public PageHeaderFooterStyle PageHeader { get; } = new PageHeaderFooterStyle();

    /// <summary>
    /// Each built-in sheet in this stub sets only the page header's bold font, back colour and its
    /// two text elements ("%Title%" on the left, "Page %Page%" on the right), and the load and save
    /// methods below keep only those values; Xceed's built-in style sheets also style the report's
    /// other parts.
    /// </summary>
    public static ReportStyleSheet Contemporary { get { return new ReportStyleSheet( "Contemporary", "Verdana", 12, Color.Empty ); } }
    public static ReportStyleSheet CorporateAerated { get { return new ReportStyleSheet( "CorporateAerated", "Arial", 14, Color.Empty ); } }
    public static ReportStyleSheet CorporateCompact { get { return new ReportStyleSheet( "CorporateCompact", "Arial", 10, Color.Empty ); } }
    public static ReportStyleSheet CorporateConfidential { get { return new ReportStyleSheet( "CorporateConfidential", "Arial", 12, Color.LightGray ); } }
    public static ReportStyleSheet CorporateLined { get { return new ReportStyleSheet( "CorporateLined", "Arial", 12, Color.Empty ); } }
    public static ReportStyleSheet SoftGray { get { return new ReportStyleSheet( "SoftGray", "Tahoma", 12, Color.Gainsboro ); } }
    public static ReportStyleSheet SteelBlue { get { return new ReportStyleSheet( "SteelBlue", "Tahoma", 12, Color.LightSteelBlue ); } }
    public static ReportStyleSheet Typewriter { get { return new ReportStyleSheet( "Typewriter", "Courier New", 12, Color.Empty ); } }

    // Writes the sheet; an existing file is kept unless overwrite is true.
    public void Save( string fileName, bool overwrite )
    {
      if( File.Exists( fileName ) && !overwrite )
        throw new IOException( "The file '" + fileName + "' already exists." );
      new XElement( "ReportStyleSheet",
        new XAttribute( "Name", this.Name ?? string.Empty ),
        new XElement( "PageHeader",
          new XAttribute( "FontName", this.PageHeader.Font == null ? string.Empty : this.PageHeader.Font.Name ),
          new XAttribute( "FontSize", this.PageHeader.Font == null ? 0f : this.PageHeader.Font.Size ),
          new XAttribute( "BackColor", this.PageHeader.BackColor.ToArgb() ),
          new XAttribute( "Left", this.PageHeader.LeftElement.TextFormat ?? string.Empty ),
          new XAttribute( "Right", this.PageHeader.RightElement.TextFormat ?? string.Empty ) ) ).Save( fileName );
    }

    public static ReportStyleSheet Load( string fileName )
    {
      XElement root = XElement.Load( fileName );
      XElement header = root.Element( "PageHeader" );
      ReportStyleSheet sheet = new ReportStyleSheet();
      sheet.Name = ( string )root.Attribute( "Name" );
      float size = ( float )header.Attribute( "FontSize" );
      if( size > 0 )
        sheet.PageHeader.Font = new Font( ( string )header.Attribute( "FontName" ), size, FontStyle.Bold );
      sheet.PageHeader.BackColor = Color.FromArgb( ( int )header.Attribute( "BackColor" ) );
      sheet.PageHeader.LeftElement.TextFormat = ( string )header.Attribute( "Left" );
      sheet.PageHeader.RightElement.TextFormat = ( string )header.Attribute( "Right" );
      return sheet;
    }
  }

  public class Report
  {
    private readonly GridControl m_grid;

    public Report( GridControl grid ) { m_grid = grid; }

    public ReportStyleSheet ReportStyleSheet { get; set; } = ReportStyleSheet.Contemporary;

    // The report's lines: group headers, data rows and group footers, each with its style.
    internal List<KeyValuePair<string, ReportStyle>> GetLines()
    {
      List<KeyValuePair<string, ReportStyle>> lines = new List<KeyValuePair<string, ReportStyle>>();
      Column[] columns = m_grid.Columns.Cast<Column>().Where( c => c.Visible ).OrderBy( c => c.VisibleIndex ).ToArray();
      foreach( Row header in m_grid.FixedHeaderRows.OfType<ColumnManagerRow>() )
        lines.Add( new KeyValuePair<string, ReportStyle>( string.Join( "\t", columns.Select( c => c.Title ) ), header.ReportStyle ) );
      if( m_grid.Groups.Count > 0 )
        this.AddGroups( lines, m_grid.Groups, columns, 0 );
      else
        foreach( DataRow row in m_grid.DataRows )
          lines.Add( new KeyValuePair<string, ReportStyle>( RowText( row, columns ), row.ReportStyle ) );
      return lines;
    }

    private void AddGroups( List<KeyValuePair<string, ReportStyle>> lines, GroupList groups, Column[] columns, int level )
    {
      GroupReportStyle levelStyle = level < m_grid.ReportStyle.GroupLevels.Count ? m_grid.ReportStyle.GroupLevels[ level ] : m_grid.ReportStyle;
      foreach( Group group in groups )
      {
        Column column = m_grid.Columns[ group.GroupBy ];
        lines.Add( new KeyValuePair<string, ReportStyle>( column.Title + ": " + column.GetText( group.Key ), levelStyle.HeaderRow ) );
        if( group.Groups.Count > 0 )
          this.AddGroups( lines, group.Groups, columns, level + 1 );
        else
          foreach( DataRow row in group.DataRows )
            lines.Add( new KeyValuePair<string, ReportStyle>( RowText( row, columns ), row.ReportStyle ) );
        foreach( SummaryRow footer in group.FooterRows.OfType<SummaryRow>() )
          lines.Add( new KeyValuePair<string, ReportStyle>( string.Join( "\t", columns.Select( c => ( ( SummaryCell )footer.Cells[ c ] ).GetText() ) ), m_grid.ReportStyle.SummaryRow ) );
      }
    }

    private static string RowText( DataRow row, Column[] columns )
    {
      return string.Join( "\t", columns.Select( c => c.GetText( row.Cells[ c ].Value ) ) );
    }

    // "%Title%", "%Page format=...%" and "%DateTime format=...%" of a page header element.
    internal string FormatElement( string format, int page )
    {
      if( format == null ) return string.Empty;
      return Regex.Replace( format, "%(\\w+)(?: format=([^%]*))?%", m =>
      {
        string f = m.Groups[ 2 ].Success ? m.Groups[ 2 ].Value : null;
        switch( m.Groups[ 1 ].Value )
        {
          case "Title": return m_grid.ReportSettings.Title ?? string.Empty;
          case "Page": return page.ToString( f );
          case "DateTime": return DateTime.Now.ToString( f );
          default: return m.Value;
        }
      } );
    }

    // Draws the report's pages on images of the printer's page size.
    internal List<Bitmap> RenderPages( PrinterSettings printerSettings )
    {
      PageSettings pageSettings = printerSettings.DefaultPageSettings;
      Rectangle bounds = pageSettings.Bounds;
      Rectangle margins = new Rectangle( bounds.Left + 50, bounds.Top + 50, bounds.Width - 100, bounds.Height - 100 );
      List<Bitmap> pages = new List<Bitmap>();
      List<KeyValuePair<string, ReportStyle>> lines = this.GetLines();
      Font baseFont = m_grid.ReportStyle.Font ?? Control.DefaultFont;
      int index = 0;
      while( index < lines.Count || pages.Count == 0 )
      {
        Bitmap page = new Bitmap( bounds.Width, bounds.Height );
        using( Graphics g = Graphics.FromImage( page ) )
        {
          g.Clear( Color.White );
          PageHeaderFooterStyle header = this.ReportStyleSheet.PageHeader;
          Font headerFont = header.Font ?? baseFont;
          string left = this.FormatElement( header.LeftElement.TextFormat, pages.Count + 1 );
          string right = this.FormatElement( header.RightElement.TextFormat, pages.Count + 1 );
          float headerHeight = Math.Max( g.MeasureString( left, headerFont ).Height, g.MeasureString( right, headerFont ).Height );
          g.DrawString( left, headerFont, Brushes.Black, margins.Left, margins.Top );
          g.DrawString( right, headerFont, Brushes.Black, new RectangleF( margins.Left, margins.Top, margins.Width, headerHeight ), new StringFormat { Alignment = StringAlignment.Far } );
          float y = margins.Top + headerHeight + header.BottomMargin;
          if( header.BottomBorder.Thickness != ReportLineThickness.None )
            g.DrawLine( Pens.Black, margins.Left, y, margins.Right, y );
          y += 4;
          while( index < lines.Count )
          {
            ReportStyle style = lines[ index ].Value;
            Font font = style.Font ?? baseFont;
            float height = g.MeasureString( lines[ index ].Key, font, margins.Width ).Height + style.TopMargin;
            if( y + height > margins.Bottom && y > margins.Top + headerHeight + 4 ) break;
            y += style.TopMargin;
            if( style.BackColor != Color.Empty )
              using( Brush back = new SolidBrush( style.BackColor ) )
                g.FillRectangle( back, margins.Left, y, margins.Width, height - style.TopMargin );
            using( Brush fore = new SolidBrush( style.ForeColor == Color.Empty ? Color.Black : style.ForeColor ) )
              g.DrawString( lines[ index ].Key, font, fore, new RectangleF( margins.Left, y, margins.Width, height ) );
            y += height - style.TopMargin;
            index++;
          }
        }
        pages.Add( page );
      }
      return pages;
    }

    /// <summary>
    /// This stub draws the pages as bitmaps itself and shows them in a plain scrolling form, with
    /// no print document behind it; Xceed's Report produces its preview through the .NET printing
    /// system.
    /// </summary>
    public void PrintPreview( PrinterSettings printerSettings )
    {
      List<Bitmap> pages = this.RenderPages( printerSettings );
      using( Form preview = new Form() )
      {
        preview.Text = "Print preview - " + ( m_grid.ReportSettings.Title ?? string.Empty );
        preview.Size = new Size( 800, 600 );
        FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
        foreach( Bitmap page in pages )
          panel.Controls.Add( new PictureBox { Image = page, SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding( 10 ), BorderStyle = BorderStyle.FixedSingle } );
        preview.Controls.Add( panel );
        preview.ShowDialog();
      }
      foreach( Bitmap page in pages )
        page.Dispose();
    }
  }

  // The end-user report form: lists the style sheets saved in a folder and previews the grid's
  // report with the one chosen.
  public class GenerateReportForm : Form
  {
    private readonly GridControl m_grid;
    private readonly ListBox m_styles = new ListBox();

    public GenerateReportForm( GridControl grid, string styleSheetsFolder )
    {
      m_grid = grid;
      this.Text = "Generate report";
      this.Size = new Size( 320, 300 );
      m_styles.Dock = DockStyle.Fill;
      if( Directory.Exists( styleSheetsFolder ) )
        foreach( string file in Directory.GetFiles( styleSheetsFolder, "*.xml" ).OrderBy( f => f ) )
          m_styles.Items.Add( file );
      if( m_styles.Items.Count > 0 ) m_styles.SelectedIndex = 0;
      Button preview = new Button { Text = "Preview", Dock = DockStyle.Bottom };
      preview.Click += ( s, e ) => this.Preview();
      this.Controls.Add( m_styles );
      this.Controls.Add( preview );
    }

    private void Preview()
    {
      Report report = new Report( m_grid );
      if( m_styles.SelectedItem != null )
        report.ReportStyleSheet = ReportStyleSheet.Load( ( string )m_styles.SelectedItem );
      report.PrintPreview( new PrinterSettings() );
    }
  }
}
