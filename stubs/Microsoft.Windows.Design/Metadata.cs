/*
 * Stand-in for Microsoft.Windows.Design.Metadata (the Visual Studio / Blend designer extensibility
 * framework, not served as a package): attribute tables that designer metadata assemblies fill.
 * The builder keeps the attributes given per type and per member; the table hands them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Windows.Design.Metadata
{
  public interface IProvideAttributeTable
  {
    AttributeTable AttributeTable { get; }
  }

  [AttributeUsage( AttributeTargets.Assembly, AllowMultiple = true )]
  public sealed class ProvideMetadataAttribute : Attribute
  {
    public ProvideMetadataAttribute( Type metadataProviderType )
    {
      this.MetadataProviderType = metadataProviderType;
    }

    public Type MetadataProviderType { get; private set; }
  }

  public sealed class AttributeTable
  {
    internal AttributeTable( Dictionary<Tuple<Type, string>, List<Attribute>> attributes )
    {
      m_attributes = attributes;
    }

    public IEnumerable<Type> AttributedTypes
    {
      get { return m_attributes.Keys.Select( key => key.Item1 ).Distinct(); }
    }

    public IEnumerable<Attribute> GetCustomAttributes( Type type )
    {
      return this.GetCustomAttributes( type, null );
    }

    public IEnumerable<Attribute> GetCustomAttributes( Type ownerType, string memberName )
    {
      List<Attribute> attributes;
      if( m_attributes.TryGetValue( Tuple.Create( ownerType, memberName ), out attributes ) )
        return attributes;

      return Enumerable.Empty<Attribute>();
    }

    private readonly Dictionary<Tuple<Type, string>, List<Attribute>> m_attributes;
  }

  public class AttributeTableBuilder
  {
    public void AddCustomAttributes( Type type, params Attribute[] attributes )
    {
      this.AddCustomAttributes( type, ( string )null, attributes );
    }

    public void AddCustomAttributes( Type ownerType, string memberName, params Attribute[] attributes )
    {
      if( ownerType == null )
        throw new ArgumentNullException( "ownerType" );

      List<Attribute> list;
      Tuple<Type, string> key = Tuple.Create( ownerType, memberName );
      if( !m_attributes.TryGetValue( key, out list ) )
      {
        list = new List<Attribute>();
        m_attributes.Add( key, list );
      }

      list.AddRange( attributes );
    }

    public AttributeTable CreateTable()
    {
      return new AttributeTable( m_attributes.ToDictionary( pair => pair.Key, pair => new List<Attribute>( pair.Value ) ) );
    }

    private readonly Dictionary<Tuple<Type, string>, List<Attribute>> m_attributes = new Dictionary<Tuple<Type, string>, List<Attribute>>();
  }

  public struct PropertyIdentifier
  {
    public PropertyIdentifier( Type declaringType, string name )
      : this()
    {
      this.DeclaringType = declaringType;
      this.Name = name;
    }

    public Type DeclaringType { get; private set; }

    public string Name { get; private set; }
  }
}
