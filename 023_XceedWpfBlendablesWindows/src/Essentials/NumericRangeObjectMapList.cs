/*
 * A plain list of range entries, scanned in order by the converter.
 */
using System.Collections.Generic;

namespace Xceed.Wpf.Blendables.Windows.Essentials {
	public class NumericRangeObjectMapList : List<NumericRangeObjectMap> {
	}
}
