/*
 * Holds how a button icon is scaled and placed: when it scales, whether it fits the bounds,
 * whether it keeps its aspect ratio, and the share of spare space left on the left and at the
 * bottom. GetIconFit builds an instance from a dictionary, starting from the same defaults as the
 * public constructor and overriding only entries that are present with the expected token type.
 * Every property setter marks the instance dirty, even when the value is unchanged, and
 * WriteDictionary writes all settings back and clears that flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
	/// <summary>
	/// Represents an IconFit.
	/// </summary>
	public class IconFit
	{
		/// <summary>
		/// These defaults are shared by the public constructor and GetIconFit, so an empty
		/// dictionary reads back as an icon that always scales proportionally and is centred.
		/// </summary>
		private const IconScaleBehavior DefaultScaleBehavior = IconScaleBehavior.Always;
		private const bool DefaultIsFitToBounds = false;
		private const bool DefaultIsProportionalScaling = true;
		private const double DefaultHorizontalAnchor = 0.5;
		private const double DefaultVerticalAnchor = 0.5;

		/// <summary>
		/// Initializes a new instance of the IconFit class with is default values which are :
		/// ScaleBehavior = Always.
		/// IsFitToBounds = false.
		/// IsProportionalScaling = true.
		/// HorizontalAnchor = 0.5d.
		/// VerticalAnchor = 0.5d.
		/// </summary>
		public IconFit()
		{
			m_scaleBehavior = DefaultScaleBehavior;
			m_isFitToBounds = DefaultIsFitToBounds;
			m_isProportionalScaling = DefaultIsProportionalScaling;
			m_horizontalAnchor = DefaultHorizontalAnchor;
			m_verticalAnchor = DefaultVerticalAnchor;
		}

		/// <summary>
		/// Initializes a new instance of the IconFit class.
		/// </summary>
		/// <param name="scaleBehavior">Specifies in which condition the icon will be scaled.</param>
		/// <param name="isFitToBounds">Specifies if the icon should fit in it's containing bounds.</param>
		/// <param name="isProportionalScaling">Specifies if the icon should maintain its aspect ratio when scaled.</param>
		/// <param name="horizontalAnchor">Specifies the fractional portion of the space that is to be left empty on the left.</param>
		/// <param name="verticalAnchor">Specifies the fractional portion of the space that is to be left empty on the bottom.</param>
		internal IconFit(IconScaleBehavior scaleBehavior, bool isFitToBounds, bool isProportionalScaling, double horizontalAnchor, double verticalAnchor)
		{
			// Stores the values as given; unlike the anchor setters, it does not check the 0 to 1
			// range.
			m_scaleBehavior = scaleBehavior;
			m_isFitToBounds = isFitToBounds;
			m_isProportionalScaling = isProportionalScaling;
			m_horizontalAnchor = horizontalAnchor;
			m_verticalAnchor = verticalAnchor;
		}

		/// <summary>
		/// Gets or sets value describing if the icon should fit in it's containing bounds.
		/// </summary>
		public bool IsFitToBounds
		{
			get
			{
				return m_isFitToBounds;
			}
			set
			{
				m_isFitToBounds = value;
				m_isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets value describing if the icon should maintain its aspect ratio when scaled.
		/// </summary>
		public bool IsProportionalScaling
		{
			get
			{
				return m_isProportionalScaling;
			}
			set
			{
				m_isProportionalScaling = value;
				m_isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets value describing the fractional portion of the space that is to be left empty on the left.
		/// </summary>
		public double HorizontalAnchor
		{
			get
			{
				return m_horizontalAnchor;
			}
			set
			{
				// 0 leaves no space on the left and 1 leaves all of it there, so 0.5 centres the
				// icon; values outside 0 to 1 throw before anything changes.
				if (value < 0)
					throw new ArgumentOutOfRangeException( "Horizontal Anchor must be greater than 0." );
				if (value > 1)
					throw new ArgumentOutOfRangeException( "Horizontal Anchor must be lower than 1." );
				m_horizontalAnchor = value;
				m_isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets value describing in which condition the icon will be scaled.
		/// </summary>
		public IconScaleBehavior ScaleBehavior
		{
			get
			{
				return m_scaleBehavior;
			}
			set
			{
				m_scaleBehavior = value;
				m_isDirty = true;
			}
		}

		/// <summary>
		/// Gets or sets value describing the fractional portion of the space that is to be left empty on the bottom.
		/// </summary>
		public double VerticalAnchor
		{
			get
			{
				return m_verticalAnchor;
			}
			set
			{
				// Same range rule as HorizontalAnchor, measured from the bottom.
				if (value < 0)
					throw new ArgumentOutOfRangeException( "Vertical Anchor must be greater than 0." );
				if (value > 1)
					throw new ArgumentOutOfRangeException( "Vertical Anchor must be lower than 1." );
				m_verticalAnchor = value;
				m_isDirty = true;
			}
		}

		internal static IconFit GetIconFit(IDictionary<NameToken, IToken> dict)
		{
			if (dict == null)
				throw new ArgumentNullException("dict");

			IconScaleBehavior scaleBehavior = IconFit.DefaultScaleBehavior;
			bool isFitToBounds = IconFit.DefaultIsFitToBounds;
			bool isProportionalScaling = IconFit.DefaultIsProportionalScaling;
			double horizontalAnchor = IconFit.DefaultHorizontalAnchor;
			double verticalAnchor = IconFit.DefaultVerticalAnchor;

			IToken scaleWhen;
			if (dict.TryGetValue(NameToken.ScaleWhen, out scaleWhen))
			{
				NameToken scaleWhenName = scaleWhen as NameToken;
				if (scaleWhenName != null)
				{
					// A name other than A, B, S or N throws rather than keeping the default.
					scaleBehavior = GetScaleBehavior(scaleWhenName.Data);
				}
			}

			IToken fitBounds;
			if (dict.TryGetValue(NameToken.FitBounds, out fitBounds))
			{
				BooleanToken fitBoundsValue = fitBounds as BooleanToken;
				if (fitBoundsValue != null)
				{
					// Any other token type leaves the default of false.
					isFitToBounds = fitBoundsValue.Equals(BooleanToken.True);
				}
			}

			IToken style;
			if (dict.TryGetValue(NameToken.Style, out style))
			{
				NameToken styleName = style as NameToken;
				if (styleName != null)
				{
					// A Style of A is read as non-proportional scaling; any other name keeps
					// scaling proportional.
					isProportionalScaling = styleName.Data != "A";
				}
			}

			IToken anchor;
			if (dict.TryGetValue(NameToken.Anchor, out anchor))
			{
				ArrayToken anchorArray = anchor as ArrayToken;
				if (anchorArray != null)
				{
					// The array must hold exactly two numbers, each between 0 and 1, or the whole
					// read fails; for example [0 1] leaves no space on the left and all spare
					// vertical space below, placing the icon top-left.
					var invalidArray = anchorArray.Length != 2 ||
						!anchorArray.Data.All(item =>
						{
							NumberToken itemNumber = item as NumberToken;
							return itemNumber != null &&
								itemNumber.Data >= 0 && itemNumber.Data <= 1;
						});

					if (invalidArray)
						throw new InvalidDataException( "IconFit Anchor should contain 2 NumberTokens ranging from 0 to 1." );

					// These casts succeed because the check above proved both items are
					// NumberTokens.
					horizontalAnchor = ((NumberToken)anchorArray.Data[0]).Data;
					verticalAnchor = ((NumberToken)anchorArray.Data[1]).Data;
				}
			}

			return new IconFit(scaleBehavior, isFitToBounds, isProportionalScaling, horizontalAnchor, verticalAnchor);
		}

		internal void WriteDictionary(IDictionary<NameToken, IToken> dict)
		{
			if (dict == null)
				throw new ArgumentNullException("dict");

			// FitBounds, Anchor and ScaleWhen are always written, but Style only when proportional
			// scaling is off, so the proportional case relies on Style being absent when read
			// back.
			dict[NameToken.FitBounds] = IsFitToBounds ? BooleanToken.True : BooleanToken.False;
			if (!IsProportionalScaling)
			{
				dict[NameToken.Style] = new NameToken("A");
			}
			else
			{
				dict.Remove(NameToken.Style);
			}
			dict[NameToken.Anchor] = new ArrayToken(new List<IToken>()
			{
				new NumberToken(HorizontalAnchor),
				new NumberToken(VerticalAnchor)
			});
			dict[NameToken.ScaleWhen] = GetNameTokenFromScaleBehavior(ScaleBehavior);

			// Clearing the flag after writing marks the dictionary as matching the current
			// settings.
			m_isDirty = false;
		}

		internal bool IsDirty()
		{
			return m_isDirty;
		}

		/// <summary>
		/// Maps the single-letter ScaleWhen names; GetNameTokenFromScaleBehavior is the reverse
		/// mapping used when writing.
		/// </summary>
		private static IconScaleBehavior GetScaleBehavior(string scaleWhen)
		{
			switch (scaleWhen)
			{
				case "A":
					return IconScaleBehavior.Always;
				case "B":
					return IconScaleBehavior.IconTooBig;
				case "S":
					return IconScaleBehavior.IconTooSmall;
				case "N":
					return IconScaleBehavior.Never;
				default:
					throw new InvalidDataException( "the ScaleWhen of " + scaleWhen + " is not valid." );
			}
		}

		private static NameToken GetNameTokenFromScaleBehavior(IconScaleBehavior scaleBehavior)
		{
			switch (scaleBehavior)
			{
				case IconScaleBehavior.Always:
					return NameToken.Always;
				case IconScaleBehavior.IconTooBig:
					return NameToken.TooBig;
				case IconScaleBehavior.IconTooSmall:
					return NameToken.TooSmall;
				case IconScaleBehavior.Never:
					return NameToken.Never;
				default:
					throw new InvalidDataException( "the ScaleWhen of " + scaleBehavior.ToString() + " is not valid." );
			}
		}

		private IconScaleBehavior m_scaleBehavior;
		private bool m_isFitToBounds;
		private bool m_isProportionalScaling;
		private double m_horizontalAnchor;
		private double m_verticalAnchor;
		private bool m_isDirty;
	}
}
