/*
 * STAND-IN for the maker's cell viewers and editors (Xceed.Grid.Viewers, Xceed.Grid.Editors):
 * a combo-box viewer shows, for a value, the display format filled from the matching row of a
 * lookup table (and that row's image, when given an image member); the combo-box editor keeps a
 * WinComboBox template listing the same rows and edits the value member of the picked one.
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

    // The image shown beside the text; null when none.
    internal virtual System.Drawing.Image GetImage( object value ) { return null; }

    // An image value as an image: stored images are PNG or other bytes.
    internal static System.Drawing.Image ToImage( object value )
    {
      byte[] bytes = value as byte[];
      if( bytes == null ) return value as System.Drawing.Image;
      using( System.IO.MemoryStream stream = new System.IO.MemoryStream( bytes ) )
        return new System.Drawing.Bitmap( System.Drawing.Image.FromStream( stream ) );
    }
  }

  public class ComboBoxViewer : CellViewerManager
  {
    private readonly DataTable m_table;
    private readonly string m_valueMember;
    private readonly string m_displayFormat;
    private readonly string m_imageMember;

    public ComboBoxViewer( DataSet dataSet, string dataMember, string valueMember, string imageMember, ImageArea imageArea, System.Drawing.Size imageSize, string displayFormat )
      : this( dataSet, dataMember, valueMember, displayFormat )
    {
      m_imageMember = imageMember;
      this.ImageSize = imageSize;
    }

    public ComboBoxViewer( DataSet dataSet, string dataMember, string valueMember, string displayFormat )
    {
      m_table = dataSet.Tables[ dataMember ];
      m_valueMember = valueMember;
      m_displayFormat = displayFormat;
    }

    internal override string GetText( object value )
    {
      System.Data.DataRow row = Find( m_table, m_valueMember, value );
      return row == null ? null : Format( m_displayFormat, row );
    }

    internal override System.Drawing.Image GetImage( object value )
    {
      System.Data.DataRow row = m_imageMember == null ? null : Find( m_table, m_valueMember, value );
      return row == null ? null : ToImage( row[ m_imageMember ] );
    }

    // The lookup row whose value member holds the value; null when none.
    internal static System.Data.DataRow Find( DataTable table, string valueMember, object value )
    {
      foreach( System.Data.DataRow row in table.Rows )
        if( object.Equals( row[ valueMember ], value ) )
          return row;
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
      if( value == null || value == DBNull.Value )
      {
        if( property.PropertyType == typeof( string ) ) property.SetValue( control, string.Empty );
        return;
      }
      property.SetValue( control, property.PropertyType.IsInstanceOfType( value ) ? value : Convert.ChangeType( value, property.PropertyType ) );
    }

    // Starts editing: the control is activated, then given the cell's value.
    internal System.Windows.Forms.Control Activate( Cell cell )
    {
      System.Windows.Forms.Control control = this.TemplateControl;
      if( this.ActivatingControl != null ) this.ActivatingControl( this, new CellEditorEventArgs( control, cell ) );
      if( this.SettingControlValue != null )
        this.SettingControlValue( this, new CellEditorEventArgs( control, cell ) );
      else
        this.SetControlValue( cell );
      return control;
    }

    // Without handlers the value goes through the named property.
    internal virtual void SetControlValue( Cell cell )
    {
      if( !string.IsNullOrEmpty( this.PropertyName ) )
        SetProperty( this.TemplateControl, this.PropertyName, cell.Value );
    }

    // The edited value: from the handlers, else from the named property, as the column's type
    // when the text reads as one (an empty text is no value).
    internal object GetValue( Cell cell )
    {
      GettingEditorControlValueEventArgs e = new GettingEditorControlValueEventArgs( this.TemplateControl, cell );
      if( this.GettingControlValue != null )
      {
        this.GettingControlValue( this, e );
        return e.CellValue;
      }
      object value = this.GetControlValue( cell );
      if( !( value is string ) || cell.ParentColumn.HoldsText ) return value;
      if( ( string )value == string.Empty ) return null;
      try { return Convert.ChangeType( value, cell.ParentColumn.DataType ); }
      catch( FormatException ) { return value; }
      catch( OverflowException ) { return value; }
    }

    internal virtual object GetControlValue( Cell cell )
    {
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

  // Lists the lookup table's rows; the picked row's value member becomes the cell's value.
  public class ComboBoxEditor : CellEditorManager
  {
    private readonly DataTable m_table;
    private readonly string m_valueMember;

    public ComboBoxEditor( DataSet dataSet, string dataMember, string valueMember, string imageMember, Xceed.Editors.ImagePosition imagePosition, System.Drawing.Size imageSize, string displayFormat )
      : this( dataSet, dataMember, valueMember, displayFormat )
    {
      foreach( System.Data.DataRow row in m_table.Rows )
        this.TemplateControl.ItemImages.Add( Viewers.CellViewerManager.ToImage( row[ imageMember ] ) );
      this.TemplateControl.ShowImages( imageSize );
    }

    public ComboBoxEditor( DataSet dataSet, string dataMember, string valueMember, string displayFormat )
    {
      m_table = dataSet.Tables[ dataMember ];
      m_valueMember = valueMember;
      base.TemplateControl = new Xceed.Editors.WinComboBox();
      this.TemplateControl.DisplayFormat = displayFormat;
      foreach( DataColumn column in m_table.Columns )
        this.TemplateControl.DropDownControl.Columns.Add( new Column( column.ColumnName, column.DataType ) );
      foreach( System.Data.DataRow row in m_table.Rows )
        this.TemplateControl.Items.Add( Viewers.ComboBoxViewer.Format( displayFormat, row ) );
    }

    internal override void SetControlValue( Cell cell )
    {
      this.TemplateControl.SelectedIndex = m_table.Rows.IndexOf( Viewers.ComboBoxViewer.Find( m_table, m_valueMember, cell.Value ) );
    }

    internal override object GetControlValue( Cell cell )
    {
      int index = this.TemplateControl.SelectedIndex;
      return index < 0 ? cell.Value : m_table.Rows[ index ][ m_valueMember ];
    }

    public new Xceed.Editors.WinComboBox TemplateControl { get { return ( Xceed.Editors.WinComboBox )base.TemplateControl; } }
  }
}
