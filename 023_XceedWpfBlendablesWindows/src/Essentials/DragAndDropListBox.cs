/*
 * A ListBox that switches on DragAndDrop in its constructor and exposes DragAndDrop's options
 * under its own name. Each property has a change callback that copies the new value onto the
 * matching DragAndDrop attached property, which the shared handlers read. Callbacks run only on
 * change, so the defaults here match DragAndDrop's own (Move, null, false, null) to keep both
 * sides in step before anything is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
  public class DragAndDropListBox : ListBox
  {
    #region Constructors

    public DragAndDropListBox()
      : base()
    {
      // Setting Enabled here schedules the shared handlers at Loaded priority, when the list box
      // can find its window.
      this.SetValue( DragAndDrop.EnabledProperty, true );
    }

    #endregion Constructors

    #region Public Properties

    public static readonly DependencyProperty DropActionProperty = DependencyProperty.RegisterAttached( "DropAction", typeof( DropAction ),
      typeof( DragAndDropListBox ), new UIPropertyMetadata( DropAction.Move, DropActionPropertyChanged ) );

    public static DropAction GetDropAction( DependencyObject obj )
    {
      return ( DropAction )obj.GetValue( DropActionProperty );
    }
    public static void SetDropAction( DependencyObject obj, DropAction value )
    {
      obj.SetValue( DropActionProperty, value );
    }
    /// <summary>
    /// Forwards the value to DragAndDrop.DropActionProperty, which UpdateEffects and
    /// AddOrDeleteData read.
    /// </summary>
    private static void DropActionPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
    {
      depObj.SetValue( DragAndDrop.DropActionProperty, e.NewValue );
    }

    public static readonly DependencyProperty DragDataTemplateProperty = DependencyProperty.RegisterAttached( "DragDataTemplate", typeof( DataTemplate ),
      typeof( DragAndDropListBox ), new UIPropertyMetadata( null, DragDataTemplatePropertyChanged ) );

    public static DataTemplate GetDragDataTemplate( DependencyObject obj )
    {
      return ( DataTemplate )obj.GetValue( DragDataTemplateProperty );
    }
    public static void SetDragDataTemplate( DependencyObject obj, DataTemplate value )
    {
      obj.SetValue( DragDataTemplateProperty, value );
    }
    /// <summary>
    /// Forwards to DragAndDrop.DragDataTemplateProperty, which picks the preview template on
    /// DragEnter.
    /// </summary>
    private static void DragDataTemplatePropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
    {
      depObj.SetValue( DragAndDrop.DragDataTemplateProperty, e.NewValue );
    }

    public static readonly DependencyProperty UseStockVisualProperty = DependencyProperty.RegisterAttached( "UseStockVisual", typeof( bool ),
      typeof( DragAndDropListBox ), new UIPropertyMetadata( false, UseStockVisualPropertyChanged ) );

    public static bool GetUseStockVisual( DependencyObject obj )
    {
      return ( bool )obj.GetValue( UseStockVisualProperty );
    }
    public static void SetUseStockVisual( DependencyObject obj, bool value )
    {
      obj.SetValue( UseStockVisualProperty, value );
    }
    /// <summary>
    /// Forwards to DragAndDrop.UseStockVisualProperty; when true no preview adorner is created.
    /// </summary>
    private static void UseStockVisualPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
    {
      depObj.SetValue( DragAndDrop.UseStockVisualProperty, e.NewValue );
    }

    public static readonly DependencyProperty DragVisualProperty = DependencyProperty.RegisterAttached( "DragVisual", typeof( UIElement ),
      typeof( DragAndDropListBox ), new UIPropertyMetadata( null, DragVisualPropertyChanged ) );

    public static UIElement GetDragVisual( DependencyObject obj )
    {
      return ( UIElement )obj.GetValue( DragVisualProperty );
    }
    public static void SetDragVisual( DependencyObject obj, UIElement value )
    {
      obj.SetValue( DragVisualProperty, value );
    }
    /// <summary>
    /// Forwards to DragAndDrop.DragVisualProperty, which replaces the pressed item as the preview.
    /// </summary>
    private static void DragVisualPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
    {
      depObj.SetValue( DragAndDrop.DragVisualProperty, e.NewValue );
    }

    #endregion
  }
}
