using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

using Xceed.Utils.Licensing;

#region Assembly Attributes

[assembly: CLSCompliant( true )]

// localized resources
[assembly: NeutralResourcesLanguage( "en-US" )]

#endregion
