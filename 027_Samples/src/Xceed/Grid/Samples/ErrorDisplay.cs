/*
 * A user control that binds a grid to the OrderDetails table and groups it by OrderID. It seeds a
 * few rows with out-of-range values, then marks each Quantity, UnitPrice and Discount cell that
 * fails its range check by setting the cell's ErrorDescription. Check boxes above the grid toggle
 * ErrorBehaviors flags, three mutually exclusive boxes pick the ErrorBlinkStyle, and a numeric box
 * sets ErrorBlinkRate; each change reruns ValidateGridControl. During editing, LeavingEdit flags a
 * bad pending value, while EditLeft and the row's EditCanceled recheck the stored value and clear
 * errors that now pass. The data set is loaded when the control is constructed, but the grid is
 * bound only when the Load event fires.
 */
#region Using directives

using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Xceed.Editors;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;

using Xceed.Grid.Samples;

#endregion

namespace Xceed.Grid.Samples
{
  public class ErrorDisplay : UserControl
  {
    /// <summary>
    /// Loads the sample data set itself; if loading fails, InitializeComponent never runs and the
    /// control is not created.
    /// </summary>
    public ErrorDisplay()
    {
      try
      {
        m_northWindDataSet = SampleData.DataProvider.GetNorthwindDataSet();
      }
      catch
      {
        // The message is shown first, then the bare throw rethrows the original exception with its
        // stack trace intact.
        MessageBox.Show( "An error occured loading the demo." +
          "Try downloading the demo package again or contact Xceed's Technical Support." );
        throw;
      }

      InitializeComponent();
    }

    /// <summary>
    /// Stores the given data set as is; nothing reads it until the Load event binds the grid.
    /// </summary>
    public ErrorDisplay( DataSet northWindDataSet )
    {
      m_northWindDataSet = northWindDataSet;
      InitializeComponent();
    }

