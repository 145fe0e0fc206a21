/*
 * Lets the tests reach the activities' internal callbacks (tests only).
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo( "Xceed.Wf.Tests" )]
