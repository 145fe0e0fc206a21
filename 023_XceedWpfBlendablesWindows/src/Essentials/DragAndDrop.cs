/*
 * Lets any ItemsControl with Enabled set take part in drag-and-drop, through one set of static
 * handlers shared by every enabled control, so only one drag can be tracked at a time. A left
 * press records the item under the pointer, and moving far enough starts DoDragDrop. The data
 * object carries either the item's XML text or the item itself. On the target, DragEnter decodes
 * that data and builds a preview adorner, DragOver moves the preview, and Drop inserts the data
 * and raises Dropped. After DoDragDrop returns a Move, the source removes its own item and raises
 * Dropped too. CleanUp and CleanUpOnDrop reset the shared state.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using Xceed.Wpf.Blendables.Utils.Media;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
  public sealed class DragAndDrop
  {
    #region Fields
    /// <summary>
    /// Pointer position on the pressed item container at mouse-down, relative to that container;
    /// used both for the drag threshold and for offsetting the preview.
    /// </summary>
    static Point _startPoint;
    static bool _isDown;
    /// <summary>
    /// Source-side state (the XML node and the raw item being dragged), set at mouse-down and
    /// cleared by CleanUp.
    /// </summary>
    static XmlElement _originalElement;
    /// <summary>
    /// Target-side state: the item rebuilt from the drag data in DragEnter, which Drop inserts and
    /// DragLeave or CleanUpOnDrop clears.
    /// </summary>
    static XmlElement _remoteElement;
    static object _originalElementCC;
    static object _remoteElementCC;
    static DataFormat _textFormat;
    /// <summary>
    /// Left null if looking up the "Object" format throws; every object-path check tests for null,
    /// so XML text drags keep working without it.
    /// </summary>
    static DataFormat _objectFormat;
    private static ItemsControl _attachedElement;
    private static DropPreviewAdorner _overlayElement;
    /// <summary>
    /// Item container under the pointer at mouse-down; non-null means a drag began in this process,
    /// which also picks the preview source on DragEnter.
    /// </summary>
    static UIElement _uiElement;
    /// <summary>
    /// Shared by all enabled controls; the last control whose handlers were set decides the
    /// coordinate space and adorner layer for every preview.
    /// </summary>
    static FrameworkElement _dragScope;
    #endregion
    #region Constructor
    static DragAndDrop()
    {
      new LicensingHelper().VerifyLicense();
      _textFormat = DataFormats.GetDataFormat( "Text" );
      try
      {
        _objectFormat = DataFormats.GetDataFormat( "Object" );
      }
      catch( Exception )
      {

      }
    }
    #endregion
    public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached( "Enabled", typeof( bool ), typeof( DragAndDrop ),
     new UIPropertyMetadata( false, EnabledPropertyChanged ) );

    public static FrameworkElement DragScope
    {
      get
      {
        return _dragScope;
      }
      set
      {
        _dragScope = value;
      }
    }

    public static bool GetEnabled( DependencyObject obj )
    {
      return ( bool )obj.GetValue( EnabledProperty );
    }
    public static void SetEnabled( DependencyObject obj, bool value )
    {
      obj.SetValue( EnabledProperty, value );
    }
    /// <summary>
    /// Only ItemsControls react. Attaching or detaching is deferred to Loaded priority so
    /// Window.GetWindow can find the hosting window in SetHandlers.
    /// </summary>
    private static void EnabledPropertyChanged( DependencyObject depObj, DependencyPropertyChangedEventArgs e )
    {
      ItemsControl item = depObj as ItemsControl;
      if( item != null )
      {
        _attachedElement = item;

        if( ( bool )e.NewValue )
        {
          _attachedElement.Dispatcher.BeginInvoke( new Action<ItemsControl>( SetHandlers ), System.Windows.Threading.DispatcherPriority.Loaded, item );
        }
        else
        {
          _attachedElement.Dispatcher.BeginInvoke( new Action<ItemsControl>( RemoveHandlers ), System.Windows.Threading.DispatcherPriority.Loaded, item );
        }
      }
    }

    public static readonly DependencyProperty DropActionProperty = DependencyProperty.RegisterAttached( "DropAction", typeof( DropAction ), typeof( DragAndDrop ),
     new UIPropertyMetadata( DropAction.Move ) );

    public static DropAction GetDropAction( DependencyObject obj )
    {
      return ( DropAction )obj.GetValue( DropActionProperty );
    }
    public static void SetDropAction( DependencyObject obj, DropAction value )
    {
      obj.SetValue( DropActionProperty, value );
    }

    public static readonly DependencyProperty DragDataTemplateProperty = DependencyProperty.RegisterAttached( "DragDataTemplate", typeof( DataTemplate ), typeof( DragAndDrop ),
     new UIPropertyMetadata( null ) );

    public static DataTemplate GetDragDataTemplate( DependencyObject obj )
    {
      return ( DataTemplate )obj.GetValue( DragDataTemplateProperty );
    }
    public static void SetDragDataTemplate( DependencyObject obj, DataTemplate value )
    {
      obj.SetValue( DragDataTemplateProperty, value );
    }

    public static readonly DependencyProperty UseStockVisualProperty = DependencyProperty.RegisterAttached( "UseStockVisual", typeof( bool ), typeof( DragAndDrop ),
     new UIPropertyMetadata( false ) );

    public static bool GetUseStockVisual( DependencyObject obj )
    {
      return ( bool )obj.GetValue( UseStockVisualProperty );
    }
    public static void SetUseStockVisual( DependencyObject obj, bool value )
    {
      obj.SetValue( UseStockVisualProperty, value );
    }

    public static readonly DependencyProperty DragVisualProperty = DependencyProperty.RegisterAttached( "DragVisual", typeof( UIElement ), typeof( DragAndDrop ),
     new UIPropertyMetadata( null ) );

    public static UIElement GetDragVisual( DependencyObject obj )
    {
      return ( UIElement )obj.GetValue( DragVisualProperty );
    }
    public static void SetDragVisual( DependencyObject obj, UIElement value )
    {
      obj.SetValue( DragVisualProperty, value );
    }

    public static readonly RoutedEvent DroppedEvent = EventManager.RegisterRoutedEvent( "Dropped", RoutingStrategy.Bubble, typeof( DropEventHandler ), typeof( DragAndDrop ) );
    
    public delegate void DropEventHandler( object sender, DropEventArgs e );

    public static void AddDroppedHandler( DependencyObject o, DropEventHandler handler )
    {
      UIElement element = o as UIElement;
      element.AddHandler( DragAndDrop.DroppedEvent, handler );
    }

    public static void RemoveDroppedHandler( DependencyObject o, DropEventHandler handler )
    {
      UIElement element = o as UIElement;
      element.RemoveHandler( DragAndDrop.DroppedEvent, handler );
    }

    /// <summary>
    /// Shifts the preview by the pointer position in the drag scope minus the grab point. E.g.
    /// grabbed at (10,5) on the item and now at (200,150) in the scope gives offsets (190,145).
    /// </summary>
    private static void DragMoved( object sender, DragEventArgs e )
    {
      if( null != _overlayElement )
      {
        #region DragMoved
        Point currentPosition = e.GetPosition(_dragScope);

        _overlayElement.LeftOffset = currentPosition.X - _startPoint.X;
        _overlayElement.TopOffset = currentPosition.Y - _startPoint.Y;
        #endregion
      }
    }
    /// <summary>
    /// Clears _isDown first so mouse moves during the modal DoDragDrop loop cannot start a second
    /// drag. Any exception is swallowed, and CleanUp always runs.
    /// </summary>
    private static void DragStarted( ItemsControl myItemsControl )
    {
      _isDown = false;

      if( _uiElement == null )
      {
        return;
      }

      #region DragStarted
      try
      {
        DataObject doData = CreateDataObject();

        #region Create the drag visual effect
        CreateDragVisual( myItemsControl );
        #endregion

        // Blocks until the drop ends; the returned effect is whatever the target set on the drop,
        // which decides whether the source removes its item.
        DragDropEffects _Effect = DragDrop.DoDragDrop( myItemsControl, doData, DragDropEffects.Copy | DragDropEffects.Move );

        DataAction daDataAction = DataAction.None;
        daDataAction = DataAction.None;

        daDataAction = MoveOrCopyItems( myItemsControl, _Effect, daDataAction );
      }
      catch( Exception )
      {

      }
      finally
      {
        CleanUp( myItemsControl );
      }
      #endregion
    }
    /// <summary>
    /// With UseStockVisual only the system cursor is shown. Otherwise the preview wraps DragVisual
    /// if one is set, else the pressed item container.
    /// </summary>
    private static void CreateDragVisual( ItemsControl myItemsControl )
    {
      if( !GetUseStockVisual( myItemsControl ) )
      {
        if( GetDragVisual( myItemsControl ) == null )
        {
          _overlayElement = new DropPreviewAdorner( _dragScope, _uiElement );
        }
        else
        {
          _overlayElement = new DropPreviewAdorner( _dragScope, GetDragVisual( myItemsControl ) );
        }

        AddDragOverlayElement( myItemsControl );
      }
    }
    /// <summary>
    /// Does nothing if the drag scope has no adorner layer, leaving _overlayElement set but not
    /// shown.
    /// </summary>
    private static void AddDragOverlayElement( ItemsControl myItemsControl )
    {
      AdornerLayer _layer = AdornerLayer.GetAdornerLayer( _dragScope );
      if( _layer != null )
      {
        _layer.Add( _overlayElement );
      }
    }
    /// <summary>
    /// Runs on the source after the drop. For Move, a bound list removes the XML node from its
    /// parent document, while an unbound list removes the item from Items. If there is no XML node,
    /// or removing it fails, Delete is reported so a Dropped handler can remove the item itself.
    /// Copy and None change nothing and raise no event.
    /// </summary>
    private static DataAction MoveOrCopyItems( ItemsControl myItemsControl, DragDropEffects _Effect, DataAction daDataAction )
    {
      if( _Effect == DragDropEffects.Move )
      {
        if( myItemsControl.ItemsSource != null )
        {
          if( _originalElement != null )
          {
            try
            {
              _originalElement.ParentNode.RemoveChild( _originalElement );
            }
            catch
            {
              daDataAction = DataAction.Delete;
            }

            _originalElement = null;
          }
          else
          {
            daDataAction = DataAction.Delete;
          }
        }
        else
        {
          myItemsControl.Items.Remove( _originalElementCC );
        }

        DropEventArgs args = new DropEventArgs( _originalElementCC, daDataAction, null );
        args.RoutedEvent = DroppedEvent;
        myItemsControl.RaiseEvent( args );
      }

      return daDataAction;
    }
    /// <summary>
    /// XML items travel as their OuterXml string under "Text", so another list or process can
    /// rebuild them. Any other item travels as the object reference under "Object", when that
    /// format exists.
    /// </summary>
    private static DataObject CreateDataObject()
    {
      DataObject doData = new DataObject();

      if( _originalElement != null )
      {
        string str = _originalElement.OuterXml;
        doData.SetData( _textFormat.Name, str );
      }
      else
      {
        if( _objectFormat != null )
        {
          doData.SetData( _objectFormat.Name, _originalElementCC );
        }
      }
      return doData;
    }
    /// <summary>
    /// Walks up from the hit element to the first ancestor that the generator maps to an item, or
    /// to a TreeViewItem. It stops at the control itself, so a press on empty space yields null and
    /// starts no drag.
    /// </summary>
    private static UIElement GetElementFromPoint( ItemsControl box, Point point )
    {
      DependencyObject element = box.InputHitTest( point ) as DependencyObject;
      while( true )
      {
        if( ( element == box ) || ( element == null ) )
        {
          break;
        }

        object tobj = box.ItemContainerGenerator.ItemFromContainer( element );
        if( ( !tobj.Equals( DependencyProperty.UnsetValue ) ) || ( element is TreeViewItem ) )
        {
          return element as UIElement;
        }

        element = VisualTreeHelper.GetParent( element );
      }

      return null;
    }
    /// <summary>
    /// Same walk as GetElementFromPoint but returns the data item. The TreeViewItem test comes
    /// first, so tree items give their Header even when the generator also knows them, unless the
    /// item is the TreeViewItem itself.
    /// </summary>
    private static object GetObjectFromPoint( ItemsControl box, Point point )
    {
      DependencyObject element = box.InputHitTest( point ) as DependencyObject;
      while( true )
      {
        if( ( element == box ) || ( element == null ) )
        {
          break;
        }

        object tobj = box.ItemContainerGenerator.ItemFromContainer( element );

        TreeViewItem tvi = element as TreeViewItem;
        if( ( tvi != null ) && !ReferenceEquals( tobj, tvi ) )
        {
          return tvi.Header;
        }

        if( !tobj.Equals( DependencyProperty.UnsetValue ) )
        {
          return tobj;
        }

        element = VisualTreeHelper.GetParent( element );
      }

      return null;
    }

    private static void SetHandlers( ItemsControl element )
    {
      element.AllowDrop = true;
      element.PreviewMouseLeftButtonDown += new MouseButtonEventHandler( PreviewMouseLeftButtonDown );
      element.PreviewMouseMove += new MouseEventHandler( PreviewMouseMove );
      element.PreviewMouseLeftButtonUp += new MouseButtonEventHandler( PreviewMouseLeftButtonUp );

      element.PreviewDragEnter += new DragEventHandler( PreviewDragEnter );
      element.PreviewDragOver += new DragEventHandler( PreviewDragOver );
      element.PreviewDrop += new DragEventHandler( PreviewDrop );
      element.PreviewDragLeave += new DragEventHandler( PreviewDragLeave );

      // The window's content becomes the drag scope so the preview can move across the whole
      // window. Without a window, or with non-FrameworkElement content, the control itself is
      // used.
      Window window = Window.GetWindow( element );

      if( window != null )
      {

        DragScope = window.Content as FrameworkElement;
      }

      if( DragScope == null )
      {
        DragScope = element;
      }
    }
    /// <summary>
    /// Detaches the same static handlers; DragScope is left as it was.
    /// </summary>
    private static void RemoveHandlers( ItemsControl element )
    {
      element.AllowDrop = false;
      element.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler( PreviewMouseLeftButtonDown );
      element.PreviewMouseMove -= new MouseEventHandler( PreviewMouseMove );
      element.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler( PreviewMouseLeftButtonUp );

      element.PreviewDragEnter -= new DragEventHandler( PreviewDragEnter );
      element.PreviewDragOver -= new DragEventHandler( PreviewDragOver );
      element.PreviewDrop -= new DragEventHandler( PreviewDrop );
      element.PreviewDragLeave -= new DragEventHandler( PreviewDragLeave );
    }
    /// <summary>
    /// Returns false and sets None when neither data format is present or neither Copy nor Move is
    /// allowed. When both are allowed, Ctrl gives Copy and no key gives Move, but a target whose
    /// DropAction is Copy always gets Copy. When only one is allowed, that one is used.
    /// </summary>
    private static bool UpdateEffects( ItemsControl depobj, DragEventArgs e )
    {
      if( !e.Data.GetDataPresent( _textFormat.Name ) )
      {
        if( ( _objectFormat == null ) || ( !e.Data.GetDataPresent( _objectFormat.Name ) ) )
        {
          e.Effects = DragDropEffects.None;
          return false;
        }
      }

      if( ( e.AllowedEffects & DragDropEffects.Copy ) == 0 && ( ( e.AllowedEffects & DragDropEffects.Move ) == 0 ) )
      {
        e.Effects = DragDropEffects.None;
        return false;
      }

      if( ( ( e.AllowedEffects & DragDropEffects.Copy ) != 0 ) && ( ( e.AllowedEffects & DragDropEffects.Move ) != 0 ) )
      {
        if( ( e.KeyStates & DragDropKeyStates.ControlKey ) != 0 )
        {
          e.Effects = DragDropEffects.Copy;
        }
        else
        {
          e.Effects = DragDropEffects.Move;
        }

        if( DragAndDrop.GetDropAction( depobj ) == DropAction.Copy )
        {
          e.Effects = DragDropEffects.Copy;
        }
      }
      else
      {
        e.Effects = ( e.AllowedEffects & ( DragDropEffects.Copy | DragDropEffects.Move ) );
      }

      return true;
    }
    /// <summary>
    /// Serializes an object to a XAML string.
    /// </summary>
    private static object GetDragData( object obj )
    {
      return XamlWriter.Save( obj );
    }
    /// <summary>
    /// Climbs visual parents until it reaches a Window, which it returns, or an element with no
    /// FrameworkElement parent, which it returns itself.
    /// </summary>
    private static FrameworkElement GetRootParent( FrameworkElement element )
    {
      FrameworkElement fe = VisualTreeHelper.GetParent( element ) as FrameworkElement;
      Window window = fe as Window;

      if( ( fe == null ) || ( window != null ) )
      {
        if( window != null )
        {
          return window;
        }

        return element;
      }

      return GetRootParent( fe );
    }

    /// <summary>
    /// A click released before the drag threshold ends here and clears the pending drag; Handled
    /// stays false so selection still works.
    /// </summary>
    static void PreviewMouseLeftButtonUp( object sender, MouseButtonEventArgs e )
    {
      e.Handled = false;
      CleanUp( sender as ItemsControl );
    }

    /// <summary>
    /// Resets only source-side state. _remoteElement and _remoteElementCC are left for the drop and
    /// leave handlers.
    /// </summary>
    private static void CleanUp( ItemsControl itemsControl )
    {
      #region Clean-up

      if( null != _overlayElement )
      {
        RemoveDragOverlayElement();

        _overlayElement = null;
      }

      _originalElement = null;
      _originalElementCC = null;
      _uiElement = null;
      _isDown = false;
      #endregion
    }

    /// <summary>
    /// The adorner is removed through the layer it sits in, found by walking its ancestors, rather
    /// than through _dragScope, which may have changed since it was added.
    /// </summary>
    private static void RemoveDragOverlayElement()
    {
      AdornerLayer _layer = VisualTreeHelperEx.FindAncestorByType<AdornerLayer>( _overlayElement );
      if( _layer != null )
        _layer.Remove( _overlayElement );
    }

    static void PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
    {
      e.Handled = false;

      ItemsControl myItemsControl = ( sender as ItemsControl );
      // Hit testing happens in the control's own coordinates; a press that hits no item leaves
      // _isDown false.
      _uiElement = GetElementFromPoint( myItemsControl, e.GetPosition( myItemsControl ) );

      if( _uiElement == null )
      {
        return;
      }

      object oData = GetObjectFromPoint( myItemsControl, e.GetPosition( myItemsControl ) );
      _originalElement = oData as XmlElement;
      _originalElementCC = oData;

      _isDown = true;
      // Measured against the container, not the control, so scrolling the list does not shift the
      // grab point.
      _startPoint = e.GetPosition( _uiElement );
    }
    static void PreviewMouseMove( object sender, MouseEventArgs e )
    {
      e.Handled = false;

      if( _isDown )
      {
        if( _uiElement != null )
        {
          ItemsControl myItemsControl = ( sender as ItemsControl );

#pragma warning disable 618
          // A drag starts only after moving more than four times the system minimum drag distance
          // on either axis; with a 4-pixel minimum that is over 16 pixels.
          if( ( Math.Abs( e.GetPosition( _uiElement ).X - _startPoint.X ) > SystemParameters.MinimumHorizontalDragDistance * 4 ) ||
            ( Math.Abs( e.GetPosition( _uiElement ).Y - _startPoint.Y ) > SystemParameters.MinimumVerticalDragDistance * 4 ) )
#pragma warning restore 618
          {
            DragStarted( myItemsControl );
          }
        }
      }
    }
    /// <summary>
    /// Updates the effect on every move. Marking the event handled keeps the effect it set; a
    /// rejected drag is left unhandled with None.
    /// </summary>
    static void PreviewDragOver( object sender, DragEventArgs e )
    {
      ItemsControl myItemsControl = ( sender as ItemsControl );
      if( myItemsControl == null )
      {
        return;
      }

      if( !UpdateEffects( myItemsControl, e ) )
      {
        return;
      }

      DragMoved( sender, e );
      e.Handled = true;
    }

    /// <summary>
    /// Runs on the target. It inserts or reports the data, finds the item under the drop point,
    /// raises Dropped and then clears target state. The effect set here is what DoDragDrop returns
    /// to the source.
    /// </summary>
    static void PreviewDrop( object sender, DragEventArgs e )
    {
      ItemsControl myItemsControl = ( sender as ItemsControl );
      if( myItemsControl == null )
      {
        return;
      }

      if( !UpdateEffects( myItemsControl, e ) )
      {
        return;
      }

      DataAction daDataAction = DataAction.None;
      daDataAction = DataAction.None;

      daDataAction = AddOrDeleteData( e, myItemsControl, daDataAction );

      object oDataDrop = GetObjectFromPoint( myItemsControl, e.GetPosition( myItemsControl ) );

      DropEventArgs args = new DropEventArgs( _remoteElementCC, daDataAction, oDataDrop );
      args.RoutedEvent = DroppedEvent;
      myItemsControl.RaiseEvent( args );

      CleanUpOnDrop();

      e.Handled = true;
    }
    /// <summary>
    /// Unbound lists add the rebuilt item straight to Items unless DropAction is Delete. Bound
    /// lists must change their source. Delete is reported without inserting anything, and anything
    /// that cannot be inserted into an XmlDataProvider document is reported as Add, so a Dropped
    /// handler can do the insert.
    /// </summary>
    private static DataAction AddOrDeleteData( DragEventArgs e, ItemsControl myItemsControl, DataAction daDataAction )
    {
      if( myItemsControl.ItemsSource == null )
      {
        if( GetDropAction( myItemsControl ) != DropAction.Delete )
        {
          if( _remoteElement != null )
          {
            myItemsControl.Items.Add( _remoteElement );
          }
          else
          {
            if( _remoteElementCC != null )
            {
              myItemsControl.Items.Add( _remoteElementCC );
            }
          }
        }
      }
      else
      {
        if( GetDropAction( myItemsControl ) == DropAction.Delete )
        {
          daDataAction = DataAction.Delete;
        }
        else
        {
          if( myItemsControl.DataContext != null )
          {
            XmlElement elementDrop = GetObjectFromPoint( myItemsControl, e.GetPosition( myItemsControl ) ) as XmlElement;
            XmlDataProvider xmlDataProvider = myItemsControl.DataContext as XmlDataProvider;
            if( ( xmlDataProvider != null ) && ( _remoteElement != null ) )
            {
              #region Drag and Drop

#pragma warning disable 2002
              XmlDocument doc = xmlDataProvider.Document;
              // The node comes from the XmlDocument built in DragEnter and must be imported before
              // it can join the provider's document; deep import copies its whole subtree.
              XmlElement dcTemp = ( XmlElement )doc.ImportNode( _remoteElement, true ); //Deep CLoning
#pragma warning restore 2002

              // Get the XPath for the element whose ItemsSource property we are dropping into
              // see if we there is an element in this location (closer then the documentelement)
              // if so then we want to place the child into that element rather then the
              // Document element.
              Binding dataBinding = BindingOperations.GetBinding( myItemsControl, ItemsControl.ItemsSourceProperty );
              XmlNode destinationData = xmlDataProvider.Document.DocumentElement;
              // The destination is the parent of the first node matching the binding's XPath. E.g.
              // XPath "Library/Book" finds the first Book and uses Library. If nothing matches,
              // the last step is cut off and "Library" is selected directly. If that also fails,
              // or the XPath has no slash, the document element is used.
              if( dataBinding.XPath != null && dataBinding.XPath != String.Empty )
              {
                XmlNode temp = xmlDataProvider.Document.SelectSingleNode( dataBinding.XPath,
                xmlDataProvider.XmlNamespaceManager );
                if( temp != null )
                {
                  destinationData = temp.ParentNode;
                }
                else
                {
                  int retIndex = dataBinding.XPath.LastIndexOf( '/' );
                  if( retIndex >= 0 )
                  {
                    string xpathroot = dataBinding.XPath.Substring( 0, retIndex );
                    destinationData = xmlDataProvider.Document.SelectSingleNode( xpathroot, xmlDataProvider.XmlNamespaceManager );
                  }
                }

                if( destinationData == null )
                {
                  destinationData = xmlDataProvider.Document.DocumentElement;
                }
              }

              try
              {
                // Dropping on empty space appends to the destination, falling back to the document
                // element; dropping on an XML item puts the new node right after it.
                if( elementDrop == null )
                {
                  try
                  {
                    destinationData.AppendChild( dcTemp );
                  }
                  catch
                  {
                    xmlDataProvider.Document.DocumentElement.AppendChild( dcTemp );
                  }
                }
                else
                {
                  elementDrop.ParentNode.InsertAfter( dcTemp, elementDrop );
                }

              }
              catch
              {
                daDataAction = DataAction.Add; ;
              }
              #endregion
            }
            else
            {
              daDataAction = DataAction.Add;
            }
          }
          else
          {
            daDataAction = DataAction.Add;
          }
        }
      }
      return daDataAction;
    }
    /// <summary>
    /// Leaves source-side _originalElement and _originalElementCC alone, because MoveOrCopyItems
    /// still needs them after DoDragDrop returns.
    /// </summary>
    private static void CleanUpOnDrop()
    {
      #region Clean-up
      if( null != _overlayElement )
      {
        RemoveDragOverlayElement();
      }
      _remoteElement = null;
      _remoteElementCC = null;
      _overlayElement = null;
      _uiElement = null;
      _isDown = false;
      #endregion
    }
    /// <summary>
    /// Builds the target's view of the drag. XML text is parsed into a fresh document with no
    /// resolver, so external references are not fetched. Otherwise the object is taken from the
    /// "Object" format.
    /// </summary>
    static void PreviewDragEnter( object sender, DragEventArgs e )
    {
      ItemsControl myItemsControl = ( sender as ItemsControl );

      if( myItemsControl == null )
        return;

      if( !UpdateEffects( myItemsControl, e ) )
      {
        return;
      }

      ContentControl cc = new ContentControl();
      string metadata = e.Data.GetData( _textFormat.Name ) as string;

      if( metadata != null )
      {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        try
        {
          doc.LoadXml( metadata );
          _remoteElement = doc.DocumentElement;
        }
        catch( XmlException )
        {
          _remoteElement = null;
        }
        _remoteElementCC = _remoteElement;
        cc.Content = _remoteElement;
      }
      else
      {
        #region Adorner for drag of ListBox and ComboBox
        if( _objectFormat != null )
        {
          object obj = e.Data.GetData( _objectFormat.Name );

          // A ListBoxItem or TreeViewItem is rebuilt twice from its XAML, giving separate instances
          // for the preview and for insertion, so neither is the container still held by the
          // source list.
          if( ( obj.GetType().Name == "ListBoxItem" ) || ( obj is TreeViewItem ) )
          {
            #region ListBoxItem

            string sXaml = XamlWriter.Save( obj );

            XmlReader rXmlReader;

            rXmlReader = new XmlTextReader( new StringReader( sXaml ) );
            cc.Content = XamlReader.Load( rXmlReader );

            rXmlReader = new XmlTextReader( new StringReader( sXaml ) );
            _remoteElementCC = XamlReader.Load( rXmlReader );
            #endregion
          }
          else
          {
            cc.Content = e.Data.GetData( _objectFormat.Name );
            _remoteElementCC = e.Data.GetData( _objectFormat.Name );
          }
        }
        #endregion
      }

      // The preview content uses DragDataTemplate if set, else the target's ItemTemplate.
      DataTemplate dataTemplate = GetDragDataTemplate( myItemsControl );
      if( dataTemplate != null )
      {
        cc.ContentTemplate = dataTemplate;
      }
      else
      {
        cc.ContentTemplate = myItemsControl.ItemTemplate;
      }

      // A preview is built only if none exists yet, so a drag started in this process keeps the
      // one from DragStarted until it leaves a control. It uses DragVisual if set, else the source
      // container when known, else the templated content for drags from elsewhere.
      if( GetUseStockVisual( myItemsControl ) == false )
      {
        if( _overlayElement == null )
        {
          if( GetDragVisual( myItemsControl ) == null )
          {
            if( ( _originalElement == null ) || ( _uiElement == null ) )
            {
              if( _uiElement == null )
              {
                _overlayElement = new DropPreviewAdorner( _dragScope, cc );
              }
              else
              {
                _overlayElement = new DropPreviewAdorner( _dragScope, _uiElement );
              }
            }
            else
            {
              _overlayElement = new DropPreviewAdorner( _dragScope, _uiElement );
            }
          }
          else
          {
            _overlayElement = new DropPreviewAdorner( _dragScope, GetDragVisual( myItemsControl ) );
          }

          AddDragOverlayElement( myItemsControl );

          DragMoved( sender, e );
        }
      }

      e.Handled = true;
    }
    /// <summary>
    /// Removes the preview and the decoded data; entering another enabled control rebuilds both in
    /// DragEnter.
    /// </summary>
    static void PreviewDragLeave( object sender, DragEventArgs e )
    {
      if( null != _overlayElement )
      {
        #region Clean-up
        RemoveDragOverlayElement();

        _overlayElement = null;
        _remoteElement = null;
        _remoteElementCC = null;

        e.Handled = true;
        #endregion
      }
    }
  }
}
