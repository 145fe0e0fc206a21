using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle( "Xceed.Wf.Zip" )]
[assembly: AssemblyDescription( "Xceed.Wf.Zip" )]
[assembly: AssemblyConfiguration( "" )]
[assembly: AssemblyCompany( "Xceed Software Inc" )]
[assembly: AssemblyProduct( "Xceed.Wf.Zip" )]
[assembly: AssemblyCopyright( "Xceed Software Inc" )]
[assembly: AssemblyTrademark( "" )]
[assembly: AssemblyCulture( "" )]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible( false )]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid( "bfbe097d-0a47-48b8-8448-6d3a3a52f668" )]

[assembly: AssemblyVersion( "1.2.*" )]
