/*
 * Supplies designer metadata for ParticleEmitter by overriding the base factory's hooks, which the
 * base SetAttributes reads and writes into an AttributeTableBuilder. Six emitter properties are
 * offered as attached properties on nested elements and filed under Layout. Two properties are
 * hidden by name, and the emitter is kept out of the toolbox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Windows.Design.Metadata;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.Blendables.Windows.Futures.Design
{
    internal sealed class ParticleEmitterMetadata : RegisterMetadataFactory
    {
        #region Constructors

        public ParticleEmitterMetadata()
        {
        }

        #endregion

        #region Base Class Overrides

        protected override Type TargetType
        {
            get
            {
                return typeof( ParticleEmitter );
            }
        }

        protected override bool IsToolboxBrowsable
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region AttachedProperties Read-Only Property

        /// <summary>
        /// Each entry gets AttachedPropertyBrowsableForChildren with IncludeDescendants set, so the
        /// designer offers it on any element nested under an emitter, not only on direct children.
        /// </summary>
        protected override IEnumerable<DependencyProperty> AttachedProperties
        {
            get
            {
                yield return ParticleEmitter.DefaultTravelDistancePerSecondProperty;
                yield return ParticleEmitter.MaxParticlesEmittedPerSecondProperty;
                yield return ParticleEmitter.ParticleDiameterProperty;
                yield return ParticleEmitter.ParticleDiameterVarianceProperty;
                yield return ParticleEmitter.ParticleLifetimeProperty;
                yield return ParticleEmitter.RadiationLevelProperty;
            }
        }

        #endregion

        #region CategorizedProperties Read-Only Property

        /// <summary>
        /// Mirrors the six AttachedProperties entries so each appears under Layout; a property
        /// added above without a matching line here gets no category.
        /// </summary>
        protected override IEnumerable<CategorizedProperty> CategorizedProperties
        {
            get
            {
                yield return new CategorizedProperty( CategoryAttribute.Layout, ParticleEmitter.DefaultTravelDistancePerSecondProperty );
                yield return new CategorizedProperty( CategoryAttribute.Layout, ParticleEmitter.MaxParticlesEmittedPerSecondProperty );
                yield return new CategorizedProperty( CategoryAttribute.Layout, ParticleEmitter.ParticleDiameterProperty );
                yield return new CategorizedProperty( CategoryAttribute.Layout, ParticleEmitter.ParticleDiameterVarianceProperty );
                yield return new CategorizedProperty( CategoryAttribute.Layout, ParticleEmitter.ParticleLifetimeProperty );
                yield return new CategorizedProperty( CategoryAttribute.Layout, ParticleEmitter.RadiationLevelProperty );
            }
        }

        #endregion

        #region HiddenProperties Read-Only Property

        /// <summary>
        /// Given as strings rather than DependencyProperty fields, so renaming either property is
        /// not caught at compile time.
        /// </summary>
        protected override IEnumerable<HiddenProperty> HiddenProperties
        {
            get
            {
                yield return new HiddenProperty( "ControllingElement" );
                yield return new HiddenProperty( "EmissionPoint" );
            }
        }
        #endregion
    }
}
