/*
 * An opaque RGB colour with one byte per channel, written from its callers. The double
 * constructors take PDF component values from 0 to 1 (out-of-range values are clamped), the byte
 * constructor takes 0 to 255. Equality compares the three channels, so default(Color) equals
 * Black. The named colours are the usual web colour set that Brushes interns.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// A value type whose three channels are set only by the constructors; every comparison, hash and
  /// PDF conversion works from them alone.
  /// </summary>
  public struct Color : IEquatable<Color>
  {
    /// <summary>
    /// Several names share one value: Aqua and Cyan are both (0, 255, 255), and Fuchsia and Magenta
    /// are both (255, 0, 255), so each pair compares equal and hashes alike.
    /// </summary>
    public static readonly Color AliceBlue = new Color( 240, 248, 255 );
    public static readonly Color AntiqueWhite = new Color( 250, 235, 215 );
    public static readonly Color Aqua = new Color( 0, 255, 255 );
    public static readonly Color Aquamarine = new Color( 127, 255, 212 );
    public static readonly Color Azure = new Color( 240, 255, 255 );
    public static readonly Color Beige = new Color( 245, 245, 220 );
    public static readonly Color Bisque = new Color( 255, 228, 196 );
    public static readonly Color Black = new Color( 0, 0, 0 );
    public static readonly Color BlanchedAlmond = new Color( 255, 235, 205 );
    public static readonly Color Blue = new Color( 0, 0, 255 );
    public static readonly Color BlueViolet = new Color( 138, 43, 226 );
    public static readonly Color Brown = new Color( 165, 42, 42 );
    public static readonly Color BurlyWood = new Color( 222, 184, 135 );
    public static readonly Color CadetBlue = new Color( 95, 158, 160 );
    public static readonly Color Chartreuse = new Color( 127, 255, 0 );
    public static readonly Color Chocolate = new Color( 210, 105, 30 );
    public static readonly Color Coral = new Color( 255, 127, 80 );
    public static readonly Color CornflowerBlue = new Color( 100, 149, 237 );
    public static readonly Color Cornsilk = new Color( 255, 248, 220 );
    public static readonly Color Crimson = new Color( 220, 20, 60 );
    public static readonly Color Cyan = new Color( 0, 255, 255 );
    public static readonly Color DarkBlue = new Color( 0, 0, 139 );
    public static readonly Color DarkCyan = new Color( 0, 139, 139 );
    public static readonly Color DarkGoldenrod = new Color( 184, 134, 11 );
    public static readonly Color DarkGray = new Color( 169, 169, 169 );
    public static readonly Color DarkGreen = new Color( 0, 100, 0 );
    public static readonly Color DarkKhaki = new Color( 189, 183, 107 );
    public static readonly Color DarkMagenta = new Color( 139, 0, 139 );
    public static readonly Color DarkOliveGreen = new Color( 85, 107, 47 );
    public static readonly Color DarkOrange = new Color( 255, 140, 0 );
    public static readonly Color DarkOrchid = new Color( 153, 50, 204 );
    public static readonly Color DarkRed = new Color( 139, 0, 0 );
    public static readonly Color DarkSalmon = new Color( 233, 150, 122 );
    public static readonly Color DarkSeaGreen = new Color( 143, 188, 139 );
    public static readonly Color DarkSlateBlue = new Color( 72, 61, 139 );
    public static readonly Color DarkSlateGray = new Color( 47, 79, 79 );
    public static readonly Color DarkTurquoise = new Color( 0, 206, 209 );
    public static readonly Color DarkViolet = new Color( 148, 0, 211 );
    public static readonly Color DeepPink = new Color( 255, 20, 147 );
    public static readonly Color DeepSkyBlue = new Color( 0, 191, 255 );
    public static readonly Color DimGray = new Color( 105, 105, 105 );
    public static readonly Color DodgerBlue = new Color( 30, 144, 255 );
    public static readonly Color Firebrick = new Color( 178, 34, 34 );
    public static readonly Color FloralWhite = new Color( 255, 250, 240 );
    public static readonly Color ForestGreen = new Color( 34, 139, 34 );
    public static readonly Color Fuchsia = new Color( 255, 0, 255 );
    public static readonly Color Gainsboro = new Color( 220, 220, 220 );
    public static readonly Color GhostWhite = new Color( 248, 248, 255 );
    public static readonly Color Gold = new Color( 255, 215, 0 );
    public static readonly Color Goldenrod = new Color( 218, 165, 32 );
    /// <summary>
    /// Gray is 128 on each channel while DarkGray is 169, so DarkGray is the lighter of the two.
    /// </summary>
    public static readonly Color Gray = new Color( 128, 128, 128 );
    /// <summary>
    /// Green is (0, 128, 0); new Color(0.0, 1.0, 0.0) gives (0, 255, 0), which equals Lime, not
    /// Green.
    /// </summary>
    public static readonly Color Green = new Color( 0, 128, 0 );
    public static readonly Color GreenYellow = new Color( 173, 255, 47 );
    public static readonly Color Honeydew = new Color( 240, 255, 240 );
    public static readonly Color HotPink = new Color( 255, 105, 180 );
    public static readonly Color IndianRed = new Color( 205, 92, 92 );
    public static readonly Color Indigo = new Color( 75, 0, 130 );
    public static readonly Color Ivory = new Color( 255, 255, 240 );
    public static readonly Color Khaki = new Color( 240, 230, 140 );
    public static readonly Color Lavender = new Color( 230, 230, 250 );
    public static readonly Color LavenderBlush = new Color( 255, 240, 245 );
    public static readonly Color LawnGreen = new Color( 124, 252, 0 );
    public static readonly Color LemonChiffon = new Color( 255, 250, 205 );
    public static readonly Color LightBlue = new Color( 173, 216, 230 );
    public static readonly Color LightCoral = new Color( 240, 128, 128 );
    public static readonly Color LightCyan = new Color( 224, 255, 255 );
    public static readonly Color LightGoldenrodYellow = new Color( 250, 250, 210 );
    public static readonly Color LightGray = new Color( 211, 211, 211 );
    public static readonly Color LightGreen = new Color( 144, 238, 144 );
    public static readonly Color LightPink = new Color( 255, 182, 193 );
    public static readonly Color LightSalmon = new Color( 255, 160, 122 );
    public static readonly Color LightSeaGreen = new Color( 32, 178, 170 );
    public static readonly Color LightSkyBlue = new Color( 135, 206, 250 );
    public static readonly Color LightSlateGray = new Color( 119, 136, 153 );
    public static readonly Color LightSteelBlue = new Color( 176, 196, 222 );
    public static readonly Color LightYellow = new Color( 255, 255, 224 );
    public static readonly Color Lime = new Color( 0, 255, 0 );
    public static readonly Color LimeGreen = new Color( 50, 205, 50 );
    public static readonly Color Linen = new Color( 250, 240, 230 );
    public static readonly Color Magenta = new Color( 255, 0, 255 );
    public static readonly Color Maroon = new Color( 128, 0, 0 );
    public static readonly Color MediumAquamarine = new Color( 102, 205, 170 );
    public static readonly Color MediumBlue = new Color( 0, 0, 205 );
    public static readonly Color MediumOrchid = new Color( 186, 85, 211 );
    public static readonly Color MediumPurple = new Color( 147, 112, 219 );
    public static readonly Color MediumSeaGreen = new Color( 60, 179, 113 );
    public static readonly Color MediumSlateBlue = new Color( 123, 104, 238 );
    public static readonly Color MediumSpringGreen = new Color( 0, 250, 154 );
    public static readonly Color MediumTurquoise = new Color( 72, 209, 204 );
    public static readonly Color MediumVioletRed = new Color( 199, 21, 133 );
    public static readonly Color MidnightBlue = new Color( 25, 25, 112 );
    public static readonly Color MintCream = new Color( 245, 255, 250 );
    public static readonly Color MistyRose = new Color( 255, 228, 225 );
    public static readonly Color Moccasin = new Color( 255, 228, 181 );
    public static readonly Color NavajoWhite = new Color( 255, 222, 173 );
    public static readonly Color Navy = new Color( 0, 0, 128 );
    public static readonly Color OldLace = new Color( 253, 245, 230 );
    public static readonly Color Olive = new Color( 128, 128, 0 );
    public static readonly Color OliveDrab = new Color( 107, 142, 35 );
    public static readonly Color Orange = new Color( 255, 165, 0 );
    public static readonly Color OrangeRed = new Color( 255, 69, 0 );
    public static readonly Color Orchid = new Color( 218, 112, 214 );
    public static readonly Color PaleGoldenrod = new Color( 238, 232, 170 );
    public static readonly Color PaleGreen = new Color( 152, 251, 152 );
    public static readonly Color PaleTurquoise = new Color( 175, 238, 238 );
    public static readonly Color PaleVioletRed = new Color( 219, 112, 147 );
    public static readonly Color PapayaWhip = new Color( 255, 239, 213 );
    public static readonly Color PeachPuff = new Color( 255, 218, 185 );
    public static readonly Color Peru = new Color( 205, 133, 63 );
    public static readonly Color Pink = new Color( 255, 192, 203 );
    public static readonly Color Plum = new Color( 221, 160, 221 );
    public static readonly Color PowderBlue = new Color( 176, 224, 230 );
    public static readonly Color Purple = new Color( 128, 0, 128 );
    public static readonly Color Red = new Color( 255, 0, 0 );
    public static readonly Color RosyBrown = new Color( 188, 143, 143 );
    public static readonly Color RoyalBlue = new Color( 65, 105, 225 );
    public static readonly Color SaddleBrown = new Color( 139, 69, 19 );
    public static readonly Color Salmon = new Color( 250, 128, 114 );
    public static readonly Color SandyBrown = new Color( 244, 164, 96 );
    public static readonly Color SeaGreen = new Color( 46, 139, 87 );
    public static readonly Color SeaShell = new Color( 255, 245, 238 );
    public static readonly Color Sienna = new Color( 160, 82, 45 );
    public static readonly Color Silver = new Color( 192, 192, 192 );
    public static readonly Color SkyBlue = new Color( 135, 206, 235 );
    public static readonly Color SlateBlue = new Color( 106, 90, 205 );
    public static readonly Color SlateGray = new Color( 112, 128, 144 );
    public static readonly Color Snow = new Color( 255, 250, 250 );
    public static readonly Color SpringGreen = new Color( 0, 255, 127 );
    public static readonly Color SteelBlue = new Color( 70, 130, 180 );
    public static readonly Color Tan = new Color( 210, 180, 140 );
    public static readonly Color Teal = new Color( 0, 128, 128 );
    public static readonly Color Thistle = new Color( 216, 191, 216 );
    public static readonly Color Tomato = new Color( 255, 99, 71 );
    public static readonly Color Turquoise = new Color( 64, 224, 208 );
    public static readonly Color Violet = new Color( 238, 130, 238 );
    public static readonly Color Wheat = new Color( 245, 222, 179 );
    public static readonly Color White = new Color( 255, 255, 255 );
    public static readonly Color WhiteSmoke = new Color( 245, 245, 245 );
    public static readonly Color Yellow = new Color( 255, 255, 0 );
    public static readonly Color YellowGreen = new Color( 154, 205, 50 );

    /// <summary>
    /// Takes channels from 0 to 255 as they are, with no scaling or clamping.
    /// </summary>
    public Color( byte red, byte green, byte blue )
    {
      // The double constructors chain here after ToByte, so every Color is built through this one
      // constructor.
      this.R = red;
      this.G = green;
      this.B = blue;
    }

    /// <summary>
    /// A DeviceGray level; 0.5 gives 128 on each channel.
    /// </summary>
    public Color( double gray )
      : this( ToByte( gray ), ToByte( gray ), ToByte( gray ) )
    {
    }

    /// <summary>
    /// Each component is clamped to 0..1, scaled by 255 and rounded, so (1.2, 0.5, -0.1) gives
    /// (255, 128, 0).
    /// </summary>
    public Color( double red, double green, double blue )
      : this( ToByte( red ), ToByte( green ), ToByte( blue ) )
    {
    }

    /// <summary>
    /// R, G and B are get-only, so a Color never changes after construction and the static readonly
    /// colours stay fixed.
    /// </summary>
    public byte R { get; }

    public byte G { get; }

    public byte B { get; }

    /// <summary>
    /// Both operators defer to Equals(Color), so they compare the three channels and nothing else.
    /// </summary>
    public static bool operator ==( Color color1, Color color2 )
    {
      return color1.Equals( color2 );
    }

    public static bool operator !=( Color color1, Color color2 )
    {
      return !color1.Equals( color2 );
    }

    public bool Equals( Color other )
    {
      // There is no alpha channel, so colours are equal when R, G and B match; for example, new
      // Color(0.0) equals Black and new Color(1.0) equals White.
      return ( this.R == other.R ) && ( this.G == other.G ) && ( this.B == other.B );
    }

    public override bool Equals( object obj )
    {
      // Only a boxed Color can match; null or any other type returns false.
      return ( obj is Color ) && this.Equals( ( Color )obj );
    }

    public override int GetHashCode()
    {
      // Packs the channels into 24 bits, so distinct colours never share a hash; Coral (255, 127,
      // 80) gives 0xFF7F50.
      return ( this.R << 16 ) | ( this.G << 8 ) | this.B;
    }

    public override string ToString()
    {
      // For example, Coral gives "R:255 G:127 B:80".
      return string.Format( "R:{0} G:{1} B:{2}", this.R, this.G, this.B );
    }

    /// <summary>
    /// The /C entry of an annotation or outline item: three numbers from 0 to 1.
    /// </summary>
    internal static ArrayToken GetArrayTokenFromColor( Color color )
    {
      // The number tokens come from WriterHelper.GetTokensFromColor; this method only wraps them
      // in an ArrayToken.
      return new ArrayToken( WriterHelper.GetTokensFromColor( color ) );
    }

    /// <summary>
    /// The channels as PDF components from 0 to 1, as written by the rg and RG operators.
    /// </summary>
    internal static void GetRGBFromColor( Color color, out double red, out double green, out double blue )
    {
      // Divides by 255, so 128 gives about 0.502; ToByte maps that back to 128, and every byte
      // survives this round trip unchanged.
      red = color.R / 255d;
      green = color.G / 255d;
      blue = color.B / 255d;
    }

    private static byte ToByte( double component )
    {
      // Clamps first, so values below 0 give 0 and values above 1 give 255. Math.Round rounds
      // halves to even, so 0.5 gives 127.5 and then 128, while 0.001 gives 0.255 and then 0.
      return ( byte )Math.Round( 255 * Math.Max( 0d, Math.Min( 1d, component ) ) );
    }
  }
}
