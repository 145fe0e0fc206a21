/*
 * Links placed on a range of cells of a worksheet. A link covers its CellRange (the range lists it
 * as ParentWorksheetElement and each cell lists the range in its ParentRanges) and shows
 * TextToDisplay, or the address itself, in the range's first cell. Email links keep the bare
 * address; the "mailto:" prefix is added when the relationship target is written.
 */
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum HyperlinkType
  {
    WebPage,
    Email
  }

  internal class Hyperlink : WorksheetElement
  {
    private const string MailtoPrefix = "mailto:";

    internal Hyperlink( Worksheet worksheet, string destinationAddress, string textToDisplay, string tooltip )
      : base( worksheet )
    {
      if( ( destinationAddress != null ) && destinationAddress.StartsWith( MailtoPrefix, System.StringComparison.OrdinalIgnoreCase ) )
      {
        this.Type = HyperlinkType.Email;
        destinationAddress = destinationAddress.Substring( MailtoPrefix.Length );
      }
      else
      {
        this.Type = HyperlinkType.WebPage;
      }

      this.DestinationAddress = destinationAddress;
      this.TextToDisplay = textToDisplay ?? destinationAddress;
      this.Tooltip = tooltip;
    }

    public string DestinationAddress { get; private set; }

    public string TextToDisplay { get; private set; }

    public string Tooltip { get; private set; }

    public HyperlinkType Type { get; private set; }

    internal CellRange CellRange { get; private set; }

    internal void SetCellRange( CellRange cellRange )
    {
      cellRange.ParentWorksheetElement = this;
      foreach( var cell in cellRange.Elements )
      {
        cell.ParentRanges.Add( cellRange );
      }

      this.CellRange = cellRange;
      cellRange.StartingElement.SetValueInternal( this.TextToDisplay );
    }

    internal void Unbind()
    {
      if( this.CellRange == null )
        return;

      foreach( var cell in this.CellRange.Elements )
      {
        cell.ParentRanges.Remove( this.CellRange );
      }

      this.CellRange = null;
    }
  }

  internal partial class HyperlinkCollection : WorksheetElement, IEnumerable<Hyperlink>
  {
    private readonly List<Hyperlink> m_hyperlinks = new List<Hyperlink>();

    internal HyperlinkCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public int Count
    {
      get
      {
        return m_hyperlinks.Count;
      }
    }

    /// <summary>
    /// Links the rowCount x columnCount block starting at ( rowId, columnId ) to destinationAddress.
    /// </summary>
    public Hyperlink Add( string destinationAddress, int rowId, int columnId, int rowCount, int columnCount, string textToDisplay = null, string tooltip = null )
    {
      this.ValidateCanModify( "InsertHyperlink" );

      var hyperlink = new Hyperlink( this.Worksheet, destinationAddress, textToDisplay, tooltip );
      hyperlink.SetCellRange( new CellRange( this.Worksheet, rowId, columnId, rowId + rowCount - 1, columnId + columnCount - 1 ) );
      m_hyperlinks.Add( hyperlink );

      return hyperlink;
    }

    public bool Remove( Hyperlink hyperlink )
    {
      this.ValidateCanModify();

      if( !m_hyperlinks.Remove( hyperlink ) )
        return false;

      hyperlink.Unbind();
      return true;
    }

    public IEnumerator<Hyperlink> GetEnumerator()
    {
      return m_hyperlinks.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