    /// <summary>
    /// The components container is released only on managed disposal (disposing true); base
    /// disposal runs in both cases.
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
    /// Designer layout: a 112-pixel options strip is docked at the top and the grid fills the rest.
    /// Every Checked state and the blink rate are assigned before their handlers are attached, so
    /// these starting values raise no handler. The grid keeps its own ErrorBehaviors,
    /// ErrorBlinkStyle and ErrorBlinkRate until the user changes a control.
    /// </summary>
    private void InitializeComponent()
    {
      this.optionsContainer = new Xceed.Grid.Samples.XceedOptionsContainer();
      this.groupBoxErrorBehaviors = new Xceed.Grid.Samples.XceedGroupBox();
      this.checkBoxRowColor = new Xceed.Editors.WinCheckBox();
      this.checkBoxRowToolTip = new Xceed.Editors.WinCheckBox();
      this.checkBoxRowBlink = new Xceed.Editors.WinCheckBox();
      this.label1 = new System.Windows.Forms.Label();
      this.checkBoxCellBlink = new Xceed.Editors.WinCheckBox();
      this.checkBoxCellColor = new Xceed.Editors.WinCheckBox();
      this.checkBoxCellToolTip = new Xceed.Editors.WinCheckBox();
      this.checkBoxRowSelectorIcon = new Xceed.Editors.WinCheckBox();
      this.checkBoxRowSelectorBlink = new Xceed.Editors.WinCheckBox();
      this.checkBoxRowSelectorToolTip = new Xceed.Editors.WinCheckBox();
      this.lblRow = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.groupBoxErrorBlinkRate = new Xceed.Grid.Samples.XceedGroupBox();
      this.lblms = new System.Windows.Forms.Label();
      this.numericErrorBlinkRate = new Xceed.Editors.WinNumericTextBox();
      this.groupBoxErrorBlinkStyle = new Xceed.Grid.Samples.XceedGroupBox();
      this.radioButtonNever = new Xceed.Editors.WinCheckBox();
      this.radioButtonAlways = new Xceed.Editors.WinCheckBox();
      this.radioButtonIfDifferentError = new Xceed.Editors.WinCheckBox();
      this.gridContainer = new Xceed.Grid.Samples.XceedGridContainer();
      this.gridControl1 = new Xceed.Grid.GridControl();
      this.dataRowTemplate1 = new Xceed.Grid.DataRow();
      this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
      this.optionsContainer.SuspendLayout();
      this.groupBoxErrorBehaviors.SuspendLayout();
      this.groupBoxErrorBlinkRate.SuspendLayout();
      ( (System.ComponentModel.ISupportInitialize)( this.numericErrorBlinkRate ) ).BeginInit();
      this.groupBoxErrorBlinkStyle.SuspendLayout();
      this.gridContainer.SuspendLayout();
      ( (System.ComponentModel.ISupportInitialize)( this.gridControl1 ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize)( this.dataRowTemplate1 ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize)( this.columnManagerRow1 ) ).BeginInit();
      this.SuspendLayout();
      // 
      // optionsContainer
      // 
      this.optionsContainer.Controls.Add( this.groupBoxErrorBehaviors );
      this.optionsContainer.Controls.Add( this.groupBoxErrorBlinkRate );
      this.optionsContainer.Controls.Add( this.groupBoxErrorBlinkStyle );
      this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
      this.optionsContainer.Location = new System.Drawing.Point( 0, 0 );
      this.optionsContainer.Name = "optionsContainer";
      this.optionsContainer.Size = new System.Drawing.Size( 800, 112 );
      this.optionsContainer.TabIndex = 1;
      // 
      // groupBoxErrorBehaviors
      // 
      this.groupBoxErrorBehaviors.Controls.Add( this.checkBoxRowColor );
      this.groupBoxErrorBehaviors.Controls.Add( this.checkBoxRowToolTip );
      this.groupBoxErrorBehaviors.Controls.Add( this.checkBoxRowBlink );
      this.groupBoxErrorBehaviors.Controls.Add( this.label1 );
      this.groupBoxErrorBehaviors.Controls.Add( this.checkBoxCellBlink );
      this.groupBoxErrorBehaviors.Controls.Add( this.checkBoxCellColor );
      this.groupBoxErrorBehaviors.Controls.Add( this.checkBoxCellToolTip );
      this.groupBoxErrorBehaviors.Controls.Add( this.checkBoxRowSelectorIcon );
      this.groupBoxErrorBehaviors.Controls.Add( this.checkBoxRowSelectorBlink );
      this.groupBoxErrorBehaviors.Controls.Add( this.checkBoxRowSelectorToolTip );
      this.groupBoxErrorBehaviors.Controls.Add( this.lblRow );
      this.groupBoxErrorBehaviors.Controls.Add( this.label2 );
      this.groupBoxErrorBehaviors.Location = new System.Drawing.Point( 0, 0 );
      this.groupBoxErrorBehaviors.Name = "groupBoxErrorBehaviors";
      this.groupBoxErrorBehaviors.Size = new System.Drawing.Size( 424, 104 );
      this.groupBoxErrorBehaviors.TabIndex = 0;
      this.groupBoxErrorBehaviors.TabStop = false;
      this.groupBoxErrorBehaviors.Text = "Activate/Deactivate visual cues for errors";
      // 
      // checkBoxRowColor
      // 
      this.checkBoxRowColor.Checked = false;
      this.checkBoxRowColor.CheckState = System.Windows.Forms.CheckState.Unchecked;
      this.checkBoxRowColor.Location = new System.Drawing.Point( 136, 64 );
      this.checkBoxRowColor.Name = "checkBoxRowColor";
      this.checkBoxRowColor.Size = new System.Drawing.Size( 112, 16 );
      this.checkBoxRowColor.TabIndex = 4;
      this.checkBoxRowColor.Text = "Change color";
      this.checkBoxRowColor.CheckedChanged += new System.EventHandler( this.checkBoxRowColor_CheckedChanged );
      // 
      // checkBoxRowToolTip
      // 
      this.checkBoxRowToolTip.Checked = false;
      this.checkBoxRowToolTip.CheckState = System.Windows.Forms.CheckState.Unchecked;
      this.checkBoxRowToolTip.Location = new System.Drawing.Point( 136, 80 );
      this.checkBoxRowToolTip.Name = "checkBoxRowToolTip";
      this.checkBoxRowToolTip.Size = new System.Drawing.Size( 112, 16 );
      this.checkBoxRowToolTip.TabIndex = 7;
      this.checkBoxRowToolTip.Text = "Show tool tip";
      this.checkBoxRowToolTip.CheckedChanged += new System.EventHandler( this.checkBoxRowToolTip_CheckedChanged );
      // 
      // checkBoxRowBlink
      // 
      this.checkBoxRowBlink.Checked = false;
      this.checkBoxRowBlink.CheckState = System.Windows.Forms.CheckState.Unchecked;
      this.checkBoxRowBlink.Location = new System.Drawing.Point( 136, 48 );
      this.checkBoxRowBlink.Name = "checkBoxRowBlink";
      this.checkBoxRowBlink.Size = new System.Drawing.Size( 112, 16 );
      this.checkBoxRowBlink.TabIndex = 1;
      this.checkBoxRowBlink.Text = "Blink";
      this.checkBoxRowBlink.CheckedChanged += new System.EventHandler( this.checkBoxRowBlink_CheckedChanged );
      // 
      // label1
      // 
      this.label1.Font = new System.Drawing.Font( "Verdana", 8.25F, System.Drawing.FontStyle.Bold );
      this.label1.Location = new System.Drawing.Point( 133, 24 );
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size( 100, 16 );
      this.label1.TabIndex = 10;
      this.label1.Text = "Entire row";
      // 
      // checkBoxCellBlink
      // 
      this.checkBoxCellBlink.Checked = true;
      this.checkBoxCellBlink.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxCellBlink.Location = new System.Drawing.Point( 280, 48 );
      this.checkBoxCellBlink.Name = "checkBoxCellBlink";
      this.checkBoxCellBlink.Size = new System.Drawing.Size( 112, 16 );
      this.checkBoxCellBlink.TabIndex = 2;
      this.checkBoxCellBlink.Text = "Blink";
      this.checkBoxCellBlink.CheckedChanged += new System.EventHandler( this.checkBoxCellBlink_CheckedChanged );
      // 
      // checkBoxCellColor
      // 
      this.checkBoxCellColor.Checked = true;
      this.checkBoxCellColor.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxCellColor.Location = new System.Drawing.Point( 280, 64 );
      this.checkBoxCellColor.Name = "checkBoxCellColor";
      this.checkBoxCellColor.Size = new System.Drawing.Size( 112, 16 );
      this.checkBoxCellColor.TabIndex = 5;
      this.checkBoxCellColor.Text = "Change color";
      this.checkBoxCellColor.CheckedChanged += new System.EventHandler( this.checkBoxCellColor_CheckedChanged );
      // 
      // checkBoxCellToolTip
      // 
      this.checkBoxCellToolTip.Checked = true;
      this.checkBoxCellToolTip.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxCellToolTip.Location = new System.Drawing.Point( 280, 80 );
      this.checkBoxCellToolTip.Name = "checkBoxCellToolTip";
      this.checkBoxCellToolTip.Size = new System.Drawing.Size( 112, 16 );
      this.checkBoxCellToolTip.TabIndex = 8;
      this.checkBoxCellToolTip.Text = "Show tool tip";
      this.checkBoxCellToolTip.CheckedChanged += new System.EventHandler( this.checkBoxCellToolTip_CheckedChanged );
      // 
      // checkBoxRowSelectorIcon
      // 
      this.checkBoxRowSelectorIcon.Checked = true;
      this.checkBoxRowSelectorIcon.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxRowSelectorIcon.Location = new System.Drawing.Point( 11, 64 );
      this.checkBoxRowSelectorIcon.Name = "checkBoxRowSelectorIcon";
      this.checkBoxRowSelectorIcon.Size = new System.Drawing.Size( 117, 16 );
      this.checkBoxRowSelectorIcon.TabIndex = 3;
      this.checkBoxRowSelectorIcon.Text = "Show icon";
      this.checkBoxRowSelectorIcon.CheckedChanged += new System.EventHandler( this.checkBoxRowSelectorIcon_CheckedChanged );
      // 
      // checkBoxRowSelectorBlink
      // 
      this.checkBoxRowSelectorBlink.Checked = true;
      this.checkBoxRowSelectorBlink.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxRowSelectorBlink.Location = new System.Drawing.Point( 11, 48 );
      this.checkBoxRowSelectorBlink.Name = "checkBoxRowSelectorBlink";
      this.checkBoxRowSelectorBlink.Size = new System.Drawing.Size( 117, 16 );
      this.checkBoxRowSelectorBlink.TabIndex = 0;
      this.checkBoxRowSelectorBlink.Text = "Blink";
      this.checkBoxRowSelectorBlink.CheckedChanged += new System.EventHandler( this.checkBoxRowSelectorBlink_CheckedChanged );
      // 
      // checkBoxRowSelectorToolTip
      // 
      this.checkBoxRowSelectorToolTip.Checked = true;
      this.checkBoxRowSelectorToolTip.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxRowSelectorToolTip.Location = new System.Drawing.Point( 11, 80 );
      this.checkBoxRowSelectorToolTip.Name = "checkBoxRowSelectorToolTip";
      this.checkBoxRowSelectorToolTip.Size = new System.Drawing.Size( 117, 16 );
      this.checkBoxRowSelectorToolTip.TabIndex = 6;
      this.checkBoxRowSelectorToolTip.Text = "Show tool tip";
      this.checkBoxRowSelectorToolTip.CheckedChanged += new System.EventHandler( this.checkBoxRowSelectorToolTip_CheckedChanged );
      // 
      // lblRow
      // 
      this.lblRow.Font = new System.Drawing.Font( "Verdana", 8.25F, System.Drawing.FontStyle.Bold );
      this.lblRow.Location = new System.Drawing.Point( 8, 24 );
      this.lblRow.Name = "lblRow";
      this.lblRow.Size = new System.Drawing.Size( 100, 16 );
      this.lblRow.TabIndex = 9;
      this.lblRow.Text = "Row selector";
      // 
      // label2
      // 
      this.label2.Font = new System.Drawing.Font( "Verdana", 8.25F, System.Drawing.FontStyle.Bold );
      this.label2.Location = new System.Drawing.Point( 277, 24 );
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size( 100, 16 );
      this.label2.TabIndex = 11;
      this.label2.Text = "Cell";
      // 
      // groupBoxErrorBlinkRate
      // 
      this.groupBoxErrorBlinkRate.Controls.Add( this.lblms );
      this.groupBoxErrorBlinkRate.Controls.Add( this.numericErrorBlinkRate );
      this.groupBoxErrorBlinkRate.Location = new System.Drawing.Point( 592, 0 );
      this.groupBoxErrorBlinkRate.Name = "groupBoxErrorBlinkRate";
      this.groupBoxErrorBlinkRate.Size = new System.Drawing.Size( 144, 104 );
      this.groupBoxErrorBlinkRate.TabIndex = 2;
      this.groupBoxErrorBlinkRate.TabStop = false;
      this.groupBoxErrorBlinkRate.Text = "Change blink rate ";
      // 
      // lblms
      // 
      this.lblms.AutoSize = true;
      this.lblms.Location = new System.Drawing.Point( 96, 26 );
      this.lblms.Name = "lblms";
      this.lblms.Size = new System.Drawing.Size( 27, 16 );
      this.lblms.TabIndex = 1;
      this.lblms.Text = "(ms)";
      // 
      // numericErrorBlinkRate
      // 
      this.numericErrorBlinkRate.AllowDropDown = false;
      // 
      // numericErrorBlinkRate.TextBoxArea
      // 
      this.numericErrorBlinkRate.Controls.Add( this.numericErrorBlinkRate.TextBoxArea );
      this.numericErrorBlinkRate.DataType = typeof( int );
      this.numericErrorBlinkRate.DropDownButton = null;
      // 
      // numericErrorBlinkRate.DropDownControl
      // 
      this.numericErrorBlinkRate.DropDownControl.CausesValidation = false;
      this.numericErrorBlinkRate.DropDownControl.Size = new System.Drawing.Size( 135, 110 );
      this.numericErrorBlinkRate.DropDownControl.TabIndex = 0;
      this.numericErrorBlinkRate.Location = new System.Drawing.Point( 11, 24 );
      this.numericErrorBlinkRate.Name = "numericErrorBlinkRate";
      this.numericErrorBlinkRate.NullValue = -1;
      this.numericErrorBlinkRate.Size = new System.Drawing.Size( 85, 20 );
      this.numericErrorBlinkRate.TabIndex = 0;
      // 
      // numericErrorBlinkRate.TextBoxArea
      // 
      this.numericErrorBlinkRate.TextBoxArea.Name = "";
      this.numericErrorBlinkRate.TextBoxArea.TabIndex = 0;
      this.numericErrorBlinkRate.Value = 250;
      this.numericErrorBlinkRate.ValueChanged += new System.EventHandler( this.numericErrorBlinkRate_ValueChanged );
      // 
      // groupBoxErrorBlinkStyle
      // 
      this.groupBoxErrorBlinkStyle.Controls.Add( this.radioButtonNever );
      this.groupBoxErrorBlinkStyle.Controls.Add( this.radioButtonAlways );
      this.groupBoxErrorBlinkStyle.Controls.Add( this.radioButtonIfDifferentError );
      this.groupBoxErrorBlinkStyle.Location = new System.Drawing.Point( 432, 0 );
      this.groupBoxErrorBlinkStyle.Name = "groupBoxErrorBlinkStyle";
      this.groupBoxErrorBlinkStyle.Size = new System.Drawing.Size( 152, 104 );
      this.groupBoxErrorBlinkStyle.TabIndex = 1;
      this.groupBoxErrorBlinkStyle.TabStop = false;
      this.groupBoxErrorBlinkStyle.Text = "Change blink style";
      // 
      // radioButtonNever
      // 
      this.radioButtonNever.Checked = false;
      this.radioButtonNever.CheckState = System.Windows.Forms.CheckState.Unchecked;
      this.radioButtonNever.Location = new System.Drawing.Point( 11, 56 );
      this.radioButtonNever.Name = "radioButtonNever";
      this.radioButtonNever.Size = new System.Drawing.Size( 128, 16 );
      this.radioButtonNever.TabIndex = 2;
      this.radioButtonNever.Text = "Never";
      this.radioButtonNever.CheckedChanged += new System.EventHandler( this.radioButtonNever_CheckedChanged );
      // 
      // radioButtonAlways
      // 
      this.radioButtonAlways.Checked = false;
      this.radioButtonAlways.CheckState = System.Windows.Forms.CheckState.Unchecked;
      this.radioButtonAlways.Location = new System.Drawing.Point( 11, 40 );
      this.radioButtonAlways.Name = "radioButtonAlways";
      this.radioButtonAlways.Size = new System.Drawing.Size( 128, 16 );
      this.radioButtonAlways.TabIndex = 1;
      this.radioButtonAlways.Text = "Always";
      this.radioButtonAlways.CheckedChanged += new System.EventHandler( this.radioButtonAlways_CheckedChanged );
      // 
      // radioButtonIfDifferentError
      // 
      this.radioButtonIfDifferentError.Checked = true;
      this.radioButtonIfDifferentError.CheckState = System.Windows.Forms.CheckState.Checked;
      this.radioButtonIfDifferentError.Location = new System.Drawing.Point( 11, 24 );
      this.radioButtonIfDifferentError.Name = "radioButtonIfDifferentError";
      this.radioButtonIfDifferentError.Size = new System.Drawing.Size( 128, 16 );
      this.radioButtonIfDifferentError.TabIndex = 0;
      this.radioButtonIfDifferentError.Text = "If different error";
      this.radioButtonIfDifferentError.CheckedChanged += new System.EventHandler( this.radioButtonIfDifferentError_CheckedChanged );
      // 
      // gridContainer
      // 
      this.gridContainer.Controls.Add( this.gridControl1 );
      this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridContainer.Location = new System.Drawing.Point( 0, 112 );
      this.gridContainer.Name = "gridContainer";
      this.gridContainer.Size = new System.Drawing.Size( 800, 488 );
      this.gridContainer.TabIndex = 0;
      // 
      // gridControl1
      // 
      this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
      this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridControl1.FixedHeaderRows.Add( this.columnManagerRow1 );
      this.gridControl1.Location = new System.Drawing.Point( 2, 2 );
      this.gridControl1.Name = "gridControl1";
      this.gridControl1.Size = new System.Drawing.Size( 796, 484 );
      this.gridControl1.TabIndex = 0;
      // 
      // ErrorDisplay
      // 
      this.Controls.Add( this.gridContainer );
      this.Controls.Add( this.optionsContainer );
      this.Name = "ErrorDisplay";
      this.Size = new System.Drawing.Size( 800, 600 );
      this.Load += new System.EventHandler( this.ErrorDisplay_Load );
      this.optionsContainer.ResumeLayout( false );
      this.groupBoxErrorBehaviors.ResumeLayout( false );
      this.groupBoxErrorBlinkRate.ResumeLayout( false );
      ( (System.ComponentModel.ISupportInitialize)( this.numericErrorBlinkRate ) ).EndInit();
      this.groupBoxErrorBlinkStyle.ResumeLayout( false );
      this.gridContainer.ResumeLayout( false );
      ( (System.ComponentModel.ISupportInitialize)( this.gridControl1 ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize)( this.dataRowTemplate1 ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize)( this.columnManagerRow1 ) ).EndInit();
      this.ResumeLayout( false );

    }

