/*
 * Shows a FrameworkElement either live, as a normal visual child, or as a bitmap rendered from it
 * with RenderTargetBitmap. In snapshot mode the element remains a logical child but is reported as
 * having no visual child; OnRender draws _bmp, taking a new one whenever InvalidateContainedVisual
 * has cleared it. Size, overflow and DPI changes and timer ticks clear the cached flag, while
 * layout updates drop only a bitmap that CacheSnapshot has not pinned. ElementOverflow enlarges
 * the bitmap so content drawn past the element's bounds is kept.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Xceed.Wpf.Blendables.Utils;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
	[ContentProperty( "Element" )]
	public class ElementSnapshot : FrameworkElementBase
	{
		#region [Static] Members

		static ElementSnapshot()
		{
			// Clipping is off by default so a snapshot widened by ElementOverflow can draw outside
			// this control's bounds.
			UIElement.ClipToBoundsProperty.OverrideMetadata( typeof( ElementSnapshot ), new PropertyMetadata( false ) );
		}

		public static readonly DependencyProperty ElementOverflowProperty =
			DependencyProperty.Register( "ElementOverflow", typeof( Thickness ), typeof( ElementSnapshot ),
			new UIPropertyMetadata( new Thickness( 0 ), OnElementOverflowChanged ) );

		public static readonly DependencyProperty ElementProperty =
			DependencyProperty.Register( "Element", typeof( FrameworkElement ), typeof( ElementSnapshot ),
			 new FrameworkPropertyMetadata( null, OnElementChanged ) );

		public static readonly DependencyProperty IsLiveProperty =
			DependencyProperty.Register( "IsLive", typeof( bool ), typeof( ElementSnapshot ),
			 new FrameworkPropertyMetadata( false, OnIsLiveChanged ) );

		public static readonly DependencyProperty SnapshotDPIProperty =
			DependencyProperty.Register( "SnapshotDPI", typeof( int ), typeof( ElementSnapshot ),
			 new FrameworkPropertyMetadata( 96, OnSnapshotDPIChanged ) );

		public static readonly DependencyProperty SnapshotRefreshIntervalProperty =
			DependencyProperty.Register( "SnapshotRefreshInterval", typeof( TimeSpan ), typeof( ElementSnapshot ),
			 new FrameworkPropertyMetadata( TimeSpan.Zero, OnSnapshotRefreshIntervalChanged ) );

		#endregion

		#region Public Properties

		public Thickness ElementOverflow
		{
			set { this.SetValue( ElementOverflowProperty, value ); }
			get { return ( Thickness )this.GetValue( ElementOverflowProperty ); }
		}

		/// <summary>
		/// Overflow changes the bitmap's size and the element's origin inside it, so a pinned
		/// snapshot is unpinned and the bitmap rebuilt.
		/// </summary>
		static void OnElementOverflowChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
		{
			ElementSnapshot instance = ( ElementSnapshot )obj;

			if( instance.IsSnapshotCached )
				instance.IsSnapshotCached = false;

			if( instance.Element != null )
			{
				instance.InvalidateContainedVisual();
				instance.InvalidateVisual();
			}
		}

		public FrameworkElement Element
		{
			set { this.SetValue( ElementProperty, value ); }
			get { return ( FrameworkElement )this.GetValue( ElementProperty ); }
		}

		static void OnElementChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
		{
			ElementSnapshot instance = ( ElementSnapshot )obj;

			// The LayoutUpdated handler is detached from the old element so that element no longer
			// drives refreshes here.
			if( e.OldValue != null )
			{
				DependencyPropertyDescriptor.FromProperty( WidthProperty, typeof( FrameworkElement ) ).RemoveValueChanged( instance, instance.OnElementSizeChanged );
				DependencyPropertyDescriptor.FromProperty( HeightProperty, typeof( FrameworkElement ) ).RemoveValueChanged( instance, instance.OnElementSizeChanged );
				( e.OldValue as UIElement ).LayoutUpdated -= instance.Element_LayoutUpdated;
			}

			instance.AddChild( e.OldValue, e.NewValue );

			if( instance.Element != null )
			{
				// In snapshot mode the element's layout passes drive bitmap refreshes; in live
				// mode the element draws itself, so no handler is attached.
				if( !instance.IsLive )
					instance.Element.LayoutUpdated += instance.Element_LayoutUpdated;

				instance.InvalidateContainedVisual();
				instance.InvalidateVisual();
			}

			// These watches are on this control's own Width and Height, not on the element's.
			DependencyPropertyDescriptor.FromProperty( WidthProperty, typeof( FrameworkElement ) ).RemoveValueChanged( instance, instance.OnElementSizeChanged );
			DependencyPropertyDescriptor.FromProperty( HeightProperty, typeof( FrameworkElement ) ).RemoveValueChanged( instance, instance.OnElementSizeChanged );
			DependencyPropertyDescriptor.FromProperty( WidthProperty, typeof( FrameworkElement ) ).AddValueChanged( instance, instance.OnElementSizeChanged );
			DependencyPropertyDescriptor.FromProperty( HeightProperty, typeof( FrameworkElement ) ).AddValueChanged( instance, instance.OnElementSizeChanged );
		}

		public bool IsLive
		{
			set { this.SetValue( IsLiveProperty, value ); }
			get { return ( bool )this.GetValue( IsLiveProperty ); }
		}

		static void OnIsLiveChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
		{
			ElementSnapshot instance = ( ElementSnapshot )obj;

			if( instance.Element != null )
				instance.OnIsLiveChanged( ( bool )e.NewValue );
		}

		private void OnIsLiveChanged( bool isLive )
		{
			// In either mode the element is removed and re-added as a visual child;
			// VisualChildrenCount and GetVisualChild then expose it only in live mode.
			this.RemoveVisualChild( this.Element );
			this.AddVisualChild( this.Element );

			if( isLive )
			{
				// Going live stops refreshes and unpins any snapshot, so a later return to
				// snapshot mode starts from a fresh render.
				this.Element.LayoutUpdated -= this.Element_LayoutUpdated;

				if( _dispatcherTimer != null )
					_dispatcherTimer.Stop();

				if( this.IsSnapshotCached )
					this.IsSnapshotCached = false;
			}
			else
			{
				// Resetting HasInitialRendered makes InvalidateContainedVisual request repaints
				// again until the element's next layout pass; the timer restarts only if a
				// positive interval already created it.
				this.HasInitialRendered = false;
				this.Element.LayoutUpdated += this.Element_LayoutUpdated;
				if( this.SnapshotRefreshInterval.CompareTo( TimeSpan.Zero ) > 0 && _dispatcherTimer != null )
					_dispatcherTimer.Start();
			}

			InvalidateVisual();
		}

		public int SnapshotDPI
		{
			set { this.SetValue( SnapshotDPIProperty, value ); }
			get { return ( int )this.GetValue( SnapshotDPIProperty ); }
		}

		static void OnSnapshotDPIChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
		{
			ElementSnapshot instance = ( ElementSnapshot )obj;

			// A new DPI changes the bitmap's pixel density, so a pinned snapshot is discarded.
			if( instance.IsSnapshotCached )
				instance.IsSnapshotCached = false;

			if( instance.Element != null )
			{
				instance.InvalidateContainedVisual();
				instance.InvalidateVisual();
			}
		}

		public TimeSpan SnapshotRefreshInterval
		{
			set { this.SetValue( SnapshotRefreshIntervalProperty, value ); }
			get { return ( TimeSpan )this.GetValue( SnapshotRefreshIntervalProperty ); }
		}

		static void OnSnapshotRefreshIntervalChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
		{
			ElementSnapshot instance = ( ElementSnapshot )obj;

			// Negative intervals are clamped to zero, and nothing happens when the clamped value
			// equals the old one: going from Zero to -1 s clamps to Zero and leaves the timer
			// alone.
			TimeSpan oldValue = TimeSpan.Zero, newValue = TimeSpan.Zero;

			if( e.OldValue != null )
				oldValue = ( TimeSpan )e.OldValue;

			if( e.NewValue != null )
			{
				newValue = ( TimeSpan )e.NewValue;

				if( newValue.CompareTo( TimeSpan.Zero ) < 0 )
					newValue = TimeSpan.Zero;
			}

			if( oldValue.CompareTo( newValue ) != 0 )
				instance.OnSnapshotRefreshIntervalChanged( newValue );
		}

		private void OnSnapshotRefreshIntervalChanged( TimeSpan newInterval )
		{
			// A positive interval reuses or creates the timer, started only in snapshot mode; zero
			// unhooks the timer and drops it. With no interval, the element's first layout pass is
			// the only layout-driven refresh.
			if( newInterval.CompareTo( TimeSpan.Zero ) > 0 )
			{
				if( _dispatcherTimer != null )
				{
					_dispatcherTimer.Interval = newInterval;
				}
				else
				{
					_dispatcherTimer = new DispatcherTimer();
					_dispatcherTimer.Tick += this.DispatcherTimer_Tick;
					try
					{
						_dispatcherTimer.Interval = newInterval;

						if( !this.IsLive )
							_dispatcherTimer.Start();
					}
					catch { }
				}
			}
			else
			{
				if( _dispatcherTimer != null )
				{
					_dispatcherTimer.Stop();
					_dispatcherTimer.Tick -= this.DispatcherTimer_Tick;
					_dispatcherTimer = null;
				}
			}
		}
		#endregion

		protected override IEnumerator LogicalChildren
		{
			get
			{
				// The element is reported as a logical child in both modes.
				ArrayList list = new ArrayList();
				if( this.Element != null )
					list.Add( this.Element );
				return list.GetEnumerator();
			}
		}

		protected override int VisualChildrenCount
		{
			get
			{
				// Reporting no visual children in snapshot mode keeps the element out of
				// rendering; OnRender draws its bitmap instead.
				if( !this.IsLive )
					return 0;
				return this.Element == null ? 0 : 1;
			}
		}

		#region Private Properties

		/// <summary>
		/// BitVector32's int indexer treats its argument as a mask, so indexes 1 and 2 match the
		/// CacheBits values.
		/// </summary>
		private bool HasInitialRendered
		{
			get { return _cacheBits[1]; }
			set { _cacheBits[1] = value; }
		}

		private bool IsSnapshotCached
		{
			get { return _cacheBits[2]; }
			set { _cacheBits[2] = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Takes a fresh bitmap and pins it: while IsSnapshotCached is set,
		/// InvalidateContainedVisual keeps _bmp, and snapshot-mode measure and arrange defer to the
		/// base class. If no arrange has yet produced a non-zero _size, nothing is pinned.
		/// </summary>
		public void CacheSnapshot()
		{
			if( this.Element == null )
				return;
			this.InvalidateContainedVisual();
			if( !this.TakeSnapshot() )
				return;
			this.IsSnapshotCached = true;
			if( this.IsLive )
			{
				Point offset = this.GetLeftTopPoint();
				this.Element.Arrange( new Rect( new Point( offset.X, offset.Y ), _size ) );
			}
			if( !this.IsLive )
				this.InvalidateVisual();
		}

		#endregion

		#region Override Methods
		protected override Size ArrangeOverride( Size finalSize )
		{
			// With a pinned snapshot in snapshot mode the element is not arranged and _size keeps
			// its last value.
			if( !this.IsLive && this.IsSnapshotCached )
				return base.ArrangeOverride( finalSize );

			if( this.Element == null )
				return new Size();

			// The last final size is kept for TakeSnapshot and InvalidateContainedVisual. In
			// snapshot mode the element sits at the overflow origin so the overflow margin falls
			// inside the bitmap.
			_size = finalSize;
			Point offset = this.GetLeftTopPoint();

			if( this.IsLive )
				this.Element.Arrange( new Rect( new Point( offset.X, offset.Y ), finalSize ) );
			else
				this.Element.Arrange( new Rect( new Point( this.ElementOverflow.Left, this.ElementOverflow.Top ), finalSize ) );

			return base.ArrangeOverride( finalSize );
		}

		protected override Visual GetVisualChild( int index )
		{
			if( !this.IsLive )
				return null;
			return this.Element;
		}

		protected override Size MeasureOverride( Size constraint )
		{
			// When a snapshot is pinned in snapshot mode, the element is not measured and the base
			// class decides the size.
			if( !this.IsLive && this.IsSnapshotCached )
				return base.MeasureOverride( constraint );

			if( this.Element == null )
				return new Size();

			this.Element.Measure( constraint );
			return this.Element.DesiredSize;
		}

		/// <summary>
		/// Live mode draws nothing here because the element renders as the visual child. In
		/// snapshot mode the image is shifted back by the overflow: with Left overflow 5 and an
		/// offset x of 40, the image starts at 35.
		/// </summary>
		protected override void OnRender( DrawingContext drawingContext )
		{
			if( this.IsLive )
			{
				base.OnRender( drawingContext );
				return;
			}

			// A missing bitmap is retaken here; while _size is still zero nothing is drawn.
			if( this.Element == null )
				return;

			if( _bmp == null && !this.TakeSnapshot() )
				return;

			Point offset = this.GetLeftTopPoint();

			drawingContext.DrawImage( _bmp, new Rect(
				-this.ElementOverflow.Left + offset.X,
				-this.ElementOverflow.Top + offset.Y,
				_bmp.Width,
				_bmp.Height ) );
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// A change unpins the snapshot and forces a rebuild on the next render.
		/// </summary>
		void OnElementSizeChanged( object sender, EventArgs e )
		{
			if( this.IsSnapshotCached )
				this.IsSnapshotCached = false;

			if( this.Element != null )
			{
				this.InvalidateContainedVisual();
				this.InvalidateVisual();
			}
		}
		#endregion

		#region Private Methods
		private void AddChild( object oldElement, object newElement )
		{
			if( oldElement != null )
			{
				this.RemoveVisualChild( ( FrameworkElement )oldElement );
				this.RemoveLogicalChild( ( FrameworkElement )oldElement );
			}

			if( newElement != null )
			{
				this.AddLogicalChild( ( FrameworkElement )newElement );
				this.AddVisualChild( ( FrameworkElement )newElement );
			}
		}

		/// <summary>
		/// Each tick unpins any cached snapshot and drops the bitmap, so periodic refresh overrides
		/// CacheSnapshot.
		/// </summary>
		private void DispatcherTimer_Tick( object sender, EventArgs e )
		{
			if( this.Element == null )
				return;

			if( this.IsSnapshotCached )
				this.IsSnapshotCached = false;

			this.InvalidateContainedVisual();
			this.InvalidateVisual();
		}

		/// <summary>
		/// HasInitialRendered is set just before the check, so with no refresh interval the handler
		/// unhooks after the first layout pass; with an interval, every layout pass drops an
		/// uncached bitmap.
		/// </summary>
		private void Element_LayoutUpdated( object sender, EventArgs e )
		{
			this.InvalidateContainedVisual();
			this.HasInitialRendered = true;

			if( this.SnapshotRefreshInterval.CompareTo( TimeSpan.Zero ) == 0 && this.HasInitialRendered )
				this.Element.LayoutUpdated -= this.Element_LayoutUpdated;
		}

		/// <summary>
		/// Computes where the element sits inside this control in whole pixels, only on axes where
		/// Width or Height is fixed; NaN (auto) sizes and Left or Top alignment leave 0. The used
		/// size is ActualWidth capped by Width and by this control's ActualWidth. Example: a
		/// control 200 wide holding a centred element 100 wide with margins 10 and 10 gives x =
		/// -20/2 + (int)(100 - 50) = 40, and Right alignment gives -20 + 100 = 80. Any exception
		/// returns the values reached so far.
		/// </summary>
		private Point GetLeftTopPoint()
		{
			int x = 0, y = 0;

			try
			{
				if( !DoubleHelper.IsNaN( this.Element.Width ) )
				{
					int elementActualWidth = ( int )this.Element.ActualWidth;
					if( elementActualWidth > this.Element.Width )
						elementActualWidth = ( int )this.Element.Width;
					if( elementActualWidth > this.ActualWidth )
						elementActualWidth = ( int )this.ActualWidth;

					if( this.Element.HorizontalAlignment == HorizontalAlignment.Center
						|| this.Element.HorizontalAlignment == HorizontalAlignment.Stretch )
					{
						x += -( ( int )this.Element.Margin.Left + ( int )this.Element.Margin.Right ) / 2;
						x += ( int )( this.ActualWidth / 2 - elementActualWidth / 2 );
					}
					else if( this.Element.HorizontalAlignment == HorizontalAlignment.Right )
					{
						x += -( ( int )this.Element.Margin.Left + ( int )this.Element.Margin.Right );
						x += ( int )( this.ActualWidth - elementActualWidth );
					}
				}

				if( !DoubleHelper.IsNaN( this.Element.Height ) )
				{
					int elementActualHeight = ( int )this.Element.ActualHeight;
					if( elementActualHeight > this.Element.Height )
						elementActualHeight = ( int )this.Element.Height;
					if( elementActualHeight > this.ActualHeight )
						elementActualHeight = ( int )this.ActualHeight;

					if( this.Element.VerticalAlignment == VerticalAlignment.Center
						|| this.Element.VerticalAlignment == VerticalAlignment.Stretch )
					{
						y += -( ( int )this.Element.Margin.Top + ( int )this.Element.Margin.Bottom ) / 2;
						y += ( int )( this.ActualHeight / 2 - elementActualHeight / 2 );
					}
					else if( this.Element.VerticalAlignment == VerticalAlignment.Bottom )
					{
						y += -( ( int )this.Element.Margin.Top + ( int )this.Element.Margin.Bottom );
						y += ( int )( this.ActualHeight - elementActualHeight );
					}
				}
			}
			catch { }

			return new Point( x, y );
		}

		private int GetOverflowHeight()
		{
			Thickness thickness = this.ElementOverflow;
			return ( int )( thickness.Top + thickness.Bottom );
		}

		private int GetOverflowWidth()
		{
			Thickness thickness = this.ElementOverflow;
			return ( int )( thickness.Left + thickness.Right );
		}

		/// <summary>
		/// Re-arranges the element at the last arranged size: in live mode at the alignment offset,
		/// in snapshot mode at the overflow origin. An uncached bitmap is dropped so OnRender
		/// retakes it, and until the element's first layout pass this also requests a repaint.
		/// </summary>
		private void InvalidateContainedVisual()
		{
			Point offset = this.GetLeftTopPoint();

			if( this.IsLive )
				this.Element.Arrange( new Rect( new Point( offset.X, offset.Y ), _size ) );
			else
				this.Element.Arrange( new Rect( new Point( this.ElementOverflow.Left, this.ElementOverflow.Top ), _size ) );

			if( !this.IsSnapshotCached )
				_bmp = null;

			if( !this.HasInitialRendered )
				this.InvalidateVisual();
		}

		/// <summary>
		/// Pixel size is the last arranged size rounded up plus the overflow, scaled from 96 to
		/// SnapshotDPI: 100.4 by 50 with 5 on every side gives 111 by 60, and 222 by 120 at 192,
		/// both drawn as 111 by 60 device-independent units. Returns false before any non-zero
		/// arrange.
		/// </summary>
		private bool TakeSnapshot()
		{
			if( _size.Width == 0 || _size.Height == 0 )
				return false;

			_bmp = new RenderTargetBitmap(
				( int )Math.Ceiling( ( Math.Ceiling( _size.Width ) + this.GetOverflowWidth() ) * this.SnapshotDPI / 96d ),
				( int )Math.Ceiling( ( Math.Ceiling( _size.Height ) + this.GetOverflowHeight() ) * this.SnapshotDPI / 96d ),
				 this.SnapshotDPI,
				 this.SnapshotDPI,
				 PixelFormats.Pbgra32 );

			_bmp.Render( this.Element );
			return true;
		}
		#endregion

		private enum CacheBits
		{
			HasInitialRendered = 0x0001,
			IsSnapshotCached = 0x0002
		}

		/// <summary>
		/// Null means a rebuild is pending; OnRender recreates the bitmap.
		/// </summary>
		private RenderTargetBitmap _bmp;
		private DispatcherTimer _dispatcherTimer;
		private BitVector32 _cacheBits = new BitVector32( 0 );
		/// <summary>
		/// The final size from the last ArrangeOverride that had an element; it stays zero until
		/// then.
		/// </summary>
		private Size _size;
	}
}
