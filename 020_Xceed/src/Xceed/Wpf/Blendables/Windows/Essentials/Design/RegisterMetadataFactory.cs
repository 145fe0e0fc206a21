/*
 * Base for per-control designer metadata: a subclass names its target type and overrides any of
 * several lazy sequences, and SetAttributes turns them into attributes on an
 * AttributeTableBuilder. Hidden and categorized entries hold either a property name or a
 * DependencyProperty as a plain object, which is passed unchanged, with the target type, to
 * DesignTimeHelper.SetAttribute. Ignored property names are not applied here; callers read them
 * through TryGetIgnoredProperties. Each default sequence yields nothing, so a subclass overrides
 * only what it needs.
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

namespace Xceed.Wpf.Blendables.Windows.Essentials.Design
{
  internal abstract class RegisterMetadataFactory
  {
    /// <summary>
    /// Names one property of the target type to mark with BrowsableAttribute.No; an empty name
    /// throws ArgumentNullException, just as null does.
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

      internal object Value
      {
        get
        {
          return m_value;
        }
      }
    }

    /// <summary>
    /// Pairs a category with a property given by name or by DependencyProperty; both public
    /// constructors chain to the private one, so a null category throws before the property
    /// argument is checked.
    /// </summary>
    protected sealed class CategorizedProperty
    {
      private readonly CategoryAttribute m_category;
      private readonly object m_value;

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

    /// <summary>
    /// Every attribute is attached to this type, and TargetAssembly is derived from it.
    /// </summary>
    protected abstract Type TargetType
    {
      get;
    }

    protected virtual IEnumerable<DependencyProperty> AttachedProperties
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
    /// Returns false when the sequence is null or yields nothing. Any() starts one enumeration, and
    /// the out value is set in either case, so a caller can enumerate the same sequence again.
    /// </summary>
    internal bool TryGetIgnoredProperties( out IEnumerable<string> properties )
    {
      properties = this.IgnoredProperties;
      return ( properties != null ) && ( properties.Any() );
    }

    /// <summary>
    /// Applies the four kinds of metadata in turn, and each step reads its own overridable property
    /// again.
    /// </summary>
    internal void SetAttributes( AttributeTableBuilder builder )
    {
      this.SetAttachedPropertiesBrowsableAttributes( builder );
      this.SetBrowsableAttributes( builder );
      this.SetCategoryAttributes( builder );
      this.SetToolboxBrowsableAttributes( builder );
    }

    private void SetAttachedPropertiesBrowsableAttributes( AttributeTableBuilder builder )
    {
      IEnumerable<DependencyProperty> dps = this.AttachedProperties;
      // An empty sequence still leads to a call with a zero-length array; only a null from an
      // override skips the step.
      if( dps != null )
      {
        DependencyProperty[] array = dps.ToArray();
        // IncludeDescendants = true makes the attached properties appear on any nested element of
        // the target, not only on its direct children.
        DesignTimeHelper.SetAttribute( builder, this.TargetType, new AttachedPropertyBrowsableForChildrenAttribute { IncludeDescendants = true }, array );
      }
    }

    private void SetBrowsableAttributes( AttributeTableBuilder builder )
    {
      IEnumerable<HiddenProperty> hiddenProperties = this.HiddenProperties;
      if( hiddenProperties != null )
      {
        foreach( HiddenProperty hiddenProperty in hiddenProperties )
        {
          DesignTimeHelper.SetAttribute( builder, this.TargetType, BrowsableAttribute.No, hiddenProperty.Value );
        }
      }
    }

    private void SetCategoryAttributes( AttributeTableBuilder builder )
    {
      IEnumerable<CategorizedProperty> categorizedProperties = this.CategorizedProperties;
      if( categorizedProperties != null )
      {
        foreach( CategorizedProperty metadata in categorizedProperties )
        {
          DesignTimeHelper.SetAttribute( builder, this.TargetType, metadata.Category, metadata.Value );
        }
      }
    }

    private void SetToolboxBrowsableAttributes( AttributeTableBuilder builder )
    {
      // The default is true, so nothing is added unless a subclass overrides this to false, which
      // keeps the type out of the toolbox.
      if( !this.IsToolboxBrowsable )
      {
        builder.AddCustomAttributes( this.TargetType, ToolboxBrowsableAttribute.No );
      }
    }
  }
}
