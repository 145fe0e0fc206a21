/*
 * Wraps a value type so that a setting either holds its own value or is marked as inherited, like
 * Nullable<T> with "inherited" in place of null. The default struct is the inherited state, and
 * every way of building a set value goes through the constructor. Equality, hashing and ToString
 * treat all inherited instances as the same, and FromNullable and AsNullable convert to and from
 * T?.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public readonly struct Inheritable<T> : IEquatable<Inheritable<T>> where T : struct
  {
    readonly T m_value;

    /// <summary>
    /// Same as default(Inheritable&lt;T&gt;), with HasValue false.
    /// </summary>
    public static Inheritable<T> Inherited
    {
      get
      {
        return new Inheritable<T>();
      }
    }

    public Inheritable( T value )
    {
      m_value = value;
      HasValue = true;
    }

    public bool HasValue
    {
      get;
    }

    public bool IsInherited
    {
      get
      {
        return !HasValue;
      }
    }

    /// <summary>
    /// Throws InvalidOperationException when inherited. GetValueOrDefault returns default(T) or a
    /// chosen fallback instead of throwing.
    /// </summary>
    public T Value
    {
      get
      {
        if( !HasValue )
          throw new InvalidOperationException( "The value is inherited." );

        return m_value;
      }
    }

    public T GetValueOrDefault()
    {
      if( !HasValue )
        return default( T );

      return m_value;
    }

    public T GetValueOrDefault( T defaultValue )
    {
      if( !HasValue )
        return defaultValue;

      return m_value;
    }

    /// <summary>
    /// An inherited instance prints as an empty string, so it can't be told apart from a value
    /// whose own ToString is empty.
    /// </summary>
    public override string ToString()
    {
      if( !HasValue )
        return String.Empty;

      return m_value.ToString();
    }

    public static bool operator ==( Inheritable<T> left, Inheritable<T> right )
    {
      return left.Equals( right );
    }

    public static bool operator !=( Inheritable<T> left, Inheritable<T> right )
    {
      return !left.Equals( right );
    }

    /// <summary>
    /// Two inherited instances are equal whatever m_value holds. An inherited and a set instance
    /// never are, even when the set value is default(T).
    /// </summary>
    public bool Equals( Inheritable<T> other )
    {
      bool left = this.HasValue;
      bool right = other.HasValue;

      if( left != right )
        return false;

      if( !left )
        return true;

      return m_value.Equals( other.m_value );
    }

    public override bool Equals( object obj )
    {
      if( obj is Inheritable<T> )
        return this.Equals( ( Inheritable<T> )obj );

      return false;
    }

    /// <summary>
    /// Inherited hashes to 0, which fits with all inherited instances being equal; a set value of
    /// default(T) may share that hash.
    /// </summary>
    public override int GetHashCode()
    {
      if( !this.HasValue )
        return 0;

      return m_value.GetHashCode();
    }

    public static implicit operator Inheritable<T>( T value )
    {
      return new Inheritable<T>( value );
    }

    /// <summary>
    /// Explicit because it reads Value, and so throws for an inherited instance.
    /// </summary>
    public static explicit operator T( Inheritable<T> value )
    {
      return value.Value;
    }

    /// <summary>
    /// Null maps to Inherited and a value to a set instance. AsNullable reverses this, so a round
    /// trip keeps both states.
    /// </summary>
    internal static Inheritable<T> FromNullable( T? value )
    {
      if( !value.HasValue )
        return Inherited;

      return new Inheritable<T>( value.Value );
    }

    internal T? AsNullable()
    {
      if( !this.HasValue )
        return null;

      return m_value;
    }
  }
}
