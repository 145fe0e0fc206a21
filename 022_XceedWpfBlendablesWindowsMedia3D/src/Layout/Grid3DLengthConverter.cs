/*
 * Turns text holding a plain number into an absolute length and text containing '*' into a star
 * length, and reports anything else as an invalid format. Conversion back is left to the base
 * TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
	public class Grid3DLengthConverter : TypeConverter
	{
		#region Overrides

		/// <summary>
		/// TypeCode values from Int16 through Decimal cover the wider integer types, Single, Double
		/// and Decimal, but not SByte or Byte.
		/// </summary>
		public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
		{
			TypeCode tc = Type.GetTypeCode( sourceType );

			if( ( ( tc >= TypeCode.Int16 ) && ( tc <= TypeCode.Decimal ) )
				|| ( tc == TypeCode.String ) )
			{
				return true;
			}

			return false;
		}

		public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
		{
			return ( destinationType == typeof( string ) );
		}

		public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
		{
			if( value == null )
				throw new ArgumentNullException( "value" );

			Grid3DLengthType lengthType = Grid3DLengthType.Pixel;
			double val = 0;
			if( value is string )
			{
				string strValue = ( ( string )value );

				// A plain number such as "2.5" becomes Pixel 2.5. Otherwise the text must
				// contain '*'; every star is removed and the rest is parsed as a star value, so
				// "3*" becomes 3 star. Parsing uses the number format of the given culture.
				if( !double.TryParse( strValue, NumberStyles.Float | NumberStyles.AllowThousands, culture, out val ) )
				{
					if( !strValue.Contains( "*" ) )
					{
						throw new ArgumentException( ExMsg.GetMessage( "InvalidGrid3DLengthFormat" ), "value" );
					}

					lengthType = Grid3DLengthType.Star;
					strValue = strValue.Replace( "*", "" );
					if( strValue.Trim().Length == 0 )
						val = 1;
					else if( !double.TryParse( strValue, NumberStyles.Float | NumberStyles.AllowThousands, culture, out val ) )
						throw new ArgumentException( ExMsg.GetMessage( "InvalidGrid3DLengthFormat" ), "value" );
				}
			}
			else
			{
				val = Convert.ToDouble( value, culture );
			}

			return new Grid3DLength( val, lengthType );
		}

		public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
		{
			return base.ConvertTo( context, culture, value, destinationType );
		}

		#endregion
	}
}
