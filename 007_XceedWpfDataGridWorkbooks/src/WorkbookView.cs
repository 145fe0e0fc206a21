/*
 * Holds a workbook view's active tab and first visible sheet index, reads them from the attributes
 * of the current XML element, and writes them back as a workbookView element. The defaults -1 and
 * 0 mean unset, and HasValues compares against them. Write leaves the element out entirely when
 * both values are at their defaults, while WriteEmpty always emits a bare element.
 */
using System;
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class WorkbookView
  {
    private int m_activeTab;
    public int ActiveTab
    {
      get
      {
        return m_activeTab;
      }

      set
      {
        // -1 is the unset marker used by the constructor and by Write, so it is the lowest value
        // allowed.
        if( value < -1 )
          throw new Exception( "Value of the ActiveTab in WorkbookView must be -1 or greater." );

        m_activeTab = value;
      }
    }

    private int m_firstSheet;
    public int FirstSheet
    {
      get
      {
        return m_firstSheet;
      }

      set
      {
        if( value < 0 )
          throw new Exception( "Value of the FirstSheet in WorkbookView must be 0 or greater." );

        m_firstSheet = value;
      }
    }

    public WorkbookView()
    {
      this.ActiveTab = -1;
      this.FirstSheet = 0;
    }

    internal void Write( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      //When read from Excel file, it doesn't have any of these attributes, so don't write it in that case.
      if( this.HasValues() == true )
      {
        xmlWriter.WriteStartElement( "workbookView", Workbook.SpreadsheetMainNamespace.NamespaceName );

        // Defaults are left out, so a view with ActiveTab 2 and FirstSheet 0 writes only
        // activeTab="2".
        if( this.ActiveTab != -1 )
          xmlWriter.WriteAttributeString( "activeTab", this.ActiveTab.ToString() );

        if( this.FirstSheet != 0 )
          xmlWriter.WriteAttributeString( "firstSheet", this.FirstSheet.ToString() );

        xmlWriter.WriteEndElement();
      }
    }

    internal void WriteEmpty( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "workbookView", Workbook.SpreadsheetMainNamespace.NamespaceName );
      xmlWriter.WriteEndElement();
    }

    internal void Read( XmlReader xmlReader )
    {
      string activeTab = xmlReader.GetAttribute( "activeTab" );
      // A missing or empty attribute keeps the current value; a non-numeric value makes int.Parse
      // throw, and a negative one is rejected by the setter.
      if( string.IsNullOrEmpty( activeTab ) == false )
        this.ActiveTab = int.Parse( activeTab );

      string firstSheet = xmlReader.GetAttribute( "firstSheet" );
      if( string.IsNullOrEmpty( firstSheet ) == false )
        this.FirstSheet = int.Parse( firstSheet );
    }

    internal bool HasValues()
    {
      return ( ( this.ActiveTab != -1 ) || ( this.FirstSheet != 0 ) );
    }
  }
}
