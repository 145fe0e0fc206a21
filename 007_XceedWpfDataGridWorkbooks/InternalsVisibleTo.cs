// Lets the test project reach the internal workbook classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.Wpf.DataGrid.Workbooks.Tests" )]
