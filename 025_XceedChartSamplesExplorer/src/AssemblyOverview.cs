using System;
using System.Reflection;

using System.Windows.Forms;

[assembly: AssemblyVersion("4.2" + _XceedVersionInfoCommon.Build)]
[assembly: CLSCompliant(false)]

//[assembly: AssemblyKeyFile(@"..\..\..\AssemblyKey.snk")] // key file not in repo

/// <summary>
/// Shared build suffix appended to the assembly version.
/// </summary>
internal static class _XceedVersionInfoCommon
{
	public const string Build = ".8516.10220";
}

namespace Xceed.Chart.Samples.Explorer
{
	// The type of the Example's layout
	internal enum ExampleLayout
	{
		/// <summary>
		/// Layout choices for how an example is arranged on screen.
		/// </summary>
		FullScreen,
		Standard,
		WideScreen
	}
}
