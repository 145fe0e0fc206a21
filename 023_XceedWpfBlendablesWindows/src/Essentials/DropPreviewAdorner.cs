/*
 * Shows a drop preview over an element: a Rectangle painted with a VisualBrush of the dragged
 * element, shifted by LeftOffset and TopOffset. The offsets are appended in GetDesiredTransform
 * after the adorner layer's own transform, and each offset change asks the layer to re-query it.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
	internal sealed class DropPreviewAdorner : Adorner
	{
		/// <summary>
		/// The brush draws the element at natural size from its top-left corner, and the rectangle
		/// takes the element's DesiredSize, so a side that is still zero falls back to 60 by 20.
		/// </summary>
		public DropPreviewAdorner( UIElement adornedElement, UIElement adorningElement )
			: base( adornedElement )
		{
			VisualBrush visualBrush = new VisualBrush( adorningElement );
			visualBrush.Stretch = Stretch.None;
			visualBrush.AlignmentX = AlignmentX.Left;
			visualBrush.AlignmentY = AlignmentY.Top;

			_child = new Rectangle();
			_child.Fill = visualBrush;
			// With hit testing off, the preview does not intercept hit tests on what lies beneath
			// it.
			_child.IsHitTestVisible = false;
			_child.Width = adorningElement.DesiredSize.Width;
			_child.Height = adorningElement.DesiredSize.Height;
			this.SetDefaultSizes();
		}

		public double LeftOffset
		{
			get { return _leftOffset; }
			set
			{
				_leftOffset = value;
				UpdatePosition();
			}
		}

		public double TopOffset
		{
			get { return _topOffset; }
			set
			{
				_topOffset = value;
				UpdatePosition();
			}
		}

		protected override int VisualChildrenCount
		{
			get { return 1; }
		}

		public override GeneralTransform GetDesiredTransform( GeneralTransform transform )
		{
			GeneralTransformGroup result = new GeneralTransformGroup();
			result.Children.Add( base.GetDesiredTransform( transform ) );
			result.Children.Add( new TranslateTransform( this.LeftOffset, this.TopOffset ) );
			return result;
		}

		protected override Size MeasureOverride( Size constraint )
		{
			_child.Measure( constraint );
			return _child.DesiredSize;
		}

		protected override Size ArrangeOverride( Size finalSize )
		{
			_child.Arrange( new Rect( finalSize ) );
			return finalSize;
		}

		protected override Visual GetVisualChild( int index )
		{
			return _child;		
		}

		private void SetDefaultSizes()
		{
			if( _child.Width == 0 )
				_child.Width = 60;

			if( _child.Height == 0 )
				_child.Height = 20;
		}	

		private void UpdatePosition()
		{
			// Until the adorner is added to a layer, Parent is not an AdornerLayer, so offsets set
			// then take effect at the next transform query.
			AdornerLayer adornerLayer = Parent as AdornerLayer;
			if( adornerLayer != null )
				adornerLayer.Update( this.AdornedElement );
		}

		double _leftOffset;
		double _topOffset;
		private readonly Rectangle _child;
	}
}
