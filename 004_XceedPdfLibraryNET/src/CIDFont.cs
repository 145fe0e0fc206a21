/*
 * Holds the widths, default width and CID-to-glyph mapping of a composite font's descendant font
 * and writes such a font back out. One constructor starts empty with an Identity map for a new
 * font; the other reads W, DW and CIDToGIDMap from a parsed dictionary. GetWidthFromCode answers
 * width lookups from the table, falling back to the font descriptor and caching the result. Write
 * emits one descendant font object with a W array built from either the used characters or the
 * stored widths. TryGetGlyphIdFromCid maps a CID to a glyph ID for CIDFontType2 instances only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal abstract class CIDFont
    {
        #region Constants
        /// <summary>
        /// This value is written as DW by Write, whatever default width was read into the instance.
        /// </summary>
        internal const double DefaultWidth = 1000;
        #endregion Constants

        #region Fields
        // CID -> Width
        private IDictionary<int, double> m_widths;
        /// <summary>
        /// Supplies fallback advance widths, plus the base font name and object reference used when
        /// writing.
        /// </summary>
        private FontDescriptor m_fontDescriptor;
        /// <summary>
        /// Width returned for codes with no entry; it is replaced by a numeric DW entry when one is
        /// present.
        /// </summary>
        private double m_defaultWidth = 1000;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// For a font built in memory: no widths yet, and an Identity CID-to-glyph mapping.
        /// </summary>
        internal CIDFont( FontDescriptor fontDescriptor )
        {
            m_widths = new Dictionary<int, double>();
            m_fontDescriptor = fontDescriptor;
            this.CIDToGIDMap = NameToken.Identity;
        }

        /// <summary>
        /// The objectFinder must be non-null because GetWidths requires it; without a CIDToGIDMap
        /// entry the map stays null, which TryGetGlyphIdFromCid handles like Identity.
        /// </summary>
        internal CIDFont( IObjectFinder objectFinder, IDictionary<NameToken, IToken> descendantFontsDictionary, FontDescriptor fontDescriptor )
        {
            if( descendantFontsDictionary == null )
            {
                throw new ArgumentNullException( "descendantFontsDictionary" );
            }
            m_fontDescriptor = fontDescriptor;

            m_widths = GetWidths( descendantFontsDictionary, objectFinder );

            IToken tmp;
            if( descendantFontsDictionary.TryGetValue( NameToken.DefaultWidth, out tmp ) )
            {
                NumberToken defaultWidth = tmp as NumberToken;
                if( defaultWidth != null )
                {
                    m_defaultWidth = defaultWidth.Data;
                }
            }

            if( descendantFontsDictionary.TryGetValue( NameToken.CIDToGIDMap, out tmp ) )
            {
                // An indirect reference is resolved here, and a reference to an object that cannot
                // be found leaves the map null.
                this.CIDToGIDMap = ResolveToken( objectFinder, tmp );
            }
        }
        #endregion Constructors

        #region Internal Properties
        internal IToken CIDToGIDMap
        {
            get;
        }

        internal IDictionary<int, double> Widths
        {
            get
            {
                return m_widths;
            }
        }
        #endregion Internal Properties

        #region Internal Methods
        #region Get Values
        /// <summary>
        /// Lookup order is the width table, then the descriptor's advance width for the code cast
        /// to char, which is cached when it is nonzero. If the descriptor throws, the default is
        /// cached and returned; a zero width returns the default without caching.
        /// </summary>
        internal double GetWidthFromCode( int characterCode )
        {
            if( m_widths.TryGetValue( characterCode, out double width ) )
            {
                return width;
            }

            // try to get the width from the FontDescriptor
            try
            {
                double tempWidth = m_fontDescriptor.GetAdvanceWidthFromGlyph( ( char )characterCode );
                if( tempWidth != 0 )
                {
                    m_widths[ characterCode ] = tempWidth;
                    return tempWidth;
                }
            }
            catch( Exception )
            {
                m_widths[ characterCode ] = m_defaultWidth;
            }

            return m_defaultWidth;
        }
        #endregion Get Values

        /// <summary>
        /// Builds the W array, a CIDSystemInfo of Adobe, Identity and 0, and a descendant font
        /// dictionary. It writes them as one new indirect object and returns a list holding that
        /// object. The subtype is always CIDFontType2 and the map is always Identity, whatever the
        /// instance holds.
        /// </summary>
        internal IList<ObjectToken> Write( Stream stream, PdfDocument document, BiMap<char, ushort> usedCharacters, SaveOptions saveOptions )
        {
            var objectTokens = new List<ObjectToken>();

            // There are tradeoffs to having everything from 0 to N with some gaps versus having
            // groups of ranges. In a theoritical 8bit font you're more likely to have 256 widths,
            // so this variant is smaller; whereas in a 16 bit font, if you know you aren't going to use the whole range
            // this way, potentially you could have an Array almost twice as big for nothing, so CID ranges are better.
            ArrayToken wArrayToken;
            if( usedCharacters != null )
            {
                // Reaching this path means we're pruning.
                // The challenge here is that pruned documents are almost always "newly" Xceed-created fonts and as such
                // lack widths, etc.
                List<IToken> widthsArrayTokens = usedCharacters.ValuesToKeys.OrderBy( kvp => kvp.Key ).Select( kvp => ( IToken )new NumberToken( GetWidthFromCode( kvp.Value ) ) ).ToList();

                var wArray = new List<IToken>( 2 );
                wArray.Add( new NumberToken( 1.0 ) );
                wArray.Add( new ArrayToken( widthsArrayTokens ) );
                wArrayToken = new ArrayToken( wArray );
            }
            else
            {
                // Cheapest one to write with values from [0, N] and just widths
                int minWidth = ( Widths.Count == 0 ) ? -1 : Widths.Keys.Min();
                int maxWidth = ( Widths.Count == 0 ) ? -1 : Widths.Keys.Max();

                // Uses the compact form only when the keys are exactly 0 to N with no gaps; keys 0
                // to 4 with 5 entries give "0 [w0 w1 w2 w3 w4]".
                if( minWidth == 0 && ( ( ( maxWidth - minWidth ) + 1 ) == Widths.Count ) )
                {
                    List<IToken> widthsArrayTokens = new List<IToken>( Widths.Count );
                    foreach( var width in this.Widths.OrderBy( kvp => kvp.Key ) )
                    {
                        widthsArrayTokens.Add( new NumberToken( width.Value ) );
                    }

                    var wArray = new List<IToken>( 2 );
                    wArray.Add( new NumberToken( 0 ) );
                    wArray.Add( new ArrayToken( widthsArrayTokens ) );

                    wArrayToken = new ArrayToken( wArray );
                }
                else
                {
                    // Sum of groups.
                    List<IToken> widthDesc = new List<IToken>( Widths.Count * 2 );
                    // Otherwise each CID becomes its own group of a start code and a one-element
                    // array, such as "3 [500] 7 [600]".
                    foreach( var width in this.Widths )
                    {
                        // Range
                        widthDesc.Add( new NumberToken( width.Key ) );
                        widthDesc.Add( new ArrayToken( new IToken[] { new NumberToken( width.Value ) } ) );
                    }
                    wArrayToken = new ArrayToken( widthDesc );
                }
            }

            var systemInfo = new Dictionary<NameToken, IToken>
            {
                { NameToken.Registry, new StringToken( "Adobe" ) },
                { NameToken.Ordering, new StringToken( "Identity" ) },
                { NameToken.Supplement, new NumberToken( 0 ) }
            };

            var descendantFont = new Dictionary<NameToken, IToken>()
            {
                { NameToken.Type, NameToken.Font },
                { NameToken.Subtype, NameToken.CIDFontType2 },
                { NameToken.BaseFont, new NameToken( m_fontDescriptor.FontName ) },
                { NameToken.CIDSystemInfo, new DictionaryToken( systemInfo ) },
                { NameToken.FontDescriptor, new IndirectObjectReferenceToken( m_fontDescriptor.ObjectReference ) },
                { NameToken.DefaultWidth, new NumberToken( CIDFont.DefaultWidth ) },
                { NameToken.W, wArrayToken },
                { NameToken.CIDToGIDMap, NameToken.Identity }
            };

            ObjectToken objectToken = WriterHelper.WriteObjectToken( stream, document.GetNewIndirectObjectReference(), new DictionaryToken( descendantFont ), saveOptions.WriteContext );
            objectTokens.Add( objectToken );

            return objectTokens;
        }

        /// <summary>
        /// Yields false for negative CIDs and for any font that is not CIDFontType2. A null map or
        /// the Identity name maps the CID to itself, and another name gives false. A stream is read
        /// as big-endian 16-bit glyph IDs, so CID 3 reads bytes 6 and 7, and 0x01 0x2C gives 300.
        /// </summary>
        internal bool TryGetGlyphIdFromCid( int cid, out int glyphId )
        {
            glyphId = 0;

            if( cid < 0 )
            {
                return false;
            }

            // For CIDFontType0 / Type1-as-CID, no mapping is defined.
            if( !( this is CIDFontType2 ) )
            {
                return false;
            }

            if( this.CIDToGIDMap == null )
            {
                glyphId = cid;
                return true;
            }

            if( this.CIDToGIDMap is NameToken name )
            {
                if( name.Equals( NameToken.Identity ) )
                {
                    glyphId = cid;
                    return true;
                }

                return false;
            }

            if( this.CIDToGIDMap is StreamToken stream )
            {
                // The map stream is decoded again on every call.
                var bytes = stream.Decode();
                int offset = cid * 2;

                // A negative offset means cid * 2 overflowed; both bytes of the entry must lie
                // inside the decoded data.
                if( offset < 0 || offset + 1 >= bytes.Length )
                {
                    return false;
                }

                // Big Endian 16-bit
                glyphId = ( bytes[ offset ] << 8 ) | ( bytes[ offset + 1 ] );
                return true;
            }

            return false;
        }
        #endregion Internal Methods

        #region Private Methods
        /// <summary>
        /// Parses the two W group forms: "c [w1 w2 ...]" gives consecutive CIDs from c, and "cFirst
        /// cLast w" gives one width to each CID in the range. For example, [1 [500 600] 10 20 250]
        /// yields 1:500, 2:600 and 10 to 20:250. Malformed groups throw InvalidDataException, and a
        /// missing W yields an empty table.
        /// </summary>
        private static Dictionary<int, double> GetWidths( IDictionary<NameToken, IToken> descendantFontsDictionary, IObjectFinder objectFinder )
        {
            if( objectFinder == null )
            {
                throw new ArgumentNullException( "objectFinder" );
            }
            var widths = new Dictionary<int, double>();
            if(descendantFontsDictionary == null)
            {
                return widths;
            }
            if( descendantFontsDictionary.TryGetValue( NameToken.W, out IToken wToken ) )
            {
                IndirectObjectReferenceToken iref = wToken as IndirectObjectReferenceToken;
                if( iref != null )
                {
                    // W may be stored as an indirect object, so the reference is replaced by the
                    // object's data before the array check.
                    wToken = objectFinder.GetIndirectObject( iref.Data )?.Data;
                }

                ArrayToken wArray = wToken as ArrayToken;
                if( wArray == null )
                {
                    throw new InvalidDataException( "DescendantFonts W must be an array." );
                }

                for( int i = 0; i < wArray.Length; i++ )
                {
                    NumberToken startBlock = wArray.Data[ i ] as NumberToken;
                    if( startBlock == null )
                    {
                        throw new InvalidDataException( "wArray first Element of a group must be a NumberToken" );
                    }
                    Int32 currentCode = ( Int32 )startBlock.Data;
                    if( i + 1 >= wArray.Length )
                    {
                        throw new InvalidDataException( "For W, a group must contain at least two Elements" );
                    }
                    //This can either be an ArrayToken or Int, handle both cases
                    ArrayToken arrayToFill = wArray.Data[ i + 1 ] as ArrayToken;
                    if( arrayToFill != null )
                    {
                        for( var j = 0; j < arrayToFill.Length; j++ )
                        {
                            NumberToken width = arrayToFill.Data[ j ] as NumberToken;
                            if( width == null )
                            {
                                throw new InvalidDataException( "wArray Elements of a group must be a NumberToken" );
                            }
                            widths[ currentCode + j ] = width.Data;
                        }
                        // Skips the width array; the loop's own increment then moves to the next
                        // group's start code.
                        i++;
                    }
                    else
                    {
                        NumberToken endBlock = wArray.Data[ i + 1 ] as NumberToken;
                        if( endBlock == null )
                        {
                            throw new InvalidDataException( "For W, the ending Element of a group must be a NumberToken" );
                        }
                        Int32 endCode = ( Int32 )endBlock.Data;
                        if( i + 2 >= wArray.Length )
                        {
                            throw new InvalidDataException( "For W, a range group must contain three Elements" );
                        }
                        NumberToken blockWidth = wArray.Data[ i + 2 ] as NumberToken;
                        if( blockWidth == null )
                        {
                            throw new InvalidDataException( "For W, the width Element of a group must be a NumberToken" );
                        }

                        double width = blockWidth.Data;

                        // CIDs are limited to the range [0, 65535].
                        Int32 firstCode = Math.Max( currentCode, 0 );
                        Int32 lastCode = Math.Min( endCode, ( Int32 )ushort.MaxValue );
                        for( Int32 j = firstCode; j <= lastCode; j++ )
                        {
                            widths[ j ] = width;
                        }

                        // Skips the end code and the width so that the loop increment lands on the
                        // next group.
                        i += 2;
                    }
                }
            }

            return widths;
        }

        /// <summary>
        /// Returns direct tokens unchanged and replaces an indirect reference with its object's
        /// data, or null when the object is not found.
        /// </summary>
        private static IToken ResolveToken( IObjectFinder objectFinder, IToken token )
        {
            if( objectFinder == null )
            {
                throw new ArgumentNullException( "objectFinder" );
            }
            IndirectObjectReferenceToken iref = token as IndirectObjectReferenceToken;
            if( iref != null )
            {
                var indirectObject = objectFinder.GetIndirectObject( iref.Data );
                return ( indirectObject == null ) ? null : indirectObject.Data;
            }

            return token;
        }
        #endregion Private Methods
    }
}
