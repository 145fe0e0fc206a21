/*
 * Refers to a theme colour by slot and tint instead of a concrete colour, with value equality on
 * both so two references to the same slot and tint compare equal.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class ThemeColor : IReadonlyThemeColor
  {
    private double m_tint;

    public ThemeColor( ThemeColorType type, double tint = 0 )
    {
      this.Type = type;
      this.Tint = tint;
    }

    //*****************************************
    // Overrides

    public override bool Equals( object obj )
    {
      if( obj is ThemeColor themeColor )
        return ( this.Type.Equals( themeColor.Type ) ) && ( m_tint.Equals( themeColor.m_tint ) );

      return false;
    }

    public override int GetHashCode()
    {
      // Equal instances share Type and tint, so the XOR of their hashes also matches, as Equals
      // requires.
      return this.Tint.GetHashCode() ^ this.Type.GetHashCode();
    }

    //*****************************************
    // IReadonlyThemeColor

    public double Tint
    {
      get
      {
        return m_tint;
      }
      set
      {
        // Bounds are inclusive; 1.5 or -1.01 throws InvalidDataException, and the constructor runs
        // the same check on its tint argument.
        if( ( value > 1.0 ) || ( value < -1.0 ) )
          throw new System.IO.InvalidDataException( "Tint value for ThemeColor must be between -1.0 and 1.0 where -1.0 means 100% darken and 1.0 means 100% lighten. Also, 0.0 means no change." );

        m_tint = value;
      }
    }

    public ThemeColorType Type { get; set; }

    internal ThemeColor Clone()
    {
      return new ThemeColor( this.Type, this.Tint );
    }
  }
}
