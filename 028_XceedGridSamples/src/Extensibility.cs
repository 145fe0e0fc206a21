/*
 * Loads a Northwind DataSet and binds its Orders table to an Xceed grid, showing a chosen set of
 * columns with image combo boxes for employees and shippers, a group-by row, a filter row and a
 * spacer row. Setup happens in the Load handler with m_fillingGrid raised, so value changes raised
 * while the grid fills are ignored. Afterwards, ending a row edit or changing the grouping
 * reapplies the filters, and changing a cell value rebuilds that column's filter choices. Those
 * handlers are attached during Load, after the filter row exists, so they only run once
 * m_filterRow is set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Editors;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;
using Xceed.Grid.Samples.SampleData;

namespace Xceed.Grid.Samples
{
    /// <summary>
    /// Displays the orders in a grid that can be grouped and filtered through a filter row.
    /// </summary>
    public class Extensibility : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Runs once for the type and reads the embedded PNG. The decoded bitmap is copied into a
        /// second Bitmap because a Bitmap built from a stream needs that stream kept open, and this
        /// stream is disposed when the using block ends.
        /// </summary>
        static Extensibility()
        {
            using ( System.IO.Stream stream = typeof( Xceed.Grid.Samples.Extensibility ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.user.png" ) )
            {
                UserImage = new System.Drawing.Bitmap( new System.Drawing.Bitmap( stream ) );
            }
        }

        /// <summary>
        /// Shared by every instance and used as the AnyImage of the employee filter cell.
        /// </summary>
        private static System.Drawing.Image UserImage;
        private XceedGridContainer gridContainer;
        private XceedOptionsContainer optionsContainer;
        private GridControl gridControl1;
        private Xceed.Grid.ColumnManagerRow columnManagerRow1;
        private Xceed.Grid.DataRow dataRowTemplate1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Data.DataSet m_northWindDataSet;
        private FilterRow m_filterRow;
        /// <summary>
        /// True only while Extensibility_Load configures the grid; cell_ValueChanged returns at
        /// once while it is set.
        /// </summary>
        private bool m_fillingGrid;


        /// <summary>
        /// If loading the sample data fails, a message box is shown and the exception is rethrown,
        /// so no control is built without its data.
        /// </summary>
        public Extensibility()
        {
            try
            {
                m_northWindDataSet = Xceed.Grid.Samples.SampleData.DataProvider.GetNorthwindDataSet();
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show( "An error occured loading the demo.Try downloading the demo package again or contact Xceed's Technical Support." );
                throw;
            }

            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary>
        /// The supplied DataSet must hold the Orders, Employees and Shippers tables that
        /// Extensibility_Load binds to.
        /// </summary>
        public Extensibility( System.Data.DataSet northWindDataSet )
        {
            // Save the specified DataSet
            m_northWindDataSet = northWindDataSet;

            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Owned components are released only on an explicit Dispose, not during finalization.
            if ( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
		
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gridContainer = new XceedGridContainer();
            this.gridControl1 = new Xceed.Grid.GridControl();
            this.dataRowTemplate1 = new Xceed.Grid.DataRow();
            this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
            this.optionsContainer = new XceedOptionsContainer();
            this.gridContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
            this.SuspendLayout();
            // 
            // gridContainer
            // 
            this.gridContainer.Controls.Add( this.gridControl1 );
            this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridContainer.Location = new System.Drawing.Point( 0, 8 );
            this.gridContainer.Name = "gridContainer";
            this.gridContainer.Size = new System.Drawing.Size( 934, 620 );
            this.gridContainer.TabIndex = 0;
            // 
            // gridControl1
            // 
            this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.FixedHeaderRows.Add( this.columnManagerRow1 );
            this.gridControl1.Location = new System.Drawing.Point( 2, 2 );
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.Size = new System.Drawing.Size( 930, 616 );
            this.gridControl1.TabIndex = 0;
            // 
            // optionsContainer
            // 
            this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
            this.optionsContainer.Location = new System.Drawing.Point( 0, 0 );
            this.optionsContainer.Name = "optionsContainer";
            this.optionsContainer.Size = new System.Drawing.Size( 934, 8 );
            this.optionsContainer.TabIndex = 1;
            // 
            // Extensibility
            // 
            this.Controls.Add( this.gridContainer );
            this.Controls.Add( this.optionsContainer );
            this.Name = "Extensibility";
            this.Size = new System.Drawing.Size( 934, 628 );
            this.Load += new System.EventHandler( this.Extensibility_Load );
            this.gridContainer.ResumeLayout( false );
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
            this.ResumeLayout( false );

        }
		
        #endregion

        /// <summary>
        /// Configures the grid in a fixed order: binding first so the columns exist, then column
        /// settings, then the filter and spacer rows, then column widths.
        /// </summary>
        private void Extensibility_Load( object sender, EventArgs e )
        {
            gridControl1.UIVirtualizationMode = UIVirtualizationMode.MaxRows;
            gridControl1.BeginInit();
            m_fillingGrid = true;
            // Inserted at index 0 so the group-by row sits above the column manager row added in
            // InitializeComponent.
            gridControl1.FixedHeaderRows.Insert( 0, new GroupByRow() );

            // Apply XceedGridContainer style to grid
            XceedGridContainer.SetGridStyle( gridControl1 );

			// Bind grid to our data
            gridControl1.SetDataBinding( m_northWindDataSet, "Orders" );
            // Handlers are attached after SetDataBinding, once the template's cells match the
            // bound columns.
            this.gridControl1.DataRowTemplate.EditEnded += new EventHandler( DataRowTemplate_EditEnded );

            // Each cell's ValueChanged goes to one handler, which uses the cell's FieldName to
            // find the matching filter cell.
            foreach ( Cell cell in this.gridControl1.DataRowTemplate.Cells )
                cell.ValueChanged += new EventHandler( this.cell_ValueChanged );

            this.gridControl1.RowSelectorPane.Width = 32;
            this.gridControl1.DataRowTemplate.Height = 26;

            this.gridControl1.SingleClickEdit = true;

            // These columns stay bound and can still be filtered; they are only hidden from view.
            this.gridControl1.Columns[ "CustomerID" ].Visible = false;
            this.gridControl1.Columns[ "Freight" ].Visible = false;
            this.gridControl1.Columns[ "RequiredDate" ].Visible = false;
            this.gridControl1.Columns[ "ShipAddress" ].Visible = false;
            this.gridControl1.Columns[ "ShipCity" ].Visible = false;
            this.gridControl1.Columns[ "ShipPostalCode" ].Visible = false;
            this.gridControl1.Columns[ "ShippedDate" ].Visible = false;
            this.gridControl1.Columns[ "ShipName" ].Visible = false;

            // Set visible columns 
            gridControl1.Columns[ "OrderID" ].VisibleIndex = 0;
            gridControl1.Columns[ "OrderID" ].HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
            gridControl1.Columns[ "EmployeeID" ].VisibleIndex = 1;
            gridControl1.Columns[ "OrderDate" ].VisibleIndex = 2;
            gridControl1.Columns[ "ShipCountry" ].VisibleIndex = 3;
            gridControl1.Columns[ "ShipVia" ].VisibleIndex = 4;

            // The viewer and editor use the same table, value field, image field and display
            // format, so a cell looks the same shown and edited. The 24 by 24 image fits the 26
            // pixel row height set above.
            ComboBoxViewer employeeIDViewer = new ComboBoxViewer(
                m_northWindDataSet, "Employees",
                "EmployeeID", "Photo",
                ImageArea.Near, new Size( 24, 24 ),
                "%FirstName%" );

            ComboBoxEditor employeeIDEditor = new ComboBoxEditor(
                m_northWindDataSet, "Employees",
                "EmployeeID", "Photo",
                ImagePosition.Near, new Size( 24, 24 ),
                "%FirstName%" );

            // Sized for a list of employees with photos; the shipper list below is shorter, at 60
            // pixels.
            employeeIDEditor.TemplateControl.DropDownSize = new Size( 150, 225 );
            XceedGridContainer.SetWinComboBoxStyle( employeeIDEditor.TemplateControl );

            ComboBoxViewer shipViaViewer = new ComboBoxViewer(
                m_northWindDataSet, "Shippers",
                "ShipperID", "%CompanyName%" );

            ComboBoxEditor shipViaEditor = new ComboBoxEditor(
                m_northWindDataSet, "Shippers",
                "ShipperID", "%CompanyName%" );

            shipViaEditor.TemplateControl.DropDownSize = new Size( 150, 60 );
            XceedGridContainer.SetWinComboBoxStyle( shipViaEditor.TemplateControl );

            this.gridControl1.Columns[ "EmployeeID" ].Title = "Employee";
            this.gridControl1.Columns[ "EmployeeID" ].CellViewerManager = employeeIDViewer;
            this.gridControl1.Columns[ "EmployeeID" ].CellEditorManager = employeeIDEditor;
            this.gridControl1.Columns[ "EmployeeID" ].HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;

            this.gridControl1.Columns[ "ShipVia" ].CellViewerManager = shipViaViewer;
            this.gridControl1.Columns[ "ShipVia" ].CellEditorManager = shipViaEditor;
            this.gridControl1.Columns[ "ShipVia" ].HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;

            this.gridControl1.EndInit();

            // We add a filter row so the user can apply filters to items in the grid
            this.m_filterRow = new FilterRow();
            this.m_filterRow.Height = 32;
            // Fixed header rows end up in this order: group-by row, column manager row, filter
            // row, spacer row.
            this.gridControl1.FixedHeaderRows.Add( this.m_filterRow );

            // We add a spacer row so that it is a bit easier on the eyes
            SpacerRow spacerRow = new SpacerRow();
            spacerRow.Height = 4;
            this.gridControl1.FixedHeaderRows.Add( spacerRow );

            // Builds a new Font from the filter row's current font with only its style changed to
            // Regular.
            m_filterRow.Font = new Font( m_filterRow.Font, FontStyle.Regular );

            // Apply the XceedGridContainer style to the filterrow combo boxes and specify the anyImage
            ( (FilterCell)this.m_filterRow.Cells[ "EmployeeID" ] ).AnyImage = UserImage;

            // The cast assumes the editor template of every filter cell is a WinComboBox.
            foreach ( FilterCell filterCell in this.m_filterRow.Cells )
            {
                XceedGridContainer.SetWinComboBoxStyle( ( WinComboBox )filterCell.CellEditorManager.TemplateControl );
            }

            ( ( WinComboBox )this.m_filterRow.Cells[ "ShipVia" ].CellEditorManager.TemplateControl ).DropDownSize = new Size( 150, 75 );

            // Initialze the filter row
            this.m_filterRow.FillFilters();

            // Attached only now, so a grouping change can never reach a null m_filterRow.
            gridControl1.GroupingUpdated += new System.EventHandler( gridControl1_GroupingUpdated );

            // fit columns
            foreach ( Column c in this.gridControl1.Columns )
            {
                // Hidden columns keep their width. For example, a fitted width of 80 and a scroll
                // bar width of 17 give 80 + 17 + 24 = 121.
                if ( c.Visible )
                    c.Width = c.GetFittedWidth() + System.Windows.Forms.SystemInformation.VerticalScrollBarWidth + 24;
            }

            // From here on, cell value changes rebuild filter lists.
            m_fillingGrid = false;
        }


        /// <summary>
        /// Reapplies the current filters so that group contents reflect them after regrouping.
        /// </summary>
        private void gridControl1_GroupingUpdated( object sender, System.EventArgs e )
        {
            // Grouping changed so we re-apply the filters to make sure the group
            // items that should be visible are.
            this.m_filterRow.ApplyFilters();
        }

        /// <summary>
        /// After a row edit, the filters run again so a row that no longer matches them is hidden.
        /// </summary>
        private void DataRowTemplate_EditEnded( object sender, EventArgs e )
        {
            this.m_filterRow.ApplyFilters();
        }

        /// <summary>
        /// Fires for changes in any data cell, but does nothing while the grid is being filled.
        /// </summary>
        private void cell_ValueChanged( object sender, EventArgs e )
        {
            if ( m_fillingGrid )
                return;

            Cell cell = ( Cell )sender;

            // The filter row has a cell for each field, looked up here by the changed cell's field
            // name.
            FilterCell filterCell = this.m_filterRow.Cells[ cell.FieldName ] as FilterCell;

            // The cell's value in the grid has changed so we need to refresh
            // the valid list of filter choices
            filterCell.FillFilterList();
        }
    }
}
