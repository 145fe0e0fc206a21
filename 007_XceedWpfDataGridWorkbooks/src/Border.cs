/*
 * Models one cell border as a line style plus either a plain colour or a theme colour, and maps
 * line styles to and from their file-format names. The Color and ThemeColor setters each clear the
 * other field, so a border set through them holds at most one kind of colour. Every setter first
 * checks IsReadonly and then raises OnPropertyChanged with the old and new values, under the
 * constant property names declared below. SetProperties and Merge write the fields directly, so
 * they skip both the read-only check and the change events. Equals and GetHashCode compare colours
 * by their ARGB value.
 */
using System.Drawing;
using System.IO;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  /// <summary>
  /// None is the first member and so the default value, which means a new Border starts with no
  /// line.
  /// </summary>
  internal enum LineStyle
  {
    None,
    Hair,
    Dotted,
    DashDotDot,
    DashDot,
    Dashed,
    Thin,
    MediumDashDotDot,
    SlantDashDot,
    MediumDashDot,
    MediumDashed,
    Medium,
    Thick,
    Double
  }

  internal class Border : StyleBase<IReadonlyBorder>, IReadonlyBorder
  {
    /// <summary>
    /// These names appear in change events and are matched by SetProperty; BorderCollection
    /// prefixes them with a side, as in "Left.Color".
    /// </summary>
    internal const string ColorProperty = "Color";
    internal const string StyleProperty = "Style";
    internal const string ThemeColorProperty = "BorderThemeColor";

    /// <summary>
    /// Null means no plain colour is set; the border may still carry a theme colour instead.
    /// </summary>
    private Color? m_color;
    private LineStyle m_style;
    private ThemeColor m_themeColor;

    public Border()
    {
    }

    private Border( Border baseBorder, bool isReadonly = false )
      : base( baseBorder, isReadonly )
    {
    }

    public Color? Color
    {
      get
      {
        return m_color;
      }
      set
      {
        if( IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Border!" );

        // Setting a plain colour drops any theme colour, and the ThemeColor setter does the
        // reverse.
        Color? oldValue = m_color;
        m_color = value;
        m_themeColor = null;
        OnPropertyChanged( ColorProperty, oldValue, m_color );
      }
    }

    public LineStyle Style
    {
      get
      {
        return m_style;
      }
      set
      {
        if( IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Border!" );

        LineStyle oldValue = m_style;
        m_style = value;
        OnPropertyChanged( StyleProperty, oldValue, m_style );
      }
    }

    public ThemeColor ThemeColor
    {
      get
      {
        return m_themeColor;
      }
      set
      {
        if( IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Border!" );

        ThemeColor oldValue = m_themeColor;
        m_themeColor = value;
        m_color = null;
        OnPropertyChanged( ThemeColorProperty, oldValue, m_themeColor );
      }
    }

    public override bool Equals( object obj )
    {
      Border otherBorder = obj as Border;

      if( otherBorder == null )
        return false;

      // Both the plain and the theme colour must be either present on both sides or absent on both
      // before their values are compared.
      if( m_color.HasValue != otherBorder.m_color.HasValue )
        return false;

      if( ( m_themeColor == null && otherBorder.m_themeColor != null )
        || ( m_themeColor != null && otherBorder.m_themeColor == null ) )
      {
        return false;
      }

      // Colours are compared through ToArgb, so a named colour such as Color.Red equals
      // Color.FromArgb(255, 255, 0, 0), which Color.Equals would treat as different.
      return ( m_style.Equals( otherBorder.m_style ) ) &&
        ( ( m_color.HasValue && otherBorder.m_color.HasValue )
        ? m_color.Value.ToArgb().Equals( otherBorder.m_color.Value.ToArgb() ) : true )
        && ( ( m_themeColor != null && otherBorder.m_themeColor != null )
        ? m_themeColor.Equals( otherBorder.m_themeColor ) : true );
    }

    public override int GetHashCode()
    {
      // The hash uses the same ARGB value as Equals, so borders that compare equal always produce
      // the same hash.
      return ( m_color.HasValue ? m_color.Value.ToArgb().GetHashCode() : 0 ) ^ m_style.GetHashCode()
        ^ ( m_themeColor != null ? m_themeColor.GetHashCode() : 0 );
    }

    /// <summary>
    /// The match is exact and case-sensitive: "dashDot" gives DashDot, while "DashDot" or any
    /// unknown name throws InvalidDataException.
    /// </summary>
    internal static LineStyle GetLineStyleFromString( string lineStyle )
    {
      switch( lineStyle )
      {
        case "none":
          return LineStyle.None;
        case "hair":
          return LineStyle.Hair;
        case "dotted":
          return LineStyle.Dotted;
        case "dashDotDot":
          return LineStyle.DashDotDot;
        case "dashDot":
          return LineStyle.DashDot;
        case "dashed":
          return LineStyle.Dashed;
        case "thin":
          return LineStyle.Thin;
        case "mediumDashDotDot":
          return LineStyle.MediumDashDotDot;
        case "slantDashDot":
          return LineStyle.SlantDashDot;
        case "mediumDashDot":
          return LineStyle.MediumDashDot;
        case "mediumDashed":
          return LineStyle.MediumDashed;
        case "medium":
          return LineStyle.Medium;
        case "thick":
          return LineStyle.Thick;
        case "double":
          return LineStyle.Double;
        default:
          throw new InvalidDataException( "Unknown Line style" );
      }
    }

    /// <summary>
    /// This is the inverse of GetLineStyleFromString, so a style converted to a name and back gives
    /// the same style.
    /// </summary>
    internal static string GetLineStyleAsString( LineStyle lineStyle )
    {
      switch( lineStyle )
      {
        case ( LineStyle.None ):
          return "none";
        case ( LineStyle.Hair ):
          return "hair";
        case ( LineStyle.Dotted ):
          return "dotted";
        case ( LineStyle.DashDotDot ):
          return "dashDotDot";
        case ( LineStyle.DashDot ):
          return "dashDot";
        case ( LineStyle.Dashed ):
          return "dashed";
        case ( LineStyle.Thin ):
          return "thin";
        case ( LineStyle.MediumDashDotDot ):
          return "mediumDashDotDot";
        case ( LineStyle.SlantDashDot ):
          return "slantDashDot";
        case ( LineStyle.MediumDashDot ):
          return "mediumDashDot";
        case ( LineStyle.MediumDashed ):
          return "mediumDashed";
        case ( LineStyle.Medium ):
          return "medium";
        case ( LineStyle.Thick ):
          return "thick";
        case ( LineStyle.Double ):
          return "double";
        default:
          throw new InvalidDataException( "Unknown line style" );
      }
    }

    /// <summary>
    /// Copies the fields as they are, without events, and keeps the current values when the source
    /// is null.
    /// </summary>
    internal override void SetProperties( IReadonlyBorder baseBorder, bool isReadonly = false )
    {
      if( baseBorder == null )
        return;

      m_color = baseBorder.Color;
      m_style = baseBorder.Style;
      m_themeColor = baseBorder.ThemeColor;
    }

    /// <summary>
    /// Goes through the public setters, so the read-only check, the clearing of the other colour
    /// and the change event all apply; the value must already have the property's type.
    /// </summary>
    internal override void SetProperty( string propertyName, object newPropertyValue )
    {
      switch( propertyName )
      {
        case ColorProperty:
          this.Color = (Color)newPropertyValue;
          break;
        case StyleProperty:
          this.Style = ( LineStyle )newPropertyValue;
          break;
        case ThemeColorProperty:
          this.ThemeColor = ( ThemeColor )newPropertyValue;
          break;
        default:
          throw new InvalidDataException( "PropertyName is unknown." );
      }
    }

    /// <summary>
    /// Fills in only what this border lacks: the colour pair is taken when neither a plain nor a
    /// theme colour is set, and the style when it is None. For example, Thin with no colour merged
    /// with a red Thick gives a red Thin.
    /// </summary>
    internal override void Merge( IReadonlyBorder border )
    {
      if( !this.Color.HasValue && this.ThemeColor == null )
      {
        m_color = border.Color;
        m_themeColor = border.ThemeColor;
      }

      if( this.Style == LineStyle.None )
      {
        m_style = border.Style;
      }
    }

    /// <summary>
    /// The copy is built by the private constructor, which passes this border and the flag to the
    /// base constructor.
    /// </summary>
    internal Border Clone( bool isReadonly ) => new Border( this, isReadonly );    

    /// <summary>
    /// Copies made through the read-only interface are always writable.
    /// </summary>
    Border IReadonlyBorder.Clone() => Clone( false );
  }
}
