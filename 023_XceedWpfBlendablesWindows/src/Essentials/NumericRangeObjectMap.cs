/*
 * Holds one range-to-value entry for NumericRangeToObjectConverter. From and To bound the range,
 * RangeEnds decides whether each bound counts as inside, and Value is what the converter returns
 * for a number in the range. All four are dependency properties, so they can be set from XAML or
 * bound.
 */
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Essentials {
	public class NumericRangeObjectMap : DependencyObject {
		/// <summary>
		/// Defaults to negative infinity, so an entry that sets only To covers every number below
		/// it.
		/// </summary>
		public static readonly DependencyProperty FromProperty = DependencyProperty.Register( "From",
																									typeof( double ),
																									typeof( NumericRangeObjectMap ),
																									new FrameworkPropertyMetadata( double.NegativeInfinity ) );

		public static readonly DependencyProperty ToProperty = DependencyProperty.Register( "To",
																									typeof( double ),
																									typeof( NumericRangeObjectMap ),
																									new FrameworkPropertyMetadata( double.PositiveInfinity ) );

		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value",
																									typeof( object ),
																									typeof( NumericRangeObjectMap ),
																									new FrameworkPropertyMetadata( null ) );

		/// <summary>
		/// The default is InclusiveFromExclusiveTo. With From 0 and To 10, the value 0 is inside
		/// and 10 is outside, so adjacent entries 0–10 and 10–20 never both match.
		/// </summary>
		public static readonly DependencyProperty RangeEndsProperty = DependencyProperty.Register( "RangeEnds",
																									typeof( RangeEndComparison ),
																									typeof( NumericRangeObjectMap ),
																									new FrameworkPropertyMetadata( RangeEndComparison.InclusiveFromExclusiveTo ) );

		public double From {
			get {
				return ( double )GetValue( FromProperty );
			}
			set {
				SetValue( FromProperty, value );
			}
		}

		public double To {
			get {
				return ( double )GetValue( ToProperty );
			}
			set {
				SetValue( ToProperty, value );
			}
		}

		public object Value {
			get {
				return GetValue( ValueProperty );
			}
			set {
				SetValue( ValueProperty, value );
			}
		}

		public RangeEndComparison RangeEnds {
			get {
				return ( RangeEndComparison )GetValue( RangeEndsProperty );
			}
			set {
				SetValue( RangeEndsProperty, value );
			}
		}
	}
}
