/*
 * STAND-IN for the maker's editor controls (Xceed.Editors, Xceed.UI): plain WinForms controls
 * with only the members the grid samples call, keeping the state they set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Xceed.UI
{
  public class Margins
  {
    public Margins( int all ) { this.All = all; }
    public int All { get; private set; }
  }
}

namespace Xceed.Editors
{
  public enum ColumnSortDirection { None, Ascending, Descending }
  public enum ButtonBackgroundImageType { Full }
  public enum ButtonImageType { ComboBox }
  public enum ImagePosition { Near, Far }

  public class ButtonType
  {
    public ButtonType( ButtonBackgroundImageType background, ButtonImageType image ) { this.Background = background; this.Image = image; }
    public ButtonBackgroundImageType Background { get; private set; }
    public ButtonImageType Image { get; private set; }
  }

  public class ColumnInfo
  {
    public ColumnInfo( string name, Type dataType, int width, int index, ColumnSortDirection sort, bool visible )
    {
      this.Name = name; this.DataType = dataType; this.Width = width; this.Visible = visible;
    }
    public string Name { get; private set; }
    public Type DataType { get; private set; }
    public int Width { get; set; }
    public bool Visible { get; set; }
  }

  public class ColumnInfoCollection : List<ColumnInfo> { }

  public class ComboBoxItem
  {
    public ComboBoxItem( object[] values ) { this.Values = values; }
    public object[] Values { get; private set; }
    public override string ToString() { return this.Values.Length > 0 ? Convert.ToString( this.Values[ 0 ] ) : string.Empty; }
  }

  public class WinButton : Button
  {
    public new bool CanSelect { get; set; }
    public ButtonType ButtonType { get; set; }
  }

  public class WinTextBoxArea : TextBox
  {
    public bool HideCaret { get; set; }
    public bool SelectOnFocus { get; set; }
  }

  public class DropDownControl : Control, ISupportInitialize
  {
    public void BeginInit() { }
    public void EndInit() { }
  }

  // A drop-down list: the items are kept in a plain ComboBox shown in place of the text area.
  public class WinComboBox : UserControl, ISupportInitialize
  {
    private readonly ComboBox m_list = new ComboBox();

    public WinComboBox()
    {
      m_list.DropDownStyle = ComboBoxStyle.DropDownList;
      m_list.Dock = DockStyle.Fill;
      m_list.SelectedIndexChanged += ( s, e ) => this.OnSelectedIndexChanged( e );
      this.Controls.Add( m_list );
      this.Size = new System.Drawing.Size( 214, 21 );
    }

    public bool AllowFreeText { get; set; }
    public ColumnInfoCollection Columns { get; } = new ColumnInfoCollection();
    public WinTextBoxArea TextBoxArea { get; } = new WinTextBoxArea();
    public WinButton DropDownButton { get; set; }
    public DropDownControl DropDownControl { get; } = new DropDownControl();
    public ComboBox.ObjectCollection Items { get { return m_list.Items; } }
    public object DataSource { get { return m_list.DataSource; } set { m_list.DataSource = value; } }
    public string DisplayFormat { get; set; }
    public System.Drawing.Size DropDownSize { get; set; }

    public int SelectedIndex
    {
      get { return m_list.SelectedIndex; }
      set { m_list.SelectedIndex = value; }
    }

    public event EventHandler SelectedIndexChanged;

    protected virtual void OnSelectedIndexChanged( EventArgs e )
    {
      if( this.SelectedIndexChanged != null )
        this.SelectedIndexChanged( this, e );
    }

    public void BeginInit() { }
    public void EndInit() { }
  }
}