    //
    // Event handling
    //
    private void ErrorDisplay_Load( object sender, System.EventArgs e )
    {
      // Binding is deferred to Load, so both constructors only store the data set.
      InitializeGridControl();
    }

    private void InitializeGridControl()
    {
      // Column setup is batched between BeginInit and the EndInit below. The ProductID width is
      // fitted only after EndInit, once its viewer and editor are in place.
      this.gridControl1.BeginInit();

      // The columns come from the OrderDetails fields; OrderID is hidden because the rows are
      // grouped by it below.
      this.gridControl1.SetDataBinding( m_northWindDataSet, "OrderDetails" );
      this.gridControl1.Columns[ "OrderID" ].Visible = false;

      Group groupOrderID = new Group( "OrderID" );

      this.gridControl1.GroupTemplates.Add( groupOrderID );
      // Applies the group template just added, so rows are grouped by OrderID.
      this.gridControl1.UpdateGrouping();

      XceedGridContainer.SetGridStyle( this.gridControl1 );

      ( (CellRow)this.gridControl1.DataRowTemplate ).EditCanceled += new EventHandler( this.DataRowTemplate_EditCanceled );

      // Handlers are attached to the row template and its cells, not to individual data rows.
      foreach( Cell cell in ( (CellRow)this.gridControl1.DataRowTemplate ).Cells )
      {
        cell.LeavingEdit += new LeavingEditEventHandler( this.cell_LeavingEdit );
        cell.EditLeft += new EditLeftEventHandler( this.cell_EditLeft );
      }

      this.gridControl1.Columns[ "ProductID" ].VisibleIndex = 0;

      // The cell keeps the ProductID key, while the viewer and the combo editor show the matching
      // Products row through its ProductName field.
      this.gridControl1.Columns[ "ProductID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Products", "ProductID", "%ProductName%" );
      Xceed.Grid.Editors.ComboBoxEditor comboBoxEditor = new Xceed.Grid.Editors.ComboBoxEditor( m_northWindDataSet, "Products", "ProductID", "%ProductName%" );
      XceedGridContainer.SetWinComboBoxStyle( comboBoxEditor.TemplateControl );
      this.gridControl1.Columns[ "ProductID" ].CellEditorManager = comboBoxEditor;
      this.gridControl1.Columns[ "ProductID" ].HorizontalAlignment = HorizontalAlignment.Left;

      this.gridControl1.Columns[ "Quantity" ].VisibleIndex = 1;

      this.gridControl1.Columns[ "UnitPrice" ].VisibleIndex = 2;
      // Standard .NET format strings: "c" shows currency, and "p" (below) shows a fraction as a
      // percentage, so a Discount of 0.05 appears as 5% and 1.1 as 110%.
      this.gridControl1.Columns[ "UnitPrice" ].FormatSpecifier = "c";

      this.gridControl1.Columns[ "Discount" ].VisibleIndex = 3;
      this.gridControl1.Columns[ "Discount" ].FormatSpecifier = "p";

      this.gridControl1.EndInit();
      this.gridControl1.Columns[ "ProductID" ].Width = this.gridControl1.Columns[ "ProductID" ].GetFittedWidth();

      // Rows are taken in sorted display order, and indexes up to 7 require at least eight rows.
      // The seeded values each break one rule: -999 quantity and -5.99 or -10.99 price fall below
      // 0, 1.1 discount is not below 1, and -0.5 discount is below 0. Row 3 ends up with two bad
      // cells.
      Xceed.Grid.Collections.ReadOnlyDataRowList dataRowList = this.gridControl1.GetSortedDataRows( true );

      ( (CellRow)dataRowList[ 0 ] ).Cells[ "Quantity" ].Value = -999;
      ( (CellRow)dataRowList[ 2 ] ).Cells[ "UnitPrice" ].Value = -5.99;
      ( (CellRow)dataRowList[ 3 ] ).Cells[ "Discount" ].Value = 1.1;
      ( (CellRow)dataRowList[ 3 ] ).Cells[ "UnitPrice" ].Value = -10.99;
      ( (CellRow)dataRowList[ 6 ] ).Cells[ "Quantity" ].Value = -999;
      ( (CellRow)dataRowList[ 7 ] ).Cells[ "Discount" ].Value = -0.5;


      // Runs once after seeding, so the bad cells are flagged as soon as the grid appears.
      this.ValidateGridControl();
    }

