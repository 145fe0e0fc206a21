/*
 * Writes one note or comment as a vector shape element: position and size style, fill colour,
 * path, textbox and client data. The constructors set exactly one of NotePart and CommentPart.
 * Write branches on whether NotePart is null and uses fixed values for comments.
 */
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class LegacyShape
  {
    #region Private Properties

    /// <summary>
    /// Written as the shape's id attribute; the drawing builds it from a name and a counter.
    /// </summary>
    string Id { get; set; }
    LegacyClientData ClientData { get; set; }

    #endregion

    #region Internal Properties
    internal Note NotePart { get; private set; }
    internal Comment CommentPart { get; private set; }

    #endregion

    #region Constructors

    internal LegacyShape( string noteName, Note note )
    {
      this.Id = noteName;
      this.NotePart = note;
    }

    internal LegacyShape( string noteName, Comment commentPart )
    {
      this.Id = noteName;
      this.CommentPart = commentPart;
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Comments get a fixed 100 by 60 point box and the default colour. A note's width and height
    /// are its EMU size converted back to points, and autofit notes add mso-wrap-style:square.
    /// </summary>
    internal void Write( XmlWriter xmlWriter )
    {
      Annotation annotation;

      if( NotePart != null )
        annotation = NotePart;
      else
        annotation = CommentPart;
      xmlWriter.WriteStartElement( "shape", Workbook.v.NamespaceName );
      xmlWriter.WriteAttributeString( "id", this.Id );
      xmlWriter.WriteAttributeString( "type", "#_x0000_t202" );
      xmlWriter.WriteAttributeString( "style", "position:absolute;"
                                                 + "margin-left:57pt;"
                                                 + "margin-top:.6pt;"
                                                 + "width:" + ( NotePart != null ? HelperFunctions.ConvertToMeasure( NotePart.Size.GetEmuX(), Units.Point ) : 100.00 ).ToString( System.Globalization.CultureInfo.InvariantCulture )
                                                 + "pt;height:" + ( NotePart != null ? HelperFunctions.ConvertToMeasure( NotePart.Size.GetEmuY(), Units.Point ) : 60.00 ).ToString( System.Globalization.CultureInfo.InvariantCulture )
                                                 + "pt;" + ( NotePart != null ? ( NotePart.IsAutoFit ) ? "mso-wrap-style:square;" : ""
                                                                                  : "" ) + "z-index:1;"
                                                 + "visibility:" + ( annotation.IsShown ? "visible" : "hidden" ) );
      // A note background whose HTML form is in the indexed palette is written as the colour name
      // plus its index in brackets. Any other colour, a missing colour, and every comment get
      // "infoBackground [80]".
      xmlWriter.WriteAttributeString( "fillcolor", NotePart != null ? NotePart.BackgroundColor != null ? ColorHelper.rgbIndexedColorValue.Contains( ColorHelper.ToHtmlColor( NotePart.BackgroundColor.Value ) ) ? ColorHelper.GetColorName( NotePart.BackgroundColor.Value.ToArgb() ) + "[" + ColorHelper.ToIndexColor( NotePart.BackgroundColor.Value ) + "]" : "infoBackground [80]" : "infoBackground [80]" : "infoBackground [80]" );
      xmlWriter.WriteAttributeString( "insetmode", Workbook.o.NamespaceName, "auto" );
      xmlWriter.WriteStartElement( "path", Workbook.v.NamespaceName );
      xmlWriter.WriteAttributeString( "connecttype", Workbook.o.NamespaceName, "none" );
      xmlWriter.WriteEndElement();

      // Autofit notes get a fit-to-text textbox with the note's alignment: Right, Center and
      // Justify are written in lowercase, and any other value falls back to left.
      if( NotePart != null && NotePart.IsAutoFit )
      {
        xmlWriter.WriteStartElement( "textbox", Workbook.v.NamespaceName );
        xmlWriter.WriteAttributeString( "style", "mso-fit-shape-to-text:t" );
        xmlWriter.WriteStartElement( "div" );

        if( NotePart.TextAlignment.Horizontal == HorizontalAlignment.Right
          || NotePart.TextAlignment.Horizontal == HorizontalAlignment.Center
          || NotePart.TextAlignment.Horizontal == HorizontalAlignment.Justify )
        {
          xmlWriter.WriteAttributeString( "style", "text-align:" + NotePart.TextAlignment.Horizontal.ToString().ToLower() );
        }
        else
        {
          xmlWriter.WriteAttributeString( "style", "'text-align:left'" );
        }
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();
      }
      else
      {
        xmlWriter.WriteStartElement( "textbox", Workbook.v.NamespaceName );
        xmlWriter.WriteAttributeString( "style", "mso-direction-alt:auto" );
        xmlWriter.WriteStartElement( "div" );
        xmlWriter.WriteAttributeString( "style", "text-align:'text-align:left'" );
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();
      }
      // Client data is rebuilt on each call from the current note or comment, so later changes to
      // the annotation are picked up.
      ClientData = NotePart != null ? new LegacyClientData( NotePart ) : new LegacyClientData( CommentPart );
      ClientData.Write( xmlWriter );
      xmlWriter.WriteEndElement(); // closing the shape element tag

    }
    #endregion
  }
}
