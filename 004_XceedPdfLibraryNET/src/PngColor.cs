/*
 * Holds an immutable four-channel 8-bit color for image handling, plus a table of named web colors
 * built during type initialization. Each named color field is created through MakeNamedColor,
 * which records the packed ARGB value in a shared static dictionary and then unpacks it through
 * FromArgb. The Name property later maps any color back to a name by packing its channels with
 * ToArgb and looking that value up. The constructors take bytes directly or 0–1 intensities that
 * are scaled to bytes, and GetRGBFromColor scales the other way. Equality, hashing and the Name
 * lookup all rest on the same lossless packing of A, R, G and B into one int.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Value type whose four channel bytes are set only in constructors. default(PngColor) has all
    /// channels zero, so it equals Transparent and its Name is "Transparent".
    /// </summary>
    [Serializable]
    internal readonly struct PngColor : IEquatable<PngColor>
    {
        /// <summary>
        /// Maps a packed ARGB value to the first name registered for it. It must stay declared
        /// above the color fields, because static field initializers run in textual order. If it
        /// came later, it would still be null when MakeNamedColor runs, and that method's null
        /// check would make type initialization fail. The 139 is only an initial capacity; the
        /// dictionary grows if more entries are added.
        /// </summary>
        private static readonly Dictionary<int, string> NameByArgb = new Dictionary<int, string>(139);

        /// <summary>
        /// The named colors below are registered in textual order, so where two names share one
        /// value only the earlier name enters the dictionary. The unchecked cast turns a literal
        /// above int.MaxValue, such as any with alpha 0xFF, into the negative int with the same bit
        /// pattern.
        /// </summary>
        public static readonly PngColor AliceBlue = MakeNamedColor(NameByArgb, nameof(AliceBlue), unchecked((int)0xFFF0F8FF));
        public static readonly PngColor AntiqueWhite = MakeNamedColor(NameByArgb, nameof(AntiqueWhite), unchecked((int)0xFFFAEBD7));
        public static readonly PngColor Aqua = MakeNamedColor(NameByArgb, nameof(Aqua), unchecked((int)0xFF00FFFF));
        public static readonly PngColor Aquamarine = MakeNamedColor(NameByArgb, nameof(Aquamarine), unchecked((int)0xFF7FFFD4));
        public static readonly PngColor Azure = MakeNamedColor(NameByArgb, nameof(Azure), unchecked((int)0xFFF0FFFF));
        public static readonly PngColor Beige = MakeNamedColor(NameByArgb, nameof(Beige), unchecked((int)0xFFF5F5DC));
        public static readonly PngColor Bisque = MakeNamedColor(NameByArgb, nameof(Bisque), unchecked((int)0xFFFFE4C4));
        public static readonly PngColor Black = MakeNamedColor(NameByArgb, nameof(Black), unchecked((int)0xFF000000));
        public static readonly PngColor BlanchedAlmond = MakeNamedColor(NameByArgb, nameof(BlanchedAlmond), unchecked((int)0xFFFFEBCD));
        public static readonly PngColor Blue = MakeNamedColor(NameByArgb, nameof(Blue), unchecked((int)0xFF0000FF));
        public static readonly PngColor BlueViolet = MakeNamedColor(NameByArgb, nameof(BlueViolet), unchecked((int)0xFF8A2BE2));
        public static readonly PngColor Brown = MakeNamedColor(NameByArgb, nameof(Brown), unchecked((int)0xFFA52A2A));
        public static readonly PngColor BurlyWood = MakeNamedColor(NameByArgb, nameof(BurlyWood), unchecked((int)0xFFDEB887));
        public static readonly PngColor CadetBlue = MakeNamedColor(NameByArgb, nameof(CadetBlue), unchecked((int)0xFF5F9EA0));
        public static readonly PngColor Chartreuse = MakeNamedColor(NameByArgb, nameof(Chartreuse), unchecked((int)0xFF7FFF00));
        public static readonly PngColor Chocolate = MakeNamedColor(NameByArgb, nameof(Chocolate), unchecked((int)0xFFD2691E));
        public static readonly PngColor Coral = MakeNamedColor(NameByArgb, nameof(Coral), unchecked((int)0xFFFF7F50));
        public static readonly PngColor CornflowerBlue = MakeNamedColor(NameByArgb, nameof(CornflowerBlue), unchecked((int)0xFF6495ED));
        public static readonly PngColor Cornsilk = MakeNamedColor(NameByArgb, nameof(Cornsilk), unchecked((int)0xFFFFF8DC));
        public static readonly PngColor Crimson = MakeNamedColor(NameByArgb, nameof(Crimson), unchecked((int)0xFFDC143C));
        /// <summary>
        /// Same ARGB as Aqua, which is registered first, so Cyan.Name returns "Aqua" and Cyan ==
        /// Aqua is true.
        /// </summary>
        public static readonly PngColor Cyan = MakeNamedColor(NameByArgb, nameof(Cyan), unchecked((int)0xFF00FFFF));
        public static readonly PngColor DarkBlue = MakeNamedColor(NameByArgb, nameof(DarkBlue), unchecked((int)0xFF00008B));
        public static readonly PngColor DarkCyan = MakeNamedColor(NameByArgb, nameof(DarkCyan), unchecked((int)0xFF008B8B));
        public static readonly PngColor DarkGoldenrod = MakeNamedColor(NameByArgb, nameof(DarkGoldenrod), unchecked((int)0xFFB8860B));
        public static readonly PngColor DarkGray = MakeNamedColor(NameByArgb, nameof(DarkGray), unchecked((int)0xFFA9A9A9));
        public static readonly PngColor DarkGreen = MakeNamedColor(NameByArgb, nameof(DarkGreen), unchecked((int)0xFF006400));
        public static readonly PngColor DarkKhaki = MakeNamedColor(NameByArgb, nameof(DarkKhaki), unchecked((int)0xFFBDB76B));
        public static readonly PngColor DarkMagenta = MakeNamedColor(NameByArgb, nameof(DarkMagenta), unchecked((int)0xFF8B008B));
        public static readonly PngColor DarkOliveGreen = MakeNamedColor(NameByArgb, nameof(DarkOliveGreen), unchecked((int)0xFF556B2F));
        public static readonly PngColor DarkOrange = MakeNamedColor(NameByArgb, nameof(DarkOrange), unchecked((int)0xFFFF8C00));
        public static readonly PngColor DarkOrchid = MakeNamedColor(NameByArgb, nameof(DarkOrchid), unchecked((int)0xFF9932CC));
        public static readonly PngColor DarkRed = MakeNamedColor(NameByArgb, nameof(DarkRed), unchecked((int)0xFF8B0000));
        public static readonly PngColor DarkSalmon = MakeNamedColor(NameByArgb, nameof(DarkSalmon), unchecked((int)0xFFE9967A));
        public static readonly PngColor DarkSeaGreen = MakeNamedColor(NameByArgb, nameof(DarkSeaGreen), unchecked((int)0xFF8FBC8F));
        public static readonly PngColor DarkSlateBlue = MakeNamedColor(NameByArgb, nameof(DarkSlateBlue), unchecked((int)0xFF483D8B));
        public static readonly PngColor DarkSlateGray = MakeNamedColor(NameByArgb, nameof(DarkSlateGray), unchecked((int)0xFF2F4F4F));
        public static readonly PngColor DarkTurquoise = MakeNamedColor(NameByArgb, nameof(DarkTurquoise), unchecked((int)0xFF00CED1));
        public static readonly PngColor DarkViolet = MakeNamedColor(NameByArgb, nameof(DarkViolet), unchecked((int)0xFF9400D3));
        public static readonly PngColor DeepPink = MakeNamedColor(NameByArgb, nameof(DeepPink), unchecked((int)0xFFFF1493));
        public static readonly PngColor DeepSkyBlue = MakeNamedColor(NameByArgb, nameof(DeepSkyBlue), unchecked((int)0xFF00BFFF));
        public static readonly PngColor DimGray = MakeNamedColor(NameByArgb, nameof(DimGray), unchecked((int)0xFF696969));
        public static readonly PngColor DodgerBlue = MakeNamedColor(NameByArgb, nameof(DodgerBlue), unchecked((int)0xFF1E90FF));
        public static readonly PngColor Firebrick = MakeNamedColor(NameByArgb, nameof(Firebrick), unchecked((int)0xFFB22222));
        public static readonly PngColor FloralWhite = MakeNamedColor(NameByArgb, nameof(FloralWhite), unchecked((int)0xFFFFFAF0));
        public static readonly PngColor ForestGreen = MakeNamedColor(NameByArgb, nameof(ForestGreen), unchecked((int)0xFF228B22));
        public static readonly PngColor Fuchsia = MakeNamedColor(NameByArgb, nameof(Fuchsia), unchecked((int)0xFFFF00FF));
        public static readonly PngColor Gainsboro = MakeNamedColor(NameByArgb, nameof(Gainsboro), unchecked((int)0xFFDCDCDC));
        public static readonly PngColor GhostWhite = MakeNamedColor(NameByArgb, nameof(GhostWhite), unchecked((int)0xFFF8F8FF));
        public static readonly PngColor Gold = MakeNamedColor(NameByArgb, nameof(Gold), unchecked((int)0xFFFFD700));
        public static readonly PngColor Goldenrod = MakeNamedColor(NameByArgb, nameof(Goldenrod), unchecked((int)0xFFDAA520));
        public static readonly PngColor Gray = MakeNamedColor(NameByArgb, nameof(Gray), unchecked((int)0xFF808080));
        public static readonly PngColor Green = MakeNamedColor(NameByArgb, nameof(Green), unchecked((int)0xFF008000));
        public static readonly PngColor GreenYellow = MakeNamedColor(NameByArgb, nameof(GreenYellow), unchecked((int)0xFFADFF2F));
        public static readonly PngColor Honeydew = MakeNamedColor(NameByArgb, nameof(Honeydew), unchecked((int)0xFFF0FFF0));
        public static readonly PngColor HotPink = MakeNamedColor(NameByArgb, nameof(HotPink), unchecked((int)0xFFFF69B4));
        public static readonly PngColor IndianRed = MakeNamedColor(NameByArgb, nameof(IndianRed), unchecked((int)0xFFCD5C5C));
        public static readonly PngColor Indigo = MakeNamedColor(NameByArgb, nameof(Indigo), unchecked((int)0xFF4B0082));
        public static readonly PngColor Ivory = MakeNamedColor(NameByArgb, nameof(Ivory), unchecked((int)0xFFFFFFF0));
        public static readonly PngColor Khaki = MakeNamedColor(NameByArgb, nameof(Khaki), unchecked((int)0xFFF0E68C));
        public static readonly PngColor Lavender = MakeNamedColor(NameByArgb, nameof(Lavender), unchecked((int)0xFFE6E6FA));
        public static readonly PngColor LavenderBlush = MakeNamedColor(NameByArgb, nameof(LavenderBlush), unchecked((int)0xFFFFF0F5));
        public static readonly PngColor LawnGreen = MakeNamedColor(NameByArgb, nameof(LawnGreen), unchecked((int)0xFF7CFC00));
        public static readonly PngColor LemonChiffon = MakeNamedColor(NameByArgb, nameof(LemonChiffon), unchecked((int)0xFFFFFACD));
        public static readonly PngColor LightBlue = MakeNamedColor(NameByArgb, nameof(LightBlue), unchecked((int)0xFFADD8E6));
        public static readonly PngColor LightCoral = MakeNamedColor(NameByArgb, nameof(LightCoral), unchecked((int)0xFFF08080));
        public static readonly PngColor LightCyan = MakeNamedColor(NameByArgb, nameof(LightCyan), unchecked((int)0xFFE0FFFF));
        public static readonly PngColor LightGoldenrodYellow = MakeNamedColor(NameByArgb, nameof(LightGoldenrodYellow), unchecked((int)0xFFFAFAD2));
        public static readonly PngColor LightGray = MakeNamedColor(NameByArgb, nameof(LightGray), unchecked((int)0xFFD3D3D3));
        public static readonly PngColor LightGreen = MakeNamedColor(NameByArgb, nameof(LightGreen), unchecked((int)0xFF90EE90));
        public static readonly PngColor LightPink = MakeNamedColor(NameByArgb, nameof(LightPink), unchecked((int)0xFFFFB6C1));
        public static readonly PngColor LightSalmon = MakeNamedColor(NameByArgb, nameof(LightSalmon), unchecked((int)0xFFFFA07A));
        public static readonly PngColor LightSeaGreen = MakeNamedColor(NameByArgb, nameof(LightSeaGreen), unchecked((int)0xFF20B2AA));
        public static readonly PngColor LightSkyBlue = MakeNamedColor(NameByArgb, nameof(LightSkyBlue), unchecked((int)0xFF87CEFA));
        public static readonly PngColor LightSlateGray = MakeNamedColor(NameByArgb, nameof(LightSlateGray), unchecked((int)0xFF778899));
        public static readonly PngColor LightSteelBlue = MakeNamedColor(NameByArgb, nameof(LightSteelBlue), unchecked((int)0xFFB0C4DE));
        public static readonly PngColor LightYellow = MakeNamedColor(NameByArgb, nameof(LightYellow), unchecked((int)0xFFFFFFE0));
        public static readonly PngColor Lime = MakeNamedColor(NameByArgb, nameof(Lime), unchecked((int)0xFF00FF00));
        public static readonly PngColor LimeGreen = MakeNamedColor(NameByArgb, nameof(LimeGreen), unchecked((int)0xFF32CD32));
        public static readonly PngColor Linen = MakeNamedColor(NameByArgb, nameof(Linen), unchecked((int)0xFFFAF0E6));
        /// <summary>
        /// Shares its value with Fuchsia, and the dictionary keeps the earlier name, so
        /// Magenta.Name returns "Fuchsia".
        /// </summary>
        public static readonly PngColor Magenta = MakeNamedColor(NameByArgb, nameof(Magenta), unchecked((int)0xFFFF00FF));
        public static readonly PngColor Maroon = MakeNamedColor(NameByArgb, nameof(Maroon), unchecked((int)0xFF800000));
        public static readonly PngColor MediumAquamarine = MakeNamedColor(NameByArgb, nameof(MediumAquamarine), unchecked((int)0xFF66CDAA));
        public static readonly PngColor MediumBlue = MakeNamedColor(NameByArgb, nameof(MediumBlue), unchecked((int)0xFF0000CD));
        public static readonly PngColor MediumOrchid = MakeNamedColor(NameByArgb, nameof(MediumOrchid), unchecked((int)0xFFBA55D3));
        public static readonly PngColor MediumPurple = MakeNamedColor(NameByArgb, nameof(MediumPurple), unchecked((int)0xFF9370DB));
        public static readonly PngColor MediumSeaGreen = MakeNamedColor(NameByArgb, nameof(MediumSeaGreen), unchecked((int)0xFF3CB371));
        public static readonly PngColor MediumSlateBlue = MakeNamedColor(NameByArgb, nameof(MediumSlateBlue), unchecked((int)0xFF7B68EE));
        public static readonly PngColor MediumSpringGreen = MakeNamedColor(NameByArgb, nameof(MediumSpringGreen), unchecked((int)0xFF00FA9A));
        public static readonly PngColor MediumTurquoise = MakeNamedColor(NameByArgb, nameof(MediumTurquoise), unchecked((int)0xFF48D1CC));
        public static readonly PngColor MediumVioletRed = MakeNamedColor(NameByArgb, nameof(MediumVioletRed), unchecked((int)0xFFC71585));
        public static readonly PngColor MidnightBlue = MakeNamedColor(NameByArgb, nameof(MidnightBlue), unchecked((int)0xFF191970));
        public static readonly PngColor MintCream = MakeNamedColor(NameByArgb, nameof(MintCream), unchecked((int)0xFFF5FFFA));
        public static readonly PngColor MistyRose = MakeNamedColor(NameByArgb, nameof(MistyRose), unchecked((int)0xFFFFE4E1));
        public static readonly PngColor Moccasin = MakeNamedColor(NameByArgb, nameof(Moccasin), unchecked((int)0xFFFFE4B5));
        public static readonly PngColor NavajoWhite = MakeNamedColor(NameByArgb, nameof(NavajoWhite), unchecked((int)0xFFFFDEAD));
        public static readonly PngColor Navy = MakeNamedColor(NameByArgb, nameof(Navy), unchecked((int)0xFF000080));
        public static readonly PngColor OldLace = MakeNamedColor(NameByArgb, nameof(OldLace), unchecked((int)0xFFFDF5E6));
        public static readonly PngColor Olive = MakeNamedColor(NameByArgb, nameof(Olive), unchecked((int)0xFF808000));
        public static readonly PngColor OliveDrab = MakeNamedColor(NameByArgb, nameof(OliveDrab), unchecked((int)0xFF6B8E23));
        public static readonly PngColor Orange = MakeNamedColor(NameByArgb, nameof(Orange), unchecked((int)0xFFFFA500));
        public static readonly PngColor OrangeRed = MakeNamedColor(NameByArgb, nameof(OrangeRed), unchecked((int)0xFFFF4500));
        public static readonly PngColor Orchid = MakeNamedColor(NameByArgb, nameof(Orchid), unchecked((int)0xFFDA70D6));
        public static readonly PngColor PaleGoldenrod = MakeNamedColor(NameByArgb, nameof(PaleGoldenrod), unchecked((int)0xFFEEE8AA));
        public static readonly PngColor PaleGreen = MakeNamedColor(NameByArgb, nameof(PaleGreen), unchecked((int)0xFF98FB98));
        public static readonly PngColor PaleTurquoise = MakeNamedColor(NameByArgb, nameof(PaleTurquoise), unchecked((int)0xFFAFEEEE));
        public static readonly PngColor PaleVioletRed = MakeNamedColor(NameByArgb, nameof(PaleVioletRed), unchecked((int)0xFFDB7093));
        public static readonly PngColor PapayaWhip = MakeNamedColor(NameByArgb, nameof(PapayaWhip), unchecked((int)0xFFFFEFD5));
        public static readonly PngColor PeachPuff = MakeNamedColor(NameByArgb, nameof(PeachPuff), unchecked((int)0xFFFFDAB9));
        public static readonly PngColor Peru = MakeNamedColor(NameByArgb, nameof(Peru), unchecked((int)0xFFCD853F));
        public static readonly PngColor Pink = MakeNamedColor(NameByArgb, nameof(Pink), unchecked((int)0xFFFFC0CB));
        public static readonly PngColor Plum = MakeNamedColor(NameByArgb, nameof(Plum), unchecked((int)0xFFDDA0DD));
        public static readonly PngColor PowderBlue = MakeNamedColor(NameByArgb, nameof(PowderBlue), unchecked((int)0xFFB0E0E6));
        public static readonly PngColor Purple = MakeNamedColor(NameByArgb, nameof(Purple), unchecked((int)0xFF800080));
        public static readonly PngColor Red = MakeNamedColor(NameByArgb, nameof(Red), unchecked((int)0xFFFF0000));
        public static readonly PngColor RosyBrown = MakeNamedColor(NameByArgb, nameof(RosyBrown), unchecked((int)0xFFBC8F8F));
        public static readonly PngColor RoyalBlue = MakeNamedColor(NameByArgb, nameof(RoyalBlue), unchecked((int)0xFF4169E1));
        public static readonly PngColor SaddleBrown = MakeNamedColor(NameByArgb, nameof(SaddleBrown), unchecked((int)0xFF8B4513));
        public static readonly PngColor Salmon = MakeNamedColor(NameByArgb, nameof(Salmon), unchecked((int)0xFFFA8072));
        public static readonly PngColor SandyBrown = MakeNamedColor(NameByArgb, nameof(SandyBrown), unchecked((int)0xFFF4A460));
        public static readonly PngColor SeaGreen = MakeNamedColor(NameByArgb, nameof(SeaGreen), unchecked((int)0xFF2E8B57));
        public static readonly PngColor SeaShell = MakeNamedColor(NameByArgb, nameof(SeaShell), unchecked((int)0xFFFFF5EE));
        public static readonly PngColor Sienna = MakeNamedColor(NameByArgb, nameof(Sienna), unchecked((int)0xFFA0522D));
        public static readonly PngColor Silver = MakeNamedColor(NameByArgb, nameof(Silver), unchecked((int)0xFFC0C0C0));
        public static readonly PngColor SkyBlue = MakeNamedColor(NameByArgb, nameof(SkyBlue), unchecked((int)0xFF87CEEB));
        public static readonly PngColor SlateBlue = MakeNamedColor(NameByArgb, nameof(SlateBlue), unchecked((int)0xFF6A5ACD));
        public static readonly PngColor SlateGray = MakeNamedColor(NameByArgb, nameof(SlateGray), unchecked((int)0xFF708090));
        public static readonly PngColor Snow = MakeNamedColor(NameByArgb, nameof(Snow), unchecked((int)0xFFFFFAFA));
        public static readonly PngColor SpringGreen = MakeNamedColor(NameByArgb, nameof(SpringGreen), unchecked((int)0xFF00FF7F));
        public static readonly PngColor SteelBlue = MakeNamedColor(NameByArgb, nameof(SteelBlue), unchecked((int)0xFF4682B4));
        public static readonly PngColor Tan = MakeNamedColor(NameByArgb, nameof(Tan), unchecked((int)0xFFD2B48C));
        public static readonly PngColor Teal = MakeNamedColor(NameByArgb, nameof(Teal), unchecked((int)0xFF008080));
        public static readonly PngColor Thistle = MakeNamedColor(NameByArgb, nameof(Thistle), unchecked((int)0xFFD8BFD8));
        public static readonly PngColor Tomato = MakeNamedColor(NameByArgb, nameof(Tomato), unchecked((int)0xFFFF6347));
        /// <summary>
        /// The only named color with alpha 0, so its literal needs no unchecked cast. With every
        /// channel zero it also equals default(PngColor), and Black differs from it only in alpha.
        /// </summary>
        public static readonly PngColor Transparent = MakeNamedColor(NameByArgb, nameof(Transparent), 0x00000000);
        public static readonly PngColor Turquoise = MakeNamedColor(NameByArgb, nameof(Turquoise), unchecked((int)0xFF40E0D0));
        public static readonly PngColor Violet = MakeNamedColor(NameByArgb, nameof(Violet), unchecked((int)0xFFEE82EE));
        public static readonly PngColor Wheat = MakeNamedColor(NameByArgb, nameof(Wheat), unchecked((int)0xFFF5DEB3));
        public static readonly PngColor White = MakeNamedColor(NameByArgb, nameof(White), unchecked((int)0xFFFFFFFF));
        public static readonly PngColor WhiteSmoke = MakeNamedColor(NameByArgb, nameof(WhiteSmoke), unchecked((int)0xFFF5F5F5));
        public static readonly PngColor Yellow = MakeNamedColor(NameByArgb, nameof(Yellow), unchecked((int)0xFFFFFF00));
        public static readonly PngColor YellowGreen = MakeNamedColor(NameByArgb, nameof(YellowGreen), unchecked((int)0xFF9ACD32));

        /// <summary>
        /// Creates a fully opaque color by forwarding alpha 255.
        /// </summary>
        internal PngColor(byte r, byte g, byte b)
            : this(0XFF, r, g, b)
        { }

        internal PngColor(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// Copies the R, G and B channels of color and replaces only its alpha. For example, new
        /// PngColor(128, Red) gives A=128, R=255, G=0, B=0, whose Name is null because no named
        /// color has that alpha.
        /// </summary>
        internal PngColor(byte a, PngColor color)
            : this(a, color.R, color.G, color.B)
        { }

        /// <summary>
        /// Scales each 0–1 intensity by 255, rounds it, passes it through MathUtils.Clamp with
        /// bounds 0 and 255, then casts it to byte; alpha is always 255. Math.Round with no mode
        /// rounds halves to even, so 0.5 gives 127.5, which becomes 128. Out-of-range input such as
        /// 1.2 gives 306 and -0.1 gives -26 before reaching the Clamp call.
        /// </summary>
        internal PngColor(double red, double green, double blue)
            : this(0XFF,
                   (byte)MathUtils.Clamp(Math.Round(red * 255), byte.MinValue, byte.MaxValue),
                   (byte)MathUtils.Clamp(Math.Round(green * 255), byte.MinValue, byte.MaxValue),
                   (byte)MathUtils.Clamp(Math.Round(blue * 255), byte.MinValue, byte.MaxValue))
        { }

        /// <summary>
        /// Unlike the RGB constructor, this one bounds the input to 0–1 before scaling, so the
        /// product is already within 0–255 when cast. Example: 0.25 gives 63.75, which rounds to
        /// 64, so R, G and B are all 64. An input of 2.0 is first cut to 1.0 and gives 255.
        /// </summary>
        internal PngColor(double gray)
        {
            byte grayValue = (byte)Math.Round(Math.Max(0.0, Math.Min(1.0, gray)) * byte.MaxValue);

            A = 0XFF;
            R = grayValue;
            G = grayValue;
            B = grayValue;
        }

        public byte A { get; }
        public byte B { get; }
        public byte G { get; }

        /// <summary>
        /// Looks up the packed ARGB of all four channels, so a name comes back only on an exact
        /// match, alpha included. A half-transparent White, or any color not in the table, returns
        /// null.
        /// </summary>
        public string Name
        {
            get
            {
                if (NameByArgb.TryGetValue(ToArgb(), out string name))
                {
                    return name;
                }

                return null;
            }
        }

        public byte R { get; }

        /// <summary>
        /// Reverse of the double constructor: each channel byte divided by 255 gives a value from 0
        /// to 1, which is then passed through MathUtils.Clamp with those same bounds; alpha is
        /// ignored. A round trip is not exact: 0.5 becomes byte 128, which reads back as about
        /// 0.50196.
        /// </summary>
        internal static void GetRGBFromColor(PngColor color, out double r, out double g, out double b)
        {
            r = MathUtils.Clamp((double)color.R / 255, 0.0, 1.0);
            g = MathUtils.Clamp((double)color.G / 255, 0.0, 1.0);
            b = MathUtils.Clamp((double)color.B / 255, 0.0, 1.0);
        }
        /// <summary>
        /// Packs this instance's channels through the private static overload; both Name and
        /// GetHashCode depend on it.
        /// </summary>
        internal int ToArgb() => ToArgb(A, R, G, B);

        #region Overrides and equality members.

        /// <summary>
        /// Compares all four channels, so colors with the same RGB but different alpha, such as
        /// Black and Transparent, are unequal.
        /// </summary>
        public bool Equals(PngColor other) => R == other.R && G == other.G && B == other.B && A == other.A;

        /// <summary>
        /// Null and boxed objects of any other type fail the type pattern and yield false.
        /// </summary>
        public override bool Equals(object obj) => obj is PngColor other && Equals(other);

        /// <summary>
        /// The packed value encodes the four bytes losslessly in 32 bits, so equal colors always
        /// share a hash and unequal colors never do.
        /// </summary>
        public override int GetHashCode() => ToArgb();

        /// <summary>
        /// Both operators delegate to Equals(PngColor), so they always agree with it.
        /// </summary>
        public static bool operator ==(PngColor c1, PngColor c2) => c1.Equals(c2);

        public static bool operator !=(PngColor c1, PngColor c2) => !c1.Equals(c2);

        /// <summary>
        /// Alpha is left out of the text, so Black and Transparent both print "R: 0, G: 0, B: 0".
        /// Use Equals or A to tell such colors apart.
        /// </summary>
        public override string ToString() => $"R: {R}, G: {G}, B: {B}"; 

        #endregion

        /// <summary>
        /// Called from the static field initializers. It rejects a null table or an empty name and
        /// records the name under argb only if that value has no name yet. It then returns the
        /// color decoded from argb, whether or not the name was recorded.
        /// </summary>
        private static PngColor MakeNamedColor(Dictionary<int, string> nameByArgb, string name, int argb)
        {
            if (nameByArgb is null)
            {
                throw new ArgumentNullException(nameof(nameByArgb));
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException(
                    "The PngColor name is expected to be non-empty.",
                    nameof(name));
            }

            // Checking ContainsKey before Add keeps duplicate values from throwing. Without it,
            // Dictionary.Add would raise ArgumentException for Cyan after Aqua and abort type
            // initialization.
            if (!nameByArgb.ContainsKey(argb))
            {
                nameByArgb.Add(argb, name);
            }

            return FromArgb(argb);
        }

        /// <summary>
        /// Each byte is widened to int before shifting, and the four parts occupy separate bits, so
        /// the OR joins them without loss. Any alpha of 128 or more sets the sign bit; for example,
        /// opaque White packs to 0xFFFFFFFF, which is -1.
        /// </summary>
        private static int ToArgb(byte a, byte r, byte g, byte b) => (a << 24) | (r << 16) | (g << 8) | b;
        /// <summary>
        /// Inverse of ToArgb. Right-shifting a negative int fills the high bits with sign bits, so
        /// each shifted value is masked with 0xFF to keep a single byte. For 0xFFF0F8FF (AliceBlue)
        /// this yields A=255, R=240, G=248, B=255.
        /// </summary>
        private static PngColor FromArgb(int argb)
        {
            byte a = (byte)((argb >> 24) & 0XFF);
            byte r = (byte)((argb >> 16) & 0XFF);
            byte g = (byte)((argb >> 8) & 0XFF);
            byte b = (byte)((argb >> 0) & 0XFF);

            return new PngColor(a, r, g, b);
        }
    }
}
