/*
 * Provides the base for per-control designer metadata. A subclass names its TargetType and may
 * override sequences of attached, categorized, hidden and ignored properties, each empty by
 * default. SetAttributes walks the first three in a fixed order, hands each entry to
 * DesignTimeHelper.SetAttribute against TargetType, then adds ToolboxBrowsable.No directly when
 * the toolbox flag is false. HiddenProperty and CategorizedProperty carry either a name or a
 * DependencyProperty as an untyped Value, so both forms go through one call. IgnoredProperties is
 * not applied here; callers read it through TryGetIgnoredProperties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Interaction;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.Blendables.Windows.Futures.Design
{
    internal abstract class RegisterMetadataFactory
    {
        #region Protected Inner Classes

        /// <summary>
        /// Immutable wrapper whose Value is either a non-empty string or a non-null
        /// DependencyProperty; an empty string is rejected with ArgumentNullException just like
        /// null.
        /// </summary>
        protected sealed class HiddenProperty
        {
            public HiddenProperty( string propertyName )
            {

                if (string.IsNullOrEmpty(propertyName))
                    throw new ArgumentNullException("propertyName");

                m_value = propertyName;
            }

            public HiddenProperty( DependencyProperty dp )
            {

                if (dp == null)
                    throw new ArgumentNullException("dp");

                m_value = dp;
            }

            internal object Value
            {
                get
                {
                    return m_value;
                }
            }

            #region Private Data Members

            private readonly object m_value;

            #endregion
        }

        /// <summary>
        /// Pairs a category with a property given by name or DependencyProperty; the chained
        /// private constructor runs first, so a null category throws before the property argument
        /// is checked.
        /// </summary>
        protected sealed class CategorizedProperty
        {
            public CategorizedProperty( CategoryAttribute category, string propertyName )
                : this( category )
            {
                if (string.IsNullOrEmpty(propertyName))
                    throw new ArgumentNullException("propertyName");

                m_value = propertyName;
            }

            public CategorizedProperty( CategoryAttribute category, DependencyProperty dp )
                : this( category )
            {
                if (dp == null)
                    throw new ArgumentNullException("dp");

                m_value = dp;
            }

            private CategorizedProperty( CategoryAttribute category )
            {
                if (category == null)
                    throw new ArgumentNullException("category");

                m_category = category;
            }

            #region Internal Properties

            internal CategoryAttribute Category
            {
                get
                {
                    return m_category;
                }
            }

            internal object Value
            {
                get
                {
                    return m_value;
                }
            }
            #endregion

            #region Private Data Members

            private readonly CategoryAttribute m_category;
            private readonly object m_value;

            #endregion
        }

        #endregion

        #region Constructors

        protected RegisterMetadataFactory()
        {
        }

        #endregion

        #region Abstract Protected Properties

        protected abstract Type TargetType
        {
            get;
        }

        #endregion

        #region Protected Virtual Properties

        /// <summary>
        /// Defaults to true, in which case SetToolboxBrowsableAttributes adds nothing; only an
        /// override returning false changes the builder.
        /// </summary>
        protected virtual bool IsToolboxBrowsable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each virtual sequence defaults to an empty iterator; the Set methods also skip an
        /// override that returns null.
        /// </summary>
        protected virtual IEnumerable<DependencyProperty> AttachedProperties
        {
            get
            {
                yield break;
            }
        }

        protected virtual IEnumerable<CategorizedProperty> CategorizedProperties
        {
            get
            {
                yield break;
            }
        }

        protected virtual IEnumerable<HiddenProperty> HiddenProperties
        {
            get
            {
                yield break;
            }
        }

        protected virtual IEnumerable<string> IgnoredProperties
        {
            get
            {
                yield break;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The assembly defining TargetType; since TargetType is abstract, this depends on the
        /// concrete subclass.
        /// </summary>
        internal Assembly TargetAssembly
        {
            get
            {
                return this.TargetType.Assembly;
            }
        }

        /// <summary>
        /// Returns false both for a null and for an empty sequence, so true means at least one
        /// name. properties is assigned either way, and Any() runs the iterator once before the
        /// caller enumerates it again.
        /// </summary>
        internal bool TryGetIgnoredProperties( out IEnumerable<string> properties )
        {
            properties = IgnoredProperties;

            return (( properties != null ) && properties.Any());
        }

        private void SetAttachedPropertiesBrowsableAttributes( AttributeTableBuilder builder )
        {
            var attachedProperties = AttachedProperties;

            if (attachedProperties != null)
            {
                // All attached properties go in a single SetAttribute call as an array sharing one
                // attribute instance, unlike hidden and categorized entries, which are applied one
                // by one; the emitter's six properties become a six-element array.
                var values = attachedProperties.ToArray();

                DesignTimeHelper.SetAttribute( builder, this.TargetType, new AttachedPropertyBrowsableForChildrenAttribute() { IncludeDescendants = true }, values );
            }
        }

        private void SetBrowsableAttributes( AttributeTableBuilder builder )
        {
            var hiddenProperties = HiddenProperties;

            if (hiddenProperties != null)
            {
                foreach (var hiddenProperty in hiddenProperties)
                {
                    // BrowsableAttribute.No is a shared static instance, so the same object is
                    // applied for every hidden entry.
                    DesignTimeHelper.SetAttribute( builder, this.TargetType, BrowsableAttribute.No, hiddenProperty.Value );
                }
            }
        }

        private void SetCategoryAttributes( AttributeTableBuilder builder )
        {
            var categorizedProperties = CategorizedProperties;

            if (categorizedProperties != null)
            {
                foreach (var categorizedProperty in categorizedProperties)
                {
                    DesignTimeHelper.SetAttribute( builder, this.TargetType, categorizedProperty.Category, categorizedProperty.Value );
                }
            }
        }

        private void SetToolboxBrowsableAttributes( AttributeTableBuilder builder )
        {
            if (!IsToolboxBrowsable)
                builder.AddCustomAttributes( this.TargetType, new Attribute[] { ToolboxBrowsableAttribute.No } );
        }

        /// <summary>
        /// Runs the attached, hidden, category and toolbox steps in that order against the caller's
        /// builder; each step reads only this factory's own overrides.
        /// </summary>
        internal void SetAttributes( AttributeTableBuilder builder )
        {
            this.SetAttachedPropertiesBrowsableAttributes( builder );
            this.SetBrowsableAttributes( builder );
            this.SetCategoryAttributes(builder);
            this.SetToolboxBrowsableAttributes(builder);
        }

        #endregion
    }
}
