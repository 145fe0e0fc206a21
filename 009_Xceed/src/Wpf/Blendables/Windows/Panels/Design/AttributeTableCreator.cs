/*
 * Builds the designer attribute table by running each metadata factory from GetAttributeSetters
 * against one shared AttributeTableBuilder, then calling CreateTable on it. Along the way it
 * groups each factory's ignored property names by target assembly. Nothing is cached, so every
 * read of AttributeTable creates new factories and a new table.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Windows.Design.Metadata;

[assembly: ProvideMetadata( typeof( Xceed.Wpf.Blendables.Windows.Panels.Design.AttributeTableCreator ) )]

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class AttributeTableCreator : IProvideAttributeTable
  {
    AttributeTable IProvideAttributeTable.AttributeTable
    {
      get
      {
        var ignoredPropertyDictionary = new Dictionary<Assembly, List<string>>();
        // Carousel's assembly is seeded with an empty list, so it has an entry even when no
        // factory reports ignored properties.
        ignoredPropertyDictionary.Add( typeof( Carousel ).Assembly, new List<string>() );

        var builder = new AttributeTableBuilder();

        foreach( var item in this.GetAttributeSetters() )
        {
          item.SetAttributes( builder );

          IEnumerable<string> propertyNames;

          if( item.TryGetIgnoredProperties( out propertyNames ) )
          {
            List<string> properties;

            // The first factory that reports ignored properties for an assembly creates that
            // assembly's list, and later ones append to it, so the same name coming from two
            // factories is kept twice.
            if( !ignoredPropertyDictionary.TryGetValue( item.TargetAssembly, out properties ) )
            {
              properties = new List<string>();
              ignoredPropertyDictionary.Add( item.TargetAssembly, properties );
            }

            properties.AddRange( propertyNames );
          }
        }

        return builder.CreateTable();
      }
    }

    /// <summary>
    /// Yields twenty-two factories lazily, one per supported type; a new metadata class takes
    /// effect only once it is added here.
    /// </summary>
    private IEnumerable<RegisterMetadataFactory> GetAttributeSetters()
    {
      yield return new AnimatedTimelinePanelMetadata();
      yield return new AnimationPanelMetadata();
      yield return new AutoStretchStackPanelMetadata();
      yield return new CameraPanelMetadata();
      yield return new CarouselMetadata();
      yield return new ColumnDefinitionMetadata();
      yield return new DefinitionBaseMetadata();
      yield return new DockPanelMetadata();
      yield return new ForceDirectedAnimatorMetadata();
      yield return new GridMetadata();
      yield return new GridSplitterMetadata();
      yield return new PerspectivePanelMetadata();
      yield return new RadialCanvasMetadata();
      yield return new RandomPanelMetadata();
      yield return new RowDefinitionMetadata();
      yield return new StackDefinitionMetadata();
      yield return new StackLengthMetadata();
      yield return new StackPanelMetadata();
      yield return new StackedStackPanelMetadata();
      yield return new SwitchPanelMetadata();
      yield return new SwitchPresenterMetadata();
      yield return new WrapPanelMetadata();
    }
  }
}
