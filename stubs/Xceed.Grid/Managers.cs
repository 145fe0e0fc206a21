/*
 * STAND-IN for the maker's cell viewers and editors (Xceed.Grid.Viewers, Xceed.Grid.Editors):
 * a combo-box viewer shows, for a value, the display format filled from the matching row of a
 * lookup table; the combo-box editor keeps a WinComboBox template over the same table.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace Xceed.Grid.Viewers
{
  public enum ImageArea { Near, Far }

  public class CellViewerManager
  {
    public Xceed.UI.Margins ImagePadding { get; set; }

    // Null means the value's own text.
    internal virtual string GetText( object value ) { return null; }
  }

  public class ComboBoxViewer : CellViewerManager
  {
    private readonly DataTable m_table;
    private readonly string m_valueMember;
    private readonly string m_displayFormat;

    public ComboBoxViewer( DataSet dataSet, string dataMember, string valueMember, string imageMember, ImageArea imageArea, System.Drawing.Size imageSize, string displayFormat )
      : this( dataSet, dataMember, valueMember, displayFormat )
    {
    }

    public ComboBoxViewer( DataSet dataSet, string dataMember, string valueMember, string displayFormat )
    {
      m_table = dataSet.Tables[ dataMember ];
      m_valueMember = valueMember;
      m_displayFormat = displayFormat;
    }

    internal override string GetText( object value )
    {
      foreach( System.Data.DataRow row in m_table.Rows )
        if( object.Equals( row[ m_valueMember ], value ) )
          return Format( m_displayFormat, row );
      return null;
    }

    // "%Field%" in the format is replaced by that field of the row.
    internal static string Format( string displayFormat, System.Data.DataRow row )
    {
      return Regex.Replace( displayFormat, "%([^%]+)%", m => Convert.ToString( row[ m.Groups[ 1 ].Value ] ) );
    }
  }
}

namespace Xceed.Grid.Editors
{
  public class CellEditorManager
  {
    public System.Windows.Forms.Control TemplateControl { get; protected set; }
    internal void SetTemplate( System.Windows.Forms.Control control ) { this.TemplateControl = control; }
  }

  public class ComboBoxEditor : CellEditorManager
  {
    public ComboBoxEditor( DataSet dataSet, string dataMember, string valueMember, string imageMember, Xceed.Editors.ImagePosition imagePosition, System.Drawing.Size imageSize, string displayFormat )
      : this( dataSet, dataMember, valueMember, displayFormat )
    {
    }

    public ComboBoxEditor( DataSet dataSet, string dataMember, string valueMember, string displayFormat )
    {
      base.TemplateControl = new Xceed.Editors.WinComboBox();
      this.TemplateControl.DisplayFormat = displayFormat;
      foreach( System.Data.DataRow row in dataSet.Tables[ dataMember ].Rows )
        this.TemplateControl.Items.Add( Viewers.ComboBoxViewer.Format( displayFormat, row ) );
    }

    public new Xceed.Editors.WinComboBox TemplateControl { get { return ( Xceed.Editors.WinComboBox )base.TemplateControl; } }
  }
}
