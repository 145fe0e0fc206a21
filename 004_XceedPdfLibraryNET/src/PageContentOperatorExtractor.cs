/*
 * Turns a content stream's bytes into a lazy sequence of operator objects. FromStream returns
 * nothing for image streams and decodes streams with no subtype or a Form subtype; it throws for
 * any other subtype. FromBytes scans the tokens, collecting operands until an operator token
 * arrives. It then builds that operator through CreatePageContentOperator and clears the operands.
 * Operator names the switch does not know produce nothing but still consume their operands, and
 * inline images become operators of their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
	internal static class PageContentOperatorExtractor
	{
		/// <summary>
		/// Not an iterator, so the argument and subtype checks run at the call, while reading the
		/// decoded operators waits for enumeration.
		/// </summary>
		internal static IEnumerable<PageContentOperator> FromStream( StreamToken streamToken )
		{
			if( streamToken == null )
				throw new ArgumentNullException( "streamToken" );

			// Skip de streams that are image objects
			if( ImageObjectDictionary.IsImageObjectDictionary( streamToken.StreamDictionary ) == true )
				return Enumerable.Empty<PageContentOperator>();

			// Handle de streams that are Form objects
			NameToken subType = null;
			IToken subTypeToken;
			// A Subtype that is present but not a name is rejected.
			if( streamToken.StreamDictionary.TryGetValue( NameToken.Subtype, out subTypeToken ) == true )
			{
				subType = subTypeToken as NameToken;
				if( subType == null )
					throw new ArgumentException( "SubType for StreamDictionary is unknown", "streamToken" );
			}

			// A stream without a Subtype is treated like a Form.
			if( ( subType == null ) || ( subType.Equals( NameToken.Form ) == true ) )
				return FromBytes( streamToken.Decode() );

			throw new NotSupportedException( "SubType " + subType.Data + " for StreamToken is unsupported" );
		}

		/// <summary>
		/// Names match case-sensitively, and operators without operands return shared instances.
		/// Any name not listed returns null, which FromBytes skips.
		/// </summary>
		private static PageContentOperator CreatePageContentOperator( string operatorType, IList<IToken> parameters )
		{
			switch( operatorType )
			{
				case "q":
					return SaveGraphicStateOperator.Instance;
				case "Q":
					return RestoreGraphicStateOperator.Instance;
				case "BT":
					return BeginTextOperator.Instance;
				case "ET":
					return EndTextOperator.Instance;
				case "Tm":
					return new TextMatrixOperator( parameters );
				case "Tf":
					return new TextFontAndSizeOperator( parameters );
				case "cm":
					return new ConcatenateMatrixOperator( parameters );
				case "Td":
					return new MoveTextPositionOperator( parameters );
				case "TD":
					return new MoveTextPositionAndSetLeadingOperator( parameters );
				case "TL":
					return new TextLeadingOperator( parameters );
				case "T*":
					return MoveToNextLineOperator.Instance;
				case "'":
					return new MoveToNextLineShowTextOperator( parameters );
				case "\"":
					return new MoveToNextLineShowTextWithCharacterAndWordSpacingOperator( parameters );
				case "Tc":
					return new CharacterSpacingOperator( parameters );
				case "Tw":
					return new WordSpacingOperator( parameters );
				case "Tz":
					return new HorizontalScalingOperator( parameters );
				case "Tj":
					return new ShowTextOperator( parameters );
				case "TJ":
					return new ShowTextWithPositioningOperator( parameters );
				case "Tr":
					return new TextRenderingModeOperator( parameters );
				case "Ts":
					return new TextRiseOperator( parameters );
				case "Do":
					return new DrawObjectOperator( parameters );
				case "rg":
					return new ColorFillRGB( parameters );
				case "RG":
					return new ColorStrokeRGB( parameters );
				case "g":
					return new ColorFillGray( parameters );
				case "G":
					return new ColorStrokeGray( parameters );
				case "k":
					return new ColorFillCMYK( parameters );
				case "K":
					return new ColorStrokeCMYK( parameters );
				case "cs":
					return new ColorFillColorSpace( parameters );
				case "sc":
					return new ColorFillFromColorSpace( parameters );
				case "scn":
					return new ColorFillFromColorSpaceComplex( parameters );
				case "CS":
					return new ColorStrokeColorSpace( parameters );
				case "SC":
					return new ColorStrokeFromColorSpace( parameters );
				case "SCN":
					return new ColorStrokeFromColorSpaceComplex( parameters );
				case "c":
					return new PathBezierCurveWithDualControlPointOperator( parameters );
				case "v":
					return new PathBezierCurveWithEndControlPointOperator( parameters );
				case "y":
					return new PathBezierCurveWithStartControlPointOperator( parameters );
				case "W*":
					return PathClippingOperator.EvenOdd;
				case "W":
					return PathClippingOperator.NonZeroWindingNumber;
				case "s":
					return PathCloseAndStrokeOperator.Instance;
				case "b*":
					return PathCloseFillAndStrokeOperator.EvenOdd;
				case "b":
					return PathCloseFillAndStrokeOperator.NonZeroWindingNumber;
				case "h":
					return PathCloseOperator.Instance;
				case "B*":
					return PathFillAndStrokeOperator.EvenOdd;
				case "B":
					return PathFillAndStrokeOperator.NonZeroWindingNumber;
				case "f*":
					return PathFillOperator.EvenOdd;
				case "F":
				// Both names give the same nonzero winding fill.
				case "f":
					return PathFillOperator.NonZeroWindingNumber;
				case "J":
					return new PathLineCapStyleOperator( parameters );
				case "d":
					return new PathLineDashPatternOperator( parameters );
				case "j":
					return new PathLineJoinStyleOperator( parameters );
				case "M":
					return new PathLineMiterLimitOperator( parameters );
				case "l":
					return new PathLineToOperator( parameters );
				case "m":
					return new PathMoveToOperator( parameters );
				case "re":
					return new PathRectOperator( parameters );
				case "S":
					return PathStrokeOperator.Instance;
				case "w":
					return new PathStrokeWidthOperator( parameters );
				case "n":
					return PathNoStrokeNoFillOperator.Instance;
				case "gs":
					return new GraphicsStateParameterOperator( parameters );
				case "BMC":
					return new BeginMarkedContentOperator( parameters );
				case "BDC":
					// A BDC with a single name operand becomes a plain marked-content begin with
					// that tag; any other operand list goes to the properties form.
					if( parameters.Count == 1 )
					{
						NameToken nameToken = parameters[ 0 ] as NameToken;

						if( nameToken != null )
							return new BeginMarkedContentOperator( nameToken.Data );
					}

					return new BeginPropertiesMarkedContentOperator( parameters );

				case "EMC":
					return EndMarkedContentOperator.Instance;

				case "MP":
					return new MarkedContentPointOperator( parameters );
				case "DP":
					return new PropertiesMarkedContentPointOperator( parameters );

				default:
					return null;
			}
		}

		internal static IEnumerable<PageContentOperator> FromBytes( byte[] bytes )
		{
			// FromBytes is an iterator, so this check only throws once enumeration starts, not at
			// the call.
			if( bytes == null )
				throw new ArgumentNullException( "bytes" );

			DocumentScanner documentScanner = new DocumentScanner( bytes );
			List<IToken> parameters = new List<IToken>();

			while( documentScanner.MoveNext( true ) == true )
			{
				// Comments are skipped without touching the collected operands.
				if( documentScanner.CurrentToken is CommentToken )
					continue;

				OperatorToken operatorToken = documentScanner.CurrentToken as OperatorToken;

				if( operatorToken != null )
				{
					PageContentOperator operator_ = CreatePageContentOperator( operatorToken.Data, parameters );
					// The same list object is reused and cleared right after construction, so an
					// operator that kept the reference would see it empty.
					parameters.Clear();

					if( operator_ != null )
						yield return operator_;
				}
				else
				{
					// Any token that is neither an operator nor an inline image is kept as an
					// operand for the next operator.
					InlineImageToken imageToken = documentScanner.CurrentToken as InlineImageToken;

					if( imageToken != null )
					{
						// Operands collected before an inline image are discarded.
						parameters.Clear();
						yield return new InlineImageOperator( imageToken.Dictionary, imageToken.Data );
					}
					else
						parameters.Add( documentScanner.CurrentToken );
				}
			}
		}
	}
}
