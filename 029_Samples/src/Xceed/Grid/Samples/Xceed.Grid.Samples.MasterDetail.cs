using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using Xceed.Editors;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;
using Xceed.Grid.Samples.SampleData;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// A simple user control that demonstrates various use of master/detail relations.	
	/// </summary>
	public class MasterDetail : System.Windows.Forms.UserControl
	{
		const string FolderDetailGridTag = "Folders";
		const string FileDetailGridTag = "Files";

		/// <summary>
		/// Each icon is loaded from resources and redrawn at 16x16. The column widths below add 1
		/// to this, giving 17.
		/// </summary>
		readonly static Bitmap DriveIcon  = new Bitmap( new Bitmap( typeof( Xceed.Grid.Samples.Images.ResourceLocator ), "Drive.ico" ), 16, 16 );
		readonly static Bitmap ClosedFolderIcon = new Bitmap( new Bitmap( typeof( Xceed.Grid.Samples.Images.ResourceLocator ), "ClosedFolder.ico" ), 16, 16 );
		readonly static Bitmap OpenFolderIcon = new Bitmap( new Bitmap( typeof( Xceed.Grid.Samples.Images.ResourceLocator ), "OpenFolder.ico" ), 16, 16 );
		readonly static Bitmap FileIcon = new Bitmap( new Bitmap( typeof( Xceed.Grid.Samples.Images.ResourceLocator ), "File.ico" ), 16, 16 );

		private XceedGroupBox groupBox;
		private XceedGridContainer gridContainer;
		private XceedOptionsContainer optionsContainer;
		private Xceed.Grid.GridControl gridControl1;
		private Xceed.Grid.GroupByRow groupByRow1;
		private Xceed.Grid.ColumnManagerRow columnManagerRow1;
		private Xceed.Grid.DataRow dataRowTemplate1;
		private Xceed.Editors.WinComboBox winComboBoxMasterDetailStyle;
		private Xceed.Editors.WinButton dropDownButton1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		DataSet m_northWindDataSet;

		public MasterDetail()
		{
			// If the sample data cannot be loaded, the user is told and the exception is rethrown,
			// so the control is never built without its data set.
			try
			{
				m_northWindDataSet = DataProvider.GetNorthwindDataSet();
			}
			catch
			{
				MessageBox.Show( "An error occured loading the demo." +
					"Try downloading the demo package again or contact Xceed's Technical Support." );
				throw;
			}

			// Runs after the data set is assigned; nothing in it reads the data set.
			InitializeComponent();
		}

		// Added for the Visuals to work in the Win32 designer
		public MasterDetail( DataSet northWindDataSet )
		{
			m_northWindDataSet = northWindDataSet;

			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox = new Xceed.Grid.Samples.XceedGroupBox();
			this.winComboBoxMasterDetailStyle = new Xceed.Editors.WinComboBox();
			this.dropDownButton1 = new Xceed.Editors.WinButton();
			this.gridContainer = new Xceed.Grid.Samples.XceedGridContainer();
			this.gridControl1 = new Xceed.Grid.GridControl();
			this.dataRowTemplate1 = new Xceed.Grid.DataRow();
			this.groupByRow1 = new Xceed.Grid.GroupByRow();
			this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
			this.optionsContainer = new Xceed.Grid.Samples.XceedOptionsContainer();
			this.groupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxMasterDetailStyle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxMasterDetailStyle.DropDownControl)).BeginInit();
			this.winComboBoxMasterDetailStyle.SuspendLayout();
			this.gridContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
			this.optionsContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.winComboBoxMasterDetailStyle);
			this.groupBox.Location = new System.Drawing.Point(0, 0);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(312, 48);
			this.groupBox.TabIndex = 0;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Select master/detail demonstration type";
			// 
			// winComboBoxMasterDetailStyle
			//          
			this.winComboBoxMasterDetailStyle.AllowFreeText = false;
			this.winComboBoxMasterDetailStyle.Columns.AddRange( new Xceed.Editors.ColumnInfo[] {
        new Xceed.Editors.ColumnInfo("Column1", typeof(string), 150, -1, Xceed.Editors.ColumnSortDirection.None, true)} );
			this.winComboBoxMasterDetailStyle.Controls.Add( this.winComboBoxMasterDetailStyle.TextBoxArea );
			this.winComboBoxMasterDetailStyle.Controls.Add( this.dropDownButton1 );
			this.winComboBoxMasterDetailStyle.DropDownButton = this.dropDownButton1;
			this.winComboBoxMasterDetailStyle.DropDownControl.TabIndex = 0;
			this.winComboBoxMasterDetailStyle.Items.Add( new Xceed.Editors.ComboBoxItem(new object[] {
        "Synchronized detail grids"} ) );
			this.winComboBoxMasterDetailStyle.Items.Add( new Xceed.Editors.ComboBoxItem(new object[] {
        "Independent detail grids"} ) );
			this.winComboBoxMasterDetailStyle.Items.Add( new Xceed.Editors.ComboBoxItem(new object[] {
        "Advanced treeview example"} ) );
			this.winComboBoxMasterDetailStyle.Location = new System.Drawing.Point(8, 21);
			this.winComboBoxMasterDetailStyle.Name = "winComboBoxMasterDetailStyle";
			this.winComboBoxMasterDetailStyle.TabIndex = 0;
			this.winComboBoxMasterDetailStyle.TextBoxArea.HideCaret = true;
			this.winComboBoxMasterDetailStyle.TextBoxArea.Name = "";
			this.winComboBoxMasterDetailStyle.TextBoxArea.ReadOnly = true;
			this.winComboBoxMasterDetailStyle.TextBoxArea.SelectOnFocus = true;
			this.winComboBoxMasterDetailStyle.TextBoxArea.TabIndex = 0;
			// 
			// dropDownButton1
			// 
			this.dropDownButton1.BackColor = System.Drawing.SystemColors.Control;
			this.dropDownButton1.CanSelect = false;
			this.dropDownButton1.CausesValidation = false;
			this.dropDownButton1.ButtonType = new Xceed.Editors.ButtonType( Xceed.Editors.ButtonBackgroundImageType.Full, Xceed.Editors.ButtonImageType.ComboBox );
			this.dropDownButton1.Dock = System.Windows.Forms.DockStyle.Right;
			this.dropDownButton1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dropDownButton1.Location = new System.Drawing.Point(197, 0);
			this.dropDownButton1.Name = "dropDownButton1";
			this.dropDownButton1.Size = new System.Drawing.Size(17, 18);
			this.dropDownButton1.TabIndex = 1;
			// 
			// gridContainer
			// 
			this.gridContainer.Controls.Add(this.gridControl1);
			this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridContainer.Location = new System.Drawing.Point(0, 56);
			this.gridContainer.Name = "gridContainer";
			this.gridContainer.Size = new System.Drawing.Size(934, 572);
			this.gridContainer.TabIndex = 0;
			// 
			// gridControl1
			//          
			this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
			this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControl1.FixedHeaderRows.Add(this.groupByRow1);
			this.gridControl1.FixedHeaderRows.Add(this.columnManagerRow1);
			this.gridControl1.Location = new System.Drawing.Point(2, 2);
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.Size = new System.Drawing.Size(930, 568);
			this.gridControl1.TabIndex = 0;
			// 
			// optionsContainer
			// 
			this.optionsContainer.Controls.Add(this.groupBox);
			this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionsContainer.Location = new System.Drawing.Point(0, 0);
			this.optionsContainer.Name = "optionsContainer";
			this.optionsContainer.Size = new System.Drawing.Size(934, 56);
			this.optionsContainer.TabIndex = 1;
			// 
			// MasterDetail
			// 
			this.Controls.Add(this.gridContainer);
			this.Controls.Add(this.optionsContainer);
			this.Name = "MasterDetail";
			this.Size = new System.Drawing.Size(934, 628);
			this.Load += new System.EventHandler(this.MasterDetail_Load);
			this.groupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxMasterDetailStyle.DropDownControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxMasterDetailStyle)).EndInit();
			this.winComboBoxMasterDetailStyle.ResumeLayout(false);
			this.gridContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
			this.optionsContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The handler is hooked before SelectedIndex is set, so setting index 0 goes through it
		/// and loads the first demo.
		/// </summary>
		private void MasterDetail_Load( object sender, System.EventArgs e )
		{
			// note: we do it in this event so the non-designer code is place at the end of this file.
			this.winComboBoxMasterDetailStyle.SelectedIndexChanged += new System.EventHandler( this.winComboBoxMasterDetailStyle_SelectedIndexChanged );

			// This loads also the first demo
			this.winComboBoxMasterDetailStyle.SelectedIndex = 0;
		}

		/// <summary>
		/// Load the first masterdetail demonstration
		/// </summary>
		private void LoadSynchronizedGrid()
		{
			// The grid is set up between BeginInit and EndInit; rows are only reached after
			// EndInit.
			gridControl1.BeginInit();

			// The selection handler clears the grid before each loader, so every loader adds its
			// own header rows.
			gridControl1.FixedHeaderRows.Add( new GroupByRow() );
			gridControl1.FixedHeaderRows.Add( new ColumnManagerRow() );

			// set grid style
			XceedGridContainer.SetGridStyle( gridControl1 );

			// FIRST LEVEL
			// enable synchronization
			gridControl1.SynchronizeDetailGrids = true;

			// set the datasource
			gridControl1.SetDataBinding( m_northWindDataSet, "Shippers" );

			// SECOND LEVEL

			DetailGrid firstDetailGrid = new DetailGrid();

			// set the databinding to the right relation
			firstDetailGrid.SetDataBinding( m_northWindDataSet, "Shippers.ShippersOrders" );

			// don't forget to add the ColumnManagerRow so we actually see the column if we desire
			firstDetailGrid.HeaderRows.Add( new ColumnManagerRow() );

			// start collapsed
			firstDetailGrid.Collapsed = true;

			// set grid style
			XceedGridContainer.SetGridStyle( firstDetailGrid );

			// THIRD LEVEL
			DetailGrid secondDetailGrid = new DetailGrid();

			// set the databinding to the right relation
			secondDetailGrid.SetDataBinding( m_northWindDataSet, "Shippers.ShippersOrders.OrdersOrderDetails" );

			// don't forget to add the ColumnManagerRow so we actually see the column if we desire
			secondDetailGrid.HeaderRows.Add( new ColumnManagerRow() );

			// start collapsed
			secondDetailGrid.Collapsed = true;

			// set grid style
			XceedGridContainer.SetGridStyle( secondDetailGrid );

			// set the titles rows
			gridControl1.Title = "Shippers";
			firstDetailGrid.Title = "Orders";
			secondDetailGrid.Title = "Details";

			// add the grids to the grid templates collection
			gridControl1.DetailGridTemplates.Add( firstDetailGrid );
			// Nesting the second template under the first gives three levels. The relation path
			// above must follow the same chain of relations.
			firstDetailGrid.DetailGridTemplates.Add( secondDetailGrid );

			gridControl1.UpdateDetailGrids();

			// customize the grid a little

			gridControl1.Columns[ "ShipperID" ].Visible = false;
			gridControl1.Columns[ "CompanyName" ].Width = 500;
			gridControl1.Columns[ "CompanyName" ].Title = "Shipping company";

			firstDetailGrid.Columns[ "EmployeeID" ].Visible = false;
			firstDetailGrid.Columns[ "Freight" ].Visible = false;
			firstDetailGrid.Columns[ "RequiredDate" ].Visible = false;
			firstDetailGrid.Columns[ "ShipAddress" ].Visible = false;
			firstDetailGrid.Columns[ "ShipCity" ].Visible = false;
			firstDetailGrid.Columns[ "ShipPostalCode" ].Visible = false;
			firstDetailGrid.Columns[ "ShipRegion" ].Visible = false;
			firstDetailGrid.Columns[ "ShippedDate" ].Visible = false;
			firstDetailGrid.Columns[ "ShipVia" ].Visible = false;
			firstDetailGrid.Columns[ "ShipName" ].Visible = false;

			firstDetailGrid.Columns[ "OrderID" ].VisibleIndex = 0;

			// show the name of the customer in its viewer 
			ComboBoxEditor customerEditor = new ComboBoxEditor( m_northWindDataSet, "Customers", "CustomerID", "%CompanyName%" );
			XceedGridContainer.SetWinComboBoxStyle( customerEditor.TemplateControl );

			firstDetailGrid.Columns[ "CustomerID" ].CellEditorManager = customerEditor;
			firstDetailGrid.Columns[ "CustomerID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Customers",
				"CustomerID", "%CompanyName%" );
			firstDetailGrid.Columns[ "CustomerID" ].Title = "Company";

			// Each detail row's OrderID is the same as its parent order row's, so it is hidden.
			secondDetailGrid.Columns[ "OrderID" ].Visible = false;		 

			// show the name of the product in its viewer 
			ComboBoxEditor productEditor = new ComboBoxEditor( m_northWindDataSet, "Products", "ProductID", "%ProductName%" );
			XceedGridContainer.SetWinComboBoxStyle( productEditor.TemplateControl );

			secondDetailGrid.Columns[ "ProductID" ].CellEditorManager = productEditor;
			secondDetailGrid.Columns[ "ProductID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Products",
				"ProductID", "%ProductName%" );
			secondDetailGrid.Columns[ "ProductID" ].HorizontalAlignment = HorizontalAlignment.Left;
			secondDetailGrid.Columns[ "ProductID" ].Title = "Product";
			secondDetailGrid.Columns[ "ProductID" ].VisibleIndex = 0;
			secondDetailGrid.Columns[ "Quantity" ].VisibleIndex = 1;
			secondDetailGrid.Columns[ "UnitPrice" ].VisibleIndex = 2;
			secondDetailGrid.Columns[ "Discount" ].VisibleIndex = 3;
			// "c" formats the price as currency.
			secondDetailGrid.Columns[ "UnitPrice" ].FormatSpecifier = "c";

			secondDetailGrid.Title = "Products";

			gridControl1.EndInit();

			// expand the detail grids
			gridControl1.DataRows[ 0 ].DetailGrids[ 0 ].Collapsed = false;
			gridControl1.DataRows[ 0 ].DetailGrids[ 0 ].DataRows[ 1 ].DetailGrids[ 0 ].Collapsed = false;
			gridControl1.DataRows[ 0 ].DetailGrids[ 0 ].DataRows[ 3 ].DetailGrids[ 0 ].Collapsed = false;

			// ajust the width of the column according to their editor
			gridControl1.DataRows[ 0 ].DetailGrids[ 0 ].Columns[ "CustomerID" ].Width =
				gridControl1.DataRows[ 0 ].DetailGrids[ 0 ].Columns[ "CustomerID" ].GetFittedWidth( );
			gridControl1.DataRows[ 0 ].DetailGrids[ 0 ].DataRows[ 0 ].DetailGrids[ 0 ].Columns[ "ProductID" ].Width =
				gridControl1.DataRows[ 0 ].DetailGrids[ 0 ].DataRows[ 0 ].DetailGrids[ 0 ].Columns[ "ProductID" ].GetFittedWidth( );
		}

		/// <summary>
		/// Load the second masterdetail demonstration
		/// </summary>
		private void LoadUnsynchronisedGrid()
		{
			gridControl1.BeginInit();

			gridControl1.FixedHeaderRows.Add( new GroupByRow() );
			gridControl1.FixedHeaderRows.Add( new ColumnManagerRow() );

			// set grid style
			XceedGridContainer.SetGridStyle( gridControl1 );

			// FIRST LEVEL
			// disable synchronization
			gridControl1.SynchronizeDetailGrids = false;

			// we wont bind the grid to any datasource

			// create the column that will hold our task
			gridControl1.Columns.Add( new Column( "Task", typeof(string) ) );
			gridControl1.Columns[ "Task" ].Width = 650;

			// SECOND LEVEL - Detail grid
			DetailGrid detailGrid = new DetailGrid();

			// don't forget to add the ColumnManagerRow so we actually see the columns if we desire
			detailGrid.HeaderRows.Add( new ColumnManagerRow() );

			gridControl1.DetailGridTemplates.Add( detailGrid );
			// The selection handler unhooks this before every load, so choosing this demo again
			// does not attach it twice.
			gridControl1.InitializingDetailGrid += new InitializingDetailGridEventHandler( this.gridControl1_InitializingDetailGrid );

			gridControl1.UpdateDetailGrids();

			// add some datarows

			DataRow dataRow = gridControl1.DataRows.AddNew();

			// These strings must match the ones tested in gridControl1_InitializingDetailGrid; any
			// other value gets the contacts list.
			dataRow.Cells[ "Task" ].Value = "Chores";
			dataRow.EndEdit();

			dataRow = gridControl1.DataRows.AddNew();

			dataRow.Cells[ "Task" ].Value = "GroceryList";
			dataRow.EndEdit();

			dataRow = gridControl1.DataRows.AddNew();

			dataRow.Cells[ "Task" ].Value = "Contacts";
			dataRow.EndEdit();

			gridControl1.EndInit();
		}

		/// <summary>
		/// Load the third masterdetail demonstration.
		/// Very similar to a basic treeview
		/// </summary>
		private void LoadTreeview()
		{	     
			// Since this third example is more of a "treeview", we will remove 
			// uneeded visual references (lines)
			gridControl1.FixedColumnSplitter.Visible = false;
			// Lines and the row selector are hidden so the grid reads like a tree.
			gridControl1.GridLineColor = Color.Transparent;
			gridControl1.RowSelectorPane.Visible = false;

			// We will set the selection to only one datarow (optionnal).
			gridControl1.SelectionMode = SelectionMode.One;

			// Create the columns we are going to be using.
			Column driveIconColumn = new Column( "DriveIcon", typeof( Bitmap ) );
			Column nameColumn = new Column( "Name", typeof( string ) );

			gridControl1.Columns.Add( driveIconColumn );
			gridControl1.Columns.Add( nameColumn );

			driveIconColumn.CellViewerManager.ImagePadding = new Xceed.UI.Margins( 0 );

			gridControl1.AllowCellNavigation = false;

			// Go through all the logical drives and create the datarows
			foreach( string drive in Directory.GetLogicalDrives() )
			{
				// create a new datarow
				DataRow dataRow = gridControl1.DataRows.AddNew();
                
				// set the values for the datarow's cells
				dataRow.Cells[ "DriveIcon" ].Value = DriveIcon;
				// The drive root string is the start of every path that GetCompletePath builds.
				dataRow.Cells[ "Name" ].Value = drive;

				// finish the addition of the datarow
				dataRow.EndEdit();
			}

			// Icon width plus 1, so 17 pixels.
			driveIconColumn.Width = DriveIcon.Width + 1; 
			nameColumn.Width = nameColumn.GetFittedWidth();

			// create detail grids
			gridControl1.DetailGridTemplates.Add( this.CreateFolderDetailGrid() );
			gridControl1.DetailGridTemplates.Add( this.CreateFileDetailGrid() );

			// Unsynchronized, so each row's detail grids are filled on their own when expanded.
			gridControl1.SynchronizeDetailGrids = false;

			gridControl1.UpdateDetailGrids();
		}

		/// <summary>
		/// Eventhandler for the CollapsedChanged event
		/// </summary>
		private void DetailGrid_CollapsedChanged( object sender, EventArgs e )
		{
			DetailGrid detailGrid = sender as DetailGrid;

			if( detailGrid.Collapsed )
			{
				// Collapsing only swaps the icon; the rows stay until the next expansion clears
				// them.
				if( ( string )detailGrid.Tag == FolderDetailGridTag &&
					detailGrid.ParentDataRow != null )
				{
					// Change the icon of the parent datarow
					Cell folderIconCell = detailGrid.ParentDataRow.Cells[ "FolderIcon" ];

					// Drive rows carry DriveIcon rather than FolderIcon, so the parent row may not
					// offer this cell.
					if( folderIconCell != null )
						folderIconCell.Value = ClosedFolderIcon;
				}
			}
			else
			{
				// Rows are dropped and re-read on every expansion, so the view follows the disk
				// and a second expansion does not append duplicates.
				detailGrid.DataRows.Clear();

				// get the complete path of this detail grid
				string completePath = this.GetCompletePath( detailGrid );

				// create a directoryinfo instance out of it
				DirectoryInfo detailFolder = new DirectoryInfo( completePath );

				// Tag is set only by CreateFolderDetailGrid and CreateFileDetailGrid, and it
				// decides which fill method runs.
				if( ( string )detailGrid.Tag == FolderDetailGridTag )
				{
					// fill the datarows as folders
					this.FillFolderDetailGrid( detailGrid, detailFolder );

					if( detailGrid.ParentDataRow != null )
					{
						// Change the icon of the parent datarow
						Cell folderIconCell = detailGrid.ParentDataRow.Cells[ "FolderIcon" ];

						if( folderIconCell != null )
							folderIconCell.Value = OpenFolderIcon;
					}
				}

                if ((string)detailGrid.Tag == FileDetailGridTag)
        		{
                    this.FillFileDetailGrid(detailGrid, detailFolder);
        		}
        
                // show the plus/minus button if the detail grid is visible and contains datarow
				ShowPlusMinus showPlusMinus = ShowPlusMinus.Never;

				// The expander is kept if any detail grid of the same parent row, folders or
				// files, has rows. Only when all of them are empty is it set to Never.
				foreach( DetailGrid currentDetailGrid in detailGrid.ParentDataRow.DetailGrids )
				{
					if( currentDetailGrid.DataRows.Count != 0 )
					{
						showPlusMinus = ShowPlusMinus.Always;
						break;
					}						
				}

				if( showPlusMinus != detailGrid.ParentDataRow.ShowPlusMinus )
					detailGrid.ParentDataRow.ShowPlusMinus = showPlusMinus;
			}
		}

		/// <summary>
		/// Create a detail grid to show the folders
		/// </summary>
		private DetailGrid CreateFolderDetailGrid()
		{
			// A fresh instance on every call, because each expanded level creates the templates
			// for the next one; only expanded levels are ever built, not the whole disk tree.
			DetailGrid folderDetailGrid = new DetailGrid();

			// remove unneded screen elements
			folderDetailGrid.FixedColumnSplitter.Visible = false;

			folderDetailGrid.Tag = FolderDetailGridTag;

			// start collapsed
			folderDetailGrid.Collapsed = true;

			folderDetailGrid.TopMargin.Height = 4;
			folderDetailGrid.BottomMargin.Height = 4;

			// create the FolderIcon and Name column
			Column folderIconColumn = new Column( "FolderIcon", typeof( Bitmap ) );
			Column nameColumn = new Column( "Name", typeof( string ) );

			folderIconColumn.CellViewerManager.ImagePadding = new Xceed.UI.Margins( 0 );

			folderDetailGrid.Columns.Add( folderIconColumn );
			folderDetailGrid.Columns.Add( nameColumn );

			folderDetailGrid.AllowCellNavigation = false;

			folderIconColumn.Width = ClosedFolderIcon.Width + 1; 

			// This handler fills the grid on expansion; without it, folder grids stay empty.
			folderDetailGrid.CollapsedChanged += new EventHandler( this.DetailGrid_CollapsedChanged );

			// this detail grid does not really need the column manager row, so none is assigned
			// to it

			return folderDetailGrid;
		}

		/// <summary>
		/// Create a detail grid to show the files contained inside folders
		/// </summary>
		private DetailGrid CreateFileDetailGrid()
		{
			DetailGrid fileDetailGrid = new DetailGrid();

			// remove unneded screen elements
			fileDetailGrid.FixedColumnSplitter.Visible = false;

			fileDetailGrid.Tag = FileDetailGridTag;

			// start collapsed
			fileDetailGrid.Collapsed = true;

			fileDetailGrid.TopMargin.Height = 5;
			fileDetailGrid.BottomMargin.Height = 5;

			// create a column manager row so we can add fake headers for the columns inside
			// a folder virtual representation.
			ColumnManagerRow columnManagerRow = new ColumnManagerRow();
			fileDetailGrid.HeaderRows.Add( columnManagerRow );

			fileDetailGrid.CollapsedChanged += new EventHandler( this.DetailGrid_CollapsedChanged );
    
			// create the FileIcon, Name, FileDate and FileSize column
			Column fileIconColumn = new Column( "FileIcon", typeof( Bitmap ) );
			Column nameColumn = new Column( "Name", typeof( string ) );
			Column fileDateColumn = new Column( "FileDate", typeof( DateTime ) );
			Column fileSizeColumn = new Column( "FileSize", typeof( long ) );

			fileDetailGrid.Columns.Add( fileIconColumn );
			fileDetailGrid.Columns.Add( nameColumn );
			fileDetailGrid.Columns.Add( fileDateColumn );
			fileDetailGrid.Columns.Add( fileSizeColumn );

			fileIconColumn.CellViewerManager.ImagePadding = new Xceed.UI.Margins( 0 );

			nameColumn.Title = "Name";
			fileDateColumn.Title = "Date Modified";
			fileSizeColumn.Title = "Size";

			// we never want to see the FileIcon header
			( ( Cell )columnManagerRow.Cells[ "FileIcon" ] ).Visible = false;

			fileDetailGrid.AllowCellNavigation = false;

			// we disable the resize feature of the column
			fileIconColumn.MaxWidth = FileIcon.Width + 1; 
			fileIconColumn.MinWidth = FileIcon.Width + 1; 

			return fileDetailGrid;
		}

		/// <summary>
		/// Fill the specified detailgrid with all folders contained in the specified folder parameter
		/// </summary>
		private void FillFolderDetailGrid( DetailGrid detailGrid, DirectoryInfo detailFolder )
		{
			// Templates are rebuilt on every expansion so each new folder row gets its own folder
			// and file child grids one level deeper; clearing first keeps a re-expanded folder
			// from collecting duplicate templates.
			detailGrid.DetailGridTemplates.Clear();
			detailGrid.DetailGridTemplates.Add( this.CreateFolderDetailGrid() );
			detailGrid.DetailGridTemplates.Add( this.CreateFileDetailGrid() );
			// Applied before the rows below are added, so those rows pick up the new templates.
			detailGrid.UpdateDetailGrids();

			try
			{
				// Access failures end up in the catch below, which hides the whole grid instead of
				// showing only part of the folder.
				DirectoryInfo[] directoryArray = detailFolder.GetDirectories();

				if( directoryArray.Length == 0 )
				{
					// Hide the detail grid since it has no folders
					detailGrid.Visible = false;
				}
				else
				{
					detailGrid.Visible = true;

					foreach( DirectoryInfo directory in directoryArray )
					{
						// create a new datarow
						DataRow dataRow = detailGrid.DataRows.AddNew();
                
						// set the values for the datarow's cells
						dataRow.Cells[ "FolderIcon" ].Value = ClosedFolderIcon;
						dataRow.Cells[ "Name" ].Value = directory.Name;

						// finish the addition of the datarow
						dataRow.EndEdit();
					}

					// adjust the column's width
					Column nameColumn = detailGrid.Columns[ "Name" ];
					nameColumn.Width = nameColumn.GetFittedWidth();
				}
			}
			catch
			{
				// the folder either contains not valid folders or some folder are unaccessible.
				// Since we cant simply ignores folders since we dont know what is inside of it
				// we simply remove all the detail grids (stop the expansion/hide the detail grid).
				detailGrid.Visible = false;
			}
		}

		/// <summary>
		/// Fill the specified detailgrid with all files contained in the specified folder parameter
		/// </summary>
		private void FillFileDetailGrid( DetailGrid detailGrid, DirectoryInfo detailFolder )
		{
			try
			{
				// File grids get no templates, so file rows never expand.
				FileInfo[] fileArray = detailFolder.GetFiles();

				if( fileArray.Length == 0 )
				{
					// Hide the detail grid since it has no files
					detailGrid.Visible = false;
				}
				else
				{
					detailGrid.Visible = true;

					foreach( FileInfo file in fileArray )
					{
						// create a new datarow
						DataRow dataRow = detailGrid.DataRows.AddNew();
                
						// set the values for the datarow's cells
						dataRow.Cells[ "FileIcon" ].Value = FileIcon;
						dataRow.Cells[ "Name" ].Value = file.Name;
						dataRow.Cells[ "FileDate" ].Value = file.LastWriteTime;
						// Length is in bytes and fits the long column.
						dataRow.Cells[ "FileSize" ].Value = file.Length;

						// finish the addition of the datarow
						dataRow.EndEdit();
					}
				}
			}
			catch
			{
				// the folder either contains not valid folders or some folder are unaccessible.
				// Since we cant simply ignores folders since we dont know what is inside of it
				// we simply remove all the detail grids (stop the expansion/hide the detail grid).
				detailGrid.Visible = false;
			}
		}

		/// <summary>
		/// Get the complete path (the virtual folder path) starting at the specified detailgrid
		/// </summary>
		private string GetCompletePath( DetailGrid detailGrid )
		{
			string path = string.Empty;

			// Walks up through parent grids, putting each parent row's Name in front. Example:
			// rows "C:\", "Windows", "System32" give "System32", then "Windows\System32", then
			// "C:\Windows\System32". The loop stops at the top grid, which has no parent row.
			while( detailGrid != null && detailGrid.ParentDataRow != null )
			{
				// Every ancestor row needs a "Name" cell; drive rows and folder rows both have
				// one.
				string currentFolder = ( string )detailGrid.ParentDataRow.Cells[ "Name" ].Value;
				path = Path.Combine( currentFolder, path );

				detailGrid = detailGrid.ParentGrid;
			}

			return path;
		}

		/// <summary>
		/// Eventhandler for the InitializingDetailGrid event
		/// </summary>
		private void gridControl1_InitializingDetailGrid(object sender, InitializingDetailGridEventArgs e)
		{
			// in this demo, we add all the columns we are going to use to the grid's header and populate it
			// depending of the software we are actually wanting to emulate.
			string taskName = e.Grid.ParentDataRow.Cells[ "Task" ].Value.ToString();

			if( taskName == "Chores" )
			{
				// let's emulate a calendar
				// 1. change row's data template properties
				e.Grid.DataRowTemplate.AutoHeightMode = AutoHeightMode.Disabled;
				// Rows grow to fit their editors rather than their content.
				e.Grid.DataRowTemplate.FitHeightToEditors = true;

				// 2. create and populate the grid
				e.Grid.Columns.Add( new Column( "Time", typeof( string ) ) );
				e.Grid.Columns.Add( new Column( "Sunday", typeof( string ) ) );
				e.Grid.Columns.Add( new Column( "Monday", typeof( string ) ) );
				e.Grid.Columns.Add( new Column( "Tuesday", typeof( string ) ) );
				e.Grid.Columns.Add( new Column( "Wednesday", typeof( string ) ) );
				e.Grid.Columns.Add( new Column( "Thursday", typeof( string ) ) );
				e.Grid.Columns.Add( new Column( "Friday", typeof( string ) ) );
				e.Grid.Columns.Add( new Column( "Saturday", typeof( string ) ) );

				e.Grid.Columns[ "Time" ].ReadOnly = true;
				e.Grid.Columns[ "Time" ].Width = 40;

				// We reduce the frozen splitter so the resulting grid looks like a normal calendar
				e.Grid.FixedColumnSplitter.Position = 1;

				// Starts at 1 to skip Time, which stays at 40; seven day columns at 80 make 560,
				// so 600 in all.
				for( int i = 1; i < e.Grid.Columns.Count; i++ )
				{
					e.Grid.Columns[ i ].Width = 80;
				}

				// add some rows
				DataRow dataRow = e.Grid.DataRows.AddNew();

				dataRow.Cells[ "Time" ].Value = "A.M.";
				dataRow.Cells[ "Sunday" ].Value = string.Empty;
				dataRow.Cells[ "Monday" ].Value = "Oil change";
				dataRow.Cells[ "Tuesday" ].Value = string.Empty;
				dataRow.Cells[ "Wednesday" ].Value = "Conference call";
				dataRow.Cells[ "Thursday" ].Value = string.Empty;
				dataRow.Cells[ "Friday" ].Value = string.Empty;
				dataRow.Cells[ "Saturday" ].Value = "Brunch with stepmother";

				dataRow.EndEdit();

				dataRow = e.Grid.DataRows.AddNew();

				dataRow.Cells[ "Time" ].Value = "P.M.";
				dataRow.Cells[ "Sunday" ].Value = "Golf Tournament";
				dataRow.Cells[ "Monday" ].Value = string.Empty;
				dataRow.Cells[ "Tuesday" ].Value = "Dentist appoitment";
				dataRow.Cells[ "Wednesday" ].Value = string.Empty;
				dataRow.Cells[ "Thursday" ].Value = "Hockey game @ John's pad";
				dataRow.Cells[ "Friday" ].Value = "Guys night's out!";
				dataRow.Cells[ "Saturday" ].Value = string.Empty;

				dataRow.EndEdit();
			}
			else if( taskName == "GroceryList" )
			{
				// let's emulate a grocery list
				// 1. create and populate the grid
				e.Grid.Columns.Add( new Column( "Product", typeof( string ) ) );
				e.Grid.Columns.Add( new Column( "Quantity", typeof( int ) ) );
				e.Grid.Columns.Add( new Column( "Bought", typeof( bool ) ) );

				e.Grid.Columns[ "Product" ].Width = 250;

				// add some rows
				DataRow dataRow = e.Grid.DataRows.AddNew();

				dataRow.Cells[ "Product" ].Value = "Eggs";
				dataRow.Cells[ "Quantity" ].Value = 12;
				dataRow.Cells[ "Bought" ].Value = false;

				dataRow.EndEdit();

				dataRow = e.Grid.DataRows.AddNew();

				dataRow.Cells[ "Product" ].Value = "Milk";
				dataRow.Cells[ "Quantity" ].Value = 2;
				dataRow.Cells[ "Bought" ].Value = true;

				dataRow.EndEdit();

				dataRow = e.Grid.DataRows.AddNew();

				dataRow.Cells[ "Product" ].Value = "Ground Beef";
				dataRow.Cells[ "Quantity" ].Value = 500;
				dataRow.Cells[ "Bought" ].Value = false;

				dataRow.EndEdit();
			}
			else 
			{
				// let's emulate a contacts list
				// 1. create and populate the grid
				e.Grid.Columns.Add( new Column( "Name", typeof( string ) ) );
				e.Grid.Columns.Add( new Column( "Phone Number", typeof( string ) ) );

				e.Grid.Columns[ "Name" ].Width = 250;

				// add some rows
				DataRow dataRow = e.Grid.DataRows.AddNew();

				dataRow.Cells[ "Name" ].Value = "Xceed Software";
				dataRow.Cells[ "Phone Number" ].Value = "1-800-555-0100";

				dataRow.EndEdit();

				dataRow = e.Grid.DataRows.AddNew();

				dataRow.Cells[ "Name" ].Value = "Xceed Software Vanguard Support";
				dataRow.Cells[ "Phone Number" ].Value = "1-450-555-0101";

				dataRow.EndEdit();
			}
		}

		/// <summary>
		/// Eventhandler for the SelectedIndexChanged event
		/// </summary>
		private void winComboBoxMasterDetailStyle_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Clear the current grid so we can grid new content.
			this.gridControl1.Clear();

			// remove our previous event handler so the grid will fallback to item's default 
			// behavior quietly
			this.gridControl1.InitializingDetailGrid -= this.gridControl1_InitializingDetailGrid;

			// select the new grid
			switch( this.winComboBoxMasterDetailStyle.SelectedIndex )
			{
				// Cases follow the order of the combo box items; any other index leaves the grid
				// cleared and empty.
				case 0:
					this.LoadSynchronizedGrid();
					break;

				case 1:
					this.LoadUnsynchronisedGrid();
					break;

				case 2:
					this.LoadTreeview();
					break;
			}
		}
	}
}
