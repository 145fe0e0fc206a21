/*
 * Saves a workbook created on an in-memory stream, then reopens the result as an Open Packaging
 * Conventions package to check the XML of individual parts. xUnit builds a new instance for each
 * test, so each test gets its own stream, workbook and single Data sheet from the constructor.
 * Each test changes the sheet and calls Save, then reads parts through ReadPart.
 */
using System;
using System.IO;
using System.IO.Packaging;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

// Mono once deadlocked while several test classes loaded types in parallel; run them one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class WorkbookSaveTests
  {
    /// <summary>
    /// Save writes the package into this stream and ReadPart reads it back.
    /// </summary>
    private readonly MemoryStream m_stream = new MemoryStream();
    private readonly Workbook m_workbook;
    private readonly Worksheet m_sheet;

    public WorkbookSaveTests()
    {
      m_workbook = Workbook.Create( m_stream, null );
      m_sheet = m_workbook.Worksheets.Add( "Data", WorksheetVisibility.Visible );
    }

    private string ReadPart( string partUri )
    {
      // Save leaves the position at the end, so the stream is rewound before the package is opened
      // for reading.
      m_stream.Position = 0;
      using( var package = Package.Open( m_stream, FileMode.Open, FileAccess.Read ) )
      {
        return new StreamReader( package.GetPart( new Uri( partUri, UriKind.Relative ) ).GetStream() ).ReadToEnd();
      }
    }

    [Fact]
    public void Save_WritesSheetWithSharedStringIntoPackage()
    {
      m_sheet.Cells[ "A1" ].Value = "hello";

      m_workbook.Save();

      // The sheet keeps the cell reference, while the string itself goes to the shared string
      // part.
      Assert.Contains( "r=\"A1\"", ReadPart( "/xl/worksheets/sheet1.xml" ) );
      Assert.Contains( "hello", ReadPart( "/xl/sharedStrings.xml" ) );
    }

    [Fact]
    public void Save_KeepsACellHoldingOnlyAFormula()
    {
      m_sheet.Cells[ "A1" ].Value = 2d;
      // A3 gets a formula but no value; the test checks that it still gets a cell element carrying
      // the formula text.
      m_sheet.Cells[ "A3" ].Formula = "=A1*3";
      m_workbook.Save();

      string sheetXml = ReadPart( "/xl/worksheets/sheet1.xml" );

      Assert.Contains( "r=\"A3\"", sheetXml );
      Assert.Contains( "A1*3", sheetXml );
    }

    [Fact]
    public void Save_OfAPasswordProtectedSheet_KeepsTheHashAndItsAlgorithm()
    {
      var protection = new WorksheetProtection();
      // The assertion reads protection.Hash and protection.Salt after Protect, and expects them
      // verbatim in the sheet XML with SHA-512 and 100000 spins.
      m_sheet.Protect( protection, "secret" );
      m_workbook.Save();

      string sheetXml = ReadPart( "/xl/worksheets/sheet1.xml" );

      Assert.Contains( "algorithmName=\"SHA-512\" hashValue=\"" + protection.Hash + "\" saltValue=\"" + protection.Salt + "\" spinCount=\"100000\"", sheetXml );
    }

    [Fact]
    public void Save_OfATableWithATotalRow_MarksItsLastRowAsTotals()
    {
      m_sheet.Cells[ "A1" ].Value = "Qty";
      m_sheet.Cells[ "A2" ].Value = 4d;
      // Giving the first column of A1:A3 a total function makes row 3 the totals row.
      m_sheet.Tables.Add( "A1", "A3" ).Columns[ 0 ].TotalRowFunction = TotalRowFunction.Sum;
      m_workbook.Save();

      string tableXml = ReadPart( "/xl/tables/table1.xml" );

      Assert.Contains( "ref=\"A1:A3\" totalsRowCount=\"1\"", tableXml );
      // The table ref keeps the totals row, while the autofilter covers only the header and data,
      // A1:A2, which is one row shorter.
      Assert.Contains( "<autoFilter ref=\"A1:A2\"", tableXml );
    }

    [Fact]
    public void Save_OfALoadedSheetTwice_KeepsItsConditionalFormattingEachTime()
    {
      const string sheetXml = "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData/>"
        + "<conditionalFormatting sqref=\"A1:A5\"><cfRule type=\"dataBar\" priority=\"1\"/></conditionalFormatting></worksheet>";
      // The conditional format comes from reading sheet XML, not from the object model.
      m_sheet.Read( System.Xml.XmlReader.Create( new StringReader( sheetXml ) ) );

      m_workbook.Save();
      Assert.Contains( "sqref=\"A1:A5\"", ReadPart( "/xl/worksheets/sheet1.xml" ) );
      // Mono's package does not empty the stream that it creates into.
      m_stream.SetLength( 0 );
      // A second save into the emptied stream must still carry the format, so the first save must
      // not consume it.
      m_workbook.Save();
      Assert.Contains( "sqref=\"A1:A5\"", ReadPart( "/xl/worksheets/sheet1.xml" ) );
    }

    [Fact]
    public void Save_OfEqualColumnsWithAGap_WritesOneRunForEach()
    {
      // Columns 0 and 2 share a width but column 1 between them does not, so they cannot merge
      // into one run; col min and max are 1-based, which gives 1..1 and 3..3.
      m_sheet.Columns[ 0 ].Width = 20d;
      m_sheet.Columns[ 2 ].Width = 20d;
      m_workbook.Save();

      string sheetXml = ReadPart( "/xl/worksheets/sheet1.xml" );

      Assert.Contains( "<col min=\"1\" max=\"1\"", sheetXml );
      Assert.Contains( "<col min=\"3\" max=\"3\"", sheetXml );
    }
  }
}
