/*
 * Wraps a PDF image XObject's dictionary, which maps name tokens to tokens, and reads and writes
 * its standard entries through ObjectDictionaryHelper. A value comes from TryCreate or
 * Create(entries), which accept a dictionary only when its Subtype is Image and any Type present
 * is XObject, or from Create(), which builds a new dictionary holding those two entries. Every
 * property getter and Set method goes through Values, so on the Null instance they throw
 * InvalidOperationException. The struct holds only a reference to the dictionary, so all copies of
 * it write into that one dictionary, including the copies that the Set methods return for
 * chaining. Equality compares that reference.
 */
namespace Xceed.PdfLibrary.NET
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Represents the raw Image XObject (ISO 32000-1:2008 §8.9.5.1) dictionary entries.
  /// </summary>
  internal readonly struct ImageObjectDictionary : IDictionaryObject, IEquatable<ImageObjectDictionary>
  {
    /// <summary>
    /// The value of an <see cref="ImageObjectDictionary"/> with a null <see cref="Entries"/> instance.
    /// </summary>
    internal static readonly ImageObjectDictionary Null;

    /// <summary>
    /// Creates an <see cref="ImageObjectDictionary"/> instance with the given content dictionary entries.
    /// </summary>
    /// <param name="entries">The dictionary expressing an image object.</param>
    private ImageObjectDictionary( Dictionary<NameToken, IToken> entries )
    {
      // The dictionary is kept by reference and is not checked here. Create() reaches this
      // constructor after building the two identifying entries itself, and TryCreate reaches it
      // after checking them.
      this.Entries = entries;
    }

    /// <summary>
    /// Gets the targeted dictionary.
    /// </summary>
    public Dictionary<NameToken, IToken> Entries { get; }

    /// <summary>
    /// Gets a value indicating whether the <see cref="Entries"/> dictionary is not set.
    /// </summary>
    internal bool IsNull => this.Entries == null;

    // ISO 32000-1:2008 §8.9.5.2 Required Entries in an Image Dictionary

    /// <summary>
    /// Gets or sets the number of bits used to represent each colour component.
    /// Only a single value may be specified; the number of bits is the same for all colour components.
    /// Valid values are 1, 2, 4, 8, and (PDF 1.5) 16.
    /// </summary>
    internal int? BitsPerComponent
    {
      // Reading through Values means this getter throws InvalidOperationException on the Null
      // instance instead of returning an empty value.
      get => ObjectDictionaryHelper.GetInt32OrDefault( this.Values, NameToken.BitsPerComponent );
      // The setter forwards to SetBitsPerComponent and discards the struct copy it returns, which
      // costs nothing because the write has already gone into the shared dictionary.
      set => this.SetBitsPerComponent( value );
    }

    /// <summary>
    /// Gets or sets the color space in which image samples are specified.
    /// It can be any type of color space except <b>Pattern</b>.
    /// </summary>
    internal IList<string> ColorSpace
    {
      // The helper presents the entry as a list of strings. RawColorSpace below returns the same
      // entry as its unconverted token.
      get => ObjectDictionaryHelper.GetNameOrArrayOrDefault( this.Values, NameToken.ColorSpace );
      // This binds to the IList<string> overload of SetColorSpace. A single name can also be
      // written with the string overload.
      set => this.SetColorSpace( value );
    }

    /// <summary>
    /// Gets or sets an array of numbers describing how to map image sample values into the range of values
    /// appropriate for the image's color space.
    /// If ImageMask is true, the array must be either <c>[0 1]</c> or <c>[1 0]</c>; otherwise,
    /// the array length must be twice the number of colour components required by ColorSpace.
    /// If ColorSpace is a Separation space, the Decode array may have length 2;
    /// regardless of the number of components specified by Colors/Components and N.
    /// Default: determined by ColorSpace or ImageMask.
    /// </summary>
    internal IList<double> Decode
    {
      // Nothing here checks the list's length against ColorSpace or ImageMask. For example, a
      // three-component colour space would expect six values and a mask would expect two.
      get => ObjectDictionaryHelper.GetDoubleArrayOrDefault( this.Values, NameToken.Decode );
      set => this.SetDecode( value );
    }

    /// <summary>
    /// Gets or sets the name of a filter that shall be applied in processing the stream data that follows
    /// the stream dictionary, or an array of names of such filters.
    /// These filters shall be applied in the order presented. Default value: no filtering is applied.
    /// </summary>
    internal IList<string> Filter
    {
      get => ObjectDictionaryHelper.GetNameOrArrayOrDefault( this.Values, NameToken.Filter );
      // Like ColorSpace, a single filter name can also be written directly with the
      // SetFilter(string) overload.
      set => this.SetFilter( value );
    }

    /// <summary>
    /// Gets or sets the height, in samples, of the image.
    /// </summary>
    internal int? Height
    {
      // Height and Width are stored under image-specific name tokens.
      get => ObjectDictionaryHelper.GetInt32OrDefault( this.Values, NameToken.Image_Height );
      set => this.SetHeight( value );
    }

    /// <summary>
    /// Gets or sets a value indicating whether the image can only be used to paint the current color;
    /// when <b>true</b>, for stencil masking <see cref="BitsPerComponent"/>
    /// and <see cref="ColorSpace"/> must not be specified. Default value: <b>false</b>, i.e.,
    /// the image is not an image mask.
    /// </summary>
    internal bool ImageMask
    {
      // Whenever the helper returns null, the comparison with true yields false. An image with no
      // readable ImageMask entry therefore reports false, which is the entry's default.
      get => ObjectDictionaryHelper.GetBooleanOrNull( this.Values, NameToken.ImageMask ) == true;
      // The property is a plain bool, so this setter always writes an explicit true or false. Only
      // a direct call to SetImageMask can pass null.
      set => this.SetImageMask( value );
    }

    /// <summary>
    /// Gets or sets the expected size in bytes of the stream data
    /// that follows the (stream) content dictionary's metadata and delimiter.
    /// </summary>
    internal int? Length
    {
      // Length is read and written like the other integer entries. Nothing in this type ties it to
      // the actual size of the stream data.
      get => ObjectDictionaryHelper.GetInt32OrDefault( this.Values, NameToken.Length );
      set => this.SetLength( value );
    }

    /// <summary>
    /// Gets the color space token or default.
    /// </summary>
    internal IToken RawColorSpace => ObjectDictionaryHelper.GetTokenOrDefault( this.Values, NameToken.ColorSpace );

    // ISO 32000-1:2008 §8.9.5.3 Additional Entries for Image Dictionaries in PDF 1.3

    /// <summary>
    /// Gets or sets a stream containing the alpha values associated with the source image's samples.
    /// This shall be a subsidiary image XObject with the same <see cref="Width"/>
    /// and <see cref="Height"/> as the source image; its dictionary's ColorSpace entry
    /// shall be specified by <b>DeviceGray</b>.
    /// The <see cref="BitsPerComponent"/> of the image mask determines the number of different
    /// shape or opacity values. If the image mask's BitsPerComponent is 1, the image mask data
    /// and the source image's sample data shall match exactly at the edges of each object's shape;
    /// otherwise, the image shall be smoothed by up-sampling the image mask.
    /// When null, all areas marked in the source image are valid, i.e., fully opaque.
    /// </summary>
    internal IndirectObjectReference SMask
    {
      // This returns only the indirect reference to the soft-mask image, not that image's
      // dictionary or its samples.
      get => ObjectDictionaryHelper.GetIndirectObjectReferenceOrDefault( this.Values, NameToken.Image_SMask );
      set => this.SetSMask( value );
    }

    /// <summary>
    /// Gets or sets the width, in samples, of the image.
    /// </summary>
    internal int? Width
    {
      // Width counts samples, not bytes. For example, a width of 100 with three 8-bit components
      // gives 300 bytes per unfiltered row.
      get => ObjectDictionaryHelper.GetInt32OrDefault( this.Values, NameToken.Image_Width );
      set => this.SetWidth( value );
    }

    /// <summary>
    /// Gets the <see cref="Entries"/> value.
    /// </summary>
    /// <exception cref="InvalidOperationException">Thrown when <see cref="Entries"/> is null.</exception>
    private Dictionary<NameToken, IToken> Values => this.Entries
      ?? throw new InvalidOperationException( $"The {nameof( ImageObjectDictionary )} targets null entries." );

    /// <summary>
    /// Indicates whether two dictionaries instances are equal.
    /// </summary>
    /// <param name="obj1">The first value to compare.</param>
    /// <param name="obj2">The second value to compare.</param>
    /// <returns><b>true</b> if <i>obj1</i> and <i>obj2</i> are equal; otherwise, <b>false</b>.</returns>
    public static bool operator ==( ImageObjectDictionary obj1, ImageObjectDictionary obj2 ) => Equals( obj1, obj2 );

    /// <summary>
    /// Indicates whether two dictionaries instances are not equal.
    /// </summary>
    /// <param name="obj1">The first value to compare.</param>
    /// <param name="obj2">The second value to compare.</param>
    /// <returns><b>true</b> if <i>obj1</i> and <i>obj2</i> are  not equal; otherwise, <b>false</b>.</returns>
    public static bool operator !=( ImageObjectDictionary obj1, ImageObjectDictionary obj2 ) => !Equals( obj1, obj2 );

    /// <summary>
    /// Determines whether the specified <see cref="ImageObjectDictionary"/> instances are considered equal.
    /// </summary>
    /// <param name="obj1">The first <see cref="ImageObjectDictionary"/> to compare.</param>
    /// <param name="obj2">The second <see cref="ImageObjectDictionary"/> to compare.</param>
    /// <returns><b>true</b> if the objects are considered equal; otherwise, <b>false</b>.
    /// If both <see cref="ImageObjectDictionary"/> have null <see cref="Entries"/>,
    /// the method returns <b>true</b>.
    /// </returns>
    public static bool Equals( ImageObjectDictionary obj1, ImageObjectDictionary obj2 )
      => obj1.Entries == obj2.Entries;

    /// <summary>
    /// Determines whether the specified <see cref="ImageObjectDictionary"/> is equal to the current
    /// <see cref="ImageObjectDictionary"/>.
    /// </summary>
    /// <param name="other">
    /// The second <see cref="ImageObjectDictionary"/> to compare with the current <see cref="ImageObjectDictionary"/>.
    /// </param>
    /// <returns><b>true</b> if the specified <see cref="ImageObjectDictionary"/>
    /// is equal to the current <see cref="ImageObjectDictionary"/>; otherwise, <b>false</b>.
    /// If both <see cref="ImageObjectDictionary"/> have null <see cref="Entries"/>,
    /// the method returns <b>true</b>.
    /// </returns>
    public bool Equals( ImageObjectDictionary other ) => Equals( this, other );

    /// <summary>
    /// Determines whether the specified object is equal to the current
    /// <see cref="ImageObjectDictionary"/>.
    /// </summary>
    /// <param name="obj">The object to compare with the current
    /// <see cref="ImageObjectDictionary"/>.</param>
    /// <returns><b>true</b> if the specified object is equal to the current
    /// <see cref="ImageObjectDictionary"/>; otherwise, <b>false</b>. If both
    /// instances have null <see cref="Entries"/>, the method returns <b>true</b>.
    /// </returns>
    public override bool Equals( object obj ) => obj is ImageObjectDictionary _obj && Equals( this, _obj );

    /// <summary>Serves as the default hash function.</summary>
    /// <returns>The hash code for the current object.</returns>
    public override int GetHashCode() => this.Entries?.GetHashCode() ?? 0;

    /// <summary>
    /// Determines if the given entries dictionary is an image object dictionary.
    /// </summary>
    /// <param name="entries">The source dictionary to compare.</param>
    /// <returns><b>true</b> if an image object dictionary could be created; otherwise, <b>false</b>.</returns>
    internal static bool IsImageObjectDictionary( Dictionary<NameToken, IToken> entries ) => ImageObjectDictionary.TryCreate( entries, out var _ );

    /// <summary>
    /// Creates an image object dictionary.
    /// </summary>
    /// <returns>An image object dictionary.</returns>
    internal static ImageObjectDictionary Create()
      => new ImageObjectDictionary(
        new Dictionary<NameToken, IToken>()
        {
            { NameToken.Type, NameToken.XObject },
            { NameToken.Subtype, NameToken.Image }
        } );

    /// <summary>
    /// Creates an image object dictionary.
    /// </summary>
    /// <param name="entries">The entries to represent an image object dictionary.</param>
    /// <returns>An image object dictionary.</returns>
    internal static ImageObjectDictionary Create( Dictionary<NameToken, IToken> entries )
    {
      // Validation is left to TryCreate. A null dictionary therefore throws ArgumentNullException
      // from there, while a dictionary that is not an image throws ArgumentException here.
      if( !ImageObjectDictionary.TryCreate( entries, out var value ) )
      {
        throw new ArgumentException(
          message: "The object is not an image object.", paramName: nameof( entries ) );
      }

      return value;
    }

    /// <summary>
    /// Attempts to create an image object dictionary from the given entries.
    /// </summary>
    /// <param name="entries">
    /// The entries to represent an image object dictionary.
    /// When this method returns true, the entries are attributed to <paramref name="value"/>.
    /// </param>
    /// <param name="value">A value that is <b>true</b> only if the <paramref name="entries"/>
    /// denote an actual image object dictionary.</param>
    /// <returns><b>true</b> if an image object dictionary could be created; otherwise false.</returns>
    internal static bool TryCreate( Dictionary<NameToken, IToken> entries, out ImageObjectDictionary value )
    {
      // Null is rejected with an exception rather than a false result, so IsImageObjectDictionary
      // also throws on null.
      if( entries == null )
      {
        throw new ArgumentNullException( nameof( entries ) );
      }

      // This is assigned before the checks so that every false return hands back the Null value,
      // whose Entries is null.
      value = default;

      // ISO 32000-1:2008 §8.9.5.2 Required Entries in an Image Dictionary
      // "Type — Required in PDF 1.0; optional otherwise.
      // If present, shall be XObject for an image XObject."

      if( ObjectDictionaryHelper.TryGetName( entries, NameToken.Type, out var objectType )
        && !String.Equals( objectType, NameToken.XObject.Data ) )
      {
        // Type is optional: a dictionary in which TryGetName finds no Type name passes. A Type
        // naming anything other than XObject is refused, using the ordinal, case-sensitive
        // String.Equals.
        return false;
      }

      // "Subtype — Required.
      // Shall be Image for an image XObject."
      // Treat as required.

      if( !ObjectDictionaryHelper.TryGetName( entries, NameToken.Subtype, out var subtype )
        || !String.Equals( subtype, NameToken.Image.Data ) )
      {
        // Subtype is treated as required and must equal Image. For example, a dictionary with Type
        // XObject and Subtype Form fails here.
        return false;
      }

      // The wrapper adopts the given dictionary itself rather than a copy, so the caller's later
      // changes to it show through the properties.
      value = new ImageObjectDictionary( entries );

      return true;
    }

    /// <summary>
    /// Each Set method writes through Values, so it throws on the Null instance, and then returns
    /// this. Because the struct is readonly, the returned value is a copy that points to the same
    /// dictionary, so chained calls such as Create().SetWidth(10).SetHeight(20) all write into one
    /// dictionary.
    /// </summary>
    internal ImageObjectDictionary SetBitsPerComponent( int? value )
    {
      // How a null value affects the entry is decided by ObjectDictionaryHelper.SetInt32, not
      // here.
      ObjectDictionaryHelper.SetInt32( this.Values, NameToken.BitsPerComponent, value );

      return this;
    }

    /// <summary>
    /// This writes one colour-space name, while the list overload below is the one the ColorSpace
    /// property uses.
    /// </summary>
    internal ImageObjectDictionary SetColorSpace( string value )
    {
      ObjectDictionaryHelper.SetNameOrArray( this.Values, NameToken.ColorSpace, value );

      return this;
    }

    /// <summary>
    /// A list with several names goes to the same helper and the same entry as the single-name
    /// overload.
    /// </summary>
    internal ImageObjectDictionary SetColorSpace( IList<string> values )
    {
      ObjectDictionaryHelper.SetNameOrArray( this.Values, NameToken.ColorSpace, values );

      return this;
    }

    /// <summary>
    /// The list is handed to the helper as given.
    /// </summary>
    internal ImageObjectDictionary SetDecode( IList<double> values )
    {
      ObjectDictionaryHelper.SetDoubleArray( this.Values, NameToken.Decode, values );

      return this;
    }

    /// <summary>
    /// The string and list overloads of SetFilter write the same Filter entry through the same
    /// helper.
    /// </summary>
    internal ImageObjectDictionary SetFilter( string value )
    {
      ObjectDictionaryHelper.SetNameOrArray( this.Values, NameToken.Filter, value );

      return this;
    }

    /// <summary>
    /// The list keeps the caller's order, and that order is the filter order that Filter reads
    /// back.
    /// </summary>
    internal ImageObjectDictionary SetFilter( IList<string> values )
    {
      ObjectDictionaryHelper.SetNameOrArray( this.Values, NameToken.Filter, values );

      return this;
    }

    /// <summary>
    /// This takes a nullable, unlike the ImageMask property, so a null is passed to the helper
    /// unchanged.
    /// </summary>
    internal ImageObjectDictionary SetImageMask( bool? value )
    {
      ObjectDictionaryHelper.SetBoolean( this.Values, NameToken.ImageMask, value );

      return this;
    }

    /// <summary>
    /// The value is stored under the image-specific height token, the same one the Height getter
    /// reads.
    /// </summary>
    internal ImageObjectDictionary SetHeight( int? value )
    {
      ObjectDictionaryHelper.SetInt32( this.Values, NameToken.Image_Height, value );

      return this;
    }

    /// <summary>
    /// This writes only the declared Length entry. The stream data itself is not touched.
    /// </summary>
    internal ImageObjectDictionary SetLength( int? value )
    {
      ObjectDictionaryHelper.SetInt32( this.Values, NameToken.Length, value );

      return this;
    }

    /// <summary>
    /// The referenced mask's Width and Height are not compared here with this image's size.
    /// </summary>
    internal ImageObjectDictionary SetSMask( IndirectObjectReference value )
    {
      ObjectDictionaryHelper.SetIndirectObjectReference( this.Values, NameToken.Image_SMask, value );

      return this;
    }

    /// <summary>
    /// The value is stored under the image-specific width token, the same one the Width getter
    /// reads.
    /// </summary>
    internal ImageObjectDictionary SetWidth( int? value )
    {
      ObjectDictionaryHelper.SetInt32( this.Values, NameToken.Image_Width, value );

      return this;
    }
  }
}
