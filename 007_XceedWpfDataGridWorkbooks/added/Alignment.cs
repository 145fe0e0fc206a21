/*
 * Horizontal and vertical placement of text, as used by cell styles and note text boxes. The enum
 * names follow the SpreadsheetML alignment values.
 */
using System;
using System.IO;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum HorizontalAlignment
  {
    General,
    Left,
    Center,
    Right,
    Fill,
    Justify,
    CenterContinuous,
    Distributed
  }

  internal enum VerticalAlignment
  {
    Top,
    Center,
    Bottom,
    Justify,
    Distributed
  }

  internal class Alignment
  {
    public HorizontalAlignment Horizontal { get; set; }

    public VerticalAlignment Vertical { get; set; }

    public bool IsTextWrapped { get; set; }

    internal Alignment Clone()
    {
      return ( Alignment )this.MemberwiseClone();
    }

    public override bool Equals( object obj )
    {
      var other = obj as Alignment;
      return ( other != null ) && ( other.Horizontal == this.Horizontal ) && ( other.Vertical == this.Vertical ) && ( other.IsTextWrapped == this.IsTextWrapped );
    }

    public override int GetHashCode()
    {
      return ( ( int )this.Horizontal * 31 + ( int )this.Vertical ) * 2 + ( this.IsTextWrapped ? 1 : 0 );
    }

    /// <summary>
    /// Accepts the names in any case ("center", "Center", "centerContinuous"); other text throws
    /// InvalidDataException.
    /// </summary>
    internal static HorizontalAlignment GetHorizontalAlignmentFromString( string value )
    {
      HorizontalAlignment alignment;
      if( !Enum.TryParse( value, true, out alignment ) || !Enum.IsDefined( typeof( HorizontalAlignment ), alignment ) )
        throw new InvalidDataException( "Unknown horizontal alignment " + value + "." );

      return alignment;
    }

    internal static VerticalAlignment GetVerticalAlignmentFromString( string value )
    {
      VerticalAlignment alignment;
      if( !Enum.TryParse( value, true, out alignment ) || !Enum.IsDefined( typeof( VerticalAlignment ), alignment ) )
        throw new InvalidDataException( "Unknown vertical alignment " + value + "." );

      return alignment;
    }
  }
}
