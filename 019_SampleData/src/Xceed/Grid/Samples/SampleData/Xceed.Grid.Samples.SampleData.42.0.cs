/// <summary>
/// Builds the sample trading-company data set from two embedded XML resources, alongside internal
/// constants that hold build and version strings.
/// </summary>
internal class _XceedVersionInfo {
    public const string BaseVersion = "4.2";
    public const string Version = "4.2.17612.14300";
    public _XceedVersionInfo() {
    }
}
namespace Xceed.Grid.Samples.SampleData {
    public class DataProvider {
        /// <summary>
        /// Each call reads both resources again and returns a new independent data set, so callers
        /// can change their copy without affecting others.
        /// </summary>
        public static System.Data.DataSet GetNorthwindDataSet() {
            System.Data.DataSet dataSet = new System.Data.DataSet();
            System.Reflection.Assembly assembly = typeof(DataProvider).Assembly;
            // The schema is loaded first so that ReadXml in Auto mode fills the declared tables
            // and column types instead of inferring them from the data.
            using (System.IO.Stream schemaStream = assembly.GetManifestResourceStream("Xceed.Grid.Samples.northwindSchema.xml")) {
                dataSet.ReadXmlSchema(schemaStream);
            }
            using (System.IO.Stream dataStream = assembly.GetManifestResourceStream("Xceed.Grid.Samples.northwind.xml")) {
                dataSet.ReadXml(dataStream, System.Data.XmlReadMode.Auto);
            }
            // Locale is set on the whole data set after loading, so sorting, filtering and string
            // comparisons in its tables follow US-English rules.
            dataSet.Locale = new System.Globalization.CultureInfo("en-US");
            return dataSet;
        }
        public DataProvider() {
        }
    }
}
/// <summary>
/// These are const literals, so any code that references them gets their values fixed at its own
/// compile time.
/// </summary>
internal static class _XceedVersionInfoCommon {
    public const string Build = "17612";
    public const string Revision = "1430";
    public const string BuildRevision = ".17612.14300";
    public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";
}
