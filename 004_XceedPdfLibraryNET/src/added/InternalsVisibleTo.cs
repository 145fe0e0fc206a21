// Lets the test project call the internal Licenser.Unlock().
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.PdfLibrary.Tests" )]
