/*
 * Carries the data for a carousel item click: the index of the clicked item and the 3D container
 * visual that received it, both set by the carousel before raising the event.
 */
using System;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
	#region Carousel3DItemClickedEventArgs class

	public class Carousel3DItemClickedEventArgs : EventArgs
	{
		#region Instance fields

		private int _itemIndex;
		private ModelVisual3D _modelClicked;

		#endregion Instance fields

		#region Instance properties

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

		public ModelVisual3D ModelClicked
		{
			get
			{
				return _modelClicked;
			}

			set
			{
				_modelClicked = value;
			}
		}

		#endregion
	}

	#endregion
}
