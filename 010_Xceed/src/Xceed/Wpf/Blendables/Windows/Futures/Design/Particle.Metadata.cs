/*
 * Supplies designer metadata for Particle through the same base-class hooks: it keeps Particle out
 * of the toolbox, files DelayRemovalAfterParticleBursts under Behavior, and hides State from the
 * property grid. It declares no attached or ignored properties, so the base defaults yield nothing
 * for those.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Futures.Design
{
    internal sealed class ParticleMetadata : RegisterMetadataFactory
    {
        #region Constructors

        public ParticleMetadata()
        {
        }

        #endregion

        #region Base Class Overrides

        protected override Type TargetType
        {
            get
            {
                return typeof( Particle );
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

        #region CategorizedProperties Read-Only Property

        protected override IEnumerable<CategorizedProperty> CategorizedProperties
        {
            get
            {
                yield return new CategorizedProperty( CategoryAttribute.Behavior, Particle.DelayRemovalAfterParticleBurstsProperty);
            }
        }

        #endregion

        #region HiddenProperties Read-Only Property

        protected override IEnumerable<HiddenProperty> HiddenProperties
        {
            get
            {
                // Passed as a DependencyProperty, so HiddenProperty throws ArgumentNullException
                // if this field is null when enumerated.
                yield return new HiddenProperty( Particle.StateProperty );
            }
        }

        #endregion

    }
}
