/*
 * Holds the text of a watermark definition together with its text style and location. Text and
 * TextStyle are always stored together through SetTextData, which rejects null or empty text.
 * Public setters mark the owning definition dirty, while SetLoadedLocation places loaded text
 * silently. Equality compares text, style and location.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public sealed class WatermarkText : IEquatable<WatermarkText>
  {
    private readonly WatermarkDefinition m_owner;
    private string m_text;
    private TextStyle m_textStyle;
    /// <summary>
    /// The default point until it is set.
    /// </summary>
    private Point m_location;

    internal WatermarkText( WatermarkDefinition owner, string text, TextStyle textStyle )
    {
      if( owner == null )
        throw new ArgumentNullException( nameof(owner) );

      m_owner = owner;
      this.SetTextData( text, textStyle );
    }

    internal static double DefaultTextStyleFontSize = 72d;

    public Point Location
    {
      get
      {
        return m_location;
      }
      set
      {
        // An unchanged location leaves the owner clean, unlike Text and TextStyle, which mark it
        // dirty even when the value is the same.
        if( m_location == value )
          return;

        m_location = value;
        m_owner.SetIsDirty( true );
      }
    }

    public string Text
    {
      get
      {
        return m_text;
      }

      set
      {
        // The new text is checked together with the current style; null or empty text throws
        // before the owner is marked dirty.
        this.SetTextData( value, this.TextStyle );
        m_owner.SetIsDirty( true );
      }
    }

    public TextStyle TextStyle
    {
      get
      {
        return this.m_textStyle;
      }

      set
      {
        // The style may be null; only the text is checked.
        this.SetTextData( this.Text, value );
        m_owner.SetIsDirty( true );
      }
    }

    public static bool operator ==( WatermarkText watermark1, WatermarkText watermark2 )
    {
      return object.Equals( watermark1, watermark2 );
    }

    public static bool operator !=( WatermarkText watermark1, WatermarkText watermark2 )
    {
      return !object.Equals( watermark1, watermark2 );
    }

    public override bool Equals( object obj )
    {
      return this.Equals( obj as WatermarkText );
    }

    public bool Equals( WatermarkText other )
    {
      if( other == null )
        return false;

      return this.Text == other.Text &&
             object.Equals( this.TextStyle, other.TextStyle ) &&
             this.Location == other.Location;
    }

    public override int GetHashCode()
    {
      const int HashingBase = 17;
      const int HashingMultiplier = 31;
      int hash = HashingBase;
      // Null text or style contributes 0, matching the null-tolerant comparison in Equals.
      hash = (hash * HashingMultiplier) + (this.Text?.GetHashCode() ?? 0);
      hash = (hash * HashingMultiplier) + (this.TextStyle?.GetHashCode() ?? 0);
      hash = (hash * HashingMultiplier) + this.Location.GetHashCode();

      return hash;
    }

    internal void SetLoadedLocation( Point location )
    {
      m_location = location;
    }

    private void SetTextData( string text, TextStyle textStyle )
    {
      if( string.IsNullOrEmpty( text ) )
        throw new ArgumentNullException( "Watermark Text property must contain text." );

      m_text = text;
      m_textStyle = textStyle;
    }
  }
}
