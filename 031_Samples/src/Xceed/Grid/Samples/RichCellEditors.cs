/*
 * Builds a demo user control holding a two-column grid, with one sample per row: the read-only
 * "Description" cell names the sample, and the "Editors" cell carries its own editor and viewer
 * pair. The samples range from text, numeric, combo and date editors to hosted track bars,
 * progress bars, a calculator and a nested grid. The constructor loads or receives a DataSet and
 * lays out the child controls. The Load event then styles the grid, adds the columns and calls the
 * Create* methods in sequence, inserting a spacer row between groups by briefly swapping the data
 * row template. Hosted controls are sized and fed by handlers on their editor and viewer managers,
 * which report fitted sizes, clamp bounds and move values; handlers that are attached to a live
 * control on activation are detached again on deactivation. Several handlers find related controls
 * through Parent, Tag or fixed child indexes, so the layouts built in the Create* methods must
 * stay in step with them.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Xceed.Grid.Editors;
using Xceed.Editors;
using Xceed.Grid.Viewers;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// User control whose only data-bearing child is gridControl1; the options strip above it is laid
  /// out but holds nothing in the shown code.
  /// </summary>
  public class RichCellEditors : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Strip docked to the top, only 8 pixels high as laid out.
    /// </summary>
    private Xceed.Grid.Samples.XceedOptionsContainer optionsContainer;
    /// <summary>
    /// Fill-docked host for the grid; the grid is its only child.
    /// </summary>
    private Xceed.Grid.Samples.XceedGridContainer gridContainer;
    /// <summary>
    /// The grid every Create* method adds rows to.
    /// </summary>
    private GridControl gridControl1;
    /// <summary>
    /// Header row that shows the column titles; sorting and reordering are turned off on it in
    /// InitializeGrid.
    /// </summary>
    private ColumnManagerRow columnManagerRow1;
    /// <summary>
    /// Template the grid copies for each new data row. InsertDataRowSpacer temporarily replaces it
    /// and then puts it back.
    /// </summary>
    private DataRow dataRowTemplate1;

    /// <summary>
    /// Container released in Dispose when it is not null.
    /// </summary>
    private System.ComponentModel.Container components;
    /// <summary>
    /// Source of the Employees table that the combo boxes and the image row read. It is filled
    /// either by the parameterless constructor or by the caller.
    /// </summary>
    private DataSet m_northWindDataSet;

    /// <summary>
    /// Loads the sample DataSet before building any controls, so the control never exists without
    /// its data source.
    /// </summary>
    public RichCellEditors()
    {
      try
      {
        // If loading throws, the message is shown first and the exception is then rethrown
        // unchanged, so the caller still sees the failure.
        m_northWindDataSet = SampleData.DataProvider.GetNorthwindDataSet();
      }
      catch
      {
        MessageBox.Show( "An error occured loading the demo." +
          "Try downloading the demo package again or contact Fabrikam's Technical Support." );
        throw;
      }

      // Runs only after the data loaded, because the throw above skips it.
      InitializeComponent();
    }

    /// <summary>
    /// Uses the caller's DataSet without loading or checking it. A null set, or one without an
    /// Employees table with EmployeeID, LastName, FirstName and Photo columns and at least four
    /// rows, fails later, when the Load event builds the rows.
    /// </summary>
    public RichCellEditors( DataSet northWindDataSet )
    {
      m_northWindDataSet = northWindDataSet;
      InitializeComponent();
    }

    /// <summary>
    /// Releases the components container only on an explicit dispose, then lets the base class
    /// dispose the child controls.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( components != null )
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Designer-style layout. SuspendLayout and BeginInit are paired with ResumeLayout and EndInit
    /// at the end, so the docking and grid settings are applied together. gridContainer is added to
    /// Controls before optionsContainer, so under WinForms docking order the top strip takes its 8
    /// pixels first and the grid fills what is left.
    /// </summary>
    private void InitializeComponent()
    {
      this.optionsContainer = new Xceed.Grid.Samples.XceedOptionsContainer();
      this.gridContainer = new Xceed.Grid.Samples.XceedGridContainer();
      this.gridControl1 = new Xceed.Grid.GridControl();
      this.dataRowTemplate1 = new Xceed.Grid.DataRow();
      this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
      this.gridContainer.SuspendLayout();
      ( ( System.ComponentModel.ISupportInitialize )( this.gridControl1 ) ).BeginInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.dataRowTemplate1 ) ).BeginInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.columnManagerRow1 ) ).BeginInit();
      this.SuspendLayout();
      // 
      // optionsContainer
      // 
      this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
      this.optionsContainer.Location = new System.Drawing.Point( 0, 0 );
      this.optionsContainer.Name = "optionsContainer";
      this.optionsContainer.Size = new System.Drawing.Size( 640, 8 );
      this.optionsContainer.TabIndex = 1;
      // 
      // gridContainer
      // 
      this.gridContainer.Controls.Add( this.gridControl1 );
      this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridContainer.Location = new System.Drawing.Point( 0, 8 );
      this.gridContainer.Name = "gridContainer";
      this.gridContainer.Size = new System.Drawing.Size( 640, 472 );
      this.gridContainer.TabIndex = 0;
      // 
      // gridControl1
      // 
      this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
      this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridControl1.FixedHeaderRows.Add( this.columnManagerRow1 );
      this.gridControl1.Location = new System.Drawing.Point( 2, 2 );
      this.gridControl1.Name = "gridControl1";
      this.gridControl1.Size = new System.Drawing.Size( 636, 468 );
      this.gridControl1.TabIndex = 0;
      // 
      // RichCellEditors
      // 
      this.Controls.Add( this.gridContainer );
      this.Controls.Add( this.optionsContainer );
      this.Name = "RichCellEditors";
      this.Size = new System.Drawing.Size( 640, 480 );
      this.Load += new System.EventHandler( this.RichCellEditors_Load );
      this.gridContainer.ResumeLayout( false );
      ( ( System.ComponentModel.ISupportInitialize )( this.gridControl1 ) ).EndInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.dataRowTemplate1 ) ).EndInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.columnManagerRow1 ) ).EndInit();
      this.ResumeLayout( false );

    }

    #region Control Initialization

    /// <summary>
    /// Rows are built on Load rather than in the constructor, so both constructors share one path
    /// and the grid already has its parent when rows are measured.
    /// </summary>
    private void RichCellEditors_Load( object sender, System.EventArgs e )
    {
      // The grid is built only here. Raising Load a second time would call it again.
      InitializeGrid();
    }

    /// <summary>
    /// Configures the grid inside BeginInit/EndInit, then adds all sample rows, and finally sizes
    /// the columns once content exists.
    /// </summary>
    private void InitializeGrid()
    {
      //Initializes the grid style (colors, fonts etc.)
      gridControl1.BeginInit();
      // Shared styling is applied first, so the settings below can override it.
      XceedGridContainer.SetGridStyle( gridControl1 );

      // Enable SingleClickEdit.
      gridControl1.SingleClickEdit = true;

      // Hide the column splitter in the fixed area, since only one column is
      // fixed in the grid, there is no need for a splitter.
      gridControl1.FixedColumnSplitter.Visible = false;

      // Make sure the rows cannot be selected.
      gridControl1.DataRowTemplate.CanBeSelected = false;
      ( ( CellRow )gridControl1.DataRowTemplate ).FitHeightToEditors = true;

      // Create the Colunms needed in the grid.
      Column firstColumn = new Column( "Description", typeof( string ) );
      // Typed string and made read-only below, so only the second cell in each row can be edited.
      gridControl1.Columns.Add( firstColumn );
      // Typed object because each row stores a different value type: string, double, int,
      // DateTime, bool, image data or an array.
      Column secondColumn = new Column( "Editors", typeof( object ) );
      // Cells are looked up by these names ("Editors", "Description") in every Create* method.
      gridControl1.Columns.Add( secondColumn );

      // Make the first column non-editable.
      firstColumn.ReadOnly = true;

      // Turn off sorting and column reordering.
      this.columnManagerRow1.AllowSort = false;
      // Fixing the column order and the row order keeps the grouped samples and their spacer rows
      // in place.
      this.columnManagerRow1.AllowColumnReorder = false;

      // Ends initialization before any rows are added. CreateGridData depends on the columns
      // existing, because it indexes cells by column name.
      gridControl1.EndInit();

      // Must run before the widths below, because GetFittedWidth measures the cells' viewers.
      CreateGridData();

      // Fixed width for the description text.
      firstColumn.Width = 400;
      // Fitted width runs through the viewer managers' QueryFittedWidth handlers, such as the 150
      // cap on the memo viewer and the 100 minimum on the option picker.
      secondColumn.Width = secondColumn.GetFittedWidth();
    }

    /// <summary>
    /// Adds the seven sample groups in display order, with a spacer row after each group except the
    /// last, which makes six spacers.
    /// </summary>
    private void CreateGridData()
    {
      CreateTextBoxes();
      InsertDataRowSpacer();

      CreateNumericEditors();
      InsertDataRowSpacer();

      CreateComboBoxes();
      InsertDataRowSpacer();

      CreateMiscControls();
      InsertDataRowSpacer();

      CreateCompositeControls();
      InsertDataRowSpacer();

      CreateCustomControls();
      InsertDataRowSpacer();

      CreateBigEditors();
    }

    /// <summary>
    /// Adds four combo box rows bound to Employees. Each row gets its own editor and viewer
    /// instance, because the rows differ in search mode, display format, image and dropdown size.
    /// </summary>
    private void CreateComboBoxes()
    {
      //Create the first Combobox
      DataRow row = gridControl1.DataRows.AddNew();

      // Arguments are the DataSet, the table, the value column and a display format. The cell
      // stores the EmployeeID while the text shows the %LastName% field.
      ComboBoxEditor comboboxEditor =
        new ComboBoxEditor(
          m_northWindDataSet,
          "Employees",
          "EmployeeID",
          "%LastName%" );

      // Styles the template control, that is, the control the editor manager uses when editing.
      XceedGridContainer.SetWinComboBoxStyle( comboboxEditor.TemplateControl );
      // Dropdown sized to 150×150 pixels for a single field.
      comboboxEditor.TemplateControl.DropDownSize = new Size( 150, 150 );
      // Editor and viewer are set per cell rather than per column, because every row of "Editors"
      // needs a different pair.
      row.Cells[ "Editors" ].CellEditorManager = comboboxEditor;

      // The viewer uses the same table, key and format as the editor, so the closed cell shows the
      // same text the dropdown selected.
      row.Cells[ "Editors" ].CellViewerManager =
        new ComboBoxViewer(
        m_northWindDataSet,
        "Employees",
        "EmployeeID",
        "%LastName%" );

      // 4 is an EmployeeID key, not a row index. The displayed name is whatever employee row
      // carries that key.
      row.Cells[ "Editors" ].Value = 4;
      row.Cells[ "Description" ].Value = "Simple Combobox";
      // Commits the new row. Every row added in this file is ended the same way before the next
      // AddNew.
      row.EndEdit();

      //Create the second Combobox
      row = gridControl1.DataRows.AddNew();

      comboboxEditor =
        new ComboBoxEditor(
        m_northWindDataSet,
        "Employees",
        "EmployeeID",
        "%LastName%" );

      XceedGridContainer.SetWinComboBoxStyle( comboboxEditor.TemplateControl );
      comboboxEditor.TemplateControl.DropDownSize = new Size( 150, 150 );
      // Contains matching is the only difference from the first combo box.
      comboboxEditor.TemplateControl.SearchMode = SearchMode.Contains;
      row.Cells[ "Editors" ].CellEditorManager = comboboxEditor;

      row.Cells[ "Editors" ].CellViewerManager =
        new ComboBoxViewer(
        m_northWindDataSet,
        "Employees",
        "EmployeeID",
        "%LastName%" );

      row.Cells[ "Editors" ].Value = 4;
      row.Cells[ "Description" ].Value = "Auto-completing Combobox";
      row.EndEdit();

      //Create the third Comboobox
      row = gridControl1.DataRows.AddNew();

      // Two fields in the format string, so both last and first names are shown.
      comboboxEditor =
        new ComboBoxEditor(
        m_northWindDataSet,
        "Employees",
        "EmployeeID",
        "%LastName%, %FirstName%" );

      XceedGridContainer.SetWinComboBoxStyle( comboboxEditor.TemplateControl );
      // Wider 250-pixel dropdown to fit the two fields.
      comboboxEditor.TemplateControl.DropDownSize = new Size( 250, 150 );
      row.Cells[ "Editors" ].CellEditorManager = comboboxEditor;

      row.Cells[ "Editors" ].CellViewerManager =
        new ComboBoxViewer(
        m_northWindDataSet,
        "Employees",
        "EmployeeID",
        "%LastName%, %FirstName%" );

      row.Cells[ "Editors" ].Value = 4;
      row.Cells[ "Description" ].Value = "Multicolumn Combobox";
      row.EndEdit();

      //Create the fourth combobox
      row = gridControl1.DataRows.AddNew();

      // Adds the Photo column as a 24×24 image shown above the text in the editor's display.
      comboboxEditor =
        new ComboBoxEditor(
        m_northWindDataSet,
        "Employees",
        "EmployeeID",
        "Photo",
        ImagePosition.Above,
        new Size( 24, 24 ),
        "%LastName%, %FirstName%" );

      XceedGridContainer.SetWinComboBoxStyle( comboboxEditor.TemplateControl );
      // The dropdown photos are enlarged to 96×96 first, so the GetFittedWidth call on the next
      // line measures the larger image. Reversing the two steps would fit the column to the old
      // size.
      comboboxEditor.TemplateControl.DropDownControl.Columns[ "Photo" ].CellViewerManager.ImageSize = new Size( 96, 96 );
      comboboxEditor.TemplateControl.DropDownControl.Columns[ "Photo" ].Width =
        comboboxEditor.TemplateControl.DropDownControl.Columns[ "Photo" ].GetFittedWidth();
      // Name columns are fitted as well, so the dropdown columns match their content.
      comboboxEditor.TemplateControl.DropDownControl.Columns[ "FirstName" ].Width =
        comboboxEditor.TemplateControl.DropDownControl.Columns[ "FirstName" ].GetFittedWidth();
      comboboxEditor.TemplateControl.DropDownControl.Columns[ "LastName" ].Width =
        comboboxEditor.TemplateControl.DropDownControl.Columns[ "LastName" ].GetFittedWidth();
      // Sizes the dropdown grid directly (250×300), not through DropDownSize as in the other rows.
      comboboxEditor.TemplateControl.DropDownControl.Size = new Size( 250, 300 );
      row.Cells[ "Editors" ].CellEditorManager = comboboxEditor;

      // The viewer places the 24×24 image at the left of the cell, while the editor used Above.
      row.Cells[ "Editors" ].CellViewerManager =
        new ComboBoxViewer(
        m_northWindDataSet,
        "Employees",
        "EmployeeID",
        "Photo",
        ImageArea.Left,
        new Size( 24, 24 ),
        "%LastName%, %FirstName%" );

      row.Cells[ "Editors" ].Value = 4;
      row.Cells[ "Description" ].Value = "Complex Combobox";
      row.EndEdit();
    }

    /// <summary>
    /// Adds a plain text row and a masked text row.
    /// </summary>
    private void CreateTextBoxes()
    {
      //The simple textbox
      DataRow row = gridControl1.DataRows.AddNew();

      row.Cells[ "Editors" ].CellEditorManager = new TextEditor();
      row.Cells[ "Editors" ].CellViewerManager = new TextViewer();

      row.Cells[ "Editors" ].Value = "Fabrikam Studio";
      row.Cells[ "Description" ].Value = "Simple Textbox";
      row.EndEdit();

      //The masked textbox
      row = gridControl1.DataRows.AddNew();
      // The mask has 1+3+3+4 = 11 digit slots, which matches the 11-digit value set below. Editor
      // and viewer share the mask, so the cell displays as it edits.
      row.Cells[ "Editors" ].CellEditorManager = new TextEditor( "#-###-###-####" );
      row.Cells[ "Editors" ].CellViewerManager = new TextViewer( "#-###-###-####" );

      row.Cells[ "Editors" ].Value = "15555550100";
      row.Cells[ "Description" ].Value = "Masked Textbox";
      row.EndEdit();
    }

    private void CreateNumericEditors()
    {
      //The simple numeric textbox
      DataRow row = gridControl1.DataRows.AddNew();

      // "c" is the .NET currency format, so 24.23 shows as a currency amount in the current
      // culture.
      row.Cells[ "Editors" ].FormatSpecifier = "c";
      row.Cells[ "Editors" ].CellEditorManager = new NumericEditor();
      row.Cells[ "Editors" ].CellViewerManager = new NumericViewer();

      row.Cells[ "Editors" ].Value = 24.23;
      row.Cells[ "Description" ].Value = "Simple NumericBox";
      row.EndEdit();

      //The calculator NumericBox
      row = gridControl1.DataRows.AddNew();

      // Same viewer as the simple row, but no format specifier and a constructor flag of true.
      row.Cells[ "Editors" ].CellEditorManager = new NumericEditor( true );
      row.Cells[ "Editors" ].CellViewerManager = new NumericViewer();

      // The d suffix stores a double rather than an int, the same as the other numeric rows here.
      row.Cells[ "Editors" ].Value = 192d;
      row.Cells[ "Description" ].Value = "Calculator NumericBox";
      row.EndEdit();

      //The inline calculator NumericBox
      row = gridControl1.DataRows.AddNew();
      // Built with false, then switched to calculator input on its template control, so the inline
      // behaviour comes from InputMode rather than from the constructor flag.
      NumericEditor inlineCalculatorNumericTextBox = new NumericEditor( false );
      inlineCalculatorNumericTextBox.TemplateControl.InputMode = NumericInputModes.Calculator;

      row.Cells[ "Editors" ].CellEditorManager = inlineCalculatorNumericTextBox;
      row.Cells[ "Editors" ].CellViewerManager = new NumericViewer();

      row.Cells[ "Editors" ].Value = 6d;
      row.Cells[ "Description" ].Value = "InLine Calculator NumericBox";
      row.EndEdit();
    }

    /// <summary>
    /// Adds the date, check box and image rows.
    /// </summary>
    private void CreateMiscControls()
    {
      //The date picker
      DataRow row = gridControl1.DataRows.AddNew();
      DateEditor datePicker = new DateEditor();

      row.Cells[ "Editors" ].CellEditorManager = datePicker;
      row.Cells[ "Editors" ].CellViewerManager = new DateViewer();
      // Initialised to the time the row was built.
      row.Cells[ "Editors" ].Value = System.DateTime.Now;
      row.Cells[ "Description" ].Value = "Date Picker";
      row.EndEdit();

      //The check box control
      row = gridControl1.DataRows.AddNew();
      // Centering the check box in both directions keeps it centered when FitHeightToEditors makes
      // the row taller.
      row.Cells[ "Editors" ].HorizontalAlignment = HorizontalAlignment.Center;
      row.Cells[ "Editors" ].VerticalAlignment = VerticalAlignment.Center;
      row.Cells[ "Editors" ].CellEditorManager = new CheckBoxEditor();
      row.Cells[ "Editors" ].CellViewerManager = new CheckBoxViewer();

      row.Cells[ "Editors" ].Value = true;
      row.Cells[ "Description" ].Value = "CheckBox";
      row.EndEdit();

      //The image cell.
      row = gridControl1.DataRows.AddNew();
      // Viewer only, with no editor manager, drawing the image at 100×100 pixels.
      row.Cells[ "Editors" ].CellViewerManager = new ImageViewer( new Size( 100, 100 ) );

      row.Cells[ "Editors" ].HorizontalAlignment = HorizontalAlignment.Center;
      row.Cells[ "Editors" ].VerticalAlignment = VerticalAlignment.Center;

      // Reads the Photo of the fourth Employees row (index 3), so the table needs at least four
      // rows.
      row.Cells[ "Editors" ].Value = m_northWindDataSet.Tables[ "Employees" ].Rows[ 3 ][ "Photo" ];
      row.Cells[ "Description" ].Value = "Image";
      // Set after the value so the cell cannot be edited.
      row.Cells[ "Editors" ].ReadOnly = true;
      row.EndEdit();
    }

    /// <summary>
    /// Builds a memo box and a numeric up-down from composed controls. Each one's behaviour comes
    /// from handlers wired to its managers.
    /// </summary>
    private void CreateCompositeControls()
    {
      //The memo dropdown.
      DataRow row = gridControl1.DataRows.AddNew();

      // Borderless, so the template blends into the cell.
      WinTextBox memoTextBox = new WinTextBox( EnhancedBorderStyle.None );
      WinButton memoDropDownButton = new WinButton( "..." );
      memoTextBox.SideButtons.Add( memoDropDownButton );
      // The side button added above also serves as the dropdown button, so clicking "..." opens
      // the larger text box.
      memoTextBox.DropDownButton = memoDropDownButton;
      // Lets focus move into the dropdown text box. MemoTextBox_DroppedDownChanged depends on this
      // when it calls Focus.
      memoTextBox.DropDownAllowFocus = true;

      memoTextBox.TextBoxArea.WordWrap = true;
      memoTextBox.TextBoxArea.Multiline = true;
      memoTextBox.TextBoxArea.AcceptsReturn = true;

      // The larger box shown in the dropdown. It wraps and takes multiple lines but does not
      // accept Return.
      WinTextBox dropDownMemoTextBox = new WinTextBox();
      dropDownMemoTextBox.TextBoxArea.WordWrap = true;
      dropDownMemoTextBox.TextBoxArea.Multiline = true;

      // MemoTextBox_DroppedDownChanged casts DropDownControl back to WinTextBox, so it must stay a
      // WinTextBox.
      memoTextBox.DropDownControl = dropDownMemoTextBox;

      memoTextBox.DropDownSize = new Size( 300, 150 );

      // Editor and viewer are built from the same configured template.
      TextEditor memoEditorManager = new TextEditor( memoTextBox );
      TextViewer memoViewerManager = new TextViewer( memoTextBox );

      // The activation handler attaches the text-copy handler and the deactivation handler removes
      // it, so the two must stay paired.
      memoEditorManager.ActivatingControl += new Xceed.Grid.Editors.CellEditorEventHandler( MemoEditorManager_ActivatingControl );
      memoEditorManager.DeactivatingControl += new Xceed.Grid.Editors.CellEditorEventHandler( MemoEditorManager_DeactivatingControl );
      // Reports a fixed fitted height of 20 for both editor and viewer.
      memoEditorManager.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( MemoEditorManager_QueryFittedHeight );

      memoViewerManager.QueryFittedHeight += new QueryViewerFittedHeightEventHandler( MemoViewerManager_QueryFittedHeight );
      // Caps the fitted width at 150 so the long memo text does not widen the column.
      memoViewerManager.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( MemoViewerManager_QueryFittedWidth );

      row.Cells[ "Editors" ].CellEditorManager = memoEditorManager;
      row.Cells[ "Editors" ].CellViewerManager = memoViewerManager;
      // Contains a line break, so the cell holds multi-line text from the start.
      row.Cells[ "Editors" ].Value = "Multi-line textbox.  " + Environment.NewLine
        + "Press Ctrl-Enter to add a carriage return.";
      row.Cells[ "Description" ].Value = "Memo";
      row.EndEdit();

      //The up-down numeric input control.
      row = gridControl1.DataRows.AddNew();

      // Numeric box without a border; its spin buttons are added as a child panel below.
      WinNumericTextBox numericTextBox = new WinNumericTextBox( false );
      numericTextBox.BorderStyle = EnhancedBorderStyle.None;

      // Each spin button starts 9 pixels high. QueryEditorBounds and QueryControlBounds reset the
      // heights from the row height.
      WinButton numericUp = new WinButton( new ButtonType( ButtonBackgroundImageType.SpinUp, ButtonImageType.SpinUp ) );
      numericUp.Size = new Size( 16, 9 );
      numericUp.Dock = DockStyle.Top;

      WinButton numericDown = new WinButton( new ButtonType( ButtonBackgroundImageType.SpinDown, ButtonImageType.SpinDown ) );
      numericDown.Size = new Size( 16, 9 );
      numericDown.Dock = DockStyle.Bottom;

      // Panel order matters: up is child 0 and down is child 1, which the spin handlers rely on.
      WinPanel numericPanel = new WinPanel();
      numericPanel.Controls.Add( numericUp );
      numericPanel.Controls.Add( numericDown );
      numericPanel.Width = 16;
      // The panel is 16 pixels wide and docked right, so the buttons sit at the right edge of the
      // text.
      numericPanel.Dock = DockStyle.Right;

      // The handlers read this panel back as Controls[2] of the numeric text box and cast it to
      // WinPanel. That cast fails if the number of earlier children changes.
      numericTextBox.Controls.Add( numericPanel );

      NumericEditor numericUpDownEditorManager = new NumericEditor( numericTextBox );
      NumericViewer numericUpDownViewerManager = new NumericViewer( numericTextBox );

      // Click handlers are attached on activation and removed on deactivation, so repeated
      // activations do not stack them.
      numericUpDownEditorManager.ActivatingControl += new Xceed.Grid.Editors.CellEditorEventHandler( NumericUpDownEditorManager_ActivatingControl );
      numericUpDownEditorManager.DeactivatingControl += new Xceed.Grid.Editors.CellEditorEventHandler( NumericUpDownEditorManager_DeactivatingControl );
      numericUpDownEditorManager.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( NumericUpDownEditorManager_QueryFittedHeight );
      numericUpDownEditorManager.QueryEditorBounds += new QueryEditorBoundsEventHandler( NumericUpDownEditorManager_QueryEditorBounds );

      // The viewer needs the same button resizing so the idle cell draws matching spin buttons.
      numericUpDownViewerManager.QueryControlBounds += new QueryViewerControlBoundsEventHandler( NumericUpDownViewerManager_QueryControlBounds );

      row.Cells[ "Editors" ].CellEditorManager = numericUpDownEditorManager;
      row.Cells[ "Editors" ].CellViewerManager = numericUpDownViewerManager;
      // Stored as an int because NumericUp_Click and NumericDown_Click unbox the value as int.
      row.Cells[ "Editors" ].Value = 23;
      row.Cells[ "Description" ].Value = "Numeric Up-Down";
      row.EndEdit();
    }

    /// <summary>
    /// Builds an option picker for weekdays, plus a track bar and a progress bar hosted as plain
    /// WinForms controls.
    /// </summary>
    private void CreateCustomControls()
    {
      //The option picker
      DataRow row = gridControl1.DataRows.AddNew();

      // Text box made read-only and caret-free below, so its text changes only through the check
      // boxes in the dropdown.
      WinTextBox optionPicker = new WinTextBox( EnhancedBorderStyle.None );
      WinButton optionPickerDropDownButton = new WinButton( new ButtonType(
        ButtonBackgroundImageType.SpinDown,
        ButtonImageType.SpinDown ) );
      // The dropdown button is kept out of the tab order.
      optionPickerDropDownButton.TabStop = false;
      optionPicker.SideButtons.Add( optionPickerDropDownButton );
      optionPicker.DropDownButton = optionPickerDropDownButton;
      optionPicker.TextBoxArea.Multiline = true;
      optionPicker.TextBoxArea.ReadOnly = true;
      optionPicker.TextBoxArea.HideCaret = true;
      // Lets focus enter the dropdown panel; optionPicker_DroppedDownChanged then moves it to the
      // first control.
      optionPicker.DropDownAllowFocus = true;

      WinPanel dropDownOptionPickerPanel = new WinPanel();
      dropDownOptionPickerPanel.DockPadding.All = 5;
      // The seven DayOfWeek names, Sunday to Saturday. Each is at least six characters, so the
      // handlers' Substring(0, 3) is always valid.
      string[] weekdays = Enum.GetNames( typeof( System.DayOfWeek ) );
      // Kept after the loop so its Height (24) can size the panel.
      WinCheckBox checkbox = null;
      foreach( string weekday in weekdays )
      {
        checkbox = new WinCheckBox( weekday );
        checkbox.Height = 24;
        checkbox.Dock = DockStyle.Top;
        dropDownOptionPickerPanel.Controls.Add( checkbox );
        // Each new check box moves to index 0. The final order in Controls is Saturday down to
        // Sunday, followed by the two buttons. Because docking works from the highest index down,
        // the days appear top to bottom from Sunday, with All at the very bottom and None above
        // it.
        dropDownOptionPickerPanel.Controls.SetChildIndex( checkbox, 0 );
      }
      WinButton noneButton = new WinButton( "None" );
      // Handlers tell the two buttons apart only by this name. Any WinButton not named
      // "NoneButton" is treated as All.
      noneButton.Name = "NoneButton";
      noneButton.Visible = true;
      // Starts disabled because the initial value is empty, so nothing is checked yet.
      noneButton.Enabled = false;
      noneButton.Dock = DockStyle.Bottom;

      WinButton allButton = new WinButton( "All" );
      allButton.Name = "AllButton";
      allButton.Visible = true;
      allButton.Dock = DockStyle.Bottom;
      dropDownOptionPickerPanel.Controls.Add( noneButton );
      dropDownOptionPickerPanel.Controls.Add( allButton );

      //resise the control height to include all controls.
      dropDownOptionPickerPanel.Height = checkbox.Height * ( weekdays.Length + 1 );
      // The height just set is 24 × (7 + 1) = 192, room for the seven check boxes plus one
      // 24-pixel slot.
      optionPicker.DropDownControl = dropDownOptionPickerPanel;

      // The dropdown size (150×225) decides what is shown, independently of the panel height
      // computed above.
      optionPicker.DropDownSize = new Size( 150, 225 );

      TextEditor optionPickerEditorManager = new TextEditor( optionPicker );
      TextViewer optionPickerViewerManager = new TextViewer( optionPicker );
      // SettingControlValue syncs the check boxes to the cell text, and Activating/Deactivating
      // attach and detach every interactive handler.
      optionPickerEditorManager.SettingControlValue += new Xceed.Grid.Editors.CellEditorEventHandler( OptionPickerEditorManager_SettingControlValue );
      optionPickerEditorManager.ActivatingControl += new Xceed.Grid.Editors.CellEditorEventHandler( OptionPickerEditorManager_ActivatingControl );
      optionPickerEditorManager.DeactivatingControl += new Xceed.Grid.Editors.CellEditorEventHandler( OptionPickerEditorManager_DeactivatingControl );

      // Enforces a minimum width of 100 so the picker stays usable when empty.
      optionPickerViewerManager.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( OptionPickerViewerManager_QueryFittedWidth );

      row.Cells[ "Editors" ].CellEditorManager = optionPickerEditorManager;
      row.Cells[ "Editors" ].CellViewerManager = optionPickerViewerManager;
      // Empty, so no day is checked at start.
      row.Cells[ "Editors" ].Value = string.Empty;
      row.Cells[ "Description" ].Value = "Option picker";
      row.EndEdit();

      //The track bar
      row = gridControl1.DataRows.AddNew();

      // Separate instances for editing and painting, given the same 0..100 range so editor and
      // viewer agree.
      System.Windows.Forms.TrackBar trackBarEditor = new System.Windows.Forms.TrackBar();
      System.Windows.Forms.TrackBar trackBarViewer = new System.Windows.Forms.TrackBar();

      trackBarEditor.Minimum = 0;
      trackBarEditor.Maximum = 100;
      trackBarEditor.TickStyle = System.Windows.Forms.TickStyle.None;

      trackBarViewer.Minimum = 0;
      trackBarViewer.Maximum = 100;
      trackBarViewer.TickStyle = System.Windows.Forms.TickStyle.None;

      // Binds the cell value to the track bar's "Value" property.
      CellEditorManager trackBarEditorManager =
        new CellEditorManager( trackBarEditor,
        "Value", true, true );

      CellViewerManager trackBarViewerManager =
        new CellViewerManager( trackBarViewer, "Value" );

      // Bounds and fitted-height handlers keep the bar at most 26 pixels high, even in taller
      // rows.
      trackBarEditorManager.QueryEditorBounds += new QueryEditorBoundsEventHandler( TrackBarEditorManager_QueryEditorBounds );
      trackBarEditorManager.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( TrackBarEditorManager_QueryFittedHeight );

      trackBarViewerManager.QueryControlBounds += new QueryViewerControlBoundsEventHandler( TrackBarViewerManager_QueryControlBounds );
      trackBarViewerManager.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( TrackBarViewerManager_QueryFittedWidth );

      row.Cells[ "Editors" ].CellEditorManager = trackBarEditorManager;
      row.Cells[ "Editors" ].CellViewerManager = trackBarViewerManager;
      // 25 is inside the 0..100 range set above.
      row.Cells[ "Editors" ].Value = 25;
      row.Cells[ "Description" ].Value = "Track bar";
      row.EndEdit();

      //The  Progress Bar
      row = gridControl1.DataRows.AddNew();

      // Editor and viewer instances, again sharing the 0..100 range.
      System.Windows.Forms.ProgressBar progressBarEditor = new System.Windows.Forms.ProgressBar();
      System.Windows.Forms.ProgressBar progressBarViewer = new System.Windows.Forms.ProgressBar();

      //set the maximum and minimum values
      progressBarEditor.Minimum = 0;
      progressBarEditor.Maximum = 100;
      progressBarViewer.Minimum = 0;
      progressBarViewer.Maximum = 100;

      // Binds the cell value to the progress bar's "Value" property.
      CellEditorManager progressBarEditorManager =
        new CellEditorManager( progressBarEditor,
        "Value", true, true );

      CellViewerManager progressBarViewerManager =
        new CellViewerManager( progressBarViewer, "Value" );

      progressBarEditorManager.QueryEditorBounds += new QueryEditorBoundsEventHandler( ProgressBarEditorManager_QueryEditorBounds );
      progressBarEditorManager.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( ProgressBarEditorManager_QueryFittedHeight );
      // A progress bar takes no input by itself. The activation handler adds a MouseDown handler
      // that turns a click position into a value.
      progressBarEditorManager.ActivatingControl += new Xceed.Grid.Editors.CellEditorEventHandler( ProgressBarEditorManager_ActivatingControl );
      progressBarEditorManager.DeactivatingControl += new Xceed.Grid.Editors.CellEditorEventHandler( ProgressBarEditorManager_DeactivatingControl );

      progressBarViewerManager.QueryControlBounds += new QueryViewerControlBoundsEventHandler( ProgressBarViewerManager_QueryControlBounds );
      progressBarViewerManager.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( ProgressBarViewerManager_QueryFittedWidth );

      row.Cells[ "Editors" ].CellEditorManager = progressBarEditorManager;
      row.Cells[ "Editors" ].CellViewerManager = progressBarViewerManager;
      // Starts at half of the 0..100 range.
      row.Cells[ "Editors" ].Value = 50;
      row.Cells[ "Description" ].Value = "Progress bar";
      row.EndEdit();
    }

    /// <summary>
    /// Adds two large hosted controls, a calculator and a nested grid. Both use an empty property
    /// name, so values move only through the Setting/Getting handlers.
    /// </summary>
    private void CreateBigEditors()
    {
      //The calculator
      DataRow row = gridControl1.DataRows.AddNew();

      // Formula box placed at the top.
      WinCalculator calculator = new WinCalculator();
      calculator.FormulaBox.Position = FormulaBoxPositions.Top;

      // With no property name, the value reaches the calculator through the SettingControlValue
      // handler and leaves it through GettingControlValue.
      CellEditorManager calculatorEditorManager = new CellEditorManager(
        calculator, string.Empty, true, true );
      // The viewer gets a clone, so painting and editing never share one calculator instance.
      CellViewerManager calculatorViewerManager = new CellViewerManager(
        ( WinCalculator )calculator.Clone(), string.Empty );

      // The bounds handlers clamp the calculator to 150–250 pixels wide and 125–200 pixels high,
      // whatever the cell size.
      calculatorEditorManager.QueryEditorBounds += new QueryEditorBoundsEventHandler( CalculatorEditorManager_QueryEditorBounds );
      calculatorEditorManager.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( CalculatorEditorManager_QueryFittedHeight );
      calculatorEditorManager.SettingControlValue += new Xceed.Grid.Editors.CellEditorEventHandler( CalculatorEditorManager_SettingControlValue );
      calculatorEditorManager.GettingControlValue += new Xceed.Grid.Editors.GettingEditorControlValueEventHandler( CalculatorEditorManager_GettingControlValue );

      calculatorViewerManager.QueryControlBounds += new QueryViewerControlBoundsEventHandler( CalculatorViewerManager_QueryControlBounds );
      calculatorViewerManager.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( CalculatorViewerManager_QueryFittedWidth );
      calculatorViewerManager.SettingControlValue += new Xceed.Grid.Viewers.CellViewerEventHandler( CalculatorViewerManager_SettingControlValue );

      row.Cells[ "Editors" ].CellEditorManager = calculatorEditorManager;
      row.Cells[ "Editors" ].CellViewerManager = calculatorViewerManager;
      // Must be a double, because the setting handlers unbox e.Cell.Value as double.
      row.Cells[ "Editors" ].Value = 25.75;
      row.Cells[ "Description" ].Value = "Calculator";
      row.EndEdit();

      //The nested GridControl
      row = gridControl1.DataRows.AddNew();

      // Inner grid used as the editor. Its viewer is cloned from it part way through setup.
      GridControl gridControlEditor = new GridControl();

      ColumnManagerRow columnManagerRowEditor = new ColumnManagerRow();
      columnManagerRowEditor.AllowColumnReorder = false;
      columnManagerRowEditor.AllowColumnResize = false;
      // The inner header row cannot reorder or resize columns.
      gridControlEditor.FixedHeaderRows.Add( columnManagerRowEditor );

      gridControlEditor.RowSelectorPane.Visible = false;

      gridControlEditor.BorderStyle = BorderStyle.None;
      gridControlEditor.FixedColumnSplitter.Visible = false;

      // Cloned before the editor-only settings below, so the viewer copy shares the header row and
      // borders but not the name, SingleClickEdit or editor display conditions.
      GridControl gridControlViewer = ( GridControl )gridControlEditor.Clone();

      gridControlEditor.Name = "GridControlEditor";
      gridControlEditor.SingleClickEdit = true;
      gridControlEditor.CellEditorDisplayConditions = CellEditorDisplayConditions.FocusOrSelected;

      gridControlViewer.Name = "GridControlViewer";
      // Rows in the viewer copy can never become current.
      gridControlViewer.DataRowTemplate.CanBeCurrent = false;

      // Empty property names again. The array reaches both grids through their SettingControlValue
      // handlers.
      CellEditorManager gridControlEditorManager = new CellEditorManager(
        gridControlEditor, string.Empty, true, true );
      CellViewerManager gridControlViewerManager = new CellViewerManager(
        gridControlViewer, string.Empty );

      // Fixed 110-pixel height; the viewer reports a fitted width of 150.
      gridControlEditorManager.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( GridControlEditorManager_QueryFittedHeight );
      gridControlEditorManager.ActivatingControl += new Xceed.Grid.Editors.CellEditorEventHandler( GridControlEditorManager_ActivatingControl );
      // The editor rebinds the array each time the value is set and returns the bound array as the
      // cell value.
      gridControlEditorManager.SettingControlValue += new Xceed.Grid.Editors.CellEditorEventHandler( GridControlEditorManager_SettingControlValue );
      gridControlEditorManager.GettingControlValue += new Xceed.Grid.Editors.GettingEditorControlValueEventHandler( GridControlEditorManager_GettingControlValue );

      gridControlViewerManager.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( GridControlViewerManager_QueryFittedWidth );
      gridControlViewerManager.SettingControlValue += new Xceed.Grid.Viewers.CellViewerEventHandler( GridControlViewerManager_SettingControlValue );

      row.Cells[ "Editors" ].CellEditorManager = gridControlEditorManager;
      row.Cells[ "Editors" ].CellViewerManager = gridControlViewerManager;

      // Each element becomes a row of the nested grid, and the public Product and Bought
      // properties of CheckList become its columns.
      CheckList[] checkListSource = new CheckList[] {
        new CheckList( "Eggs", true ),
        new CheckList("Bread", false ),
        new CheckList("Milk", true ),
        new CheckList("Chicken", true )
      };

      // The cell holds the array itself. The setting handlers cast the cell value to System.Array,
      // so it must stay an array.
      row.Cells[ "Editors" ].Value = checkListSource;
      row.Cells[ "Description" ].Value = "GridControl";
      row.EndEdit();
    }
    #endregion

    #region Misc data row creation

    /// <summary>
    /// Plain element type for the nested grid. Its two read-write public properties are what the
    /// data binding exposes as columns.
    /// </summary>
    private class CheckList
    {
      public CheckList( string product, bool bought )
      {
        m_product = product;
        m_bought = bought;
      }

      public string Product
      {
        get
        {
          return m_product;
        }
        set
        {
          m_product = value;
        }
      }
      public bool Bought
      {
        get
        {
          return m_bought;
        }
        set
        {
          m_bought = value;
        }
      }

      /// <summary>
      /// Backing fields for the two properties.
      /// </summary>
      private string m_product;
      private bool m_bought;
    }

    /// <summary>
    /// Adds one spacer row. The order matters: the template is saved, swapped for a spacer, one row
    /// is added and committed, then the template is restored. Skipping the restore would make every
    /// later sample row a spacer with hidden cells.
    /// </summary>
    private void InsertDataRowSpacer()
    {
      //Create a temporary DataRow template by casting the default DataRow
      //and casting it to a DataRow.
      DataRow theTemplate = gridControl1.DataRowTemplate as DataRow;

      //Create a new DataRowSpacer and assign it to the DataRowTemplate.
      gridControl1.DataRowTemplate = new DataRowSpacer( new DataRowSpacerRowSelector() );

      //Add a new Row to the GridControl, this adds a new row with the DataRowSpacer type.
      gridControl1.DataRows.AddNew().EndEdit();

      //Restore the default Row template so the DataRows added afterwards 
      //are not of the DataRowSpacer type.
      gridControl1.DataRowTemplate = theTemplate;
    }

    /// <summary>
    /// A row that appears between the groups of sample rows so
    /// that presentation is more pleasing
    /// </summary>
    private class DataRowSpacer : DataRow
    {
      #region Borders

      /// <summary>
      /// One static instance shared by all spacer rows. Only the last of the four sides is
      /// non-zero.
      /// </summary>
      private static Borders DataRowSpacerBorders = new Borders( 0, 0, 0, 1 );

      #endregion
      /// <summary>
      /// Public constructor used by InsertDataRowSpacer, with the custom row selector that paints
      /// flat.
      /// </summary>
      public DataRowSpacer( DataRowSpacerRowSelector rowSelector )
        : base( rowSelector )
      {
      }

      /// <summary>
      /// Copy constructor used by CreateInstance when the grid copies the template.
      /// </summary>
      protected DataRowSpacer( DataRowSpacer template )
        : base( template )
      {
      }

      /// <summary>
      /// Every cell of a spacer row is created hidden, so the row shows only its background and
      /// border.
      /// </summary>
      protected override Cell CreateCell( Column parentColumn )
      {
        Cell newCell = base.CreateCell( parentColumn );
        newCell.Visible = false;

        return newCell;
      }

      /// <summary>
      /// Returns a DataRowSpacer, so rows made from this template keep the spacer type instead of
      /// becoming plain DataRows.
      /// </summary>
      protected override Row CreateInstance()
      {
        return new DataRowSpacer( this );
      }

      public override Borders Borders
      {
        get
        {
          return DataRowSpacerBorders;
        }
      }

      /// <summary>
      /// Uses the grid's own back color, so the spacer looks like a gap between groups.
      /// </summary>
      protected override System.Drawing.Color DefaultBackColor
      {
        get
        {
          return GridControl.BackColor;
        }
      }

      /// <summary>
      /// Returning false makes the row use DefaultBackColor above rather than inheriting an ambient
      /// color.
      /// </summary>
      public override bool IsBackColorAmbient
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// A spacer can never become current and, below, never be selected, so keyboard and mouse
      /// navigation skip over it.
      /// </summary>
      protected override bool DefaultCanBeCurrent
      {
        get
        {
          return false;
        }
      }

      protected override bool DefaultCanBeSelected
      {
        get
        {
          return false;
        }
      }
    }

    /// <summary>
    /// Row selector for spacer rows, painted as a flat block in the grid's back color.
    /// </summary>
    private class DataRowSpacerRowSelector : RowSelector
    {
      #region Borders

      private static Borders DataRowSpacerRowSelectorBorders = new Borders( 0, 0, 0, 1 );

      #endregion

      public DataRowSpacerRowSelector()
      {
      }

      /// <summary>
      /// Copy constructor bound to a parent row, used by CreateInstance.
      /// </summary>
      protected DataRowSpacerRowSelector( DataRowSpacerRowSelector template, Row parentRow )
        : base( template, parentRow )
      {
      }

      /// <summary>
      /// Keeps the selector type when the grid copies it for each spacer row.
      /// </summary>
      protected override RowSelector CreateInstance( Row parentRow )
      {
        return new DataRowSpacerRowSelector( this, parentRow );
      }

      /// <summary>
      /// Fills the whole display rectangle with BackColor instead of the base painting, so no
      /// selector glyph appears.
      /// </summary>
      protected override void PaintBackground( GridPaintEventArgs e )
      {
        // The brush is disposed at the end of the using block, after the fill.
        using( SolidBrush theBrush =
          new SolidBrush( this.BackColor ) )
        {
          e.Graphics.FillRectangle( theBrush, e.DisplayRectangle );
        }
      }

      /// <summary>
      /// Static borders shared by every spacer selector; only the last side is non-zero.
      /// </summary>
      public override Borders Borders
      {
        get
        {
          return DataRowSpacerRowSelectorBorders;
        }
      }

      protected override System.Drawing.Color DefaultBackColor
      {
        get
        {
          return GridControl.BackColor;
        }
      }

      /// <summary>
      /// Turns off ambient back color, so DefaultBackColor (the grid's) is used.
      /// </summary>
      public override bool IsBackColorAmbient
      {
        get
        {
          return false;
        }
      }
    }
    #endregion

    #region Memo

    /// <summary>
    /// Keeps the two text boxes in sync: opening copies the cell text into the dropdown box, and
    /// closing copies the dropdown text back into the cell box. Edits made in the dropdown reach
    /// the cell only when it closes.
    /// </summary>
    private void MemoTextBox_DroppedDownChanged( object sender, EventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.WinTextBox
      WinTextBox textbox = ( WinTextBox )sender;

      if( textbox.DroppedDown )
      {
        // Focus is moved only when the dropdown does not already have it, so a focused box is not
        // focused again.
        if( textbox.DropDownControl.Focused == false )
        {
          textbox.DropDownControl.Focus();
        }

        //Copy text from the tiny textbox to the bigger one.
        ( ( WinTextBox )textbox.DropDownControl ).Text = textbox.TextBoxArea.Text;
      }
      else
      {
        //Copy the new text from the bigger textbox to the tiny textbox.
        textbox.TextBoxArea.Text = ( ( WinTextBox )textbox.DropDownControl ).Text;
      }
    }

    /// <summary>
    /// Attaches the dropdown handler each time the editor control is activated. It is paired with
    /// the removal in MemoEditorManager_DeactivatingControl.
    /// </summary>
    private void MemoEditorManager_ActivatingControl( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.WinTextBox
      Xceed.Editors.WinTextBox textbox = ( Xceed.Editors.WinTextBox )e.Control;

      //Add an event handler so the WinTextBox copies the text to the bigger WinTextBox
      //when the dropdown opens (and vice-versa when it closes)
      textbox.DroppedDownChanged += new EventHandler( MemoTextBox_DroppedDownChanged );
    }

    /// <summary>
    /// Removes the same handler method. Without this, every activation would add another copy and
    /// the text would be copied several times per toggle.
    /// </summary>
    private void MemoEditorManager_DeactivatingControl( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.WinTextBox
      Xceed.Editors.WinTextBox textbox = ( Xceed.Editors.WinTextBox )e.Control;

      //Remove the event handler
      textbox.DroppedDownChanged -= new EventHandler( MemoTextBox_DroppedDownChanged );
    }

    private void MemoEditorManager_QueryFittedHeight( object sender, Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      // Reports a fixed 20-pixel height whatever the text, which keeps the memo row one line tall.
      e.FittedHeight = 20;
    }

    private void MemoViewerManager_QueryFittedHeight( object sender, Xceed.Grid.Viewers.QueryViewerFittedHeightEventArgs e )
    {
      e.FittedHeight = 20;
    }

    /// <summary>
    /// Caps the fitted width at 150; narrower values pass through unchanged, e.g. 90 stays 90 and
    /// 300 becomes 150.
    /// </summary>
    private void MemoViewerManager_QueryFittedWidth( object sender, Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      if( e.FittedWidth > 150 )
      {
        e.FittedWidth = 150;
      }
    }

    #endregion

    #region Numeric UpDown

    /// <summary>
    /// Reaches the spin panel at child index 2 and its buttons at indexes 0 (up) and 1 (down), then
    /// attaches the click handlers. This matches the layout built in CreateCompositeControls.
    /// </summary>
    private void NumericUpDownEditorManager_ActivatingControl( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.NumericTextBox
      Xceed.Editors.WinNumericTextBox numericTextbox = ( Xceed.Editors.WinNumericTextBox )e.Control;

      //Get the panel that possesses the up and down buttons.
      WinPanel numericPanel = ( WinPanel )numericTextbox.Controls[ 2 ];

      //Attach a Click event handler to the up buttons.
      //and attach a Click event handler to the down button.
      ( ( WinButton )( numericPanel.Controls[ 0 ] ) ).Click += new EventHandler( NumericUp_Click );
      ( ( WinButton )( numericPanel.Controls[ 1 ] ) ).Click += new EventHandler( NumericDown_Click );
    }

    /// <summary>
    /// Detaches exactly the handlers attached on activation, from the same child positions.
    /// </summary>
    private void NumericUpDownEditorManager_DeactivatingControl( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.NumericTextBox
      Xceed.Editors.WinNumericTextBox numericTextbox = ( Xceed.Editors.WinNumericTextBox )e.Control;

      //Get the panel that possesses the up and down buttons.
      WinPanel numericPanel = ( WinPanel )numericTextbox.Controls[ 2 ];

      //Remove the Click event handler from the up buttons.
      //and from the down buttons
      ( ( WinButton )( numericPanel.Controls[ 0 ] ) ).Click -= new EventHandler( NumericUp_Click );
      ( ( WinButton )( numericPanel.Controls[ 1 ] ) ).Click -= new EventHandler( NumericDown_Click );
    }

    private void NumericUpDownEditorManager_QueryFittedHeight( object sender, Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      // Reports a fixed 20-pixel fitted height.
      e.FittedHeight = 20;
    }

    /// <summary>
    /// Splits the row height, minus the cell's top and bottom borders, between the two spin buttons
    /// and subtracts one more pixel from each. For example, a row 40 high with borders 0 and 1
    /// gives 39 / 2 = 19 in integer division, then 18 per button.
    /// </summary>
    private void NumericUpDownViewerManager_QueryControlBounds( object sender, Xceed.Grid.Viewers.QueryViewerControlBoundsEventArgs e )
    {
      Xceed.Editors.WinPanel numericPanel = ( WinPanel )e.Control.Controls[ 2 ];
      Xceed.Editors.WinButton numericUp = ( WinButton )numericPanel.Controls[ 0 ];
      Xceed.Editors.WinButton numericDown = ( WinButton )numericPanel.Controls[ 1 ];

      Row parentRow = e.Cell.ParentRow;
      int rowHeightWithoutBorders =
        parentRow.Height
        - e.Cell.Borders.Top
        - e.Cell.Borders.Bottom;

      rowHeightWithoutBorders /= 2;
      rowHeightWithoutBorders -= 1;

      numericUp.Height = rowHeightWithoutBorders;
      numericDown.Height = rowHeightWithoutBorders;
    }

    /// <summary>
    /// Same split as the viewer without the extra pixel: a 40-pixel row with borders 0 and 1 gives
    /// 19 per button.
    /// </summary>
    private void NumericUpDownEditorManager_QueryEditorBounds( object sender, Xceed.Grid.Editors.QueryEditorBoundsEventArgs e )
    {
      //Control is always the parent control of the edited cell, in this case the NumericTextBox.
      Xceed.Editors.WinPanel numericPanel = ( WinPanel )e.Control.Controls[ 2 ];
      Xceed.Editors.WinButton numericUp = ( WinButton )numericPanel.Controls[ 0 ];
      Xceed.Editors.WinButton numericDown = ( WinButton )numericPanel.Controls[ 1 ];

      Row parentRow = e.Cell.ParentRow;
      int rowHeightWithoutBorders =
        parentRow.Height
        - e.Cell.Borders.Top
        - e.Cell.Borders.Bottom;
      rowHeightWithoutBorders /= 2;

      numericUp.Height = rowHeightWithoutBorders;
      numericDown.Height = rowHeightWithoutBorders;
    }

    /// <summary>
    /// Walks from the clicked button to its panel and then to the numeric box. It unboxes the value
    /// as int and writes it back minus one, e.g. 23 becomes 22.
    /// </summary>
    private void NumericDown_Click( object sender, EventArgs e )
    {
      Xceed.Editors.WinButton spinDownButton = ( Xceed.Editors.WinButton )sender;
      Xceed.Editors.WinPanel spinPanel = ( Xceed.Editors.WinPanel )spinDownButton.Parent;
      Xceed.Editors.WinNumericTextBox numericTextbox = ( Xceed.Editors.WinNumericTextBox )spinPanel.Parent;

      // Unboxing requires the box to hold an int, as the 23 set in CreateCompositeControls does.
      int currentValue = ( int )numericTextbox.Value;
      numericTextbox.Value = currentValue - 1;
    }

    /// <summary>
    /// Same walk as NumericDown_Click, but adds one, e.g. 23 becomes 24.
    /// </summary>
    private void NumericUp_Click( object sender, EventArgs e )
    {
      Xceed.Editors.WinButton spinUpButton = ( Xceed.Editors.WinButton )sender;
      Xceed.Editors.WinPanel spinPanel = ( Xceed.Editors.WinPanel )spinUpButton.Parent;
      Xceed.Editors.WinNumericTextBox numericTextbox = ( Xceed.Editors.WinNumericTextBox )spinPanel.Parent;

      int currentValue = ( int )numericTextbox.Value;
      numericTextbox.Value = currentValue + 1;
    }
    #endregion

    #region Option Picker

    /// <summary>
    /// Rebuilds the check states from the cell text. A day is checked when its three-letter prefix
    /// occurs anywhere in the text, e.g. "Tue, Sun" checks Tuesday and Sunday and clears the other
    /// five.
    /// </summary>
    private void OptionPickerEditorManager_SettingControlValue( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.WinTextBox
      Xceed.Editors.WinTextBox optionPicker = ( Xceed.Editors.WinTextBox )e.Control;

      //It is assumed the DropDownControl is of type WinPanel
      WinPanel optionPickerDropDownPanel = ( WinPanel )optionPicker.DropDownControl;

      string optionPickerValue = optionPicker.TextBoxArea.Text;

      // Track whether at least one box ended checked and at least one unchecked, to drive the
      // None/All buttons.
      bool anyCheckBoxChecked = false;
      bool anyCheckBoxUnckecked = false;
      foreach( System.Windows.Forms.Control control in optionPickerDropDownPanel.Controls )
      {
        WinCheckBox checkbox = control as WinCheckBox;
        if( checkbox != null )
        {
          if( optionPickerValue.IndexOf( checkbox.Text.Substring( 0, 3 ) ) == -1 )
          {
            checkbox.Checked = false;
            anyCheckBoxUnckecked = true;
          }
          else
          {
            checkbox.Checked = true;
            anyCheckBoxChecked = true;
          }
        }
      }


      // None is enabled only if something is checked, All only if something is unchecked. With all
      // seven days checked, All is disabled; with the empty initial value, None is disabled.
      WinButton button;
      //enable or disable "All" or "None" button
      foreach( System.Windows.Forms.Control control in optionPickerDropDownPanel.Controls )
      {
        if( control is WinButton )
        {
          button = ( WinButton )control;
          if( button.Name == "NoneButton" )
          {
            button.Enabled = anyCheckBoxChecked;
          }
          else
          {
            button.Enabled = anyCheckBoxUnckecked;
          }
        }
      }
    }

    /// <summary>
    /// Wires the live control. It stores the text box in the panel's Tag, which the check box and
    /// button handlers read back to find where to write the text.
    /// </summary>
    private void OptionPickerEditorManager_ActivatingControl( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      //It is assumed "sender" is of type  Xceed.Editors.WinTextBox
      Xceed.Editors.WinTextBox optionPicker = ( Xceed.Editors.WinTextBox )e.Control;

      //It is assumed the DropDownControl is of type Xceed.Editors.WinPanel
      WinPanel optionPickerDropDownPanel = ( WinPanel )optionPicker.DropDownControl;

      // Paired with the removal in OptionPickerEditorManager_DeactivatingControl.
      optionPicker.DroppedDownChanged += new EventHandler( optionPicker_DroppedDownChanged );

      //Store a reference to the WinTextBox in the Tag of the DropDownPanel for easy access later on.
      optionPickerDropDownPanel.Tag = optionPicker;

      // Every check box gets CheckedChanged. Buttons are told apart by name, and any button not
      // named "NoneButton" is treated as All.
      WinCheckBox checkbox;
      WinButton button;
      //iterate through all the option picker's dropdown panel controls
      foreach( System.Windows.Forms.Control control in optionPickerDropDownPanel.Controls )
      {
        if( control is WinCheckBox )
        {
          checkbox = ( WinCheckBox )control;
          checkbox.CheckedChanged += new EventHandler( OptionWinCheckBox_CheckedChanged );
        }
        else if( control is WinButton )
        {
          button = ( WinButton )control;
          if( button.Name == "NoneButton" )
          {
            button.Click += new EventHandler( optionNoneButton_Click );
          }
          else //"AllButton"
          {
            button.Click += new EventHandler( optionAllButton_Click );
          }
        }
      }

      // Clicking the read-only text area toggles the dropdown, because the text itself cannot be
      // edited.
      optionPicker.TextBoxArea.MouseDown += new MouseEventHandler( OptionPicker_TextBoxArea_MouseDown );
    }

    /// <summary>
    /// Detaches every handler added on activation, walking the same controls, so none stack up on
    /// the next activation.
    /// </summary>
    private void OptionPickerEditorManager_DeactivatingControl( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.WinTextBox
      Xceed.Editors.WinTextBox optionPicker = ( Xceed.Editors.WinTextBox )e.Control;

      //It is assumed the DropDownControl is of type WinPanel
      WinPanel optionPickerDropDownPane = ( WinPanel )optionPicker.DropDownControl;

      optionPicker.DroppedDownChanged -= new EventHandler( optionPicker_DroppedDownChanged );

      WinCheckBox checkbox;
      WinButton button;
      //iterate through all the option picker's dropdown panel controls
      foreach( System.Windows.Forms.Control control in optionPickerDropDownPane.Controls )
      {
        if( control is WinCheckBox )
        {
          checkbox = ( WinCheckBox )control;
          checkbox.CheckedChanged -= new EventHandler( OptionWinCheckBox_CheckedChanged );
        }
        else if( control is WinButton )
        {
          button = ( WinButton )control;
          if( button.Name == "NoneButton" )
          {
            button.Click -= new EventHandler( optionNoneButton_Click );
          }
          else //"AllButton"
          {
            button.Click -= new EventHandler( optionAllButton_Click );
          }
        }
      }

      optionPicker.TextBoxArea.MouseDown -= new MouseEventHandler( OptionPicker_TextBoxArea_MouseDown );
    }

    private void OptionPickerViewerManager_QueryFittedWidth( object sender, Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      // Raises any fitted width below 100 to 100; wider values pass through.
      if( e.FittedWidth < 100 )
      {
        e.FittedWidth = 100;
      }
    }

    /// <summary>
    /// Rebuilds the cell text from scratch after any check box changes. The text is cleared first
    /// and each checked day's three-letter prefix is appended in Controls order, which runs
    /// Saturday to Sunday. Checking Sunday and Tuesday therefore gives "Tue, Sun".
    /// </summary>
    private void OptionWinCheckBox_CheckedChanged( object sender, EventArgs e )
    {
      WinCheckBox checkbox = ( WinCheckBox )sender;
      WinPanel optionPickerPanel = ( WinPanel )checkbox.Parent;
      WinTextBox optionPickerTextbox = ( WinTextBox )optionPickerPanel.Tag;

      optionPickerTextbox.TextBoxArea.Text = string.Empty;

      bool checkboxChecked = false;
      bool checkboxUnckecked = false;
      //iterate all the option picker's controls
      foreach( System.Windows.Forms.Control control in optionPickerPanel.Controls )
      {
        checkbox = control as WinCheckBox;
        if( checkbox != null )
        {
          if( checkbox.CheckState == CheckState.Checked )
          {
            // A separator is added only after the first match, so the text never starts with ", ".
            if( checkboxChecked )
            {
              //add separator
              optionPickerTextbox.TextBoxArea.Text += ", " + checkbox.Text.Substring( 0, 3 );
            }
            else
            {
              //don't add separator
              optionPickerTextbox.TextBoxArea.Text += checkbox.Text.Substring( 0, 3 );
            }
            checkboxChecked = true;
          }
          else //not checked
          {
            checkboxUnckecked = true;
          }
        }
      }



      // Same None/All rule as in SettingControlValue, driven by the states just read.
      WinButton button;
      //enable or disable "All" or "None" button
      foreach( System.Windows.Forms.Control control in optionPickerPanel.Controls )
      {
        if( control is WinButton )
        {
          button = ( WinButton )control;
          if( button.Name == "NoneButton" )
          {
            button.Enabled = checkboxChecked;
          }
          else //"AllButton"
          {
            button.Enabled = checkboxUnckecked;
          }
        }
      }
    }

    /// <summary>
    /// Only handles opening; closing leaves the text as the check box handler last wrote it.
    /// </summary>
    private void optionPicker_DroppedDownChanged( object sender, EventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.WinTextBox
      Xceed.Editors.WinTextBox optionPicker = ( Xceed.Editors.WinTextBox )sender;

      if( optionPicker.DroppedDown )
      {
        if( optionPicker.DropDownControl.Focused == false )
        {
          // SelectNextControl with a null start and wrapping moves focus to the first selectable
          // control in the panel.
          optionPicker.DropDownControl.Focus();
          //Set the focus on the first control of the dropdown panel, setting the focus on the panel
          //does not work because its AllowFocus property is false (because we don't
          //want the user changing focus using the tab key; he has to use the mouse).
          optionPicker.DropDownControl.SelectNextControl( null, true, true, true, true );
        }
      }
    }

    /// <summary>
    /// Flips the dropdown open or closed on each mouse press in the text area, found through the
    /// area's Parent.
    /// </summary>
    private void OptionPicker_TextBoxArea_MouseDown( object sender, MouseEventArgs e )
    {
      Xceed.Editors.TextBoxArea optionPickerTextboxArea = ( Xceed.Editors.TextBoxArea )sender;
      Xceed.Editors.WinTextBox optionPicker = ( Xceed.Editors.WinTextBox )optionPickerTextboxArea.Parent;

      optionPicker.DroppedDown = !optionPicker.DroppedDown;
    }

    /// <summary>
    /// Unchecks every day and closes the dropdown. While the handlers are attached, each change
    /// raises CheckedChanged, so the text is rebuilt once per box and ends empty.
    /// </summary>
    private void optionNoneButton_Click( object sender, EventArgs e )
    {
      WinButton button = ( WinButton )sender;
      WinPanel optionPickerPanel = ( WinPanel )button.Parent;
      WinTextBox optionPickerTextbox = ( WinTextBox )optionPickerPanel.Tag;

      WinCheckBox checkbox;
      //iterate all the option picker's controls
      foreach( System.Windows.Forms.Control control in optionPickerPanel.Controls )
      {
        checkbox = control as WinCheckBox;
        if( checkbox != null )
        {
          checkbox.CheckState = CheckState.Unchecked;
        }
      }
      // Closes only after every box has been updated, so the last rebuild sees the final states.
      optionPickerTextbox.CloseDropDown();
    }

    /// <summary>
    /// Checks every day and closes the dropdown. The repeated CheckedChanged calls leave the text
    /// "Sat, Fri, Thu, Wed, Tue, Mon, Sun".
    /// </summary>
    private void optionAllButton_Click( object sender, EventArgs e )
    {
      WinButton button = ( WinButton )sender;
      WinPanel optionPickerPanel = ( WinPanel )button.Parent;
      WinTextBox optionPickerTextbox = ( WinTextBox )optionPickerPanel.Tag;

      WinCheckBox checkbox;
      //iterate all the option picker's controls
      foreach( System.Windows.Forms.Control control in optionPickerPanel.Controls )
      {
        checkbox = control as WinCheckBox;
        if( checkbox != null )
        {
          checkbox.CheckState = CheckState.Checked;
        }
      }
      optionPickerTextbox.CloseDropDown();
    }

    #endregion

    #region TrackBar

    private void TrackBarEditorManager_QueryFittedHeight( object sender, Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      // Fixed 26-pixel fitted height, matching the bounds clamp below.
      e.FittedHeight = 26;//max single row height w/o scrollbars
    }

    private void TrackBarViewerManager_QueryFittedWidth( object sender, Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      // Fixed 100-pixel fitted width for the column.
      e.FittedWidth = 100;
    }

    /// <summary>
    /// Clamps the editor height to 26 when the row is taller, keeping X, Y and width. A 40-pixel
    /// row gives a 26-pixel bar at the top of the cell; rows of 26 or less keep their bounds.
    /// </summary>
    private void TrackBarEditorManager_QueryEditorBounds( object sender, Xceed.Grid.Editors.QueryEditorBoundsEventArgs e )
    {
      Row parentRow = e.Cell.ParentRow;
      if( parentRow.Height > 26 )
      {
        e.Bounds = new Rectangle( e.Bounds.X, e.Bounds.Y, e.Bounds.Width, 26 );
      }
    }

    /// <summary>
    /// Same 26-pixel clamp for the painted viewer, so editing and display line up.
    /// </summary>
    private void TrackBarViewerManager_QueryControlBounds( object sender, Xceed.Grid.Viewers.QueryViewerControlBoundsEventArgs e )
    {
      //"sender" is of type CellViewerManager
      Row parentRow = e.Cell.ParentRow;
      if( parentRow.Height > 26 )
      {
        e.Bounds = new Rectangle( e.Bounds.X, e.Bounds.Y, e.Bounds.Width, 26 );
      }
    }
    #endregion

    #region ProgressBar

    /// <summary>
    /// Clamps the editor to 25 pixels high in rows taller than that; shorter rows keep their
    /// bounds.
    /// </summary>
    private void ProgressBarEditorManager_QueryEditorBounds( object sender, Xceed.Grid.Editors.QueryEditorBoundsEventArgs e )
    {
      Row parentRow = e.Cell.ParentRow;
      if( parentRow.Height > 25 )
      {
        e.Bounds = new Rectangle( e.Bounds.X, e.Bounds.Y, e.Bounds.Width, 25 );
      }
    }

    /// <summary>
    /// Same 25-pixel clamp for the viewer.
    /// </summary>
    private void ProgressBarViewerManager_QueryControlBounds( object sender, Xceed.Grid.Viewers.QueryViewerControlBoundsEventArgs e )
    {
      Row parentRow = e.Cell.ParentRow;
      if( parentRow.Height > 25 )
      {
        e.Bounds = new Rectangle( e.Bounds.X, e.Bounds.Y, e.Bounds.Width, 25 );
      }
    }

    private void ProgressBarEditorManager_QueryFittedHeight( object sender, Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      // Fixed 25-pixel fitted height, matching the clamp.
      e.FittedHeight = 25;
    }

    private void ProgressBarViewerManager_QueryFittedWidth( object sender, Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      // Fixed 100-pixel fitted width.
      e.FittedWidth = 100;
    }

    /// <summary>
    /// Attaches the click-to-set handler to the live progress bar. It is paired with the removal in
    /// ProgressBarEditorManager_DeactivatingControl.
    /// </summary>
    private void ProgressBarEditorManager_ActivatingControl( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      e.Control.MouseDown += new MouseEventHandler( ProgressBar_MouseDown );
    }

    private void ProgressBarEditorManager_DeactivatingControl( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      e.Control.MouseDown -= new MouseEventHandler( ProgressBar_MouseDown );
    }

    /// <summary>
    /// Maps the click's X position to a value between the bar's bounds. Clicking at x = 75 on a
    /// 150-pixel bar gives 75 / 150 × 100 = 50.
    /// </summary>
    private void ProgressBar_MouseDown( object sender, MouseEventArgs e )
    {
      System.Windows.Forms.ProgressBar progressBar = ( System.Windows.Forms.ProgressBar )sender;

      double progressBarValue = e.X;
      double progressBarMaximum = progressBar.Width;

      // Returns early on a zero-width bar, which would otherwise divide by zero.
      if( progressBarMaximum == 0 )
        return;

      double percent = ( progressBarValue / progressBarMaximum ) * 100;
      // Rounds to the nearest whole percent before the int cast; x = 1 on a 150-pixel bar gives
      // 0.67, which rounds to 1.
      percent = Math.Round( percent );

      progressBar.Value = ( int )percent;
    }

    #endregion

    #region Calculator

    /// <summary>
    /// Clamps the editor bounds separately on each axis: the row height is held between 125 and 200
    /// and the column width between 150 and 250. When a size is within range, that side of e.Bounds
    /// is left as it was. For example, a 100-pixel row gives a height of 125, and a 400-pixel
    /// column gives a width of 250.
    /// </summary>
    private void CalculatorEditorManager_QueryEditorBounds( object sender, Xceed.Grid.Editors.QueryEditorBoundsEventArgs e )
    {
      //Control is always the parent control of the edited cell, in this case the WinCalculator
      Row parentRow = e.Cell.ParentRow;
      Column parentColumn = e.Cell.ParentColumn;

      Rectangle newBounds = e.Bounds;

      if( parentRow.Height > 200 )
      {
        //Set maximum WinCalculator height.
        newBounds = new Rectangle( newBounds.X, newBounds.Y, newBounds.Width, 200 );
      }
      else if( parentRow.Height < 125 )
      {
        //Set minimum WinCalculator height.
        newBounds = new Rectangle( newBounds.X, newBounds.Y, newBounds.Width, 125 );
      }

      if( parentColumn.Width > 250 )
      {
        //Set maximum WinCalculator width.
        newBounds = new Rectangle( newBounds.X, newBounds.Y, 250, newBounds.Height );
      }
      else if( parentColumn.Width < 150 )
      {
        //Set minimum WinCalculator width.
        newBounds = new Rectangle( newBounds.X, newBounds.Y, 150, newBounds.Height );
      }

      e.Bounds = newBounds;
    }

    /// <summary>
    /// Same clamp as the editor, so the painted calculator matches the one used for editing.
    /// </summary>
    private void CalculatorViewerManager_QueryControlBounds( object sender, Xceed.Grid.Viewers.QueryViewerControlBoundsEventArgs e )
    {
      //Control is always the parent control of the edited cell, in this case the WinCalculator
      Row parentRow = e.Cell.ParentRow;
      Column parentColumn = e.Cell.ParentColumn;

      Rectangle newBounds = e.Bounds;

      if( parentRow.Height > 200 )
      {
        //Set maximum WinCalculator height.
        newBounds = new Rectangle( newBounds.X, newBounds.Y, newBounds.Width, 200 );
      }
      else if( parentRow.Height < 125 )
      {
        //Set minimum WinCalculator height.
        newBounds = new Rectangle( newBounds.X, newBounds.Y, newBounds.Width, 125 );
      }

      if( parentColumn.Width > 250 )
      {
        //Set maximum WinCalculator width.
        newBounds = new Rectangle( newBounds.X, newBounds.Y, 250, newBounds.Height );
      }
      else if( parentColumn.Width < 150 )
      {
        //Set minimum WinCalculator width.
        newBounds = new Rectangle( newBounds.X, newBounds.Y, 150, newBounds.Height );
      }

      e.Bounds = newBounds;
    }

    private void CalculatorEditorManager_QueryFittedHeight( object sender, Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      // A fitted height of 150 falls inside the 125–200 clamp.
      e.FittedHeight = 150;
    }
    private void CalculatorViewerManager_QueryFittedWidth( object sender, Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      // A fitted width of 150 sits at the lower edge of the 150–250 clamp.
      e.FittedWidth = 150;
    }

    /// <summary>
    /// Unboxes the cell value as double and loads it into the calculator, so the cell must hold a
    /// double.
    /// </summary>
    private void CalculatorEditorManager_SettingControlValue( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.WinCalculator
      Xceed.Editors.WinCalculator calculator = ( Xceed.Editors.WinCalculator )e.Control;
      calculator.SetValue( ( double )e.Cell.Value );
    }

    /// <summary>
    /// Reads the calculator's value as a double back into the cell.
    /// </summary>
    private void CalculatorEditorManager_GettingControlValue( object sender, Xceed.Grid.Editors.GettingEditorControlValueEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.WinCalculator
      Xceed.Editors.WinCalculator calculator = ( Xceed.Editors.WinCalculator )e.Control;
      e.CellValue = calculator.GetValue( typeof( double ) );
    }

    /// <summary>
    /// Same double load for the viewer's cloned calculator, so the idle cell shows the current
    /// value.
    /// </summary>
    private void CalculatorViewerManager_SettingControlValue( object sender, Xceed.Grid.Viewers.CellViewerEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Editors.WinCalculator
      Xceed.Editors.WinCalculator calculator = ( Xceed.Editors.WinCalculator )e.Control;
      calculator.SetValue( ( double )e.Cell.Value );
    }
    #endregion

    #region Nested GridControl

    private void GridControlEditorManager_QueryFittedHeight( object sender, Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      // Fixed 110-pixel height, enough for a few nested rows below the header.
      e.FittedHeight = 110;
    }

    private void GridControlViewerManager_QueryFittedWidth( object sender, Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      // Fixed 150-pixel fitted width.
      e.FittedWidth = 150;
    }

    /// <summary>
    /// Clears any sorting on the inner grid when editing starts.
    /// </summary>
    private void GridControlEditorManager_ActivatingControl( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Grid.GridControl
      GridControl richGridControlRetreiver = ( GridControl )e.Control;

      //We won't sort row in such a small gridcontrol
      richGridControlRetreiver.SortedColumns.Clear();
    }

    /// <summary>
    /// Binds the cell's array to the viewer grid and splits the cell's inner width between its
    /// columns. Column 1 gets 50 pixels and column 0 the rest; for example, a 150-pixel column with
    /// one-pixel side borders leaves 148 − 50 = 98.
    /// </summary>
    private void GridControlViewerManager_SettingControlValue( object sender, Xceed.Grid.Viewers.CellViewerEventArgs e )
    {
      System.Array richCheckList = ( System.Array )e.Cell.Value;

      GridControl richGridControlViewer = ( GridControl )e.Control;
      richGridControlViewer.SetDataBinding( richCheckList, string.Empty );

      int width = e.Cell.ParentColumn.Width
        - e.Cell.Borders.Left
        - e.Cell.Borders.Right;

      //The columns have to be autofitted manually because it could not happen
      //before the nested gridcontrol was added to its parent.
      //Unfortunately, autofit does not work without a sort expression,
      //so we have to manually compute and setup the column widths
      //It is assumed the second column is only a bit color column
      richGridControlViewer.Columns[ 1 ].Width = 50;
      width -= 50;
      // When 50 or fewer pixels remain, column 0 gets width 0 rather than a negative value.
      if( width > 0 )
      {
        richGridControlViewer.Columns[ 0 ].Width = width;
      }
      else
      {
        //Even if it is not visible, we still need text to size to fit the needs of
        //of all columns in order to manage the horizontal scrolling.
        richGridControlViewer.Columns[ 0 ].Width = 0;
      }
    }

    /// <summary>
    /// Returns the grid's bound DataSource cast to System.Array as the new cell value.
    /// </summary>
    private void GridControlEditorManager_GettingControlValue( object sender, Xceed.Grid.Editors.GettingEditorControlValueEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Grid.GridControl
      GridControl richGridControlRetreiver = ( GridControl )e.Control;
      e.CellValue = ( System.Array )richGridControlRetreiver.DataSource;
    }

    /// <summary>
    /// Clears the sort, rebinds the cell's array and splits the widths as in the viewer handler, so
    /// the editor opens with the same layout.
    /// </summary>
    private void GridControlEditorManager_SettingControlValue( object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      System.Array richCheckList = ( System.Array )e.Cell.Value;

      //It is assumed "sender" is of type Xceed.Grid.GridControl
      GridControl richGridControlRetreiver = ( GridControl )e.Control;
      // The sort is cleared before binding, so the new rows are bound without a previous sort
      // applied.
      richGridControlRetreiver.SortedColumns.Clear();
      richGridControlRetreiver.SetDataBinding( richCheckList, string.Empty );

      int width = e.Cell.ParentColumn.Width
        - e.Cell.Borders.Left
        - e.Cell.Borders.Right;

      //The columns have to be autofitted manually because it could not happen
      //before the nested gridcontrol was added to its parent.
      //Unfortunately, autofit does not work without a sort expression,
      //so we have to manually compute and setup the column widths
      //It is assumed the second column is only a bit color column
      richGridControlRetreiver.Columns[ 1 ].Width = 50;
      width -= 50;
      if( width > 0 )
      {
        richGridControlRetreiver.Columns[ 0 ].Width = width;
      }
      else
      {
        //Even if it is not visible, we still need text to size to fit the needs of
        //of all columns in order to manage the horizontal scrolling.
        richGridControlRetreiver.Columns[ 0 ].Width = 0;
      }
    }

    #endregion


    /// <summary>
    /// Expects a Cell as sender and moves focus to that cell's editor control.
    /// </summary>
    private void ProgressBarCell_MouseDown( object sender, MouseEventArgs e )
    {
      //It is assumed "sender" is of type Xceed.Grid.Cell
      Cell cell = ( Cell )sender;

      cell.CellEditorControl.Focus();
    }
  }
}
