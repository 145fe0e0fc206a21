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
  public enum ButtonBackgroundImageType { Full, SpinUp, SpinDown }
  public enum ButtonImageType { ComboBox, SpinUp, SpinDown }
  public enum EnhancedBorderStyle { None, Fixed3D, FixedSingle }
  public enum SearchMode { StartsWith, Contains }
  public enum NumericInputModes { Normal, Calculator }
  public enum FormulaBoxPositions { None, Top, Bottom }
  public enum ImagePosition { Near, Far, Above, Below }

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
    public WinButton() { }
    public WinButton( string text ) { this.Text = text; }
    /// <summary>
    /// This stub marks spin buttons with a plain "+" or "-" text and gives other button types no
    /// text, where the library draws the image that the ButtonType names.
    /// </summary>
    public WinButton( ButtonType buttonType ) { this.ButtonType = buttonType; this.Text = buttonType.Image == ButtonImageType.SpinUp ? "+" : buttonType.Image == ButtonImageType.SpinDown ? "-" : string.Empty; }
    /// <summary>
    /// Only stores the flag. It hides the read-only Control.CanSelect, which WinForms works out
    /// from the control's state, so code reading it through the base type still gets the WinForms
    /// value.
    /// </summary>
    public new bool CanSelect { get; set; }
    public ButtonType ButtonType { get; set; }
  }

  public class TextBoxArea : TextBox { }

  public class WinTextBoxArea : TextBoxArea
  {
    public bool HideCaret { get; set; }
    public bool SelectOnFocus { get; set; }
  }

  public class DropDownControl : Control, ISupportInitialize
  {
    // The columns of the list shown in the drop-down (one per field of a combo box's table).
    public Xceed.Grid.ColumnList Columns { get; } = new Xceed.Grid.ColumnList( null );
    /// <summary>
    /// Both do nothing in this stub, so nothing is held back between BeginInit and EndInit.
    /// </summary>
    public void BeginInit() { }
    public void EndInit() { }
  }

  // A drop-down list: the items are kept in a plain ComboBox shown in place of the text area;
  // items given an image show it before their text.
  public class WinComboBox : UserControl, ISupportInitialize
  {
    private readonly ComboBox m_list = new ComboBox();

    public WinComboBox()
    {
      m_list.DropDownStyle = ComboBoxStyle.DropDownList;
      m_list.Dock = DockStyle.Fill;
      m_list.SelectedIndexChanged += ( s, e ) => this.OnSelectedIndexChanged( e );
      m_list.DrawItem += this.DrawItem;
      this.Controls.Add( m_list );
      this.Size = new System.Drawing.Size( 214, 21 );
    }

    internal List<System.Drawing.Image> ItemImages { get; } = new List<System.Drawing.Image>();

    internal void ShowImages( System.Drawing.Size imageSize )
    {
      m_list.DrawMode = DrawMode.OwnerDrawFixed;
      m_list.ItemHeight = imageSize.Height;
    }

    private void DrawItem( object sender, DrawItemEventArgs e )
    {
      e.DrawBackground();
      if( e.Index < 0 ) return;
      int x = e.Bounds.X;
      if( e.Index < this.ItemImages.Count && this.ItemImages[ e.Index ] != null )
        e.Graphics.DrawImage( this.ItemImages[ e.Index ], x, e.Bounds.Y, e.Bounds.Height, e.Bounds.Height );
      x += e.Bounds.Height + 2;
      using( System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush( e.ForeColor ) )
        e.Graphics.DrawString( Convert.ToString( m_list.Items[ e.Index ] ), e.Font, brush, x, e.Bounds.Y + ( e.Bounds.Height - e.Font.Height ) / 2 );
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
    public SearchMode SearchMode { get; set; }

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

  public class WinCheckBox : CheckBox
  {
    public WinCheckBox() { }
    public WinCheckBox( string text ) { this.Text = text; }
  }

  public class WinPanel : Panel { }

  // A text box holding a number of DataType; text that does not parse gives NullValue.
  public class WinNumericTextBox : UserControl, ISupportInitialize
  {
    private object m_value;
    private bool m_settingText;

    public WinNumericTextBox() : this( false ) { }

    // The text area and the (hidden) drop-down are its first two child controls.
    public WinNumericTextBox( bool showDropDownButton )
    {
      this.Controls.Add( this.TextBoxArea );
      this.DropDownControl.Visible = false;
      this.Controls.Add( this.DropDownControl );
      this.AllowDropDown = showDropDownButton;
      this.TextBoxArea.Dock = DockStyle.Fill;
      this.TextBoxArea.TextChanged += ( s, e ) => this.OnTextBoxAreaTextChanged();
      this.Size = new System.Drawing.Size( 100, 20 );
    }

    public bool AllowDropDown { get; set; }
    /// <summary>
    /// Only stores the style: this stub draws no border from it. The base UserControl.BorderStyle
    /// is hidden rather than set, so it keeps its default.
    /// </summary>
    public new EnhancedBorderStyle BorderStyle { get; set; }
    public NumericInputModes InputMode { get; set; }
    public Type DataType { get; set; } = typeof( double );
    public object NullValue { get; set; }
    public WinTextBoxArea TextBoxArea { get; } = new WinTextBoxArea();
    public WinButton DropDownButton { get; set; }
    public DropDownControl DropDownControl { get; } = new DropDownControl();
    public event EventHandler ValueChanged;

    public object Value
    {
      get { return m_value ?? this.NullValue; }
      set
      {
        m_value = value;
        m_settingText = true;
        this.TextBoxArea.Text = m_value == null ? string.Empty : Convert.ToString( m_value );
        m_settingText = false;
        if( this.ValueChanged != null ) this.ValueChanged( this, EventArgs.Empty );
      }
    }

    private void OnTextBoxAreaTextChanged()
    {
      if( m_settingText ) return;
      object value;
      try { value = Convert.ChangeType( this.TextBoxArea.Text, this.DataType ); }
      catch( FormatException ) { value = null; }
      catch( OverflowException ) { value = null; }
      m_value = value;
      if( this.ValueChanged != null ) this.ValueChanged( this, EventArgs.Empty );
    }

    public void BeginInit() { }
    public void EndInit() { }
  }
}
