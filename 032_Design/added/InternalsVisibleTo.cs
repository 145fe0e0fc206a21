// Lets the test project reach the internal design-time classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo( "Xceed.Zip.Tests" )]
