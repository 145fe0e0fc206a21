/*
 * Turns a data item into a 3D model. The item is placed in a new ContentControl, and the control's
 * ContentTemplate is set from Template or from TemplateSelector. That control is then handed to
 * the base GetItemModel, which produces the result. Changing either property calls
 * RaiseRegenerationRequired.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
  public class DataTemplatedModelGenerator : VisualBrushedModelGenerator
  {
    #region Properties

    #region Template

    /// <summary>
    /// The default is null. A change calls OnTemplateChanged, which calls RaiseRegenerationRequired
    /// on the instance.
    /// </summary>
    public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register( "Template", typeof( DataTemplate ), typeof( DataTemplatedModelGenerator ),
      new UIPropertyMetadata( ( DataTemplate )null, new PropertyChangedCallback( OnTemplateChanged ) ) );

    public DataTemplate Template
    {
      get { return ( DataTemplate )GetValue( TemplateProperty ); }
      set { SetValue( TemplateProperty, value ); }
    }

    private static void OnTemplateChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( DataTemplatedModelGenerator )d ).RaiseRegenerationRequired();
    }

    #endregion

    #region TemplateSelector

    /// <summary>
    /// Like Template, a change here calls RaiseRegenerationRequired.
    /// </summary>
    public static readonly DependencyProperty TemplateSelectorProperty = DependencyProperty.Register( "TemplateSelector", typeof( DataTemplateSelector ), typeof( DataTemplatedModelGenerator ),
      new UIPropertyMetadata( ( DataTemplateSelector )null, new PropertyChangedCallback( OnTemplateSelectorChanged ) ) );

    public DataTemplateSelector TemplateSelector
    {
      get { return ( DataTemplateSelector )GetValue( TemplateSelectorProperty ); }
      set { SetValue( TemplateSelectorProperty, value ); }
    }

    private static void OnTemplateSelectorChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( ( DataTemplatedModelGenerator )d ).RaiseRegenerationRequired();
    }

    #endregion Template Selector

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// A new ContentControl is built on every call. When TemplateSelector is set, its result
    /// replaces Template, even when that result is null. The selector receives the host control as
    /// its container.
    /// </summary>
    public override object GetItemModel( object item )
    {
      ContentControl templateHost = new ContentControl();
      templateHost.Content = item;

      DataTemplate selectedTemplate = this.Template;

      if( this.TemplateSelector != null )
      {
        selectedTemplate = this.TemplateSelector.SelectTemplate( item, templateHost );
      }

      templateHost.ContentTemplate = selectedTemplate;

      return base.GetItemModel( templateHost );
    }

    #endregion
  }
}
