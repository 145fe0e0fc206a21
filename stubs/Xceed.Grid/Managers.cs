/*
 * STAND-IN for the maker's cell viewers and editors (Xceed.Grid.Viewers, Xceed.Grid.Editors):
 * a combo-box viewer shows, for a value, the display format filled from the matching row of a
 * lookup table; the combo-box editor keeps a WinComboBox template over the same table.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;

namespace Xceed.Grid.Viewers
{
  public enum ImageArea { Near, Far, Left, Right }

  public class CellViewerManager
  {
    public CellViewerManager() { }

    // A viewer showing the value in a copy of a control, through its named property.
    public CellViewerManager( System.Windows.Forms.Control templateControl, string propertyName )
    {
      this.TemplateControl = templateControl;
      this.PropertyName = propertyName;
    }

    public Xceed.UI.Margins ImagePadding { get; set; }
    public System.Drawing.Size ImageSize { get; set; }
    public System.Windows.Forms.Control TemplateControl { get; private set; }
    public string PropertyName { get; private set; }
    public event CellViewerEventHandler SettingControlValue;
    public event QueryViewerFittedHeightEventHandler QueryFittedHeight;
    public event QueryViewerFittedWidthEventHandler QueryFittedWidth;
    public event QueryViewerControlBoundsEventHandler QueryControlBounds;

    // Puts the cell's value in the viewer's control: the named property, or the handlers.
    internal void SetControlValue( Cell cell )
    {
      if( this.TemplateControl == null ) return;
      if( this.SettingControlValue != null )
        this.SettingControlValue( this, new CellViewerEventArgs( this.TemplateControl, cell ) );
      else if( !string.IsNullOrEmpty( this.PropertyName ) )
        Editors.CellEditorManager.SetProperty( this.TemplateControl, this.PropertyName, cell.Value );
    }

    internal int GetFittedWidth( Cell cell, int width )
    {
      QueryViewerFittedWidthEventArgs e = new QueryViewerFittedWidthEventArgs( cell, width );
      if( this.QueryFittedWidth != null ) this.QueryFittedWidth( this, e );
      return e.FittedWidth;
    }

    internal int GetFittedHeight( Cell cell, int height )
    {
      QueryViewerFittedHeightEventArgs e = new QueryViewerFittedHeightEventArgs( cell, height );
      if( this.QueryFittedHeight != null ) this.QueryFittedHeight( this, e );
      return e.FittedHeight;
    }

    internal System.Drawing.Rectangle GetControlBounds( Cell cell, System.Drawing.Rectangle bounds )
    {
      QueryViewerControlBoundsEventArgs e = new QueryViewerControlBoundsEventArgs( this.TemplateControl, cell, bounds );
      if( this.QueryControlBounds != null ) this.QueryControlBounds( this, e );
      return e.Bounds;
    }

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
    public CellEditorManager() { }

    // An editor editing the value in a control, through its named property (or the handlers).
    public CellEditorManager( System.Windows.Forms.Control templateControl, string propertyName, bool inPlace, bool handleActivationClick )
    {
      this.TemplateControl = templateControl;
      this.PropertyName = propertyName;
      this.InPlace = inPlace;
      this.HandleActivationClick = handleActivationClick;
    }

    public System.Windows.Forms.Control TemplateControl { get; protected set; }
    public string PropertyName { get; private set; }
    public bool InPlace { get; private set; }
    public bool HandleActivationClick { get; private set; }
    public event CellEditorEventHandler ActivatingControl;
    public event CellEditorEventHandler DeactivatingControl;
    public event CellEditorEventHandler SettingControlValue;
    public event GettingEditorControlValueEventHandler GettingControlValue;
    public event QueryEditorFittedHeightEventHandler QueryFittedHeight;
    public event QueryEditorBoundsEventHandler QueryEditorBounds;
    internal void SetTemplate( System.Windows.Forms.Control control ) { this.TemplateControl = control; }

    internal static void SetProperty( System.Windows.Forms.Control control, string propertyName, object value )
    {
      System.Reflection.PropertyInfo property = control.GetType().GetProperty( propertyName );
      if( value == null || value == DBNull.Value ) return;
      property.SetValue( control, property.PropertyType.IsInstanceOfType( value ) ? value : Convert.ChangeType( value, property.PropertyType ) );
    }

    // Starts editing: the control is activated, then given the cell's value.
    internal System.Windows.Forms.Control Activate( Cell cell )
    {
      System.Windows.Forms.Control control = this.TemplateControl;
      if( this.ActivatingControl != null ) this.ActivatingControl( this, new CellEditorEventArgs( control, cell ) );
      if( this.SettingControlValue != null )
        this.SettingControlValue( this, new CellEditorEventArgs( control, cell ) );
      else if( !string.IsNullOrEmpty( this.PropertyName ) )
        SetProperty( control, this.PropertyName, cell.Value );
      return control;
    }

    // The edited value: from the handlers, else from the named property.
    internal object GetValue( Cell cell )
    {
      GettingEditorControlValueEventArgs e = new GettingEditorControlValueEventArgs( this.TemplateControl, cell );
      if( this.GettingControlValue != null )
      {
        this.GettingControlValue( this, e );
        return e.CellValue;
      }
      if( string.IsNullOrEmpty( this.PropertyName ) ) return cell.Value;
      return this.TemplateControl.GetType().GetProperty( this.PropertyName ).GetValue( this.TemplateControl );
    }

    internal void Deactivate( Cell cell )
    {
      if( this.DeactivatingControl != null ) this.DeactivatingControl( this, new CellEditorEventArgs( this.TemplateControl, cell ) );
    }

    internal int GetFittedHeight( Cell cell, int height )
    {
      QueryEditorFittedHeightEventArgs e = new QueryEditorFittedHeightEventArgs( cell, height );
      if( this.QueryFittedHeight != null ) this.QueryFittedHeight( this, e );
      return e.FittedHeight;
    }

    internal System.Drawing.Rectangle GetEditorBounds( Cell cell, System.Drawing.Rectangle bounds )
    {
      QueryEditorBoundsEventArgs e = new QueryEditorBoundsEventArgs( this.TemplateControl, cell, bounds );
      if( this.QueryEditorBounds != null ) this.QueryEditorBounds( this, e );
      return e.Bounds;
    }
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
      foreach( DataColumn column in dataSet.Tables[ dataMember ].Columns )
        this.TemplateControl.DropDownControl.Columns.Add( new Column( column.ColumnName, column.DataType ) );
      foreach( System.Data.DataRow row in dataSet.Tables[ dataMember ].Rows )
        this.TemplateControl.Items.Add( Viewers.ComboBoxViewer.Format( displayFormat, row ) );
    }

    public new Xceed.Editors.WinComboBox TemplateControl { get { return ( Xceed.Editors.WinComboBox )base.TemplateControl; } }
  }
}
