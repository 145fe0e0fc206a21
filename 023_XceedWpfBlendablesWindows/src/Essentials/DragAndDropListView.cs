/*
 * Makes a ListView that turns on the shared DragAndDrop service for itself and exposes four
 * attached properties that mirror DragAndDrop's own. Each property's change callback copies the
 * new value onto the matching DragAndDrop attached property of the same object, so setting
 * DragAndDropListView.DragVisual on an element has the same effect as setting
 * DragAndDrop.DragVisual there. Callbacks run only when a value changes, so a value equal to this
 * file's default (Move, null, false, null) is never forwarded and DragAndDrop keeps its own
 * default.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
	public class DragAndDropListView : ListView
	{
		public DragAndDropListView()
		{
			// This is set as a local value, which outranks style setters, so the list stays
			// enabled for drag-and-drop unless code clears or overwrites it.
			SetValue( DragAndDrop.EnabledProperty, true );
		}

		#region [Attached] DropAction dependency property

		/// <summary>
		/// The property is attached, so it can be set on the list itself or on any other element,
		/// and it forwards to whichever object it was set on.
		/// </summary>
		public static readonly DependencyProperty DropActionProperty =
			DependencyProperty.RegisterAttached( "DropAction", typeof( DropAction ), typeof( DragAndDropListView ),
													 new UIPropertyMetadata( DropAction.Move, DropActionPropertyChanged ) );

		public static DropAction GetDropAction( DependencyObject obj )
		{
			return ( DropAction )obj.GetValue( DropActionProperty );
		}

		public static void SetDropAction( DependencyObject obj, DropAction value )
		{
			obj.SetValue( DropActionProperty, value );
		}

		/// <summary>
		/// Forwarding runs one way only: setting DragAndDrop.DropAction directly does not flow back
		/// here, so the two values can differ.
		/// </summary>
		private static void DropActionPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
		{
			depObj.SetValue( DragAndDrop.DropActionProperty, e.NewValue );
		}

		#endregion

		#region [Attached] DragDataTemplate dependency property

		public static readonly DependencyProperty DragDataTemplateProperty =
			DependencyProperty.RegisterAttached( "DragDataTemplate", typeof( DataTemplate ), typeof( DragAndDropListView ),
													 new UIPropertyMetadata( null, DragDataTemplatePropertyChanged ) );

		public static DataTemplate GetDragDataTemplate( DependencyObject obj )
		{
			return ( DataTemplate )obj.GetValue( DragDataTemplateProperty );
		}

		public static void SetDragDataTemplate( DependencyObject obj, DataTemplate value )
		{
			obj.SetValue( DragDataTemplateProperty, value );
		}

		/// <summary>
		/// Clearing the template back to null after one was set is a change, so null is forwarded
		/// and replaces the template held by DragAndDrop.
		/// </summary>
		private static void DragDataTemplatePropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
		{
			depObj.SetValue( DragAndDrop.DragDataTemplateProperty, e.NewValue );
		}

		#endregion

		#region [Attached] UseStockVisual dependency property

		public static readonly DependencyProperty UseStockVisualProperty =
			DependencyProperty.RegisterAttached( "UseStockVisual", typeof( bool ), typeof( DragAndDropListView ),
													 new UIPropertyMetadata( false, UseStockVisualPropertyChanged ) );

		public static bool GetUseStockVisual( DependencyObject obj )
		{
			return ( bool )obj.GetValue( UseStockVisualProperty );
		}

		public static void SetUseStockVisual( DependencyObject obj, bool value )
		{
			obj.SetValue( UseStockVisualProperty, value );
		}

		/// <summary>
		/// A false value reaches DragAndDrop only when it replaces an earlier true, because false
		/// is the default here.
		/// </summary>
		private static void UseStockVisualPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
		{
			depObj.SetValue( DragAndDrop.UseStockVisualProperty, e.NewValue );
		}

		#endregion

		#region [Attached] DragVisual dependency property

		public static readonly DependencyProperty DragVisualProperty =
			DependencyProperty.RegisterAttached( "DragVisual", typeof( UIElement ), typeof( DragAndDropListView ),
													 new UIPropertyMetadata( null, DragVisualPropertyChanged ) );

		public static UIElement GetDragVisual( DependencyObject obj )
		{
			return ( UIElement )obj.GetValue( DragVisualProperty );
		}

		public static void SetDragVisual( DependencyObject obj, UIElement value )
		{
			obj.SetValue( DragVisualProperty, value );
		}

		private static void DragVisualPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
		{
			depObj.SetValue( DragAndDrop.DragVisualProperty, e.NewValue );
		}

		#endregion
	}
}
