/*
 * Defines the concrete kinds of header/footer content (an image, a line, a page number and plain
 * text) and the footer definition; each piece of content belongs to an owning
 * HeaderFooterDefinition. The content kinds check their inputs in constructors and setters, and a
 * setter that changes a value calls Owner.SetIsDirty(true), while an unchanged value returns
 * early. To render, AppendTo measures the content with GetBoundsAtOffsetZero, asks the write
 * context to resolve an offset from those bounds, emits the drawing operators and returns the
 * drawn bounds; text and page numbers hand this work to HeaderFooterTextWriter. CloneInto rebuilds
 * content for a new owner and copies the base properties, and Equals and GetHashCode extend the
 * base result with each kind's own fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Holds its picture either as an ImageSource that is imported at write time or as an already
  /// loaded Image; each constructor sets one of the two and leaves the other null. Size is the
  /// drawn size and may differ from OriginalSize, because the image matrix maps the image onto a
  /// rectangle of that size.
  /// </summary>
  public sealed class HeaderFooterImage : HeaderFooterContent, IEquatable<HeaderFooterImage>
  {
    private ImageSource m_imageSource;
    private Image m_loadedImage;
    private Size m_size;
    /// <summary>
    /// Native size, used only for equality and hashing. It comes from the source's width and
    /// height, or from the loaded image's bounds when its source reports Size.Empty.
    /// </summary>
    private Size m_originalSize;

    internal HeaderFooterImage(HeaderFooterDefinition owner, ImageSource imageSource, Size? imageSize)
      : base(owner)
    {
      if(imageSource == null)
        throw new ArgumentNullException("Header/Footer ImageSource property must contain an image.");

      m_imageSource = imageSource;
      m_loadedImage = null;
      // The original size is captured before the requested size is checked, so that a null
      // imageSize can fall back to it.
      m_originalSize = new Size(imageSource.Width, imageSource.Height);
      // With no imageSize the original size is used, so a source with zero or non-finite
      // dimensions makes this constructor throw.
      m_size = ValidateSize(imageSize.HasValue ? imageSize.Value : m_originalSize, "imageSize");
    }

    internal HeaderFooterImage(HeaderFooterDefinition owner, Image image, Size imageSize)
      : base(owner)
    {
      if(image == null)
        throw new ArgumentNullException("image");

      m_imageSource = null;
      m_loadedImage = image;
      m_originalSize = image.Source.OriginalSize;
      // The loaded image's source may report no size, so the rectangle it occupies on its page
      // gives the dimensions instead.
      if(m_originalSize == Size.Empty)
        m_originalSize = new Size(image.Bounds.Width, image.Bounds.Height);

      m_size = ValidateSize(imageSize, "imageSize");
    }

    public Size OriginalSize
    {
      get { return m_originalSize; }
    }

    public Size Size
    {
      get { return m_size; }

      set
      {
        value = ValidateSize(value, "value");
        // Setting the size it already has is a no-op and does not mark the owner dirty.
        if(m_size == value)
          return;

        m_size = value;

        this.Owner.SetIsDirty(true);
      }
    }

    public static bool operator ==(HeaderFooterImage image1, HeaderFooterImage image2)
    {
      // object.Equals returns true for two nulls and false when only one side is null; otherwise
      // it calls the virtual Equals.
      return object.Equals(image1, image2);
    }

    public static bool operator !=(HeaderFooterImage image1, HeaderFooterImage image2)
    {
      return !object.Equals(image1, image2);
    }

    public override bool Equals(object obj)
    {
      return this.Equals(obj as HeaderFooterImage);
    }

    public override bool Equals(HeaderFooterContent other)
    {
      return this.Equals(other as HeaderFooterImage);
    }

    public bool Equals(HeaderFooterImage other)
    {
      // This goes through the overloaded ==, which ends on object.Equals' null checks without
      // calling back into this method.
      if(other == null)
        return false;

      // Images match by the reference identity of their source object (the ImageSource, or the
      // loaded image's Source), not by comparing pixels.
      return base.Equals(other) &&
        (this.GetImageIdentity() == other.GetImageIdentity()) &&
        (this.Size == other.Size) &&
        (object.Equals(this.OriginalSize, other.OriginalSize));
    }

    public override int GetHashCode()
    {
      var imageIdentity = this.GetImageIdentity();
      var hash = base.GetHashCode();
      // The hash mixes the same fields that Equals compares, with a multiplier of 31, so equal
      // images hash alike.
      hash = (hash * 31) + ((imageIdentity != null) ? imageIdentity.GetHashCode() : 0);
      hash = (hash * 31) + this.Size.GetHashCode();
      hash = (hash * 31) + this.OriginalSize.GetHashCode();

      return hash;
    }

    /// <summary>
    /// The clone shares the same source object, so its image identity, and therefore equality,
    /// matches the original.
    /// </summary>
    internal override HeaderFooterContent CloneInto(HeaderFooterDefinition owner)
    {
      HeaderFooterImage clone;
      if(m_imageSource != null)
        clone = new HeaderFooterImage(owner, m_imageSource, m_size);
      else if(m_loadedImage != null)
        clone = new HeaderFooterImage(owner, m_loadedImage, m_size);
      else
        throw new InvalidOperationException("HeaderFooterImage does not contain an image.");

      // The constructors recompute the original size from the source; these assignments overwrite
      // that with this instance's values.
      clone.m_originalSize = m_originalSize;
      clone.m_size = m_size;
      this.CloneBaseProperties(clone);

      return clone;
    }

    internal override PdfRectangle AppendTo(HeaderFooterWriteContext context)
    {
      if(context == null)
        throw new ArgumentNullException("context");

      // An ImageSource is imported into the document again on each call, while a loaded image
      // reuses its source's XObject. The result is registered with the context to get the resource
      // name used by the draw operator.
      XObject imageXObject = this.GetImageXObject(context.Page.Document, context.ObjectReference);
      string imageResourceName = context.RegisterImage(imageXObject);

      // Saving the graphics state keeps the clipping path and the matrix from affecting content
      // drawn later.
      context.Operators.Add(SaveGraphicStateOperator.Instance);

      PdfRectangle boundsOffsetZero = this.GetBoundsAtOffsetZero(context.Page.Document);
      Point contentOffset = context.ResolveOffset(this, boundsOffsetZero);
      context.AppendClippingPath(this.ClippingPath, contentOffset);

      // The matrix maps the image's unit square onto a rectangle of Size placed at the resolved
      // offset, with no rotation.
      Matrix imageMatrix = FormXObjectGeometry.CreateImageMatrix(new Rectangle(contentOffset, this.Size), 0);
      context.Operators.Add(new ConcatenateMatrixOperator(imageMatrix));
      context.Operators.Add(new DrawObjectOperator(imageResourceName));

      context.Operators.Add(RestoreGraphicStateOperator.Instance);

      // Transforming the four corners of the unit square gives the area the image actually covers
      // on the page.
      return FormXObjectGeometry.GetTransformedBounds(
        imageMatrix.Multiply(new Point(0, 0)),
        imageMatrix.Multiply(new Point(1, 0)),
        imageMatrix.Multiply(new Point(0, 1)),
        imageMatrix.Multiply(new Point(1, 1)));
    }

    internal override PdfRectangle GetBoundsAtOffsetZero(PdfDocument document)
    {
      // The bounds hang downward from the anchor point. For a 100 by 40 image the rectangle starts
      // at (0,-40) and spans 100 by 40, so the offset marks the top-left corner.
      return new PdfRectangle(0, -this.Size.Height, this.Size.Width, this.Size.Height);
    }

    internal XObject GetImageXObject(PdfDocument document, IndirectObjectReference objectReference)
    {
      if(m_imageSource != null)
        return ImageImporter.Import(m_imageSource, document, objectReference);

      if(m_loadedImage != null)
        return m_loadedImage.Source.GetXObject(document, objectReference);

      throw new InvalidOperationException("HeaderFooterImage does not contain an image.");
    }

    private object GetImageIdentity()
    {
      if(m_imageSource != null)
        return m_imageSource;

      return (m_loadedImage != null) ? m_loadedImage.Source : null;
    }

    /// <summary>
    /// Rejects NaN, infinity, zero or a negative value in either dimension; a valid size is
    /// returned unchanged.
    /// </summary>
    private static Size ValidateSize(Size size, string parameterName)
    {
      if(double.IsNaN(size.Width) ||
        double.IsInfinity(size.Width) ||
        double.IsNaN(size.Height) ||
        double.IsInfinity(size.Height) ||
        size.Width <= 0 ||
        size.Height <= 0)
        throw new ArgumentOutOfRangeException(parameterName, "HeaderFooterImage size must contain positive finite dimensions.");

      return size;
    }
  }

  /// <summary>
  /// A straight segment from From to To, stroked with Pen. Both points are turned into drawing
  /// coordinates by HeaderFooterDefinition.ToHeaderFooterPoint, relative to the resolved offset.
  /// </summary>
  public sealed class HeaderFooterLine : HeaderFooterContent, IEquatable<HeaderFooterLine>
  {
    private Point m_from;
    private Point m_to;
    private Pen m_pen;

    internal HeaderFooterLine(HeaderFooterDefinition owner, Pen pen, Point from, Point to)
      : base(owner)
    {
      if(pen == null)
        throw new ArgumentNullException("pen");

      m_pen = pen;
      m_from = Point.ValidatePoint(from, "from");
      m_to = Point.ValidatePoint(to, "to");
    }

    public Point From
    {
      get { return m_from; }

      set
      {
        Point.ValidatePoint(value, "value");
        // An unchanged point returns early so the owner is not marked dirty.
        if(m_from == value)
          return;

        m_from = value;
        this.Owner.SetIsDirty(true);
      }
    }

    public Pen Pen
    {
      get { return m_pen; }

      set
      {
        if(m_pen == value)
          return;

        m_pen = value ?? throw new ArgumentNullException("value");
        this.Owner.SetIsDirty(true);
      }
    }

    public Point To
    {
      get { return m_to; }

      set
      {
        Point.ValidatePoint(value, "value");
        if(m_to == value)
          return;

        m_to = value;
        this.Owner.SetIsDirty(true);
      }
    }

    public static bool operator ==(HeaderFooterLine line1, HeaderFooterLine line2)
    {
      return object.Equals(line1, line2);
    }

    public static bool operator !=(HeaderFooterLine line1, HeaderFooterLine line2)
    {
      return !object.Equals(line1, line2);
    }

    public override bool Equals(object obj)
    {
      return this.Equals(obj as HeaderFooterLine);
    }

    public override bool Equals(HeaderFooterContent other)
    {
      return this.Equals(other as HeaderFooterLine);
    }

    public bool Equals(HeaderFooterLine other)
    {
      if(other == null)
        return false;

      // Pens are compared with object.Equals, so two distinct Pen instances count as equal only if
      // Pen's own Equals says so.
      return base.Equals(other) &&
        (object.Equals(this.From, other.From)) &&
        (object.Equals(this.Pen, other.Pen)) &&
        (object.Equals(this.To, other.To));
    }

    public override int GetHashCode()
    {
      var hash = base.GetHashCode();
      hash = (hash * 31) + this.From.GetHashCode();
      hash = (hash * 31) + ((this.Pen != null) ? this.Pen.GetHashCode() : 0);
      hash = (hash * 31) + this.To.GetHashCode();

      return hash;
    }

    internal override HeaderFooterContent CloneInto(HeaderFooterDefinition owner)
    {
      // The clone shares the same Pen instance rather than getting a copy.
      var clone = new HeaderFooterLine(owner, this.Pen, this.From, this.To);
      this.CloneBaseProperties(clone);

      return clone;
    }

    internal override PdfRectangle AppendTo(HeaderFooterWriteContext context)
    {
      if(context == null)
        throw new ArgumentNullException("context");

      context.Operators.Add(SaveGraphicStateOperator.Instance);
      // Only the pen's opacity is applied, since a line has a stroke and no fill.
      context.AppendOpacity(null, this.Pen?.Opacity);
      // The pen's stroke settings must come before the path operators so that the stroke uses
      // them.
      FormXObjectContentWriter.AppendPenOperators(context.Operators, this.Pen);

      PdfRectangle boundsOffsetZero = this.GetBoundsAtOffsetZero(context.Page.Document);
      Point contentOffset = context.ResolveOffset(this, boundsOffsetZero);
      context.AppendClippingPath(this.ClippingPath, contentOffset);

      var startPoint = HeaderFooterDefinition.ToHeaderFooterPoint(contentOffset, this.From);
      var endPoint = HeaderFooterDefinition.ToHeaderFooterPoint(contentOffset, this.To);

      // The path is built as a move to the start point and a line to the end point, then stroked;
      // the stroke draws nothing without the move.
      context.Operators.Add(new PathMoveToOperator(startPoint));
      context.Operators.Add(new PathLineToOperator(endPoint));
      context.Operators.Add(PathStrokeOperator.Instance);
      context.Operators.Add(RestoreGraphicStateOperator.Instance);

      // The returned bounds cover both endpoints, grown by half the pen thickness on every side,
      // because the stroke is centered on the path.
      var halfThickness = this.Pen.Thickness / 2.0;
      return new PdfRectangle(startPoint, endPoint).Inflate(halfThickness, halfThickness, halfThickness, halfThickness);
    }

    /// <summary>
    /// The bounds always include the anchor origin. For example, converted points (10,-5) and
    /// (30,5) give left 0, bottom -5, right 30 and top 5, which is a 30 by 10 rectangle.
    /// </summary>
    internal override PdfRectangle GetBoundsAtOffsetZero(PdfDocument document)
    {
      Point containerFrom = HeaderFooterDefinition.ToHeaderFooterPoint(Point.Origin, this.From);
      Point containerTo = HeaderFooterDefinition.ToHeaderFooterPoint(Point.Origin, this.To);

      var left = System.Math.Min(0, System.Math.Min(containerFrom.X, containerTo.X));
      var bottom = System.Math.Min(0, System.Math.Min(containerFrom.Y, containerTo.Y));
      var right = System.Math.Max(0, System.Math.Max(containerFrom.X, containerTo.X));
      var top = System.Math.Max(0, System.Math.Max(containerFrom.Y, containerTo.Y));
      return new PdfRectangle(left, bottom, right - left, top - bottom);
    }
  }

  /// <summary>
  /// Page-number text is built from a format that holds {PageNumber} and, optionally, {PageCount},
  /// with the number written in a PageNumberStyle. StartPageIndex and PageCountOverride decide
  /// which pages get a number and which count is shown.
  /// </summary>
  public sealed class HeaderFooterPageNumber : HeaderFooterContent, IEquatable<HeaderFooterPageNumber>
  {
    private string m_format = HeaderFooterPageNumber.DefaultFormat;
    private TextStyle m_textStyle;
    private PageNumberStyle m_pageNumberStyle;
    private int m_startNumber = 1;
    private int m_startPageIndex;
    /// <summary>
    /// When null, the document's page count is shown; when set, it is the count shown and also the
    /// number of pages, counted from StartPageIndex, that GetText numbers.
    /// </summary>
    private int? m_pageCountOverride;

    public const string DefaultFormat = HeaderFooterPageNumber.PageNumberToken;
    internal const string PageNumberToken = "{PageNumber}";
    internal const string PageCountToken = "{PageCount}";

    internal HeaderFooterPageNumber(HeaderFooterDefinition owner, string format, TextStyle textStyle = null)
      : base(owner)
    {
      this.SetTextData(format, textStyle);
    }

    public string Format
    {
      get { return m_format; }

      set
      {
        if(this.Format == value)
          return;

        this.SetTextData(value, this.TextStyle);

        this.Owner.SetIsDirty(true);
      }
    }

    public PageNumberStyle PageNumberStyle
    {
      get { return m_pageNumberStyle; }

      set
      {
        // An undefined enum value is rejected before the no-op check, so it throws even when
        // nothing would change.
        if(!Enum.IsDefined(typeof(PageNumberStyle), value))
          throw new ArgumentOutOfRangeException("value");

        if(m_pageNumberStyle == value)
          return;

        m_pageNumberStyle = value;
        this.Owner.SetIsDirty(true);
      }
    }

    public int StartNumber
    {
      get { return m_startNumber; }

      set
      {
        // Keeping StartNumber at 1 or more keeps the first page number within the range that
        // FormatRoman and FormatLatin accept.
        if(value < 1)
          throw new ArgumentOutOfRangeException("value", "HeaderFooterPageNumber StartNumber must be greater than or equal to 1.");

        if(this.StartNumber == value)
          return;

        m_startNumber = value;
        this.Owner.SetIsDirty(true);
      }
    }

    public TextStyle TextStyle
    {
      get { return m_textStyle; }

      set
      {
        if(this.TextStyle == value)
          return;

        this.SetTextData(this.Format, value);
        this.Owner.SetIsDirty(true);
      }
    }

    internal int StartPageIndex
    {
      get { return m_startPageIndex; }

      // Unlike the public setters, these internal setters do not mark the owner dirty.
      set
      {
        if(value < 0)
          throw new ArgumentOutOfRangeException("value");

        m_startPageIndex = value;
      }
    }

    internal int? PageCountOverride
    {
      get { return m_pageCountOverride; }

      set
      {
        if(value.HasValue && value.Value < 1)
          throw new ArgumentOutOfRangeException("value");

        m_pageCountOverride = value;
      }
    }

    /// <summary>
    /// Returns null for pages outside the numbered range. For example, with StartPageIndex 2,
    /// StartNumber 1 and PageCountOverride 3, page index 1 gives null, index 2 gives "1", index 4
    /// gives "3", and index 5 gives null because 5 &gt;= 2 + 3.
    /// </summary>
    public string GetText(Page page)
    {
      if(page == null)
        throw new ArgumentNullException("page");
      if(page.Document == null)
        throw new ArgumentException("The page must belong to a document.", "page");

      // IndexOf returns -1 for a page missing from the document's page list, and that case throws
      // below.
      var pageIndex = page.Document.Pages.IndexOf(page);
      if(pageIndex < 0)
        throw new ArgumentException("The page does not belong to its document.", "page");
      if(pageIndex < this.StartPageIndex)
        return null;

      if(this.PageCountOverride.HasValue &&
        pageIndex >= (this.StartPageIndex + this.PageCountOverride.Value))
        return null;

      var pageNumber = this.StartNumber + pageIndex - this.StartPageIndex;
      var pageCount = this.PageCountOverride.HasValue ? this.PageCountOverride.Value : page.Document.Pages.Count;
      return this.GetTextCore(pageNumber, pageCount);
    }

    public static bool operator ==(HeaderFooterPageNumber text1, HeaderFooterPageNumber text2)
    {
      return object.Equals(text1, text2);
    }

    public static bool operator !=(HeaderFooterPageNumber text1, HeaderFooterPageNumber text2)
    {
      return !object.Equals(text1, text2);
    }

    public override bool Equals(object obj)
    {
      return this.Equals(obj as HeaderFooterPageNumber);
    }

    public override bool Equals(HeaderFooterContent other)
    {
      return this.Equals(other as HeaderFooterPageNumber);
    }

    public bool Equals(HeaderFooterPageNumber other)
    {
      if(other == null)
        return false;

      // Equality also covers the internal StartPageIndex and PageCountOverride, so two numbers
      // that look alike but cover different page ranges are not equal.
      return base.Equals(other) &&
        (this.Format == other.Format) &&
        (this.PageNumberStyle == other.PageNumberStyle) &&
        (this.StartNumber == other.StartNumber) &&
        (object.Equals(this.TextStyle, other.TextStyle)) &&
        (this.StartPageIndex == other.StartPageIndex) &&
        (this.PageCountOverride == other.PageCountOverride);
    }

    public override int GetHashCode()
    {
      int hash = base.GetHashCode();
      hash = (hash * 31) + ((this.Format != null) ? this.Format.GetHashCode() : 0);
      hash = (hash * 31) + this.PageNumberStyle.GetHashCode();
      hash = (hash * 31) + this.StartNumber.GetHashCode();
      hash = (hash * 31) + ((this.TextStyle != null) ? this.TextStyle.GetHashCode() : 0);
      hash = (hash * 31) + this.StartPageIndex.GetHashCode();
      // A null override hashes the same as 0.
      hash = (hash * 31) + (this.PageCountOverride ?? 0).GetHashCode();
      return hash;
    }

    /// <summary>
    /// Only the five listed styles are handled, and any other value throws. Numeric style uses the
    /// invariant culture, so the digits do not depend on the thread's culture.
    /// </summary>
    internal static string FormatPageNumber(int value, PageNumberStyle style)
    {
      switch(style)
      {
        case PageNumberStyle.Numeric:
          return value.ToString(CultureInfo.InvariantCulture);

        case PageNumberStyle.UpperRoman:
          return FormatRoman(value, false);

        case PageNumberStyle.LowerRoman:
          return FormatRoman(value, true);

        case PageNumberStyle.UpperLatin:
          return FormatLatin(value, false);

        case PageNumberStyle.LowerLatin:
          return FormatLatin(value, true);

        default:
          throw new ArgumentOutOfRangeException("style");
      }
    }

    internal override HeaderFooterContent CloneInto(HeaderFooterDefinition owner)
    {
      // The clone's values are assigned through the public and internal setters, so they are
      // checked again and may mark the new owner dirty.
      var clone = new HeaderFooterPageNumber(owner, this.Format, this.TextStyle);
      clone.PageNumberStyle = this.PageNumberStyle;
      clone.StartNumber = this.StartNumber;
      clone.StartPageIndex = this.StartPageIndex;
      clone.PageCountOverride = this.PageCountOverride;
      this.CloneBaseProperties(clone);

      return clone;
    }

    internal override PdfRectangle AppendTo(HeaderFooterWriteContext context)
    {
      if(context == null)
        throw new ArgumentNullException("context");

      // The same numbering formula as GetText, but the page index and page count come from the
      // write context instead of a page lookup.
      var pageNumber = this.StartNumber + context.PageIndex - this.StartPageIndex;
      var pageCount = this.PageCountOverride ?? context.PageCount;
      var text = this.GetTextCore(pageNumber, pageCount);

      return HeaderFooterTextWriter.AppendTo(context, this, text, this.TextStyle);
    }

    internal override PdfRectangle GetBoundsAtOffsetZero(PdfDocument document)
    {
      if(document == null)
        throw new ArgumentNullException("document");

      var pageCount = this.PageCountOverride ?? document.Pages.Count;
      // The text is measured as it would read for StartNumber, not for any specific page.
      var text = this.GetTextCore(this.StartNumber, pageCount);
      return HeaderFooterTextWriter.GetBoundsAtOffsetZero(document, text, this.TextStyle);
    }

    /// <summary>
    /// The format must be non-null, non-empty and contain {PageNumber}; the text style may be null.
    /// </summary>
    private void SetTextData(string format, TextStyle textStyle)
    {
      if(format == null)
        throw new ArgumentNullException("format");
      if(format.Length == 0)
        throw new ArgumentException("Header/Footer PageNumber must contain a format, ex: \"{PageNumber} of {PageCount}\"", "format");
      if(!format.Contains(HeaderFooterPageNumber.PageNumberToken))
        throw new ArgumentException("format must contain the tag \"{PageNumber}\" to identify the current page number.", "format");

      m_format = format;
      m_textStyle = textStyle;
    }

    /// <summary>
    /// Every occurrence of both tokens is replaced. For example, "{PageNumber} of {PageCount}" with
    /// number 3 in LowerRoman style and a count of 10 gives "iii of 10".
    /// </summary>
    private string GetTextCore(int pageNumber, int pageCount)
    {
      return this.Format
        .Replace(HeaderFooterPageNumber.PageNumberToken, FormatPageNumber(pageNumber, this.PageNumberStyle))
        .Replace(HeaderFooterPageNumber.PageCountToken, pageCount.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Writes the number in bijective base 26: 1 is A, 26 is Z, 27 is AA and 28 is AB. Tracing 28:
    /// it drops to 27 and pushes B, then becomes 1, drops to 0 and pushes A. The stack's ToArray
    /// returns the letters in pop order, giving "AB".
    /// </summary>
    private static string FormatLatin(int value, bool isLowerCase)
    {
      if(value <= 0)
        throw new ArgumentOutOfRangeException("value");

      var letters = new System.Collections.Generic.Stack<char>();
      var firstLetter = isLowerCase ? 'a' : 'A';
      while(value > 0)
      {
        // Subtracting one before each digit makes the letters 1-based, so there is no zero digit
        // and Z comes before AA.
        value--;
        letters.Push((char)(firstLetter + (value % 26)));
        value /= 26;
      }

      return new string(letters.ToArray());
    }

    /// <summary>
    /// Builds the numeral greedily from the largest value down, using subtractive pairs such as CM
    /// and IV; for example, 1994 becomes M, CM, XC, IV, that is "MCMXCIV". The upper limit is 3999
    /// because no symbol above M is available.
    /// </summary>
    private static string FormatRoman(int value, bool isLowerCase)
    {
      if(value < 1 || value > 3999)
        throw new ArgumentOutOfRangeException("value", "Roman page numbers must be between 1 and 3999.");

      var values = new[] { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
      var tokens = new[] { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

      var builder = new System.Text.StringBuilder();
      for(int index = 0; index < values.Length; index++)
      {
        while(value >= values[index])
        {
          builder.Append(tokens[index]);
          value -= values[index];
        }
      }

      var roman = builder.ToString();
      return isLowerCase ? roman.ToLowerInvariant() : roman;
    }
  }

  /// <summary>
  /// Fixed text with an optional text style. Measuring and drawing are both done by
  /// HeaderFooterTextWriter.
  /// </summary>
  public sealed class HeaderFooterText : HeaderFooterContent, IEquatable<HeaderFooterText>
  {
    private string m_text;
    private TextStyle m_textStyle;

    internal HeaderFooterText(HeaderFooterDefinition owner, string text, TextStyle textStyle = null)
      : base(owner)
    {
      this.SetTextData(text, textStyle);
    }

    public string Text
    {
      get { return m_text; }

      set
      {
        if(this.Text == value)
          return;

        this.SetTextData(value, this.TextStyle);
        this.Owner.SetIsDirty(true);
      }
    }

    public TextStyle TextStyle
    {
      get { return m_textStyle; }

      set
      {
        if(this.TextStyle == value)
          return;

        this.SetTextData(this.Text, value);
        this.Owner.SetIsDirty(true);
      }
    }

    public static bool operator ==(HeaderFooterText text1, HeaderFooterText text2)
    {
      return object.Equals(text1, text2);
    }

    public static bool operator !=(HeaderFooterText text1, HeaderFooterText text2)
    {
      return !object.Equals(text1, text2);
    }

    public override bool Equals(object obj)
    {
      return this.Equals(obj as HeaderFooterText);
    }

    public override bool Equals(HeaderFooterContent other)
    {
      return this.Equals(other as HeaderFooterText);
    }

    public bool Equals(HeaderFooterText other)
    {
      if(other == null)
        return false;

      return base.Equals(other) &&
        (this.Text == other.Text) &&
        (object.Equals(this.TextStyle, other.TextStyle));
    }

    public override int GetHashCode()
    {
      var hash = base.GetHashCode();
      hash = (hash * 31) + ((this.Text != null) ? this.Text.GetHashCode() : 0);
      hash = (hash * 31) + ((this.TextStyle != null) ? this.TextStyle.GetHashCode() : 0);

      return hash;
    }

    internal override HeaderFooterContent CloneInto(HeaderFooterDefinition owner)
    {
      var clone = new HeaderFooterText(owner, this.Text, this.TextStyle);
      this.CloneBaseProperties(clone);

      return clone;
    }

    internal override PdfRectangle AppendTo(HeaderFooterWriteContext context)
    {
      return HeaderFooterTextWriter.AppendTo(context, this, this.Text, this.TextStyle);
    }

    internal override PdfRectangle GetBoundsAtOffsetZero(PdfDocument document)
    {
      return HeaderFooterTextWriter.GetBoundsAtOffsetZero(document, this.Text, this.TextStyle);
    }

    private void SetTextData(string text, TextStyle textStyle)
    {
      // Null and empty text are both rejected, so Text always holds at least one character.
      if(string.IsNullOrEmpty(text))
        throw new ArgumentNullException("Header/Footer Text property must contain text.");

      m_text = text;
      m_textStyle = textStyle;
    }
  }

  /// <summary>
  /// A footer definition that adds a bottom margin and marks its artifacts with the Footer subtype.
  /// </summary>
  public sealed class FooterDefinition : HeaderFooterDefinition
  {
    private double m_bottomMargin;

    public FooterDefinition()
    {
    }

    public double BottomMargin
    {
      get { return m_bottomMargin; }

      set
      {
        // The margin must be finite and not negative; an unchanged value returns early without
        // marking the definition dirty.
        if(double.IsNaN(value) || double.IsInfinity(value))
          throw new ArgumentOutOfRangeException("FooterDefinition's BottomMargin must be finite.");

        if(value < 0)
          throw new ArgumentOutOfRangeException("FooterDefinition's BottomMargin must be greater than or equal to 0.");

        if(m_bottomMargin == value)
          return;

        m_bottomMargin = value;
        m_isDirty = true;
      }
    }

    internal override NameToken ArtifactSubtype
    {
      get
      {
        return NameToken.Footer;
      }
    }

    internal override HeaderFooterDefinition Clone()
    {
      // The object initializer goes through the BottomMargin setter, so the copied margin is
      // checked again.
      var clone = new FooterDefinition() { BottomMargin = this.BottomMargin };
      this.CloneBaseProperties(clone);

      return clone;
    }

    internal override double GetLoadedHeight(Page page, Rectangle bounds)
    {
      if(page == null)
        throw new ArgumentNullException("page");

      // The footer's height is measured from the top of its bounds to the page height. For
      // example, a page 792 tall with bounds whose Top is 750 gives 42.
      return page.Size.Height - bounds.Top;
    }

    internal static HeaderFooterDefinition MergeLoaded(Page page, IList<HeaderFooter> fragments)
    {
      // The loaded fragments are merged into a new, empty FooterDefinition by the shared base
      // helper.
      return HeaderFooterDefinition.MergeLoaded(page, fragments, new FooterDefinition());
    }

    /// <summary>
    /// Two footers are equivalent when they are the same object, or when both are FooterDefinitions
    /// whose base properties are equivalent and whose bottom margins are equal.
    /// </summary>
    internal override bool IsEquivalentTo(HeaderFooterDefinition other)
    {
      if(object.ReferenceEquals(this, other))
        return true;

      var otherFooter = other as FooterDefinition;
      if(otherFooter == null)
        return false;

      return base.IsEquivalentTo(otherFooter) && (this.BottomMargin == otherFooter.BottomMargin);
    }
  }
}
