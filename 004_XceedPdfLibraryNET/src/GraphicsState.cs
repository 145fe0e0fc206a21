/*
 * Holds drawing settings as an immutable map from property names to values, and every setter
 * returns a state instead of changing the current one. A setter returns the same instance when the
 * new value equals the current one; otherwise it returns a new state built on a copy-on-write
 * dictionary that keeps the link to the state saved before it. Save makes a new state with the
 * same values whose link points back to the saving state, and Restore follows that link, which
 * discards every change made since the matching Save. Default seeds a value for each property
 * name, so states derived from it can always read every property. Getters read and cast the stored
 * value, except the text rendering matrix, which is computed from several stored values.
 */
namespace Xceed.PdfLibrary.NET
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;

  internal sealed class GraphicsState : IGraphicsState
  {
    /// <summary>
    /// Creates a state with no saved predecessor; Default is built this way.
    /// </summary>
    private GraphicsState(ImmutableDictionary<PropertyName, object> propertyValues)
      : this(propertyValues, null)
    { }

    /// <summary>
    /// A null previous marks a state that was not produced by Save, so Restore on that state
    /// returns the state itself.
    /// </summary>
    private GraphicsState(ImmutableDictionary<PropertyName, object> propertyValues, GraphicsState previous)
    {
      if(propertyValues == null)
        throw new ArgumentNullException("propertyValues");

      this.PropertyValues = propertyValues;
      this.Previous = previous;
    }

    /// <summary>
    /// Immutable map holding the value of each property; SetValue derives new maps from it with
    /// SetItem and never changes it in place.
    /// </summary>
    private ImmutableDictionary<PropertyName, object> PropertyValues { get; }

    /// <summary>
    /// The state that was current when Save was called; every setter carries it over unchanged so
    /// that Restore can return to it.
    /// </summary>
    private GraphicsState Previous { get; }

    /// <summary>
    /// Each getter reads its property from the map through GetValue and casts the value to the
    /// declared type.
    /// </summary>
    public Matrix CurrentTransformationMatrix
    {
      get { return this.GetValue<Matrix>(PropertyName.CurrentTransformationMatrix); }
    }

    public ClippingPath CurrentClippingPath
    {
      get { return this.GetValue<ClippingPath>(PropertyName.CurrentClippingPath); }
    }

    public double FillAlpha
    {
      get { return this.GetValue<double>(PropertyName.FillAlpha); }
    }

    public ReadOnlyCollection<IToken> FillColorTokens
    {
      get { return this.GetValue<ReadOnlyCollection<IToken>>(PropertyName.FillColorTokens); }
    }

    public ColorSpace FillColorSpace
    {
      get { return this.GetValue<ColorSpace>(PropertyName.FillColorSpace); }
    }

    public double Flatness
    {
      get { return this.GetValue<double>(PropertyName.Flatness); }
    }

    public LineCapStyle LineCap
    {
      get { return this.GetValue<LineCapStyle>(PropertyName.LineCap); }
    }

    public DashPattern LineDashPattern
    {
      get { return this.GetValue<DashPattern>(PropertyName.LineDashPattern); }
    }

    public LineJoinStyle LineJoin
    {
      get { return this.GetValue<LineJoinStyle>(PropertyName.LineJoin); }
    }

    public double LineWidth
    {
      get { return this.GetValue<double>(PropertyName.LineWidth); }
    }

    public double MiterLimit
    {
      get { return this.GetValue<double>(PropertyName.MiterLimit); }
    }

    public RenderingIntent RenderingIntent
    {
      get { return this.GetValue<RenderingIntent>(PropertyName.RenderingIntent); }
    }

    public bool StrokeAdjustment
    {
      get { return this.GetValue<bool>(PropertyName.StrokeAdjustment); }
    }

    public double StrokeAlpha
    {
      get { return this.GetValue<double>(PropertyName.StrokeAlpha); }
    }

    public ReadOnlyCollection<IToken> StrokeColorTokens
    {
      get { return this.GetValue<ReadOnlyCollection<IToken>>(PropertyName.StrokeColorTokens); }
    }

    public ColorSpace StrokeColorSpace
    {
      get { return this.GetValue<ColorSpace>(PropertyName.StrokeColorSpace); }
    }

    public double TextCharacterSpacing
    {
      get { return this.GetValue<double>(PropertyName.TextCharacterSpacing); }
    }

    public string TextFontObjectName
    {
      get { return this.GetValue<string>(PropertyName.TextFontObjectName); }
    }

    /// <summary>
    /// Nullable because Default stores null here: there is no font size until SetTextFontSize is
    /// called.
    /// </summary>
    public double? TextFontSize
    {
      get { return this.GetValue<double?>(PropertyName.TextFontSize); }
    }

    public double TextHorizontalScaling
    {
      get { return this.GetValue<double>(PropertyName.TextHorizontalScaling); }
    }

    public bool TextKnockout
    {
      get { return this.GetValue<bool>(PropertyName.TextKnockout); }
    }

    public double TextLeading
    {
      get { return this.GetValue<double>(PropertyName.TextLeading); }
    }

    public Matrix TextLineMatrix
    {
      get { return this.GetValue<Matrix>(PropertyName.TextLineMatrix); }
    }

    public Matrix TextMatrix
    {
      get { return this.GetValue<Matrix>(PropertyName.TextMatrix); }
    }

    public Matrix TextRenderingMatrix
    {
      get
      {
        var currentTransformationMatrix = this.CurrentTransformationMatrix;
        var textMatrix = this.TextMatrix;
        var fontSize = this.TextFontSize;
        var horizontalScaling = this.TextHorizontalScaling;
        var rise = this.TextRise;

        // Default leaves the font size null, so reading this matrix before any call to
        // SetTextFontSize throws.
        if(!fontSize.HasValue)
          throw new InvalidOperationException("The font size is not set.");

        // Scales by font size times horizontal scaling and by font size, offsets by rise, then
        // multiplies by the text matrix and finally by the current transformation matrix. With
        // font size 12, the default scaling of 1.0 and rise 0, the first matrix is (12, 12, 0, 0,
        // 0, 0).
        return new Matrix(fontSize.Value * horizontalScaling, fontSize.Value, 0.0, 0.0, 0.0, rise)
          .Multiply(textMatrix)
          .Multiply(currentTransformationMatrix);
      }
    }

    public TextRenderingMode TextRenderingMode
    {
      get { return this.GetValue<TextRenderingMode>(PropertyName.TextRenderingMode); }
    }

    public double TextRise
    {
      get { return this.GetValue<double>(PropertyName.TextRise); }
    }

    public double TextWordSpacing
    {
      get { return this.GetValue<double>(PropertyName.TextWordSpacing); }
    }

    public IGraphicsState SetCurrentTransformationMatrix(Matrix matrix)
    {
      if(matrix == null)
        throw new ArgumentNullException("matrix");

      return this.SetValue<Matrix>(PropertyName.CurrentTransformationMatrix, matrix);
    }

    public IGraphicsState SetCurrentClippingPath(ClippingPath clippingPath)
    {
      if(clippingPath == null)
        throw new ArgumentNullException("clippingPath");

      return this.SetValue<ClippingPath>(PropertyName.CurrentClippingPath, clippingPath);
    }

    public IGraphicsState SetFillAlpha(double value)
    {
      return this.SetValue<double>(PropertyName.FillAlpha, value);
    }

    public IGraphicsState SetFlatness(double value)
    {
      return this.SetValue<double>(PropertyName.Flatness, value);
    }

    public IGraphicsState SetFillColorTokens(IEnumerable<IToken> value)
    {
      if(value == null)
        throw new ArgumentNullException("value");

      // The tokens are copied into a new array, so later changes to the caller's sequence do not
      // reach the state. The sequence comparer makes an element-wise equal list return the current
      // instance.
      return this.SetValue<IEnumerable<IToken>>(PropertyName.FillColorTokens,
                                                new ReadOnlyCollection<IToken>(value.ToArray()),
                                                SequenceEqualityComparer<IToken>.Instance);
    }

    public IGraphicsState SetFillColorSpace(ColorSpace colorSpace)
    {
      if(colorSpace == null)
        throw new ArgumentNullException("colorSpace");

      return this.SetValue<ColorSpace>(PropertyName.FillColorSpace, colorSpace);
    }

    public IGraphicsState SetLineCap(LineCapStyle value)
    {
      return this.SetValue<LineCapStyle>(PropertyName.LineCap, value);
    }

    public IGraphicsState SetLineDashPattern(DashPattern pattern)
    {
      return this.SetValue<DashPattern>(PropertyName.LineDashPattern, pattern);
    }

    public IGraphicsState SetLineJoin(LineJoinStyle value)
    {
      return this.SetValue<LineJoinStyle>(PropertyName.LineJoin, value);
    }

    public IGraphicsState SetLineWidth(double width)
    {
      return this.SetValue<double>(PropertyName.LineWidth, width);
    }

    public IGraphicsState SetMiterLimit(double value)
    {
      return this.SetValue<double>(PropertyName.MiterLimit, value);
    }

    public IGraphicsState SetRenderingIntent(RenderingIntent value)
    {
      return this.SetValue<RenderingIntent>(PropertyName.RenderingIntent, value);
    }

    public IGraphicsState SetStrokeAdjustment(bool value)
    {
      return this.SetValue<bool>(PropertyName.StrokeAdjustment, value);
    }

    public IGraphicsState SetStrokeAlpha(double value)
    {
      return this.SetValue<double>(PropertyName.StrokeAlpha, value);
    }

    public IGraphicsState SetStrokeColorTokens(IEnumerable<IToken> value)
    {
      if(value == null)
        throw new ArgumentNullException("value");

      // Uses the same array copy and sequence comparison as the fill color tokens.
      return this.SetValue<IEnumerable<IToken>>(PropertyName.StrokeColorTokens,
                                                new ReadOnlyCollection<IToken>(value.ToArray()),
                                                SequenceEqualityComparer<IToken>.Instance);
    }

    public IGraphicsState SetStrokeColorSpace(ColorSpace colorSpace)
    {
      if(colorSpace == null)
        throw new ArgumentNullException("colorSpace");

      return this.SetValue<ColorSpace>(PropertyName.StrokeColorSpace, colorSpace);
    }

    public IGraphicsState SetTextCharacterSpacing(double value)
    {
      return this.SetValue<double>(PropertyName.TextCharacterSpacing, value);
    }

    public IGraphicsState SetTextFontObjectName(string name)
    {
      if(name == null)
        throw new ArgumentNullException("name");

      return this.SetValue<string>(PropertyName.TextFontObjectName, name);
    }

    public IGraphicsState SetTextFontSize(double value)
    {
      // Stored as double? to match the type that Default seeds and that the getter casts to.
      return this.SetValue<double?>(PropertyName.TextFontSize, value);
    }

    public IGraphicsState SetTextHorizontalScaling(double scale)
    {
      // The value is stored exactly as passed, with no division; Default holds the fraction 1.0
      // rather than the percentage 100.
      return this.SetValue<double>(PropertyName.TextHorizontalScaling, scale);
    }

    public IGraphicsState SetTextKnockout(bool value)
    {
      return this.SetValue<bool>(PropertyName.TextKnockout, value);
    }

    public IGraphicsState SetTextLeading(double value)
    {
      return this.SetValue<double>(PropertyName.TextLeading, value);
    }

    public IGraphicsState SetTextLineMatrix(Matrix matrix)
    {
      if(matrix == null)
        throw new ArgumentNullException("matrix");

      return this.SetValue<Matrix>(PropertyName.TextLineMatrix, matrix);
    }

    public IGraphicsState SetTextMatrix(Matrix matrix)
    {
      if(matrix == null)
        throw new ArgumentNullException("matrix");

      return this.SetValue<Matrix>(PropertyName.TextMatrix, matrix);
    }

    public IGraphicsState SetTextRenderingMode(TextRenderingMode renderingMode)
    {
      return this.SetValue<TextRenderingMode>(PropertyName.TextRenderingMode, renderingMode);
    }

    public IGraphicsState SetTextRise(double value)
    {
      return this.SetValue<double>(PropertyName.TextRise, value);
    }

    public IGraphicsState SetTextWordSpacing(double value)
    {
      return this.SetValue<double>(PropertyName.TextWordSpacing, value);
    }

    public IGraphicsState Save()
    {
      // The new state shares this state's values and links back to this state, so a later Restore
      // returns exactly this instance.
      return this.SaveState();
    }

    public IGraphicsState Restore()
    {
      // Returns the state that was current at the most recent unmatched Save and drops all changes
      // made since. For example, Default, then Save, then SetLineWidth(2) gives a state with width
      // 2 linked to Default, and Restore returns Default with width 1. Without a preceding Save,
      // the state is returned unchanged.
      return this.RestoreState() ?? this;
    }

    internal static void ValidateAlpha(double opacity)
    {
      // Accepts values from 0 through 1 inclusive. NaN compares false both ways, so it passes the
      // range check and is caught by the NaN check that follows.
      if(opacity < 0 || opacity > 1)
        throw new ArgumentOutOfRangeException("opacity", opacity, "Opacity must be between 0 and 1.");

      if(double.IsNaN(opacity))
        throw new ArgumentException("Opacity must not be NaN", "opacity");
    }

    /// <summary>
    /// Throws KeyNotFoundException only for a property missing from the map, and states derived
    /// from Default contain every property. A stored value of the wrong type fails the cast with an
    /// InvalidCastException.
    /// </summary>
    private T GetValue<T>(PropertyName name)
    {
      T value;
      if(this.TryGetValue<T>(name, out value))
        return value;

      throw new KeyNotFoundException(string.Format("No value found for property {0}.", name));
    }

    private bool TryGetValue<T>(PropertyName name, out T value)
    {
      object objectValue;
      if(this.PropertyValues.TryGetValue(name, out objectValue))
      {
        // Unboxes or casts the stored object; a stored null cast to double? yields null, which is
        // how TextFontSize reads its default.
        value = (T)objectValue;
        return true;
      }

      value = default(T);
      return false;
    }

    private GraphicsState SetValue<T>(PropertyName name, T value, IEqualityComparer<T> comparer = null)
    {
      // Without a comparer the type's default equality is used; the color token setters pass a
      // sequence comparer instead.
      comparer = comparer ?? EqualityComparer<T>.Default;

      T currentValue;
      // An equal value returns this same instance, so no new state is allocated.
      if(this.TryGetValue<T>(name, out currentValue)
         && comparer.Equals(value, currentValue))
        return this;

      // SetItem returns a new dictionary and leaves the current one intact; Previous is carried
      // over so a Save and Restore pair still spans the change.
      return new GraphicsState(this.PropertyValues.SetItem(name, value),
                               this.Previous);
    }

    private GraphicsState SaveState()
    {
      return new GraphicsState(this.PropertyValues, this);
    }

    /// <summary>
    /// Falls back to this state itself when nothing was saved.
    /// </summary>
    private GraphicsState RestoreState()
    {
      //The presence of Previous indicates that it was from Save() and it should be restored.
      return this.Previous ?? this;
    }

    /// <summary>
    /// Default values shared with other code; several of them also seed Default below.
    /// </summary>
    internal const LineCapStyle DefaultLineCap = LineCapStyle.Butt;

    internal const LineJoinStyle DefaultLineJoin = LineJoinStyle.Miter;

    internal static readonly DashPattern DefaultLineDashPattern = DashPattern.Solid;

    internal const double DefaultLineWidth = 1.0;

    internal const double DefaultMiterLimit = 10.0;

    internal const RenderingIntent DefaultRenderingIntent = RenderingIntent.RelativeColorimetric;

    internal static readonly Paint DefaultPaint = new GrayPaint(0.0);

    internal const double DefaultTextCharacterSpacing = 0.0;

    internal const double DefaultTextHorizontalScaling = 100.0; //expressed as a percentage; the graphics state stores it as a fraction.

    internal const bool DefaultTextKnockout = true;

    internal const double DefaultTextLeading = 0.0;

    internal const double DefaultTextRise = 0.0;

    internal const double DefaultTextWordSpacing = 0.0;

    internal const double DefaultAlpha = 1.0;

    /// <summary>
    /// A single zero number token, paired with the device gray color space in Default.
    /// </summary>
    internal static readonly ReadOnlyCollection<IToken> DefaultStrokeColorTokens = new ReadOnlyCollection<IToken>(new IToken[] { new NumberToken(0.0) });

    internal static readonly ReadOnlyCollection<IToken> DefaultFillColorTokens = new ReadOnlyCollection<IToken>(new IToken[] { new NumberToken(0.0) });

    internal const TextRenderingMode DefaultTextRenderingMode = TextRenderingMode.Fill;

    /// <summary>
    /// Seeds every property name with a value, so lookups on this state and on states derived from
    /// it do not fail. The font size starts as null and horizontal scaling as the fraction 1.0.
    /// </summary>
    internal static readonly IGraphicsState Default =
      new GraphicsState(
        ImmutableDictionary<PropertyName, object>.Empty
          .Add(PropertyName.CurrentClippingPath, ClippingPath.Empty)
          .Add(PropertyName.CurrentTransformationMatrix, Matrix.Identity)
          .Add(PropertyName.FillAlpha, DefaultAlpha)
          .Add(PropertyName.Flatness, 1.0)
          .Add(PropertyName.FillColorTokens, DefaultFillColorTokens)
          .Add(PropertyName.FillColorSpace, DeviceGrayColorSpace.Instance)
          .Add(PropertyName.LineCap, DefaultLineCap)
          .Add(PropertyName.LineDashPattern, DefaultLineDashPattern)
          .Add(PropertyName.LineJoin, DefaultLineJoin)
          .Add(PropertyName.LineWidth, DefaultLineWidth)
          .Add(PropertyName.MiterLimit, DefaultMiterLimit)
          .Add(PropertyName.RenderingIntent, DefaultRenderingIntent)
          .Add(PropertyName.StrokeAdjustment, false)
          .Add(PropertyName.StrokeAlpha, DefaultAlpha)
          .Add(PropertyName.StrokeColorTokens, DefaultStrokeColorTokens)
          .Add(PropertyName.StrokeColorSpace, DeviceGrayColorSpace.Instance)
          .Add(PropertyName.TextCharacterSpacing, DefaultTextCharacterSpacing)
          .Add(PropertyName.TextFontObjectName, string.Empty)
          .Add(PropertyName.TextFontSize, null)
          .Add(PropertyName.TextHorizontalScaling, DefaultTextHorizontalScaling / 100.0)  //See comment on this constant.
          .Add(PropertyName.TextKnockout, DefaultTextKnockout)
          .Add(PropertyName.TextLeading, DefaultTextLeading)
          .Add(PropertyName.TextLineMatrix, Matrix.Identity)
          .Add(PropertyName.TextMatrix, Matrix.Identity)
          .Add(PropertyName.TextRenderingMode, DefaultTextRenderingMode)
          .Add(PropertyName.TextRise, DefaultTextRise)
          .Add(PropertyName.TextWordSpacing, DefaultTextWordSpacing)
          );

    /// <summary>
    /// Key type of the property map; each member is seeded in Default.
    /// </summary>
    private enum PropertyName : byte
    {
      CurrentClippingPath,
      CurrentTransformationMatrix,
      FillAlpha,
      FillColorTokens,
      FillColorSpace,
      Flatness,
      LineCap,
      LineDashPattern,
      LineJoin,
      LineWidth,
      MiterLimit,
      RenderingIntent,
      StrokeAdjustment,
      StrokeAlpha,
      StrokeColorTokens,
      StrokeColorSpace,
      TextCharacterSpacing,
      TextFontObjectName,
      TextFontSize,
      TextHorizontalScaling,
      TextKnockout,
      TextLeading,
      TextLineMatrix,
      TextMatrix,
      TextRenderingMode,
      TextRise,
      TextWordSpacing,
    }

    /// <summary>
    /// Compares token sequences element by element, so the color token setters can detect an
    /// unchanged list even when it arrives as a different collection instance.
    /// </summary>
    private sealed class SequenceEqualityComparer<T> : IEqualityComparer<IEnumerable<T>>
    {
      private SequenceEqualityComparer()
        : this(EqualityComparer<T>.Default)
      { }

      private SequenceEqualityComparer(IEqualityComparer<T> itemComparer)
      {
        // A null item comparer falls back to default equality.
        this.ItemComparer = itemComparer ?? EqualityComparer<T>.Default;
      }

      private IEqualityComparer<T> ItemComparer { get; }

      public bool Equals(IEnumerable<T> x, IEnumerable<T> y)
      {
        // The same reference, including two nulls, counts as equal, and exactly one null counts as
        // unequal.
        if(ReferenceEquals(x, y))
          return true;

        if(x == null || y == null)
          return false;

        // Equal only when both sequences have the same length and pairwise equal items in the same
        // order.
        return Enumerable.SequenceEqual(x, y, this.ItemComparer);
      }

      public int GetHashCode(IEnumerable<T> obj)
      {
        if(obj == null)
          return 0;

        //similar to a string hash
        unchecked
        {
          // Order-sensitive rolling hash: it starts at 17 and, for each item, multiplies by 31 and
          // adds the item's hash, letting overflow wrap inside unchecked. Items hashing to 1 and 2
          // give (17*31+1)*31+2 = 16370.
          var hash = 17;
          foreach(var item in obj)
          {
            hash = (hash*31) + this.ItemComparer.GetHashCode(item);
          }

          return hash;
        }
      }

      /// <summary>
      /// Shared instance using default item equality; both constructors are private, so this is the
      /// only way to get one.
      /// </summary>
      internal static readonly SequenceEqualityComparer<T> Instance = new SequenceEqualityComparer<T>();
    }
  }
}
