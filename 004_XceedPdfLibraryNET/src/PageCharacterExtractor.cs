/*
 * Turns a page's text objects into per-character records with location, bounding box and point
 * size, then derives a reading order from them. GetCharacters walks text objects, their segments
 * and strings in content order. It passes one graphics state by ref so each glyph's advance moves
 * the text matrix for the next glyph, then drops spaces that start a new line.
 * GetOrderedCharacters groups horizontal characters into lines by vertical closeness, sorts each
 * line left to right, then appends the rotated characters. It also builds the map
 * TryGetOrderedCharacterIndex reads. Both lists are computed on first request and reused
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
	// Internal for now until API design has advanced
	// For TextExtraction this is a refactoring, but character drill-down looks
	// like API to build for future
	internal sealed class PageCharacterExtractor
	{
		/// <summary>
		/// Every argument is required; the text objects stay inside the Lazy and are only evaluated
		/// when characters are first requested.
		/// </summary>
		internal PageCharacterExtractor(
			Lazy<ReadOnlyCollection<TextObject>> textObjects,
			IFontProvider fontProvider,
			IPageSpace pageSpace,
			IUserSpace userSpace,
			IndirectObjectReference objectReference )
		{
			if( textObjects == null )
				throw new ArgumentNullException( "textObjects" );
			if( fontProvider == null )
				throw new ArgumentNullException( "fontProvider" );
			if( pageSpace == null )
				throw new ArgumentNullException( "pageSpace" );
			if( userSpace == null )
				throw new ArgumentNullException( "userSpace" );
			if( objectReference == null )
				throw new ArgumentNullException( "objectReference" );

			this.FontProvider = fontProvider;
			this.PageSpace = pageSpace;
			this.UserSpace = userSpace;
			this.ObjectReference = objectReference;

			this.m_textObjects = textObjects;
		}

		/// <summary>
		/// Characters in content-stream order with line-starting spaces removed; null until
		/// GetCharacters first runs.
		/// </summary>
		private List<PageCharacter> Characters
		{
			get;
			set;
		}

		private List<PageCharacter> OrderedCharacters
		{
			get;
			set;
		}

		/// <summary>
		/// Maps each character's source identity (text object, segment, string and byte range) to
		/// its position in OrderedCharacters; built together with that list.
		/// </summary>
		private Dictionary<PageCharacterKey, int> OrderedCharacterIndexes
		{
			get;
			set;
		}

		private IFontProvider FontProvider
		{
			get;
		}

		private IPageSpace PageSpace
		{
			get;
		}

		private IndirectObjectReference ObjectReference
		{
			get;
		}

		private readonly Lazy<ReadOnlyCollection<TextObject>> m_textObjects;

		private ReadOnlyCollection<TextObject> TextObjects
		{
			get
			{
				return this.m_textObjects.Value;
			}
		}

		private IUserSpace UserSpace
		{
			get;
		}

		/// <summary>
		/// Decodes one text string's bytes into characters and moves the state past each glyph.
		/// Because state is passed by ref, the caller gets the advanced text matrix back and hands
		/// it to the next string. Throws when the style has no font.
		/// </summary>
		internal static IEnumerable<PageCharacter> ExtractCharacters(TextObject textObject, TextSegmentObject textSegment, TextStringObject textString, TextStyle textStyle, IPageSpace pageSpace, ref IGraphicsState state)
		{
			Font font = textStyle.Font ?? throw new InvalidOperationException( "The font is not set." );

			double pointSize = textStyle.FontSize;
			double horizontalScaling = state.TextHorizontalScaling;
			byte[] bytes = textString.CharacterCodes.Data;
			List<PageCharacter> results = new List<PageCharacter>();

			if( textString.Offset.HasValue == true )
			{
				// Positive offsets shift the pen left before the first glyph, e.g. offset 250 at
				// 10 pt with scaling 1 gives a translation of -2.5.
				double offset = -textString.Offset.Value / 1000 * pointSize * horizontalScaling;
				state = state.SetTextMatrix( Matrix.Identity.SetTranslateX( offset ).Multiply( state.TextMatrix ) );
			}

			// The font decides how many bytes make up one code, so i advances by that count and
			// each character records its start and end byte index within the string.
			for( int i = 0; i < bytes.Length; )
			{
				int numBytes;
				int characterCode = font.GetCharacterFromBytes( bytes, i, out numBytes );
				results.Add( GenerateCharacter( characterCode, textObject, textSegment, textString, i, i + numBytes, textStyle, pageSpace, ref state ) );
				i += numBytes;
			}

			return results;
		}

		/// <summary>
		/// Extracts once; later calls return the same list instance, so callers share it.
		/// </summary>
		internal List<PageCharacter> GetCharacters()
		{
			if( this.Characters == null == true )
			{
				IEnumerable<PageCharacter> characters = ExtractCharacters( this.TextObjects, this.FontProvider, this.PageSpace, this.UserSpace, this.ObjectReference );
				this.Characters = GetPageCharactersWithoutStartingLineSpaces( characters );
			}

			return this.Characters;
		}

		internal List<PageCharacter> GetOrderedCharacters()
		{
			if( this.OrderedCharacters == null == true )
			{
				// /Rotate values of 90 and 270 are clockwise rotate and those pages will have
				// TextObject characters returned with a transform that indicates to the rendering
				// library that the characters are up or down instead of reading characters from left to right,
				// but the text return by the PageCharacter.PdfLocation remains in the
				// horizontal direction. So we have to seperate out those cases to handle
				// them separately.
				List<PageCharacter> horizontalCharacters = new List<PageCharacter>();
				List<PageCharacter> upCharacters = new List<PageCharacter>();
				List<PageCharacter> downCharacters = new List<PageCharacter>();

				foreach( PageCharacter character in this.GetCharacters() )
				{
					if( character.IsRotatedUp == true )
						upCharacters.Add( character );
					else if( character.IsRotatedDown == true )
						downCharacters.Add( character );
					else
						horizontalCharacters.Add( character );
				}

				// all lines are horizontal or grouped by their rotated orientation
				List<List<PageCharacter>> lines = new List<List<PageCharacter>>();
				//sort the characters from top to bottom of page (line by line)
				foreach( PageCharacter character in horizontalCharacters.OrderByDescending( c => c.PdfLocation.Y ) )
				{
					// Characters arrive by descending PDF Y, top of page first, so lines are
					// created top to bottom. Each character is compared only with the first
					// character of every existing line and joins the first line that matches.
					bool characterAddedToLine = false;
					foreach( List<PageCharacter> currentLine in lines )
					{
						PageCharacter firstLineCharacter = currentLine[ 0 ];
						double yDifference = Math.Abs( character.PdfLocation.Y - firstLineCharacter.PdfLocation.Y );
						double minPointSize = Math.Min( character.PointSize, firstLineCharacter.PointSize );
						// A 10 pt and a 12 pt character at Y 700 and 692 differ by 8, which is
						// within 8.5, so they share a line; at Y 691 the second character would
						// start a new line.
						if( yDifference <= ( minPointSize * 0.85 ) )
						{
							currentLine.Add( character );
							characterAddedToLine = true;
							break;
						}
					}

					if( characterAddedToLine == false )
						lines.Add( new List<PageCharacter>() { character } );
				}

				//sort the lines left to right since they may be stored in weird order at the page object stream level
				foreach( List<PageCharacter> line in lines )
				{
					// List.Sort is not stable, so characters with equal left edges may swap
					// places.
					line.Sort( ( PageCharacter a, PageCharacter b ) => a.Bounds.Left.CompareTo( b.Bounds.Left ) );
				}

				List<PageCharacter> orderedCharacters = new List<PageCharacter>( horizontalCharacters.Count );

				foreach( List<PageCharacter> line in lines )
				{
					orderedCharacters.AddRange( line );
				}

				// Rotated-down characters are read in columns from left to right, each top to
				// bottom; rotated-up ones follow, each column bottom to top. Both come after all
				// horizontal text.
				orderedCharacters.AddRange( downCharacters.OrderBy( c => c.PdfLocation.X ).ThenByDescending( c => c.PdfLocation.Y ) );
				orderedCharacters.AddRange( upCharacters.OrderBy( c => c.PdfLocation.X ).ThenBy( c => c.PdfLocation.Y ) );

				this.OrderedCharacters = orderedCharacters;
				// ToDictionary throws if two characters share the same text object, segment,
				// string and byte range.
				this.OrderedCharacterIndexes = this.OrderedCharacters.Select( ( character, index ) => new KeyValuePair<PageCharacterKey, int>( new PageCharacterKey( character ), index ) ).ToDictionary( x => x.Key, x => x.Value );
			}

			return this.OrderedCharacters;
		}

		/// <summary>
		/// Matches by where the character came from, not by its value or position, so a removed
		/// line-starting space yields false. Builds the ordered list first when the map is missing.
		/// </summary>
		internal bool TryGetOrderedCharacterIndex( PageCharacter character, out int index )
		{
			if( character == null == true )
				throw new ArgumentNullException( "character" );

			if( this.OrderedCharacterIndexes == null == true )
				GetOrderedCharacters();

			return this.OrderedCharacterIndexes.TryGetValue( new PageCharacterKey( character ), out index );
		}

		internal void Reset()
		{
			this.Characters = null;
			this.OrderedCharacters = null;
			this.OrderedCharacterIndexes = null;
		}

		/// <summary>
		/// Measures one glyph in fractions of an em and maps its box corners through the text
		/// rendering matrix into page space. It records the character, then moves the text matrix
		/// by the glyph's advance so the next glyph starts after it.
		/// </summary>
		private static PageCharacter GenerateCharacter( int characterCode, TextObject textObject, TextSegmentObject textSegment, TextStringObject textString, int startIndex, int endIndex, TextStyle textStyle, IPageSpace pageSpace, ref IGraphicsState state )
		{
			Font font = textStyle.Font;
			double pointSize = textStyle.FontSize;
			double wordSpacing = font.TryGetUnicode( characterCode, out string unicode ) == true && unicode == " " ? state.TextWordSpacing : 0;
			// 500 units of a 1000-unit em give a width of 0.5.
			double glyphWidth = font.GetCharacterWidth( characterCode ) / font.GetUnitsPerEm();
			if( pointSize > 0 )
				glyphWidth += ( state.TextCharacterSpacing + wordSpacing ) / pointSize;

			double glyphHeight;
			double glyphDescent;
			// Without ascent data the glyph is treated as one em tall with no descent.
			if( font.Ascent != 0 )
			{
				int unitsPerEm = font.GetUnitsPerEm();
				glyphHeight = font.Ascent / font.GetUnitsPerEm();
				glyphDescent = font.Descent / unitsPerEm;
			}
			else
			{
				glyphHeight = 1;
				glyphDescent = 0;
			}

			// A descent below zero adds its size to the ascent, so the box spans both.
			double glyphLineHeight = glyphHeight - glyphDescent;

			// Translate the text by the font height because the glyph origin is the bottom left
			Matrix glyphMatrix = Matrix.Identity.SetTranslateY( glyphHeight * pointSize ).Multiply( state.TextMatrix );

			// The corners run from the shifted origin down by the line height, so the box covers
			// ascent to descent and the glyph's width.
			Matrix matrix = state.SetTextMatrix( glyphMatrix ).TextRenderingMatrix;
			Point p1 = matrix.Multiply( new Point( 0, 0 ) ).ToPageSpace( pageSpace );
			Point p2 = matrix.Multiply( new Point( glyphWidth, 0 ) ).ToPageSpace( pageSpace );
			Point p3 = matrix.Multiply( new Point( 0, -glyphLineHeight ) ).ToPageSpace( pageSpace );
			Point p4 = matrix.Multiply( new Point( glyphWidth, -glyphLineHeight ) ).ToPageSpace( pageSpace );
			Rectangle boundingBox = FindBoundingBox( p1, p2, p3, p4 );
			//Calculate repositioned X and Y for PDF space location (used for sorting characters)
			Point location = state.TextRenderingMatrix.Multiply( new Point() );

			// Apply the width (with character spacing and/or word spacing, if any).
			PageCharacter character = new PageCharacter( characterCode, location, boundingBox, state.TextRenderingMatrix.ScaleY, textObject, textSegment, textString, startIndex, endIndex, textStyle );
			// 0.6 em at 10 pt with scaling 1 moves the text matrix 6 units.
			double offset = glyphWidth * pointSize * state.TextHorizontalScaling;
			state = state.SetTextMatrix( Matrix.Identity.SetTranslateX( offset ).Multiply( state.TextMatrix ) );
			return character;
		}

		/// <summary>
		/// The properties are typed object, so == compares references, and two keys match only when
		/// both characters come from the very same text object, segment and string instances with
		/// the same byte range.
		/// </summary>
		private readonly struct PageCharacterKey : IEquatable<PageCharacterKey>
		{
			internal PageCharacterKey( PageCharacter character )
			{
				this.TextObject = character.TextObject;
				this.TextSegment = character.TextSegment;
				this.TextString = character.TextString;
				this.StartIndex = character.TextStringStartIndex;
				this.EndIndex = character.TextStringEndIndex;
			}

			private object TextObject
			{
				get;
			}

			private object TextSegment
			{
				get;
			}

			private object TextString
			{
				get;
			}

			private int StartIndex
			{
				get;
			}

			private int EndIndex
			{
				get;
			}

			public static bool operator ==( PageCharacterKey key1, PageCharacterKey key2 )
			{
				return PageCharacterKey.Equals( key1, key2 );
			}

			public static bool operator !=( PageCharacterKey key1, PageCharacterKey key2 )
			{
				return !( key1 == key2 );
			}

			public static bool Equals( PageCharacterKey key1, PageCharacterKey key2 )
			{
				return ( key1.TextObject == key2.TextObject ) &&
					( key1.TextSegment == key2.TextSegment ) &&
					( key1.TextString == key2.TextString ) &&
					( key1.StartIndex == key2.StartIndex ) &&
					( key1.EndIndex == key2.EndIndex );
			}

			public override bool Equals( object obj )
			{
				return ( obj is PageCharacterKey ) && PageCharacterKey.Equals( this, (PageCharacterKey)obj );
			}

			public bool Equals( PageCharacterKey other )
			{
				return PageCharacterKey.Equals( this, other );
			}

			public override int GetHashCode()
			{
				// Overflow wraps in the default unchecked context, and null parts add zero.
				int hashCode = 17;
				hashCode = ( hashCode * 23 ) + ( this.TextObject?.GetHashCode() ?? 0 );
				hashCode = ( hashCode * 23 ) + ( this.TextSegment?.GetHashCode() ?? 0 );
				hashCode = ( hashCode * 23 ) + ( this.TextString?.GetHashCode() ?? 0 );
				hashCode = ( hashCode * 23 ) + this.StartIndex.GetHashCode();
				hashCode = ( hashCode * 23 ) + this.EndIndex.GetHashCode();
				return hashCode;
			}
		}

		private static Rectangle FindBoundingBox( Point corner1, Point corner2, Point corner3, Point corner4 )
		{
			double left = Math.Min( Math.Min( corner1.X, corner2.X ), Math.Min( corner3.X, corner4.X ) );
			double right = Math.Max( Math.Max( corner1.X, corner2.X ), Math.Max( corner3.X, corner4.X ) );
			double top = Math.Min( Math.Min( corner1.Y, corner2.Y ), Math.Min( corner3.Y, corner4.Y ) );
			double bottom = Math.Max( Math.Max( corner1.Y, corner2.Y ), Math.Max( corner3.Y, corner4.Y ) );
			return new Rectangle( left, top, right - left, bottom - top );
		}

		private static List<PageCharacter> GetPageCharactersWithoutStartingLineSpaces( IEnumerable<PageCharacter> characters )
		{
			// Find and remove spaces at beginning of lines based on x position of next character
			//     must exclude spaces that are at the beginning of the line because the 'Td' operator
			//     takes care of moving to the beginning of the line
			List<PageCharacter> nonLineStartingSpaceCharacters = new List<PageCharacter>();

			// previousCharacter is set in finally, so it also moves past dropped spaces. A second
			// space right after a dropped one is therefore on the same line as it and is kept.
			PageCharacter previousCharacter = null;
			foreach( PageCharacter current in characters )
			{
				try
				{
					// A space that is the very first character is always dropped.
					if( current.Value == " " )
					{
						if( previousCharacter == null )
							continue;

						double characterXYDifference;
						double minSize;
						// Rotated lines run vertically, so the distance across the line is
						// measured in X against glyph width. Otherwise it is measured in Y against
						// glyph height.
						if( ( current.IsRotatedUp == true ) || ( current.IsRotatedDown == true ) )
						{
							characterXYDifference = Math.Abs( current.PdfLocation.X - previousCharacter.PdfLocation.X );
							minSize = Math.Min( current.Bounds.Width, previousCharacter.Bounds.Width );
						}
						else
						{
							characterXYDifference = Math.Abs( current.PdfLocation.Y - previousCharacter.PdfLocation.Y );
							minSize = Math.Min( current.Bounds.Height, previousCharacter.Bounds.Height );
						}

						// With heights 10 and 12, a Y gap of 14 exceeds 9, so the space counts as
						// starting a new line and is dropped.
						if( characterXYDifference > ( minSize * 0.9 ) )
							continue;
					}

					nonLineStartingSpaceCharacters.Add( current );
				}
				finally
				{
					previousCharacter = current;
				}
			}

			return nonLineStartingSpaceCharacters;
		}

		/// <summary>
		/// An iterator, so no work happens until it is enumerated; one state starts from the
		/// default and flows through every text object.
		/// </summary>
		private static IEnumerable<PageCharacter> ExtractCharacters( IEnumerable<TextObject> textObjects, IFontProvider fontProvider, IPageSpace pageSpace, IUserSpace userSpace, IndirectObjectReference context )
		{
			IGraphicsState state = GraphicsState.Default;

			foreach( TextObject textObject in textObjects )
			{
				Matrix pageTransform = textObject.PageTransform.ToUserSpace( userSpace );

				// Each segment reloads the transformation, text and line matrices and its style.
				// Glyph advances therefore carry over between strings of a segment but not across
				// segments.
				foreach( TextSegmentObject textSegment in textObject.Segments.OfType<TextSegmentObject>() )
				{
					TextStyle textStyle = textSegment.TextStyle;
					state = state.SetCurrentTransformationMatrix( pageTransform )
								 .SetTextMatrix( textSegment.TextMatrix )
								 .SetTextLineMatrix( textSegment.TextLineMatrix )
								 .ApplyTextStyleAndRotation( textStyle, fontProvider, context );

					foreach( TextStringObject textString in textSegment.TextStrings )
					{
						foreach( PageCharacter character in PageCharacterExtractor.ExtractCharacters( textObject, textSegment, textString, textStyle, pageSpace, ref state ) )
						{
							yield return character;
						}
					}
				}
			}
		}
	}
}
