/*
 * Writes the single shape type element that every note shape refers to through its type attribute;
 * all of its values are constants, and the class holds no state.
 */
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  //Defines the handling of drawing objects, patterned lines, and text when they are displayed in a spreadsheet viewer
  //that does not support some formatting.
  internal class LegacyShapeType
  {
    #region Private Static Fields
    //The size and coordinate space of the vector drawing.
    private const string coordsize = "21600,21600";

    private const string spt = "202";
    //Used to determine how to transform the group or shape when transformations are placed on the group.
    private const string path = "m,l,21600r21600,l21600,xe";
    #endregion

    #region Constructors

    internal LegacyShapeType()
    {
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Writes the shape type with a miter-joined stroke and a path element that allows gradients
    /// and rect connection points.
    /// </summary>
    internal void Write( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "shapetype", Workbook.v.NamespaceName );
      // This id must match the "#_x0000_t202" reference that LegacyShape writes in each shape's
      // type attribute.
      xmlWriter.WriteAttributeString( "id", "_x0000_t202" );
      xmlWriter.WriteAttributeString( "coordsize", coordsize );
      xmlWriter.WriteAttributeString( "spt", Workbook.o.NamespaceName, spt );
      xmlWriter.WriteAttributeString( "path", path );
      xmlWriter.WriteStartElement( "stroke", Workbook.v.NamespaceName );
      xmlWriter.WriteAttributeString( "joinstyle", "miter" );
      xmlWriter.WriteEndElement();
      xmlWriter.WriteStartElement( "path", Workbook.v.NamespaceName );
      xmlWriter.WriteAttributeString( "gradientshapeok", "t" );
      xmlWriter.WriteAttributeString( "connecttype", Workbook.o.NamespaceName, "rect" );
      xmlWriter.WriteEndElement();
      xmlWriter.WriteEndElement();//closing shapetype tag
    }

    #endregion
  }
}