    /// <summary>
    /// Checks e.NewValue, the value about to be stored. The validators only set an error on
    /// failure, so this handler never clears one. Other columns, such as ProductID, are ignored.
    /// </summary>
    private void cell_LeavingEdit( object sender, LeavingEditEventArgs e )
    {
      Cell cell = (Cell)sender;

      switch( cell.ParentColumn.FieldName )
      {
        case "Quantity":
          this.ValidateQuantity( cell, e.NewValue );
          break;
        case "UnitPrice":
          this.ValidateUnitPrice( cell, e.NewValue );
          break;
        case "Discount":
          this.ValidateDiscount( cell, e.NewValue );
          break;
      }
    }

    /// <summary>
    /// Rechecks the value actually stored after editing. validationState starts as true, so a cell
    /// outside the three checked columns also has its error reset.
    /// </summary>
    private void cell_EditLeft( object sender, EditLeftEventArgs e )
    {
      Cell cell = (Cell)sender;
      bool validationState = true;

      switch( cell.ParentColumn.FieldName )
      {
        case "Quantity":
          validationState = this.ValidateQuantity( cell, cell.Value );
          break;
        case "UnitPrice":
          validationState = this.ValidateUnitPrice( cell, cell.Value );
          break;
        case "Discount":
          validationState = this.ValidateDiscount( cell, cell.Value );
          break;
      }

      if( validationState )
      {
        cell.ResetErrorDescription();
      }
    }

