/*
 * Represents a PDF name as a string and provides many shared, pre-built name instances for the
 * dictionary keys and values the library reads and writes. Names compare and hash by their text.
 * Any two instances with the same text behave as one key in a hashed dictionary, including
 * distinct static fields that share a spelling. ToString gives the slash-prefixed form for
 * display, while Write passes the text to WriterHelper.WriteName to produce the file bytes. The
 * static fields are created once when the class initializes and are reused rather than
 * reallocated.
 */
using System;
using System.IO;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
	/// <summary>
	/// Data has a private setter that only the constructor assigns, so once built an instance never
	/// changes; this is what lets the static instances below be shared across callers.
	/// </summary>
	internal class NameToken : IDataToken<string>
	{
		/// <summary>
		/// Stores the text without the leading slash, which ToString adds. Data is expected to be
		/// non-null, because Equals and GetHashCode call methods on it.
		/// </summary>
		internal NameToken( string data )
		{
			this.Data = data;
		}

		public string Data { get; private set; }

		/// <summary>
		/// Display form only: for example, Data "Type" gives "/Type". The bytes that reach a file
		/// come from Write, not from this method.
		/// </summary>
		public override string ToString()
		{
			return "/" + this.Data;
		}

		/// <summary>
		/// Ordinal, case-sensitive comparison of the text. FillAlpha ("ca") and StrokeAlpha ("CA")
		/// are unequal, while Caption and AnnotationOpacity (both "CA") are equal. A null argument
		/// or one that is not a NameToken yields false.
		/// </summary>
		public override bool Equals( object obj )
		{
		  NameToken token = ( obj as NameToken );
		  return ( token != null ) && token.Data.Equals( this.Data );
		}

		/// <summary>
		/// Hashes the same text that Equals compares, so equal names fall in the same bucket. A
		/// static field and any other NameToken built from the same text can therefore stand in for
		/// each other as dictionary keys.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Data.GetHashCode();
		}

		/// <summary>
		/// Leaves the file encoding of the text entirely to WriterHelper.WriteName. This method
		/// itself writes nothing before or after the name, so the caller must supply any
		/// separators.
		/// </summary>
		public void Write( Stream stream )
		{
			WriterHelper.WriteName( stream, this.Data );
		}

		/// <summary>
		/// Keys of the document information dictionary. ModifiedDate is spelled "ModDate" in the
		/// file, so when matching file text, search by the value, not by the field name.
		/// </summary>
		internal static readonly NameToken Title = new NameToken( "Title" );
		internal static readonly NameToken Author = new NameToken( "Author" );
		internal static readonly NameToken Subject = new NameToken( "Subject" );
		internal static readonly NameToken Keywords = new NameToken( "Keywords" );
		internal static readonly NameToken Creator = new NameToken( "Creator" );
		internal static readonly NameToken Producer = new NameToken( "Producer" );
		internal static readonly NameToken CreationDate = new NameToken( "CreationDate" );
		internal static readonly NameToken ModifiedDate = new NameToken( "ModDate" );

		/// <summary>
		/// Names used around the document catalog and page tree. Pages and Page further down differ
		/// by one letter and are distinct tokens.
		/// </summary>
		internal static readonly NameToken Type = new NameToken( "Type" );
		internal static readonly NameToken Catalog = new NameToken( "Catalog" );
		internal static readonly NameToken Pages = new NameToken( "Pages" );
		internal static readonly NameToken Parent = new NameToken( "Parent" );
		internal static readonly NameToken Kids = new NameToken( "Kids" );
		internal static readonly NameToken AcroForm = new NameToken( "AcroForm" );

		/// <summary>
		/// N shares the text "N" with Normal, None, Never and Action_Name below, so it is equal to
		/// each of them despite the unrelated field names.
		/// </summary>
		internal static readonly NameToken ProcSet = new NameToken( "ProcSet" );
		internal static readonly NameToken Count = new NameToken( "Count" );
		internal static readonly NameToken N = new NameToken( "N" );

		/// <summary>
		/// Stream and cross-reference names. FlateDecode, DCTDecode and JPXDecode take their text
		/// from StreamToken constants rather than literals, so changing those constants also
		/// changes the names written here.
		/// </summary>
		internal static readonly NameToken Length = new NameToken( "Length" );
		internal static readonly NameToken Length1 = new NameToken( "Length1" );
		internal static readonly NameToken Filter = new NameToken( "Filter" );
		internal static readonly NameToken Image = new NameToken( "Image" );
		internal static readonly NameToken Form = new NameToken( "Form" );
		internal static readonly NameToken FlateDecode = new NameToken( StreamToken.FlateDecode );
		internal static readonly NameToken DCTDecode = new NameToken( StreamToken.DCTDecode );
		internal static readonly NameToken JPXDecode = new NameToken( StreamToken.JPXDecode );
		/// <summary>
		/// Trailer and cross-reference keys. W is equal to Width below, since both hold "W". Id
		/// holds upper-case "ID", which compares unequal to "Id".
		/// </summary>
		internal static readonly NameToken Root = new NameToken( "Root" );
		internal static readonly NameToken Info = new NameToken( "Info" );
		internal static readonly NameToken Prev = new NameToken( "Prev" );
		internal static readonly NameToken W = new NameToken( "W" );
		internal static readonly NameToken Size = new NameToken( "Size" );
		internal static readonly NameToken Index = new NameToken( "Index" );
		internal static readonly NameToken Encrypt = new NameToken( "Encrypt" );
		internal static readonly NameToken Id = new NameToken( "ID" );

		/// <summary>
		/// The file spelling is the abbreviated "DecodeParms". InlineImageDecodeParameters further
		/// down uses "DP" and is not equal to this token.
		/// </summary>
		internal static readonly NameToken DecodeParameters = new NameToken( "DecodeParms" );

		/// <summary>
		/// LZWDecode again takes its text from StreamToken. InlineImageFilter and
		/// InlineImageLZWDecode hold the shorter spellings "F" and "LZW" and are not equal to
		/// Filter or LZWDecode. An equality-based lookup that must accept both forms has to compare
		/// against both tokens.
		/// </summary>
		internal static readonly NameToken LZWDecode = new NameToken( StreamToken.LZWDecode );
		internal static readonly NameToken InlineImageFilter = new NameToken( "F" );
		internal static readonly NameToken InlineImageLZWDecode = new NameToken( "LZW" );

		/// <summary>
		/// Decoding-parameter keys whose text matches the field names.
		/// </summary>
		internal static readonly NameToken Predictor = new NameToken( "Predictor" );
		internal static readonly NameToken EarlyChange = new NameToken( "EarlyChange" );
		internal static readonly NameToken Columns = new NameToken( "Columns" );
		internal static readonly NameToken Colors = new NameToken( "Colors" );
		internal static readonly NameToken BitsPerComponent = new NameToken( "BitsPerComponent" );

		/// <summary>
		/// Image and soft-mask keys. Image_SMask equals SoftMask (both "SMask"). Image_Width and
		/// Image_Height keep the full words, whereas the field Width below is "W". BackdropColor
		/// equals BorderColor (both "BC"). SoftMaskSubtype holds "S", the text shared by seven
		/// other fields.
		/// </summary>
		internal static readonly NameToken Image_SMask = new NameToken( "SMask" );
		internal static readonly NameToken Image_Width = new NameToken( "Width" );
		internal static readonly NameToken Image_Height = new NameToken( "Height" );
		internal static readonly NameToken Image_SMaskInData = new NameToken( "SMaskInData" );
		internal static readonly NameToken ImageMask = new NameToken( "ImageMask" );
		internal static readonly NameToken InlineImageMask = new NameToken( "IM" );
		internal static readonly NameToken SoftMaskSubtype = new NameToken( "S" );
		internal static readonly NameToken SoftMaskGroup = new NameToken( "G" );
		internal static readonly NameToken BackdropColor = new NameToken( "BC" );

		/// <summary>
		/// Page dictionary keys, including the five box names, each a distinct token.
		/// </summary>
		internal static readonly NameToken Page = new NameToken( "Page" );
		internal static readonly NameToken Resources = new NameToken( "Resources" );
		internal static readonly NameToken MediaBox = new NameToken( "MediaBox" );
		internal static readonly NameToken CropBox = new NameToken( "CropBox" );
		internal static readonly NameToken BleedBox = new NameToken( "BleedBox" );
		internal static readonly NameToken TrimBox = new NameToken( "TrimBox" );
		internal static readonly NameToken ArtBox = new NameToken( "ArtBox" );
		internal static readonly NameToken Contents = new NameToken( "Contents" );
		internal static readonly NameToken Rotate = new NameToken( "Rotate" );

		/// <summary>
		/// Resource category names; each text matches its field name.
		/// </summary>
		internal static readonly NameToken Font = new NameToken( "Font" );
		internal static readonly NameToken XObject = new NameToken( "XObject" );
		internal static readonly NameToken ColorSpace = new NameToken( "ColorSpace" );

		internal static readonly NameToken WhitePoint = new NameToken( "WhitePoint" );
		internal static readonly NameToken BlackPoint = new NameToken( "BlackPoint" );
		internal static readonly NameToken Gamma = new NameToken( "Gamma" );

		/// <summary>
		/// Font dictionary keys and subtype values. Type1 and Type0 differ only by the digit, so
		/// they are distinct tokens.
		/// </summary>
		internal static readonly NameToken BaseFont = new NameToken( "BaseFont" );
		internal static readonly NameToken ToUnicode = new NameToken( "ToUnicode" );
		internal static readonly NameToken FirstChar = new NameToken( "FirstChar" );
		internal static readonly NameToken LastChar = new NameToken( "LastChar" );
		internal static readonly NameToken Widths = new NameToken( "Widths" );
		internal static readonly NameToken Subtype = new NameToken( "Subtype" );
		internal static readonly NameToken Widget = new NameToken( "Widget" );
		internal static readonly NameToken Type1 = new NameToken( "Type1" );
		internal static readonly NameToken DescendantFonts = new NameToken( "DescendantFonts" );

		/// <summary>
		/// DefaultWidth is written as "DW"; the other three keep their field spelling.
		/// </summary>
		internal static readonly NameToken Encoding = new NameToken( "Encoding" );
		internal static readonly NameToken DefaultWidth = new NameToken( "DW" );
		internal static readonly NameToken BaseEncoding = new NameToken( "BaseEncoding" );
		internal static readonly NameToken Differences = new NameToken( "Differences" );

		internal static readonly NameToken FontDescriptor = new NameToken( "FontDescriptor" );

		/// <summary>
		/// Font descriptor keys. FontFile, FontFile2 and FontFile3 are three distinct names, and
		/// none is equal to another.
		/// </summary>
		internal static readonly NameToken Ascent = new NameToken( "Ascent" );
		internal static readonly NameToken Descent = new NameToken( "Descent" );
		internal static readonly NameToken FontName = new NameToken( "FontName" );
		internal static readonly NameToken Flags = new NameToken( "Flags" );
		internal static readonly NameToken FontBBox = new NameToken( "FontBBox" );
		internal static readonly NameToken ItalicAngle = new NameToken( "ItalicAngle" );
		internal static readonly NameToken CapHeight = new NameToken( "CapHeight" );
		internal static readonly NameToken AvgWidth = new NameToken( "AvgWidth" );
		internal static readonly NameToken MaxWidth = new NameToken( "MaxWidth" );
		internal static readonly NameToken FontWeight = new NameToken( "FontWeight" );
		internal static readonly NameToken StemV = new NameToken( "StemV" );
		internal static readonly NameToken XHeight = new NameToken( "XHeight" );
		internal static readonly NameToken FontFile = new NameToken( "FontFile" );
		internal static readonly NameToken FontFile2 = new NameToken( "FontFile2" );
		internal static readonly NameToken FontFile3 = new NameToken( "FontFile3" );
		internal static readonly NameToken TrueType = new NameToken( "TrueType" );

		/// <summary>
		/// Names for CID-keyed fonts, written exactly as their field names.
		/// </summary>
		internal static readonly NameToken CIDFontType2 = new NameToken( "CIDFontType2" );
		internal static readonly NameToken CIDSystemInfo = new NameToken( "CIDSystemInfo" );
		internal static readonly NameToken CIDToGIDMap = new NameToken( "CIDToGIDMap" );
		internal static readonly NameToken Identity = new NameToken( "Identity" );
		internal static readonly NameToken Type0 = new NameToken( "Type0" );

		/// <summary>
		/// Encryption dictionary names, several of which overlap other groups: V equals Value,
		/// Revision ("R") equals Rotation, AppearanceRollover and Reply, Owner ("O") equals
		/// Outline, User ("U") equals U, Access ("P") equals four other fields, and Permissions
		/// equals Perms. Only the text matters, so choosing among equal fields affects readability,
		/// not behaviour.
		/// </summary>
		internal static readonly NameToken V = new NameToken( "V" );
		internal static readonly NameToken Revision = new NameToken( "R" );
		internal static readonly NameToken Owner = new NameToken( "O" );
		internal static readonly NameToken User = new NameToken( "U" );
		internal static readonly NameToken Standard = new NameToken( "Standard" );
		internal static readonly NameToken Access = new NameToken( "P" );
		internal static readonly NameToken CryptFilter = new NameToken( "CF" );
		internal static readonly NameToken AESV2 = new NameToken( "AESV2" );
		internal static readonly NameToken CryptFilterMethod = new NameToken( "CFM" );
		internal static readonly NameToken StreamFilter = new NameToken( "StmF" );
		internal static readonly NameToken StringFilter = new NameToken( "StrF" );
		internal static readonly NameToken StandardCryptFilter = new NameToken( "StdCF" );
		internal static readonly NameToken AuthEvent = new NameToken( "AuthEvent" );
		internal static readonly NameToken DocOpen = new NameToken( "DocOpen" );
		internal static readonly NameToken EncryptMetadata = new NameToken( "EncryptMetadata" );
		internal static readonly NameToken AESV3 = new NameToken( "AESV3" );
		internal static readonly NameToken OwnerEncryption = new NameToken( "OE" );
		internal static readonly NameToken UserEncryption = new NameToken( "UE" );
		internal static readonly NameToken Permissions = new NameToken( "Perms" );

		/// <summary>
		/// Function dictionary keys, written in full.
		/// </summary>
		internal static readonly NameToken FunctionType = new NameToken( "FunctionType" );
		internal static readonly NameToken Domain = new NameToken( "Domain" );
		internal static readonly NameToken Range = new NameToken( "Range" );

		internal static readonly NameToken C0 = new NameToken( "C0" );
		internal static readonly NameToken C1 = new NameToken( "C1" );

		/// <summary>
		/// Form field type values are stored under their short spellings "Btn", "Tx", "Ch" and
		/// "Sig". FieldType is "FT" and FieldFlag is "Ff"; these are case-sensitive.
		/// </summary>
		internal static readonly NameToken ButtonType = new NameToken( "Btn" );
		internal static readonly NameToken TextType = new NameToken( "Tx" );
		internal static readonly NameToken ChoiceType = new NameToken( "Ch" );
		internal static readonly NameToken SignatureType = new NameToken( "Sig" );
		internal static readonly NameToken Fields = new NameToken( "Fields" );
		internal static readonly NameToken NeedAppearances = new NameToken( "NeedAppearances" );
		internal static readonly NameToken FieldType = new NameToken( "FT" );
		internal static readonly NameToken FieldFlag = new NameToken( "Ff" );

		/// <summary>
		/// FieldName ("T") equals AnnotationTitle. PageFormField ("P") equals Access, P, Push and
		/// StructureParent.
		/// </summary>
		internal static readonly NameToken FieldName = new NameToken( "T" );
		internal static readonly NameToken AlternateFieldName = new NameToken( "TU" );
		internal static readonly NameToken MappingFieldName = new NameToken( "TM" );
		internal static readonly NameToken PageFormField = new NameToken( "P" );

		/// <summary>
		/// Widget appearance and border-style names. BackGroundColor ("BG") equals BlackGeneration,
		/// and Rotation ("R") equals Revision. Style and Solid both hold "S", and Width holds "W"
		/// rather than the full word used by Image_Width.
		/// </summary>
		internal static readonly NameToken Rect = new NameToken( "Rect" );
		internal static readonly NameToken AppearanceCharacteristicsDict = new NameToken( "MK" );
		internal static readonly NameToken BackGroundColor = new NameToken( "BG" );
		internal static readonly NameToken BorderColor = new NameToken( "BC" );
		internal static readonly NameToken BorderStyle = new NameToken( "BS" );
		internal static readonly NameToken Rotation = new NameToken( "R" );
		internal static readonly NameToken Width = new NameToken( "W" );
		internal static readonly NameToken Style = new NameToken( "S" );
		internal static readonly NameToken Dash = new NameToken( "D" );
		internal static readonly NameToken Beveled = new NameToken( "B" );
		internal static readonly NameToken Inset = new NameToken( "I" );
		internal static readonly NameToken U = new NameToken( "U" );
		internal static readonly NameToken Solid = new NameToken( "S" );

		internal static readonly NameToken Highlighting = new NameToken( "H" );
		internal static readonly NameToken TP = new NameToken( "TP" );

		/// <summary>
		/// Icon-fit keys; Anchor ("A") equals Always and Action_Dict.
		/// </summary>
		internal static readonly NameToken IconFit = new NameToken( "IF" );
		internal static readonly NameToken ScaleWhen = new NameToken( "SW" );
		internal static readonly NameToken Anchor = new NameToken( "A" );
		internal static readonly NameToken FitBounds = new NameToken( "FB" );

		/// <summary>
		/// Field value and appearance keys. Value equals V, and Caption ("CA") equals
		/// AnnotationOpacity and StrokeAlpha. Off and Yes are written in full.
		/// </summary>
		internal static readonly NameToken DefaultAppearance = new NameToken( "DA" );
		internal static readonly NameToken DefaultResources = new NameToken( "DR" );
		internal static readonly NameToken Value = new NameToken( "V" );
		internal static readonly NameToken DefaultValue = new NameToken( "DV" );
		internal static readonly NameToken Off = new NameToken( "Off" );
		internal static readonly NameToken Yes = new NameToken( "Yes" );
		internal static readonly NameToken Caption = new NameToken( "CA" );

		/// <summary>
		/// Normal here is "N", not the word "Normal". BlendModeNormal holds that word, so the two
		/// fields are not interchangeable.
		/// </summary>
		internal static readonly NameToken AppearanceState = new NameToken( "AS" );
		internal static readonly NameToken Appearance = new NameToken( "AP" );
		internal static readonly NameToken Normal = new NameToken( "N" );

		/// <summary>
		/// Annotation keys. AnnotationFlags ("F") equals the four other fields with text "F",
		/// including FileName and ExternalFile.
		/// </summary>
		internal static readonly NameToken AnnotationFlags = new NameToken( "F" );
		internal static readonly NameToken AnnotationOpacity = new NameToken( "CA" );
		internal static readonly NameToken AnnotationSubject = new NameToken( "Subj" );
		internal static readonly NameToken AnnotationTitle = new NameToken( "T" );

		internal static readonly NameToken QuadPoints = new NameToken( "QuadPoints" );

		/// <summary>
		/// Choice and text field keys. Indexes is "I", unlike Index ("Index") above, and Options is
		/// written "Opt".
		/// </summary>
		internal static readonly NameToken Quadding = new NameToken( "Q" );
		internal static readonly NameToken MaxLen = new NameToken( "MaxLen" );
		internal static readonly NameToken Indexes = new NameToken( "I" );
		internal static readonly NameToken TopIndex = new NameToken( "TI" );
		internal static readonly NameToken Options = new NameToken( "Opt" );

		/// <summary>
		/// Signature dictionary names. Modified is "M". P and Perms repeat the text of Access and
		/// Permissions, so they are equal to them.
		/// </summary>
		internal static readonly NameToken Name = new NameToken( "Name" );
		internal static readonly NameToken Modified = new NameToken( "M" );
		internal static readonly NameToken Location = new NameToken( "Location" );
		internal static readonly NameToken Reason = new NameToken( "Reason" );
		internal static readonly NameToken ContactInfo = new NameToken( "ContactInfo" );
		internal static readonly NameToken Reference = new NameToken( "Reference" );
		internal static readonly NameToken SigRef = new NameToken( "SigRef" );
		internal static readonly NameToken TransformMethod = new NameToken( "TransformMethod" );
		internal static readonly NameToken DocMDP = new NameToken( "DocMDP" );
		internal static readonly NameToken FieldMDP = new NameToken( "FieldMDP" );
		internal static readonly NameToken DigestMethod = new NameToken( "DigestMethod" );
		internal static readonly NameToken SHA256 = new NameToken( "SHA256" );
		internal static readonly NameToken TransformParams = new NameToken( "TransformParams" );
		internal static readonly NameToken P = new NameToken( "P" );
		internal static readonly NameToken Perms = new NameToken( "Perms" );
		internal static readonly NameToken Lock = new NameToken( "Lock" );

		/// <summary>
		/// Action and media names. In this group, ThreeD is the only field whose name cannot match
		/// its text, because a C# identifier cannot start with the digit in "3D".
		/// </summary>
		internal static readonly NameToken Action = new NameToken( "Action" );
		internal static readonly NameToken OpenAction = new NameToken( "OpenAction" );
		internal static readonly NameToken Movie = new NameToken( "Movie" );
		internal static readonly NameToken Sound = new NameToken( "Sound" );
		internal static readonly NameToken Screen = new NameToken( "Screen" );
		internal static readonly NameToken RichMedia = new NameToken( "RichMedia" );
		internal static readonly NameToken ThreeD = new NameToken( "3D" );
		internal static readonly NameToken All = new NameToken( "All" );
		internal static readonly NameToken Include = new NameToken( "Include" );
		internal static readonly NameToken Exclude = new NameToken( "Exclude" );

		/// <summary>
		/// Additional-action keys. Formatting ("F") and KeyStroke ("K") share their text with other
		/// fields, so they compare equal to them.
		/// </summary>
		internal static readonly NameToken AdditionalActions = new NameToken( "AA" );
		internal static readonly NameToken Formatting = new NameToken( "F" );
		internal static readonly NameToken KeyStroke = new NameToken( "K" );
		internal static readonly NameToken JS = new NameToken( "JS" );

		internal static readonly NameToken JavaScript = new NameToken( "JavaScript" );
		internal static readonly NameToken Annot = new NameToken( "Annot" );

		/// <summary>
		/// Scaling and highlighting values. None and Never are both "N", so they are the same name
		/// in a file and equal as tokens. None is also distinct from TransparencyNone, which holds
		/// the full word "None".
		/// </summary>
		internal static readonly NameToken None = new NameToken( "N" );
		internal static readonly NameToken Invert = new NameToken( "I" );
		internal static readonly NameToken Outline = new NameToken( "O" );
		internal static readonly NameToken Push = new NameToken( "P" );
		internal static readonly NameToken Always = new NameToken( "A" );
		internal static readonly NameToken TooBig = new NameToken( "B" );
		internal static readonly NameToken TooSmall = new NameToken( "S" );
		internal static readonly NameToken Never = new NameToken( "N" );

		/// <summary>
		/// Bounding box and matrix keys for content streams.
		/// </summary>
		internal static readonly NameToken BBox = new NameToken( "BBox" );
		internal static readonly NameToken Matrix = new NameToken( "Matrix" );

		/// <summary>
		/// Signature handler and sub-filter values. They keep their exact case and dots,
		/// "Adobe.PPKLite" and lower-case "adbe.pkcs7.detached". Because comparison is ordinal, any
		/// other casing would not be equal.
		/// </summary>
		internal static readonly NameToken AdobePPKLite = new NameToken( "Adobe.PPKLite" );
		internal static readonly NameToken AdobePPKCS7Detached = new NameToken( "adbe.pkcs7.detached" );
		internal static readonly NameToken SubFilter = new NameToken( "SubFilter" );
		internal static readonly NameToken ByteRange = new NameToken( "ByteRange" );
		internal static readonly NameToken SigFlags = new NameToken( "SigFlags" );

		/// <summary>
		/// Image decode and colour-space names, followed by the Registry, Ordering and Supplement
		/// keys.
		/// </summary>
		internal static readonly NameToken Decode = new NameToken( "Decode" );
		internal static readonly NameToken DeviceCMYK = new NameToken( "DeviceCMYK" );
		internal static readonly NameToken DeviceGray = new NameToken( "DeviceGray" );
		internal static readonly NameToken DeviceN = new NameToken( "DeviceN" );
		internal static readonly NameToken DeviceRGB = new NameToken( "DeviceRGB" );
		internal static readonly NameToken Registry = new NameToken( "Registry" );
		internal static readonly NameToken Ordering = new NameToken( "Ordering" );
		internal static readonly NameToken Supplement = new NameToken( "Supplement" );

		/// <summary>
		/// Procedure-set names. ImageB, ImageC and ImageI are distinct from Image.
		/// </summary>
		internal static readonly NameToken PDF = new NameToken( "PDF" );
		internal static readonly NameToken Text = new NameToken( "Text" );
		internal static readonly NameToken ImageB = new NameToken( "ImageB" );
		internal static readonly NameToken ImageC = new NameToken( "ImageC" );
		internal static readonly NameToken ImageI = new NameToken( "ImageI" );

		/// <summary>
		/// Outline and destination names. Action_Dict, Action_Subtype, Action_Dest and Action_Name
		/// use "A", "S", "D" and "N", so they are equal to the same spellings elsewhere. The Fit
		/// family are distinct full words.
		/// </summary>
		internal static readonly NameToken Outlines = new NameToken( "Outlines" );
		internal static readonly NameToken First = new NameToken( "First" );
		internal static readonly NameToken Last = new NameToken( "Last" );
		internal static readonly NameToken Next = new NameToken( "Next" );
		internal static readonly NameToken Dest = new NameToken( "Dest" );
		internal static readonly NameToken Action_Dict = new NameToken( "A" );
		internal static readonly NameToken Action_Subtype = new NameToken( "S" );
		internal static readonly NameToken Action_Dest = new NameToken( "D" );
		internal static readonly NameToken GoTo = new NameToken( "GoTo" );
		internal static readonly NameToken GoToR = new NameToken( "GoToR" );
		internal static readonly NameToken Named = new NameToken( "Named" );
		internal static readonly NameToken Action_Name = new NameToken( "N" );
		internal static readonly NameToken XYZ = new NameToken( "XYZ" );
		internal static readonly NameToken Fit = new NameToken( "Fit" );
		internal static readonly NameToken FitH = new NameToken( "FitH" );
		internal static readonly NameToken FitV = new NameToken( "FitV" );
		internal static readonly NameToken FitR = new NameToken( "FitR" );
		internal static readonly NameToken FitB = new NameToken( "FitB" );
		internal static readonly NameToken FitBH = new NameToken( "FitBH" );
		internal static readonly NameToken FitBV = new NameToken( "FitBV" );
		internal static readonly NameToken Link = new NameToken( "Link" );
		internal static readonly NameToken Link_URI = new NameToken( "URI" );
		internal static readonly NameToken Annots = new NameToken( "Annots" );
		internal static readonly NameToken Color = new NameToken( "C" );

		/// <summary>
		/// Text-markup annotation subtypes, written in full.
		/// </summary>
		internal static readonly NameToken Highlight = new NameToken( "Highlight" );
		internal static readonly NameToken Underline = new NameToken( "Underline" );
		internal static readonly NameToken StrikeOut = new NameToken( "StrikeOut" );
		internal static readonly NameToken Squiggly = new NameToken( "Squiggly" );

		/// <summary>
		/// File specification names. FileSpec's text is "Filespec" with a lower-case s, so a token
		/// built from "FileSpec" would not be equal to it.
		/// </summary>
		internal static readonly NameToken FileSpec = new NameToken( "Filespec" );
		internal static readonly NameToken FileName = new NameToken( "F" );
		internal static readonly NameToken UnicodeFileName = new NameToken( "UF" );
		internal static readonly NameToken Desc = new NameToken( "Desc" );
		internal static readonly NameToken EF = new NameToken( "EF" );
		internal static readonly NameToken EmbeddedFile = new NameToken( "EmbeddedFile" );
		internal static readonly NameToken EmbeddedFiles = new NameToken( "EmbeddedFiles" );
		internal static readonly NameToken Names = new NameToken( "Names" );
		internal static readonly NameToken Params = new NameToken( "Params" );

		internal static readonly NameToken AFRelationship = new NameToken( "AFRelationship" );
		internal static readonly NameToken AF = new NameToken( "AF" );

		/// <summary>
		/// StructureKids ("K") equals KeyStroke and Knockout.
		/// </summary>
		internal static readonly NameToken StructTreeRoot = new NameToken( "StructTreeRoot" );
		internal static readonly NameToken StructElem = new NameToken( "StructElem" );
		internal static readonly NameToken StructureKids = new NameToken( "K" );

		internal static readonly NameToken Watermark = new NameToken( "Watermark" );
		internal static readonly NameToken Header = new NameToken( "Header" );
		internal static readonly NameToken Footer = new NameToken( "Footer" );
		internal static readonly NameToken Pagination = new NameToken( "Pagination" );
		internal static readonly NameToken Private = new NameToken( "Private" );

		/// <summary>
		/// ADBE_CompoundType keeps its underscore and upper-case prefix exactly.
		/// </summary>
		internal static readonly NameToken AdobeCompoundType = new NameToken( "ADBE_CompoundType" );
		internal static readonly NameToken PieceInfo = new NameToken( "PieceInfo" );
		internal static readonly NameToken DocSettings = new NameToken( "DocSettings" );

		internal static readonly NameToken FontSize = new NameToken( "FontSize" );
		internal static readonly NameToken ExtGState = new NameToken( "ExtGState" );
		internal static readonly NameToken Properties = new NameToken( "Properties" );

		/// <summary>
		/// FillAlpha and StrokeAlpha differ only in case, so they are separate keys.
		/// </summary>
		internal static readonly NameToken FillAlpha = new NameToken( "ca" );
		internal static readonly NameToken StrokeAlpha = new NameToken( "CA" );

		/// <summary>
		/// External-file stream keys. ExternalFile holds "F", like FileName.
		/// </summary>
		internal static readonly NameToken ExternalFile = new NameToken( "F" );
		internal static readonly NameToken ExternalFileFilter = new NameToken( "FFilter" );
		internal static readonly NameToken ExternalFileDecodeParameters = new NameToken( "FDecodeParms" );
		internal static readonly NameToken Alternates = new NameToken( "Alternates" );

		internal static readonly NameToken OPI = new NameToken( "OPI" );

		/// <summary>
		/// PostScript is written as "PS".
		/// </summary>
		internal static readonly NameToken Ref = new NameToken( "Ref" );
		internal static readonly NameToken PostScript = new NameToken( "PS" );

		/// <summary>
		/// Graphics-state keys in plain and "2" variants. BlackGeneration ("BG") equals
		/// BackGroundColor.
		/// </summary>
		internal static readonly NameToken TransferFunction = new NameToken( "TR" );
		internal static readonly NameToken TransferFunction2 = new NameToken( "TR2" );
		internal static readonly NameToken Halftone = new NameToken( "HT" );
		internal static readonly NameToken BlackGeneration = new NameToken( "BG" );
		internal static readonly NameToken BlackGeneration2 = new NameToken( "BG2" );
		internal static readonly NameToken UndercolorRemoval = new NameToken( "UCR" );
		internal static readonly NameToken UndercolorRemoval2 = new NameToken( "UCR2" );

		/// <summary>
		/// BlendMode is written "BM", and SoftMask equals Image_SMask.
		/// </summary>
		internal static readonly NameToken BlendMode = new NameToken( "BM" );
		internal static readonly NameToken BlendModeNormal = new NameToken( "Normal" );
		internal static readonly NameToken SoftMask = new NameToken( "SMask" );
		internal static readonly NameToken AlphaIsShape = new NameToken( "AIS" );
		internal static readonly NameToken TextKnockout = new NameToken( "TK" );

		/// <summary>
		/// TransparencyNone is the full word "None", unlike the field None, which is "N".
		/// </summary>
		internal static readonly NameToken TransparencyNone = new NameToken( "None" );
		internal static readonly NameToken Compatible = new NameToken( "Compatible" );

		internal static readonly NameToken ActualText = new NameToken( "ActualText" );

		/// <summary>
		/// Group keys. GroupSubtype ("S"), Isolated ("I") and Knockout ("K") share their text with
		/// other fields.
		/// </summary>
		internal static readonly NameToken Group = new NameToken( "Group" );
		internal static readonly NameToken GroupSubtype = new NameToken( "S" );
		internal static readonly NameToken Transparency = new NameToken( "Transparency" );
		internal static readonly NameToken Isolated = new NameToken( "I" );
		internal static readonly NameToken Knockout = new NameToken( "K" );

		internal static readonly NameToken Metadata = new NameToken( "Metadata" );
		internal static readonly NameToken XML = new NameToken( "XML" );

		/// <summary>
		/// Output intent names. OutputIntentSubtype is another "S", and GTS_PDFA1 keeps its
		/// underscore.
		/// </summary>
		internal static readonly NameToken OutputIntents = new NameToken( "OutputIntents" );
		internal static readonly NameToken OutputIntent = new NameToken( "OutputIntent" );
		internal static readonly NameToken OutputIntentSubtype = new NameToken( "S" );
		internal static readonly NameToken GTS_PDFA1 = new NameToken( "GTS_PDFA1" );
		internal static readonly NameToken OutputConditionIdentifier = new NameToken( "OutputConditionIdentifier" );
		internal static readonly NameToken RegistryName = new NameToken( "RegistryName" );
		internal static readonly NameToken DestOutputProfile = new NameToken( "DestOutputProfile" );

		internal static readonly NameToken CS = new NameToken( "CS" );

		/// <summary>
		/// RenderingIntent is written "Intent". InlineImageInterpolate below is the short "I",
		/// which is not equal to Interpolate.
		/// </summary>
		internal static readonly NameToken Interpolate = new NameToken( "Interpolate" );
		internal static readonly NameToken RenderingIntent = new NameToken( "Intent" );

		internal static readonly NameToken InlineImageInterpolate = new NameToken( "I" );

		/// <summary>
		/// Structure tree and marked-content names. StructureType ("S") and StructureParent ("P")
		/// share text with other groups. StructParents and StructParent differ by one letter and
		/// are distinct tokens.
		/// </summary>
		internal static readonly NameToken MarkInfo = new NameToken( "MarkInfo" );
		internal static readonly NameToken Marked = new NameToken( "Marked" );
		internal static readonly NameToken RoleMap = new NameToken( "RoleMap" );
		internal static readonly NameToken ParentTree = new NameToken( "ParentTree" );
		internal static readonly NameToken MCID = new NameToken( "MCID" );
		internal static readonly NameToken Lang = new NameToken( "Lang" );
		internal static readonly NameToken StructureType = new NameToken( "S" );
		internal static readonly NameToken StructureParent = new NameToken( "P" );
		internal static readonly NameToken IDTree = new NameToken( "IDTree" );
		internal static readonly NameToken StructParents = new NameToken( "StructParents" );
		internal static readonly NameToken StructParent = new NameToken( "StructParent" );
		internal static readonly NameToken ParentTreeNextKey = new NameToken( "ParentTreeNextKey" );
		internal static readonly NameToken MCR = new NameToken( "MCR" );
		internal static readonly NameToken OBJR = new NameToken( "OBJR" );
		internal static readonly NameToken Obj = new NameToken( "Obj" );
		internal static readonly NameToken Pg = new NameToken( "Pg" );
		internal static readonly NameToken Nums = new NameToken( "Nums" );
		internal static readonly NameToken Stm = new NameToken( "Stm" );
		internal static readonly NameToken StmOwn = new NameToken( "StmOwn" );
		internal static readonly NameToken Alt = new NameToken( "Alt" );

		internal static readonly NameToken FileAttachment = new NameToken( "FileAttachment" );

		/// <summary>
		/// Inline image short spellings. The long forms above, "DecodeParms" and "Length", are not
		/// equal to "DP" and "L".
		/// </summary>
		internal static readonly NameToken InlineImageDecodeParameters = new NameToken( "DP" );

		/// <summary>
		/// Appearance sub-dictionary keys that pair with Normal ("N") above. AppearanceRollover
		/// ("R") and AppearanceDown ("D") equal the other fields with the same letters.
		/// </summary>
		internal static readonly NameToken AppearanceRollover = new NameToken( "R" );
		internal static readonly NameToken AppearanceDown = new NameToken( "D" );

		internal static readonly NameToken InlineImageLength = new NameToken( "L" );

		internal static readonly NameToken Paragraph = new NameToken( "Paragraph" );
		internal static readonly NameToken NewParagraph = new NameToken( "NewParagraph" );

		/// <summary>
		/// Annotation icon and reply names. InReplyTo is "IRT" and ReplyType is "RT". Reply ("R")
		/// equals Revision, Rotation and AppearanceRollover.
		/// </summary>
		internal static readonly NameToken Help = new NameToken( "Help" );
		internal static readonly NameToken Comment = new NameToken( "Comment" );
		internal static readonly NameToken Key = new NameToken( "Key" );
		internal static readonly NameToken Insert = new NameToken( "Insert" );
		internal static readonly NameToken Note = new NameToken( "Note" );
		internal static readonly NameToken Open = new NameToken( "Open" );
		internal static readonly NameToken Popup = new NameToken( "Popup" );
		internal static readonly NameToken InReplyTo = new NameToken( "IRT" );
		internal static readonly NameToken ReplyType = new NameToken( "RT" );
		internal static readonly NameToken Reply = new NameToken( "R" );
	}
}
