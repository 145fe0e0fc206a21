/*
 * Shows the Northwind Products table in a grid grouped by supplier and then by category, with
 * per-supplier totals of units in stock and on order, and lets the user print it as a report in
 * two ways. The static constructor writes the library's built-in report style sheets to a per-user
 * folder, and that folder is later passed to the built-in report form. Both instance constructors
 * run InitializeComponent before InitGrid, which loads sample data when no DataSet was given,
 * binds it and sets up groups and columns. The programmatic report button applies report styles to
 * the grid, its columns, groups and rows, previews the report, and then resets each of those
 * styles.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Xceed.Editors;
using Xceed.Grid.Reporting;
using Xceed.Grid.Viewers;
using Xceed.Grid.Samples.SampleData;

namespace Xceed.Grid.Samples
{
  public class GridReporting : System.Windows.Forms.UserControl
  {
    // A static constructor is use to guarantee creation
    // of the styles folder only once.
    static GridReporting()
    {
      // StylesFolder's initializer runs before this static constructor body, so the path is
      // already set here. Because the path ends with a backslash, appending a file name gives a
      // file inside the folder.
      Directory.CreateDirectory( StylesFolder );

      // Save each style individually to the styles folder.
      ReportStyleSheet.Contemporary.Save( StylesFolder + "Contemporary.xml", true );
      ReportStyleSheet.CorporateAerated.Save( StylesFolder + "CorporateAerated.xml", true );
      ReportStyleSheet.CorporateCompact.Save( StylesFolder + "CorporateCompact.xml", true );
      ReportStyleSheet.CorporateConfidential.Save( StylesFolder + "CorporateConfidential.xml", true );
      ReportStyleSheet.CorporateLined.Save( StylesFolder + "CorporateLined.xml", true );
      ReportStyleSheet.SoftGray.Save( StylesFolder + "SoftGray.xml", true );
      ReportStyleSheet.SteelBlue.Save( StylesFolder + "SteelBlue.xml", true );
      ReportStyleSheet.Typewriter.Save( StylesFolder + "Typewriter.xml", true );
    }

    /// <summary>
    /// Stays null when the parameterless constructor is used; InitGrid then fills it with sample
    /// data.
    /// </summary>
    DataSet m_northWindDataSet;
    static readonly string StylesFolder =
      Application.UserAppDataPath + @"\Xceed report styles\";

    /// <summary>
    /// The DataSet must be stored before InitGrid runs, because InitGrid only loads its own data
    /// when this field is null.
    /// </summary>
    public GridReporting( DataSet northwindDataSet )
    {
      m_northWindDataSet = northwindDataSet;

      InitializeComponent();

      this.InitGrid();
    }

    /// <summary>
    /// Used for standalone start-up; InitGrid supplies the data.
    /// </summary>
    public GridReporting()
    {
      InitializeComponent();

      this.InitGrid();
    }

    /// <summary>
    /// Clean up any resources being used.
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

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.groupBox = new Xceed.Editors.XceedGroupBox();
      this.butGenerateCodeReport = new Xceed.Editors.WinButton();
      this.butGenerateReport = new Xceed.Editors.WinButton();
      this.gridContainer = new Xceed.Editors.XceedGridContainer();
      this.gridControl1 = new Xceed.Grid.GridControl();
      this.groupByRow1 = new Xceed.Grid.GroupByRow();
      this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
      this.optionsContainer = new Xceed.Editors.XceedOptionsContainer();
      this.groupBox.SuspendLayout();
      this.gridContainer.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
      this.optionsContainer.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox
      // 
      this.groupBox.Controls.Add(this.butGenerateCodeReport);
      this.groupBox.Controls.Add(this.butGenerateReport);
      this.groupBox.Location = new Point(0, 0);
      this.groupBox.Name = "groupBox";
      this.groupBox.Size = new Size(488, 56);
      this.groupBox.TabIndex = 0;
      this.groupBox.TabStop = false;
      this.groupBox.Text = "Generate a report";
      // 
      // butGenerateCodeReport
      // 
      this.butGenerateCodeReport.Location = new Point(248, 24);
      this.butGenerateCodeReport.Name = "butGenerateCodeReport";
      this.butGenerateCodeReport.TabIndex = 1;
      this.butGenerateCodeReport.Text = "Directly with the programming API";
      this.butGenerateCodeReport.Size = new Size( 232, 24 );
      this.butGenerateCodeReport.Click += new EventHandler( this.butGenerateCodeReport_Click );
      // 
      // butGenerateReport
      // 
      this.butGenerateReport.Location = new Point(8, 24);
      this.butGenerateReport.Name = "butGenerateReport";
      this.butGenerateReport.Size = new Size( 232, 24 );
      this.butGenerateReport.TabIndex = 0;
      this.butGenerateReport.Text = "Using built-in end-user report form";
      this.butGenerateReport.Click += new EventHandler( this.butGenerateReport_Click );
      // 
      // gridContainer
      // 
      this.gridContainer.Controls.Add(this.gridControl1);
      this.gridContainer.Dock = DockStyle.Fill;
      this.gridContainer.Location = new Point(0, 64);
      this.gridContainer.Name = "gridContainer";
      this.gridContainer.Size = new Size(744, 470);
      this.gridContainer.TabIndex = 0;
      // 
      // gridControl1
      // 
      this.gridControl1.Dock = DockStyle.Fill;
      this.gridControl1.Location = new Point( 2, 2 );
      this.gridControl1.Name = "gridControl1";
      this.gridControl1.Size = new Size( 740, 466 );
      this.gridControl1.TabIndex = 0;
      this.gridControl1.FixedHeaderRows.Add(this.groupByRow1);
      this.gridControl1.FixedHeaderRows.Add(this.columnManagerRow1);
      // 
      // optionsContainer
      // 
      this.optionsContainer.Controls.Add(this.groupBox);
      this.optionsContainer.Dock = DockStyle.Top;
      this.optionsContainer.Location = new Point(0, 0);
      this.optionsContainer.Name = "optionsContainer";
      this.optionsContainer.Size = new Size(744, 64);
      this.optionsContainer.TabIndex = 1;
      // 
      // GridReporting
      // 
      this.Controls.Add(this.gridContainer);
      this.Controls.Add(this.optionsContainer);
      this.Name = "GridReporting";
      this.Size = new Size(744, 534);
      this.groupBox.ResumeLayout(false);
      this.gridContainer.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
      this.optionsContainer.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion

    XceedGroupBox groupBox;
    WinButton butGenerateReport;
    WinButton butGenerateCodeReport;
    XceedGridContainer gridContainer;
    XceedOptionsContainer optionsContainer;
    GridControl gridControl1;
    GroupByRow groupByRow1;
    ColumnManagerRow columnManagerRow1;
    Container components;

    private void InitGrid()
    {
      this.gridControl1.BeginInit();
      
      if( m_northWindDataSet == null )
        m_northWindDataSet = DataProvider.GetNorthwindDataSet();
      
      // Binding to the Products table creates the columns that InitGrid configures by name below.
      gridControl1.SetDataBinding( this.m_northWindDataSet.Tables[ "Products" ], null );
            
			// The supplier template is added before the category template, and InitGrid adds only
			// these two.
			Group group1 = new Group( "SupplierID" );
			SummaryRow summaryRow1 = new SummaryRow();
      
			// Placing the summary row in the group's footer puts a total after each supplier's
			// rows. The cells are then set to sum UnitsInStock, with a "Total:" title on the left,
			// and to sum UnitsOnOrder.
			group1.FooterRows.Add( summaryRow1 );
      
			this.gridControl1.GroupTemplates.Add( group1 );
			( ( SummaryCell )summaryRow1.Cells[ "UnitsInStock" ] ).StatFunction = StatFunction.Sum;
			( ( SummaryCell )summaryRow1.Cells[ "UnitsInStock" ] ).TitlePosition = TitlePosition.Left;
			( ( SummaryCell )summaryRow1.Cells[ "UnitsInStock" ] ).TitleFormat = "Total:";
			( ( SummaryCell )summaryRow1.Cells[ "UnitsOnOrder" ] ).StatFunction = StatFunction.Sum;
      
			group1 = new Group( "CategoryID" );
			this.gridControl1.GroupTemplates.Add( group1 );
      
      XceedGridContainer.SetGridStyle( this.gridControl1 );    
      
			// ----- Inits the columns -----
			this.gridControl1.Columns[ "ProductID" ].Title = "Product ID";
      // On-screen alignment and report alignment are separate settings. Each column here that
      // should align the same way on paper sets both.
      this.gridControl1.Columns[ "ProductID" ].HorizontalAlignment = HorizontalAlignment.Left;
      this.gridControl1.Columns[ "ProductID" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Left;
			// VisibleIndex values 0 to 7 fix the left-to-right order of the displayed columns.
			this.gridControl1.Columns[ "ProductID" ].VisibleIndex = 0;
			this.gridControl1.Columns[ "ProductID" ].Width = 59;
			this.gridControl1.Columns[ "ProductName" ].Title = "Product Name";
			this.gridControl1.Columns[ "ProductName" ].VisibleIndex = 1;
			// "c" is the standard .NET currency format specifier.
			this.gridControl1.Columns[ "UnitPrice" ].FormatSpecifier = "c";
			this.gridControl1.Columns[ "UnitPrice" ].Title = "UnitPrice";
			this.gridControl1.Columns[ "UnitPrice" ].VisibleIndex = 2;
			this.gridControl1.Columns[ "Discontinued" ].VisibleIndex = 3;
      this.gridControl1.Columns[ "UnitsInStock" ].HorizontalAlignment = HorizontalAlignment.Right;
      this.gridControl1.Columns[ "UnitsInStock" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Right;
			this.gridControl1.Columns[ "UnitsInStock" ].Title = "Units in Stock";
			this.gridControl1.Columns[ "UnitsInStock" ].VisibleIndex = 4;
      this.gridControl1.Columns[ "UnitsOnOrder" ].HorizontalAlignment = HorizontalAlignment.Right;
      this.gridControl1.Columns[ "UnitsOnOrder" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Right;
			this.gridControl1.Columns[ "UnitsOnOrder" ].Title = "Units on Order";
			this.gridControl1.Columns[ "UnitsOnOrder" ].VisibleIndex = 5;
      this.gridControl1.Columns[ "ReorderLevel" ].HorizontalAlignment = HorizontalAlignment.Right;
      this.gridControl1.Columns[ "ReorderLevel" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Right;
			this.gridControl1.Columns[ "ReorderLevel" ].Title = "Reorder Level";
			this.gridControl1.Columns[ "ReorderLevel" ].VisibleIndex = 6;
			this.gridControl1.Columns[ "QuantityPerUnit" ].Title = "Quantity Per Unit";
			this.gridControl1.Columns[ "QuantityPerUnit" ].VisibleIndex = 7;

      // The cells show the CategoryName of the matching Categories row instead of the numeric id.
      // The column is hidden, but the grid is still grouped by it.
      this.gridControl1.Columns[ "CategoryID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%" );
      this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
      this.gridControl1.Columns[ "CategoryID" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Left;
			this.gridControl1.Columns[ "CategoryID" ].Title = "Category";
      this.gridControl1.Columns[ "CategoryID" ].Visible = false;

      // Same as the category column: supplier ids display as CompanyName from Suppliers, and the
      // hidden column still drives the outer grouping.
      this.gridControl1.Columns[ "SupplierID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%" );
      this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
      this.gridControl1.Columns[ "SupplierID" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Left;
			this.gridControl1.Columns[ "SupplierID" ].Title = "Supplier";
      this.gridControl1.Columns[ "SupplierID" ].Visible = false;

      // Pairs with the BeginInit at the top of InitGrid, so the binding, groups and column
      // settings are applied as one batch.
      this.gridControl1.EndInit();
    }

    private void butGenerateReport_Click( object sender, EventArgs e )
    {
      this.gridControl1.ReportSettings.Title = "Product pricing and stock report";

      // StylesFolder gives the form the style sheets saved by the static constructor. The using
      // block disposes the form once the modal dialog closes.
      using( var report = new GenerateReportForm( gridControl1, StylesFolder ) )
      {
        report.ShowDialog( this );
      }
    }

    /// <summary>
    /// Every report style set here is reset in the finally block. A later report, including one
    /// from the built-in form, therefore starts from the grid's default report styles.
    /// </summary>
    private void butGenerateCodeReport_Click( object sender, EventArgs e )
    {
      this.gridControl1.ReportSettings.Title = "Product pricing and stock report";

      // Serves as the grid's report font and as the base for the bold, italic and strikeout row
      // fonts derived from it below.
      Font baseFont = new Font( "Arial", 9 );
      this.gridControl1.ReportStyle.Font = baseFont;

      // Prints the column header row at the top of every page, not only the first.
      columnManagerRow1.ReportStyle.RepeatOnEachPage = true;
      columnManagerRow1.ReportStyle.BackColor = Color.DarkGray;
      columnManagerRow1.ReportStyle.ForeColor = Color.White;
      columnManagerRow1.ReportStyle.Font = new Font( "Verdana", 10, FontStyle.Bold );
      columnManagerRow1.ReportStyle.WordWrap = true;
      columnManagerRow1.ReportStyle.RowHeightExpansion = RowHeightExpansion.RowMinimums;
      columnManagerRow1.ReportStyle.HorizontalAlignment = HorizontalAlignment.Right;
      columnManagerRow1.ReportStyle.VerticalAlignment = VerticalAlignment.Center;

      // 1.1 inches is converted into the hundredths-of-an-inch unit that the report width uses.
      gridControl1.Columns[ "Discontinued" ].ReportStyle.Width = UnitConverter.ToHundredthsOfAnInch( 1.1, Unit.Inches );

      gridControl1.Columns[ "ProductName" ].ReportStyle.BackColor = Color.LightGray;

      foreach( Group group in gridControl1.Groups )
      {
        group.ReportStyle.KeepTogether = true;
      }

      ( ( GroupReportStyle )this.gridControl1.ReportStyle ).SummaryRow.Font =
        new Font( baseFont, FontStyle.Bold | FontStyle.Italic );

      ( ( GroupReportStyle )this.gridControl1.ReportStyle ).SummaryRow.TopBorder.Thickness =
        ReportLineThickness.Double;

      ( ( GridReportStyle )this.gridControl1.ReportStyle ).GroupLevels.Add(
        new GroupReportStyle() );
      ( ( GridReportStyle )this.gridControl1.ReportStyle ).GroupLevels.Add(
        new GroupReportStyle() );

      ( ( GridReportStyle )this.gridControl1.ReportStyle ).GroupLevels[ 0 ].
        HeaderRow.Font = new Font( "Franklin Gothic Medium", 16 );

      ( ( GridReportStyle )this.gridControl1.ReportStyle ).GroupLevels[ 0 ].
        TopMargin = 20;

      ( ( GridReportStyle )this.gridControl1.ReportStyle ).GroupLevels[ 1 ].
        HeaderRow.Font = new Font( "Franklin Gothic Medium", 14 );

      // Each data row may grow in height to fit its content, up to 0.75 inch. Discontinued rows
      // are then marked, and for other rows stock is compared with the reorder level.
      foreach( DataRow row in gridControl1.DataRows )
      {
        row.ReportStyle.RowHeightExpansion = RowHeightExpansion.HeightFit;
        row.ReportStyle.RowHeightExpansionLimit =
          UnitConverter.ToHundredthsOfAnInch( .75, Unit.Inches );

        // Comparing through true.Equals avoids a cast, so a null or DBNull value counts as not
        // discontinued instead of throwing.
        if( true.Equals( row.Cells[ "Discontinued" ].Value ) )
        {
          row.ReportStyle.Font = new Font( baseFont, FontStyle.Strikeout );
          row.ReportStyle.ForeColor = Color.DimGray;
        }
        else
        {
          // Null or DBNull counts as 0. Otherwise the value is unboxed as short, which succeeds
          // only if the column really holds Int16 values.
          short unitsInStock =
            ( row.Cells[ "UnitsInStock" ].Value ==
            null || row.Cells[ "UnitsInStock" ].Value == DBNull.Value ) ?
            ( short )0 : ( short )row.Cells[ "UnitsInStock" ].Value;

          short reorderLevel =
            ( row.Cells[ "ReorderLevel" ].Value ==
            null || row.Cells[ "ReorderLevel" ].Value == DBNull.Value ) ?
            ( short )0 : ( short )row.Cells[ "ReorderLevel" ].Value;

          // For example, stock 5 with reorder level 10 gives italic, while stock 10 with level 10
          // stays plain. Empty values count as 0 on both sides, so they never trigger this branch.
          if( unitsInStock < reorderLevel )
          {
            row.ReportStyle.Font = new Font( baseFont, FontStyle.Italic );

            short unitsOnOrder =
              ( row.Cells[ "UnitsOnOrder" ].Value ==
              null || row.Cells[ "UnitsOnOrder" ].Value == DBNull.Value ) ?
              ( short )0 : ( short )row.Cells[ "UnitsOnOrder" ].Value;

            // Nothing on order replaces the italic font with bold white text on dark gray. A
            // low-stock row with units on order stays italic.
            if( unitsOnOrder == 0 )
            {
              row.ReportStyle.Font = new Font( baseFont, FontStyle.Bold );
              row.ReportStyle.ForeColor = Color.White;
              row.ReportStyle.BackColor = Color.DarkGray;
            }
          }
        }
      }

      // The report is built only after all styles above are set on the grid.
      Report report = new Report( this.gridControl1 );

      report.ReportStyleSheet.PageHeader.BottomBorder.Thickness =
        ReportLineThickness.Thin;

      report.ReportStyleSheet.PageHeader.BottomMargin = 5;

      report.ReportStyleSheet.PageHeader.Font =
        new Font( this.gridControl1.ReportStyle.Font.FontFamily, 12, FontStyle.Bold );

      report.ReportStyleSheet.PageHeader.LeftElement.TextFormat
        = "%Title%";

      // The right side of the page header shows the page number and the date on two lines,
      // separated by Environment.NewLine.
      report.ReportStyleSheet.PageHeader.RightElement.TextFormat =
        "Page : %Page format=000%" + Environment.NewLine + "Date : %DateTime format=g%";

      System.Drawing.Printing.PrinterSettings printerSettings
        = new System.Drawing.Printing.PrinterSettings();

      // Only the default page settings of the PrinterSettings passed to PrintPreview are set to
      // landscape.
      printerSettings.DefaultPageSettings.Landscape = true;

      // Because the reset is in finally, the styles are undone even if the preview throws.
      try
      {
        report.PrintPreview( printerSettings );
      }
      finally
      {
        // Clean up
        this.gridControl1.ResetReportStyle();
        // Resets each object styled above in turn: the header row, the two columns, every group
        // and every data row.
        this.columnManagerRow1.ResetReportStyle();

        this.gridControl1.Columns[ "Discontinued" ].ResetReportStyle();
        this.gridControl1.Columns[ "ProductName" ].ResetReportStyle();

        foreach( Group group in gridControl1.Groups )
        {
          group.ResetReportStyle();
        }

        // Walks the same DataRows collection as the styling loop, so every row it styled is reset.
        foreach( DataRow row in gridControl1.DataRows )
        {
          row.ResetReportStyle();
        }
      }
    }
  }
}
