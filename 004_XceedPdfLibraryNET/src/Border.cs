/*
 * Describes a form field's border: its width, style, dash pattern and an optional colour,
 * defaulting to width 1, solid, dash [3 3] and no colour. GetBorder builds an instance from a
 * field dictionary, taking the colour from the appearance characteristics dictionary and the
 * width, style and dash from the border style dictionary; missing entries keep the defaults. Every
 * public setter raises a dirty flag, which Write clears after putting the values back into a
 * dictionary. Two borders compare equal when dash, colour, style and width all match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class Border : IEquatable<Border>
  {
    #region Fields

    internal int m_width;
    /// <summary>
    /// Dash pattern. Both the setter and GetBorderDash limit it to 1, 2 or 4 entries.
    /// </summary>
    private int[] m_dash;
    /// <summary>
    /// Null means no colour entry is written.
    /// </summary>
    private Color? m_color;
    private BorderStyle m_style;
    /// <summary>
    /// Set only by the property setters. Loading through ReadFromDictionary leaves it false, and
    /// Write resets it.
    /// </summary>
    private bool m_isDirty;

    #endregion Fields

    #region Public Constructors

    public Border()
    {
      m_width = 1;
      m_style = BorderStyle.Solid;
      m_dash = new[] { 3, 3 };
    }

    #endregion Public Constructors

    #region Public Properties

    public Color? Color
    {
      get
      {
        return m_color;
      }
      set
      {
        m_color = value;
        m_isDirty = true;
      }
    }

    public int[] Dash
    {
      get
      {
        return m_dash;
      }
      set
      {

        // Null throws, a length other than 1, 2 or 4 throws NotSupportedException, and any
        // negative entry throws InvalidDataException; zero entries are accepted. The array
        // reference is stored as given.
        if( value == null )
        {
          throw new ArgumentNullException( "BorderDash can't be null" );
        }

        if( value.Length != 1 && value.Length != 2 && value.Length != 4 )
        {
          throw new NotSupportedException( "BorderDash supports only 1, 2 or 4 values, not " + value.Length );
        }

        if( value.Any( item => item < 0 ) )
        {
          throw new InvalidDataException( "BorderDash supports only positive values" );
        }

        m_dash = value;
        m_isDirty = true;
      }
    }

    public BorderStyle Style
    {
      get
      {
        return m_style;
      }
      set
      {
        m_style = value;
        m_isDirty = true;
      }
    }

    public int Width
    {
      get
      {
        return m_width;
      }
      set
      {
        // Zero is accepted; only negative widths throw.
        if( value < 0 )
        {
          throw new ArgumentOutOfRangeException( "Border Width must be greater or equals to 0." );
        }

        m_width = value;
        m_isDirty = true;
      }
    }

    #endregion Public Properties

    #region Public Methods

    public static bool operator ==( Border border1, Border border2 )
    {
      return Border.Equals( border1, border2 );
    }

    public static bool operator !=( Border border1, Border border2 )
    {
      return !( border1 == border2 );
    }

    /// <summary>
    /// Null-aware comparison. The same reference, including two nulls, is equal, and a single null
    /// is not. Dash arrays are compared element by element, so [3 3] equals a separate [3 3]. The
    /// nullable Color values are equal when both are null.
    /// </summary>
    public static bool Equals( Border border1, Border border2 )
    {
      if( ReferenceEquals( border1, border2 ) )
      {
        return true;
      }

      if( ReferenceEquals( border1, null ) || ReferenceEquals( border2, null ) )
      {
        return false;
      }

      if( border1.Dash.Length != border2.Dash.Length )
      {
        return false;
      }

      for( int i = 0; i < border1.Dash.Length; i++ )
      {
        if( border1.Dash[ i ] != border2.Dash[ i ] )
        {
          return false;
        }
      }
      return ( border1.Color == border2.Color ) && ( border1.Style == border2.Style ) && ( border1.Width == border2.Width );
    }

    public override bool Equals( object obj )
    {
      if( obj == null )
      {
        return false;
      }

      var otherBorder = obj as Border;
      return ( otherBorder != null ) && Border.Equals( this, otherBorder );
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // Folds the dash entries with multiplier 31, so [3 3] gives 3*31+3 = 96. It then mixes
        // colour, dash, style and width the same way, with a null Color contributing 0. The
        // arithmetic is unchecked, so overflow wraps instead of throwing.
        int dashHash = 0;
        if( Dash != null )
        {
          foreach( int value in Dash )
          {
            dashHash = dashHash * 31 + value;
          }
        }

        return ( ( ( ( 17 * 31 + this.Color.GetHashCode() ) * 31 + dashHash ) * 31 + Style.GetHashCode() ) * 31 + Width.GetHashCode() );
      }
    }

    public bool Equals( Border other )
    {
      return Equals( this, other );
    }

    #endregion Public Methods

    #region Internal Methods

    /// <summary>
    /// Generic so that a subclass is created and filled by the same reading path while using its
    /// own overrides of the virtual colour read and write methods.
    /// </summary>
    internal static TBorder GetBorder<TBorder>( IDictionary<NameToken, IToken> dict ) where TBorder : Border, new ()
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      var border = new TBorder();
      border.ReadFromDictionary( dict );
      return border;
    }

    #endregion Internal Methods

    #region Internal Virtual Methods

    /// <summary>
    /// Returns null when the appearance characteristics entry is missing or not a dictionary, or
    /// when its border colour entry is missing or not an array.
    /// </summary>
    internal virtual Color? ReadColorFromDictionary( IDictionary<NameToken, IToken> dict )
    {
      IToken acDictValue;
      if( dict.TryGetValue( NameToken.AppearanceCharacteristicsDict, out acDictValue ) )
      {
        var acDictToken = acDictValue as DictionaryToken;
        IToken colorValue;
        if( ( acDictToken != null ) && acDictToken.Data.TryGetValue( NameToken.BorderColor, out colorValue ) )
        {
          var colorToken = colorValue as ArrayToken;
          if( colorToken != null )
          {
            return FormField.GetColor( colorToken.Data );
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Writes each component as a fraction of 255 into the appearance characteristics dictionary,
    /// creating that dictionary if needed. R 255, G 128, B 0 becomes [1 about-0.502 0].
    /// </summary>
    internal virtual void WriteColorToDictionary( Dictionary<NameToken, IToken> dict )
    {
      if( !this.Color.HasValue )
      {
        return;
      }

      var borderColorToken = new ArrayToken( new List<IToken>()
      {
        new NumberToken(this.Color.Value.R / 255d),
        new NumberToken(this.Color.Value.G / 255d),
        new NumberToken(this.Color.Value.B / 255d),
      } );
      FormField.GetOrCreateAppearanceDict( dict ).Data[ NameToken.BorderColor ] = borderColorToken;
    }

    #endregion Internal Virtual Methods

    #region Internal Methods

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    /// <summary>
    /// The border style dictionary is built fresh and replaces any existing entry, so keys from a
    /// loaded file are not kept. The colour goes into a different dictionary through
    /// WriteColorToDictionary. The dirty flag is cleared at the end.
    /// </summary>
    internal void Write( Dictionary<NameToken, IToken> dict )
    {
      if( dict == null )
      {
        throw new ArgumentNullException( "dict" );
      }

      var borderStyleDict = new Dictionary<NameToken, IToken>();

      if( this.Color.HasValue )
      {
        this.WriteColorToDictionary( dict );
      }

      if( Dash != null )
      {
        borderStyleDict[ NameToken.Dash ] = GetArrayTokenFromDash( Dash );
      }

      borderStyleDict[ NameToken.Style ] = Border.GetNameTokenFromBorderStyle( Style );
      borderStyleDict[ NameToken.Width ] = new NumberToken( Width );

      dict[ NameToken.BorderStyle ] = new DictionaryToken( borderStyleDict );

      m_isDirty = false;
    }

    #endregion Internal Methods

    #region Static Methods

    /// <summary>
    /// Each int becomes a NumberToken, in the same order.
    /// </summary>
    internal static ArrayToken GetArrayTokenFromDash( int[] dash )
    {
      var list = new List<IToken>();
      foreach( int item in dash )
      {
        list.Add( new NumberToken( item ) );
      }
      return new ArrayToken( list );
    }

    /// <summary>
    /// Maps a one-letter style name to the enum. Any other value, including null, falls back to
    /// Solid.
    /// </summary>
    private static BorderStyle GetBorderStyle( string style )
    {
      switch( style )
      {
        case "S":
          return BorderStyle.Solid;
        case "D":
          return BorderStyle.Dashed;
        case "B":
          return BorderStyle.Beveled;
        case "I":
          return BorderStyle.Inset;
        case "U":
          return BorderStyle.Underline;
        default:
          return BorderStyle.Solid;
      }
    }

    /// <summary>
    /// Solid, and any value without its own case, writes the Solid name.
    /// </summary>
    private static NameToken GetNameTokenFromBorderStyle( BorderStyle borderStyle )
    {
      switch( borderStyle )
      {
        case BorderStyle.Dashed:
          return NameToken.Dash;
        case BorderStyle.Beveled:
          return NameToken.Beveled;
        case BorderStyle.Inset:
          return NameToken.Inset;
        case BorderStyle.Underline:
          return NameToken.U;
        default:
          return NameToken.Solid;
      }
    }

    /// <summary>
    /// Every entry must be a number, and each is truncated to int. Counts other than 1, 2 or 4,
    /// including an empty array, throw NotSupportedException, the same rule the Dash setter
    /// applies.
    /// </summary>
    private static int[] GetBorderDash( IList<IToken> tokens )
    {
      if( !tokens.All( item => item is NumberToken ) )
      {
        throw new InvalidDataException( "All Border.Dash values must be NumberTokens." );
      }

      if( tokens.Count == 1 )
      {
        return new[] { ( int )( ( NumberToken )tokens[ 0 ] ).Data };
      }

      if( tokens.Count == 2 )
      {
        return new[] { ( int )( ( NumberToken )tokens[ 0 ] ).Data, ( int )( ( NumberToken )tokens[ 1 ] ).Data };
      }

      if( tokens.Count == 4 )
      {
        return new[] { ( int )( ( NumberToken )tokens[ 0 ] ).Data, ( int )( ( NumberToken )tokens[ 1 ] ).Data, ( int )( ( NumberToken )tokens[ 2 ] ).Data, ( int )( ( NumberToken )tokens[ 3 ] ).Data };
      }

      throw new NotSupportedException( "BorderDash supports only 1, 2 or 4 values, not " + tokens.Count );
    }

    #endregion Static Methods

    #region Private Methods

    /// <summary>
    /// Assigns the fields directly, so a freshly loaded border is not dirty. Width is truncated, so
    /// 1.5 reads as 1. A style entry that is not a name token, or a dash entry that is not an
    /// array, leaves the default in place.
    /// </summary>
    private void ReadFromDictionary( IDictionary<NameToken, IToken> dict )
    {
      m_color = ReadColorFromDictionary( dict );

      IToken borderStyleValue;
      if( dict.TryGetValue( NameToken.BorderStyle, out borderStyleValue ) )
      {
        var borderStyleDict = borderStyleValue as DictionaryToken;
        if( borderStyleDict != null )
        {
          IToken widthValue;
          if( borderStyleDict.Data.TryGetValue( NameToken.Width, out widthValue ) )
          {
            var widthNumberValue = widthValue as NumberToken;
            if( widthNumberValue != null )
            {
              m_width = ( int )widthNumberValue.Data;
            }
          }

          IToken styleValue;
          if( borderStyleDict.Data.TryGetValue( NameToken.Style, out styleValue ) )
          {
            var styleNameValue = styleValue as NameToken;
            if( styleNameValue != null )
            {
              m_style = Border.GetBorderStyle( styleNameValue.Data );
            }
          }

          IToken dashValue;
          if( borderStyleDict.Data.TryGetValue( NameToken.Dash, out dashValue ) )
          {
            var dashArrayValue = dashValue as ArrayToken;
            if( dashArrayValue != null )
            {
              m_dash = Border.GetBorderDash( dashArrayValue.Data );
            }
          }
        }
      }
    }

    #endregion Private Methods
  }
}
