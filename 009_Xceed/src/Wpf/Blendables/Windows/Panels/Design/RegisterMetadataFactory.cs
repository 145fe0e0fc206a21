/*
 * Base class from which each panel's metadata class derives to describe one target type to the WPF
 * designer. A subclass names TargetType and overrides only the sequences it needs. SetAttributes
 * then writes into the given AttributeTableBuilder, in turn: attached-property browsability,
 * hidden properties, categories and the toolbox flag. Ignored names are not written by
 * SetAttributes but read separately through TryGetIgnoredProperties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Metadata;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
	internal abstract class RegisterMetadataFactory
	{
		protected abstract Type TargetType
		{
			get;
		}

		protected virtual bool IsToolboxBrowsable
		{
			get
			{
				return true;
			}
		}

		internal Assembly TargetAssembly
		{
			get
			{
				return this.TargetType.Assembly;
			}
		}

		/// <summary>
		/// Returns true only when the sequence is non-null and holds at least one name; with the
		/// base's empty default it returns false.
		/// </summary>
		internal bool TryGetIgnoredProperties( out IEnumerable<String> properties )
		{
			properties = this.IgnoredProperties;

			return properties != null && properties.Any();
		}

		internal void SetAttributes( AttributeTableBuilder builder )
		{
			this.SetAttachedPropertiesBrowsableAttributes( builder );

			this.SetBrowsableAttributes( builder );

			this.SetCategoryAttributes( builder );

			this.SetToolboxBrowsableAttributes( builder );
		}

		private void SetAttachedPropertiesBrowsableAttributes( AttributeTableBuilder builder )
		{
			var properties = this.AttachedProperties;

			// Guards overrides that return null instead of an empty sequence; an empty sequence
			// still reaches the helper as a zero-length array.
			if( properties != null )
			{
				var dps = properties.ToArray();

				var attribute = new AttachedPropertyBrowsableForChildrenAttribute();
				// Makes the designer offer these attached properties on nested descendants as well
				// as on direct children.
				attribute.IncludeDescendants = true;

				DesignTimeHelper.SetAttribute( builder, this.TargetType, attribute, dps );
			}
		}

		private void SetBrowsableAttributes( AttributeTableBuilder builder )
		{
			var properties = this.HiddenProperties;

			if( properties != null )
			{
				foreach( var p in properties )
				{
					// Value holds either a property name string or a DependencyProperty, depending
					// on which HiddenProperty constructor built it.
					DesignTimeHelper.SetAttribute( builder, this.TargetType, BrowsableAttribute.No, p.Value );
				}
			}
		}

		private void SetCategoryAttributes( AttributeTableBuilder builder )
		{
			var properties = this.CategorizedProperties;

			if( properties != null )
			{
				foreach( var c in properties )
				{
					DesignTimeHelper.SetAttribute( builder, this.TargetType, c.Category, c.Value );
				}
			}
		}

		private void SetToolboxBrowsableAttributes( AttributeTableBuilder builder )
		{
			// Only the false case adds an attribute; with the default of true, nothing is written
			// for the toolbox.
			if( !this.IsToolboxBrowsable )
			{
				builder.AddCustomAttributes( this.TargetType, ToolboxBrowsableAttribute.No );
			}
		}

		protected RegisterMetadataFactory()
		{
		}

		/// <summary>
		/// Names one property to hide, either by name or by dependency property. An empty name is
		/// rejected with ArgumentNullException, just as null is.
		/// </summary>
		protected sealed class HiddenProperty
		{
			private readonly Object m_value;

			public HiddenProperty( String propertyName )
			{
				if( String.IsNullOrEmpty( propertyName ) )
				{
					throw new ArgumentNullException( "propertyName" );
				}

				m_value = propertyName;
			}

			public HiddenProperty( DependencyProperty dp )
			{
				if( dp == null )
				{
					throw new ArgumentNullException( "dp" );
				}

				m_value = dp;
			}

			internal Object Value
			{
				get
				{
					return m_value;
				}
			}
		}

		protected sealed class CategorizedProperty
		{
			private readonly CategoryAttribute m_category;
			private readonly Object m_value;

			public CategorizedProperty( CategoryAttribute category, String propertyName )
				: this( category )
			{
				if( String.IsNullOrEmpty( propertyName ) )
				{
					throw new ArgumentNullException( "propertyName" );
				}

				m_value = propertyName;
			}

			public CategorizedProperty( CategoryAttribute category, DependencyProperty dp )
				: this( category )
			{
				if( dp == null )
				{
					throw new ArgumentNullException( "dp" );
				}

				m_value = dp;
			}

			/// <summary>
			/// Both public constructors chain here first, so a null category throws before the
			/// property argument is checked.
			/// </summary>
			private CategorizedProperty( CategoryAttribute category )
			{
				if( category == null )
				{
					throw new ArgumentNullException( "category" );
				}

				m_category = category;
			}

			internal CategoryAttribute Category
			{
				get
				{
					return m_category;
				}
			}

			internal Object Value
			{
				get
				{
					return m_value;
				}
			}
		}

		/// <summary>
		/// The empty defaults mean that any hook a subclass leaves alone adds nothing in
		/// SetAttributes.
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

		protected virtual IEnumerable<String> IgnoredProperties
		{
			get
			{
				yield break;
			}
		}
	}
}
