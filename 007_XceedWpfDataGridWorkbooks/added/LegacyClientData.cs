/*
 * The x:ClientData part of a note or comment shape in the legacy (VML) drawing: where the box is
 * anchored, which cell it belongs to, its locking, text alignment and visibility. LegacyDrawing.Read
 * reads the same elements back. The anchor assumes default column widths (64 px) and row heights
 * (20 px), the sizes Read falls back to for columns and rows that were never set.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class LegacyClientData
  {
    private const int DefaultColumnWidthInPixels = 64;
    private const int DefaultRowHeightInPixels = 20;
    // The box starts one column right of its cell, 15 px in, and one row up, 10 px down.
    private const int LeftOffsetInPixels = 15;
    private const int TopOffsetInPixels = 10;
    // A comment box has a fixed 100 by 60 point size (see LegacyShape.Write).
    private const double CommentWidthInPoints = 100;
    private const double CommentHeightInPoints = 60;

    private readonly Annotation m_annotation;
    private readonly Note m_note;
    private readonly double m_widthInPoints;
    private readonly double m_heightInPoints;

    internal LegacyClientData( Note note )
    {
      m_annotation = note;
      m_note = note;
      m_widthInPoints = HelperFunctions.ConvertToMeasure( note.Size.GetEmuX(), Units.Point );
      m_heightInPoints = HelperFunctions.ConvertToMeasure( note.Size.GetEmuY(), Units.Point );
    }

    internal LegacyClientData( Comment comment )
    {
      m_annotation = comment;
      m_widthInPoints = CommentWidthInPoints;
      m_heightInPoints = CommentHeightInPoints;
    }

    /// <summary>
    /// Example: a 144 x 79 pt note on B2 (row 1, column 1) gives the anchor
    /// "2, 15, 0, 10, 5, 15, 5, 15": 192 px wide from column 2 + 15 px ends in column 5 at 15 px,
    /// 105 px high from row 0 + 10 px ends in row 5 at 15 px.
    /// </summary>
    internal void Write( XmlWriter xmlWriter )
    {
      string x = Workbook.x.NamespaceName;
      int rowId = m_annotation.CellReference.RowId;
      int columnId = m_annotation.CellReference.ColumnId;

      xmlWriter.WriteStartElement( "ClientData", x );
      xmlWriter.WriteAttributeString( "ObjectType", "Note" );
      xmlWriter.WriteElementString( "MoveWithCells", x, string.Empty );
      xmlWriter.WriteElementString( "SizeWithCells", x, string.Empty );
      xmlWriter.WriteElementString( "Anchor", x, this.GetAnchor( rowId, columnId ) );
      xmlWriter.WriteElementString( "AutoFill", x, "False" );

      if( m_note != null )
      {
        if( !m_note.Protection.Locked )
          xmlWriter.WriteElementString( "Locked", x, "False" );

        if( !m_note.Protection.LockText )
          xmlWriter.WriteElementString( "LockText", x, "False" );

        if( ( m_note.TextAlignment.Horizontal != HorizontalAlignment.General ) && ( m_note.TextAlignment.Horizontal != HorizontalAlignment.Left ) )
          xmlWriter.WriteElementString( "TextHAlign", x, m_note.TextAlignment.Horizontal.ToString() );

        if( m_note.TextAlignment.Vertical != VerticalAlignment.Top )
          xmlWriter.WriteElementString( "TextVAlign", x, m_note.TextAlignment.Vertical.ToString() );
      }

      xmlWriter.WriteElementString( "Row", x, rowId.ToString( CultureInfo.InvariantCulture ) );
      xmlWriter.WriteElementString( "Column", x, columnId.ToString( CultureInfo.InvariantCulture ) );

      if( m_annotation.IsShown )
        xmlWriter.WriteElementString( "Visible", x, string.Empty );

      xmlWriter.WriteEndElement();
    }

    private string GetAnchor( int rowId, int columnId )
    {
      int startColumn = columnId + 1;
      int startRow = Math.Max( 0, rowId - 1 );
      int widthInPixels = (int)Math.Round( m_widthInPoints / HelperFunctions.PixelToPointFactor ) + LeftOffsetInPixels;
      int heightInPixels = (int)Math.Round( m_heightInPoints / HelperFunctions.PixelToPointFactor ) + TopOffsetInPixels;

      int[] anchor = new int[]
      {
        startColumn,
        LeftOffsetInPixels,
        startRow,
        TopOffsetInPixels,
        startColumn + ( widthInPixels / DefaultColumnWidthInPixels ),
        widthInPixels % DefaultColumnWidthInPixels,
        startRow + ( heightInPixels / DefaultRowHeightInPixels ),
        heightInPixels % DefaultRowHeightInPixels
      };

      return string.Join( ", ", anchor );
    }
  }
}
