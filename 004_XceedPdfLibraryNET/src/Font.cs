/*
 * Reads a PDF font dictionary into a font object and maps between the character codes in content
 * bytes and Unicode text. GetNewFont picks the concrete subclass from the Subtype entry, and for
 * Type1 from whether a Widths entry exists; the base constructor then reads BaseFont, the
 * ToUnicode stream, the Encoding entry and the FontDescriptor through the object finder. Decoding
 * walks the bytes with GetCharacterFromBytes and resolves each code through TryGetUnicode, which
 * prefers the ToUnicode CMap, then the encoding, and otherwise treats the code itself as a char.
 * Equality and hashing use the same eight members: name, subtype, read-only flag, ascent, descent,
 * encoding, descriptor and CMap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  public abstract class Font : IEquatable<Font>
  {
    #region Constructors

    /// <summary>
    /// BaseFont must be present, but if it is not a name token Name stays null. Name is set before
    /// GetFontDescriptor runs because that call passes Name on. GetToUnicodeCMap is virtual, so an
    /// override runs here before the derived constructor body has set any of its own fields.
    /// </summary>
    internal Font(
      IObjectFinder objectFinder, 
      IDictionary<NameToken, IToken> fontDictionary, 
      IndirectObjectReference reference)
    {
      if (objectFinder == null)
        throw new ArgumentNullException(nameof(objectFinder));
      if (fontDictionary == null)
        throw new ArgumentNullException(nameof(fontDictionary));
      IToken baseFontToken;
      if (!fontDictionary.TryGetValue(
            NameToken.BaseFont, out baseFontToken))
        throw new InvalidDataException("BaseFont is not " +
          "available in the Font Dictionary.");

      var baseFontNameToken = baseFontToken as NameToken;
      if (baseFontNameToken != null)
        Name = baseFontNameToken.Data;

      ObjectReference = reference;

      ToUnicodeCMap = GetToUnicodeCMap(fontDictionary,
        objectFinder);
      Encoding = GetEncoding(fontDictionary, objectFinder);
      FontDescriptor = GetFontDescriptor(fontDictionary, objectFinder);
    }

    /// <summary>
    /// Leaves Name, Encoding, FontDescriptor and ToUnicodeCMap null, so until they are set ascent
    /// and descent read as 0 and TryGetUnicode maps each code straight to the char with that value.
    /// </summary>
    internal Font()
    {
    }

    #endregion

    #region Public Properties

    public string Name { get; internal set; }

    #endregion

    #region Internal Properties

    /// <summary>
    /// GetHashCode calls GetHashCode on this value with no null check, so implementations must
    /// return a non-null string.
    /// </summary>
    internal abstract string SubType { get; }

    /// <summary>
    /// Recomputed through the virtual GetAscent on every read, so it follows later changes to
    /// FontDescriptor.
    /// </summary>
    internal double Ascent => GetAscent();

    internal virtual bool CanWriteGeneratedToUnicodeCMap => false;

    internal double Descent => GetDescent();

    internal FontEncoding Encoding { get; set; }

    internal FontDescriptor FontDescriptor { get; set; }

    internal bool IsDirty { get; set; }

    internal bool IsReadOnly { get; set; }

    internal IndirectObjectReference ObjectReference { get; set; }

    internal ToUnicodeCMap ToUnicodeCMap { get; set; }

    internal virtual int ToUnicodeSourceCodeByteLength => 1;

    #endregion

    #region Public Methods

    public static bool operator == (Font font1, Font font2)
    {
      return Equals(font1, font2);
    }

    public static bool operator !=(Font font1, Font font2)
    {
      return !(font1 == font2);
    }

    /// <summary>
    /// Ascent and Descent are compared as exact doubles. Encoding, FontDescriptor and ToUnicodeCMap
    /// are compared with ==, so whether two fonts are equal depends on how those types define ==.
    /// </summary>
    public static bool Equals(Font font1, Font font2)
    {
      if (ReferenceEquals(font1, font2))
        return true;

      // The casts to object skip the overloaded == operator, which calls back into this method and
      // would otherwise recurse without end.
      if ((object)font1 == null || (object)font2 == null)
        return false;

      return font1.Name == font2.Name &&
             font1.SubType == font2.SubType &&
             font1.IsReadOnly == font2.IsReadOnly &&
             font1.Ascent == font2.Ascent &&
             font1.Descent == font2.Descent &&
             font1.Encoding == font2.Encoding &&
             font1.FontDescriptor == font2.FontDescriptor &&
             font1.ToUnicodeCMap == font2.ToUnicodeCMap;
    }

    public override bool Equals(object obj)
    {
      var font = obj as Font;

      // The cast to object avoids the overloaded == for the same reason as in the static Equals; a
      // non-Font or null argument gives false.
      return (object)font != null && Equals(this, font);
    }

    public override int GetHashCode()
    {
      // Hashes the same members that Equals compares, seeding with 17 and multiplying by 31 at
      // each step. Null members count as 0, and overflow wraps in the default unchecked context.
      return (((((((17 * 31 + (Name?.GetHashCode() ?? 0)) * 31 +
        SubType.GetHashCode()) * 31 +
        IsReadOnly.GetHashCode()) * 31 +
        Ascent.GetHashCode()) * 31 +
        Descent.GetHashCode()) * 31 +
        (Encoding?.GetHashCode() ?? 0)) * 31 +
        (FontDescriptor?.GetHashCode() ?? 0)) * 31 +
        (ToUnicodeCMap?.GetHashCode() ?? 0);
    }

    public bool Equals(Font other)
    {
      return Equals(this, other);
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Reads the bytes as a big-endian number: {0x01, 0x02} gives 0x0102, which is 258. An empty
    /// array gives 0, and with more than four bytes the earliest ones are shifted out of the int.
    /// </summary>
    internal static int ConvertBytesToInt(byte[] bytes)
    {
      var result = 0;

      foreach (var byteValue in bytes)
      {
        result = (result << 8) | byteValue;
      }

      return result;
    }

    /// <summary>
    /// A missing Subtype, or one that is not a name token, gives ArgumentException. Any subtype
    /// other than TrueType, Type0 or Type1 gives InvalidDataException. For example, a Type1
    /// dictionary without Widths becomes a Type1StandardFont.
    /// </summary>
    internal static Font GetNewFont(
      Dictionary<NameToken, IToken> fontDictionary, 
      IObjectFinder objectFinder,
      IndirectObjectReference reference = null)
    {
      if (fontDictionary == null)
        throw new ArgumentNullException(nameof(fontDictionary));
      if (objectFinder == null)
        throw new ArgumentNullException(nameof(objectFinder));

      IToken subTypeToken;
      NameToken subTypeNameToken;
      if (!fontDictionary.TryGetValue(NameToken.Subtype,
        out subTypeToken) || 
        ((subTypeNameToken = subTypeToken as NameToken) == null))
        throw new ArgumentException("FontDictionary must have a " +
          "SubTypeToken and it must be a NameToken.", 
          nameof(fontDictionary));

      Font result = null;

      switch (subTypeNameToken.Data)
      {
        case "TrueType":
          result = new TrueTypeSimpleFont(objectFinder, 
            fontDictionary, reference);
          break;
        case "Type0":
          result = new Type0Font(objectFinder, 
            fontDictionary, reference);
          break;
        case "Type1":
          IToken widthsToken;
          //If the font dict does not have a width, it is a 
          //StandardFont.
          if (fontDictionary.TryGetValue(NameToken.Widths,
            out widthsToken))
            result = new Type1Font(objectFinder, 
              fontDictionary, reference);
          else
            result = new Type1StandardFont(objectFinder, 
              fontDictionary, reference);
          break;
        default:
          throw new InvalidDataException("Unsupported Font type : " +
            subTypeNameToken.Data);
      }
      return result;
    }

    internal virtual ToUnicodeCMap GetToUnicodeCMap(
      IDictionary<NameToken, IToken> fontDictionary, 
      IObjectFinder objectFinder)
    {
      return GetToUnicodeCMapFromFont(fontDictionary, objectFinder);
    }

    /// <summary>
    /// The base treats every code as one byte: it returns bytes[index] and sets length to 1. The
    /// index must lie within the array, or the method throws.
    /// </summary>
    internal virtual int GetCharacterFromBytes(
      byte[] bytes, 
      int index, 
      out int length)
    {
      if (bytes == null)
        throw new ArgumentNullException(nameof(bytes));
      if (bytes.Length == 0)
        throw new ArgumentException(nameof(bytes));
      if (index < 0 || index >= bytes.Length)
        throw new ArgumentOutOfRangeException(nameof(index), index,
          $"index {index} in bytes array must be lower than {bytes.Length}");

      length = 1;

      return bytes[index];
    }

    internal virtual byte GetByteFromCharacter(char character)
    {
      return 0;
    }

    /// <summary>
    /// Builds one byte per UTF-16 char through GetByteFromCharacter, so a surrogate pair gives two
    /// bytes. Null or empty text gives an empty array.
    /// </summary>
    internal virtual byte[] GetBytesFromString(string text)
    {
      if (string.IsNullOrEmpty(text))
        return new byte[0];

      var result = new byte[text.Length];

      for (var i = 0; i < text.Length; ++i)
        result[i] = GetByteFromCharacter(text[i]);

      return result;
    }

    internal virtual byte[] GetBytesFromUnicodes(int[] unicodes)
    {
      return new byte[0];
    }

    /// <summary>
    /// bytes must not be null. The loop advances by the length each code reports, so
    /// GetCharacterFromBytes must return a length of at least 1. For example, with the base
    /// one-byte reading and no CMap or encoding, {0x41, 0x42} decodes as 65 and then 66, giving
    /// "AB".
    /// </summary>
    internal string GetStringFromBytes(byte[] bytes)
    {
      var result = new StringBuilder();

      var currentIndex = 0;
      while (currentIndex < bytes.Length)
      {
        int characterLength;
        var characterCode = 
          GetCharacterFromBytes(bytes, currentIndex, out characterLength);
        string unicodeString;
        //Using a characterCode to get the unicode string.
        if (!TryGetUnicode(characterCode, out unicodeString))
          //Should not happen.
          throw new InvalidDataException(
            "Can't get text from Character codes.");

        result.Append(unicodeString);

        currentIndex += characterLength;
      }
      return result.ToString();
    }

    /// <summary>
    /// The base assumes 1000 glyph units per em; subclasses can override this.
    /// </summary>
    internal virtual int GetUnitsPerEm()
    {
      return 1000;
    }

    /// <summary>
    /// The base writes nothing to the stream. It clears IsDirty and returns an empty list.
    /// </summary>
    internal virtual IList<ObjectToken> Write(Stream stream, 
      PdfDocument document, 
      IList<ObjectToken> existingObjectTokens, 
      SaveOptions saveOptions)
    {
      var result = new List<ObjectToken>();

      IsDirty = false;

      return result;
    }

    /// <summary>
    /// Gives 0 when no descriptor was read, for example when the dictionary has no FontDescriptor
    /// entry or gives it inline.
    /// </summary>
    internal virtual double GetAscent()
    {
      if (FontDescriptor != null)
        return FontDescriptor.Ascent;

      return 0;
    }

    internal virtual double GetDescent()
    {
      if (FontDescriptor != null)
        return FontDescriptor.Descent;

      return 0;
    }

    /// <summary>
    /// When a ToUnicode CMap exists, its answer is final: a failed lookup returns false and the
    /// encoding is not consulted. With neither a CMap nor an encoding the code becomes a single
    /// char, so 65 gives "A".
    /// </summary>
    internal virtual bool TryGetUnicode(int srcCode, out string unicodeString)
    {
      if (ToUnicodeCMap != null)
        return ToUnicodeCMap.TryGetUnicode(srcCode,
          out unicodeString);

      if (Encoding == null)
      {
        unicodeString = ((char)srcCode).ToString();
        return true;
      }

      return Encoding.TryGetUnicode(srcCode, out unicodeString);
    }

    /// <summary>
    /// This is the reverse lookup, with the same order as above. Without a CMap or an encoding the
    /// text must be exactly one char. A longer string throws InvalidDataException, and char.Parse
    /// throws on empty or null text.
    /// </summary>
    internal virtual bool TryGetUnicode(string unicodeString,
      out int srcCode)
    {
      if (ToUnicodeCMap != null)
        return ToUnicodeCMap.TryGetUnicodeString(unicodeString,
          out srcCode);

      if (Encoding == null)
      {
        if (unicodeString.Length > 1)
          throw new InvalidDataException(
            "unicodeString Length should have a Length of 1.");

        srcCode = char.Parse(unicodeString);
        return true;
      }

      return Encoding.TryGetUnicode(unicodeString, out srcCode);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Gives the width of one character code; each concrete font type supplies it.
    /// </summary>
    internal abstract double GetCharacterWidth(int characterCode);

    /// <summary>
    /// A descriptor is read only when the entry is an indirect reference. A missing entry, or one
    /// given inline, gives null. The referenced object must be a dictionary, or the method throws.
    /// Name must already be set because it is passed to the descriptor.
    /// </summary>
    internal FontDescriptor GetFontDescriptor(
      IDictionary<NameToken, IToken> fontDictionary, 
      IObjectFinder objectFinder)
    {
      if (fontDictionary == null)
        throw new ArgumentNullException(nameof(fontDictionary));
      if (objectFinder == null)
        throw new ArgumentNullException(nameof(objectFinder));

      IToken fontDescriptorToken;
      if (fontDictionary.TryGetValue(NameToken.FontDescriptor,
        out fontDescriptorToken))
      {
        var indirectObjectReference =
          fontDescriptorToken as IndirectObjectReferenceToken;

        if (indirectObjectReference != null)
        {
          var fontDescriptorDictionaryToken =
            objectFinder.GetIndirectObject(
              indirectObjectReference.Data).Data as DictionaryToken;

          if (fontDescriptorDictionaryToken == null)
            throw new InvalidDataException("FontDescriptor font " +
                                           "object data must be a DictionaryToken.");

          return new FontDescriptor(
            indirectObjectReference.Data,
            fontDescriptorDictionaryToken.Data, objectFinder, Name);
        }
      }
      return null;
    }

    /// <summary>
    /// A CMap is built only from an indirect reference to a stream. The stream's bytes are decoded
    /// before parsing. A missing entry, or one given inline, gives null, and a reference to a
    /// non-stream object throws.
    /// </summary>
    private static ToUnicodeCMap GetToUnicodeCMapFromFont(
      IDictionary<NameToken, IToken> fontDictionary, 
      IObjectFinder objectFinder)
    {
      if (fontDictionary == null)
        throw new ArgumentNullException(nameof(fontDictionary));
      if (objectFinder == null)
        throw new ArgumentNullException(nameof(objectFinder));

      IToken toUnicode;
      if (fontDictionary.TryGetValue(NameToken.ToUnicode, out toUnicode))
      {
        var indirectObjectReference = 
          toUnicode as IndirectObjectReferenceToken;

        if (indirectObjectReference != null)
        {
          var streamToken = objectFinder.GetIndirectObject(
              indirectObjectReference.Data).Data as StreamToken;

          if (streamToken == null)
            throw new InvalidDataException("ToUnicode font object data " +
                                           "must be a StreamObject.");
          var cMapBytes = streamToken.Decode();

          return new ToUnicodeCMap(
            indirectObjectReference.Data, cMapBytes);
        }
      }
      return null;
    }

    /// <summary>
    /// There are three accepted forms: a name used directly, or an encoding dictionary given inline
    /// or by reference. In both dictionary forms BaseEncoding defaults to StandardEncoding.
    /// GetEncodingDifferences never returns null, so any encoding dictionary produces a
    /// DifferencesEncoding, even one with no Differences entry. Only the reference form keeps an
    /// object reference.
    /// </summary>
    private FontEncoding GetEncoding(
      IDictionary<NameToken, IToken> fontDictionary, 
      IObjectFinder objectFinder)
    {
      if (fontDictionary == null)
        throw new ArgumentNullException(nameof(fontDictionary));
      if (objectFinder == null)
        throw new ArgumentNullException(nameof(objectFinder));

      //An "empty" string will be used to find a default encoding
      //later on. 
      var encodingType = string.Empty;
      Dictionary<ushort, string> encodingDifferences = null;
      IndirectObjectReference fontEncodingObjectReference = null;

      {
        // Encoding is content dependent.
        IToken encodingToken;
        if (fontDictionary.TryGetValue(NameToken.Encoding, out encodingToken))
        {
          // Encoding encodingToken may be a NameToken, an IndirectObjectReferenceToken,
          // a DictionaryToken or missing.

          // Path 1 - The encodingToken is a NameToken.
          var encodingNameToken = encodingToken as NameToken;
          if (encodingNameToken != null)
          {
            encodingType = encodingNameToken.Data;
          }
          else
          {
            // Path 2 - The encodingToken is an IndirectObjectReferenceToken. 
            //this means that the encoding is an object.  This can either be
            // EncodingToken (Containing the encoding name), or a, Dictionary 
            // containing a BaseEncoding and a Differences arrays.
            var indirectObjectReference = 
              encodingToken as IndirectObjectReferenceToken;

            if (indirectObjectReference != null)
            {
              var encodingDictionaryToken = objectFinder
                .GetIndirectObject(indirectObjectReference.Data)?
                .Data as DictionaryToken;

              if (encodingDictionaryToken == null)
                throw new InvalidDataException(
                  "Missing or invalid font encoding dictionary: " +
                  $"{indirectObjectReference.Data}.");

              encodingType = GetEncodingType(encodingDictionaryToken.Data);

              encodingDifferences =
                GetEncodingDifferences(encodingDictionaryToken.Data);

              fontEncodingObjectReference = indirectObjectReference.Data;
            }
            else
            {
              // Path 3 - The encodingToken is a DictionaryToken.
              var encodingDictionaryToken = encodingToken as DictionaryToken;

              if (encodingDictionaryToken != null)
              {
                encodingType = GetEncodingType(encodingDictionaryToken.Data);
                encodingDifferences =
                  GetEncodingDifferences(encodingDictionaryToken.Data);
              }
            }
          }
        }
      }

      // A null encoding makes TryGetUnicode fall back to treating codes as chars.
      if (string.IsNullOrEmpty(encodingType))
      {
        // No Encoding has been specified and no standard 
        // encoding (such as Latin) is automatically applied.

        // From pdfmark, 1.4 spec : 
        /*
          "...it is recommended that encodings 
          always be specified explicitly in the font 
          dictionary rather than by using the default.."
        */
        return null;
      }

      FontEncoding fontEncoding;
      switch (encodingType)
      {
        case "WinAnsiEncoding":
          fontEncoding = WinAnsiEncoding.Instance;
          break;
        case "Identity-H":
          fontEncoding = IdentityH.Instance;
          break;
        case "StandardEncoding":
          fontEncoding = StandardEncoding.Instance;
          break;
        case "MacRomanEncoding":
          fontEncoding = MacRomanEncoding.Instance;
          break;
        case "ZapfDingbatsEncoding":
          fontEncoding = ZapfDingbatsEncoding.Instance;
          break;
        // Any other name, including one taken from BaseEncoding, throws NotSupportedException
        // instead of falling back.
        default:
          throw new NotSupportedException("Font Encoding " +
                                          encodingType + " is not supported.");
      }

      // The FontEncoding may need to hold some information
      // from the encodingDictionary.
      // Differences is the only one used for now. 
      if (encodingDifferences != null)
      {
        // fontEncodingObjectReference is null when the encoding dictionary was given inline.
        return new DifferencesEncoding(fontEncodingObjectReference,
          fontEncoding, encodingDifferences);
      }
      return fontEncoding;
    }

    /// <summary>
    /// A null dictionary, a missing BaseEncoding or one that is not a name all give
    /// "StandardEncoding".
    /// </summary>
    private static string GetEncodingType(
      Dictionary<NameToken, IToken> dict)
    {
      // Optional in Encoding Dictionary.
      // StandardEncoding is the default value.
      IToken baseEncodingToken;
      if (dict != null && dict.TryGetValue(
        NameToken.BaseEncoding, out baseEncodingToken))
      {
        var baseEncodingNameToken = baseEncodingToken as NameToken;
        if (baseEncodingNameToken != null)
        {
          return baseEncodingNameToken.Data;
        }
      }
      return "StandardEncoding";
    }

    /// <summary>
    /// Each number sets the current code, and each name after it takes that code, which then
    /// increases by 1. For example, [32 /space /exclam 65 /A] gives 32 to space, 33 to exclam and
    /// 65 to A. Names before any number start at 0. The result is empty when the dictionary is null
    /// or has no Differences entry.
    /// </summary>
    private static Dictionary<ushort, string> GetEncodingDifferences(
      Dictionary<NameToken, IToken> dict)
    {
      var encodingDifferences = new Dictionary<ushort, string>();
      if (dict == null)
        return encodingDifferences;

      IToken encodingDifferenceToken;
      if (dict.TryGetValue(NameToken.Differences,
        out encodingDifferenceToken))
      {
        var encodingDifferenceArray = 
          encodingDifferenceToken as ArrayToken;

        if (encodingDifferenceArray == null)
          throw new InvalidDataException(
            "Font Encoding Differences must be an Array Token.");

        ushort code = 0;
        foreach (var differenceToken in encodingDifferenceArray.Data)
        {
          var numberToken = differenceToken as NumberToken;

          if (numberToken != null)
          {
            code = (ushort)numberToken.Data;
          }
          else
          {
            var nameToken = differenceToken as NameToken;

            if (nameToken != null)
            {
              // If the same code is listed twice, the later name replaces the earlier one.
              encodingDifferences[code++] = nameToken.Data;
            }
            else
            {
              throw new InvalidDataException(
                "Difference tokens for Encoding " +
                "must be NumberTokens or NameTokens.");
            }
          }
        }
      }
      return encodingDifferences;
    }
    #endregion
  }
}
