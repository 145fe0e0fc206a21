/*
 * Serializes PDF syntax to a Stream at its current position. Primitive writers emit names,
 * numbers, strings, big-endian integers and CRLF breaks. Object writers wrap tokens and
 * Flate-compressed streams as indirect objects, and the ObjectToken offsets they return feed the
 * cross-reference writers, which end the file with xref, trailer, startxref and %%EOF.
 * WriteIndirectObjectReferences walks a token graph depth-first: it passes each referenced object
 * through CleanTokenForSave and writes dependencies before the objects that use them. Word-wrap
 * helpers split text into lines by measured glyph widths, and date helpers convert between
 * DateTime and PDF date strings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Members work only on the Stream and tokens passed in, and every writer appends at the
    /// stream's current position, so callers decide the order of output.
    /// </summary>
    internal static class WriterHelper
    {
        /// <summary>
        /// Header version used when WriteHeader is given no version.
        /// </summary>
        internal const double DefaultVersion = 1.7;
        /// <summary>
        /// Version that GetOutputPdfVersion reports whenever a PDF/A-4 standard is requested.
        /// </summary>
        internal const double Version2_0 = 2.0;

        internal static readonly string ArrayStart = "[";
        internal static readonly string ArrayEnd = "]";
        /// <summary>
        /// Dictionary and cross-reference keywords stay private because only WriteDictionary and
        /// the xref writers emit them.
        /// </summary>
        private static readonly string DictStart = "<<";
        private static readonly string DictEnd = ">>";
        internal static readonly string HexStart = "<";
        internal static readonly string HexEnd = ">";
        internal static readonly string StreamStart = "stream";
        internal static readonly string StreamEnd = "endstream";
        private static readonly string Xref = "xref";
        private static readonly string Trailer = "trailer";
        private static readonly string StartXref = "startxref";
        private static readonly string EndOfFile = "%%EOF";
        internal static readonly string ObjStart = "obj";
        internal static readonly string ObjEnd = "endobj";
        internal static readonly string BeginImage = "BI";
        internal static readonly string EndImage = "EI";
        internal static readonly string ImageData = "ID";

        /// <summary>
        /// A single shared instance goes into the ProcSet entry of the page WriteBlankDocument
        /// builds. It lists the PDF and Text procedure sets and three image procedure sets.
        /// </summary>
        internal static readonly ArrayToken DefaultProcSet = new ArrayToken(
            new ReadOnlyCollection<IToken>(new IToken[] {
                NameToken.PDF, NameToken.Text, NameToken.ImageB, NameToken.ImageC, NameToken.ImageI
            })
        );

        /// <summary>
        /// Uppercase ASCII hex digits indexed by nibble value. WriteName and ToHexAsciiBytes look
        /// up (b &gt;&gt; 4) and (b &amp; 0x0F) here, so 0xAF maps to 'A' then 'F'.
        /// </summary>
        private static readonly byte[] Hex = Encoding.ASCII.GetBytes("0123456789ABCDEF");

        /// <summary>
        /// Zero point from which WriteDateTime counts seconds.
        /// </summary>
        internal static readonly DateTime MacEpochUtc = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // ----------------------------------------------------
        // Low-level writers
        // ----------------------------------------------------
        internal static void WriteText(Stream stream, string text, Encoding encoding = null)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            // Without an explicit encoding, text is written as ISO-8859-1 through StringHelper,
            // one byte per character; null text makes GetBytes throw.
            var e = encoding ?? StringHelper.Iso88591;
            var bytes = e.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes a slash, then the UTF-8 bytes of the name, escaping each byte MustEscapeNameByte
        /// flags as '#' plus two uppercase hex digits. For example "A B" becomes /A#20B and é
        /// becomes /#C3#A9. A null or empty name yields a bare slash.
        /// </summary>
        internal static void WriteName(Stream stream, string name)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            stream.WriteByte((byte)'/');

            var nameBytes = Encoding.UTF8.GetBytes(name ?? string.Empty);
            foreach (var b in nameBytes)
            {
                if (MustEscapeNameByte(b))
                {
                    stream.WriteByte((byte)'#');
                    // High nibble first, then low nibble, so 0x20 becomes the two characters "20".
                    stream.WriteByte(Hex[(b >> 4) & 0x0F]);
                    stream.WriteByte(Hex[b & 0x0F]);
                }
                else
                {
                    stream.WriteByte(b);
                }
            }
        }

        /// <summary>
        /// Every byte of a UTF-8 multibyte sequence is at least 0x80, so the &gt;= 0x7F test
        /// escapes all non-ASCII characters byte by byte. '#' itself must be escaped, or a reader
        /// would take the next two characters as an escape code.
        /// </summary>
        private static bool MustEscapeNameByte(byte b)
        {
            // PDF name escaping rules (practical subset)
            // - whitespace, control chars, '#'
            // - <= 0x20 or >= 0x7F
            // - delimiters: ( ) < > [ ] { } / %
            return b <= 0x20 ||
                   b >= 0x7F ||
                   b == (byte)'#' ||
                   b == (byte)'%' ||
                   b == (byte)'(' ||
                   b == (byte)')' ||
                   b == (byte)'<' ||
                   b == (byte)'>' ||
                   b == (byte)'[' ||
                   b == (byte)']' ||
                   b == (byte)'{' ||
                   b == (byte)'}' ||
                   b == (byte)'/';
        }

        /// <summary>
        /// A custom format with up to 31 optional decimals in the invariant culture drops trailing
        /// zeros and uses '.' whatever the thread culture. So 3.0 writes "3" and 0.25 writes
        /// "0.25". Stream offsets also pass through here as whole numbers.
        /// </summary>
        internal static void WriteNumber(Stream stream, double number)
        {
            WriteText(stream, number.ToString("0.###############################", CultureInfo.InvariantCulture));
        }

        internal static void WriteBytes(Stream stream, byte[] bytes)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Copies the given bytes unchanged between '&lt;' and '&gt;'. Callers must pass ASCII hex
        /// digits, for example from ToHexAsciiBytes, because no conversion happens here.
        /// </summary>
        internal static void WriteHexadecimal(Stream stream, byte[] hexBytes)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (hexBytes == null)
                throw new ArgumentNullException("hexBytes");

            WriteText(stream, HexStart);
            stream.Write(hexBytes, 0, hexBytes.Length);
            WriteText(stream, HexEnd);
        }

        /// <summary>
        /// Big-endian two-byte write. Values outside 0..65535 throw instead of being truncated, and
        /// 258 writes 0x01 0x02.
        /// </summary>
        internal static void WriteUShort16(Stream stream, int number)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (number < 0 || number > ushort.MaxValue)
                throw new ArgumentOutOfRangeException("number", "number must be between 0 and 65535.");

            stream.WriteByte((byte)((number >> 8) & 0xFF));
            stream.WriteByte((byte)(number & 0xFF));
        }

        /// <summary>
        /// Writes the two's-complement bit pattern high byte first, so -1 writes FF FF and -2
        /// writes FF FE.
        /// </summary>
        internal static void WriteShort16(Stream stream, short number)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            stream.WriteByte((byte)((number >> 8) & 0xFF));
            stream.WriteByte((byte)(number & 0xFF));
        }

        /// <summary>
        /// Overwrites the first four slots of data in big-endian order. The list must already hold
        /// at least four items because indexing is used rather than Add, and items past the fourth
        /// are left untouched.
        /// </summary>
        internal static void WriteUInt32(IList<byte> data, uint value)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (data.Count < 4)
                throw new ArgumentOutOfRangeException("data");

            data[0] = (byte)((value >> 24) & 0xFF);
            data[1] = (byte)((value >> 16) & 0xFF);
            data[2] = (byte)((value >> 8) & 0xFF);
            data[3] = (byte)(value & 0xFF);
        }

        /// <summary>
        /// Big-endian four-byte write: 0x12345678 writes 12 34 56 78.
        /// </summary>
        internal static void WriteUInt32(Stream stream, uint number)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            stream.WriteByte((byte)((number >> 24) & 0xFF));
            stream.WriteByte((byte)((number >> 16) & 0xFF));
            stream.WriteByte((byte)((number >> 8) & 0xFF));
            stream.WriteByte((byte)(number & 0xFF));
        }

        /// <summary>
        /// Scales by 65536 and rounds to get 16.16 fixed point, so 1.5 gives 98304, written as 00
        /// 01 80 00. For a negative value, the int's two's-complement bits are written through the
        /// uint cast.
        /// </summary>
        internal static void WriteFixed1616(Stream stream, float number)
        {
            // number: 24.0 => 0x00180000
            var fixedValue = (int)Math.Round(number * 65536.0);
            WriteUInt32(stream, (uint)fixedValue);
        }

        /// <summary>
        /// Each element goes through WriteUShort16, whose range check cannot fail for a ushort. A
        /// null stream only throws when the first element is written, so an empty array with a null
        /// stream writes nothing and does not throw.
        /// </summary>
        internal static void WriteUShort16Array(Stream stream, ushort[] array)
        {
            if (array == null)
                throw new ArgumentNullException("array");

            foreach (var value in array)
            {
                WriteUShort16(stream, value);
            }
        }

        internal static void WriteShort16Array(Stream stream, short[] array)
        {
            if (array == null)
                throw new ArgumentNullException("array");

            foreach (var value in array)
            {
                WriteShort16(stream, value);
            }
        }

        /// <summary>
        /// Writes a 64-bit big-endian count of whole seconds since MacEpochUtc. Unspecified times
        /// are taken as already UTC rather than converted, Local times are converted to UTC first,
        /// and the ulong cast drops fractional seconds.
        /// </summary>
        internal static void WriteDateTime(Stream stream, DateTime dateTime)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            if (dateTime.Kind == DateTimeKind.Unspecified)
                dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            else
                dateTime = dateTime.ToUniversalTime();

            var seconds = (ulong)(dateTime - MacEpochUtc).TotalSeconds;

            // Eight bytes, most significant first; each byte cast keeps only the low 8 bits of the
            // shifted value.
            stream.WriteByte((byte)(seconds >> 56));
            stream.WriteByte((byte)(seconds >> 48));
            stream.WriteByte((byte)(seconds >> 40));
            stream.WriteByte((byte)(seconds >> 32));
            stream.WriteByte((byte)(seconds >> 24));
            stream.WriteByte((byte)(seconds >> 16));
            stream.WriteByte((byte)(seconds >> 8));
            stream.WriteByte((byte)(seconds));
        }

        /// <summary>
        /// Every line break this class writes is CR LF, two bytes. This makes each cross-reference
        /// entry line exactly 20 bytes, as the PDF format requires for xref entries.
        /// </summary>
        internal static void WriteNewLine(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            stream.WriteByte((byte)'\r');
            stream.WriteByte((byte)'\n');
        }

        internal static void WriteSpace(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            stream.WriteByte((byte)' ');
        }

        /// <summary>
        /// Escapes the body of a literal string. Backslashes are replaced first so that the
        /// backslashes added later for parentheses and control characters are not doubled. For
        /// example "a(b)" becomes a\(b\) and a tab becomes backslash-t. Null or empty text is
        /// returned unchanged.
        /// </summary>
        internal static string EscapeText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            text = text
                .Replace(@"\", @"\\")
                .Replace(@"(", @"\(")
                .Replace(@")", @"\)")
                .Replace("\r", @"\r")
                .Replace("\n", @"\n")
                .Replace("\t", @"\t")
                .Replace("\b", @"\b")
                .Replace("\f", @"\f");

            return text;
        }

        // ----------------------------------------------------
        // Object writers
        // ----------------------------------------------------
        internal static void WriteDictionary(Stream stream, Dictionary<NameToken, IToken> dict)
        {
            // A null dictionary writes nothing at all, not even an empty << >>.
            if (dict == null)
                return;

            WriteText(stream, DictStart);

            // Entries follow the Dictionary's enumeration order. Each is written as key, space,
            // value and CRLF, so the closing >> starts on its own line.
            foreach (var kvp in dict)
            {
                kvp.Key.Write(stream);
                WriteSpace(stream);
                kvp.Value.Write(stream);
                WriteNewLine(stream);
            }

            WriteText(stream, DictEnd);
        }

        /// <summary>
        /// Each item is preceded by a space, and a space also comes before the closing bracket. So
        /// two numbers come out as "[ 1 2 ]", and a null or empty array as "[ ]".
        /// </summary>
        internal static void WriteArray(Stream stream, IEnumerable<IToken> array)
        {
            WriteText(stream, ArrayStart);

            if (array != null)
            {
                foreach (var item in array)
                {
                    WriteSpace(stream);
                    item.Write(stream);
                }
            }

            WriteSpace(stream);
            WriteText(stream, ArrayEnd);
        }

        /// <summary>
        /// Uses a literal string when TryGetString yields text, and otherwise the hex digits of the
        /// raw Data. The literal path goes through EscapeText so parentheses and backslashes in the
        /// text cannot end the string early.
        /// </summary>
        internal static void WriteFontCharacterCodes(Stream stream, FontCharacterCodes characterCodes)
        {
            // Valid PDF string => '(text)'
            string text;
            if (characterCodes.TryGetString(out text))
            {
                WriteText(stream, "(" + EscapeText(text) + ")");
                return;
            }

            // No plain-text => hex fallback
            WriteHexadecimal(stream, ToHexAsciiBytes(characterCodes.Data));
        }

        /// <summary>
        /// Values follow the PDF rectangle order: left, bottom, right, top.
        /// </summary>
        internal static ArrayToken CreateBoxArrayToken(PdfRectangle rect)
        {
            return new ArrayToken(new NumberToken(rect.Left), new NumberToken(rect.Bottom),
                                  new NumberToken(rect.Right), new NumberToken(rect.Top));
        }

        // ----------------------------------------------------
        // Document / object writers
        // ----------------------------------------------------
        internal static void WriteBlankDocument(Stream stream, PdfDocument pdfDoc)
        {
            if (pdfDoc == null)
                throw new ArgumentNullException("pdfDoc");

            // Restarts object numbering so the objects below get consecutive numbers, which the
            // single-subsection table written at the end needs.
            pdfDoc.SetUniqueObjectNumberCounter(1);

            // Maps each written object's reference to its byte offset, the ObjectToken's Index,
            // for the cross-reference table.
            var newObjectReferences = new Dictionary<IndirectObjectReference, long>();

            // The Pages root number is reserved before anything is written. The page dictionary
            // needs it as Parent, yet the Pages object can only be written after the page, whose
            // reference it lists in Kids.
            var pageCollectionRootObjectReference = pdfDoc.GetNewIndirectObjectReference();

            // The header goes first so every offset recorded afterwards counts from the start of
            // the file.
            WriteHeader(stream);

            // Empty Content
            var leafPageContentObjectToken = WriteObjectStreamToken(stream, pdfDoc.GetNewIndirectObjectReference(), new byte[] { });
            newObjectReferences.Add(leafPageContentObjectToken.IndirectObjectReference, leafPageContentObjectToken.Index);

            // Leaf Page Object
            var mediaBox = new ArrayToken(new List<IToken>
            {
                new NumberToken(0),
                new NumberToken(0),
                new NumberToken(pdfDoc.PageSettings.Width),
                new NumberToken(pdfDoc.PageSettings.Height)
            });

            var leafPageDict = new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.Page },
                { NameToken.Parent, new IndirectObjectReferenceToken(pageCollectionRootObjectReference) }, // This page belongs to its parent Page Collection Root
                { NameToken.ProcSet, DefaultProcSet },
                { NameToken.MediaBox, mediaBox },
                { NameToken.Contents, new IndirectObjectReferenceToken(leafPageContentObjectToken.IndirectObjectReference) }
            };

            var leafPageObjectToken = WriteObjectToken(stream, pdfDoc.GetNewIndirectObjectReference(), new DictionaryToken(leafPageDict));
            newObjectReferences.Add(leafPageObjectToken.IndirectObjectReference, leafPageObjectToken.Index);

            // Page Collection Root (required even though the document has a single page)
            var pageCollectionRootDict = new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.Pages },
                { NameToken.Kids, new ArrayToken(new List<IToken>{new IndirectObjectReferenceToken(leafPageObjectToken.IndirectObjectReference)}) },
                { NameToken.Count, new NumberToken(1) }
            };

            var pageCollectionRootObjectToken = WriteObjectToken(stream, pageCollectionRootObjectReference, new DictionaryToken(pageCollectionRootDict));
            newObjectReferences.Add(pageCollectionRootObjectToken.IndirectObjectReference, pageCollectionRootObjectToken.Index);

            // Catalog (or document root)
            var catalogDict = new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.Catalog },
                { NameToken.Pages, new IndirectObjectReferenceToken(pageCollectionRootObjectReference) }
            };

            var catalogObjectReference = pdfDoc.GetNewIndirectObjectReference();
            var catalogObjectToken = WriteObjectToken(stream, catalogObjectReference, new DictionaryToken(catalogDict));
            newObjectReferences.Add(catalogObjectToken.IndirectObjectReference, catalogObjectToken.Index);

            // Xref / Trailer
            WriteNewCrossReferenceTable(stream, newObjectReferences, catalogObjectToken.IndirectObjectReference);
        }

        /// <summary>
        /// Compresses the bytes with Flate and records both sizes. Length is the compressed byte
        /// count that readers use to find endstream, and Length1 is the original size. The returned
        /// ObjectToken carries the Index that the cross-reference writers record as the offset.
        /// </summary>
        internal static ObjectToken WriteObjectStreamToken(Stream stream, IndirectObjectReference indirectObjectReference, byte[] bytes, PdfWriteContext writeContext = null)
        {
            var compressedBytes = CompressBytes(bytes);

            var streamToken = new StreamToken(new Dictionary<NameToken, IToken>
            {
                { NameToken.Length, new NumberToken(compressedBytes.Length) },
                { NameToken.Length1, new NumberToken(bytes.Length) },
                { NameToken.Filter, new ArrayToken(new List<IToken> { NameToken.FlateDecode }) }
            }, compressedBytes);

            var objectToken = new ObjectToken(indirectObjectReference, streamToken);
            objectToken.Write(stream, writeContext);

            return objectToken;
        }

        /// <summary>
        /// Metadata streams are written uncompressed, with Length equal to the raw byte count. Type
        /// and Subtype mark the content as XML metadata.
        /// </summary>
        internal static ObjectToken WriteMetadataStreamToken(Stream stream, IndirectObjectReference indirectObjectReference, byte[] bytes, PdfWriteContext writeContext = null)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (indirectObjectReference == null)
                throw new ArgumentNullException("indirectObjectReference");
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            var streamToken = new StreamToken(
                new Dictionary<NameToken, IToken>
                {
                    { NameToken.Type, NameToken.Metadata },
                    { NameToken.Subtype, NameToken.XML },
                    { NameToken.Length, new NumberToken(bytes.Length) },
                },
                bytes
            );

            var objectToken = new ObjectToken(indirectObjectReference, streamToken);
            objectToken.Write(stream, writeContext);
            return objectToken;
        }

        /// <summary>
        /// The ICC profile stream is written uncompressed. N holds the number of colour components,
        /// for example 3 for RGB or 4 for CMYK profiles.
        /// </summary>
        internal static ObjectToken WriteIccProfileStreamToken(Stream stream, IndirectObjectReference indirectObjectReference, byte[] bytes, int colorComponentCount, PdfWriteContext writeContext = null)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (indirectObjectReference == null)
                throw new ArgumentNullException("indirectObjectReference");
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            var streamToken = new StreamToken(
                new Dictionary<NameToken, IToken>
                {
                    { NameToken.N, new NumberToken(colorComponentCount) },
                    { NameToken.Length, new NumberToken(bytes.Length) },
                },
                bytes
            );

            var objectToken = new ObjectToken(indirectObjectReference, streamToken);
            objectToken.Write(stream, writeContext);
            return objectToken;
        }

        /// <summary>
        /// Compresses the attachment's Data and adds a Params dictionary holding the size and both
        /// dates in PDF date format. Subtype is added last, from the MIME type detected in the
        /// bytes.
        /// </summary>
        internal static ObjectToken WriteEmbeddedObjectStreamToken(Stream stream, IndirectObjectReference indirectObjectReference, Attachment attachment, PdfWriteContext writeContext = null)
        {
            var bytes = attachment.Data;
            var compressedBytes = CompressBytes(bytes);

            var dictEntries = new Dictionary<NameToken, IToken>
            {
                { NameToken.Size, new NumberToken(bytes.Length) },
                { new NameToken("CheckSum"), new HexadecimalToken(ToHexAsciiBytes(MD5.Create().ComputeHash(bytes))) },
                { NameToken.CreationDate, new StringToken(ToPdfDateString(attachment.CreationDate)) },
                { NameToken.ModifiedDate, new StringToken(ToPdfDateString(attachment.ModifiedDate)) },
            };

            var attachmentDict = new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.EmbeddedFile },
                { NameToken.Params, new DictionaryToken(dictEntries) },
                { NameToken.Length, new NumberToken(compressedBytes.Length) },
                { NameToken.Length1, new NumberToken(bytes.Length) },
                { NameToken.Filter, new ArrayToken(new List<IToken> { NameToken.FlateDecode }) },
            };
            // Detection runs on the uncompressed bytes, since the compressed data would not show
            // the file's own signature.
            var mimeType = MimeTypesUtils.GetMimeType(bytes);

            attachmentDict[NameToken.Subtype] = new NameToken(mimeType);

            var streamToken = new StreamToken(attachmentDict, compressedBytes);

            var objectToken = new ObjectToken(indirectObjectReference, streamToken);
            objectToken.Write(stream, writeContext);

            return objectToken;
        }

        /// <summary>
        /// Builds an XObject stream from Flate-compressed bytes. Extra entries are added with Add,
        /// so a key already present (Length, Length1, Filter or Type) throws ArgumentException
        /// instead of replacing it.
        /// </summary>
        internal static ObjectToken WriteXObjectToken(Stream stream, IndirectObjectReference indirectObjectReference, byte[] bytes, IDictionary<NameToken, IToken> extraDictEntries = null, PdfWriteContext writeContext = null)
        {
            var compressedBytes = CompressBytes(bytes);
            var dict = new Dictionary<NameToken, IToken>
            {
                { NameToken.Length, new NumberToken(compressedBytes.Length) },
                { NameToken.Length1, new NumberToken(bytes.Length) },
                { NameToken.Filter, new ArrayToken(new List<IToken> { NameToken.FlateDecode }) },
                { NameToken.Type, NameToken.XObject },
            };

            if (extraDictEntries != null)
            {
                foreach (var kvp in extraDictEntries)
                {
                    dict.Add(kvp.Key, kvp.Value);
                }
            }

            var streamToken = new StreamToken(dict, compressedBytes);

            var objectToken = new ObjectToken(indirectObjectReference, streamToken);
            objectToken.Write(stream, writeContext);

            return objectToken;
        }

        /// <summary>
        /// Wraps any token as an indirect object under the given reference and writes it at the
        /// current position; each object writer above ends this same way.
        /// </summary>
        internal static ObjectToken WriteObjectToken(Stream stream, IndirectObjectReference indirectObjectReference, IToken token, PdfWriteContext writeContext = null)
        {
            // Create ObjectToken
            var objectToken = new ObjectToken(indirectObjectReference, token);
            objectToken.Write(stream, writeContext);

            return objectToken;
        }

        /// <summary>
        /// Writes a complete table for a new file as one subsection starting at object 0, with an
        /// entry count of the object count plus one. Entries map to object numbers purely by
        /// position, so the sorted numbers must run 1..n without gaps. An empty map throws
        /// ArgumentNullException rather than writing a table with only the free entry.
        /// </summary>
        private static void WriteNewCrossReferenceTable(Stream stream, Dictionary<IndirectObjectReference, long> newObjectReferences, IndirectObjectReference catalogReference)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (newObjectReferences == null || newObjectReferences.Count == 0)
                throw new ArgumentNullException("newObjectReferences");
            if (catalogReference == null)
                throw new ArgumentNullException("catalogReference");

            // The line break is written before the position is taken, so startxref points exactly
            // at the 'x' of xref.
            WriteNewLine(stream);
            var crossReferenceTableIndex = stream.Position;
            WriteText(stream, Xref);
            WriteNewLine(stream);

            // For example, four objects numbered 1 to 4 give the subsection header "0 5", then the
            // free entry, then four in-use entries in number order.
            var orderedReferences = newObjectReferences.OrderBy(objectReference => objectReference.Key.ObjectNumber).ToList();

            // Single subsection starting at object 0 (head of the free list)
            WriteText(stream, "0");
            WriteSpace(stream);
            WriteText(stream, (orderedReferences.Count + 1).ToString(CultureInfo.InvariantCulture));
            WriteNewLine(stream);

            // Object 0 heads the free list with offset 0, generation 65535 and marker f; with the
            // CRLF, the line is 20 bytes.
            WriteText(stream, 0.ToString("0000000000", CultureInfo.InvariantCulture));
            WriteSpace(stream);
            WriteText(stream, 65535.ToString(CultureInfo.InvariantCulture));
            WriteSpace(stream);
            WriteText(stream, "f");
            WriteNewLine(stream);

            foreach (var objectReference in orderedReferences)
            {
                // Each in-use entry is a ten-digit zero-padded offset, generation 00000 and marker
                // n, so every new object gets generation 0.
                WriteText(stream, objectReference.Value.ToString("0000000000", CultureInfo.InvariantCulture));
                WriteSpace(stream);
                WriteText(stream, 0.ToString("00000", CultureInfo.InvariantCulture));
                WriteSpace(stream);
                WriteText(stream, "n");
                WriteNewLine(stream);
            }

            WriteText(stream, Trailer);
            WriteNewLine(stream);

            // Size counts object 0 too, so with contiguous numbers it equals the highest object
            // number plus one. A fresh two-part ID is generated on each call.
            var trailerDict = new Dictionary<NameToken, IToken>
            {
                { NameToken.Size, new NumberToken(orderedReferences.Count + 1) },
                { NameToken.Root, new IndirectObjectReferenceToken(catalogReference) },
                { NameToken.Id, CreateDocumentId() }
            };

            WriteDictionary(stream, trailerDict);
            WriteNewLine(stream);

            WriteText(stream, StartXref);
            WriteNewLine(stream);

            WriteNumber(stream, crossReferenceTableIndex);
            WriteNewLine(stream);

            WriteText(stream, EndOfFile);
            WriteNewLine(stream);
        }

        /// <summary>
        /// Appends an incremental-update section for objects already written to the stream. Each
        /// object gets its own one-entry subsection "number 1", so object numbers need not be
        /// contiguous. Offsets come from each ObjectToken's Index, and the generation is always
        /// written as 0.
        /// </summary>
        internal static void WriteUpdatedCrossReferenceTable(Stream stream, List<ObjectToken> newObjectTokens, CrossReferenceTable oldCrossReferenceTable,
                                                             DocumentInformations docInfos, SaveOptions saveOptions)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (newObjectTokens == null)
                throw new ArgumentNullException("newObjectTokens");
            if (oldCrossReferenceTable == null)
                throw new ArgumentNullException("oldCrossReferenceTable");

            // Nothing changed => don't add a xref.
            // Especially that for encryption, a new xref and trailer would cause the entire document to
            // be re-encrypted, which would provoke data corruption since encryption is not idempotent.
            if (newObjectTokens.Count == 0)
                return;

            // Tokens whose reference is not among the old table's used references are new.
            // Replaced objects keep their number and do not increase Size.
            var addedObjectCount = newObjectTokens.Count(newObjectToken => !oldCrossReferenceTable.UsedIndirectObjectReferences.ContainsKey(newObjectToken.IndirectObjectReference));

            // The position is taken before any line break, so xref starts exactly at the stream's
            // current position.
            var newCrossReferenceTableIndex = stream.Position;
            WriteText(stream, Xref);
            WriteNewLine(stream);

            // For example, objects 7 and 3 are written as subsection "3 1" and then "7 1", each
            // followed by its single entry.
            newObjectTokens.OrderBy(objectToken => objectToken.IndirectObjectReference.ObjectNumber).ToList().ForEach(objectToken =>
            {
                WriteNumber(stream, objectToken.IndirectObjectReference.ObjectNumber);
                WriteSpace(stream);
                WriteNumber(stream, 1);
                WriteNewLine(stream);

                WriteText(stream, objectToken.Index.ToString("0000000000", CultureInfo.InvariantCulture));
                WriteSpace(stream);
                WriteText(stream, 0.ToString("00000", CultureInfo.InvariantCulture));
                WriteSpace(stream);
                WriteText(stream, "n");
                WriteNewLine(stream);
            });

            WriteText(stream, Trailer);
            WriteNewLine(stream);

            // In an incremental save, an old table of 10 objects plus 3 tokens, 1 of which
            // replaces an existing object, gives 10 + 2 = 12. In a full rewrite, Size is the
            // highest written object number plus one, for example 42 when the largest is 41. Max
            // never sees an empty list, because that case returned earlier.
            var size = saveOptions.FullRewrite() ? newObjectTokens.Max(x => x.IndirectObjectReference.ObjectNumber) + 1 : oldCrossReferenceTable.IndirectObjectReferenceCount + addedObjectCount;

            var trailerDict = new Dictionary<NameToken, IToken>
            {
                { NameToken.Size, new NumberToken(size) },
                { NameToken.Root, new IndirectObjectReferenceToken(oldCrossReferenceTable.CatalogRoot) }
            };

            // Prev links to the previous table's offset only in incremental saves; a full-rewrite
            // trailer stands alone.
            if (!saveOptions.FullRewrite())
            {
                trailerDict.Add(NameToken.Prev, new NumberToken(oldCrossReferenceTable.Index));
            }

            // Info is left out when CanWriteInfo refuses it, which happens only for a PDF/A-4
            // standard.
            if (docInfos != null && CanWriteInfo(saveOptions))
            {
                trailerDict.Add(NameToken.Info, new IndirectObjectReferenceToken(docInfos.ObjectReference));
            }

            // Encryption is kept unless cleanup removes it. The encryption reference from the
            // current write context takes priority over the one in the old table.
            IndirectObjectReference encryptRef = saveOptions.PdfWriteCleanupOptions.RemoveExistingEncryption == false ?
                (saveOptions.WriteContext?.EncryptionDictionaryObjectReference ?? oldCrossReferenceTable.EncryptionObjectReference) : null;


            if (encryptRef != null)
            {
                trailerDict.Add(NameToken.Encrypt, new IndirectObjectReferenceToken(encryptRef));
            }

            // The old ID is reused as it is. A new one is made only when none exists and a
            // standard profile is requested; otherwise the trailer has no ID.
            var id = oldCrossReferenceTable.DocumentId;
            if (id == null && saveOptions.HasStandardProfile())
            {
                id = CreateDocumentId();
            }
            if (id != null)
            {
                trailerDict.Add(NameToken.Id, id);
            }

            WriteDictionary(stream, trailerDict);
            WriteNewLine(stream);

            WriteText(stream, StartXref);
            WriteNewLine(stream);

            WriteNumber(stream, newCrossReferenceTableIndex);
            WriteNewLine(stream);

            WriteText(stream, EndOfFile);
            WriteNewLine(stream);
        }

        /// <summary>
        /// Turns an origin and a size into the corner form [x y x+width y+height], so x 10, y 20,
        /// width 100, height 50 give [10 20 110 70]. A zero or negative size throws
        /// InvalidDataException.
        /// </summary>
        internal static ArrayToken CreateMediaBox(double x, double y, double width, double height)
        {
            if (width <= 0)
                throw new InvalidDataException("MediaBox Width must be greater than 0.");

            if (height <= 0)
                throw new InvalidDataException("MediaBox Height must be greater than 0.");

            return
                new ArrayToken(
                    new List<IToken>
                    {
                        new NumberToken(x), new NumberToken(y), new NumberToken(x + width),
                        new NumberToken(y + height)
                    });
        }

        // ----------------------------------------------------
        // Text wrapping
        // ----------------------------------------------------
        internal static List<List<char>> WrapByWords(string text, double maxWidth, TextStyle textStyle)
        {
            // Greedy word wrap: tokens are added while the running width stays within maxWidth,
            // and a word that would overflow starts a new line. A word wider than maxWidth on an
            // empty line is kept whole and overflows. Whitespace at the start of a line is
            // dropped, and text must not be null, because the tokenizer reads its Length when
            // enumeration starts.
            var lines = new List<List<char>>();
            var currentLine = new List<char>();
            var currentWidth = 0.0;

            foreach (var token in TokenizeText(text))
            {
                if (token.Kind == TextTokenKind.Newline)
                {
                    TrimTrailingSpace(currentLine);
                    lines.Add(currentLine);
                    currentLine = new List<char>();
                    currentWidth = 0;
                    continue;
                }

                // compute width for this token
                double tokenWidth = 0;
                foreach (var ch in token.Text) // IMPORTANT: per-character widths
                {
                    // Glyph widths in font units are scaled by FontSize / unitsPerEm, so a
                    // 500-unit glyph in a 1000-unit font at 12 points measures 6.
                    tokenWidth += (textStyle.Font.GetCharacterWidth(ch) / textStyle.Font.GetUnitsPerEm()) * textStyle.FontSize;
                }

                if (token.Kind == TextTokenKind.Whitespace)
                {
                    // leading whitespace: ignore
                    if (currentLine.Count == 0)
                        continue;

                    // Whitespace that does not fit ends the line and is discarded, so the next
                    // line starts with the following word.
                    if (currentWidth + tokenWidth > maxWidth)
                    {
                        // flush line (trim +break trailing whitespace)
                        TrimTrailingSpace(currentLine);
                        lines.Add(currentLine);
                        currentLine = new List<char>();
                        currentWidth = 0;
                    }
                    else
                    {
                        currentLine.AddRange(token.Text);
                        currentWidth += tokenWidth;
                    }
                    continue;
                }

                // Word token
                if (currentWidth + tokenWidth <= maxWidth || currentLine.Count == 0)
                {
                    currentLine.AddRange(token.Text);
                    currentWidth += tokenWidth;
                }
                else
                {
                    TrimTrailingSpace(currentLine);
                    lines.Add(currentLine);
                    currentLine = new List<char>();
                    currentWidth = 0;

                    currentLine.AddRange(token.Text);
                    currentWidth += tokenWidth;
                }
            }

            // final trim +add final line
            TrimTrailingSpace(currentLine);
            // Empty or all-whitespace input still yields one empty line. A final newline adds no
            // extra empty line, because the empty buffer left after it is dropped here.
            if (currentLine.Count > 0 || lines.Count == 0)
                lines.Add(currentLine);

            return lines;
        }

        /// <summary>
        /// Gets the font's bytes for the text as uppercase ASCII hex digits, ready for
        /// WriteHexadecimal.
        /// </summary>
        internal static byte[] GetHexadecimalBytesFromString(Font font, string text)
        {
            return ToHexAsciiBytes(GetBytesFromString(font, text));
        }

        /// <summary>
        /// Null or empty text returns an empty array before the font is checked, so a null font is
        /// accepted in that case. A read-only font throws, because it holds only the glyphs it
        /// already uses.
        /// </summary>
        internal static byte[] GetBytesFromString(Font font, string text)
        {
            if (string.IsNullOrEmpty(text))
                return new byte[] { };

            if (font == null)
                throw new ArgumentNullException("font");

            if (font.IsReadOnly)
                throw new InvalidOperationException("Font '" + font.Name + "' in this PdfDocument is readonly and contains only the used glyphs. It can't be used to add new text with new glyphs. Please use a new Font.");

            return font.GetBytesFromString(text);
        }

        /// <summary>
        /// Writes a one-byte length followed by at most 255 ASCII bytes. Non-ASCII characters
        /// become '?', and a null value writes a single zero byte.
        /// </summary>
        internal static void WritePascalString(Stream stream, string value)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            // MacRoman required for Pascal strings. PDF/A3 only requires ASCII, so we will just
            // convert all non-ascii characters to '?'
            string ascii = ToAscii(value);

            // Write Pascal string. First byte is length.
            if (ascii.Length > 255)
                ascii = ascii.Substring(0, 255);

            stream.WriteByte((byte)ascii.Length);

            // If PDFA_3, we MUST write ASCII instead of MacRoman.
            var data = Encoding.ASCII.GetBytes(ascii);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Each char above 127 becomes '?', so a surrogate pair turns into two '?' characters.
        /// </summary>
        private static string ToAscii(string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;

            var builder = new StringBuilder(s.Length);
            foreach (var ch in s)
            {
                builder.Append(ch <= 127 ? ch : '?');
            }

            return builder.ToString();
        }

        /// <summary>
        /// Pads with zero bytes up to the next multiple of four, using the given length rather than
        /// the stream position. A length of 10 leaves remainder 2 and writes 2 bytes; a length of
        /// 12 writes none.
        /// </summary>
        internal static void PadTo4(Stream stream, long currentLength)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            var remainder = currentLength % 4;
            var padding = remainder == 0 ? 0 : (4 - remainder);
            for (int i = 0; i < padding; i++)
                stream.WriteByte(0x00);
        }

        internal static List<List<char>> WrapByWordsPreserveNewlines(string text, double maxWidth, TextStyle textStyle)
        {
            // Wraps like WrapByWords, but splits a word wider than maxWidth across lines one
            // character at a time. Each newline token's text goes into the line buffer before the
            // buffer is flushed.
            var lines = new List<List<char>>();

            // Use an explicit builder so we can turn a list flush into:
            // A) finalize current buffer into 'lines'
            // B) allocate a new buffer with good capacity
            var current = new LineBuilder(capacity: 64);

            var font = textStyle.Font;
            var unitsPerEm = font.GetUnitsPerEm();
            // Scale from font units to text space: 12 / 1000 gives 0.012, so a 500-unit glyph
            // measures 6.
            var fontScale = textStyle.FontSize / unitsPerEm;

            foreach (var token in TokenizeTextWithNewlineText(text))
            {
                switch (token.Kind)
                {
                    case TextTokenKind.Newline:
                        if (!string.IsNullOrEmpty(token.Text))
                            current.AppendString(token.Text);

                        current.Flush(lines); // A Newline is not whitespace, so it resets the wrap state
                        continue;

                    case TextTokenKind.Whitespace:
                        // Whitespace at the start of a line is dropped, as in WrapByWords.
                        if (current.Count == 0)
                            continue;

                        double wsWidth = 0;
                        var ws = token.Text;
                        for (int i = 0; i < ws.Length; i++)
                            wsWidth += font.GetCharacterWidth(ws[i]) * fontScale;

                        if (current.Width + wsWidth > maxWidth)
                        {
                            // Whitespace that does not fit ends the line and is discarded, not
                            // moved to the next line.
                            current.Flush(lines);
                            continue;
                        }

                        // AppendString adds no width, so the measured width must be added right
                        // after it.
                        current.AppendString(ws);
                        current.Width += wsWidth;
                        continue;

                    default: // TextTokenKind.Word
                        double width = 0;
                        var word = token.Text;

                        for (int i = 0; i < word.Length; i++)
                            width += font.GetCharacterWidth(word[i]) * fontScale;

                        double lineEndWidth = current.Width + width;
                        bool tooLong = lineEndWidth > maxWidth;

                        // Easy case: fits
                        if (!tooLong)
                        {
                            current.AppendString(word);
                            current.Width += width;
                            continue;
                        }

                        // Commit whatever is pending before moving or splitting the word
                        if (current.Count > 0)
                            current.Flush(lines);

                        // If word doesn't fit, but fits an entire line, move the word to next line
                        if (width <= maxWidth)
                        {
                            current.AppendString(word); // This should fit because its shorter than a line
                            current.Width += width;
                            continue;
                        }

                        // Split giant word safely: always enqueue at least 1 char if it doesn't fit
                        for (int i = 0; i < word.Length; i++)
                        {
                            var ch = word[i];
                            var cw = font.GetCharacterWidth(ch) * fontScale;
                            var nextWidth = current.Width + cw;
                            var tooWide = nextWidth > maxWidth;

                            if (tooWide)
                            {
                                // If current is empty, you MUST ignore limit for this char to guarantee progress.
                                if (current.Count == 0)
                                {
                                    // A single glyph wider than maxWidth goes alone on its own
                                    // line, so every pass through the loop places a character.
                                    current.AppendChar(ch, cw);
                                    current.Flush(lines);
                                    continue;
                                }
                                else
                                {
                                    current.Flush(lines);
                                }
                            }

                            current.AppendChar(ch, cw);
                        }

                        continue;
                }
            }

            // Finalize
            TrimTrailingSpace(current.Line);
            if (current.Count > 0 || lines.Count == 0)
                lines.Add(current.Line);

            return lines;
        }

        /// <summary>
        /// Removes at most one trailing whitespace character, so a line ending in two spaces keeps
        /// one. Null and empty lines are left as they are.
        /// </summary>
        internal static void TrimTrailingSpace(List<char> line)
        {
            if (line == null)
                return;

            if (line.Count > 0 && char.IsWhiteSpace(line.Last()))
                line.RemoveAt(line.Count - 1);
        }

        /// <summary>
        /// A mutable struct used as a local, so its methods change that local in place. A copy
        /// would keep a stale Width while sharing the same Line list until the next Flush.
        /// </summary>
        private struct LineBuilder
        {
            public List<char> Line;
            public double Width;

            public int Count
            {
                get { return Line.Count; }
            }

            public LineBuilder(int capacity)
            {
                Line = new List<char>(capacity);
                Width = 0;
            }

            /// <summary>
            /// Adds a character together with its width; a negative width throws.
            /// </summary>
            public void AppendChar(char c, double charWidth)
            {
                if (charWidth < 0)
                    throw new InvalidDataException("charWidth must be greater than 0.");

                Line.Add(c);
                Width += charWidth;
            }

            /// <summary>
            /// Adds characters only and leaves Width unchanged, so callers add the measured width
            /// themselves.
            /// </summary>
            public void AppendString(string s)
            {
                if (s == null)
                    return;

                for (int i = 0; i < s.Length; i++)
                    Line.Add(s[i]);
            }

            /// <summary>
            /// Trims the current list and hands it to textLines, then starts a fresh list of the
            /// same capacity. The handed-over list is no longer reachable through this builder.
            /// </summary>
            public void Flush(List<List<char>> textLines)
            {
                if (textLines == null)
                    throw new ArgumentNullException("textLines");

                TrimTrailingSpace(Line);
                textLines.Add(Line);

                // New line buffer with reasonable capacity
                Line = new List<char>(Line.Capacity);
                Width = 0;
            }
        }

        /// <summary>
        /// Doubles the length: every byte becomes two uppercase ASCII hex digits, so 0x3C gives '3'
        /// then 'C'. An empty array gives an empty result.
        /// </summary>
        internal static byte[] ToHexAsciiBytes(byte[] src)
        {
            if (src == null)
                throw new ArgumentNullException("src");

            var hexAscci = new byte[src.Length * 2];
            var o = 0;
            for (int i = 0; i < src.Length; i++)
            {
                var b = src[i];
                hexAscci[o++] = Hex[b >> 4];
                hexAscci[o++] = Hex[b & 0x0F];
            }
            return hexAscci;
        }

        /// <summary>
        /// Each compressed stream in this class is produced here, matching the FlateDecode filter
        /// its dictionary declares.
        /// </summary>
        internal static byte[] CompressBytes(byte[] bytes)
        {
            var flateFilter = new FlateFilter();
            return flateFilter.Encode(bytes);
        }

        /// <summary>
        /// Returns three RGB numbers in 0..1, rounded to three decimals, so 128 gives 0.502 and 255
        /// gives 1. A missing colour gives black, 0 0 0.
        /// </summary>
        internal static List<IToken> GetTokensFromColor(Color? color)
        {
            if (!color.HasValue)
            {
                return new List<IToken> { new NumberToken(0), new NumberToken(0), new NumberToken(0) };
            }

            return new List<IToken>
            {
                new NumberToken(Math.Round(color.Value.R / 255.0, 3)),
                new NumberToken(Math.Round(color.Value.G / 255.0, 3)),
                new NumberToken(Math.Round(color.Value.B / 255.0, 3))
            };
        }

        /// <summary>
        /// Formats the time as D:yyyyMMddHHmmss, followed by Z for a zero offset, or otherwise by
        /// sign, hours, apostrophe, minutes and apostrophe. UTC values get offset zero, and Local
        /// or Unspecified values take the machine's local offset, so -05:30 is written as -05'30'.
        /// </summary>
        internal static string ToPdfDateString(DateTime dateTime)
        {
            // Normalize to DateTimeOffset
            DateTimeOffset dto = dateTime.Kind == DateTimeKind.Utc
                ? new DateTimeOffset(dateTime, TimeSpan.Zero)
                : new DateTimeOffset(dateTime);

            TimeSpan offset = dto.Offset;
            string timezoneString;

            if (offset == TimeSpan.Zero)
            {
                timezoneString = "Z";
            }
            else
            {
                // Duration drops the sign so Hours and Minutes print without a minus; the sign is
                // written separately.
                char sign = offset < TimeSpan.Zero ? '-' : '+';
                offset = offset.Duration();
                timezoneString = $"{sign}{offset.Hours:00}'{offset.Minutes:00}'";
            }

            string datePart = dto.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            return $"D:{datePart}{timezoneString}";
        }

        /// <summary>
        /// Normalises common variants before parsing. It strips D:, cuts everything after Z when
        /// apostrophes are present, trims trailing apostrophes and turns the rest into colons, so
        /// +05'00' becomes +05:00 and matches the zzz form. Null or empty returns null; a string
        /// that matches no format, including one short of fourteen digits, throws
        /// InvalidDataException.
        /// </summary>
        internal static DateTime? GetDateTimeFromPdfString(string pdfDate)
        {
            if (string.IsNullOrEmpty(pdfDate))
                return null;

            // Remove "D:" prefix if present
            if (pdfDate.StartsWith("D:"))
                pdfDate = pdfDate.Substring(2);

            // Handle cases like "U2000'00':00'Z"
            if (pdfDate.Contains("Z") && pdfDate.Contains("'"))
            {
                int zIndex = pdfDate.IndexOf('Z');
                pdfDate = pdfDate.Substring(0, zIndex + 1); // keep up to 'Z'
            }

            // Handle junk apostrophes at the end
            if (pdfDate.EndsWith("'"))
                pdfDate = pdfDate.TrimEnd('\'');

            // Replace junk separators with colon
            pdfDate = pdfDate.Replace("'", ":");

            // Formats are tried in order. When an offset is parsed, DateTimeStyles.None makes the
            // returned time local time.
            string[] formats = new[] {
                                        "yyyyMMddHHmmssK",   // full with offset
                                        "yyyyMMddHHmmssZ",   // Zulu
                                        "yyyyMMddHHmmsszzz", // offset with +HH:mm
                                        "yyyyMMddHHmmss"     // localtime
                  };

            DateTime result;
            if (DateTime.TryParseExact(pdfDate, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;

            throw new InvalidDataException("Can't parse date " + pdfDate);
        }

        /// <summary>
        /// Brute-force search from the current position: each start offset is tried by seeking
        /// there and reading up to pattern.Length bytes. A match returns the absolute start and
        /// leaves the stream just past the match. With no match, -1 is returned and the position
        /// stays wherever the last attempt stopped; non-seekable streams throw.
        /// </summary>
        internal static long IndexOf(Stream stream, byte[] pattern)
        {
            if (stream == null || pattern == null || pattern.Length == 0)
                return -1;

            if (!stream.CanSeek)
                throw new NotSupportedException("Stream must be seekable.");

            long startPosition = stream.Position;
            long endSearchPosition = stream.Length - pattern.Length;

            for (long i = startPosition; i <= endSearchPosition; i++)
            {
                stream.Position = i;
                bool match = true;

                for (int j = 0; j < pattern.Length; j++)
                {
                    int b = stream.ReadByte();
                    if (b < 0 || b != pattern[j])
                    {
                        match = false;
                        break;
                    }
                }

                if (match)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// The version is printed with one decimal, so 1.7 gives %PDF-1.7 and 2.0 gives %PDF-2.0.
        /// </summary>
        internal static void WriteHeader(Stream stream, double? version = null)
        {
            version ??= DefaultVersion;

            // Must be on first line of file.
            var s = "%PDF-" + version.Value.ToString("0.0", CultureInfo.InvariantCulture);
            WriteText(stream, s); // Header. MUST start at byte 0. Do not put whitespace anywhere before.
            WriteNewLine(stream);

            // PDF/A RECOMMENDED: Add 4 bytes after the header comment. Greater or equal to 128. Must tell reader it's not uft-8
            WriteText(stream, "%");
            WriteBytes(stream, new byte[] { 169, 205, 196, 210 });
            WriteNewLine(stream);
        }

        /// <summary>
        /// Returns false for a null reference or an empty list; otherwise matches entries with the
        /// == operator.
        /// </summary>
        internal static bool IsObjectReferencePartOfList(IndirectObjectReference objReference, IList<ObjectToken> list)
        {
            if (list == null || list.Count == 0 || objReference == null)
                return false;

            return list.Any(x => x.IndirectObjectReference == objReference);
        }

        /// <summary>
        /// Writes every object reachable from token that is not yet in existingObjectTokens,
        /// dependencies first, and returns only the objects this call wrote. Seeding the visited
        /// set with existing references keeps objects already written from being written twice.
        /// </summary>
        internal static IList<ObjectToken> WriteIndirectObjectReferences(Stream stream, PdfDocument pdfDoc, IToken token, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions)
        {
            if (pdfDoc == null)
                throw new ArgumentNullException("pdfDoc");
            if (existingObjectTokens == null)
                throw new ArgumentNullException("existingObjectTokens");

            var objectTokens = new List<ObjectToken>();

            var processedReferences = new HashSet<IndirectObjectReference>();
            foreach (var objToken in existingObjectTokens)
            {
                if (objToken.IndirectObjectReference != null)
                    processedReferences.Add(objToken.IndirectObjectReference);
            }

            WriteIndirectObjectReferences(stream, pdfDoc, token, processedReferences, objectTokens, saveOptions);

            return objectTokens;
        }

        /// <summary>
        /// Depth-first walk: streams recurse only into their dictionary values, arrays into their
        /// items and dictionaries into their values. Any other token kind ends the walk.
        /// </summary>
        private static void WriteIndirectObjectReferences(Stream stream, PdfDocument pdfDoc, IToken token, ISet<IndirectObjectReference> processedReferences, IList<ObjectToken> objectTokens, SaveOptions saveOptions)
        {
            var streamToken = token as StreamToken;
            if (streamToken != null)
            {
                foreach (var item in streamToken.StreamDictionary.Values)
                {
                    WriteIndirectObjectReferences(stream, pdfDoc, item, processedReferences, objectTokens, saveOptions);
                }

                return;
            }

            var arrayToken = token as ArrayToken;
            if (arrayToken != null)
            {
                foreach (var item in arrayToken.Data)
                {
                    WriteIndirectObjectReferences(stream, pdfDoc, item, processedReferences, objectTokens, saveOptions);
                }

                return;
            }

            var dictionaryToken = token as DictionaryToken;
            if (dictionaryToken != null)
            {
                foreach (var item in dictionaryToken.Data.Values)
                {
                    WriteIndirectObjectReferences(stream, pdfDoc, item, processedReferences, objectTokens, saveOptions);
                }

                return;
            }

            var objReferenceToken = token as IndirectObjectReferenceToken;
            if (objReferenceToken != null)
            {
                if (IsFontReferenceWrittenSeparately(pdfDoc, saveOptions, objReferenceToken.Data))
                    return;

                // The reference is marked as visited before its target is written, so a cycle,
                // such as a page and its parent pointing at each other, stops here.
                if (!processedReferences.Add(objReferenceToken.Data))
                    return;

                // A missing target throws InvalidDataException rather than leaving a dangling
                // reference.
                var objectFromReference = pdfDoc.ObjectFinder.GetIndirectObject(objReferenceToken.Data);
                if (objectFromReference == null)
                    throw new InvalidDataException(string.Format("Can't find object {0}.", objReferenceToken.Data));

                // When embedded files are being removed, such a target is skipped and not written.
                if (saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles &&
                    PdfAEmbeddedFileCleaner.IsEmbeddedFileObject(objectFromReference.Data))
                {
                    return;
                }

                var cleanToken = CleanTokenForSave(pdfDoc, objReferenceToken.Data, objectFromReference.Data, saveOptions);

                // Children are written before the object itself, so referenced objects come before
                // the objects that use them in the stream.
                WriteIndirectObjectReferences(stream, pdfDoc, cleanToken, processedReferences, objectTokens, saveOptions);

                // The object's own reference serves as resource context, which lets
                // CleanTokenForSave rewrite form streams.
                var newObjectToken = WriteObjectToken(stream, objReferenceToken.Data, cleanToken, saveOptions?.WriteContext);

                objectTokens.Add(newObjectToken);
                return;
            }
        }

        /// <summary>
        /// Applies only in a full rewrite. Returns true for substitute font references and for
        /// references of the document's own fonts, which the reference walk then leaves unwritten.
        /// </summary>
        private static bool IsFontReferenceWrittenSeparately(PdfDocument pdfDoc, SaveOptions saveOptions, IndirectObjectReference objectReference)
        {
            if (objectReference == null || saveOptions?.FullRewrite() != true)
                return false;

            if (saveOptions.FontSubstitutionResult?.ContainsSubstituteFontReference(objectReference) == true)
                return true;

            return pdfDoc.ResourceRepository.Fonts.Any(font => font?.ObjectReference == objectReference);
        }

        /// <summary>
        /// Two independent random GUIDs, each as 32 uppercase hex characters, form the two ID
        /// entries; every call makes a new pair.
        /// </summary>
        internal static ArrayToken CreateDocumentId()
        {
            return new ArrayToken(
                new List<IToken>
                {
                    new HexadecimalToken(Encoding.ASCII.GetBytes(Guid.NewGuid().ToString("N").ToUpperInvariant())),
                    new HexadecimalToken(Encoding.ASCII.GetBytes(Guid.NewGuid().ToString("N").ToUpperInvariant()))
                });
        }

        /// <summary>
        /// Info is allowed unless a PDF/A-4 standard is requested; missing options or missing
        /// standards count as allowed.
        /// </summary>
        internal static bool CanWriteInfo(SaveOptions saveOptions)
        {
            if (saveOptions == null)
                return true;

            if (saveOptions.Standards == null)
                return true;

            return saveOptions.Standards.IsPdfA_4() == false;
        }

        /// <summary>
        /// Same as WriteObjectToken, but the token first goes through CleanTokenForSave with the
        /// object's reference as resource context.
        /// </summary>
        internal static ObjectToken WriteCleanObjectToken(Stream stream, PdfDocument document, IndirectObjectReference indirectObjectReference, IToken token, SaveOptions saveOptions)
        {
            if (saveOptions == null)
                throw new ArgumentNullException("saveOptions");

            var cleanToken = CleanTokenForSave(document, indirectObjectReference, token, saveOptions);
            return WriteObjectToken(stream, indirectObjectReference, cleanToken, saveOptions.WriteContext);
        }

        /// <summary>
        /// Passes no resource context, so form streams are not rewritten, while the other cleaners
        /// still run.
        /// </summary>
        internal static IToken CleanTokenForSave(PdfDocument document, IToken token, SaveOptions saveOptions)
        {
            return CleanTokenForSave(document, null, token, saveOptions);
        }

        /// <summary>
        /// Runs the enabled cleaners in a fixed order, each receiving the previous result. The
        /// order is: form stream rewrite (only with a resource context), annotations, embedded
        /// files, LZW to Flate, colour spaces, dynamic behaviour, then rendering. With every option
        /// off, the token comes back unchanged.
        /// </summary>
        internal static IToken CleanTokenForSave(PdfDocument document, IndirectObjectReference resourceContext, IToken token, SaveOptions saveOptions)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            if (saveOptions == null)
                throw new ArgumentNullException("saveOptions");

            // TryCreate serves only as a test here; its output is discarded.
            if (resourceContext != null
                && token is StreamToken streamToken
                && FormObjectDictionary.TryCreate(streamToken.StreamDictionary, out _))
            {
                token = RewriteFormStreamTokenForSave(document, resourceContext, streamToken, saveOptions);
            }

            if (saveOptions.PdfWriteCleanupOptions.NormalizeAnnotations)
            {
                token = PdfAAnnotationCleaner.CleanToken(document, token);
            }

            if (saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles)
                token = PdfAEmbeddedFileCleaner.CleanToken(document, token);

            if (saveOptions.PdfWriteCleanupOptions.ConvertLzwDecodeToFlateDecode)
                token = PdfALzwStreamConverter.ConvertToken(token);

            if (saveOptions.PdfWriteCleanupOptions.NormalizeColorSpaces)
                token = PdfAColorSpaceCleaner.CleanToken(token, saveOptions);

            if (saveOptions.PdfWriteCleanupOptions.RemoveDynamicBehavior)
                token = PdfADynamicBehaviorCleaner.CleanToken(document, token);

            // Any one of the three rendering options triggers a single call to the rendering
            // cleaner.
            if (saveOptions.PdfWriteCleanupOptions.NormalizeRendering ||
                saveOptions.PdfWriteCleanupOptions.RemoveDeviceDependentRendering ||
                saveOptions.PdfWriteCleanupOptions.RemoveExternalRenderingDependencies)
            {
                token = PdfARenderingCleaner.CleanToken(token, saveOptions);
            }

            return token;
        }

        /// <summary>
        /// A PDF/A-4 standard forces version 2.0; otherwise the document's own version is kept.
        /// </summary>
        internal static double GetOutputPdfVersion(PdfDocument document, SaveOptions saveOptions)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            if (saveOptions?.Standards?.IsPdfA_4() == true)
                return Version2_0;

            return document.Version;
        }

        /// <summary>
        /// Extracts the form stream's operators, rewrites them for the save options and writes them
        /// back with the output version. The result is Flate-encoded under a copied dictionary. If
        /// no operator rewrite is needed, the original token is returned untouched.
        /// </summary>
        private static StreamToken RewriteFormStreamTokenForSave(PdfDocument document, IndirectObjectReference resourceContext, StreamToken streamToken, SaveOptions saveOptions)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (saveOptions == null)
                throw new ArgumentNullException("saveOptions");

            if (!PdfAContentOperatorRewriter.ShouldRewriteOperators(saveOptions))
                return streamToken;

            var operators = PageContentOperatorExtractor.FromStream(streamToken);
            var rewrittenOperators = PdfAContentOperatorRewriter.RewriteOperators(
                document,
                resourceContext,
                operators,
                saveOptions);

            using (var operatorStream = new MemoryStream())
            {
                var outputVersion = GetOutputPdfVersion(document, saveOptions);
                PageContentOperatorWriter.WriteAll(rewrittenOperators, operatorStream, outputVersion);

                // Copies the entries so the source stream's dictionary is not altered.
                var streamDictionary = new Dictionary<NameToken, IToken>(streamToken.StreamDictionary);
                var hasSubstitutions = saveOptions.FontSubstitutionResult?.HasSubstitutions == true;

                // Font resource references are adjusted when fonts were substituted or unused
                // fonts are being removed.
                if (hasSubstitutions || saveOptions.PdfWriteCleanupOptions.RemoveUnusedFontResources)
                {
                    PdfAFontOperatorRewriter.RewriteFontResourceReferences(
                        document,
                        resourceContext,
                        streamDictionary,
                        saveOptions);
                }

                // The content is re-encoded with Flate alone, so the old filter entry is replaced
                // and its DecodeParms, which no longer apply, are removed.
                streamDictionary[NameToken.Filter] = NameToken.FlateDecode;
                streamDictionary.Remove(NameToken.DecodeParameters);

                return StreamToken.Encode(streamDictionary, operatorStream.ToArray());
            }
        }

        /// <summary>
        /// Kinds produced by the two tokenizers below.
        /// </summary>
        private enum TextTokenKind { Word, Whitespace, Newline }

        /// <summary>
        /// Immutable pair of a token kind and its text.
        /// </summary>
        private readonly struct TextToken
        {
            internal TextTokenKind Kind { get; }
            internal string Text { get; }

            internal TextToken(TextTokenKind kind, string text)
            {
                Kind = kind;
                Text = text;
            }
        }

        // Splits text into words, whitespace runs and newlines (CRLF counts as one newline, without text)
        private static IEnumerable<TextToken> TokenizeText(string s)
        {
            // Newline tokens carry empty text. A lone CR or LF also counts as one newline, so CR
            // LF CR yields two.
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < s.Length && s[i + 1] == '\n')
                        i++;

                    i++;
                    yield return new TextToken(TextTokenKind.Newline, string.Empty);
                    continue;
                }

                // Whitespace runs stop at CR or LF, so newlines always come out as separate
                // tokens.
                if (char.IsWhiteSpace(c))
                {
                    int whitespaceStart = i;
                    do
                    {
                        i++;
                    }
                    while (i < s.Length && char.IsWhiteSpace(s[i]) && s[i] != '\r' && s[i] != '\n');

                    yield return new TextToken(TextTokenKind.Whitespace, s.Substring(whitespaceStart, i - whitespaceStart));
                    continue;
                }

                // A word runs until any whitespace character, newline characters included.
                int wordStart = i;
                do
                {
                    i++;
                }
                while (i < s.Length && !char.IsWhiteSpace(s[i]));

                yield return new TextToken(TextTokenKind.Word, s.Substring(wordStart, i - wordStart));
            }
        }

        // Same as TokenizeText, but newline tokens keep their text ("\r\n", "\r" or "\n")
        private static IEnumerable<TextToken> TokenizeTextWithNewlineText(string s)
        {
            // Example: "a\r\nb\rc" yields Word a, Newline "\r\n", Word b, Newline "\r", Word c.
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < s.Length && s[i + 1] == '\n')
                    {
                        i += 2;
                        yield return new TextToken(TextTokenKind.Newline, "\r\n");
                        continue;
                    }

                    i++;
                    yield return new TextToken(TextTokenKind.Newline, (c == '\r') ? "\r" : "\n");
                    continue;
                }

                if (char.IsWhiteSpace(c))
                {
                    int whitespaceStart = i;
                    do
                    {
                        i++;
                    }
                    while (i < s.Length && char.IsWhiteSpace(s[i]) && s[i] != '\r' && s[i] != '\n');

                    yield return new TextToken(TextTokenKind.Whitespace, s.Substring(whitespaceStart, i - whitespaceStart));
                    continue;
                }

                int wordStart = i;
                do
                {
                    i++;
                }
                while (i < s.Length && !char.IsWhiteSpace(s[i]));

                yield return new TextToken(TextTokenKind.Word, s.Substring(wordStart, i - wordStart));
            }
        }
    }
}