    /// <summary>
    /// After a cancel the cells hold their previous values again; each of the three is rechecked,
    /// and only those that pass are cleared.
    /// </summary>
    private void DataRowTemplate_EditCanceled( object sender, EventArgs e )
    {
      DataRow dataRow = (DataRow)sender;

      if( this.ValidateQuantity( dataRow.Cells[ "Quantity" ], dataRow.Cells[ "Quantity" ].Value ) )
      {
        dataRow.Cells[ "Quantity" ].ResetErrorDescription();
      }

      if( this.ValidateUnitPrice( dataRow.Cells[ "UnitPrice" ], dataRow.Cells[ "UnitPrice" ].Value ) )
      {
        dataRow.Cells[ "UnitPrice" ].ResetErrorDescription();
      }

      if( this.ValidateDiscount( dataRow.Cells[ "Discount" ], dataRow.Cells[ "Discount" ].Value ) )
      {
        dataRow.Cells[ "Discount" ].ResetErrorDescription();
      }
    }

    /// <summary>
    /// Convert.ChangeType turns the value into an int. Null, DBNull, non-numeric text or an
    /// out-of-range number throws, which is reported as "Field is required." For example, -999
    /// converts fine but fails the check below. On success no error is set, so clearing is left to
    /// the caller.
    /// </summary>
    private bool ValidateQuantity( Cell cell, object value )
    {
      try
      {
        int quantity = (int)Convert.ChangeType( value, typeof( int ) );

        if( ( quantity < 0 ) )
        {
          cell.ErrorDescription = "Must be greater than or equal to 0.";
          return false;
        }
      }
      catch
      {
        cell.ErrorDescription = "Field is required.";
        return false;
      }

      return true;
    }


