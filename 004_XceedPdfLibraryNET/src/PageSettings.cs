/*
 * Describes a page as an immutable value: a format type, margins, orientation, rotation, a media
 * box and four optional page boxes. Each setter validates sizes and enum values, then goes through
 * ReturnSameOrCreateNew, which returns the current instance when nothing changed and a new one
 * otherwise, so callers must keep the returned value. Changing the media box or the margins reruns
 * the format lookup, so the format type follows the size and becomes Custom when nothing matches.
 * Predefined settings are built lazily, cached per format type and shared; equality compares all
 * nine fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    public sealed class PageSettings : IEquatable<PageSettings>
    {
        /// <summary>
        /// Lazily filled cache of predefined settings, one instance shared by every caller.
        /// </summary>
        public static readonly IPredefinedPageSettingsCollection
            Predefined = new PredefinedPageSettingsCollection();

        /// <summary>
        /// Static fields initialize in textual order, so Predefined already exists when this line
        /// reads A4 from it. Placed above Predefined, this line would index a null collection.
        /// </summary>
        public static readonly PageSettings Default = Predefined[ PageFormatType.A4 ];

        private PageSettings( PageFormatType formatType, Margins margins, PageOrientation orientation, Rotation rotation,
            PdfRectangle mediaBox, PdfRectangle? cropBox, PdfRectangle? bleedBox, PdfRectangle? trimBox, PdfRectangle? artBox )
        {
            FormatType = formatType;
            Margins = margins;
            Orientation = orientation;
            Rotation = rotation;
            MediaBox = mediaBox;
            CropBox = cropBox;
            BleedBox = bleedBox;
            TrimBox = trimBox;
            ArtBox = artBox;
        }

        public PageFormatType FormatType
        {
            get;
        }

        /// <summary>
        /// Taken from the media box size, ignoring CropBox and rotation; Width below works the same
        /// way.
        /// </summary>
        public double Height
        {
            get { return MediaBox.Size.Height; }
        }

        public Margins Margins
        {
            get;
        }

        public PageOrientation Orientation
        {
            get;
        }

        public double Width
        {
            get { return MediaBox.Size.Width; }
        }

        internal PdfRectangle? ArtBox
        {
            get;
        }

        internal PdfRectangle? BleedBox
        {
            get;
        }

        internal PdfRectangle? CropBox
        {
            get;
        }

        internal PdfRectangle MediaBox
        {
            get;
        }

        internal Rotation Rotation
        {
            get;
        }

        internal PdfRectangle? TrimBox
        {
            get;
        }

        /// <summary>
        /// Value equality where two nulls are equal and null never equals a non-null instance.
        /// </summary>
        public static bool operator ==( PageSettings pageSettings1, PageSettings pageSettings2 )
        {
            return Equals( pageSettings1, pageSettings2 );
        }

        public static bool operator !=( PageSettings pageSettings1, PageSettings pageSettings2 )
        {
            return !( pageSettings1 == pageSettings2 );
        }

        public static bool Equals( PageSettings pageSettings1, PageSettings pageSettings2 )
        {
            if( ReferenceEquals( pageSettings1, pageSettings2 ) )
            {
                return true;
            }

            if( pageSettings1 is null || pageSettings2 is null )
            {
                return false;
            }

            // All nine fields take part; GetHashCode folds in the same nine, so equal settings
            // hash alike.
            return pageSettings1.FormatType == pageSettings2.FormatType &&
                pageSettings1.MediaBox == pageSettings2.MediaBox &&
                pageSettings1.Margins == pageSettings2.Margins &&
                pageSettings1.Orientation == pageSettings2.Orientation &&
                pageSettings1.Rotation == pageSettings2.Rotation &&
                pageSettings1.CropBox == pageSettings2.CropBox &&
                pageSettings1.BleedBox == pageSettings2.BleedBox &&
                pageSettings1.TrimBox == pageSettings2.TrimBox &&
                pageSettings1.ArtBox == pageSettings2.ArtBox;
        }

        public bool Equals( PageSettings other )
        {
            return Equals( this, other );
        }

        public override bool Equals( object obj )
        {
            return obj is PageSettings p && Equals( this, p );
        }

        public override int GetHashCode()
        {
            // Combines the fields with 17 and 31; unchecked lets the multiplications wrap on
            // overflow instead of throwing. An absent optional box adds 0, as Nullable's hash does
            // for no value.
            unchecked
            {
                int hash = 17;
                hash = ( 31 * hash ) + FormatType.GetHashCode();
                hash = ( 31 * hash ) + Margins.GetHashCode();
                hash = ( 31 * hash ) + Orientation.GetHashCode();
                hash = ( 31 * hash ) + Rotation.GetHashCode();
                hash = ( 31 * hash ) + MediaBox.GetHashCode();
                hash = ( 31 * hash ) + CropBox.GetHashCode();
                hash = ( 31 * hash ) + BleedBox.GetHashCode();
                hash = ( 31 * hash ) + TrimBox.GetHashCode();
                hash = ( 31 * hash ) + ArtBox.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Keeps the current height and media box location; SetHeight below keeps the width in the
        /// same way.
        /// </summary>
        public PageSettings SetWidth( double value )
        {
            return SetSize( value, Height );
        }

        public PageSettings SetHeight( double value )
        {
            return SetSize( Width, value );
        }

        /// <summary>
        /// Both values must lie within 3 to 14400. The media box keeps its location and only its
        /// size changes, after which SetMediaBox re-derives orientation and format type. For
        /// example, 842 x 595 on a portrait page makes it Landscape.
        /// </summary>
        public PageSettings SetSize( double width, double height )
        {
            Size newSize = new Size( EnsureValidWidth( width ), EnsureValidHeight( height ) );
            return SetMediaBox( new PdfRectangle( MediaBox.Location, newSize ) );
        }

        public PageSettings SetSize( Size value )
        {
            return SetSize( value.Width, value.Height );
        }

        /// <summary>
        /// Margins are part of the format lookup, so changing them can move the format type to or
        /// from Custom; the boxes and orientation are kept.
        /// </summary>
        public PageSettings SetMargins( Margins value )
        {
            return RequeryFormatType( MediaBox, value, Orientation, CropBox, BleedBox, TrimBox, ArtBox );
        }

        /// <summary>
        /// Returns this when the orientation already matches. Otherwise it swaps width and height
        /// of the media box and of each optional box that is present, keeping their locations, the
        /// format type, the margins and the rotation. An undefined enum value throws
        /// ArgumentException.
        /// </summary>
        public PageSettings SetOrientation( PageOrientation orientation )
        {
            if( Orientation == orientation )
            {
                return this;
            }

            if( !Enum.IsDefined( typeof( PageOrientation ), orientation ) )
            {
                throw new ArgumentException( "Unrecognized PageOrientation value.", nameof( orientation ) );
            }

            if( orientation == PageOrientation.Landscape && Orientation == PageOrientation.Portrait )
            {
                // Portrait to landscape
                return ReturnSameOrCreateNew(
                    FormatType, Margins, orientation, Rotation,
                    FlipSize( MediaBox ), FlipSize( CropBox ), FlipSize( BleedBox ), FlipSize( TrimBox ), FlipSize( ArtBox ) );
            }
            else if( orientation == PageOrientation.Portrait && Orientation == PageOrientation.Landscape )
            {
                // Landscape to portrait
                return ReturnSameOrCreateNew(
                    FormatType, Margins, orientation, Rotation,
                    FlipSize( MediaBox ), FlipSize( CropBox ), FlipSize( BleedBox ), FlipSize( TrimBox ), FlipSize( ArtBox ) );
            }
            else
            {
                // Reached only for a defined pair other than the two handled above.
                throw new NotSupportedException( "Unexpected orientation." );
            }
        }

        /// <summary>
        /// Changes only the rotation. Boxes, orientation and format type stay as they are, so Width
        /// and Height still describe the unrotated media box.
        /// </summary>
        internal PageSettings SetRotation( Rotation value )
        {
            if( !Enum.IsDefined( typeof( Rotation ), value ) )
            {
                throw new ArgumentException( "Unrecognized Rotation value.", nameof( value ) );
            }

            return ReturnSameOrCreateNew(
                FormatType, Margins, Orientation, value, MediaBox, CropBox, BleedBox, TrimBox, ArtBox );
        }

        /// <summary>
        /// Checks the box size, then derives the orientation from it; equal width and height keep
        /// the current orientation, so 500 x 500 stays as it was. The format type is then looked up
        /// again for the new size.
        /// </summary>
        internal PageSettings SetMediaBox( PdfRectangle value )
        {
            PdfRectangle ensuredMediaBox = EnsureValidBox( value );
            PageOrientation orientation = GetOrientation( ensuredMediaBox.Size, Orientation );
            return RequeryFormatType( ensuredMediaBox, Margins, orientation, CropBox, BleedBox, TrimBox, ArtBox );
        }

        /// <summary>
        /// Null clears the box. A non-null box must meet the same size range as the media box; the
        /// other three box setters follow the same rule.
        /// </summary>
        internal PageSettings SetCropBox( PdfRectangle? value )
        {
            return ReturnSameOrCreateNew(
                FormatType, Margins, Orientation, Rotation, MediaBox, EnsureValidBox( value ), BleedBox, TrimBox, ArtBox );
        }

        internal PageSettings SetBleedBox( PdfRectangle? value )
        {
            return ReturnSameOrCreateNew(
                FormatType, Margins, Orientation, Rotation, MediaBox, CropBox, EnsureValidBox( value ), TrimBox, ArtBox );
        }

        internal PageSettings SetTrimBox( PdfRectangle? value )
        {
            return ReturnSameOrCreateNew(
                FormatType, Margins, Orientation, Rotation, MediaBox, CropBox, BleedBox, EnsureValidBox( value ), ArtBox );
        }

        internal PageSettings SetArtBox( PdfRectangle? value )
        {
            return ReturnSameOrCreateNew(
                FormatType, Margins, Orientation, Rotation, MediaBox, CropBox, BleedBox, TrimBox, EnsureValidBox( value ) );
        }

        /// <summary>
        /// Rejects NaN and any value outside 3 to 14400. NaN needs its own test because every
        /// comparison with NaN is false, while infinities fail the range test. For example, 2.5 and
        /// 20000 throw, while 3 and 14400 pass.
        /// </summary>
        private static double EnsureValidWidth( double value )
        {
            const double min = 3;
            const double max = 14400; // 200 inches

            if( double.IsNaN( value ) || value < min || value > max )
            {
                throw new ArgumentException( $"The width must be finite, greater than or equal to {min} and less than or equal to {max}.", nameof( value ) );
            }

            return value;
        }

        /// <summary>
        /// Same range and NaN handling as EnsureValidWidth.
        /// </summary>
        private static double EnsureValidHeight( double value )
        {
            const double min = 3;
            const double max = 14400; // 200 inches

            if( double.IsNaN( value ) || value < min || value > max )
            {
                throw new ArgumentException( $"The height must be finite, greater than or equal to {min} and less than or equal to {max}.", nameof( value ) );
            }

            return value;
        }

        /// <summary>
        /// Only the size is checked; the location may hold any value.
        /// </summary>
        private static PdfRectangle EnsureValidBox( PdfRectangle value )
        {
            // The following ensures the values are supported.
            EnsureValidWidth( value.Width );
            EnsureValidHeight( value.Height );

            return value;
        }

        private static PdfRectangle? EnsureValidBox( PdfRectangle? value )
        {
            return value is null ? value : EnsureValidBox( (PdfRectangle)value );
        }

        /// <summary>
        /// Taller than wide gives Portrait and wider than tall gives Landscape. A square gives
        /// defaultWhenAmbiguous.
        /// </summary>
        private static PageOrientation GetOrientation( Size size, PageOrientation defaultWhenAmbiguous = PageOrientation.Portrait )
        {
            if( size.Height > size.Width )
            {
                return PageOrientation.Portrait;
            }

            return size.Width > size.Height ? PageOrientation.Landscape : defaultWhenAmbiguous;
        }

        /// <summary>
        /// Swaps width and height around the same location; applying it twice restores the original
        /// size.
        /// </summary>
        private static PdfRectangle FlipSize( PdfRectangle rectangle )
        {
            return new PdfRectangle( rectangle.Location, new Size( rectangle.Height, rectangle.Width ) );
        }

        private static PdfRectangle? FlipSize( PdfRectangle? rectangle )
        {
            return rectangle is null ? rectangle : FlipSize( (PdfRectangle)rectangle );
        }

        private static PageFormatType FindPageFormatType( PdfRectangle mediaBox, Margins margins )
        {
            // Casting to PageFormatType? makes FirstOrDefault return null on no match instead of
            // the enum's default value.
            PageFormatType? formatType = PageFormat.FindPageFormats( mediaBox.Size, margins )
                .Select( pageFormat => pageFormat.FormatType ).Cast<PageFormatType?>().FirstOrDefault();
            if( formatType != null )
            {
                return (PageFormatType)formatType;
            }

            // Try with a flipped size.
            return PageFormat.FindPageFormats( FlipSize( mediaBox ).Size, margins )
                .Select( pageFormat => pageFormat.FormatType ).Cast<PageFormatType?>().FirstOrDefault() ?? PageFormatType.Custom;
        }

        /// <summary>
        /// Recomputes the format type for the given media box and margins while keeping the current
        /// rotation.
        /// </summary>
        private PageSettings RequeryFormatType( PdfRectangle mediaBox, Margins margins, PageOrientation orientation,
            PdfRectangle? cropBox, PdfRectangle? bleedBox, PdfRectangle? trimBox, PdfRectangle? artBox )
        {
            PageFormatType formatType = FindPageFormatType( mediaBox, margins );
            return ReturnSameOrCreateNew( formatType, margins, orientation, Rotation, mediaBox, cropBox, bleedBox, trimBox, artBox );
        }

        /// <summary>
        /// Returns this when every field equals its candidate value, so a setter that changes
        /// nothing keeps the same instance.
        /// </summary>
        private PageSettings ReturnSameOrCreateNew( PageFormatType formatType, Margins margins, PageOrientation orientation,
            Rotation rotation, PdfRectangle mediaBox, PdfRectangle? cropBox, PdfRectangle? bleedBox, PdfRectangle? trimBox, PdfRectangle? artBox )
        {
            if( MediaBox == mediaBox && Margins == margins && Orientation == orientation &&
                Rotation == rotation && FormatType == formatType && CropBox == cropBox && BleedBox == bleedBox &&
                TrimBox == trimBox && ArtBox == artBox )
            {
                return this;
            }

            return new PageSettings( formatType, margins, orientation, rotation, mediaBox, cropBox, bleedBox, trimBox, artBox );
        }

        private sealed class PredefinedPageSettingsCollection : IPredefinedPageSettingsCollection
        {
            /// <summary>
            /// Read and filled only under a lock on its SyncRoot, since one instance is shared
            /// through the static Predefined field.
            /// </summary>
            private readonly Dictionary<PageFormatType, PageSettings>
                m_collection = new Dictionary<PageFormatType, PageSettings>();

            public PageSettings this[ PageFormatType formatType ]
            {
                // On the first request for a type, takes the first PageFormat found for it and
                // builds settings from it. The media box sits at the origin, margins come from the
                // format, orientation comes from its size (a square gives Portrait), and there is
                // no rotation and no optional box. Later requests return the cached instance.
                get
                {
                    lock( ( (ICollection)m_collection ).SyncRoot )
                    {
                        if( !m_collection.TryGetValue( formatType, out PageSettings pageSettings ) )
                        {
                            PageFormat? predefinedPageFormat = PageFormat.FindPageFormats( formatType )
                                .Cast<PageFormat?>().FirstOrDefault();
                            if( predefinedPageFormat is null )
                            {
                                // A type with no predefined format throws here, before anything is
                                // cached.
                                throw new ArgumentException( $"Cannot find a predefined page settings for page format type {formatType}", nameof( formatType ) );
                            }

                            PageFormat nonNullablePredefinedPageFormat = (PageFormat)predefinedPageFormat;
                            PdfRectangle mediaBox = new PdfRectangle( default( Point ), nonNullablePredefinedPageFormat.Size );
                            PageOrientation orientation = GetOrientation( nonNullablePredefinedPageFormat.Size, PageOrientation.Portrait );
                            pageSettings = new PageSettings( formatType, nonNullablePredefinedPageFormat.Margins,
                                orientation, Rotation.Degrees0, mediaBox, null, null, null, null );
                            m_collection.Add( formatType, pageSettings );
                        }

                        return pageSettings;
                    }
                }
            }
        }
    }
}
