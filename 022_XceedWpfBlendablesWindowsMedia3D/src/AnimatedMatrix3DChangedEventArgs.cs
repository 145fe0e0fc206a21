/*
 * Immutable event data carrying a single Matrix3D, fixed at construction and exposed read-only
 * through Value.
 */
using System;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
	internal sealed class AnimatedMatrix3DChangedEventArgs : EventArgs
	{
		#region Constructors

		public AnimatedMatrix3DChangedEventArgs( Matrix3D value )
		{
			_value = value;
		}

		#endregion

		#region Value Property

		public Matrix3D Value
		{
			get
			{
				return _value;
			}
		}

		private readonly Matrix3D _value;

		#endregion
	}
}
