/*
 * Describes one registry entry to be written: a key name, a value name and a value whose runtime
 * type decides the kind of entry. The constructor and the setters check their input before storing
 * it. Each setter then raises the explicitly implemented INotifyChanges.Changed event so a
 * containing RegistryKeyList is notified.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class RegistryKey : INotifyChanges
  {
    #region Members

    object m_value = null;

    string m_keyName = string.Empty;
    string m_valueName = string.Empty;

    #endregion Members

    #region Constructors

    public RegistryKey( string keyName, string valueName, object value )
    {
      // KeyName must be non-null and non-empty; null throws ArgumentNullException, while an empty
      // string throws ArgumentException.
      if( keyName == null )
        throw new System.ArgumentNullException( "keyName", "You must provide the name of the registry key to create." );

      if( keyName.Length == 0 )
        throw new System.ArgumentException( "You must provide the name of the registry key to create.", "keyName" );

      // A null value is refused because there would be no runtime type to choose the entry kind
      // from.
      if( value == null )
        throw new System.ArgumentNullException( "value", "You must provide a non-null value, as its type dictates the key type." );

      m_keyName = keyName;

      // A null valueName leaves the field at its initial empty string. The ValueName setter, by
      // contrast, stores null as given.
      if( valueName != null )
        m_valueName = valueName;

      // Only string, int and byte[] are kept as they are. Any other value is stored as its
      // ToString() text, so 5L becomes the string "5" and true becomes "True".
      if( ( value is System.String ) || ( value is System.Int32 ) || ( value is System.Byte[] ) )
        m_value = value;
      else
        m_value = value.ToString();
    }

    #endregion Constructors

    #region Public properties

    public string KeyName
    {
      get
      {
        return m_keyName;
      }

      set
      {
        // The same checks as the constructor apply. They throw before anything is stored, so the
        // old name stays and no Changed is raised.
        if( value == null )
          throw new System.ArgumentNullException( "KeyName", "You must provide the name of the registry key to create." );

        if( value.Length == 0 )
          throw new System.ArgumentException( "You must provide the name of the registry key to create.", "KeyName" );

        m_keyName = value;
        this.OnChanged();
      }
    }

    public string ValueName
    {
      get
      {
        return m_valueName;
      }

      set
      {
        m_valueName = value;
        this.OnChanged();
      }
    }

    public object Value
    {
      get
      {
        return m_value;
      }

      set
      {
        if( value == null )
          throw new System.ArgumentNullException( "Value", "You must provide a non-null value, as its type dictates the key type." );

        // This uses the same coercion as the constructor; for example, an enum or DateTime value
        // is kept only as its text.
        if( ( value is System.String ) || ( value is System.Int32 ) || ( value is System.Byte[] ) )
          m_value = value;
        else
          m_value = value.ToString();

        this.OnChanged();
      }
    }

    #endregion Public properties

    #region INotifyChanges Members

    /// <summary>
    /// Explicit implementation; subscribers must cast to INotifyChanges.
    /// </summary>
    event ChangedEventHandler INotifyChanges.Changed
    {
      add
      {
        m_changedDelegate += value;
      }
      remove
      {
        m_changedDelegate -= value;
      }
    }

    /// <summary>
    /// Raises Changed with this RegistryKey as sender when anyone is subscribed.
    /// </summary>
    void OnChanged()
    {
      if( m_changedDelegate != null )
        m_changedDelegate( this, new EventArgs() );
    }

    private ChangedEventHandler m_changedDelegate;

    #endregion
  }
}
