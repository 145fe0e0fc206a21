/*
 * Models page content operators: begin text (BT), character spacing (Tc), and fill and stroke
 * colours in CMYK (k, K), gray (g, G) and RGB (rg). Each can be built either from the operand
 * tokens parsed before its keyword, which are checked for count and NumberToken type, or directly
 * from numbers. ToString writes the operands followed by the keyword, as in a content stream, and
 * Accept passes the instance to the visitor method for its type. The colour operators also keep a
 * Color produced by the matching device colour space class.
 */
using System;
using Generic = System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class BeginTextOperator : PageContentOperator
  {
    /// <summary>
    /// The private constructor makes this the only object of the class; BT takes no operands, so
    /// one shared instance serves every use.
    /// </summary>
    internal static readonly BeginTextOperator Instance = new BeginTextOperator();

    private BeginTextOperator() : base() { }

    public override string ToString()
    {
      return "BT";
    }

    /// <summary>
    /// DebuggerStepThrough makes the debugger step over this dispatch and go straight into the
    /// visitor.
    /// </summary>
    [DebuggerStepThrough]
    internal override void Accept(IPageContentOperatorVisitor visitor)
    {
      visitor.VisitBeginTextOperator(this);
    }
  }

  internal sealed class CharacterSpacingOperator : PageContentOperator
  {
    internal CharacterSpacingOperator(Generic.IList<IToken> parameters)
    {
      if(parameters == null)
        throw new ArgumentNullException("parameters");
      // The count is checked before the type, so both failures throw ArgumentException. Example: a
      // single NumberToken 5 gives Spacing 5, and ToString returns "5 Tc".
      if(parameters.Count != 1)
        throw new ArgumentException("A Tc CharacterSpacingOperator must have 1 parameter, ex : 5 Tc.", "parameters");

      var numberToken = parameters[0] as NumberToken;
      if(numberToken == null)
        throw new ArgumentException("A Tc CharacterSpacingOperator must contain a NumberToken for the spacing.", "parameters");

      this.Spacing = numberToken.Data;
    }

    internal CharacterSpacingOperator(double value)
    {
      // No validation here, so any double is accepted, including negatives.
      this.Spacing = value;
    }

    internal double Spacing
    {
      get;
      private set;
    }

    public override string ToString()
    {
      return string.Format("{0} {1}", this.Spacing, "Tc");
    }

    [DebuggerStepThrough]
    internal override void Accept(IPageContentOperatorVisitor visitor)
    {
      visitor.VisitCharacterSpacingOperator(this);
    }
  }

  internal sealed class ColorFillCMYK : PageContentOperator
  {
    internal ColorFillCMYK(Generic.IList<IToken> parameters)
    {
      if(parameters == null)
        throw new ArgumentNullException("parameters");
      if(parameters.Count != 4)
        throw new ArgumentException("A k ColorFillCMYK must have 4 parameters, ex : 0.8 0.6 1 1 k.", "parameters");
      // All tests every element; a null element fails the is test and throws like a wrong type.
      if(!parameters.All(p => p is NumberToken))
        throw new ArgumentException("A k ColorFillCMYK must have 4 NumberToken parameters.", "parameters");

      // After the All check these casts cannot fail. The four components keep the operands as
      // written, and ToString echoes them, as in "0.8 0.6 1 1 k".
      this.Cyan = ((NumberToken)parameters[0]).Data;
      this.Magenta = ((NumberToken)parameters[1]).Data;
      this.Yellow = ((NumberToken)parameters[2]).Data;
      this.Black = ((NumberToken)parameters[3]).Data;

      // Color is derived from the same tokens through DeviceCMYKColorSpace, separately from the
      // raw components kept above.
      this.Color = DeviceCMYKColorSpace.ColorFromParameters(parameters);
    }

    internal ColorFillCMYK(double cyan, double magenta, double yellow, double black)
    {
      this.Cyan = cyan;
      this.Magenta = magenta;
      this.Yellow = yellow;
      this.Black = black;

      // The numeric constructor does no count, type or range check on its components.
      this.Color = DeviceCMYKColorSpace.ColorFromParameters(cyan, magenta, yellow, black);
    }

    internal double Cyan
    {
      get;
      private set;
    }

    internal double Magenta
    {
      get;
      private set;
    }

    internal double Yellow
    {
      get;
      private set;
    }

    internal double Black
    {
      get;
      private set;
    }

    internal Color Color
    {
      get;
      private set;
    }

    public override string ToString()
    {
      return string.Format("{0} {1} {2} {3} {4}", this.Cyan, this.Magenta, this.Yellow, this.Black, "k");
    }

    [DebuggerStepThrough]
    internal override void Accept(IPageContentOperatorVisitor visitor)
    {
      visitor.VisitColorFillCMYK(this);
    }
  }

  internal sealed class ColorStrokeCMYK : PageContentOperator
  {
    /// <summary>
    /// Validation and storage match ColorFillCMYK; only the keyword K and the visitor method
    /// differ.
    /// </summary>
    internal ColorStrokeCMYK(Generic.IList<IToken> parameters)
    {
      if(parameters == null)
        throw new ArgumentNullException("parameters");
      if(parameters.Count != 4)
        throw new ArgumentException("A K ColorStrokeCMYK must have 4 parameters, ex : 0.8 0.6 1 1 K.", "parameters");
      if(!parameters.All(p => p is NumberToken))
        throw new ArgumentException("A K ColorStrokeCMYK must have 4 NumberToken parameters.", "parameters");

      this.Cyan = ((NumberToken)parameters[0]).Data;
      this.Magenta = ((NumberToken)parameters[1]).Data;
      this.Yellow = ((NumberToken)parameters[2]).Data;
      this.Black = ((NumberToken)parameters[3]).Data;

      this.Color = DeviceCMYKColorSpace.ColorFromParameters(parameters);
    }

    internal ColorStrokeCMYK(double cyan, double magenta, double yellow, double black)
    {
      this.Cyan = cyan;
      this.Magenta = magenta;
      this.Yellow = yellow;
      this.Black = black;

      this.Color = DeviceCMYKColorSpace.ColorFromParameters(cyan, magenta, yellow, black);
    }

    internal double Cyan
    {
      get;
      private set;
    }

    internal double Magenta
    {
      get;
      private set;
    }

    internal double Yellow
    {
      get;
      private set;
    }

    internal double Black
    {
      get;
      private set;
    }

    internal Color Color
    {
      get;
      private set;
    }

    public override string ToString()
    {
      return string.Format("{0} {1} {2} {3} {4}", this.Cyan, this.Magenta, this.Yellow, this.Black, "K");
    }

    [DebuggerStepThrough]
    internal override void Accept(IPageContentOperatorVisitor visitor)
    {
      visitor.VisitColorStrokeCMYK(this);
    }
  }

  internal sealed class ColorFillGray : PageContentOperator
  {
    internal ColorFillGray(Generic.IList<IToken> parameters)
    {
      if(parameters == null)
        throw new ArgumentNullException("parameters");
      if(parameters.Count != 1)
        throw new ArgumentException("A g ColorFillGray must have 1 parameter, ex : 0 g.", "parameters");
      // Exactly one operand is allowed, and it must be a NumberToken.
      if(!(parameters[0] is NumberToken))
        throw new ArgumentException("A g ColorFillGray must have 1 NumberToken parameter.", "parameters");

      this.Gray = ((NumberToken)parameters[0]).Data;

      // Gray keeps the raw operand, while Color comes from DeviceGrayColorSpace.
      this.Color = DeviceGrayColorSpace.ColorFromParameters(parameters);
    }

    internal ColorFillGray(double gray)
    {
      this.Gray = gray;

      this.Color = DeviceGrayColorSpace.ColorFromParameters(gray);
    }

    internal double Gray
    {
      get;
      private set;
    }

    internal Color Color
    {
      get;
      private set;
    }

    public override string ToString()
    {
      return string.Format("{0} {1}", this.Gray, "g");
    }

    [DebuggerStepThrough]
    internal override void Accept(IPageContentOperatorVisitor visitor)
    {
      visitor.VisitColorFillGray(this);
    }
  }

  internal sealed class ColorStrokeGray : PageContentOperator
  {
    /// <summary>
    /// Same checks as ColorFillGray; this operator writes G and visits as a stroke colour.
    /// </summary>
    internal ColorStrokeGray(Generic.IList<IToken> parameters)
    {
      if(parameters == null)
        throw new ArgumentNullException("parameters");
      if(parameters.Count != 1)
        throw new ArgumentException("A G ColorStrokeGray must have 1 parameter, ex : 0 G.", "parameters");
      if(!(parameters[0] is NumberToken))
        throw new ArgumentException("A G ColorStrokeGray must have 1 NumberToken parameter.", "parameters");

      this.Gray = ((NumberToken)parameters[0]).Data;

      this.Color = DeviceGrayColorSpace.ColorFromParameters(parameters);
    }

    internal ColorStrokeGray(double gray)
    {
      this.Gray = gray;

      this.Color = DeviceGrayColorSpace.ColorFromParameters(gray);
    }

    internal double Gray
    {
      get;
      private set;
    }

    internal Color Color
    {
      get;
      private set;
    }

    public override string ToString()
    {
      return string.Format("{0} {1}", this.Gray, "G");
    }

    [DebuggerStepThrough]
    internal override void Accept(IPageContentOperatorVisitor visitor)
    {
      visitor.VisitColorStrokeGray(this);
    }
  }

  internal sealed class ColorFillRGB : PageContentOperator
  {
    internal ColorFillRGB(Generic.IList<IToken> parameters)
    {
      if(parameters == null)
        throw new ArgumentNullException("parameters");
      if(parameters.Count != 3)
        throw new ArgumentException("A rg ColorFillRGB must have 3 parameters, ex : 0.8 0.6 1 rg.", "parameters");
      if(!parameters.All(p => p is NumberToken))
        throw new ArgumentException("A rg ColorFillRGB must have 3 NumberToken parameters.", "parameters");

      // The Color is built first, and Red, Green and Blue are then read back from it through
      // GetRGBFromColor. These properties and ToString therefore reflect the Color, not the
      // operand tokens directly.
      Color color = DeviceRGBColorSpace.ColorFromParameters(((NumberToken)parameters[0]).Data, ((NumberToken)parameters[1]).Data, ((NumberToken)parameters[2]).Data);

      double red, green, blue;
      Color.GetRGBFromColor(color, out red, out green, out blue);
      this.Red = red;
      this.Green = green;
      this.Blue = blue;

      this.Color = color;
    }

    /// <summary>
    /// Chains to the Color constructor, so the numeric path and the token path both read their
    /// components back from the Color.
    /// </summary>
    internal ColorFillRGB(double red, double green, double blue)
      : this(DeviceRGBColorSpace.ColorFromParameters(red, green, blue))
    {
    }

    internal ColorFillRGB(Color color)
    {
      double red, green, blue;
      Color.GetRGBFromColor(color, out red, out green, out blue);
      this.Red = red;
      this.Green = green;
      this.Blue = blue;

      this.Color = color;
    }

    internal double Red
    {
      get;
      private set;
    }

    internal double Green
    {
      get;
      private set;
    }

    internal double Blue
    {
      get;
      private set;
    }

    internal Color Color
    {
      get;
      private set;
    }

    public override string ToString()
    {
      // Writes the read-back components followed by rg.
      return string.Format("{0} {1} {2} {3}", this.Red, this.Green, this.Blue, "rg");
    }

    [DebuggerStepThrough]
    internal override void Accept(IPageContentOperatorVisitor visitor)
    {
      visitor.VisitColorFillRGB(this);
    }
  }
}
