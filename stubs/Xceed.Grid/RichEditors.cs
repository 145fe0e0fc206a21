/*
 * STAND-IN for the maker's rich editor controls (Xceed.Editors WinTextBox, WinCalculator) and the
 * grid's cell editor/viewer managers (Xceed.Grid.Editors, Xceed.Grid.Viewers): plain WinForms
 * controls; a manager keeps its template control, reads and writes the cell value through the
 * control's named property (or its SettingControlValue/GettingControlValue handlers) and asks its
 * Query* handlers for sizes and bounds.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Editors
{
  // A text box with side buttons and an optional drop-down control.
  public class WinTextBox : UserControl
  {
    private bool m_droppedDown;
    private Form m_dropDown;

    public WinTextBox() : this( EnhancedBorderStyle.Fixed3D ) { }

    public WinTextBox( EnhancedBorderStyle borderStyle )
    {
      this.BorderStyle = borderStyle;
      this.TextBoxArea.Dock = DockStyle.Fill;
      this.Controls.Add( this.TextBoxArea );
      this.Size = new Size( 100, 20 );
    }

    /// <summary>
    /// BorderStyle is only stored here and the control is never drawn with it, unlike Xceed's
    /// WinTextBox, which paints its border in the chosen style.
    /// </summary>
    public new EnhancedBorderStyle BorderStyle { get; set; }
    public WinTextBoxArea TextBoxArea { get; } = new WinTextBoxArea();
    public ControlCollection SideButtons { get { return this.Controls; } }
    public WinButton DropDownButton { get; set; }
    public bool DropDownAllowFocus { get; set; }
    public Control DropDownControl { get; set; }
    public Size DropDownSize { get; set; }
    public event EventHandler DroppedDownChanged;

    public override string Text { get { return this.TextBoxArea.Text; } set { this.TextBoxArea.Text = value; } }

    // Shows the drop-down control in a borderless window under the text box.
    public bool DroppedDown
    {
      get { return m_droppedDown; }
      set
      {
        if( m_droppedDown == value ) return;
        m_droppedDown = value;
        if( value && this.DropDownControl != null )
        {
          m_dropDown = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual };
          m_dropDown.Size = this.DropDownSize.IsEmpty ? this.DropDownControl.Size : this.DropDownSize;
          m_dropDown.Location = this.IsHandleCreated ? this.PointToScreen( new Point( 0, this.Height ) ) : Point.Empty;
          this.DropDownControl.Dock = DockStyle.Fill;
          m_dropDown.Controls.Add( this.DropDownControl );
          m_dropDown.Show();
        }
        else if( m_dropDown != null )
        {
          m_dropDown.Controls.Remove( this.DropDownControl );
          m_dropDown.Dispose();
          m_dropDown = null;
        }
        if( this.DroppedDownChanged != null ) this.DroppedDownChanged( this, EventArgs.Empty );
      }
    }

    public void CloseDropDown() { this.DroppedDown = false; }
  }

  public class FormulaBox { public FormulaBoxPositions Position { get; set; } }

  // A calculator: digit, operator, equal and clear keys over a display.
  public class WinCalculator : UserControl
  {
    private readonly TextBox m_display = new TextBox { ReadOnly = true, Dock = DockStyle.Top, TextAlign = System.Windows.Forms.HorizontalAlignment.Right };
    private double m_accumulator;
    private char m_operator;
    private bool m_newEntry = true;

    // The keys share the control: four equal columns of five equal rows.
    public WinCalculator()
    {
      TableLayoutPanel keys = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 4, RowCount = 5 };
      for( int i = 0; i < keys.ColumnCount; i++ )
        keys.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 25 ) );
      for( int i = 0; i < keys.RowCount; i++ )
        keys.RowStyles.Add( new RowStyle( SizeType.Percent, 20 ) );
      foreach( string key in new[] { "7", "8", "9", "/", "4", "5", "6", "*", "1", "2", "3", "-", "0", ".", "=", "+", "C" } )
      {
        Button button = new Button { Text = key, Dock = DockStyle.Fill, Margin = new Padding( 1 ) };
        button.Click += ( s, e ) => this.Press( ( ( Button )s ).Text[ 0 ] );
        keys.Controls.Add( button );
      }
      this.Controls.Add( keys );
      this.Controls.Add( m_display );
      this.Size = new Size( 150, 150 );
      m_display.Text = "0";
    }

    public FormulaBox FormulaBox { get; } = new FormulaBox();

    public void SetValue( double value )
    {
      m_display.Text = value.ToString( CultureInfo.CurrentCulture );
      m_newEntry = true;
    }

    public object GetValue( Type type )
    {
      return Convert.ChangeType( double.Parse( m_display.Text, CultureInfo.CurrentCulture ), type );
    }

    // Applies one key: digits build the entry, an operator or '=' folds it into the result.
    public void Press( char key )
    {
      double entry = double.Parse( m_display.Text, CultureInfo.CurrentCulture );
      if( char.IsDigit( key ) || key == '.' )
      {
        string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
        string text = key == '.' ? separator : key.ToString();
        m_display.Text = m_newEntry ? ( key == '.' ? "0" + text : text ) : m_display.Text + text;
        m_newEntry = false;
        return;
      }
      if( key == 'C' )
      {
        m_accumulator = 0; m_operator = '\0'; this.SetValue( 0 );
        return;
      }
      switch( m_operator )
      {
        case '+': entry = m_accumulator + entry; break;
        case '-': entry = m_accumulator - entry; break;
        case '*': entry = m_accumulator * entry; break;
        case '/': entry = m_accumulator / entry; break;
      }
      m_accumulator = entry;
      m_operator = key == '=' ? '\0' : key;
      this.SetValue( entry );
    }

    public object Clone()
    {
      WinCalculator clone = new WinCalculator();
      clone.FormulaBox.Position = this.FormulaBox.Position;
      clone.m_display.Text = m_display.Text;
      return clone;
    }
  }
}

namespace Xceed.Grid
{
  public enum CellEditorDisplayConditions { None, FocusOrSelected, Always }

  public class Borders
  {
    public Borders( int left, int top, int right, int bottom ) { this.Left = left; this.Top = top; this.Right = right; this.Bottom = bottom; }
    public int Left { get; private set; }
    public int Top { get; private set; }
    public int Right { get; private set; }
    public int Bottom { get; private set; }
  }

  public class GridPaintEventArgs : EventArgs
  {
    public GridPaintEventArgs( Graphics graphics, Rectangle displayRectangle ) { this.Graphics = graphics; this.DisplayRectangle = displayRectangle; }
    public Graphics Graphics { get; private set; }
    public Rectangle DisplayRectangle { get; private set; }
  }

  // The selector at the left of a row; each row gets its own instance made from a template.
  public class RowSelector
  {
    private static readonly Borders DefaultBorders = new Borders( 0, 0, 1, 1 );

    public RowSelector() { }
    protected RowSelector( RowSelector template, Row parentRow ) { this.ParentRow = parentRow; }

    public Row ParentRow { get; private set; }
    public GridControl GridControl { get { return this.ParentRow == null ? null : this.ParentRow.GridControl; } }
    public virtual Borders Borders { get { return DefaultBorders; } }
    protected virtual Color DefaultBackColor { get { return SystemColors.Control; } }
    public virtual bool IsBackColorAmbient { get { return true; } }
    public Color BackColor { get { return this.DefaultBackColor; } }
    protected virtual RowSelector CreateInstance( Row parentRow ) { return new RowSelector( this, parentRow ); }
    protected virtual void PaintBackground( GridPaintEventArgs e )
    {
      using( SolidBrush brush = new SolidBrush( this.BackColor ) )
        e.Graphics.FillRectangle( brush, e.DisplayRectangle );
    }

    internal RowSelector InstanceFor( Row row ) { return this.CreateInstance( row ); }
    internal void Paint( GridPaintEventArgs e ) { this.PaintBackground( e ); }
  }
}

namespace Xceed.Grid.Editors
{
  public class CellEditorEventArgs : EventArgs
  {
    public CellEditorEventArgs( Control control, Cell cell ) { this.Control = control; this.Cell = cell; }
    public Control Control { get; private set; }
    public Cell Cell { get; private set; }
  }

  public class GettingEditorControlValueEventArgs : CellEditorEventArgs
  {
    public GettingEditorControlValueEventArgs( Control control, Cell cell ) : base( control, cell ) { }
    public object CellValue { get; set; }
    public bool Handled { get; set; }
  }

  public class QueryEditorFittedHeightEventArgs : EventArgs
  {
    public QueryEditorFittedHeightEventArgs( Cell cell, int fittedHeight ) { this.Cell = cell; this.FittedHeight = fittedHeight; }
    public Cell Cell { get; private set; }
    public int FittedHeight { get; set; }
  }

  public class QueryEditorBoundsEventArgs : CellEditorEventArgs
  {
    public QueryEditorBoundsEventArgs( Control control, Cell cell, Rectangle bounds ) : base( control, cell ) { this.Bounds = bounds; }
    public Rectangle Bounds { get; set; }
  }

  public delegate void CellEditorEventHandler( object sender, CellEditorEventArgs e );
  public delegate void GettingEditorControlValueEventHandler( object sender, GettingEditorControlValueEventArgs e );
  public delegate void QueryEditorFittedHeightEventHandler( object sender, QueryEditorFittedHeightEventArgs e );
  public delegate void QueryEditorBoundsEventHandler( object sender, QueryEditorBoundsEventArgs e );

  public class TextEditor : CellEditorManager
  {
    public TextEditor() : this( new Xceed.Editors.WinTextBox() ) { }
    /// <summary>
    /// The mask is only stored, and the template WinTextBox is made without one, so input is not
    /// limited to the mask. In Xceed's TextEditor, this constructor gives the edit control the
    /// mask.
    /// </summary>
    public TextEditor( string mask ) : this( new Xceed.Editors.WinTextBox() ) { this.Mask = mask; }
    public TextEditor( Xceed.Editors.WinTextBox templateControl ) : base( templateControl, "Text", true, true ) { }
    public string Mask { get; private set; }
    public new Xceed.Editors.WinTextBox TemplateControl { get { return ( Xceed.Editors.WinTextBox )base.TemplateControl; } }
  }

  public class NumericEditor : CellEditorManager
  {
    public NumericEditor() : this( false ) { }
    public NumericEditor( bool showDropDownButton ) : this( new Xceed.Editors.WinNumericTextBox( showDropDownButton ) ) { }
    public NumericEditor( Xceed.Editors.WinNumericTextBox templateControl ) : base( templateControl, "Value", true, true ) { }
    public new Xceed.Editors.WinNumericTextBox TemplateControl { get { return ( Xceed.Editors.WinNumericTextBox )base.TemplateControl; } }
  }

  public class DateEditor : CellEditorManager
  {
    public DateEditor() : base( new DateTimePicker(), "Value", true, true ) { }
  }

  public class CheckBoxEditor : CellEditorManager
  {
    public CheckBoxEditor() : base( new Xceed.Editors.WinCheckBox(), "Checked", true, true ) { }
  }
}

namespace Xceed.Grid.Viewers
{
  public class CellViewerEventArgs : EventArgs
  {
    public CellViewerEventArgs( Control control, Cell cell ) { this.Control = control; this.Cell = cell; }
    public Control Control { get; private set; }
    public Cell Cell { get; private set; }
  }

  public class QueryViewerFittedHeightEventArgs : EventArgs
  {
    public QueryViewerFittedHeightEventArgs( Cell cell, int fittedHeight ) { this.Cell = cell; this.FittedHeight = fittedHeight; }
    public Cell Cell { get; private set; }
    public int FittedHeight { get; set; }
  }

  public class QueryViewerFittedWidthEventArgs : EventArgs
  {
    public QueryViewerFittedWidthEventArgs( Cell cell, int fittedWidth ) { this.Cell = cell; this.FittedWidth = fittedWidth; }
    public Cell Cell { get; private set; }
    public int FittedWidth { get; set; }
  }

  public class QueryViewerControlBoundsEventArgs : CellViewerEventArgs
  {
    public QueryViewerControlBoundsEventArgs( Control control, Cell cell, Rectangle bounds ) : base( control, cell ) { this.Bounds = bounds; }
    public Rectangle Bounds { get; set; }
  }

  public delegate void CellViewerEventHandler( object sender, CellViewerEventArgs e );
  public delegate void QueryViewerFittedHeightEventHandler( object sender, QueryViewerFittedHeightEventArgs e );
  public delegate void QueryViewerFittedWidthEventHandler( object sender, QueryViewerFittedWidthEventArgs e );
  public delegate void QueryViewerControlBoundsEventHandler( object sender, QueryViewerControlBoundsEventArgs e );

  // Shows the value through a mask of '#' digit places.
  public class TextViewer : CellViewerManager
  {
    public TextViewer() { }
    public TextViewer( string mask ) { this.Mask = mask; }
    public TextViewer( Xceed.Editors.WinTextBox templateControl ) : base( templateControl, "Text" ) { }
    public string Mask { get; private set; }

    internal override string GetText( object value )
    {
      if( string.IsNullOrEmpty( this.Mask ) ) return null;
      string digits = Convert.ToString( value );
      System.Text.StringBuilder text = new System.Text.StringBuilder();
      int next = 0;
      foreach( char place in this.Mask )
      {
        if( place != '#' ) { text.Append( place ); continue; }
        if( next == digits.Length ) break;
        text.Append( digits[ next++ ] );
      }
      return text.ToString();
    }
  }

  public class NumericViewer : CellViewerManager
  {
    public NumericViewer() { }
    public NumericViewer( Xceed.Editors.WinNumericTextBox templateControl ) : base( templateControl, "Value" ) { }
  }

  public class DateViewer : CellViewerManager
  {
    internal override string GetText( object value ) { return value is DateTime ? ( ( DateTime )value ).ToShortDateString() : null; }
  }

  public class CheckBoxViewer : CellViewerManager
  {
    internal override string GetText( object value ) { return value is bool ? ( ( bool )value ? "[x]" : "[ ]" ) : null; }
  }

  public class ImageViewer : CellViewerManager
  {
    public ImageViewer( Size imageSize ) { this.ImageSize = imageSize; }
    internal override string GetText( object value ) { return string.Empty; }
  }
}