    /// <summary>
    /// Same pattern as ValidateQuantity but converts to double: -5.99 fails, while 0 and any
    /// positive price pass.
    /// </summary>
    private bool ValidateUnitPrice( Cell cell, object value )
    {
      try
      {
        double unitPrice = (double)Convert.ChangeType( value, typeof( double ) );

        if( ( unitPrice < 0 ) )
        {
          cell.ErrorDescription = "Must be greater than or equal to 0.";
          return false;
        }
      }
      catch
      {
        cell.ErrorDescription = "Field is required.";
        return false;
      }

      return true;
    }

    /// <summary>
    /// Accepts the half-open range 0 to 1, where 1 is excluded: 0.999 passes, exactly 1 or 1.1
    /// fails the upper check, and -0.5 fails the lower check. A value that cannot convert gets the
    /// required message.
    /// </summary>
    private bool ValidateDiscount( Cell cell, object value )
    {
      try
      {
        float discount = (float)Convert.ChangeType( value, typeof( float ) );

        if( discount < 0f )
        {
          cell.ErrorDescription = "Must be greater than or equal to 0 ( 0% ).";
          return false;
        }

        if( discount >= 1 )
        {
          cell.ErrorDescription = "Must be less than 1 ( 100% ).";
          return false;

        }
      }
      catch
      {
        cell.ErrorDescription = "Field is required.";
        return false;
      }

      return true;
    }


