/*
 * Makes a TreeView that enables the shared DragAndDrop service on itself and offers four attached
 * properties: drop action, drag template, stock-visual flag and drag visual. Each change callback
 * pushes the new value onto the same-named DragAndDrop attached property of the element it was set
 * on. The list and tree versions register separate properties that both forward to the same
 * DragAndDrop property, so on one element whichever changed last wins there. A value equal to this
 * file's default raises no callback, leaving DragAndDrop's own default in force.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
	public class DragAndDropTreeView : TreeView
	{
		public DragAndDropTreeView()
		{
			// As a local value this beats any style setter for DragAndDrop.Enabled on this tree.
			SetValue( DragAndDrop.EnabledProperty, true );
		}

		#region [Attached] DropAction dependency property

		/// <summary>
		/// The default Move stays local to this property; DragAndDrop only sees a drop action once
		/// a different value is set.
		/// </summary>
		public static readonly DependencyProperty DropActionProperty =
			DependencyProperty.RegisterAttached( "DropAction", typeof( DropAction ), typeof( DragAndDropTreeView ),
													 new UIPropertyMetadata( DropAction.Move, DropActionPropertyChanged ) );

		public static DropAction GetDropAction( DependencyObject obj )
		{
			return ( DropAction )obj.GetValue( DropActionProperty );
		}

		public static void SetDropAction( DependencyObject obj, DropAction value )
		{
			obj.SetValue( DropActionProperty, value );
		}

		private static void DropActionPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
		{
			depObj.SetValue( DragAndDrop.DropActionProperty, e.NewValue );
		}

		#endregion

		#region [Attached] DragDataTemplate dependency property

		public static readonly DependencyProperty DragDataTemplateProperty =
			DependencyProperty.RegisterAttached( "DragDataTemplate", typeof( DataTemplate ), typeof( DragAndDropTreeView ),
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
		/// Setting the template back to null after one was set forwards null, clearing the template
		/// DragAndDrop holds for that element.
		/// </summary>
		private static void DragDataTemplatePropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
		{
			depObj.SetValue( DragAndDrop.DragDataTemplateProperty, e.NewValue );
		}

		#endregion

		#region [Attached] UseStockVisual dependency property

		public static readonly DependencyProperty UseStockVisualProperty =
			DependencyProperty.RegisterAttached( "UseStockVisual", typeof( bool ), typeof( DragAndDropTreeView ),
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
		/// The boxed bool is forwarded as-is; false is passed on only when it replaces an earlier
		/// true.
		/// </summary>
		private static void UseStockVisualPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
		{
			depObj.SetValue( DragAndDrop.UseStockVisualProperty, e.NewValue );
		}

		#endregion

		#region [Attached] DragVisual dependency property

		public static readonly DependencyProperty DragVisualProperty =
			DependencyProperty.RegisterAttached( "DragVisual", typeof( UIElement ), typeof( DragAndDropTreeView ),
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
