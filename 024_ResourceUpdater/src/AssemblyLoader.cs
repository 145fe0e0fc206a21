using System;
using System.Reflection;

namespace ResourceUpdater
{
    // Created in a temporary AppDomain by Form1, so that the assemblies it loads are released
    // when that domain is unloaded.
    public class AssemblyLoader : MarshalByRefObject
    {
        // Returns the version of the most recent installed assembly of that name, or an empty
        // string when none is installed.
        public string GetLastVersion(string fullAssemblyName)
        {
            try
            {
                return Assembly.ReflectionOnlyLoad(fullAssemblyName).GetName().Version.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public bool VersionIsInstalled(string fullAssemblyName)
        {
            try
            {
                return Assembly.ReflectionOnlyLoad(fullAssemblyName) != null;
            }
            catch
            {
                return false;
            }
        }
    }
}
