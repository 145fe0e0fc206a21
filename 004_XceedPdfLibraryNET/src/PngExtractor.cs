/*
 * Validates a PNG stream chunk by chunk and turns it into a PngImageSource. TryExtract checks the
 * signature, then ReadChunks reads each chunk, checks its CRC, and passes it through
 * ValidateChunkOrder before VisitChunk stores what decoding needs. The order rules share two sets:
 * the types already seen and the types that may no longer appear because of an earlier chunk. IDAT
 * payloads are joined in a memory stream, and CreateImage hands them, with the header, palette and
 * transparent colour, to PngDecoder. A wrong signature returns false; malformed or unsupported
 * content throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    // This extractor only takes what is necessary to extract the image bitmap, it changes nothing.
    internal sealed class PngExtractor : IDisposable
    {
        /// <summary>
        /// Maps the four-character chunk type to the enum. The default string comparer is
        /// case-sensitive, as PNG chunk types are, so "idat" or any unlisted type maps to
        /// ChunkType.Unknown.
        /// </summary>
        private static readonly Dictionary<string, ChunkType> StringToChunkType = new Dictionary<string, ChunkType>()
        {
            { "acTL", ChunkType.acTL },
            { "bKGD", ChunkType.bKGD },
            { "cHRM", ChunkType.cHRM },
            { "cICP", ChunkType.cICP },
            { "cLLI", ChunkType.cLLI },
            { "eXIf", ChunkType.eXIf },
            { "fcTL", ChunkType.fcTL },
            { "fdAT", ChunkType.fdAT },
            { "gAMA", ChunkType.gAMA },
            { "hIST", ChunkType.hIST },
            { "iCCP", ChunkType.iCCP },
            { "IDAT", ChunkType.IDAT },
            { "IEND", ChunkType.IEND },
            { "IHDR", ChunkType.IHDR },
            { "iTXt", ChunkType.iTXt },
            { "mDCV", ChunkType.mDCV },
            { "pHYs", ChunkType.pHYs },
            { "PLTE", ChunkType.PLTE },
            { "sBIT", ChunkType.sBIT },
            { "sPLT", ChunkType.sPLT },
            { "sRGB", ChunkType.sRGB },
            { "tEXt", ChunkType.tEXt },
            { "tIME", ChunkType.tIME },
            { "tRNS", ChunkType.tRNS },
            { "zTXt", ChunkType.zTXt },
        };
        /// <summary>
        /// Holds the concatenated payloads of every IDAT chunk in file order, which together form
        /// the compressed pixel stream.
        /// </summary>
        private readonly MemoryStream m_data = new MemoryStream();
        /// <summary>
        /// Chunk types already accepted, filled by EncounterChunk after all order checks pass, so
        /// the checks see only earlier chunks.
        /// </summary>
        private readonly HashSet<ChunkType> m_chunkTypesEncountered = new HashSet<ChunkType>();
        /// <summary>
        /// Chunk types that an earlier chunk has ruled out; EnsureChunkIsExpected rejects any later
        /// chunk of these types.
        /// </summary>
        private readonly HashSet<ChunkType> m_chunkTypesForbidden = new HashSet<ChunkType>();
        /// <summary>
        /// Set by VisitIHDR. The order checks force IHDR to come first, so later visitors can read
        /// Value.
        /// </summary>
        private PngImageHeader? m_imageHeader;
        private PngPalette m_palette;
        /// <summary>
        /// Set by tRNS only for greyscale and truecolour images, where it holds one masked sample
        /// value or a packed RGB value; it stays null otherwise.
        /// </summary>
        private ulong? m_transparentColor;
        /// <summary>
        /// Starts with no gamma and no chromaticities. SetGamma and SetDimensions return a new
        /// value that replaces this one, so gAMA and cHRM can arrive in either order.
        /// </summary>
        private PngColorSpaceCIEXYZ m_colorSpaceCIEXYZ = new PngColorSpaceCIEXYZ(null, null);
        /// <summary>
        /// Set only by an sRGB chunk.
        /// </summary>
        private PngColorSpaceRGB m_colorSpaceRGB;
        private bool m_disposed;

        /// <summary>
        /// Instances are created only inside TryExtract, which disposes them.
        /// </summary>
        private PngExtractor()
        {
        }

        ~PngExtractor()
        {
            Clean();
        }

        /// <summary>
        /// Returns false only when the signature does not match; every other malformed input
        /// throws. The stream must be positioned at the first signature byte. Reading consumes it
        /// up to its end.
        /// </summary>
        internal static bool TryExtract(Stream stream, out PngImageSource imageSource)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            if (!stream.CanRead) throw new ArgumentException("The stream is not readable.", "stream");

            // Set before any early return so the out parameter is null on the false path.
            imageSource = null;

            if (!HasValidHeader(stream))
                return false;

            // Disposing releases the IDAT buffer once the image has been built, or when a chunk
            // check throws.
            using (var extractor = new PngExtractor())
            {
                extractor.ReadChunks(stream);
                imageSource = extractor.CreateImage();
            }

            return imageSource != null;
        }

        void IDisposable.Dispose()
        {
            // Dispose does the finalizer's work, so the finalizer is skipped.
            GC.SuppressFinalize(this);
            Clean();
        }

        /// <summary>
        /// Compares the stream byte by byte with the expected signature and stops at the first
        /// mismatch. At end of stream ReadByte returns -1, which matches no byte value, so a short
        /// stream fails here.
        /// </summary>
        private static Boolean HasValidHeader(Stream stream)
        {
            var signature = PngImageHeader.Signature;
            foreach (var value in signature)
            {
                if (stream.ReadByte() != value)
                    return false;
            }

            return true;
        }

        private static ChunkType GetChunkType(PngChunk chunk)
        {
            ChunkType chunkType;
            if (StringToChunkType.TryGetValue(chunk.Header.ChunkType, out chunkType))
                return chunkType;
            return ChunkType.Unknown;
        }

        /// <summary>
        /// Returns null when fewer than 8 header bytes remain, which is how ReadChunks finds the
        /// end of the stream. Any other shortfall, a negative length or a CRC mismatch throws.
        /// </summary>
        private static PngChunk? ReadChunk(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            // Recorded before reading so error messages and the returned chunk point to the start
            // of this chunk; a stream that cannot seek has no position, so -1 is recorded.
            long position = stream.CanSeek ? stream.Position : -1;

            var headerData = new byte[8];
            if (stream.Read(headerData, 0, headerData.Length) != headerData.Length)
                return null;

            // PNG stores the length as a 4-byte big-endian value. A length with the top bit set
            // reads as negative and is rejected, since PNG limits lengths to 2^31 - 1.
            int length = BinaryPrimitives.ReadInt32BigEndian(headerData.AsSubList(0, 4));
            if (length < 0)
                throw new ArgumentException(String.Format("The chunk header must have a length ({0}) greater than or equal to 0 at position ({1}).", length, position), "stream");

            var chunkType = System.Text.Encoding.ASCII.GetString(headerData, 4, 4);
            if (chunkType.Length < 4)
                throw new ArgumentException(String.Format("The chunk type must contains at least 4 characters as position ({0}).", position), "stream");

            var header = new PngChunkHeader(length, chunkType);

            // On seekable streams a corrupt length fails here, before an array of that size is
            // allocated.
            if (stream.CanSeek && header.Length > stream.Length - stream.Position)
                throw new InvalidOperationException(String.Format("The {0} chunk did not have {1} bytes.", header.ChunkType, header.Length));

            var chunkData = new byte[header.Length];
            if (stream.Read(chunkData, 0, chunkData.Length) != chunkData.Length)
                throw new InvalidOperationException(String.Format("The {0} chunk did not have {1} bytes.", header.ChunkType, chunkData.Length));

            var chunkCRCData = new byte[4];
            if (stream.Read(chunkCRCData, 0, chunkCRCData.Length) != chunkCRCData.Length)
                throw new InvalidOperationException(String.Format("The {0} chunk did not have a CRC of {1} bytes.", header.ChunkType, chunkCRCData.Length));

            // Per PNG, the CRC covers the four type bytes and the data but not the length, hence
            // the sub-list starting at offset 4.
            var calculatedCRC = PngCrc32.Start.Add(headerData.AsSubList(4)).Add(chunkData).Calculate();
            var actualCRC = BinaryPrimitives.ReadUInt32BigEndian(chunkCRCData);
            if (calculatedCRC != actualCRC)
                throw new InvalidOperationException(String.Format("The {0} chunk's calculated CRC {1} does not match the chunk's actual CRC {2}.", header.ChunkType, calculatedCRC, actualCRC));

            return new PngChunk(position, header, chunkData);
        }

        /// <summary>
        /// Drives the whole read: each chunk is checked for order against the chunks before it,
        /// then visited. The order matters because the visitors rely on those checks, for example
        /// on IHDR already being stored.
        /// </summary>
        private void ReadChunks(Stream stream)
        {
            PngChunk? chunk;
            while ((chunk = ReadChunk(stream)) != null)
            {
                var chunkTypeEx = chunk.Value;
                var chunkType = GetChunkType(chunkTypeEx);
                ValidateChunkOrder(chunkType);

                VisitChunk(chunkTypeEx, chunkType);
            }

            // Order checks alone cannot catch a missing chunk, so both required types are checked
            // once the stream is exhausted.
            if (!HasEncounteredChunk(ChunkType.IDAT))
                throw new InvalidOperationException("The stream has no IDAT chunk.");
            if (!HasEncounteredChunk(ChunkType.IEND))
                throw new InvalidOperationException("The stream has no more chunk.");
        }

        /// <summary>
        /// m_data holds the joined IDAT payloads. The palette and transparent colour may be null
        /// when the image has no PLTE or tRNS.
        /// </summary>
        private PngImageSource CreateImage()
        {
            if (!m_imageHeader.HasValue)
                throw new InvalidOperationException("The image has no header.");

            PngImageHeader header = m_imageHeader.Value;
            PngColor[] colors = PngDecoder.Decode(m_data, header, m_palette, m_transparentColor);
            return new PngImageSource(new PngImageDescriptor(header, m_palette, m_colorSpaceCIEXYZ, m_colorSpaceRGB, new ReadOnlyCollection<PngColor>(colors)));
        }

        private bool HasEncounteredChunk(ChunkType chunkType)
        {
            return m_chunkTypesEncountered.Contains(chunkType);
        }

        /// <summary>
        /// The listed types may occur once, so a second one throws. IDAT, fcTL, fdAT, sPLT, the
        /// text chunks and every Unknown type may repeat. All unrecognised types share
        /// ChunkType.Unknown and are recorded as one entry.
        /// </summary>
        private void EncounterChunk(ChunkType chunkType)
        {
            switch (chunkType)
            {
                case ChunkType.acTL:
                case ChunkType.bKGD:
                case ChunkType.cHRM:
                case ChunkType.cICP:
                case ChunkType.cLLI:
                case ChunkType.eXIf:
                case ChunkType.gAMA:
                case ChunkType.hIST:
                case ChunkType.iCCP:
                case ChunkType.IEND:
                case ChunkType.IHDR:
                case ChunkType.mDCV:
                case ChunkType.pHYs:
                case ChunkType.PLTE:
                case ChunkType.sBIT:
                case ChunkType.sRGB:
                case ChunkType.tIME:
                case ChunkType.tRNS:
                    if (!m_chunkTypesEncountered.Add(chunkType))
                        throw new InvalidOperationException(String.Format("A {0} chunk was already met.", chunkType));
                    break;

                default:
                    m_chunkTypesEncountered.Add(chunkType);
                    break;
            }
        }

        private bool HasEncounteredForbiddenChunk(ChunkType chunkType)
        {
            return m_chunkTypesForbidden.Contains(chunkType);
        }

        private void ForbidChunk(ChunkType chunkType)
        {
            m_chunkTypesForbidden.Add(chunkType);
        }

        /// <summary>
        /// The flag makes a second call a no-op when both Dispose and the finalizer reach this
        /// method.
        /// </summary>
        private void Clean()
        {
            if (m_disposed)
                return;

            m_data.Dispose();
            m_disposed = true;
        }

        /// <summary>
        /// Only some types carry data that decoding uses. The remaining recognised types, such as
        /// iCCP, bKGD or tEXt, take the default branch and pass as long as they are ancillary.
        /// </summary>
        private void VisitChunk(PngChunk chunk, ChunkType chunkType)
        {
            switch (chunkType)
            {
                case ChunkType.cHRM: VisitcHRM(chunk); break;
                case ChunkType.gAMA: VisitgAMA(chunk); break;
                case ChunkType.IDAT: VisitIDAT(chunk); break;
                case ChunkType.IEND: VisitIEND(chunk); break;
                case ChunkType.IHDR: VisitIHDR(chunk); break;
                case ChunkType.pHYs: VisitpHYs(chunk); break;
                case ChunkType.PLTE: VisitPLTE(chunk); break;
                case ChunkType.sBIT: VisitsBIT(chunk); break;
                case ChunkType.sRGB: VisitsRGB(chunk); break;
                case ChunkType.tRNS: VisittRNS(chunk); break;

                default:
                    VisitUnknown(chunk);
                    break;
            }
        }

        /// <summary>
        /// Each check looks only at chunks already seen or forbidden. EncounterChunk runs last so
        /// the current chunk is not counted as seen while it is checked. A check that forbids a
        /// type affects only later chunks.
        /// </summary>
        private void ValidateChunkOrder(ChunkType chunkType)
        {
            EnsureFirstChunkIsIHDR(chunkType);
            EnsureLastChunkIsIEND(chunkType);
            EnsureIDATChunksAreConsecutive(chunkType);
            // For example, after an sRGB chunk, a later iCCP chunk fails EnsureChunkIsExpected,
            // and an iCCP chunk seen earlier makes this call throw.
            EnsureChunksAreMutallyExclusive(chunkType, ChunkType.iCCP, ChunkType.sRGB);

            EnsureChunkIsExpected(chunkType);

            EnsureChunkIsBeforePLTEChunk(chunkType, ChunkType.cHRM);
            EnsureChunkIsBeforePLTEChunk(chunkType, ChunkType.cICP);
            EnsureChunkIsBeforePLTEChunk(chunkType, ChunkType.cLLI);
            EnsureChunkIsBeforePLTEChunk(chunkType, ChunkType.gAMA);
            EnsureChunkIsBeforePLTEChunk(chunkType, ChunkType.iCCP);
            EnsureChunkIsBeforePLTEChunk(chunkType, ChunkType.mDCV);
            EnsureChunkIsBeforePLTEChunk(chunkType, ChunkType.sBIT);
            EnsureChunkIsBeforePLTEChunk(chunkType, ChunkType.sRGB);

            // These do not throw. Meeting bKGD, hIST or tRNS before any PLTE forbids PLTE, so a
            // PLTE after them is rejected as unexpected.
            EnsureChunkIsAfterPLTEChunk(chunkType, ChunkType.bKGD);
            EnsureChunkIsAfterPLTEChunk(chunkType, ChunkType.hIST);
            EnsureChunkIsAfterPLTEChunk(chunkType, ChunkType.tRNS);

            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.acTL);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.bKGD);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.cHRM);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.cICP);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.cLLI);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.eXIf);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.gAMA);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.hIST);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.iCCP);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.mDCV);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.pHYs);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.PLTE);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.sBIT);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.sPLT);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.sRGB);
            EnsureChunkIsBeforeIDATChunk(chunkType, ChunkType.tRNS);

            // One fcTL may precede the first IDAT, but a second one before it throws.
            EnsureChunkIsAfterIDATChunkExceptFirst(chunkType, ChunkType.fcTL);
            // An fdAT before any IDAT forbids IDAT, so IDAT data cannot follow animation frame
            // data.
            EnsureChunkIsAfterIDATChunk(chunkType, ChunkType.fdAT);

            EncounterChunk(chunkType);
        }

        private void EnsureChunkIsExpected(ChunkType chunkType)
        {
            if (HasEncounteredForbiddenChunk(chunkType))
                throw new InvalidOperationException(String.Format("An unexpected {0} chunk was found.", chunkType));
        }

        /// <summary>
        /// Throws for any chunk other than IHDR until an IHDR has been accepted, which makes IHDR
        /// the first chunk.
        /// </summary>
        private void EnsureFirstChunkIsIHDR(ChunkType chunkType)
        {
            if (chunkType != ChunkType.IHDR && !HasEncounteredChunk(ChunkType.IHDR))
                throw new InvalidOperationException(String.Format("A chunk {0} was found before the IHDR chunk.", chunkType));
        }

        /// <summary>
        /// A second IEND passes here but is rejected by EncounterChunk.
        /// </summary>
        private void EnsureLastChunkIsIEND(ChunkType chunkType)
        {
            if (chunkType != ChunkType.IEND && HasEncounteredChunk(ChunkType.IEND))
                throw new InvalidOperationException(String.Format("A chunk {0} was found after the IEND chunk.", chunkType));
        }

        /// <summary>
        /// Any non-IDAT chunk after an IDAT forbids IDAT. For the sequence IDAT, tEXt, IDAT, the
        /// tEXt chunk adds IDAT to the forbidden set and the second IDAT throws here with its own
        /// message, before EnsureChunkIsExpected runs.
        /// </summary>
        private void EnsureIDATChunksAreConsecutive(ChunkType chunkType)
        {
            if (chunkType == ChunkType.IDAT)
            {
                if (HasEncounteredForbiddenChunk(ChunkType.IDAT))
                    throw new InvalidOperationException("At least one IDAT chunk is not consecutive.");
            }
            else
            {
                if (HasEncounteredChunk(ChunkType.IDAT))
                    ForbidChunk(ChunkType.IDAT);
            }
        }

        /// <summary>
        /// Does nothing unless the current chunk is one of the listed types. It then throws if
        /// another listed type was already seen, and forbids the other listed types from appearing
        /// later.
        /// </summary>
        private void EnsureChunksAreMutallyExclusive( ChunkType chunkType, params ChunkType[] mutuallyExclusiveChunkTypes )
        {
            if (mutuallyExclusiveChunkTypes == null || !mutuallyExclusiveChunkTypes.Contains(chunkType))
                return;

            foreach (var item in mutuallyExclusiveChunkTypes.Where(item => item != chunkType))
            {
                if (HasEncounteredChunk(item))
                    throw new InvalidOperationException(String.Format("A {0} chunk was found with a mutually exclusive {1} chunk.", chunkType, item));

                ForbidChunk(item);
            }
        }

        /// <summary>
        /// Throws when the current chunk is the given type and a PLTE was already accepted.
        /// </summary>
        private void EnsureChunkIsBeforePLTEChunk(ChunkType chunkType, ChunkType verifyOnChunkType)
        {
            if (chunkType != verifyOnChunkType)
                return;

            if (HasEncounteredChunk(ChunkType.PLTE))
                throw new InvalidOperationException(String.Format("A {0} chunk was found after the PLTE chunk.", chunkType));
        }

        private void EnsureChunkIsAfterPLTEChunk(ChunkType chunkType, ChunkType verifyOnChunkType)
        {
            if (chunkType != verifyOnChunkType)
                return;

            if (!HasEncounteredChunk(ChunkType.PLTE))
                ForbidChunk(ChunkType.PLTE);
        }

        /// <summary>
        /// Throws when the current chunk is the given type and an IDAT was already accepted.
        /// </summary>
        private void EnsureChunkIsBeforeIDATChunk(ChunkType chunkType, ChunkType verifyOnChunkType)
        {
            if (chunkType != verifyOnChunkType)
                return;

            if (HasEncounteredChunk(ChunkType.IDAT))
                throw new InvalidOperationException(String.Format("A {0} chunk was found after the first IDAT chunk.", chunkType));
        }

        private void EnsureChunkIsAfterIDATChunk(ChunkType chunkType, ChunkType verifyOnChunkType)
        {
            if (chunkType != verifyOnChunkType)
                return;

            if (!HasEncounteredChunk(ChunkType.IDAT))
                ForbidChunk(ChunkType.IDAT);
        }

        private void EnsureChunkIsAfterIDATChunkExceptFirst(ChunkType chunkType, ChunkType verifyOnChunkType)
        {
            if (chunkType != verifyOnChunkType)
                return;

            // The current chunk is not yet recorded, so HasEncounteredChunk here means an earlier
            // chunk of this type exists.
            if (!HasEncounteredChunk(ChunkType.IDAT) && HasEncounteredChunk(chunkType))
                throw new InvalidOperationException(String.Format("A second {0} chunk was found before the first IDAT chunk.", chunkType));
        }

        private void VisitIHDR(PngChunk chunk)
        {
            if (m_imageHeader.HasValue)
                throw new InvalidOperationException("A IHDR chunk was already met.");

            var buffer = chunk.Data;
            // Per PNG, the header data is two 4-byte big-endian dimensions followed by five
            // one-byte fields: bit depth, colour type, compression, filter and interlace.
            if (buffer.Length != 13)
                throw new ArgumentException("The first chunk's length is not of 13 bytes.", "chunk");

            var width = BinaryPrimitives.ReadInt32BigEndian(buffer.AsSubList(0, 4));
            var height = BinaryPrimitives.ReadInt32BigEndian(buffer.AsSubList(4, 4));
            var bitDepth = buffer[8];
            var colorType = buffer[9];
            var compression = buffer[10];
            var filter = buffer[11];
            var interlace = buffer[12];
            m_imageHeader = new PngImageHeader(width, height, bitDepth, (PngColorType)colorType, (PngCompressionMethod)compression, (PngFilterMethod)filter, (PngInterlaceMethod)interlace);
        }

        /// <summary>
        /// Appends in arrival order. IDAT chunks are forced to be consecutive, so the joined bytes
        /// form one continuous compressed stream.
        /// </summary>
        private void VisitIDAT(PngChunk chunk)
        {
            var data = chunk.Data;
            m_data.Write(data, 0, data.Length);
        }

        private void VisitPLTE(PngChunk chunk)
        {
            // Safe because the order checks put IHDR first. Greyscale colour types are not listed,
            // so their PLTE is accepted but not stored.
            var imageHeader = m_imageHeader.Value;
            switch (imageHeader.ColorType)
            {
                case PngColorType.Color | PngColorType.Alpha:
                case PngColorType.Color:
                case PngColorType.Palette | PngColorType.Color:
                    {
                        if (m_palette != null)
                            throw new InvalidOperationException("There shall not be more than one PLTE chunk.");

                        var data = chunk.Data;
                        if (data == null) throw new InvalidOperationException("The chunk is empty.");

                        if (data.Length % 3 != 0)
                            throw new InvalidOperationException("The palette data must be multiple of 3.");

                        // Each palette entry is three bytes, R, G and B, and starts fully opaque
                        // with alpha 0xFF. For example, 9 bytes give 3 entries; a later tRNS chunk
                        // may lower their alpha.
                        var colors = new PngColor[data.Length / 3];
                        for (int i = 0, j = 0; j < data.Length; j += 3)
                        {
                            colors[i] = new PngColor(0xFF, data[j], data[j + 1], data[j + 2]);
                            ++i;
                        }

                        m_palette = new PngPalette(colors);
                    }
                    break;
            }
        }

        private void VisitgAMA(PngChunk chunk)
        {
            var data = chunk.Data;
            if (data == null)
                throw new InvalidOperationException("The chunk is empty.");

            if (data.Length != 4)
                throw new InvalidOperationException("The gAMA chunk data is expected to be of 4 bytes.");

            // The 4-byte value is stored unscaled. Per PNG it is the gamma times 100000, for
            // example 45455 for 1/2.2.
            var gamma = BinaryPrimitives.ReadUInt32BigEndian(data);
            m_colorSpaceCIEXYZ = m_colorSpaceCIEXYZ.SetGamma(gamma);
        }

        /// <summary>
        /// The colour type selects the layout of the data. Other colour types leave the data unused
        /// and m_transparentColor null.
        /// </summary>
        private void VisittRNS(PngChunk chunk)
        {
            if (m_transparentColor.HasValue)
                throw new InvalidOperationException("There shall not be more than one tRNS chunk.");

            var data = chunk.Data;
            var imageHeader = m_imageHeader.Value;
            switch (imageHeader.ColorType)
            {
                case PngColorType.None:
                    {
                        if (data == null || data.Length < 2)
                            throw new InvalidOperationException("The tRNS chunk data is expected to be of 2 bytes.");

                        var rg = BinaryPrimitives.ReadUInt16BigEndian(data);
                        // Keeps only the low BitDepth bits of the sample. For bit depth 4 the mask
                        // is 0xF, so 0x00AB becomes 0xB; for bit depth 16 the mask is 0xFFFF.
                        var graysMask = (UInt32)(~(UInt32.MaxValue << imageHeader.BitDepth));
                        m_transparentColor = (UInt64)(rg & graysMask);
                    }
                    break;

                case PngColorType.Color:
                    {
                        if (data == null || data.Length < 6)
                            throw new InvalidOperationException("The tRNS chunk data is expected to be of 6 bytes.");

                        // Same mask as the greyscale case, applied to each of the three 16-bit
                        // samples before they are packed into one value.
                        var colorsMask = (UInt32)(~(UInt32.MaxValue << imageHeader.BitDepth));
                        var r = (UInt16)(BinaryPrimitives.ReadUInt16BigEndian(data.AsSubList(0, 2)) & colorsMask);
                        var g = (UInt16)(BinaryPrimitives.ReadUInt16BigEndian(data.AsSubList(2, 2)) & colorsMask);
                        var b = (UInt16)(BinaryPrimitives.ReadUInt16BigEndian(data.AsSubList(4, 2)) & colorsMask);
                            
                        m_transparentColor = PngPixelLine.ToPngColorValue(r, g, b);
                    }
                    break;

                case PngColorType.Palette | PngColorType.Color:
                    {
                        // The order checks reject a PLTE that comes after tRNS, so without an
                        // earlier PLTE there is no palette to attach alpha to.
                        if (m_palette == null)
                            throw new InvalidOperationException("A PLTE chunk was not met.");

                        if (data != null)
                        {
                            // Each tRNS byte is the alpha of the palette entry with the same
                            // index. Extra bytes are ignored, and entries beyond the data keep the
                            // 0xFF set by VisitPLTE.
                            var count = Math.Min(data.Length, m_palette.Size);
                            for (var i = 0; i < count; ++i)
                                m_palette[i] = new PngColor(data[i], m_palette[i]);
                        }
                    }
                    break;
            }
        }

        private void VisitcHRM(PngChunk chunk)
        {
            var data = chunk.Data;
            if (data == null)
                throw new InvalidOperationException("The chunk is empty.");

            if (data.Length != 32)
                throw new InvalidOperationException("The cHRM chunk data is expected to be of 32 bytes.");

            // The file order is white, red, green, blue, each as an x and a y value of 4 bytes,
            // while the dimensions constructor takes red, green, blue, then white.
            var white = new PngPointXY(BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(0, 4)), BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(4, 4)));
            var red = new PngPointXY(BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(8, 4)), BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(12, 4)));
            var green = new PngPointXY(BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(16, 4)), BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(20, 4)));
            var blue = new PngPointXY(BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(24, 4)), BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(28, 4)));

            m_colorSpaceCIEXYZ = m_colorSpaceCIEXYZ.SetDimensions(new PngColorSpaceCIEXYZDimensions(red, green, blue, white));
        }

        private void VisitsRGB(PngChunk chunk)
        {
            var data = chunk.Data;
            if (data == null) throw new InvalidOperationException("The chunk is empty.");

            if (data.Length != 1)
                throw new InvalidOperationException("The sRGB chunk data is expected to be of 1 byte.");

            // The single byte is cast to the rendering intent as it stands.
            m_colorSpaceRGB = new PngColorSpaceRGB((PngRenderingIntent)data[0]);
        }

        /// <summary>
        /// These chunks carry nothing the decoder uses, so their data is not read; only the order
        /// and uniqueness checks apply to them.
        /// </summary>
        private void VisitsBIT(PngChunk unused)
        {
        }

        private void VisitpHYs(PngChunk unused)
        {
        }

        private void VisitIEND(PngChunk unused)
        {
        }

        /// <summary>
        /// Per PNG, a chunk is critical when the first letter of its type is uppercase. The
        /// NotSupportedException is not caught and leaves TryExtract.
        /// </summary>
        private void VisitUnknown(PngChunk chunk)
        {
            // unused are skipped but the critical ones are rejected
            var header = chunk.Header;
            if (header.IsCritical)
                throw new NotSupportedException(@"A critical unrecognized header " + header.ChunkType + @" was encountered.");
        }

        /// <summary>
        /// Lists every chunk type the order rules know. Unknown stands for every type missing from
        /// StringToChunkType.
        /// </summary>
        private enum ChunkType
        {
            acTL, bKGD, cHRM, cICP, cLLI, eXIf, fcTL, fdAT, gAMA, hIST, iCCP, IDAT, IEND,
            IHDR, iTXt, mDCV, pHYs, PLTE, sBIT, sPLT, sRGB, tEXt, tIME, tRNS, zTXt,
            Unknown
        }
    }
}
