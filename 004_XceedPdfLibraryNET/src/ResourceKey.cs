/*
 * Identifies a resource by its name plus the number of the object it belongs to. A hash cached in
 * m_hash is returned by GetHashCode. Equality checks that hash first as a quick mismatch test,
 * then compares the name ordinally and the number. ToString gives "name/number", for example
 * "F1/12".
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal readonly struct ResourceKey : IEquatable<ResourceKey>
  {
    private readonly int m_hash;

    internal ResourceKey( string name, long contextObjectNumber )
    {
      this.Name = name;
      this.ContextObjectNumber = contextObjectNumber;
      m_hash = unchecked( ( ( name == null ) ? 0 : StringComparer.Ordinal.GetHashCode( name ) ) * 31 + contextObjectNumber.GetHashCode() );
    }

    internal string Name
    {
      get;
    }

    internal long ContextObjectNumber
    {
      get;
    }

    public override bool Equals( object obj )
    {
      if( obj is ResourceKey )
      {
        var key = (ResourceKey)obj;
        return this.Equals( key );
      }
      return false;
    }

    public bool Equals( ResourceKey other )
    {
      return ( this.m_hash == other.m_hash )
          && StringComparer.Ordinal.Equals( this.Name, other.Name )
          && ( this.ContextObjectNumber == other.ContextObjectNumber );
    }

    public override int GetHashCode()
    {
      return this.m_hash;
    }

    public override string ToString()
    {
      return string.Format( "{0}/{1}", this.Name, this.ContextObjectNumber );
    }
  }
}
