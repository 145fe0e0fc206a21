/*
 * Maps a number to the Value of the first entry in RangeObjectMaps whose range contains it, and
 * works in one direction only. The list is the XAML content property, so entries can be written
 * directly inside the converter element.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Xceed.Wpf.Blendables.Windows.Essentials.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Essentials {
	[System.Windows.Markup.ContentProperty( "RangeObjectMaps" )]
	public class NumericRangeToObjectConverter : IValueConverter {
		private readonly NumericRangeObjectMapList _rangeObjectMaps;

		/// <summary>
		/// Each instance runs licence verification through LicensingHelper as it is created.
		/// </summary>
		public NumericRangeToObjectConverter() {
			_rangeObjectMaps = new NumericRangeObjectMapList();
			LicensingHelper licenseHelper = new LicensingHelper();
			licenseHelper.VerifyLicense();
		}

		public NumericRangeObjectMapList RangeObjectMaps {
			get {
				return _rangeObjectMaps;
			}
		}

		#region IValueConverter Members

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture ) {
			double nValue;
			// Anything System.Convert cannot turn into a double yields UnsetValue, so the binding
			// uses its fallback instead of throwing.
			try {
				nValue = System.Convert.ToDouble( value, culture );
			} catch {
				return DependencyProperty.UnsetValue;
			}

			// The first matching entry wins. For example, with inclusive entries 0–10 and 5–15,
			// the value 7 returns the first entry's Value. A RangeEnds value outside the four
			// cases matches nothing.
			foreach( NumericRangeObjectMap currentMap in _rangeObjectMaps ) {
				switch( currentMap.RangeEnds ) {
					case RangeEndComparison.Inclusive:
						if( ( nValue >= currentMap.From ) && ( nValue <= currentMap.To ) )
							return currentMap.Value;
						break;

					case RangeEndComparison.Exclusive:
						if( ( nValue > currentMap.From ) && ( nValue < currentMap.To ) )
							return currentMap.Value;
						break;

					case RangeEndComparison.InclusiveFromExclusiveTo:
						if( ( nValue >= currentMap.From ) && ( nValue < currentMap.To ) )
							return currentMap.Value;
						break;

					case RangeEndComparison.ExclusiveFromInclusiveTo:
						if( ( nValue > currentMap.From ) && ( nValue <= currentMap.To ) )
							return currentMap.Value;
						break;
				}
			}

			// No entry matched, so the binding falls back as it does for unconvertible input.
			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) {
			throw new InvalidOperationException( ErrorMessages.GetMessage( "CannotConvertBackToRange" ) );
		}
		#endregion
	}
}