    /// <summary>
    /// First clears every cell of every row, including columns that are not validated, then
    /// validates in a second pass. Each failing cell thus ends up with exactly one current error,
    /// and stale errors from earlier settings are removed.
    /// </summary>
    private void ValidateGridControl()
    {
      int nbRow = this.gridControl1.DataRows.Count;

      for( int i = 0; i < nbRow; i++ )
      {
        DataRow dataRow = this.gridControl1.DataRows[ i ];

        foreach( Cell cell in dataRow.Cells )
          cell.ResetErrorDescription();
      }

      for( int i = 0; i < nbRow; i++ )
      {
        DataRow dataRow = this.gridControl1.DataRows[ i ];

        this.ValidateQuantity( dataRow.Cells[ "Quantity" ], dataRow.Cells[ "Quantity" ].Value );
        this.ValidateUnitPrice( dataRow.Cells[ "UnitPrice" ], dataRow.Cells[ "UnitPrice" ].Value );
        this.ValidateDiscount( dataRow.Cells[ "Discount" ], dataRow.Cells[ "Discount" ].Value );
      }
      // Repaints the grid so changed error descriptions and behaviors show at once.
      this.gridControl1.Invalidate();
    }

    //
    // Check box handler
    //
    private void checkBoxRowSelectorBlink_CheckedChanged( object sender, System.EventArgs e )
    {
      // The |= sets only this flag, and &= ~ clears only this flag, so the other error cues stay
      // as they are. All nine check box handlers follow this pattern.
      if( this.checkBoxRowSelectorBlink.Checked )
      {
        this.gridControl1.ErrorBehaviors |= ErrorBehaviors.RowSelectorBlink;
      }
      else
      {
        this.gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowSelectorBlink;
      }

      this.ValidateGridControl();
    }

    private void checkBoxRowSelectorIcon_CheckedChanged( object sender, System.EventArgs e )
    {
      if( this.checkBoxRowSelectorIcon.Checked )
      {
        this.gridControl1.ErrorBehaviors |= ErrorBehaviors.RowSelectorIcon;
      }
      else
      {
        this.gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowSelectorIcon;
      }
      this.ValidateGridControl();
    }

    private void checkBoxRowSelectorToolTip_CheckedChanged( object sender, System.EventArgs e )
    {
      if( this.checkBoxRowSelectorToolTip.Checked )
      {
        this.gridControl1.ErrorBehaviors |= ErrorBehaviors.RowSelectorToolTip;
      }
      else
      {
        this.gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowSelectorToolTip;
      }
      this.ValidateGridControl();
    }

    private void checkBoxRowBlink_CheckedChanged( object sender, System.EventArgs e )
    {
      if( this.checkBoxRowBlink.Checked )
      {
        this.gridControl1.ErrorBehaviors |= ErrorBehaviors.RowBlink;
      }
      else
      {
        this.gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowBlink;
      }
      this.ValidateGridControl();
    }

    private void checkBoxRowColor_CheckedChanged( object sender, System.EventArgs e )
    {
      if( this.checkBoxRowColor.Checked )
      {
        this.gridControl1.ErrorBehaviors |= ErrorBehaviors.RowColor;
      }
      else
      {
        this.gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowColor;
      }
      this.ValidateGridControl();
    }

    private void checkBoxRowToolTip_CheckedChanged( object sender, System.EventArgs e )
    {
      if( this.checkBoxRowToolTip.Checked )
      {
        this.gridControl1.ErrorBehaviors |= ErrorBehaviors.RowToolTip;
      }
      else
      {
        this.gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowToolTip;
      }
      this.ValidateGridControl();
    }

