/*
 * Keeps a one-to-one link between keys and values in two dictionaries, one for each direction, so
 * both key-to-value and value-to-key lookups are a single hash lookup. Every change updates both
 * dictionaries. Add rejects a key or a value that is already present. Any null key or value throws
 * ArgumentNullException.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class BiMap<TKey, TValue>
  {
    private readonly Dictionary<TKey, TValue> m_keyMapping = new Dictionary<TKey, TValue>();
    private readonly Dictionary<TValue, TKey> m_valueMapping = new Dictionary<TValue, TKey>();

    internal int Count => m_keyMapping.Count;

    /// <summary>
    /// Returns the reverse dictionary itself; a change made through it is not reflected in the
    /// forward map.
    /// </summary>
    internal IDictionary<TValue, TKey> ValuesToKeys => m_valueMapping;

    internal void Clear()
    {
      m_keyMapping.Clear();
      m_valueMapping.Clear();
    }

    /// <summary>
    /// Both checks run before either insert, so a rejected Add leaves both dictionaries unchanged.
    /// For example, Add(1, "a") and then Add(2, "a") throws on the value.
    /// </summary>
    internal void Add( TKey key, TValue value )
    {
      if( ContainsKey( key ) )
        throw new ArgumentException( "A value is already linked to the key.", nameof( key ) );

      if( ContainsValue( value ) )
        throw new ArgumentException( "A key is already linked to the value.", nameof( value ) );

      m_keyMapping.Add( key, value );
      m_valueMapping.Add( value, key );
    }

    internal bool RemoveKey( TKey key )
    {
      if( key == null )
        throw new ArgumentNullException( nameof( key ) );

      // The stored value is needed to find and remove the matching reverse entry; a missing key
      // returns false and changes nothing.
      if( !m_keyMapping.TryGetValue( key, out TValue value ) )
        return false;

      m_keyMapping.Remove( key );
      m_valueMapping.Remove( value );

      return true;
    }

    internal bool RemoveValue( TValue value )
    {
      if( value == null )
        throw new ArgumentNullException( nameof( value ) );

      // Mirrors RemoveKey: after Add(1, "a"), RemoveValue("a") also removes the entry for key 1.
      if( !m_valueMapping.TryGetValue( value, out TKey key ) )
        return false;

      m_keyMapping.Remove( key );
      m_valueMapping.Remove( value );

      return true;
    }

    internal bool ContainsKey( TKey key )
    {
      if( key == null )
        throw new ArgumentNullException( nameof( key ) );

      return m_keyMapping.ContainsKey( key );
    }

    internal bool ContainsValue( TValue value )
    {
      if( value == null )
        throw new ArgumentNullException( nameof( value ) );

      return m_valueMapping.ContainsKey( value );
    }

    internal bool TryGetValue( TKey key, out TValue value )
    {
      if( key == null )
        throw new ArgumentNullException( nameof( key ) );

      return m_keyMapping.TryGetValue( key, out value );
    }

    internal bool TryGetKey( TValue value, out TKey key )
    {
      if( value == null )
        throw new ArgumentNullException( nameof( value ) );

      return m_valueMapping.TryGetValue( value, out key );
    }
  }
}
