/*
 * A size made of a number and a length type, absolute or star, with FullStarLength (1 star) as a
 * shared default. Grid3DLengthConverter turns text into values of this type.
 */
using System.ComponentModel;
using System.Windows;
using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
	/// <summary>
	/// Mimics WPF's GridLength.
	/// </summary>
	[TypeConverter( typeof( Grid3DLengthConverter ) )]
	public struct Grid3DLength
	{
		/// <summary>
		/// Created once in the static constructor. Since this is a struct, each read hands out a
		/// copy, so changing that copy does not affect the default.
		/// </summary>
		private static readonly Grid3DLength _fullStarLength;

		private Grid3DLengthType _lengthType;
		private double _value;

		#region Constructor

		static Grid3DLength()
		{
			_fullStarLength = new Grid3DLength( 1d, Grid3DLengthType.Star );
		}

		public Grid3DLength( double value, Grid3DLengthType lengthType )
		{
			_value = value;
			_lengthType = lengthType;
		}

		#endregion

		#region Public Members

		public static Grid3DLength FullStarLength
		{
			get
			{
				return _fullStarLength;
			}
		}

		public Grid3DLengthType LengthType
		{
			get
			{
				return _lengthType;
			}
			set
			{
				_lengthType = value;
			}
		}

		public double Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		#endregion
	}
}
