/*
 * Event data for a carousel item click, holding the clicked container visual and its item index;
 * the raiser fills both settable properties.
 */
using System;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
	public class Carousel3DItemClickedEventArgs : EventArgs
	{
		public int ItemIndex
		{
			get
			{
				return _itemIndex;
			}
			set
			{
				_itemIndex = value;
			}
		}

		public Visual3D Visual3DClicked
		{
			get
			{
				return _visual3DClicked;
			}
			set
			{
				_visual3DClicked = value;
			}
		}

		private int _itemIndex;
		private Visual3D _visual3DClicked;
	}
}
