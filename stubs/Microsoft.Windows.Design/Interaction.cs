/*
 * Stand-in for Microsoft.Windows.Design.Interaction (Visual Studio / Blend designer framework):
 * designer view, selection, adorners and context menu providers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Model;

namespace Microsoft.Windows.Design.Interaction
{
  public class DesignerView : Decorator
  {
    public EditingContext Context { get; set; }

    public ViewItem RootView { get; set; }
  }

  public sealed class CurrentDesignerView : ContextItem
  {
    public CurrentDesignerView()
    {
    }

    public CurrentDesignerView( DesignerView view )
    {
      this.View = view;
    }

    public DesignerView View { get; private set; }
  }

  public class Selection : ContextItem
  {
    public Selection()
      : this( new ModelItem[ 0 ] )
    {
    }

    public Selection( IEnumerable<ModelItem> selectedObjects )
    {
      m_selectedObjects = selectedObjects.ToList();
    }

    public ModelItem PrimarySelection
    {
      get { return m_selectedObjects.FirstOrDefault(); }
    }

    public IEnumerable<ModelItem> SelectedObjects
    {
      get { return m_selectedObjects; }
    }

    public int SelectionCount
    {
      get { return m_selectedObjects.Count; }
    }

    private readonly List<ModelItem> m_selectedObjects;
  }

  public static class SelectionOperations
  {
    public static Selection SelectOnly( EditingContext context, ModelItem itemToSelect )
    {
      Selection selection = new Selection( new ModelItem[] { itemToSelect } );
      context.Items.SetValue( selection );
      return selection;
    }
  }

  public abstract class AdornerProvider : FeatureProvider
  {
    protected AdornerProvider()
    {
      this.Adorners = new Collection<UIElement>();
    }

    public Collection<UIElement> Adorners { get; private set; }

    protected EditingContext Context { get; private set; }

    protected virtual void Activate( ModelItem item )
    {
      this.Context = item.Context;
    }

    protected virtual void Deactivate()
    {
    }
  }

  public enum AdornerStretch
  {
    None,
    Stretch,
    Fill
  }

  public class AdornerPlacementCollection : Collection<KeyValuePair<string, double[]>>
  {
    public void SizeRelativeToContentHeight( double factor, double offset )
    {
      this.Add( new KeyValuePair<string, double[]>( "SizeRelativeToContentHeight", new double[] { factor, offset } ) );
    }

    public void SizeRelativeToContentWidth( double factor, double offset )
    {
      this.Add( new KeyValuePair<string, double[]>( "SizeRelativeToContentWidth", new double[] { factor, offset } ) );
    }

    public void PositionRelativeToContentHeight( double factor, double offset )
    {
      this.Add( new KeyValuePair<string, double[]>( "PositionRelativeToContentHeight", new double[] { factor, offset } ) );
    }

    public void PositionRelativeToContentWidth( double factor, double offset )
    {
      this.Add( new KeyValuePair<string, double[]>( "PositionRelativeToContentWidth", new double[] { factor, offset } ) );
    }
  }

  public class AdornerPanel : Panel
  {
    public static readonly DependencyProperty PlacementsProperty = DependencyProperty.RegisterAttached( "Placements", typeof( AdornerPlacementCollection ), typeof( AdornerPanel ) );
    public static readonly DependencyProperty HorizontalStretchProperty = DependencyProperty.RegisterAttached( "HorizontalStretch", typeof( AdornerStretch ), typeof( AdornerPanel ) );
    public static readonly DependencyProperty VerticalStretchProperty = DependencyProperty.RegisterAttached( "VerticalStretch", typeof( AdornerStretch ), typeof( AdornerPanel ) );

    public static void SetPlacements( UIElement adorner, AdornerPlacementCollection placements )
    {
      adorner.SetValue( PlacementsProperty, placements );
    }

    public static void SetHorizontalStretch( UIElement adorner, AdornerStretch value )
    {
      adorner.SetValue( HorizontalStretchProperty, value );
    }

    public static void SetVerticalStretch( UIElement adorner, AdornerStretch value )
    {
      adorner.SetValue( VerticalStretchProperty, value );
    }
  }

  public class MenuActionEventArgs : EventArgs
  {
    public MenuActionEventArgs( EditingContext context )
    {
      this.Context = context;
    }

    public EditingContext Context { get; private set; }

    public Selection Selection
    {
      get { return this.Context.Items.GetValue<Selection>(); }
    }
  }

  public class MenuAction
  {
    public MenuAction( string displayName )
    {
      this.DisplayName = displayName;
    }

    public string DisplayName { get; set; }

    public Uri ImageUri { get; set; }

    public event EventHandler<MenuActionEventArgs> Execute;

    public void RaiseExecute( EditingContext context )
    {
      if( this.Execute != null )
        this.Execute( this, new MenuActionEventArgs( context ) );
    }
  }

  public abstract class ContextMenuProvider : FeatureProvider
  {
    protected ContextMenuProvider()
    {
      this.Items = new Collection<MenuAction>();
    }

    public Collection<MenuAction> Items { get; private set; }
  }

  public abstract class PrimarySelectionContextMenuProvider : ContextMenuProvider
  {
  }
}
