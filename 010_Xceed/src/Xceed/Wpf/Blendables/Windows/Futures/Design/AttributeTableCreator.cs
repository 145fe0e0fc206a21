/*
 * Supplies the designer's attribute table for the particle controls. Each read of the table fills
 * a new builder by running every metadata factory in turn and gathers, per target assembly, the
 * property names a factory reports as ignored for serialization. ParticleCanvasMetadata lists the
 * canvas's attached property, the properties it places in the Behavior and Layout categories, and
 * the ones it hides.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Windows.Design.Metadata;
using System.ComponentModel; // CategoryAttribute
using Xceed.Utils.Wpf;

[assembly: ProvideMetadata( typeof( Xceed.Wpf.Blendables.Windows.Futures.Design.AttributeTableCreator ) )]

namespace Xceed.Wpf.Blendables.Windows.Futures.Design
{
  internal sealed class AttributeTableCreator : IProvideAttributeTable
  {
    AttributeTable IProvideAttributeTable.AttributeTable
    {
      get
      {
        // The particle assembly starts with an empty list; lists from factories for one assembly
        // are appended together, and a new assembly gets its list the first time it appears.
        var ignoredForSerializationProps = new Dictionary<System.Reflection.Assembly, List<string>>();
        ignoredForSerializationProps.Add( typeof( Particle ).Assembly, new List<string>() );

        AttributeTableBuilder builder = new AttributeTableBuilder();

        foreach( var helper in GetAttributeSetters() )
        {
          helper.SetAttributes( builder );

          IEnumerable<string> serializationIgnoredList;
          if( helper.TryGetIgnoredProperties( out serializationIgnoredList ) )
          {
            List<string> assemblyTracker;
            if( !ignoredForSerializationProps.TryGetValue( helper.TargetAssembly, out assemblyTracker ) )
            {
              assemblyTracker = new List<string>();
              ignoredForSerializationProps.Add( helper.TargetAssembly, assemblyTracker );
            }

            assemblyTracker.AddRange( serializationIgnoredList );
          }
        }

        return builder.CreateTable();
      }
    }

    /// <summary>
    /// Factories are created lazily and applied in this order.
    /// </summary>
    IEnumerable<RegisterMetadataFactory> GetAttributeSetters()
    {
      yield return new ParticleCanvasMetadata();
      yield return new ParticleEmitterMetadata();
      yield return new ParticleMetadata();
    }
  }

  internal sealed class ParticleCanvasMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType { get { return typeof( ParticleCanvas ); } }

    protected override IEnumerable<DependencyProperty> AttachedProperties
    {
      get
      {
        yield return ParticleCanvas.EmitParticlesProperty;
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Behavior, ParticleCanvas.AreEmittersEnabledProperty );
        // EmitParticles is both declared as attached above and placed in Behavior here.
        yield return new CategorizedProperty( CategoryAttribute.Behavior, ParticleCanvas.EmitParticlesProperty );

        yield return new CategorizedProperty( CategoryAttribute.Layout, ParticleCanvas.MaxParticlesProperty );
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        // Emitter, Emitters and Particles are listed as hidden rather than categorized.
        yield return new HiddenProperty( ParticleCanvas.EmitterProperty );
        yield return new HiddenProperty( ParticleCanvas.EmittersProperty );
        yield return new HiddenProperty( ParticleCanvas.ParticlesProperty );
      }
    }
  }
}