    private void checkBoxCellBlink_CheckedChanged( object sender, System.EventArgs e )
    {
      if( this.checkBoxCellBlink.Checked )
      {
        this.gridControl1.ErrorBehaviors |= ErrorBehaviors.CellBlink;
      }
      else
      {
        this.gridControl1.ErrorBehaviors &= ~ErrorBehaviors.CellBlink;
      }
      this.ValidateGridControl();
    }

    private void checkBoxCellColor_CheckedChanged( object sender, System.EventArgs e )
    {
      if( this.checkBoxCellColor.Checked )
      {
        this.gridControl1.ErrorBehaviors |= ErrorBehaviors.CellColor;
      }
      else
      {
        this.gridControl1.ErrorBehaviors &= ~ErrorBehaviors.CellColor;
      }
      this.ValidateGridControl();
    }

    private void checkBoxCellToolTip_CheckedChanged( object sender, System.EventArgs e )
    {
      if( this.checkBoxCellToolTip.Checked )
      {
        this.gridControl1.ErrorBehaviors |= ErrorBehaviors.CellToolTip;
      }
      else
      {
        this.gridControl1.ErrorBehaviors &= ~ErrorBehaviors.CellToolTip;
      }
      this.ValidateGridControl();
    }

    //
    // Radio button handler
    //
    private void radioButtonIfDifferentError_CheckedChanged( object sender, System.EventArgs e )
    {
      // The three boxes behave as radio buttons: checking one unchecks the other two. Unchecking a
      // box that was checked raises its own handler, which skips the style assignment and only
      // revalidates. If the user unchecks the selected box, none is checked and the grid keeps its
      // last style.
      if( this.radioButtonIfDifferentError.Checked )
      {
        this.radioButtonAlways.Checked = false;
        this.radioButtonNever.Checked = false;

        this.gridControl1.ErrorBlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
      }
      this.ValidateGridControl();
    }

    private void radioButtonAlways_CheckedChanged( object sender, System.EventArgs e )
    {
      if( this.radioButtonAlways.Checked )
      {
        this.radioButtonIfDifferentError.Checked = false;
        this.radioButtonNever.Checked = false;

        this.gridControl1.ErrorBlinkStyle = ErrorBlinkStyle.AlwaysBlink;
      }
      this.ValidateGridControl();
    }

    private void radioButtonNever_CheckedChanged( object sender, System.EventArgs e )
    {
      if( this.radioButtonNever.Checked )
      {
        this.radioButtonAlways.Checked = false;
        this.radioButtonIfDifferentError.Checked = false;

        this.gridControl1.ErrorBlinkStyle = ErrorBlinkStyle.NeverBlink;
      }
      this.ValidateGridControl();
    }

    private void numericErrorBlinkRate_ValueChanged( object sender, System.EventArgs e )
    {
      // Zero and negative values are ignored, including the configured NullValue of -1 for an
      // empty box, so the grid keeps its previous rate. For example, typing 500 sets a 500 ms
      // rate.
      int value = (int)this.numericErrorBlinkRate.Value;
      if( value > 0 )
      {
        this.gridControl1.ErrorBlinkRate = value;
        this.ValidateGridControl();
      }
    }


    /// <summary>
    /// Released in Dispose when disposing is true.
    /// </summary>
    private System.ComponentModel.Container components = null;

    private XceedGridContainer gridContainer;
    private Xceed.Grid.GridControl gridControl1;
    private XceedOptionsContainer optionsContainer;
    private XceedGroupBox groupBoxErrorBlinkStyle;
    private XceedGroupBox groupBoxErrorBlinkRate;
    private Xceed.Grid.ColumnManagerRow columnManagerRow1;
    private Xceed.Grid.DataRow dataRowTemplate1;
    private Xceed.Editors.WinCheckBox checkBoxRowSelectorBlink;
    private Xceed.Editors.WinCheckBox checkBoxRowSelectorIcon;
    private Xceed.Editors.WinCheckBox checkBoxRowSelectorToolTip;
    private XceedGroupBox groupBoxErrorBehaviors;
    private Xceed.Editors.WinCheckBox checkBoxCellBlink;
    private Xceed.Editors.WinCheckBox checkBoxCellColor;
    private Xceed.Editors.WinCheckBox checkBoxCellToolTip;
    private Xceed.Editors.WinCheckBox radioButtonIfDifferentError;
    private Xceed.Editors.WinCheckBox radioButtonAlways;
    private Xceed.Editors.WinCheckBox radioButtonNever;
    private Xceed.Editors.WinNumericTextBox numericErrorBlinkRate;
    private Xceed.Editors.WinCheckBox checkBoxRowToolTip;
    private Xceed.Editors.WinCheckBox checkBoxRowColor;
    private Xceed.Editors.WinCheckBox checkBoxRowBlink;
    private System.Windows.Forms.Label lblms;
    private System.Windows.Forms.Label lblRow;

    /// <summary>
    /// Set by either constructor and read in InitializeGridControl for both the OrderDetails
    /// binding and the Products lookups.
    /// </summary>
    private DataSet m_northWindDataSet;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
  }
}
