/*
 * Supplies a fixed set of ready brushes, one per named colour, each built once when the class is
 * first touched. The static constructor creates all of them through Intern, which keeps one brush
 * per colour in a private dictionary so that equal colours share an instance. Transparent is the
 * one field built directly instead: it pairs black with zero opacity. After the constructor
 * finishes, every field holds its brush, and reading the same field twice returns the same object.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  public static class Brushes
  {
    /// <summary>
    /// Each named field holds a full-opacity RGB brush that is assigned once in the static
    /// constructor. The runtime runs that constructor before the first access to any field here.
    /// </summary>
    public static readonly Brush AliceBlue;
    public static readonly Brush AntiqueWhite;
    public static readonly Brush Aqua;
    public static readonly Brush Aquamarine;
    public static readonly Brush Azure;
    public static readonly Brush Beige;
    public static readonly Brush Bisque;
    public static readonly Brush Black;
    public static readonly Brush BlanchedAlmond;
    public static readonly Brush Blue;
    public static readonly Brush BlueViolet;
    public static readonly Brush Brown;
    public static readonly Brush BurlyWood;
    public static readonly Brush CadetBlue;
    public static readonly Brush Chartreuse;
    public static readonly Brush Chocolate;
    public static readonly Brush Coral;
    public static readonly Brush CornflowerBlue;
    public static readonly Brush Cornsilk;
    public static readonly Brush Crimson;
    public static readonly Brush Cyan;
    public static readonly Brush DarkBlue;
    public static readonly Brush DarkCyan;
    public static readonly Brush DarkGoldenrod;
    public static readonly Brush DarkGray;
    public static readonly Brush DarkGreen;
    public static readonly Brush DarkKhaki;
    public static readonly Brush DarkMagenta;
    public static readonly Brush DarkOliveGreen;
    public static readonly Brush DarkOrange;
    public static readonly Brush DarkOrchid;
    public static readonly Brush DarkRed;
    public static readonly Brush DarkSalmon;
    public static readonly Brush DarkSeaGreen;
    public static readonly Brush DarkSlateBlue;
    public static readonly Brush DarkSlateGray;
    public static readonly Brush DarkTurquoise;
    public static readonly Brush DarkViolet;
    public static readonly Brush DeepPink;
    public static readonly Brush DeepSkyBlue;
    public static readonly Brush DimGray;
    public static readonly Brush DodgerBlue;
    public static readonly Brush Firebrick;
    public static readonly Brush FloralWhite;
    public static readonly Brush ForestGreen;
    public static readonly Brush Fuchsia;
    public static readonly Brush Gainsboro;
    public static readonly Brush GhostWhite;
    public static readonly Brush Gold;
    public static readonly Brush Goldenrod;
    public static readonly Brush Gray;
    public static readonly Brush Green;
    public static readonly Brush GreenYellow;
    public static readonly Brush Honeydew;
    public static readonly Brush HotPink;
    public static readonly Brush IndianRed;
    public static readonly Brush Indigo;
    public static readonly Brush Ivory;
    public static readonly Brush Khaki;
    public static readonly Brush Lavender;
    public static readonly Brush LavenderBlush;
    public static readonly Brush LawnGreen;
    public static readonly Brush LemonChiffon;
    public static readonly Brush LightBlue;
    public static readonly Brush LightCoral;
    public static readonly Brush LightCyan;
    public static readonly Brush LightGoldenrodYellow;
    public static readonly Brush LightGray;
    public static readonly Brush LightGreen;
    public static readonly Brush LightPink;
    public static readonly Brush LightSalmon;
    public static readonly Brush LightSeaGreen;
    public static readonly Brush LightSkyBlue;
    public static readonly Brush LightSlateGray;
    public static readonly Brush LightSteelBlue;
    public static readonly Brush LightYellow;
    public static readonly Brush Lime;
    public static readonly Brush LimeGreen;
    public static readonly Brush Linen;
    public static readonly Brush Magenta;
    public static readonly Brush Maroon;
    public static readonly Brush MediumAquamarine;
    public static readonly Brush MediumBlue;
    public static readonly Brush MediumOrchid;
    public static readonly Brush MediumPurple;
    public static readonly Brush MediumSeaGreen;
    public static readonly Brush MediumSlateBlue;
    public static readonly Brush MediumSpringGreen;
    public static readonly Brush MediumTurquoise;
    public static readonly Brush MediumVioletRed;
    public static readonly Brush MidnightBlue;
    public static readonly Brush MintCream;
    public static readonly Brush MistyRose;
    public static readonly Brush Moccasin;
    public static readonly Brush NavajoWhite;
    public static readonly Brush Navy;
    public static readonly Brush OldLace;
    public static readonly Brush Olive;
    public static readonly Brush OliveDrab;
    public static readonly Brush Orange;
    public static readonly Brush OrangeRed;
    public static readonly Brush Orchid;
    public static readonly Brush PaleGoldenrod;
    public static readonly Brush PaleGreen;
    public static readonly Brush PaleTurquoise;
    public static readonly Brush PaleVioletRed;
    public static readonly Brush PapayaWhip;
    public static readonly Brush PeachPuff;
    public static readonly Brush Peru;
    public static readonly Brush Pink;
    public static readonly Brush Plum;
    public static readonly Brush PowderBlue;
    public static readonly Brush Purple;
    public static readonly Brush Red;
    public static readonly Brush RosyBrown;
    public static readonly Brush RoyalBlue;
    public static readonly Brush SaddleBrown;
    public static readonly Brush Salmon;
    public static readonly Brush SandyBrown;
    public static readonly Brush SeaGreen;
    public static readonly Brush SeaShell;
    public static readonly Brush Sienna;
    public static readonly Brush Silver;
    public static readonly Brush SkyBlue;
    public static readonly Brush SlateBlue;
    public static readonly Brush SlateGray;
    public static readonly Brush Snow;
    public static readonly Brush SpringGreen;
    public static readonly Brush SteelBlue;
    public static readonly Brush Tan;
    public static readonly Brush Teal;
    public static readonly Brush Thistle;
    public static readonly Brush Tomato;
    /// <summary>
    /// Unlike the other fields, this brush is not interned and never enters the dictionary. It is
    /// black at opacity 0.0, so it is unequal to Black, whose opacity is 1.0.
    /// </summary>
    public static readonly Brush Transparent;
    public static readonly Brush Turquoise;
    public static readonly Brush Violet;
    public static readonly Brush Wheat;
    public static readonly Brush White;
    public static readonly Brush WhiteSmoke;
    public static readonly Brush Yellow;
    public static readonly Brush YellowGreen;

    /// <summary>
    /// Maps each interned colour to its brush. It is filled only by the static constructor, through
    /// Intern.
    /// </summary>
    private static readonly Dictionary<Color, Brush> InternedBrushes;

    static Brushes()
    {
      // 139 is only the starting capacity; the constructor makes 140 Intern calls, and the
      // dictionary grows if more distinct colours arrive than it can hold.
      var internedBrushes = new Dictionary<Color, Brush>( 139 );
      // The field and the local refer to the same dictionary, so every entry added through the
      // local is visible through InternedBrushes.
      InternedBrushes = internedBrushes;

      // Each call returns the brush already stored for an equal colour, or creates and stores one.
      // If two named colours compare equal, the later field receives the earlier field's brush
      // rather than a new object.
      AliceBlue = Intern( Color.AliceBlue, internedBrushes );
      AntiqueWhite = Intern( Color.AntiqueWhite, internedBrushes );
      Aqua = Intern( Color.Aqua, internedBrushes );
      Aquamarine = Intern( Color.Aquamarine, internedBrushes );
      Azure = Intern( Color.Azure, internedBrushes );
      Beige = Intern( Color.Beige, internedBrushes );
      Bisque = Intern( Color.Bisque, internedBrushes );
      // Transparent uses this same colour but is created separately, so it cannot replace this
      // dictionary entry.
      Black = Intern( Color.Black, internedBrushes );
      BlanchedAlmond = Intern( Color.BlanchedAlmond, internedBrushes );
      Blue = Intern( Color.Blue, internedBrushes );
      BlueViolet = Intern( Color.BlueViolet, internedBrushes );
      Brown = Intern( Color.Brown, internedBrushes );
      BurlyWood = Intern( Color.BurlyWood, internedBrushes );
      CadetBlue = Intern( Color.CadetBlue, internedBrushes );
      Chartreuse = Intern( Color.Chartreuse, internedBrushes );
      Chocolate = Intern( Color.Chocolate, internedBrushes );
      Coral = Intern( Color.Coral, internedBrushes );
      CornflowerBlue = Intern( Color.CornflowerBlue, internedBrushes );
      Cornsilk = Intern( Color.Cornsilk, internedBrushes );
      Crimson = Intern( Color.Crimson, internedBrushes );
      Cyan = Intern( Color.Cyan, internedBrushes );
      DarkBlue = Intern( Color.DarkBlue, internedBrushes );
      DarkCyan = Intern( Color.DarkCyan, internedBrushes );
      DarkGoldenrod = Intern( Color.DarkGoldenrod, internedBrushes );
      DarkGray = Intern( Color.DarkGray, internedBrushes );
      DarkGreen = Intern( Color.DarkGreen, internedBrushes );
      DarkKhaki = Intern( Color.DarkKhaki, internedBrushes );
      DarkMagenta = Intern( Color.DarkMagenta, internedBrushes );
      DarkOliveGreen = Intern( Color.DarkOliveGreen, internedBrushes );
      DarkOrange = Intern( Color.DarkOrange, internedBrushes );
      DarkOrchid = Intern( Color.DarkOrchid, internedBrushes );
      DarkRed = Intern( Color.DarkRed, internedBrushes );
      DarkSalmon = Intern( Color.DarkSalmon, internedBrushes );
      DarkSeaGreen = Intern( Color.DarkSeaGreen, internedBrushes );
      DarkSlateBlue = Intern( Color.DarkSlateBlue, internedBrushes );
      DarkSlateGray = Intern( Color.DarkSlateGray, internedBrushes );
      DarkTurquoise = Intern( Color.DarkTurquoise, internedBrushes );
      DarkViolet = Intern( Color.DarkViolet, internedBrushes );
      DeepPink = Intern( Color.DeepPink, internedBrushes );
      DeepSkyBlue = Intern( Color.DeepSkyBlue, internedBrushes );
      DimGray = Intern( Color.DimGray, internedBrushes );
      DodgerBlue = Intern( Color.DodgerBlue, internedBrushes );
      Firebrick = Intern( Color.Firebrick, internedBrushes );
      FloralWhite = Intern( Color.FloralWhite, internedBrushes );
      ForestGreen = Intern( Color.ForestGreen, internedBrushes );
      Fuchsia = Intern( Color.Fuchsia, internedBrushes );
      Gainsboro = Intern( Color.Gainsboro, internedBrushes );
      GhostWhite = Intern( Color.GhostWhite, internedBrushes );
      Gold = Intern( Color.Gold, internedBrushes );
      Goldenrod = Intern( Color.Goldenrod, internedBrushes );
      Gray = Intern( Color.Gray, internedBrushes );
      Green = Intern( Color.Green, internedBrushes );
      GreenYellow = Intern( Color.GreenYellow, internedBrushes );
      Honeydew = Intern( Color.Honeydew, internedBrushes );
      HotPink = Intern( Color.HotPink, internedBrushes );
      IndianRed = Intern( Color.IndianRed, internedBrushes );
      Indigo = Intern( Color.Indigo, internedBrushes );
      Ivory = Intern( Color.Ivory, internedBrushes );
      Khaki = Intern( Color.Khaki, internedBrushes );
      Lavender = Intern( Color.Lavender, internedBrushes );
      LavenderBlush = Intern( Color.LavenderBlush, internedBrushes );
      LawnGreen = Intern( Color.LawnGreen, internedBrushes );
      LemonChiffon = Intern( Color.LemonChiffon, internedBrushes );
      LightBlue = Intern( Color.LightBlue, internedBrushes );
      LightCoral = Intern( Color.LightCoral, internedBrushes );
      LightCyan = Intern( Color.LightCyan, internedBrushes );
      LightGoldenrodYellow = Intern( Color.LightGoldenrodYellow, internedBrushes );
      LightGray = Intern( Color.LightGray, internedBrushes );
      LightGreen = Intern( Color.LightGreen, internedBrushes );
      LightPink = Intern( Color.LightPink, internedBrushes );
      LightSalmon = Intern( Color.LightSalmon, internedBrushes );
      LightSeaGreen = Intern( Color.LightSeaGreen, internedBrushes );
      LightSkyBlue = Intern( Color.LightSkyBlue, internedBrushes );
      LightSlateGray = Intern( Color.LightSlateGray, internedBrushes );
      LightSteelBlue = Intern( Color.LightSteelBlue, internedBrushes );
      LightYellow = Intern( Color.LightYellow, internedBrushes );
      Lime = Intern( Color.Lime, internedBrushes );
      LimeGreen = Intern( Color.LimeGreen, internedBrushes );
      Linen = Intern( Color.Linen, internedBrushes );
      Magenta = Intern( Color.Magenta, internedBrushes );
      Maroon = Intern( Color.Maroon, internedBrushes );
      MediumAquamarine = Intern( Color.MediumAquamarine, internedBrushes );
      MediumBlue = Intern( Color.MediumBlue, internedBrushes );
      MediumOrchid = Intern( Color.MediumOrchid, internedBrushes );
      MediumPurple = Intern( Color.MediumPurple, internedBrushes );
      MediumSeaGreen = Intern( Color.MediumSeaGreen, internedBrushes );
      MediumSlateBlue = Intern( Color.MediumSlateBlue, internedBrushes );
      MediumSpringGreen = Intern( Color.MediumSpringGreen, internedBrushes );
      MediumTurquoise = Intern( Color.MediumTurquoise, internedBrushes );
      MediumVioletRed = Intern( Color.MediumVioletRed, internedBrushes );
      MidnightBlue = Intern( Color.MidnightBlue, internedBrushes );
      MintCream = Intern( Color.MintCream, internedBrushes );
      MistyRose = Intern( Color.MistyRose, internedBrushes );
      Moccasin = Intern( Color.Moccasin, internedBrushes );
      NavajoWhite = Intern( Color.NavajoWhite, internedBrushes );
      Navy = Intern( Color.Navy, internedBrushes );
      OldLace = Intern( Color.OldLace, internedBrushes );
      Olive = Intern( Color.Olive, internedBrushes );
      OliveDrab = Intern( Color.OliveDrab, internedBrushes );
      Orange = Intern( Color.Orange, internedBrushes );
      OrangeRed = Intern( Color.OrangeRed, internedBrushes );
      Orchid = Intern( Color.Orchid, internedBrushes );
      PaleGoldenrod = Intern( Color.PaleGoldenrod, internedBrushes );
      PaleGreen = Intern( Color.PaleGreen, internedBrushes );
      PaleTurquoise = Intern( Color.PaleTurquoise, internedBrushes );
      PaleVioletRed = Intern( Color.PaleVioletRed, internedBrushes );
      PapayaWhip = Intern( Color.PapayaWhip, internedBrushes );
      PeachPuff = Intern( Color.PeachPuff, internedBrushes );
      Peru = Intern( Color.Peru, internedBrushes );
      Pink = Intern( Color.Pink, internedBrushes );
      Plum = Intern( Color.Plum, internedBrushes );
      PowderBlue = Intern( Color.PowderBlue, internedBrushes );
      Purple = Intern( Color.Purple, internedBrushes );
      // Whether Brush.FromColor(Color.Red) == Red holds depends on how RGBPaint instances compare,
      // because each FromColor call wraps the colour in a new paint.
      Red = Intern( Color.Red, internedBrushes );
      RosyBrown = Intern( Color.RosyBrown, internedBrushes );
      RoyalBlue = Intern( Color.RoyalBlue, internedBrushes );
      SaddleBrown = Intern( Color.SaddleBrown, internedBrushes );
      Salmon = Intern( Color.Salmon, internedBrushes );
      SandyBrown = Intern( Color.SandyBrown, internedBrushes );
      SeaGreen = Intern( Color.SeaGreen, internedBrushes );
      SeaShell = Intern( Color.SeaShell, internedBrushes );
      Sienna = Intern( Color.Sienna, internedBrushes );
      Silver = Intern( Color.Silver, internedBrushes );
      SkyBlue = Intern( Color.SkyBlue, internedBrushes );
      SlateBlue = Intern( Color.SlateBlue, internedBrushes );
      SlateGray = Intern( Color.SlateGray, internedBrushes );
      Snow = Intern( Color.Snow, internedBrushes );
      SpringGreen = Intern( Color.SpringGreen, internedBrushes );
      SteelBlue = Intern( Color.SteelBlue, internedBrushes );
      Tan = Intern( Color.Tan, internedBrushes );
      Teal = Intern( Color.Teal, internedBrushes );
      Thistle = Intern( Color.Thistle, internedBrushes );
      Tomato = Intern( Color.Tomato, internedBrushes );
      // Calling Intern here would return Black's full-opacity brush, since the key is the colour
      // alone. A direct build keeps the zero opacity.
      Transparent = Brush.FromColor( Color.Black, 0.0 );
      Turquoise = Intern( Color.Turquoise, internedBrushes );
      Violet = Intern( Color.Violet, internedBrushes );
      Wheat = Intern( Color.Wheat, internedBrushes );
      White = Intern( Color.White, internedBrushes );
      WhiteSmoke = Intern( Color.WhiteSmoke, internedBrushes );
      Yellow = Intern( Color.Yellow, internedBrushes );
      // This is the last assignment; once it runs, every readonly field has been set exactly once.
      YellowGreen = Intern( Color.YellowGreen, internedBrushes );
    }

    /// <summary>
    /// Looks the colour up first and creates a full-opacity brush only on a miss, so Add never sees
    /// a duplicate key and never throws for an already stored colour.
    /// </summary>
    private static Brush Intern( Color color, Dictionary<Color, Brush> internedBrushes )
    {
      // A null dictionary is rejected before the lookup.
      if( internedBrushes == null )
        throw new ArgumentNullException( "internedBrushes" );

      if( !internedBrushes.TryGetValue( color, out Brush brush ) )
      {
        // New brushes come from FromColor with opacity 1.0, the same path a caller would use, so
        // they pass the normal paint and opacity checks.
        brush = Brush.FromColor( color );
        internedBrushes.Add( color, brush );
      }

      return brush;
    }
  }
}
