using System.Reflection;
using _Base = _XceedVersionInfo;

[assembly: AssemblyTitle("Xceed.SmartUI.UIStyle.WindowsXP.Blue")]

[assembly: AssemblyVersion(_Base.Version)]
