/*
 * Holds a background colour and a brush together, both set in the constructor and replaceable
 * through the properties.
 */
using System.Windows.Media;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
	internal sealed class WindowBackground
	{
		private Color _backColor;
		private Brush _backBrush;

		public WindowBackground( Color color, Brush brush )
		{
			_backBrush = brush;
			_backColor = color;
		}

        /// <summary>
        /// Color is a value type, so reads return a copy.
        /// </summary>
        public Color Win32WindowBackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				_backColor = value;
			}
		}

        public Brush WPFWindowBackBrush
        {
            get
            {
                return _backBrush;
            }
            set
            {
                _backBrush = value;
            }
        }
	}
}
