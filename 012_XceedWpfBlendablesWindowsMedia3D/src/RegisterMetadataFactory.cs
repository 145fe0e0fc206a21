/*
 * Base class for per-type design metadata. A subclass names a target type and overrides sequences
 * of attached, hidden, categorized and ignored properties, plus a toolbox flag. SetAttributes
 * turns these into entries on an AttributeTableBuilder, and each step reads only its own override
 * and TargetType. HiddenProperty and CategorizedProperty wrap either a property name or a
 * DependencyProperty as an untyped Value, which is passed on as the member to tag. Ignored
 * properties are never written to the builder; callers read them through TryGetIgnoredProperties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.Windows.Design.Interaction;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  abstract class RegisterMetadataFactory
  {
    /// <summary>
    /// Holds one property to hide, given by name or by DependencyProperty. A null or empty name is
    /// rejected with ArgumentNullException.
    /// </summary>
    protected sealed class HiddenProperty
    {
      private readonly object m_value;

      public HiddenProperty( string propertyName )
      {
        if( string.IsNullOrEmpty( propertyName ) )
          throw new ArgumentNullException( "propertyName" );

        m_value = propertyName;
      }

      public HiddenProperty( DependencyProperty dp )
      {
        if( dp == null )
          throw new ArgumentNullException( "dp" );

        m_value = dp;
      }

      /// <summary>
      /// Holds either the string name or the DependencyProperty, depending on which constructor was
      /// used.
      /// </summary>
      internal object Value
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
      private readonly object m_value;

      /// <summary>
      /// The private constructor runs first, so a null category throws before the name is checked.
      /// </summary>
      public CategorizedProperty( CategoryAttribute category, string propertyName )
        : this( category )
      {
        if( string.IsNullOrEmpty( propertyName ) )
          throw new ArgumentNullException( "propertyName" );

        m_value = propertyName;
      }

      public CategorizedProperty( CategoryAttribute category, DependencyProperty dp )
        : this( category )
      {
        if( dp == null )
          throw new ArgumentNullException( "dp" );

        m_value = dp;
      }

      private CategorizedProperty( CategoryAttribute category )
      {
        if( category == null )
          throw new ArgumentNullException( "category" );

        m_category = category;
      }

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
    }

    protected abstract Type TargetType { get; }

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
    /// Reads the override once and returns false when it is null or yields nothing. Any() starts an
    /// iterator-based override, and enumerating properties again runs it anew.
    /// </summary>
    internal bool TryGetIgnoredProperties( out IEnumerable<string> properties )
    {
      properties = this.IgnoredProperties;
      return ( properties != null ) && ( properties.Any() );
    }

    internal void SetAttributes( Microsoft.Windows.Design.Metadata.AttributeTableBuilder builder )
    {
      this.SetAttachedPropertiesBrowsableAttributes( builder );
      this.SetBrowsableAttributes( builder );
      this.SetCategoryAttributes( builder );
      this.SetToolboxBrowsableAttributes( builder );
    }

    private void SetAttachedPropertiesBrowsableAttributes( Microsoft.Windows.Design.Metadata.AttributeTableBuilder builder )
    {
      var properties = this.AttachedProperties;
      // An override may return null, which is treated as nothing to apply.
      if( properties != null )
      {
        // All attached properties go out in one call with IncludeDescendants set, so they are
        // offered on children at any depth. The default empty sequence is not null, so the call
        // still happens, with an empty array.
        var propertyArray = properties.ToArray();
        DesignTimeHelper.SetAttribute( builder, this.TargetType,
          new AttachedPropertyBrowsableForChildrenAttribute() { IncludeDescendants = true }, propertyArray );
      }
    }

    private void SetBrowsableAttributes( Microsoft.Windows.Design.Metadata.AttributeTableBuilder builder )
    {
      var properties = this.HiddenProperties;
      if( properties != null )
      {
        foreach( var property in properties )
        {
          // One call per hidden property, each with a one-element array holding its name or
          // DependencyProperty.
          DesignTimeHelper.SetAttribute( builder, this.TargetType, BrowsableAttribute.No, new object[] { property.Value } );
        }
      }
    }

    private void SetCategoryAttributes( Microsoft.Windows.Design.Metadata.AttributeTableBuilder builder )
    {
      var properties = this.CategorizedProperties;
      if( properties != null )
      {
        foreach( var property in properties )
        {
          DesignTimeHelper.SetAttribute( builder, this.TargetType, property.Category, new object[] { property.Value } );
        }
      }
    }

    private void SetToolboxBrowsableAttributes( Microsoft.Windows.Design.Metadata.AttributeTableBuilder builder )
    {
      // Only the false case adds anything; when true, the type gets no toolbox attribute here.
      if( !IsToolboxBrowsable )
      {
        builder.AddCustomAttributes( this.TargetType, new Attribute[] { Microsoft.Windows.Design.ToolboxBrowsableAttribute.No } );
      }
    }
  }
}
