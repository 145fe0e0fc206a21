/*
 * Represents one PDF page and keeps it in sync with its PDF dictionary. The constructor registers
 * resources and reads the page boxes by walking from the page tree node up through its parents.
 * Parsing of the content stream is deferred: EnsureIsInitialized runs the parsed operators once
 * through a processor and fills the image, inline image, path, text, watermark, header, footer and
 * ordered content-item lists. Every editing method changes those lists and raises a dirty flag;
 * text edits go through the Canvas, which calls back into the accumulator members at the end of
 * the class. Write uses the dirty flags and save options to decide what to regenerate: the content
 * stream, resource dictionaries, page boxes and the Annots array. It emits a new page object only
 * when one of those steps changed the dictionary.
 */
#pragma warning disable 1701, 1702, 1591

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace Xceed.PdfLibrary.NET;

public sealed class Page : IGraphicsObjectAccumulator, IResourceCreator, IFontCreator, IXObjectCreator
{
	internal const double DefaultWidth = 595.0;

	internal const double DefaultHeight = 842.0;

	internal const double DefaultMargin = 28.0;

	/// <summary>
	/// Set only at the end of Initialize. Write and the HasDirty checks read it so they can skip a
	/// full parse of the content stream just to learn that nothing loaded could have changed.
	/// </summary>
	private bool m_isInitialized;

	/// <summary>
	/// Raised through RaiseDirtyFlag by any edit that alters the page itself and cleared at the end
	/// of Write. On an incremental save this flag, together with the collections' own dirty checks,
	/// decides whether the page is written at all.
	/// </summary>
	private bool m_isDirty;

	private PageSettings m_pageSettings;

	/// <summary>
	/// Filled from the Contents entry the first time it is read. It uses LazyThreadSafetyMode.None,
	/// so concurrent first access from several threads is not coordinated.
	/// </summary>
	private readonly Lazy<List<PageContentOperator>> m_pageContentOperators;

	/// <summary>
	/// Created once and then reused. Because it wraps the live list, it also shows operators added
	/// later by InjectPageContentOperators or removed by RemoveXObject.
	/// </summary>
	private ReadOnlyCollection<PageContentOperator> m_pageContentOperatorsReadOnly;

	private Header m_header;

	private Footer m_footer;

	/// <summary>
	/// Only InheritDocumentDefinition lets ApplyDocumentHeader and ClearDocumentHeader act on this
	/// page. The other two values keep document-level changes away from the page.
	/// </summary>
	private HeaderFooterInheritance m_headerInheritance;

	private HeaderFooterInheritance m_footerInheritance;

	/// <summary>
	/// Backs the InternalInlineImages read-only view. RemoveInlineImageContent edits it in place.
	/// </summary>
	private readonly List<InlineImage> m_inlineImageMutableCollection = new List<InlineImage>();

	/// <summary>
	/// Backs the InternalTextObjects read-only view. The accumulator members keep it in step with
	/// m_contentItems, so a text object appears in both lists or in neither.
	/// </summary>
	private readonly List<TextObject> m_textObjectMutableCollection = new List<TextObject>();

	/// <summary>
	/// Every drawable item in drawing order, with at most one merged header and one merged footer.
	/// WriteContent regenerates the whole content stream from this list, not from the original
	/// operators.
	/// </summary>
	private readonly List<IContentItem> m_contentItems = new List<IContentItem>();

	/// <summary>
	/// References of annotations and popups removed from this page. On write they are left out of
	/// Annots, and so is any popup or reply chain that leads back to one of them.
	/// </summary>
	private readonly global::System.Collections.Generic.HashSet<IndirectObjectReference> m_removedAnnotationReferences = new global::System.Collections.Generic.HashSet<IndirectObjectReference>();

	/// <summary>
	/// Direct annotation dictionaries that a collection has taken over. Dictionary does not
	/// override equality, so membership is by instance, and only those exact dictionaries are
	/// dropped from the preserved Annots entries.
	/// </summary>
	private readonly global::System.Collections.Generic.HashSet<global::System.Collections.Generic.Dictionary<NameToken, IToken>> m_handledDirectAnnotationDictionaries = new global::System.Collections.Generic.HashSet<global::System.Collections.Generic.Dictionary<NameToken, IToken>>();

	public PageCommentCollection Comments { get; }

	public Footer Footer
	{
		get
		{
			// Loads any footer found in the content first, then lets the document's header and
			// footer manager run its own initialization before the field is read.
			EnsureIsInitialized();
			Document.HeaderFooterManager.EnsureInitialized();
			return m_footer;
		}
	}

	public PageFormFieldCollection FormFields { get; }

	public Canvas Graphics => Canvas;

	public Header Header
	{
		get
		{
			// Same two-step order as Footer: any header in the content is loaded first, then the
			// document-level manager is initialized.
			EnsureIsInitialized();
			Document.HeaderFooterManager.EnsureInitialized();
			return m_header;
		}
	}

	public PageHyperlinkCollection Hyperlinks { get; }

	public int Id { get; }

	public ImageCollection Images
	{
		get
		{
			// Needs the CopyContent permission. EnsureIsInitialized returns this page, so the
			// chained call parses the content on first use.
			Document.EnsurePermission(Permissions.CopyContent, "Extract page images");
			return EnsureIsInitialized().InternalImages;
		}
	}

	public string OrderedText
	{
		get
		{
			Document.EnsurePermission(Permissions.CopyContent, "Extract page text");
			// Uses characters in reading order and keeps that order. Text uses extraction order
			// without preserving it. Both keep only characters whose marked content is
			// view-accessible.
			return TextExtractor.GetTextWithSpacings(PageOrderedCharacters, isLocationX_InOrder: true);
		}
	}

	public PageSettings PageSettings
	{
		get
		{
			return m_pageSettings;
		}
		set
		{
			// A null value is rejected. Assigning settings that compare equal does nothing, so the
			// dirty flag stays untouched.
			if (value == null)
			{
				throw new global::System.ArgumentNullException("value");
			}
			if (!(value == m_pageSettings))
			{
				m_pageSettings = value;
				PdfRectangle mediaBox = value.MediaBox;
				// The transformer is rebuilt from the new media box so that later page-space and
				// user-space conversions match the new page size. The dirty flag then makes Write
				// output the boxes.
				CoordTransformer.Update(mediaBox);
				RaiseDirtyFlag();
			}
		}
	}

	public PagePathObjectCollection Paths
	{
		get
		{
			Document.EnsurePermission(Permissions.CopyContent, "Extract page paths");
			return EnsureIsInitialized().InternalPathObjects;
		}
	}

	public Rotation Rotation => PageSettings.Rotation;

	public string Text
	{
		get
		{
			Document.EnsurePermission(Permissions.CopyContent, "Extract page text");
			return TextExtractor.GetTextWithSpacings(PageCharacters, isLocationX_InOrder: false);
		}
	}

	public PageTextMarkupCollection TextMarkups { get; }

	/// <summary>
	/// Unlike Images and Paths, this collection has no permission check, but it still forces
	/// initialization.
	/// </summary>
	public WatermarkCollection Watermarks => EnsureIsInitialized().InternalWatermarks;

	public ReadOnlyCollection<Word> Words
	{
		get
		{
			Document.EnsurePermission(Permissions.CopyContent, "Extract page words");
			// Words are built from reading-order, view-accessible characters, and the list is
			// rebuilt on every access.
			return WordExtractor.GetWords(PageOrderedCharacters);
		}
	}

	internal Margins Margins => PageSettings.Margins;

	/// <summary>
	/// The PDF media box converted into page space. ContentBox and MarginBox derive from it.
	/// </summary>
	internal Rectangle MediaBox => PageSettings.MediaBox.ToPageSpace(PageSpace);

	internal Rectangle ContentBox
	{
		get
		{
			// Worked example: a page-space media box of 0,0 to 595,842 with 28 on every margin
			// gives 28,28 to 567,814. With no art or crop box, a header whose bottom is 60 and a
			// footer whose top is 790, the result is left 28, top 60, width 539, height 730.
			Rectangle rectangle = MediaBox.Intersect(MarginBox);
			// The art box wins over the crop box, and only one of them is intersected.
			PdfRectangle? pdfRectangle = PageSettings.ArtBox ?? PageSettings.CropBox;
			if (pdfRectangle.HasValue)
			{
				rectangle = rectangle.Intersect(pdfRectangle.Value.ToPageSpace(PageSpace));
			}
			// An empty intersection returns Rectangle.Empty before the header or footer is
			// consulted. AddParagraphCore then falls back to the margin box corner and lays out
			// nothing.
			if (rectangle.IsEmpty)
			{
				return Rectangle.Empty;
			}
			double top = rectangle.Top;
			double bottom = rectangle.Bottom;
			// m_header and m_footer are only filled by Initialize, so the content must be parsed
			// before their bounds can be read.
			EnsureIsInitialized();
			// A header or footer with zero height does not shrink the area. One that reaches past
			// the opposite edge collapses the box to Empty through the bottom <= top test.
			if (m_header != null && m_header.Height > 0.0)
			{
				top = Math.Max(top, m_header.Bounds.Bottom);
			}
			if (m_footer != null && m_footer.Height > 0.0)
			{
				bottom = Math.Min(bottom, m_footer.Bounds.Top);
			}
			if (bottom <= top)
			{
				return Rectangle.Empty;
			}
			return new Rectangle(rectangle.Left, top, rectangle.Width, bottom - top);
		}
	}

	internal global::System.Collections.ObjectModel.ReadOnlyCollection<InlineImage> InlineImages => EnsureIsInitialized().InternalInlineImages;

	internal global::System.Collections.ObjectModel.ReadOnlyCollection<TextObject> TextObjects => EnsureIsInitialized().InternalTextObjects;

	/// <summary>
	/// A new read-only wrapper is made on each call, but it still views the live list.
	/// </summary>
	internal global::System.Collections.ObjectModel.ReadOnlyCollection<IContentItem> ContentItems => EnsureIsInitialized().m_contentItems.AsReadOnly();

	/// <summary>
	/// Taken from the PDF media box, not the page-space rectangle.
	/// </summary>
	internal Size Size => PageSettings.MediaBox.Size;

	internal PdfDocument Document { get; }

	internal PageTreeNode PageTreeNode { get; }

	/// <summary>
	/// Each access runs extraction again and builds a new list. Characters inside marked content
	/// that is hidden from view are left out.
	/// </summary>
	internal List<PageCharacter> PageCharacters => CharacterExtractor.GetCharacters().Where(IsViewAccessible).ToList();

	/// <summary>
	/// Same filter as PageCharacters, but in the extractor's reading order. FindText relies on this
	/// order to sort matches.
	/// </summary>
	internal List<PageCharacter> PageOrderedCharacters => CharacterExtractor.GetOrderedCharacters().Where(IsViewAccessible).ToList();

	internal IndirectObjectReference ObjectReference => PageTreeNode.ObjectReference;

	internal ReadOnlyCollection<PageContentOperator> PageContentOperators
	{
		get
		{
			if (m_pageContentOperatorsReadOnly == null)
			{
				m_pageContentOperatorsReadOnly = InternalPageContentOperators.AsReadOnly();
			}
			return m_pageContentOperatorsReadOnly;
		}
	}

	internal IPageSpace PageSpace => CoordTransformer;

	internal IUserSpace UserSpace => CoordTransformer;

	internal bool IsContentWritable { get; set; } = true;


	internal bool InheritsDocumentHeader => m_headerInheritance == HeaderFooterInheritance.InheritDocumentDefinition;

	internal bool InheritsDocumentFooter => m_footerInheritance == HeaderFooterInheritance.InheritDocumentDefinition;

	private Canvas Canvas { get; }

	private PageCharacterExtractor CharacterExtractor { get; }

	private PageCoordTransformer CoordTransformer { get; }

	private ImageCollection InternalImages { get; }

	private ReadOnlyCollection<InlineImage> InternalInlineImages { get; }

	private List<PageContentOperator> InternalPageContentOperators => m_pageContentOperators.Value;

	private PagePathObjectCollection InternalPathObjects { get; }

	private WatermarkCollection InternalWatermarks { get; }

	private ReadOnlyCollection<TextObject> InternalTextObjects { get; }

	private Rectangle MarginBox
	{
		// An empty media box is returned unchanged. Otherwise the box is inset on each side by the
		// matching margin.
		get
		{
			Rectangle mediaBox = MediaBox;
			if (mediaBox.IsEmpty)
			{
				return mediaBox;
			}
			Margins margins = Margins;
			return mediaBox.Inflate(-margins.Left, -margins.Top, -margins.Right, -margins.Bottom);
		}
	}

	internal Page(PdfDocument document, PageTreeNode pageTreeNode, int id)
	{
		if (document == null)
		{
			throw new global::System.ArgumentNullException("document");
		}
		if (pageTreeNode == null)
		{
			throw new global::System.ArgumentNullException("pageTreeNode");
		}
		// Resources are registered under this page's reference before anything else, so that fonts
		// and XObjects named by the content resolve once parsing happens.
		FillResources(document, pageTreeNode);
		LoadPageSettingsResult loadPageSettingsResult = LoadPageSettings(document, pageTreeNode);
		m_pageSettings = loadPageSettingsResult.PageSettings;
		PageCoordTransformer pageCoordTransformer = loadPageSettingsResult.CoordTransformer;
		Id = id;
		Document = document;
		PageTreeNode = pageTreeNode;
		CoordTransformer = pageCoordTransformer;
		// Captures the document and node, so Contents is only read and parsed when the operators
		// are first needed.
		m_pageContentOperators = new Lazy<List<PageContentOperator>>(() => LoadPageContentOperators(document, pageTreeNode), LazyThreadSafetyMode.None);
		// The text-object source is itself lazy and calls EnsureIsInitialized, so building the
		// extractor does not parse the page. The single transformer serves as both page space and
		// user space.
		CharacterExtractor = new PageCharacterExtractor(new Lazy<global::System.Collections.ObjectModel.ReadOnlyCollection<TextObject>>(() => EnsureIsInitialized().TextObjects, LazyThreadSafetyMode.None), document.ResourceRepository, pageCoordTransformer, pageCoordTransformer, pageTreeNode.ObjectReference);
		InternalImages = new ImageCollection(this);
		InternalInlineImages = new ReadOnlyCollection<InlineImage>(m_inlineImageMutableCollection);
		InternalPathObjects = new PagePathObjectCollection(this);
		InternalTextObjects = new ReadOnlyCollection<TextObject>(m_textObjectMutableCollection);
		InternalWatermarks = new WatermarkCollection(this);
		FormFields = new PageFormFieldCollection(this);
		Canvas = new Canvas(this, this, pageCoordTransformer);
		Hyperlinks = new PageHyperlinkCollection(this);
		TextMarkups = new PageTextMarkupCollection(this);
		Comments = new PageCommentCollection(this);
		// Must run last, after the TextMarkups and Comments collections exist, because it links
		// loaded comments to the annotations they reply to.
		RestoreReplyRelationships();
	}

	/// <summary>
	/// Lets the static LoadPageSettings hand both the settings and the transformer back to the
	/// constructor, which assigns them to its own members.
	/// </summary>
	private readonly struct LoadPageSettingsResult
	{
		internal readonly PageSettings PageSettings;

		internal readonly PageCoordTransformer CoordTransformer;

		internal LoadPageSettingsResult(PageSettings pageSettings, PageCoordTransformer coordTransformer)
		{
			PageSettings = pageSettings;
			CoordTransformer = coordTransformer;
		}
	}

	public override string ToString()
	{
		return $"Page {Id}";
	}

	/// <summary>
	/// Needs CopyContent. A character is taken when its centre lies strictly inside rect. The
	/// vertical centre uses a Top clamped at zero, so a glyph starting above the page is still
	/// measured from the top edge.
	/// </summary>
	public string GetTextFromArea(Rectangle rect)
	{
		Document.EnsurePermission(Permissions.CopyContent, "Extract page text");
		// Example: bounds Left 100, Width 10 and Top -4, Height 10 give a centre of 105, 5. That
		// centre is inside a rect from 100,0 to 200,50, so the character is kept. A character
		// centred exactly on an edge is dropped.
		IEnumerable<PageCharacter> characters = from c in PageOrderedCharacters
			where c.Bounds.Left + c.Bounds.Width / 2.0 > rect.Left && c.Bounds.Left + c.Bounds.Width / 2.0 < rect.Right && Math.Max(0.0, c.Bounds.Top) + c.Bounds.Height / 2.0 < rect.Bottom && Math.Max(0.0, c.Bounds.Top) + c.Bounds.Height / 2.0 > rect.Top
			select c;
		// The characters come in reading order, but preserveOrder is false here, the same as for
		// Text.
		return TextExtractor.GetTextWithSpacings(characters, isLocationX_InOrder: false);
	}

	public LayoutResult AddText(string newText, Point position, TextStyle textStyle = null)
	{
		// Null or empty text draws nothing, returns null and leaves the dirty flag unchanged.
		if (string.IsNullOrEmpty(newText))
		{
			return null;
		}
		Size size = Size;
		// The area runs from position to the page's far corner, at the page's size. Text starts at
		// the given point and is neither wrapped nor clipped.
		Rectangle area = new Rectangle(position, new Point(size.Width, size.Height));
		ParagraphStyle paragraphStyle = new ParagraphStyle(ParagraphHorizontalAlignment.Left, LineSpacingType.Single);
		TextFormatter textFormatter = new TextFormatter();
		// Right-to-left text is right-aligned in a box from x 0 to position.X, so the line ends at
		// the given point. For example, position 300,100 gives an area of 0,100 with width 300.
		// Arabic shaping is only applied on this branch.
		if (Bidi.HasRtlCharacters(newText))
		{
			paragraphStyle = new ParagraphStyle(ParagraphHorizontalAlignment.Right, LineSpacingType.Single);
			area = new Rectangle(0.0, position.Y, position.X, size.Height);
			newText = Bidi.FinalizeArabicCharacters(newText);
		}
		textFormatter.Append(newText, GetTextStyleOrDefault(textStyle));
		return Graphics.DrawText(textFormatter, area, paragraphStyle, NewlineMode.Preserve, TextWrapping.NoWrap, TextOverflow.Visible, TextOverflow.Visible);
	}

	public LayoutResult AddText(string newText, Rectangle area, TextStyle textStyle = null)
	{
		if (string.IsNullOrEmpty(newText))
		{
			return null;
		}
		// Alignment follows the presence of right-to-left characters. Unlike the point overload,
		// Arabic shaping is always applied, and text wraps inside the area and is clipped on both
		// axes.
		ParagraphStyle paragraphStyle = (Bidi.HasRtlCharacters(newText) ? new ParagraphStyle(ParagraphHorizontalAlignment.Right, LineSpacingType.Single) : new ParagraphStyle(ParagraphHorizontalAlignment.Left, LineSpacingType.Single));
		TextFormatter textFormatter = new TextFormatter();
		newText = Bidi.FinalizeArabicCharacters(newText);
		textFormatter.Append(newText, GetTextStyleOrDefault(textStyle));
		return Graphics.DrawText(textFormatter, area, paragraphStyle, NewlineMode.Preserve, TextWrapping.Wrap, TextOverflow.Clip, TextOverflow.Clip);
	}

	public LayoutResult AddStackedText(string newText, Point position, TextStyle textStyle = null)
	{
		if (string.IsNullOrEmpty(newText))
		{
			return null;
		}
		// Empty input returns null without drawing. The Canvas does the stacked layout at the
		// given point.
		return Graphics.DrawStackedText(newText, position, GetTextStyleOrDefault(textStyle));
	}

	public ParagraphLayoutResult AddParagraph(string text, double verticalPosition, TextStyle textStyle = null, ParagraphStyle paragraphStyle = null)
	{
		// verticalPosition is an offset down from the top of ContentBox, and draw is true so the
		// text is placed on the page.
		return LayoutParagraph(text, verticalPosition, textStyle, paragraphStyle, draw: true);
	}

	public ParagraphLayoutResult AddParagraph(string text, TextStyle textStyle = null, ParagraphStyle paragraphStyle = null)
	{
		// Starts at the top of the content box. To place a following paragraph, pass the vertical
		// position reported by the previous result.
		return AddParagraph(text, 0.0, textStyle, paragraphStyle);
	}

	public ParagraphLayoutResult AddParagraph(global::System.Collections.Generic.IEnumerable<TextRun> runs, double verticalPosition, ParagraphStyle paragraphStyle = null)
	{
		return LayoutParagraph(runs, verticalPosition, paragraphStyle, draw: true);
	}

	public ParagraphLayoutResult AddParagraph(global::System.Collections.Generic.IEnumerable<TextRun> runs, ParagraphStyle paragraphStyle = null)
	{
		return AddParagraph(runs, 0.0, paragraphStyle);
	}

	public ContentFlowLayoutResult AddFlow(ContentFlow flow, double verticalPosition = 0.0)
	{
		// Layout is delegated entirely. The page is passed so the flow can use its content box and
		// canvas.
		return ContentFlowLayout.LayoutFlow(flow, this, verticalPosition);
	}

	public global::System.Collections.Generic.IEnumerable<TextMatch> FindText(TextSearchOptions options)
	{
		// Unlike UpdateTextObjects, this context also sets UserSpace, because finding matches
		// needs both coordinate spaces.
		UpdateTextObjectsContext context = new UpdateTextObjectsContext
		{
			PageSpace = PageSpace,
			UserSpace = UserSpace,
			FontProvider = Document.ResourceRepository,
			ObjReferenceContext = ObjectReference
		};
		// OrderBy is deferred, so matching and sorting run when the result is enumerated, using
		// the text objects present at that time. OrderBy is stable, so ties keep the transformer's
		// order.
		return TextObjectTransformer.FindTextMatches(options, EnsureIsInitialized().TextObjects, context).OrderBy(delegate(TextMatch match)
		{
			// A match is ranked by its earliest character in reading order. A match with no
			// character found in the ordered list keeps int.MaxValue and sorts last.
			int minIndex = int.MaxValue;
			foreach (PageCharacter pageCharacter in match.PageCharacters)
			{
				int orderedCharacterIndex;
				bool found = CharacterExtractor.TryGetOrderedCharacterIndex(pageCharacter, out orderedCharacterIndex);
				if (found)
				{
					minIndex = Math.Min(minIndex, orderedCharacterIndex);
				}
			}
			return minIndex;
		});
	}

	public bool RemoveText(TextMatch textMatch, TextEditOptions options = null)
	{
		if (textMatch == null)
		{
			throw new global::System.ArgumentNullException("textMatch");
		}
		// Wraps the match in a one-element array. true means at least one match produced a change.
		return RemoveText(new TextMatch[1] { textMatch }, options) > 0;
	}

	public int RemoveText(global::System.Collections.Generic.IEnumerable<TextMatch> textMatches, TextEditOptions options = null)
	{
		if (textMatches == null)
		{
			throw new global::System.ArgumentNullException("textMatches");
		}
		// Null options fall back to a default TextEditOptions. The result counts distinct matches
		// whose text objects changed.
		options = options ?? new TextEditOptions();
		return UpdateTextObjects(textMatches, TextEditRequest.Remove(), options);
	}

	public bool UpdateTextStyle(TextMatch textMatch, TextStyle updatedTextStyle, TextEditOptions options = null)
	{
		if (textMatch == null)
		{
			throw new global::System.ArgumentNullException("textMatch");
		}
		return UpdateTextStyle(new TextMatch[1] { textMatch }, updatedTextStyle, options) > 0;
	}

	public int UpdateTextStyle(global::System.Collections.Generic.IEnumerable<TextMatch> textMatches, TextStyle updatedTextStyle, TextEditOptions options = null)
	{
		if (textMatches == null)
		{
			throw new global::System.ArgumentNullException("textMatches");
		}
		if (updatedTextStyle == null)
		{
			// A null style is treated as nothing to do. It returns 0 before any match is examined.
			return 0;
		}
		options = options ?? new TextEditOptions();
		return UpdateTextObjects(textMatches, TextEditRequest.UpdateStyle(updatedTextStyle), options);
	}

	public bool ReplaceText(TextMatch textMatch, string replacementText, TextStyle replacementTextStyle = null, TextEditOptions options = null)
	{
		if (textMatch == null)
		{
			throw new global::System.ArgumentNullException("textMatch");
		}
		return ReplaceText(new TextMatch[1] { textMatch }, replacementText, replacementTextStyle, options) > 0;
	}

	public int ReplaceText(global::System.Collections.Generic.IEnumerable<TextMatch> textMatches, string replacementText, TextStyle replacementTextStyle = null, TextEditOptions options = null)
	{
		if (textMatches == null)
		{
			throw new global::System.ArgumentNullException("textMatches");
		}
		// Null is rejected, but an empty replacement string is accepted.
		if (replacementText == null)
		{
			throw new global::System.ArgumentNullException("replacementText");
		}
		options = options ?? new TextEditOptions();
		return UpdateTextObjects(textMatches, TextEditRequest.Replace(replacementText, replacementTextStyle), options);
	}

	public Header SetHeader(HeaderDefinition headerDefinition)
	{
		Document.HeaderFooterManager.EnsureInitialized();
		// A page-specific definition stops later document-level headers from replacing this one,
		// because ApplyDocumentHeader only acts on inheriting pages.
		return SetHeaderCore(headerDefinition, HeaderFooterInheritance.PageSpecificDefinition);
	}

	public bool RemoveHeader()
	{
		Document.HeaderFooterManager.EnsureInitialized();
		// Sets the inheritance to None, so the page also stops taking the document header. It
		// returns false only when there was no header and the inheritance was already None.
		return RemoveHeaderCore(HeaderFooterInheritance.None);
	}

	public Footer SetFooter(FooterDefinition footerDefinition)
	{
		Document.HeaderFooterManager.EnsureInitialized();
		return SetFooterCore(footerDefinition, HeaderFooterInheritance.PageSpecificDefinition);
	}

	public bool RemoveFooter()
	{
		Document.HeaderFooterManager.EnsureInitialized();
		// As with RemoveHeader, the footer is detached from the document definition as well as
		// removed.
		return RemoveFooterCore(HeaderFooterInheritance.None);
	}

	public bool RemoveContent(Rectangle area, ContentRemovalOptions options = null)
	{
		options = options ?? new ContentRemovalOptions();
		PageContentTypes contentTypes = options.ContentTypes;
		// Any flag outside PageContentTypes.All is rejected, and so is an undefined
		// partial-element mode. This happens before the permission check, so bad options fail with
		// ArgumentOutOfRangeException first.
		if ((contentTypes & ~PageContentTypes.All) != 0)
		{
			throw new global::System.ArgumentOutOfRangeException("options");
		}
		PartialElementHandling partialElementHandling = options.PartialElementHandling;
		if (!Enum.IsDefined(typeof(PartialElementHandling), partialElementHandling))
		{
			throw new global::System.ArgumentOutOfRangeException("options");
		}
		// The permission is checked before the area, so even a call with an empty area needs
		// ModifyContents.
		Document.EnsurePermission(Permissions.ModifyContents, "Remove Content");
		if (area.IsEmpty || area.Width <= 0.0 || area.Height <= 0.0)
		{
			return false;
		}
		bool result = false;
		if ((contentTypes & PageContentTypes.Text) == PageContentTypes.Text)
		{
			// Characters never clip: ShouldRemoveElement turns Clip into Remove, so any character
			// touching the area under Clip or Remove is taken. Grouping by text object rebuilds
			// each affected text object once.
			IEnumerable<PageCharacter> characters = PageCharacters.Where((PageCharacter c) => ShouldRemoveElement(c.Bounds, area, partialElementHandling));
			foreach (IGrouping<TextObject, PageCharacter> item in characters.GroupBy((PageCharacter c) => c.TextObject))
			{
				TextObject key = item.Key;
				TextObject textObjectAfterCharacterRemoval = TextObjectTransformer.GetTextObjectAfterCharacterRemoval(key, item.ToList());
				// The transformer returns the same instance when nothing was removed. Only a new
				// instance is swapped in through the Canvas and counts as a change.
				if (key != textObjectAfterCharacterRemoval)
				{
					Graphics.ReplaceTextObject(key, textObjectAfterCharacterRemoval);
					result = true;
				}
			}
		}
		if ((contentTypes & PageContentTypes.FormFields) == PageContentTypes.FormFields)
		{
			result |= FormFields.RemoveContent(area, partialElementHandling);
		}
		if ((contentTypes & PageContentTypes.Hyperlinks) == PageContentTypes.Hyperlinks)
		{
			result |= Hyperlinks.RemoveContent(area, partialElementHandling);
		}
		if ((contentTypes & PageContentTypes.Images) == PageContentTypes.Images)
		{
			// XObject images are handled by their collection, and inline images separately,
			// because inline images live only in the content list.
			result |= EnsureIsInitialized().InternalImages.RemoveContent(area, partialElementHandling);
			result |= RemoveInlineImageContent(area, partialElementHandling);
		}
		if ((contentTypes & PageContentTypes.Paths) == PageContentTypes.Paths)
		{
			result |= EnsureIsInitialized().InternalPathObjects.RemoveContent(area, partialElementHandling);
		}
		if ((contentTypes & (PageContentTypes.Text | PageContentTypes.Images | PageContentTypes.Paths)) != 0)
		{
			// Headers and footers hold text, images and paths, so they are examined only when one
			// of those kinds is requested. The document's header and footer manager is applied to
			// this page first, so m_header and m_footer match what the page shows.
			Document.HeaderFooterManager.ApplyToPage(this);
			if (m_header != null && m_header.RemoveContent(area, options, out var removeDefinition))
			{
				result = true;
				// If removing content emptied the header, the whole header is removed and the page
				// stops inheriting one. Otherwise the page now owns an edited header, so it no
				// longer follows the document definition.
				if (removeDefinition)
				{
					RemoveHeader();
				}
				else
				{
					m_headerInheritance = HeaderFooterInheritance.PageSpecificDefinition;
					RaiseDirtyFlag();
				}
			}
			if (m_footer != null && m_footer.RemoveContent(area, options, out var removeDefinition2))
			{
				result = true;
				if (removeDefinition2)
				{
					RemoveFooter();
				}
				else
				{
					m_footerInheritance = HeaderFooterInheritance.PageSpecificDefinition;
					RaiseDirtyFlag();
				}
			}
		}
		if ((contentTypes & PageContentTypes.Comments) == PageContentTypes.Comments)
		{
			result |= Comments.RemoveContent(area, partialElementHandling);
		}
		if ((contentTypes & PageContentTypes.TextMarkups) == PageContentTypes.TextMarkups)
		{
			result |= TextMarkups.RemoveContent(area, partialElementHandling);
		}
		// Watermarks are only considered for the text and image kinds. The full options are
		// passed, not just the partial-element mode.
		if ((contentTypes & (PageContentTypes.Text | PageContentTypes.Images)) != 0)
		{
			result |= Watermarks.RemoveContent(area, options);
		}
		return result;
	}

	internal static bool ShouldRemoveElement(Rectangle bounds, Rectangle area, PartialElementHandling partialElementHandling)
	{
		// With canClip false, a partly covered element under Clip is removed outright rather than
		// clipped.
		return GetContentRemovalAction(bounds, area, partialElementHandling, canClip: false) == ContentRemovalAction.Remove;
	}

	/// <summary>
	/// Example with area 0,0 to 100,100: bounds 10,10 to 30,30 are contained, so Remove. Bounds
	/// 100,0 to 120,20 only touch the right edge, so None, because touching is not overlap. Bounds
	/// 90,10 to 110,30 overlap, so the result depends on partialElementHandling.
	/// </summary>
	internal static ContentRemovalAction GetContentRemovalAction(Rectangle bounds, Rectangle area, PartialElementHandling partialElementHandling, bool canClip = true)
	{
		// An empty element or a degenerate area never removes anything.
		if (bounds.IsEmpty || area.IsEmpty || area.Width <= 0.0 || area.Height <= 0.0)
		{
			return ContentRemovalAction.None;
		}
		if (area.Contains(bounds))
		{
			return ContentRemovalAction.Remove;
		}
		if (bounds.Right <= area.Left || bounds.Left >= area.Right || bounds.Bottom <= area.Top || bounds.Top >= area.Bottom)
		{
			return ContentRemovalAction.None;
		}
		switch (partialElementHandling)
		{
		case PartialElementHandling.Clip:
			if (!canClip)
			{
				return ContentRemovalAction.Remove;
			}
			return ContentRemovalAction.Clip;
		case PartialElementHandling.Remove:
			return ContentRemovalAction.Remove;
		case PartialElementHandling.Keep:
			return ContentRemovalAction.None;
		default:
			// Reached only for values outside the three known modes. RemoveContent has already
			// rejected undefined values.
			throw new global::System.ArgumentOutOfRangeException("partialElementHandling", partialElementHandling, "Unsupported partial-element handling.");
		}
	}

	/// <summary>
	/// Contents may be a stream, an array of streams, or a reference to either. Any other token,
	/// including null when Contents is absent, gives an empty operator list, meaning a blank page.
	/// </summary>
	internal static List<PageContentOperator> ExtractPageContentOperators(PdfDocument document, IToken token)
	{
		if (token is IndirectObjectReferenceToken token2)
		{
			return ExtractPageContentOperatorsFromIndirectObjectReferenceToken(document, token2);
		}
		if (token is StreamToken token3)
		{
			return ExtractPageContentOperatorsFromStreamToken(token3);
		}
		if (token is ArrayToken token4)
		{
			return ExtractPageContentOperatorsFromArrayToken(document, token4);
		}
		return new List<PageContentOperator>();
	}

	internal static T GetToken<T>(PdfDocument document, PageTreeNode pageTreeNode, NameToken key) where T : class
	{
		// Looks at the page node first, then each ancestor, and returns the first value that is of
		// type T or points indirectly to one. A value of another type does not stop the search; it
		// carries on to the parent. The result is null when nothing matches.
		for (PageTreeNode pageTreeNode2 = pageTreeNode; pageTreeNode2 != null; pageTreeNode2 = pageTreeNode2.Parent)
		{
			if (!pageTreeNode2.Dictionary.TryGetValue(key, out var value))
			{
				continue;
			}
			if (value is T result)
			{
				return result;
			}
			// Only one level of indirection is followed, and a reference to a missing object is
			// skipped like a wrong-typed value.
			if (value is IndirectObjectReferenceToken indirectObjectReferenceToken && document.ObjectFinder.GetIndirectObject(indirectObjectReferenceToken.Data)?.Data is T result2)
			{
				return result2;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns every object token written for this page, including annotations, XObjects,
	/// resources, content and the page object. The caller's list of page-collection tokens is used
	/// to avoid writing shared objects twice.
	/// </summary>
	internal IList<ObjectToken> Write(global::System.IO.Stream stream, List<ObjectToken> pageCollectionObjectTokens, SaveOptions saveOptions)
	{
		if (pageCollectionObjectTokens == null)
		{
			throw new global::System.ArgumentNullException("pageCollectionObjectTokens");
		}
		if (saveOptions == null)
		{
			throw new global::System.ArgumentNullException("saveOptions");
		}
		List<ObjectToken> list = new List<ObjectToken>();
		// On an incremental save a clean page writes nothing at all.
		if (!ShouldWrite(saveOptions))
		{
			return list;
		}
		bool shouldWriteContent = ShouldWriteContent(saveOptions);
		if (shouldWriteContent)
		{
			// Content regeneration needs the parsed items, so parsing is forced only when the
			// content will actually be written.
			EnsureIsInitialized();
		}
		// With a full rewrite or any cleanup option the page dictionary is copied, so entries
		// changed for the output do not alter the in-memory page tree node. Otherwise edits go
		// straight into PageTreeNode.Dictionary.
		bool useDictionaryCopy = saveOptions.FullRewrite() || saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles || saveOptions.PdfWriteCleanupOptions.RemoveDynamicBehavior || saveOptions.PdfWriteCleanupOptions.NormalizeAnnotations;
		IDictionary<NameToken, IToken> dictionary = ((!useDictionaryCopy) ? ((IDictionary<NameToken, IToken>)PageTreeNode.Dictionary) : ((IDictionary<NameToken, IToken>)new global::System.Collections.Generic.Dictionary<NameToken, IToken>(PageTreeNode.Dictionary)));
		// Starts true for a full rewrite or a page with no existing object. Every later step that
		// changes the dictionary sets it through its ref parameter.
		bool needCreatePageObject = saveOptions.FullRewrite() || !Document.ObjectFinder.IsIndirectObjectExists(ObjectReference);
		// Inlining an indirect Annots array changes the copied dictionary, so the page object must
		// be written.
		if (useDictionaryCopy && ResolveIndirectAnnotsArray(dictionary))
		{
			needCreatePageObject = true;
		}
		// When the page was never parsed, no image could have been edited through it, so there is
		// nothing to write.
		if (m_isInitialized)
		{
			list.AddRange(InternalImages.Write(stream, this, saveOptions));
		}
		list.AddRange(InternalWatermarks.Write(stream, saveOptions));
		if (m_header != null)
		{
			list.AddRange(m_header.Write(stream, saveOptions));
		}
		if (m_footer != null)
		{
			list.AddRange(m_footer.Write(stream, saveOptions));
		}
		// The content is written before resources, because generating it can register fonts,
		// XObjects and graphics states that the resource writers then output.
		if (shouldWriteContent)
		{
			list.AddRange(WriteContent(stream, dictionary, ref needCreatePageObject, saveOptions));
		}
		List<ObjectToken> list2 = new List<ObjectToken>();
		// Fonts go first. On a full rewrite this step clears the whole Resources dictionary, and
		// the later writers rebuild their own sub-dictionaries.
		list2.AddRange(WriteFontResources(stream, dictionary, ref needCreatePageObject, pageCollectionObjectTokens, saveOptions));
		list2.AddRange(WriteColorSpaceResources(stream, dictionary, ref needCreatePageObject, pageCollectionObjectTokens, saveOptions));
		list2.AddRange(WriteXObjectResources(stream, dictionary, ref needCreatePageObject, pageCollectionObjectTokens, saveOptions));
		list2.AddRange(WriteExternalGraphicsStateResources(stream, dictionary, ref needCreatePageObject, pageCollectionObjectTokens, saveOptions));
		list2.AddRange(WriteMarkedContentPropertiesResources(stream, dictionary, ref needCreatePageObject, pageCollectionObjectTokens, saveOptions));
		// Several resource kinds can live in the same indirect Resources object, and each writer
		// reports it again. Keeping the last token per reference reports the version written after
		// every kind was added.
		list.AddRange(from x in list2.GroupBy((ObjectToken x) => x.IndirectObjectReference)
			select x.Last());
		SetPageBoxes(PageSettings, dictionary, ref needCreatePageObject);
		bool shouldUpdateAnnots = ShouldUpdateAnnots(saveOptions);
		// The collections write their annotation objects before UpdateAnnots rebuilds the array
		// that refers to them.
		list.AddRange(Hyperlinks.Write(stream, saveOptions));
		list.AddRange(TextMarkups.Write(stream, saveOptions));
		list.AddRange(Comments.Write(stream, saveOptions));
		if (shouldUpdateAnnots)
		{
			UpdateAnnots(dictionary, ref needCreatePageObject);
		}
		CleanPageDictionaryForPdfStandardConversion(dictionary, saveOptions, ref needCreatePageObject);
		// A full rewrite copies no unchanged objects on its own, so objects reachable from Annots
		// that no collection owns are written here. Existing tokens are passed in so nothing is
		// emitted twice.
		if (saveOptions.FullRewrite())
		{
			List<ObjectToken> existingObjectTokens = pageCollectionObjectTokens.Concat(list).ToList();
			list.AddRange(WriteAnnotationIndirectObjectReferences(stream, dictionary, existingObjectTokens, saveOptions));
		}
		// The page object is written last, once every entry of the dictionary is final.
		if (needCreatePageObject)
		{
			ObjectToken item = WriterHelper.WriteObjectToken(stream, ObjectReference, new DictionaryToken(dictionary as global::System.Collections.Generic.Dictionary<NameToken, IToken>), saveOptions.WriteContext);
			list.Add(item);
		}
		ClearDirtyFlag();
		if (m_isInitialized)
		{
			// Image and path dirty flags are cleared only when parsed, matching the checks that
			// raised them.
			if (InternalImages.IsAnyImageDirty())
			{
				InternalImages.ClearDirtyFlag();
			}
			if (InternalPathObjects.IsAnyPathObjectDirty())
			{
				InternalPathObjects.ClearDirtyFlag();
			}
		}
		return list;
	}

	internal void AddXObject()
	{
		// Only marks the page dirty; the resource mapping is handled by
		// GetXObjectPdfMappingNameOrCreate.
		RaiseDirtyFlag();
	}

	internal void RemoveXObject(XObject xObject)
	{
		if (xObject != null)
		{
			// An XObject without a name on this page has no draw operators here, so the method
			// returns without marking the page dirty.
			string xObjectPdfMappingName = GetXObjectPdfMappingName(xObject);
			if (!string.IsNullOrEmpty(xObjectPdfMappingName))
			{
				// Removes every draw operator using that name from the raw operator list, then
				// drops the name from this page's resources.
				InternalPageContentOperators.RemoveAll((PageContentOperator op) => op is DrawObjectOperator drawObjectOperator && drawObjectOperator.DrawObjectName == xObjectPdfMappingName);
				RaiseDirtyFlag();
				Document.ResourceRepository.RemoveXObjectResource(xObjectPdfMappingName, ObjectReference);
			}
		}
	}

	internal void RemoveImage(Image image)
	{
		RemoveXObject(image.Source.XObject);
		RemoveContentItem(image);
		// The document-wide image list is invalidated so it no longer includes the removed image.
		Document.Images.Invalidate();
	}

	internal void RemovePathObject(PathObject pathObject)
	{
		RemoveContentItem(pathObject);
		// Paths are drawn inline, so only the content item is removed; there is no XObject to
		// drop.
		Document.Paths.Invalidate();
		RaiseDirtyFlag();
	}

	internal void RemoveWatermark(Watermark watermark)
	{
		RemoveXObject(watermark.Source.XObject);
		RemoveContentItem(watermark);
	}

	internal void RemoveHeaderFooter(HeaderFooter headerFooter)
	{
		RemoveXObject(headerFooter.XObject);
		RemoveContentItem(headerFooter);
	}

	internal string GetFontPdfMappingName(Font font)
	{
		string fontPdfMappingName;
		// On a miss the out parameter still holds the name to use, and the font is registered
		// under it for this page only.
		if (!Document.ResourceRepository.GetFontPdfMappingName(ObjectReference, font, out fontPdfMappingName))
		{
			Document.ResourceRepository.AddFontResource(fontPdfMappingName, ObjectReference, font, Document);
		}
		return fontPdfMappingName;
	}

	internal string GetExternalGraphicsStatePdfMappingName(double? fillAlpha, double? strokeAlpha)
	{
		// A fresh state is built from the two alpha values. The lookup then either returns an
		// existing name for an equal state on this page or registers a new one.
		ExternalGraphicsState externalGraphicsState = new ExternalGraphicsState(fillAlpha, strokeAlpha);
		string externalGraphicsStatePdfMappingName;
		if (!Document.ResourceRepository.GetExternalGraphicsStatePdfMappingName(ObjectReference, externalGraphicsState, out externalGraphicsStatePdfMappingName))
		{
			Document.ResourceRepository.AddExternalGraphicsStateResource(externalGraphicsStatePdfMappingName, ObjectReference, externalGraphicsState);
		}
		return externalGraphicsStatePdfMappingName;
	}

	/// <summary>
	/// Sums the advance widths scaled to the font size. Example: two characters of width 500 in a
	/// font with 1000 units per em at size 12 give 6 + 6 = 12. Carriage returns and line feeds add
	/// nothing.
	/// </summary>
	internal static double CalculateTextWidth(List<char> line, TextStyle textStyle)
	{
		// The style check comes first, so a null style throws even for an empty line.
		if (textStyle == null)
		{
			throw new global::System.ArgumentNullException("textStyle");
		}
		if (line == null || line.Count == 0)
		{
			return 0.0;
		}
		double width = 0.0;
		foreach (char item in line)
		{
			if (item != '\r' && item != '\n')
			{
				double charWidth = textStyle.Font.GetCharacterWidth(item) / textStyle.Font.GetUnitsPerEm() * textStyle.FontSize;
				width += charWidth;
			}
		}
		return width;
	}

	internal string GetXObjectPdfMappingNameOrCreate(XObject xObject)
	{
		string xObjectPdfMappingName;
		// Get-or-create, as for fonts: a miss registers the XObject for this page under the name
		// it returns.
		if (!Document.ResourceRepository.GetXObjectPdfMappingName(ObjectReference, xObject, out xObjectPdfMappingName))
		{
			Document.ResourceRepository.AddXObjectResource(xObjectPdfMappingName, ObjectReference, xObject, Document);
		}
		return xObjectPdfMappingName;
	}

	internal bool AddNewContentItemIfMissing(IGraphicsObject content)
	{
		if (content == null)
		{
			throw new global::System.ArgumentNullException("content");
		}
		EnsureIsInitialized();
		// Compared by instance, so adding the same object twice is refused and returns false.
		if (m_contentItems.Any((IContentItem item) => item == (IContentItem)content))
		{
			return false;
		}
		m_contentItems.Add((IContentItem)content);
		return true;
	}

	internal bool ContainsWatermarkDefinition(WatermarkDefinition watermarkDefinition)
	{
		EnsureIsInitialized();
		// Parses the page if needed, then checks whether any watermark on it comes from the given
		// definition.
		return InternalWatermarks.Any((Watermark x) => x.Source == watermarkDefinition);
	}

	internal void ClearInitializedWatermarkDefinitionDirtyFlags(IList<WatermarkDefinition> clearedWatermarkDefinitions)
	{
		if (clearedWatermarkDefinitions == null)
		{
			throw new global::System.ArgumentNullException("clearedWatermarkDefinitions");
		}
		// An unparsed page has no loaded watermarks whose flags could be set.
		if (!m_isInitialized)
		{
			return;
		}
		foreach (Watermark watermark in InternalWatermarks)
		{
			watermark.ClearDirtyFlag();
			WatermarkDefinition source = watermark.Source;
			// The list records definitions already cleared, so a definition shared by several
			// watermarks or pages is cleared and added once.
			if (!clearedWatermarkDefinitions.Any((WatermarkDefinition x) => x == source))
			{
				clearedWatermarkDefinitions.Add(source);
				source.ClearDirtyFlag();
			}
		}
	}

	internal void ClearInitializedHeaderDefinitionDirtyFlags(IList<HeaderFooterDefinition> clearedHeaderDefinitions)
	{
		if (clearedHeaderDefinitions == null)
		{
			throw new global::System.ArgumentNullException("clearedHeaderDefinitions");
		}
		// Same rule as for watermarks: only a parsed page with a header has flags to clear, and
		// each source definition is cleared once.
		if (!m_isInitialized)
		{
			return;
		}
		if (m_header == null)
		{
			return;
		}
		m_header.ClearDirtyFlag();
		HeaderDefinition source = m_header.Source;
		if (clearedHeaderDefinitions.Any((HeaderFooterDefinition item) => item == source))
		{
			return;
		}
		clearedHeaderDefinitions.Add(source);
		source.ClearDirtyFlag();
	}

	internal void ClearInitializedHeaderFooterDefinitionDirtyFlags(IList<HeaderFooterDefinition> clearedHeaderFooterDefinitions)
	{
		if (clearedHeaderFooterDefinitions == null)
		{
			throw new global::System.ArgumentNullException("clearedHeaderFooterDefinitions");
		}
		// Handles both header and footer in one pass, sharing one list of definitions already
		// cleared.
		if (!m_isInitialized)
		{
			return;
		}
		if (m_header != null)
		{
			m_header.ClearDirtyFlag();
			HeaderDefinition headerSource = m_header.Source;
			if (!clearedHeaderFooterDefinitions.Any((HeaderFooterDefinition item) => item == headerSource))
			{
				clearedHeaderFooterDefinitions.Add(headerSource);
				headerSource.ClearDirtyFlag();
			}
		}
		if (m_footer != null)
		{
			m_footer.ClearDirtyFlag();
			FooterDefinition footerSource = m_footer.Source;
			if (!clearedHeaderFooterDefinitions.Any((HeaderFooterDefinition item) => item == footerSource))
			{
				clearedHeaderFooterDefinitions.Add(footerSource);
				footerSource.ClearDirtyFlag();
			}
		}
	}

	internal void InjectPageContentOperators(params PageContentOperator[] operators)
	{
		if (operators == null)
		{
			return;
		}
		// Appends to the raw operator list and loads it if needed. It neither marks the page dirty
		// nor touches m_contentItems. After initialization the new operators are not parsed into
		// items, and WriteContent, which works from the items, does not output them.
		InternalPageContentOperators.AddRange(operators);
	}

	internal void ApplyDocumentHeader(HeaderDefinition headerDefinition)
	{
		// A page with its own header, or with headers turned off, ignores the document definition.
		if (InheritsDocumentHeader)
		{
			SetHeaderCore(headerDefinition, HeaderFooterInheritance.InheritDocumentDefinition);
		}
	}

	internal bool ClearDocumentHeader()
	{
		if (!InheritsDocumentHeader)
		{
			return false;
		}
		// Removes the inherited header but keeps the inheritance state, so a later document header
		// is applied again.
		return RemoveHeaderCore(HeaderFooterInheritance.InheritDocumentDefinition);
	}

	internal void MarkHeaderAsInherited()
	{
		// Changes only the inheritance state. The current header and the dirty flag are left as
		// they are.
		m_headerInheritance = HeaderFooterInheritance.InheritDocumentDefinition;
	}

	internal void ApplyDocumentFooter(FooterDefinition footerDefinition)
	{
		if (InheritsDocumentFooter)
		{
			SetFooterCore(footerDefinition, HeaderFooterInheritance.InheritDocumentDefinition);
		}
	}

	internal bool ClearDocumentFooter()
	{
		if (!InheritsDocumentFooter)
		{
			return false;
		}
		return RemoveFooterCore(HeaderFooterInheritance.InheritDocumentDefinition);
	}

	internal void MarkFooterAsInherited()
	{
		m_footerInheritance = HeaderFooterInheritance.InheritDocumentDefinition;
	}

	private static void FillResources(PdfDocument document, PageTreeNode pageTreeNode)
	{
		// A page with no object reference cannot own resources, so it is rejected before anything
		// is registered.
		IndirectObjectReference indirectObjectReference = pageTreeNode.ObjectReference ?? throw new global::System.ArgumentException("The object reference is missing", "pageTreeNode");
		ObjectFinder objectFinder = document.ObjectFinder;
		ResourceRepository resourceRepository = document.ResourceRepository;
		// Every Resources entry from the page up to the root is registered under this page's
		// reference, the page's own entry first.
		for (PageTreeNode pageTreeNode2 = pageTreeNode; pageTreeNode2 != null; pageTreeNode2 = pageTreeNode2.Parent)
		{
			if (!pageTreeNode2.Dictionary.TryGetValue(NameToken.Resources, out var value))
			{
				continue;
			}
			// Entries that are neither a dictionary nor a reference are skipped. A reference to a
			// missing object or to a non-dictionary throws.
			if (value is DictionaryToken dictionaryToken)
			{
				resourceRepository.AddResources(dictionaryToken.Data, indirectObjectReference);
				continue;
			}
			if (value is IndirectObjectReferenceToken indirectObjectReferenceToken)
			{
				ObjectToken indirectObject = objectFinder.GetIndirectObject(indirectObjectReferenceToken.Data);
				if (indirectObject == null)
				{
					throw new global::System.IO.InvalidDataException("Resources references a missing indirect object.");
				}
				if (!(indirectObject.Data is DictionaryToken dictionaryToken2))
				{
					throw new global::System.ArgumentException("Indirect object data in a Resource must be a DictionaryToken.", "document");
				}
				resourceRepository.AddResources(dictionaryToken2.Data, indirectObjectReference);
			}
		}
	}

	private static PdfRectangle? GetBoxFromToken(ArrayToken token)
	{
		if (token == null)
		{
			return null;
		}
		IList<IToken> list = token.Data;
		// Box arrays must have exactly four numbers; the corners may come in any order.
		if (list.Count != 4)
		{
			throw new global::System.ArgumentException("The box must be an array with 4 number values.", "token");
		}
		double x = NumberToken.ReadNumber(list[0]);
		double y = NumberToken.ReadNumber(list[1]);
		double x2 = NumberToken.ReadNumber(list[2]);
		double y2 = NumberToken.ReadNumber(list[3]);
		// Normalises the two corners. Example: 612 792 0 0 gives x 0, y 0, width 612, height 792.
		return new PdfRectangle(Math.Min(x, x2), Math.Min(y, y2), Math.Abs(x2 - x), Math.Abs(y2 - y));
	}

	private static PdfRectangle GetMediaBoxFromToken(ArrayToken token)
	{
		if (token != null)
		{
			IList<IToken> list = token.Data;
			if (list.Count != 4)
			{
				throw new global::System.ArgumentException("The MediaBox must be an array with 4 number values.", "token");
			}
			double x = NumberToken.ReadNumber(list[0]);
			double y = NumberToken.ReadNumber(list[1]);
			double x2 = NumberToken.ReadNumber(list[2]);
			double y2 = NumberToken.ReadNumber(list[3]);
			return new PdfRectangle(Math.Min(x, x2), Math.Min(y, y2), Math.Abs(x2 - x), Math.Abs(y2 - y));
		}
		// With no MediaBox anywhere up the tree, a default PdfRectangle is used and no exception
		// is raised.
		return default(PdfRectangle);
	}

	private static Rotation GetRotationFromToken(NumberToken token)
	{
		if (token != null)
		{
			// The value is truncated to int first, so 90.0 maps to 90 degrees. Any other angle,
			// such as -90 or 45, throws NotSupportedException.
			return (int)token.Data switch
			{
				0 => Rotation.Degrees0,
				90 => Rotation.Degrees90,
				180 => Rotation.Degrees180,
				270 => Rotation.Degrees270,
				_ => throw new global::System.NotSupportedException("Unsupported page rotation."),
			};
		}
		return Rotation.Degrees0;
	}

	private static List<PageContentOperator> ExtractPageContentOperatorsFromIndirectObjectReferenceToken(PdfDocument document, IndirectObjectReferenceToken token)
	{
		ObjectToken indirectObject = document.ObjectFinder.GetIndirectObject(token.Data);
		if (indirectObject == null)
		{
			throw new global::System.IO.InvalidDataException("Contents references a missing indirect object.");
		}
		// The referenced object is parsed by the main dispatcher, so a reference to an array of
		// streams also works.
		if (indirectObject.Data is StreamToken || indirectObject.Data is ArrayToken)
		{
			return ExtractPageContentOperators(document, indirectObject.Data);
		}
		throw new global::System.IO.InvalidDataException("Contents should be a StreamToken or an ArrayToken.");
	}

	private static List<PageContentOperator> ExtractPageContentOperatorsFromStreamToken(StreamToken token)
	{
		return PageContentOperatorExtractor.FromStream(token).ToList();
	}

	private static List<PageContentOperator> ExtractPageContentOperatorsFromArrayToken(PdfDocument document, ArrayToken token)
	{
		// Decoded bytes from every stream are joined in array order and parsed as one sequence, so
		// an operator split across two streams is read whole.
		List<byte> list = new List<byte>();
		foreach (IToken datum in token.Data)
		{
			// Each array element must be an indirect reference to a stream; anything else throws
			// InvalidDataException.
			if (!(datum is IndirectObjectReferenceToken indirectObjectReferenceToken))
			{
				throw new global::System.IO.InvalidDataException("Contents should be an Indirect Object Reference.");
			}
			ObjectToken indirectObject = document.ObjectFinder.GetIndirectObject(indirectObjectReferenceToken.Data);
			if (indirectObject == null)
			{
				throw new global::System.IO.InvalidDataException("Contents references a missing indirect object.");
			}
			if (!(indirectObject.Data is StreamToken streamToken))
			{
				throw new global::System.IO.InvalidDataException("Contents should be a StreamToken.");
			}
			list.AddRange(streamToken.Decode());
		}
		return PageContentOperatorExtractor.FromBytes(list.ToArray()).ToList();
	}

	private static List<PageContentOperator> LoadPageContentOperators(PdfDocument document, PageTreeNode pageTreeNode)
	{
		// Contents is found through the same parent walk as the other entries.
		IToken token = GetToken<IToken>(document, pageTreeNode, NameToken.Contents);
		return ExtractPageContentOperators(document, token);
	}

	private static LoadPageSettingsResult LoadPageSettings(PdfDocument document, PageTreeNode pageTreeNode)
	{
		Rotation rotationFromToken = GetRotationFromToken(GetToken<NumberToken>(document, pageTreeNode, NameToken.Rotate));
		PdfRectangle mediaBoxFromToken = GetMediaBoxFromToken(GetToken<ArrayToken>(document, pageTreeNode, NameToken.MediaBox));
		// The transformer depends only on the media box; the other boxes do not change
		// coordinates.
		PageCoordTransformer coordTransformer = new PageCoordTransformer(mediaBoxFromToken);
		PageSettings pageSettings = PageSettings.Default.SetMediaBox(mediaBoxFromToken).SetRotation(rotationFromToken);
		ArrayToken token = GetToken<ArrayToken>(document, pageTreeNode, NameToken.CropBox);
		// Optional boxes are set only when present, so absent ones stay null in the settings.
		if (token != null)
		{
			pageSettings = pageSettings.SetCropBox(GetBoxFromToken(token));
		}
		ArrayToken token2 = GetToken<ArrayToken>(document, pageTreeNode, NameToken.BleedBox);
		if (token2 != null)
		{
			pageSettings = pageSettings.SetBleedBox(GetBoxFromToken(token2));
		}
		ArrayToken token3 = GetToken<ArrayToken>(document, pageTreeNode, NameToken.TrimBox);
		if (token3 != null)
		{
			pageSettings = pageSettings.SetTrimBox(GetBoxFromToken(token3));
		}
		ArrayToken token4 = GetToken<ArrayToken>(document, pageTreeNode, NameToken.ArtBox);
		if (token4 != null)
		{
			pageSettings = pageSettings.SetArtBox(GetBoxFromToken(token4));
		}
		return new LoadPageSettingsResult(pageSettings, coordTransformer);
	}

	private static void SetPageBoxes(PageSettings pageSettings, IDictionary<NameToken, IToken> newPageDict, ref bool needCreatePageObject)
	{
		if (newPageDict == null)
		{
			throw new global::System.ArgumentNullException("newPageDict");
		}
		// The dictionary being written must hold MediaBox directly as a four-element array;
		// otherwise this throws InvalidDataException.
		if (!newPageDict.TryGetValue(NameToken.MediaBox, out var value))
		{
			throw new global::System.IO.InvalidDataException("Can't find MediaBox for page.");
		}
		if (!(value is ArrayToken token))
		{
			throw new global::System.IO.InvalidDataException("MediaBox should be an ArrayToken for page.");
		}
		if (token.Data.Count != 4)
		{
			throw new global::System.IO.InvalidDataException("MediaBox should be an ArrayToken of 4 items for page.");
		}
		PdfRectangle mediaBox = pageSettings.MediaBox;
		PdfRectangle mediaBoxFromToken = GetMediaBoxFromToken(token);
		// The media box is rewritten only when it differs from what the dictionary holds.
		if (mediaBox != mediaBoxFromToken)
		{
			newPageDict[NameToken.MediaBox] = WriterHelper.CreateMediaBox(mediaBox.X, mediaBox.Y, mediaBox.Width, mediaBox.Height);
			needCreatePageObject = true;
		}
		// Any optional box that is set is always rewritten, and the page object is always
		// re-emitted.
		if (pageSettings.CropBox.HasValue)
		{
			newPageDict[NameToken.CropBox] = WriterHelper.CreateBoxArrayToken(pageSettings.CropBox.Value);
			needCreatePageObject = true;
		}
		if (pageSettings.BleedBox.HasValue)
		{
			newPageDict[NameToken.BleedBox] = WriterHelper.CreateBoxArrayToken(pageSettings.BleedBox.Value);
			needCreatePageObject = true;
		}
		if (pageSettings.TrimBox.HasValue)
		{
			newPageDict[NameToken.TrimBox] = WriterHelper.CreateBoxArrayToken(pageSettings.TrimBox.Value);
			needCreatePageObject = true;
		}
		if (pageSettings.ArtBox.HasValue)
		{
			newPageDict[NameToken.ArtBox] = WriterHelper.CreateBoxArrayToken(pageSettings.ArtBox.Value);
			needCreatePageObject = true;
		}
	}

	private void CleanPageDictionaryForPdfStandardConversion(IDictionary<NameToken, IToken> pageDictionary, SaveOptions saveOptions, ref bool needCreatePageObject)
	{
		if (saveOptions == null)
		{
			throw new global::System.ArgumentNullException("saveOptions");
		}
		if (saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles || saveOptions.PdfWriteCleanupOptions.RemoveDynamicBehavior || saveOptions.PdfWriteCleanupOptions.NormalizeAnnotations)
		{
			if (saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles)
			{
				PdfAEmbeddedFileCleaner.CleanPageDictionary(Document, pageDictionary);
			}
			if (saveOptions.PdfWriteCleanupOptions.RemoveDynamicBehavior)
			{
				PdfADynamicBehaviorCleaner.CleanPageDictionary(Document, pageDictionary);
			}
			if (saveOptions.PdfWriteCleanupOptions.NormalizeAnnotations)
			{
				PdfAAnnotationCleaner.CleanPageDictionary(Document, pageDictionary);
			}
			// Any cleanup option forces a new page object, because the cleaners may have edited
			// the copied dictionary.
			needCreatePageObject = true;
		}
	}

	private Page EnsureIsInitialized()
	{
		// Initialization runs once per page; later calls return at once.
		if (!m_isInitialized)
		{
			Initialize();
		}
		return this;
	}

	private void Initialize()
	{
		// The page passes itself to the processor, which gets no other accumulator.
		PageContentOperatorProcessor processor = new PageContentOperatorProcessor(Document.ResourceRepository, CoordTransformer, ObjectReference, null, this);
		processor.ProcessAll(InternalPageContentOperators);
		// Images, inline images and paths inside hidden marked content are not loaded. Text
		// objects and watermarks are loaded in full, and hidden text is filtered per character
		// instead.
		InternalImages.LoadRange(from o in processor.Images
			where MarkedContentVisibility.IsViewAccessible(o.MarkedContentScope)
			select o);
		m_inlineImageMutableCollection.AddRange(from o in processor.InlineImages
			where MarkedContentVisibility.IsViewAccessible(o.MarkedContentScope)
			select o);
		InternalPathObjects.AddRange(from o in processor.PathObjects
			where MarkedContentVisibility.IsViewAccessible(o.MarkedContentScope)
			select o);
		m_textObjectMutableCollection.AddRange(processor.TextObjects);
		InternalWatermarks.LoadRange(processor.Watermarks);
		// Headers and footers are merged before the content items are built, so the content list
		// can use the merged objects.
		LoadHeaders(processor);
		LoadFooters(processor);
		UpdateContentItemsFromHeadersFooters(processor);
		// Set last. During the steps above, RemoveXObject may already run for merged header or
		// footer fragments and raise the dirty flag.
		m_isInitialized = true;
	}

	private string GetXObjectPdfMappingName(XObject xObject)
	{
		if (Document.ResourceRepository.GetXObjectPdfMappingName(ObjectReference, xObject, out var xObjectPdfMappingName))
		{
			return xObjectPdfMappingName;
		}
		// Unlike the other lookup methods, a miss returns null and registers nothing.
		return null;
	}

	private IList<ObjectToken> WriteContent(global::System.IO.Stream stream, IDictionary<NameToken, IToken> newPageDict, ref bool needCreatePageObject, SaveOptions saveOptions)
	{
		if (newPageDict == null)
		{
			throw new global::System.ArgumentNullException("newPageDict");
		}
		List<ObjectToken> list = new List<ObjectToken>();
		using (global::System.IO.MemoryStream memoryStream = new global::System.IO.MemoryStream())
		{
			EnsureIsInitialized();
			PdfATaggedPdfWriter pdfATaggedPdfWriter = saveOptions.WriteContext?.TaggedPdfWriter;
			PageContentOperatorGenerator pageContentOperatorGenerator = new PageContentOperatorGenerator(Document.ResourceRepository, CoordTransformer, ObjectReference, pdfATaggedPdfWriter);
			// The stream is regenerated from m_contentItems, so edits made anywhere in the item
			// list are captured in one pass.
			pageContentOperatorGenerator.AppendContentItems(m_contentItems, this);
			// StructParents is looked up after the items are generated. When the tagged writer has
			// a value for this page, the entry is set and the page object must be rewritten.
			if (pdfATaggedPdfWriter != null && pdfATaggedPdfWriter.TryGetStructParents(ObjectReference, out var structParents))
			{
				newPageDict[NameToken.StructParents] = new NumberToken(structParents);
				needCreatePageObject = true;
			}
			ReadOnlyCollection<PageContentOperator> operators = pageContentOperatorGenerator.Operators;
			if (!newPageDict.TryGetValue(NameToken.Contents, out var value))
			{
				// A page with no Contents entry and nothing to draw stays without content.
				if (operators.Count <= 0)
				{
					return list;
				}
				// A new page with content gets a freshly allocated reference for its stream.
				value = new IndirectObjectReferenceToken(Document.GetNewIndirectObjectReference());
				newPageDict[NameToken.Contents] = value;
				needCreatePageObject = true;
			}
			// Operators pass through the standard-conversion rewriter before being serialised for
			// the output PDF version.
			IEnumerable<PageContentOperator> pageContentOperators = PdfAContentOperatorRewriter.RewriteOperators(Document, ObjectReference, operators, saveOptions, null);
			double outputPdfVersion = WriterHelper.GetOutputPdfVersion(Document, saveOptions);
			PageContentOperatorWriter.WriteAll(pageContentOperators, memoryStream, outputPdfVersion);
			byte[] array = memoryStream.ToArray();
			if (value is IndirectObjectReferenceToken indirectObjectReferenceToken)
			{
				// An existing single stream is overwritten at the same reference, so the page
				// dictionary needs no change.
				ObjectToken item = WriterHelper.WriteObjectStreamToken(stream, indirectObjectReferenceToken.Data, array, saveOptions.WriteContext);
				list.Add(item);
			}
			else if (value is ArrayToken arrayToken)
			{
				// For an array, the new bytes go into the first referenced stream, and Contents is
				// replaced by a single reference to it. The page object is then re-emitted.
				if (!(arrayToken.Data.First() is IndirectObjectReferenceToken indirectObjectReferenceToken2))
				{
					throw new global::System.IO.InvalidDataException("Page Contents array must contains indirect object tokens.");
				}
				ObjectToken objectToken = WriterHelper.WriteObjectStreamToken(stream, indirectObjectReferenceToken2.Data, array, saveOptions.WriteContext);
				list.Add(objectToken);
				newPageDict[NameToken.Contents] = new IndirectObjectReferenceToken(objectToken.IndirectObjectReference);
				needCreatePageObject = true;
			}
		}
		return list;
	}

	private IList<ObjectToken> WriteFontResources(global::System.IO.Stream stream, IDictionary<NameToken, IToken> newPageDict, ref bool needCreatePageObject, List<ObjectToken> newPageCollectionObjectTokens, SaveOptions saveOptions)
	{
		if (saveOptions == null)
		{
			throw new global::System.ArgumentNullException("saveOptions");
		}
		List<ObjectToken> list = new List<ObjectToken>();
		IndirectObjectReference objectReferenceToModify = ObjectReference;
		IToken objectTokenToModify = null;
		// An incremental save writes only fonts added since loading; a full rewrite writes every
		// font the page uses.
		List<global::System.Collections.Generic.KeyValuePair<ResourceKey, Font>> list2 = (saveOptions.FullRewrite() ? Document.ResourceRepository.GetFonts(ObjectReference) : Document.ResourceRepository.GetNewFonts(ObjectReference)).ToList();
		if (list2.Count > 0)
		{
			DictionaryToken dictionaryNameToken = GetDictionaryNameToken(newPageDict, NameToken.Resources, ref objectReferenceToModify, ref objectTokenToModify);
			if (saveOptions.FullRewrite())
			{
				// Clears the entire Resources dictionary, not only Font. Later writers refill
				// their own kinds. This happens only when the page has fonts to write.
				dictionaryNameToken.Data.Clear();
			}
			DictionaryToken dictionaryNameToken2 = GetDictionaryNameToken(dictionaryNameToken.Data, NameToken.Font, ref objectReferenceToModify, ref objectTokenToModify);
			foreach (global::System.Collections.Generic.KeyValuePair<ResourceKey, Font> item in list2)
			{
				NameToken nameToken = new NameToken(item.Key.Name);
				// A name already in the Font dictionary is kept as it is.
				if (!dictionaryNameToken2.Data.ContainsKey(nameToken))
				{
					if (!Document.ResourceRepository.TryGetFont(nameToken.Data, ObjectReference, out var font))
					{
						throw new global::System.IO.InvalidDataException("Can't find font for " + nameToken.Data);
					}
					// Cleanup options can skip a font. Otherwise the effective font, possibly
					// substituted by the save options, is referenced and recorded as used.
					if (saveOptions.PdfWriteCleanupOptions.ShouldWriteFontResource(ObjectReference, nameToken.Data))
					{
						Font effectiveFont = saveOptions.GetEffectiveFont(font);
						saveOptions.PdfWriteCleanupOptions.AddUsedFont(effectiveFont);
						dictionaryNameToken2.Data.Add(nameToken, new IndirectObjectReferenceToken(effectiveFont.ObjectReference));
					}
				}
			}
			list.AddRange(WriteResourceObjectToken(stream, objectReferenceToModify, objectTokenToModify, newPageCollectionObjectTokens, ref needCreatePageObject, saveOptions));
		}
		return list;
	}

	private IList<ObjectToken> WriteColorSpaceResources(global::System.IO.Stream stream, IDictionary<NameToken, IToken> newPageDict, ref bool needCreatePageObject, List<ObjectToken> newPageCollectionObjectTokens, SaveOptions saveOptions)
	{
		if (saveOptions == null)
		{
			throw new global::System.ArgumentNullException("saveOptions");
		}
		List<ObjectToken> list = new List<ObjectToken>();
		// Color spaces are rebuilt only on a full rewrite; otherwise the dictionary keeps its
		// existing entries.
		if (!saveOptions.FullRewrite())
		{
			return list;
		}
		IndirectObjectReference objectReferenceToModify = ObjectReference;
		IToken objectTokenToModify = null;
		if (Document.ResourceRepository.GetColorSpaces(ObjectReference).Any())
		{
			DictionaryToken dictionaryNameToken = GetDictionaryNameToken(newPageDict, NameToken.Resources, ref objectReferenceToModify, ref objectTokenToModify);
			DictionaryToken dictionaryNameToken2 = GetDictionaryNameToken(dictionaryNameToken.Data, NameToken.ColorSpace, ref objectReferenceToModify, ref objectTokenToModify);
			dictionaryNameToken2.Data.Clear();
			foreach (global::System.Collections.Generic.KeyValuePair<ResourceKey, ColorSpace> item in Document.ResourceRepository.GetColorSpaces(ObjectReference))
			{
				NameToken nameToken = new NameToken(item.Key.Name);
				if (!dictionaryNameToken2.Data.ContainsKey(nameToken))
				{
					if (!Document.ResourceRepository.TryGetColorSpace(nameToken.Data, ObjectReference, out var colorSpace))
					{
						throw new global::System.IO.InvalidDataException("Can't find colorSpace for " + nameToken.Data);
					}
					// When normalising, unsupported color spaces are dropped from the dictionary.
					if (!saveOptions.PdfWriteCleanupOptions.NormalizeColorSpaces || PdfAColorSpaceCleaner.IsSupportedColorSpace(colorSpace))
					{
						dictionaryNameToken2.Data.Add(nameToken, colorSpace.GetPageTokenToWrite());
					}
				}
			}
			list.AddRange(WriteResourceObjectToken(stream, objectReferenceToModify, objectTokenToModify, newPageCollectionObjectTokens, ref needCreatePageObject, saveOptions));
		}
		return list;
	}

	private IList<ObjectToken> WriteXObjectResources(global::System.IO.Stream stream, IDictionary<NameToken, IToken> newPageDict, ref bool needCreatePageObject, List<ObjectToken> newPageCollectionObjectTokens, SaveOptions saveOptions)
	{
		if (saveOptions == null)
		{
			throw new global::System.ArgumentNullException("saveOptions");
		}
		List<ObjectToken> list = new List<ObjectToken>();
		IndirectObjectReference objectReferenceToModify = ObjectReference;
		IToken objectTokenToModify = null;
		IEnumerable<global::System.Collections.Generic.KeyValuePair<ResourceKey, XObject>> xObjects = Document.ResourceRepository.GetXObjects(ObjectReference);
		// XObjects are rebuilt in both save modes. The sub-dictionary is cleared and refilled from
		// the repository, so names removed by RemoveXObject disappear.
		if (xObjects.Count() > 0)
		{
			DictionaryToken dictionaryNameToken = GetDictionaryNameToken(newPageDict, NameToken.Resources, ref objectReferenceToModify, ref objectTokenToModify);
			DictionaryToken dictionaryNameToken2 = GetDictionaryNameToken(dictionaryNameToken.Data, NameToken.XObject, ref objectReferenceToModify, ref objectTokenToModify);
			dictionaryNameToken2.Data.Clear();
			foreach (global::System.Collections.Generic.KeyValuePair<ResourceKey, XObject> item in xObjects)
			{
				NameToken nameToken = new NameToken(item.Key.Name);
				if (!dictionaryNameToken2.Data.ContainsKey(nameToken))
				{
					if (!Document.ResourceRepository.TryGetXObject(nameToken.Data, ObjectReference, out var xObject))
					{
						throw new global::System.IO.InvalidDataException("Can't find xObject for " + nameToken.Data);
					}
					// When normalising color spaces, image XObjects the cleaner rejects are left
					// out.
					if (!saveOptions.PdfWriteCleanupOptions.NormalizeColorSpaces || !PdfAColorSpaceCleaner.ShouldRemoveImageXObject(Document, ObjectReference, xObject))
					{
						dictionaryNameToken2.Data.Add(nameToken, new IndirectObjectReferenceToken(xObject.ObjectReference));
					}
				}
			}
			list.AddRange(WriteResourceObjectToken(stream, objectReferenceToModify, objectTokenToModify, newPageCollectionObjectTokens, ref needCreatePageObject, saveOptions));
		}
		else if (newPageDict.TryGetValue(NameToken.Resources, out var value))
		{
			DictionaryToken dictionaryNameToken3 = GetDictionaryNameToken(newPageDict, NameToken.Resources, ref objectReferenceToModify, ref objectTokenToModify);
			if (dictionaryNameToken3.Data.TryGetValue(NameToken.XObject, out value))
			{
				GetDictionaryNameToken(dictionaryNameToken3.Data, NameToken.XObject, ref objectReferenceToModify, ref objectTokenToModify).Data.Clear();
				dictionaryNameToken3.Data.Remove(NameToken.XObject);
				if (dictionaryNameToken3.Data.Count == 0)
				{
					newPageDict.Remove(NameToken.Resources);
				}
				list.AddRange(WriteResourceObjectToken(stream, objectReferenceToModify, objectTokenToModify, newPageCollectionObjectTokens, ref needCreatePageObject, saveOptions));
			}
		}
		return list;
	}

	private IList<ObjectToken> WriteExternalGraphicsStateResources(global::System.IO.Stream stream, IDictionary<NameToken, IToken> newPageDict, ref bool needCreatePageObject, List<ObjectToken> newPageCollectionObjectTokens, SaveOptions saveOptions)
	{
		if (stream == null)
		{
			throw new global::System.ArgumentNullException("stream");
		}
		if (newPageDict == null)
		{
			throw new global::System.ArgumentNullException("newPageDict");
		}
		if (saveOptions == null)
		{
			throw new global::System.ArgumentNullException("saveOptions");
		}
		List<ObjectToken> list = new List<ObjectToken>();
		IEnumerable<global::System.Collections.Generic.KeyValuePair<ResourceKey, ExternalGraphicsState>> externalGraphicsStates = Document.ResourceRepository.GetExternalGraphicsStates(ObjectReference);
		// No graphics states means nothing is touched, not even on a full rewrite.
		if (!externalGraphicsStates.Any())
		{
			return list;
		}
		IndirectObjectReference objectReferenceToModify = ObjectReference;
		IToken objectTokenToModify = null;
		DictionaryToken dictionaryNameToken = GetDictionaryNameToken(newPageDict, NameToken.Resources, ref objectReferenceToModify, ref objectTokenToModify);
		DictionaryToken dictionaryNameToken2 = GetDictionaryNameToken(dictionaryNameToken.Data, NameToken.ExtGState, ref objectReferenceToModify, ref objectTokenToModify);
		if (saveOptions.FullRewrite())
		{
			dictionaryNameToken2.Data.Clear();
		}
		foreach (global::System.Collections.Generic.KeyValuePair<ResourceKey, ExternalGraphicsState> item in externalGraphicsStates)
		{
			NameToken nameToken = new NameToken(item.Key.Name);
			if (!Document.ResourceRepository.TryGetExternalGraphicsState(nameToken.Data, ObjectReference, out var externalGraphicsState))
			{
				throw new global::System.IO.InvalidDataException("Can't find external graphics state for " + nameToken.Data);
			}
			// Each state is written as a fresh dictionary with Type and only the alpha values that
			// are set.
			global::System.Collections.Generic.Dictionary<NameToken, IToken> dictionary = new global::System.Collections.Generic.Dictionary<NameToken, IToken> { 
			{
				NameToken.Type,
				NameToken.ExtGState
			} };
			if (externalGraphicsState.FillAlpha.HasValue)
			{
				dictionary.Add(NameToken.FillAlpha, new NumberToken(externalGraphicsState.FillAlpha.Value));
			}
			if (externalGraphicsState.StrokeAlpha.HasValue)
			{
				dictionary.Add(NameToken.StrokeAlpha, new NumberToken(externalGraphicsState.StrokeAlpha.Value));
			}
			// On an incremental save an existing entry under the same name is kept and not
			// replaced.
			if (!dictionaryNameToken2.Data.ContainsKey(nameToken))
			{
				dictionaryNameToken2.Data.Add(nameToken, new DictionaryToken(dictionary));
			}
		}
		list.AddRange(WriteResourceObjectToken(stream, objectReferenceToModify, objectTokenToModify, newPageCollectionObjectTokens, ref needCreatePageObject, saveOptions));
		return list;
	}

	private IList<ObjectToken> WriteMarkedContentPropertiesResources(global::System.IO.Stream stream, IDictionary<NameToken, IToken> newPageDict, ref bool needCreatePageObject, List<ObjectToken> newPageCollectionObjectTokens, SaveOptions saveOptions)
	{
		if (stream == null)
		{
			throw new global::System.ArgumentNullException("stream");
		}
		if (newPageDict == null)
		{
			throw new global::System.ArgumentNullException("newPageDict");
		}
		if (saveOptions == null)
		{
			throw new global::System.ArgumentNullException("saveOptions");
		}
		List<ObjectToken> list = new List<ObjectToken>();
		// Marked-content properties are rebuilt only on a full rewrite, from the entries the
		// repository kept.
		if (!saveOptions.FullRewrite())
		{
			return list;
		}
		IEnumerable<global::System.Collections.Generic.KeyValuePair<ResourceKey, MarkedContentPropertiesDictionary>> markedContentProperties = Document.ResourceRepository.GetMarkedContentProperties(ObjectReference);
		if (!markedContentProperties.Any())
		{
			return list;
		}
		IndirectObjectReference objectReferenceToModify = ObjectReference;
		IToken objectTokenToModify = null;
		DictionaryToken dictionaryNameToken = GetDictionaryNameToken(newPageDict, NameToken.Resources, ref objectReferenceToModify, ref objectTokenToModify);
		DictionaryToken dictionaryNameToken2 = GetDictionaryNameToken(dictionaryNameToken.Data, NameToken.Properties, ref objectReferenceToModify, ref objectTokenToModify);
		dictionaryNameToken2.Data.Clear();
		foreach (global::System.Collections.Generic.KeyValuePair<ResourceKey, MarkedContentPropertiesDictionary> item in markedContentProperties)
		{
			NameToken nameToken = new NameToken(item.Key.Name);
			if (!dictionaryNameToken2.Data.ContainsKey(nameToken))
			{
				dictionaryNameToken2.Data.Add(nameToken, new DictionaryToken(item.Value.Entries));
			}
		}
		list.AddRange(WriteResourceObjectToken(stream, objectReferenceToModify, objectTokenToModify, newPageCollectionObjectTokens, ref needCreatePageObject, saveOptions));
		return list;
	}

	private DictionaryToken GetDictionaryNameToken(IDictionary<NameToken, IToken> newPageDict, NameToken nameToken, ref IndirectObjectReference objectReferenceToModify, ref IToken objectTokenToModify)
	{
		// A missing entry is created as an empty direct dictionary, which changes the dictionary
		// passed in.
		if (!newPageDict.TryGetValue(nameToken, out var value))
		{
			newPageDict[nameToken] = new DictionaryToken(new global::System.Collections.Generic.Dictionary<NameToken, IToken>());
			value = newPageDict[nameToken];
		}
		// One indirect reference is followed, and the tracked target moves to that object. When
		// calls are chained, the target is the last indirect dictionary on the path. If every
		// dictionary on the path is direct, the target stays the page itself.
		if (value is IndirectObjectReferenceToken indirectObjectReferenceToken)
		{
			value = Document.ObjectFinder.GetIndirectObject(indirectObjectReferenceToken.Data).Data;
			objectReferenceToModify = indirectObjectReferenceToken.Data;
			objectTokenToModify = value;
		}
		if (!(value is DictionaryToken result))
		{
			throw new global::System.IO.InvalidDataException("Page Resources should be a DictionaryToken.");
		}
		return result;
	}

	private IList<ObjectToken> WriteResourceObjectToken(global::System.IO.Stream stream, IndirectObjectReference objectReferenceToModify, IToken objectTokenToModify, IList<ObjectToken> newPageCollectionObjectTokens, ref bool needCreatePageObject, SaveOptions saveOptions)
	{
		List<ObjectToken> list = new List<ObjectToken>();
		// Changes made directly inside the page dictionary are written with the page object.
		if (objectReferenceToModify != null && objectReferenceToModify.Equals(ObjectReference))
		{
			needCreatePageObject = true;
		}
		else if (newPageCollectionObjectTokens != null && !newPageCollectionObjectTokens.Any((ObjectToken t) => t.IndirectObjectReference == objectReferenceToModify))
		{
			ObjectToken item = WriterHelper.WriteObjectToken(stream, objectReferenceToModify, objectTokenToModify, saveOptions.WriteContext);
			list.Add(item);
		}
		return list;
	}

	private void UpdateAnnots(IDictionary<NameToken, IToken> newPageDict, ref bool needCreatePageObject)
	{
		if (newPageDict == null)
		{
			throw new global::System.ArgumentNullException("newPageDict");
		}
		// Form fields are taken from the document-wide list and filtered to this page.
		List<FormField> formFieldsForWrite = GetFormFieldsForWrite();
		bool annotsResolved = ResolveIndirectAnnotsArray(newPageDict);
		if (!newPageDict.TryGetValue(NameToken.Annots, out var value) || !(value is ArrayToken annotsArrayToken))
		{
			// No Annots array and nothing to list leaves the dictionary unchanged. A value still
			// not an array after resolution counts as missing and is replaced when there is
			// something to list.
			if (formFieldsForWrite.Count == 0 && Hyperlinks.Count == 0 && TextMarkups.Count == 0 && Comments.TotalCount == 0)
			{
				return;
			}
			annotsArrayToken = new ArrayToken(new List<IToken>());
			newPageDict[NameToken.Annots] = annotsArrayToken;
		}
		global::System.Collections.Generic.HashSet<IndirectObjectReference> handledReferences = GetHandledAnnotationReferences(formFieldsForWrite);
		IList<IToken> preservedAnnotationTokens = GetPreservedAnnotationTokens(annotsArrayToken, handledReferences);
		// The old contents are kept so the rebuilt array can be compared with them afterwards.
		IToken[] array = annotsArrayToken.Data.ToArray();
		annotsArrayToken.Data.Clear();
		// Order of the rebuilt array: preserved foreign annotations, form widgets, hyperlinks with
		// a target, then text markups and comments, each followed by its popup.
		foreach (IToken item in preservedAnnotationTokens)
		{
			annotsArrayToken.Data.Add(item);
		}
		foreach (FormField item2 in formFieldsForWrite)
		{
			foreach (IndirectObjectReferenceToken objectReferenceToken in item2.GetObjectReferenceTokens())
			{
				annotsArrayToken.Data.Add(objectReferenceToken);
			}
		}
		foreach (Hyperlink hyperlink in Hyperlinks)
		{
			if (hyperlink.HasTarget)
			{
				annotsArrayToken.Data.Add(new IndirectObjectReferenceToken(hyperlink.ObjectReference));
			}
		}
		foreach (MarkupAnnotation item3 in from a in TextMarkups.Cast<MarkupAnnotation>().Concat(Comments.AllItems)
			select a)
		{
			annotsArrayToken.Data.Add(new IndirectObjectReferenceToken(item3.ObjectReference));
			if (item3.PopupObjectReference != null)
			{
				annotsArrayToken.Data.Add(new IndirectObjectReferenceToken(item3.PopupObjectReference));
			}
		}
		// An empty result removes Annots rather than writing an empty array.
		if (annotsArrayToken.Length == 0)
		{
			newPageDict.Remove(NameToken.Annots);
		}
		// Example: old 5 0 R, 7 0 R and new 5 0 R, 7 0 R are unchanged, because references compare
		// by their data. Other tokens compare by instance; preserved direct dictionaries are the
		// same instances, so they match.
		bool changed = array.Length != annotsArrayToken.Length;
		for (int i = 0; !changed && i < array.Length; i++)
		{
			IToken token = array[i];
			IToken token2 = annotsArrayToken.Data[i];
			if ((!(token is IndirectObjectReferenceToken indirectObjectReferenceToken) || !(token2 is IndirectObjectReferenceToken indirectObjectReferenceToken2)) ? (token != token2) : (indirectObjectReferenceToken.Data != indirectObjectReferenceToken2.Data))
			{
				changed = true;
			}
		}
		if (annotsResolved || changed)
		{
			needCreatePageObject = true;
		}
	}

	private TextStyle GetTextStyleOrDefault(TextStyle textStyle)
	{
		// Falls back to the document's default style, so callers may pass null.
		return textStyle ?? TextStyle.GetDefault(Document);
	}

	private void RemoveContentItem(IGraphicsObject content)
	{
		if (content != null)
		{
			// Matches by instance and removes only the first occurrence.
			int index = m_contentItems.FindIndex((IContentItem item) => item == (IContentItem)content);
			if (index >= 0)
			{
				m_contentItems.RemoveAt(index);
			}
		}
	}

	private bool ReplaceContentItem(IGraphicsObject oldContent, IGraphicsObject newContent)
	{
		if (oldContent == null)
		{
			throw new global::System.ArgumentNullException("oldContent");
		}
		if (newContent == null)
		{
			throw new global::System.ArgumentNullException("newContent");
		}
		// Replaces in place, keeping the item's drawing position.
		int index = m_contentItems.FindIndex((IContentItem item) => item == (IContentItem)oldContent);
		if (index >= 0)
		{
			m_contentItems[index] = (IContentItem)newContent;
			return true;
		}
		return false;
	}

	private void RaiseDirtyFlag()
	{
		m_isDirty = true;
	}

	private void ClearDirtyFlag()
	{
		m_isDirty = false;
	}

	private bool ShouldWrite(SaveOptions saveOptions)
	{
		if (saveOptions.FullRewrite())
		{
			return true;
		}
		// Clean pages are skipped on incremental saves. Any of these conditions makes the page
		// write, including a form field value created on this page while the document's fields are
		// dirty.
		return m_isDirty || IsNewPage() || Hyperlinks.IsDirty() || Hyperlinks.IsAnyHyperlinkDirty() || TextMarkups.IsDirty() || TextMarkups.IsAnyItemDirty() || Comments.IsDirty() || Comments.IsAnyItemDirty() || HasDirtyContentStreamItems() || (FormFields.IsFormFieldValueCreated() && (Document.FormFields.IsDirty() || Document.FormFields.IsAnyFormFieldDirty()));
	}

	private bool ShouldWriteContent(SaveOptions saveOptions)
	{
		bool hasDirtyContentStreamItems = HasDirtyContentStreamItems();
		// Only local edits require the ModifyContents permission. A full rewrite or a new page
		// regenerates content without that check.
		bool result = (saveOptions.FullRewrite() || m_isDirty || IsNewPage()) | hasDirtyContentStreamItems;
		if (m_isDirty || hasDirtyContentStreamItems)
		{
			Document.EnsurePermission(Permissions.ModifyContents, "Modify page content");
		}
		return result;
	}

	private bool IsNewPage()
	{
		// A page whose object is missing from the source file has never been written.
		return !Document.ObjectFinder.IsIndirectObjectExists(ObjectReference);
	}

	private bool HasDirtyImages()
	{
		// Each HasDirty check returns false for an unparsed page, so asking about dirty content
		// never forces a parse.
		return m_isInitialized && InternalImages.IsAnyImageDirty();
	}

	private bool HasDirtyPaths()
	{
		return m_isInitialized && InternalPathObjects.IsAnyPathObjectDirty();
	}

	private bool HasDirtyWatermarks()
	{
		return m_isInitialized && (InternalWatermarks.IsDirty() || InternalWatermarks.IsAnyWatermarkDirty());
	}

	private bool HasDirtyHeaders()
	{
		if (m_isInitialized)
		{
			return m_header?.IsDirty() ?? false;
		}
		return false;
	}

	private bool HasDirtyFooters()
	{
		if (m_isInitialized)
		{
			return m_footer?.IsDirty() ?? false;
		}
		return false;
	}

	private bool HasDirtyContentStreamItems()
	{
		return HasDirtyImages() || HasDirtyPaths() || HasDirtyWatermarks() || HasDirtyHeaders() || HasDirtyFooters();
	}

	private int UpdateTextObjects(IEnumerable<TextMatch> textMatches, TextEditRequest request, TextEditOptions options)
	{
		if (textMatches == null)
		{
			return 0;
		}
		if (request.RequiresContentWriteAccess)
		{
			// Matches touching hidden or locked marked content are dropped when the request needs
			// write access.
			textMatches = textMatches.Where(IsContentWriteAccessible);
		}
		UpdateTextObjectsContext context = new UpdateTextObjectsContext
		{
			PageSpace = PageSpace,
			FontProvider = Document.ResourceRepository,
			ObjReferenceContext = ObjectReference
		};
		// Groups matches by every text object their characters fall in. A match spanning two text
		// objects appears in both groups.
		List<IGrouping<TextObject, TextMatch>> list = (from x in textMatches.SelectMany((TextMatch m) => from to in m.PageCharacters.Select((PageCharacter pc) => pc.TextObject).Distinct()
				select new
				{
					TextObject = to,
					Match = m
				}) group x.Match by x.TextObject into x
			select x).ToList();
		if (list.Count == 0)
		{
			return 0;
		}
		// Maps each original text object to its current version. Reflowing can replace later text
		// objects before their own group is handled; for example, editing A to A' may shift B to
		// B'', and B's group is then edited on B''.
		var dictionary = list.ToDictionary((IGrouping<TextObject, TextMatch> g) => g.Key, (IGrouping<TextObject, TextMatch> g) => g.Key);
		global::System.Collections.Generic.HashSet<TextMatch> hashSet = new global::System.Collections.Generic.HashSet<TextMatch>();
		bool anyChanged = false;
		foreach (IGrouping<TextObject, TextMatch> item in list)
		{
			TextObject key = item.Key;
			TextObject textObject = dictionary[key];
			// Skips text objects that are no longer on the page.
			if (!Graphics.ContainsTextObject(textObject))
			{
				continue;
			}
			List<TextMatch> list2 = item.ToList();
			bool groupChanged = false;
			TextObject textObjectAfterTextEdit = TextObjectTransformer.GetTextObjectAfterTextEdit(textObject, list2, request, context, options);
			// A non-null result replaces the current text object. A null result falls through to
			// removal of the current one.
			if (textObjectAfterTextEdit != null)
			{
				Graphics.ReplaceTextObject(textObject, textObjectAfterTextEdit);
				// Text after the edit on the same line is shifted, and the map is updated so later
				// groups edit the shifted objects.
				if (options.LayoutMode == EditLayoutMode.ReflowFollowingTextOnSameLine)
				{
					foreach (System.Tuple<TextObject, TextObject> item2 in TextObjectTransformer.OffsetNextTextObjects(TextObjects, textObject, textObjectAfterTextEdit, context))
					{
						Graphics.ReplaceTextObject(item2.Item1, item2.Item2);
						foreach (global::System.Collections.Generic.KeyValuePair<TextObject, TextObject> item3 in dictionary.ToList())
						{
							if (item3.Value == item2.Item1)
							{
								dictionary[item3.Key] = item2.Item2;
							}
						}
					}
				}
				anyChanged = true;
				groupChanged = true;
			}
			if (!groupChanged)
			{
				groupChanged = Graphics.RemoveTextObject(textObject);
				anyChanged |= groupChanged;
			}
			if (groupChanged)
			{
				// Matches are counted through a set, so a match spanning two changed text objects
				// counts once.
				foreach (TextMatch item4 in list2)
				{
					hashSet.Add(item4);
				}
			}
		}
		return hashSet.Count;
	}

	private bool ResolveIndirectAnnotsArray(IDictionary<NameToken, IToken> pageDictionary)
	{
		if (pageDictionary == null)
		{
			throw new global::System.ArgumentNullException("pageDictionary");
		}
		if (!pageDictionary.TryGetValue(NameToken.Annots, out var value))
		{
			return false;
		}
		if (!(value is IndirectObjectReferenceToken indirectObjectReferenceToken))
		{
			return false;
		}
		if (!(Document.ObjectFinder.GetIndirectObject(indirectObjectReferenceToken.Data)?.Data is ArrayToken arrayToken))
		{
			return false;
		}
		// A copied list is stored directly, so later edits to Annots do not alter the referenced
		// array object.
		pageDictionary[NameToken.Annots] = new ArrayToken(arrayToken.Data.ToList());
		return true;
	}

	private static bool IsContentWriteAccessible(TextMatch textMatch)
	{
		// Every character must be write-accessible. A match with no characters passes.
		return textMatch.PageCharacters.All((PageCharacter pageCharacter) => MarkedContentVisibility.IsContentWriteAccessible(pageCharacter.TextSegment?.MarkedContentScope));
	}

	private static bool IsViewAccessible(PageCharacter pageCharacter)
	{
		return MarkedContentVisibility.IsViewAccessible(pageCharacter.TextSegment?.MarkedContentScope);
	}

	private bool ShouldUpdateAnnots(SaveOptions saveOptions)
	{
		// Any dirty annotation collection forces an update in both save modes.
		if (Hyperlinks.IsDirty() || Hyperlinks.IsAnyHyperlinkDirty() || TextMarkups.IsDirty() || TextMarkups.IsAnyItemDirty() || Comments.IsDirty() || Comments.IsAnyItemDirty() || (FormFields.IsFormFieldValueCreated() && (Document.FormFields.IsDirty() || Document.FormFields.IsAnyFormFieldDirty())))
		{
			return true;
		}
		// On an incremental save, clean annotation collections leave Annots untouched.
		if (saveOptions?.FullRewrite() != true)
		{
			return false;
		}
		// A full rewrite rebuilds Annots whenever the page owns any form field, hyperlink, markup
		// or comment.
		if (GetFormFieldsForWrite().Count <= 0 && Hyperlinks.Count <= 0 && TextMarkups.Count <= 0)
		{
			return Comments.TotalCount > 0;
		}
		return true;
	}

	private List<FormField> GetFormFieldsForWrite()
	{
		// Pages are compared by instance, so only fields whose parent is this exact page are
		// included.
		return Document.FormFields.Where((FormField formField) => formField.GetParentPage() == this).ToList();
	}

	private IList<ObjectToken> WriteAnnotationIndirectObjectReferences(global::System.IO.Stream stream, IDictionary<NameToken, IToken> pageDictionary, List<ObjectToken> processedObjectTokens, SaveOptions saveOptions)
	{
		List<ObjectToken> list = new List<ObjectToken>();
		if (pageDictionary == null)
		{
			throw new global::System.ArgumentNullException("pageDictionary");
		}
		if (!pageDictionary.TryGetValue(NameToken.Annots, out var value) || !(value is ArrayToken arrayToken))
		{
			return list;
		}
		global::System.Collections.Generic.HashSet<IndirectObjectReference> handledAnnotationReferences = GetHandledAnnotationReferences(GetFormFieldsForWrite());
		// A snapshot of the page is added to the processed list, so the page counts as already
		// handled while annotation references are followed.
		if (!processedObjectTokens.Any((ObjectToken token) => token.IndirectObjectReference.Equals(ObjectReference)))
		{
			processedObjectTokens.Add(new ObjectToken(ObjectReference, new DictionaryToken(new global::System.Collections.Generic.Dictionary<NameToken, IToken>(pageDictionary))));
		}
		foreach (IToken datum in arrayToken.Data)
		{
			// Direct entries and references no collection owns are written along with everything
			// they reach. Each written object joins the processed list so it is not written twice.
			if (!(datum is IndirectObjectReferenceToken indirectObjectReferenceToken) || !handledAnnotationReferences.Contains(indirectObjectReferenceToken.Data))
			{
				IList<ObjectToken> list2 = WriterHelper.WriteIndirectObjectReferences(stream, Document, datum, processedObjectTokens, saveOptions);
				list.AddRange(list2);
				processedObjectTokens.AddRange(list2);
			}
		}
		return list;
	}

	private IList<IToken> GetPreservedAnnotationTokens(ArrayToken annotsArrayToken, global::System.Collections.Generic.ISet<IndirectObjectReference> handledReferences)
	{
		if (annotsArrayToken == null)
		{
			throw new global::System.ArgumentNullException("annotsArrayToken");
		}
		List<IToken> list = new List<IToken>();
		foreach (IToken datum in annotsArrayToken.Data)
		{
			// A direct dictionary already taken over by a collection is dropped, because the
			// collection writes its own object.
			if (datum is DictionaryToken dictionaryToken && m_handledDirectAnnotationDictionaries.Contains(dictionaryToken.Data))
			{
				continue;
			}
			if (datum is IndirectObjectReferenceToken indirectObjectReferenceToken)
			{
				// References owned by a collection, or removed from the page, are dropped.
				// Everything else must still pass ShouldPreserveAnnotation.
				if (!handledReferences.Contains(indirectObjectReferenceToken.Data) && ShouldPreserveAnnotation(datum))
				{
					list.Add(datum);
				}
			}
			else if (ShouldPreserveAnnotation(datum))
			{
				list.Add(datum);
			}
		}
		return list;
	}

	private global::System.Collections.Generic.HashSet<IndirectObjectReference> GetHandledAnnotationReferences(IEnumerable<FormField> formFields)
	{
		if (formFields == null)
		{
			throw new global::System.ArgumentNullException("formFields");
		}
		// Starts from removed references, so removed annotations are also kept out of the
		// preserved entries.
		global::System.Collections.Generic.HashSet<IndirectObjectReference> hashSet = new global::System.Collections.Generic.HashSet<IndirectObjectReference>(m_removedAnnotationReferences);
		foreach (FormField formField in formFields)
		{
			foreach (IndirectObjectReferenceToken objectReferenceToken in formField.GetObjectReferenceTokens())
			{
				hashSet.Add(objectReferenceToken.Data);
			}
		}
		foreach (Hyperlink hyperlink in Hyperlinks)
		{
			hashSet.Add(hyperlink.ObjectReference);
		}
		foreach (MarkupAnnotation item in from a in TextMarkups.Cast<MarkupAnnotation>().Concat(Comments.AllItems)
			select a)
		{
			if (item.ObjectReference != null)
			{
				hashSet.Add(item.ObjectReference);
			}
			if (item.PopupObjectReference != null)
			{
				hashSet.Add(item.PopupObjectReference);
			}
		}
		return hashSet;
	}

	private bool ShouldPreserveAnnotation(IToken annotationToken)
	{
		IDictionary<NameToken, IToken> annotationDictionary = GetAnnotationDictionary(annotationToken);
		if (annotationDictionary == null)
		{
			// Annotations that cannot be resolved are kept unchanged.
			return true;
		}
		if (IsReplyToRemovedAnnotation(annotationDictionary))
		{
			return false;
		}
		NameToken nameToken = AnnotationReader.ReadToken<NameToken>(annotationDictionary, NameToken.Subtype);
		if (nameToken == null)
		{
			return true;
		}
		if (!NameToken.Widget.Equals(nameToken))
		{
			// Widgets are re-added from the form fields and text markups from their collection, so
			// both are dropped here. Any other subtype is kept.
			return !TextMarkup.IsTextMarkup(nameToken);
		}
		return false;
	}

	private bool IsReplyToRemovedAnnotation(IDictionary<NameToken, IToken> dictionary)
	{
		if (m_removedAnnotationReferences.Count == 0)
		{
			return false;
		}
		NameToken nameToken = AnnotationReader.ReadToken<NameToken>(dictionary, NameToken.Subtype);
		// A popup is linked to its parent through Parent; other annotations use InReplyTo.
		// Example: popup P with Parent C, and C with InReplyTo M; M was removed, so P is dropped.
		NameToken key = (NameToken.Popup.Equals(nameToken) ? NameToken.Parent : NameToken.InReplyTo);
		IndirectObjectReference indirectObjectReference = AnnotationReader.ReadToken<IndirectObjectReferenceToken>(dictionary, key)?.Data;
		global::System.Collections.Generic.HashSet<IndirectObjectReference> hashSet = new global::System.Collections.Generic.HashSet<IndirectObjectReference>();
		// The visited set ends the walk on a reply cycle instead of looping forever.
		while (indirectObjectReference != null && hashSet.Add(indirectObjectReference))
		{
			if (m_removedAnnotationReferences.Contains(indirectObjectReference))
			{
				return true;
			}
			dictionary = GetAnnotationDictionary(new IndirectObjectReferenceToken(indirectObjectReference));
			if (dictionary == null)
			{
				return false;
			}
			indirectObjectReference = AnnotationReader.ReadToken<IndirectObjectReferenceToken>(dictionary, NameToken.InReplyTo)?.Data;
		}
		return false;
	}

	private IDictionary<NameToken, IToken> GetAnnotationDictionary(IToken annotationToken)
	{
		if (annotationToken is DictionaryToken dictionaryToken)
		{
			return dictionaryToken.Data;
		}
		if (annotationToken is IndirectObjectReferenceToken indirectObjectReferenceToken && Document.ObjectFinder.GetIndirectObject(indirectObjectReferenceToken.Data)?.Data is DictionaryToken dictionaryToken2)
		{
			return dictionaryToken2.Data;
		}
		return null;
	}

	private void LoadHeaders(PageContentOperatorProcessor processor)
	{
		if (processor == null)
		{
			throw new global::System.ArgumentNullException("processor");
		}
		List<HeaderFooter> list = processor.HeaderFragments.ToList<HeaderFooter>();
		// No header in the content means the page inherits the document header.
		if (list.Count == 0)
		{
			m_header = null;
			m_headerInheritance = HeaderFooterInheritance.InheritDocumentDefinition;
		}
		else if (list.Count == 1)
		{
			m_header = (Header)list[0];
			m_headerInheritance = HeaderFooterInheritance.PageSpecificDefinition;
		}
		else
		{
			// Several fragments are merged into one header, and each fragment's XObject is removed
			// with its draw operators. That also raises the dirty flag, so the page is rewritten
			// on the next save.
			m_header = Header.MergeLoaded(this, list);
			m_headerInheritance = HeaderFooterInheritance.PageSpecificDefinition;
			foreach (HeaderFooter item in list)
			{
				RemoveXObject(item.XObject);
			}
		}
	}

	private void LoadFooters(PageContentOperatorProcessor processor)
	{
		if (processor == null)
		{
			throw new global::System.ArgumentNullException("processor");
		}
		List<HeaderFooter> list = processor.FooterFragments.ToList<HeaderFooter>();
		// Same rules as LoadHeaders: none inherits, one is kept, several are merged and their
		// XObjects removed.
		if (list.Count == 0)
		{
			m_footer = null;
			m_footerInheritance = HeaderFooterInheritance.InheritDocumentDefinition;
		}
		else if (list.Count == 1)
		{
			m_footer = (Footer)list[0];
			m_footerInheritance = HeaderFooterInheritance.PageSpecificDefinition;
		}
		else
		{
			m_footer = Footer.MergeLoaded(this, list);
			m_footerInheritance = HeaderFooterInheritance.PageSpecificDefinition;
			foreach (HeaderFooter item in list)
			{
				RemoveXObject(item.XObject);
			}
		}
	}

	private void UpdateContentItemsFromHeadersFooters(PageContentOperatorProcessor processor)
	{
		if (processor == null)
		{
			throw new global::System.ArgumentNullException("processor");
		}
		bool headerAdded = false;
		bool footerAdded = false;
		// Copies the processor's items in order. The merged header takes the place of the first
		// header fragment, and later fragments are dropped. Example: text, H1, image, H2 becomes
		// text, header, image.
		foreach (IContentItem contentItem in processor.ContentItems)
		{
			if (contentItem is Header)
			{
				if (!headerAdded && m_header != null)
				{
					m_contentItems.Add(m_header);
					headerAdded = true;
				}
			}
			else if (contentItem is Footer)
			{
				if (!footerAdded && m_footer != null)
				{
					m_contentItems.Add(m_footer);
					footerAdded = true;
				}
			}
			else
			{
				m_contentItems.Add(contentItem);
			}
		}
	}

	private Header SetHeaderCore(HeaderDefinition headerDefinition, HeaderFooterInheritance inheritance)
	{
		if (headerDefinition == null)
		{
			throw new global::System.ArgumentNullException("headerDefinition");
		}
		EnsureIsInitialized();
		// Setting the same definition with the same inheritance changes nothing and leaves the
		// dirty flag alone.
		if (m_header?.Source == headerDefinition && m_headerInheritance == inheritance)
		{
			return m_header;
		}
		Header header = new Header(this, headerDefinition);
		if (m_header != null)
		{
			// The old header's XObject and content item go before the new one is stored.
			RemoveHeaderFooter(m_header);
		}
		m_header = header;
		m_headerInheritance = inheritance;
		// The new header is appended at the end of the content list, not at the old header's
		// position.
		AddNewContentItemIfMissing(header);
		RaiseDirtyFlag();
		return header;
	}

	private bool RemoveHeaderCore(HeaderFooterInheritance inheritance)
	{
		EnsureIsInitialized();
		// The inheritance is updated even when there is no header. The result is true if a header
		// was removed or the inheritance changed.
		bool inheritanceChanged = m_headerInheritance != inheritance;
		m_headerInheritance = inheritance;
		if (m_header == null)
		{
			if (inheritanceChanged)
			{
				RaiseDirtyFlag();
			}
			return inheritanceChanged;
		}
		RemoveHeaderFooter(m_header);
		m_header = null;
		RaiseDirtyFlag();
		return true;
	}

	private Footer SetFooterCore(FooterDefinition footerDefinition, HeaderFooterInheritance inheritance)
	{
		if (footerDefinition == null)
		{
			throw new global::System.ArgumentNullException("footerDefinition");
		}
		EnsureIsInitialized();
		// Mirrors SetHeaderCore for footers.
		if (m_footer?.Source == footerDefinition && m_footerInheritance == inheritance)
		{
			return m_footer;
		}
		Footer footer = new Footer(this, footerDefinition);
		if (m_footer != null)
		{
			RemoveHeaderFooter(m_footer);
		}
		m_footer = footer;
		m_footerInheritance = inheritance;
		AddNewContentItemIfMissing(footer);
		RaiseDirtyFlag();
		return footer;
	}

	private bool RemoveFooterCore(HeaderFooterInheritance inheritance)
	{
		EnsureIsInitialized();
		// Mirrors RemoveHeaderCore for footers.
		bool inheritanceChanged = m_footerInheritance != inheritance;
		m_footerInheritance = inheritance;
		if (m_footer == null)
		{
			if (inheritanceChanged)
			{
				RaiseDirtyFlag();
			}
			return inheritanceChanged;
		}
		RemoveHeaderFooter(m_footer);
		m_footer = null;
		RaiseDirtyFlag();
		return true;
	}

	private void RestoreReplyRelationships()
	{
		// Maps object references to the loaded markups and comments, so reply targets can be found
		// by reference.
		Dictionary<IndirectObjectReference, MarkupAnnotation> dictionary = new Dictionary<IndirectObjectReference, MarkupAnnotation>();
		foreach (MarkupAnnotation item in from a in TextMarkups.Cast<MarkupAnnotation>().Concat(Comments.AllItems)
			select a)
		{
			if (item.ObjectReference != null)
			{
				dictionary[item.ObjectReference] = item;
			}
		}
		foreach (Comment item2 in Comments.AllItems)
		{
			IndirectObjectReference indirectObjectReference = item2.LoadedInReplyToReference;
			if (!(indirectObjectReference == null))
			{
				NameToken loadedReplyType = item2.LoadedReplyType;
				// Only plain replies, with no type or Reply, are linked. A link that would make a
				// cycle is skipped and leaves the comment top-level.
				if ((loadedReplyType == null || NameToken.Reply.Equals(loadedReplyType)) && dictionary.TryGetValue(indirectObjectReference, out var value) && !WouldCreateReplyCycle(item2, value))
				{
					item2.InReplyTo = value;
				}
			}
		}
		// The document-level comment list is invalidated so it picks up the new reply links.
		Comments.InvalidateDocumentCollection();
	}

	private static bool WouldCreateReplyCycle(Comment comment, MarkupAnnotation parent)
	{
		// Walks up from the proposed parent. Example: if C2 replies to C1, making C1 reply to C2
		// finds C1 on the way up, so the result is true.
		for (MarkupAnnotation markupAnnotation = parent; markupAnnotation != null; markupAnnotation = (markupAnnotation as Comment)?.InReplyTo)
		{
			if (markupAnnotation == comment)
			{
				return true;
			}
		}
		return false;
	}

	internal IEnumerable<Comment> GetReplies(MarkupAnnotation parent)
	{
		// Yields only direct replies, lazily, from the collection as it stands while being
		// enumerated.
		foreach (Comment comment in Comments.AllItems)
		{
			if (comment.InReplyTo == parent)
			{
				yield return comment;
			}
		}
	}

	internal Comment AddReply(MarkupAnnotation parent, string message)
	{
		if (parent == null)
		{
			throw new global::System.ArgumentNullException("parent");
		}
		if (message == null)
		{
			throw new global::System.ArgumentNullException("message");
		}
		if (parent.Page != this)
		{
			throw new global::System.ArgumentException("The parent annotation must belong to this page.", "parent");
		}
		Point location;
		// The reply sits at the parent comment's location or at the top-left of the markup's
		// bounds. A parent no longer in its collection is rejected.
		if (parent is Comment parentComment && Comments.ContainsReference(parentComment))
		{
			location = parentComment.Location;
		}
		else
		{
			if (!(parent is TextMarkup parentTextMarkup) || !TextMarkups.ContainsReference(parentTextMarkup))
			{
				throw new global::System.ArgumentException("The parent annotation must still belong to a collection on this page.", "parent");
			}
			location = parentTextMarkup.Bounds.TopLeft;
		}
		// The parent must be writable and have an object reference for the reply to point to.
		if (!parent.CanWrite || parent.ObjectReference == null)
		{
			throw new global::System.InvalidOperationException("The parent annotation must have writable content and an object reference.");
		}
		Comment reply = new Comment(message, location)
		{
			InReplyTo = parent
		};
		Comments.AddCore(reply);
		return reply;
	}

	internal void RegisterRemovedMarkupAnnotation(MarkupAnnotation annotation)
	{
		if (annotation == null)
		{
			throw new global::System.ArgumentNullException("annotation");
		}
		// The annotation and its popup are both recorded, so neither survives in Annots after
		// writing.
		if (annotation.ObjectReference != null)
		{
			m_removedAnnotationReferences.Add(annotation.ObjectReference);
		}
		if (annotation.PopupObjectReference != null)
		{
			m_removedAnnotationReferences.Add(annotation.PopupObjectReference);
		}
	}

	internal void RemoveReplyComments(MarkupAnnotation parent)
	{
		// Removes all descendants using an explicit stack, not recursion; the parent itself stays.
		// Each reply list is copied before RemoveCore changes the collection.
		Stack<MarkupAnnotation> stack = new Stack<MarkupAnnotation>();
		stack.Push(parent);
		while (stack.Count > 0)
		{
			MarkupAnnotation currentParent = stack.Pop();
			foreach (Comment reply in Comments.AllItems.Where((Comment comment) => comment.InReplyTo == currentParent).ToList())
			{
				stack.Push(reply);
				Comments.RemoveCore(reply);
			}
		}
	}

	internal void RegisterRemovedAnnotation(IndirectObjectReference reference)
	{
		// A null reference is ignored.
		if (reference != null)
		{
			m_removedAnnotationReferences.Add(reference);
		}
	}

	internal void RegisterHandledDirectAnnotation(global::System.Collections.Generic.Dictionary<NameToken, IToken> dictionary)
	{
		if (dictionary == null)
		{
			throw new global::System.ArgumentNullException("dictionary");
		}
		// Stored by instance, so only this exact dictionary is later skipped in Annots.
		m_handledDirectAnnotationDictionaries.Add(dictionary);
	}

	internal ParagraphLayoutResult AddParagraphCore(TextFormatter.ParagraphContinuation continuation, double verticalPosition, ParagraphStyle paragraphStyle, bool requireProgress = false, bool draw = true)
	{
		Rectangle contentBox = ContentBox;
		// Starts at the content box top plus the offset. With an empty content box it falls back
		// to the margin box corner and lays out nothing.
		Point point = ((!contentBox.IsEmpty) ? new Point(contentBox.Left, contentBox.Top + verticalPosition) : MarginBox.TopLeft);
		TextFormatter.ParagraphContinuation paragraphContinuation = continuation;
		bool madeProgress = false;
		int numberOfLinesWritten = 0;
		double textHeight = 0.0;
		double consumedHeight = 0.0;
		Point point2 = point;
		// Example: content box 28,60 with size 539 by 730, and verticalPosition 100, gives a
		// layout area of 28,160 with size 539 by 630. An offset at or below the box height lays
		// out nothing.
		if (continuation != null && !contentBox.IsEmpty && verticalPosition < contentBox.Height)
		{
			Rectangle rectangle = new Rectangle(point.X, point.Y, contentBox.Width, contentBox.Height - verticalPosition);
			LayoutResult layoutResult = Graphics.LayoutParagraph(continuation, rectangle, paragraphStyle, draw);
			numberOfLinesWritten = layoutResult.NumberOfLinesWritten;
			textHeight = layoutResult.TextHeight;
			point2 = layoutResult.EndTextPosition;
			paragraphContinuation = layoutResult.RemainingText;
			madeProgress = layoutResult.MadeProgress;
			consumedHeight = layoutResult.ConsumedHeight;
		}
		// When the caller needs progress, leftover text with no progress throws instead of looping
		// forever.
		if (requireProgress && paragraphContinuation != null && !madeProgress)
		{
			throw new global::System.InvalidOperationException("The page cannot accommodate the remaining paragraph content.");
		}
		// The reported vertical position is the offset plus the height consumed, ready to place
		// the next paragraph.
		return new ParagraphLayoutResult(numberOfLinesWritten, textHeight, point2, paragraphContinuation, paragraphStyle, Document, verticalPosition + consumedHeight);
	}

	internal ParagraphLayoutResult LayoutParagraph(string text, double verticalPosition, TextStyle textStyle, ParagraphStyle paragraphStyle, bool draw)
	{
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		// NaN, infinities and negative offsets are rejected before anything is laid out.
		if (!MathUtils.IsFinite(verticalPosition) || verticalPosition < 0.0)
		{
			throw new global::System.ArgumentOutOfRangeException("verticalPosition", verticalPosition, "The vertical position must be finite and non-negative.");
		}
		if (paragraphStyle == null)
		{
			// With no style given, the alignment follows the presence of right-to-left characters.
			// Layout always works on a clone of the style.
			paragraphStyle = (Bidi.HasRtlCharacters(text) ? new ParagraphStyle(ParagraphHorizontalAlignment.Right, LineSpacingType.Single) : new ParagraphStyle(ParagraphHorizontalAlignment.Left, LineSpacingType.Single));
		}
		ParagraphStyle style = paragraphStyle.Clone();
		text = Bidi.FinalizeArabicCharacters(text);
		TextFormatter textFormatter = new TextFormatter();
		textFormatter.Append(text, GetTextStyleOrDefault(textStyle));
		return AddParagraphCore(textFormatter.CreateParagraphContinuation(false), verticalPosition, style, requireProgress: false, draw);
	}

	internal ParagraphLayoutResult LayoutParagraph(global::System.Collections.Generic.IEnumerable<TextRun> runs, double verticalPosition, ParagraphStyle paragraphStyle, bool draw)
	{
		if (runs == null)
		{
			return null;
		}
		if (!MathUtils.IsFinite(verticalPosition) || verticalPosition < 0.0)
		{
			throw new global::System.ArgumentOutOfRangeException("verticalPosition", verticalPosition, "The vertical position must be finite and non-negative.");
		}
		TextFormatter textFormatter = new TextFormatter();
		bool hasText = false;
		bool hasRtl = false;
		foreach (TextRun run in runs)
		{
			// Empty runs are skipped. Right-to-left detection spans all runs, so one Arabic run
			// right-aligns the whole paragraph.
			if (run.Text.Length != 0)
			{
				hasRtl |= Bidi.HasRtlCharacters(run.Text);
				textFormatter.Append(run.Text, run.TextStyle);
				hasText = true;
			}
		}
		// No non-empty run gives null and no layout.
		if (!hasText)
		{
			return null;
		}
		if (paragraphStyle == null)
		{
			paragraphStyle = (hasRtl ? new ParagraphStyle(ParagraphHorizontalAlignment.Right, LineSpacingType.Single) : new ParagraphStyle(ParagraphHorizontalAlignment.Left, LineSpacingType.Single));
		}
		ParagraphStyle style = paragraphStyle.Clone();
		return AddParagraphCore(textFormatter.CreateParagraphContinuation(hasRtl), verticalPosition, style, requireProgress: false, draw);
	}

	private bool RemoveInlineImageContent(Rectangle area, PartialElementHandling partialElementHandling)
	{
		EnsureIsInitialized();
		bool changed = false;
		// Walks backwards so that RemoveAt does not shift items not yet visited.
		for (int index = m_inlineImageMutableCollection.Count - 1; index >= 0; index--)
		{
			InlineImage inlineImage = m_inlineImageMutableCollection[index];
			// Changes accumulate over all images. Only those fully covered by the removal are
			// dropped from both lists.
			changed |= inlineImage.RemoveContent(area, this, partialElementHandling, out var removeWholeElement);
			if (removeWholeElement)
			{
				RemoveContentItem(inlineImage);
				m_inlineImageMutableCollection.RemoveAt(index);
			}
		}
		if (changed)
		{
			RaiseDirtyFlag();
		}
		return changed;
	}

	void IGraphicsObjectAccumulator.AddImage(Image image)
	{
		if (image == null)
		{
			throw new global::System.ArgumentNullException("image");
		}
		EnsureIsInitialized();
		// The image joins both its collection and the drawing list, so it is written with the next
		// content stream.
		InternalImages.Add(image);
		m_contentItems.Add(image);
		RaiseDirtyFlag();
	}

	void IGraphicsObjectAccumulator.AddPathObject(PathObject pathObject)
	{
		if (pathObject == null)
		{
			throw new global::System.ArgumentNullException("pathObject");
		}
		EnsureIsInitialized();
		InternalPathObjects.Add(pathObject);
		m_contentItems.Add(pathObject);
		RaiseDirtyFlag();
	}

	void IGraphicsObjectAccumulator.AddTextObject(TextObject textObject)
	{
		if (textObject == null)
		{
			throw new global::System.ArgumentNullException("textObject");
		}
		EnsureIsInitialized();
		// Cached characters come from the text objects, so the cache is reset before the list
		// changes.
		CharacterExtractor.Reset();
		m_textObjectMutableCollection.Add(textObject);
		m_contentItems.Add(textObject);
		RaiseDirtyFlag();
	}

	void IGraphicsObjectAccumulator.ReplaceTextObject(TextObject oldTextObject, TextObject newTextObject)
	{
		if (oldTextObject == null)
		{
			throw new global::System.ArgumentNullException("oldTextObject");
		}
		if (newTextObject == null)
		{
			throw new global::System.ArgumentNullException("newTextObject");
		}
		EnsureIsInitialized();
		CharacterExtractor.Reset();
		// The old object must exist in both the text list and the content list. A miss in either
		// throws, and the text list is only updated after both checks pass.
		int index = m_textObjectMutableCollection.IndexOf(oldTextObject);
		if (index < 0)
		{
			throw new global::System.InvalidOperationException("The text object to replace was not found on the page.");
		}
		if (!ReplaceContentItem(oldTextObject, newTextObject))
		{
			throw new global::System.InvalidOperationException("The text object to replace was not found in the page content.");
		}
		m_textObjectMutableCollection[index] = newTextObject;
		RaiseDirtyFlag();
	}

	bool IGraphicsObjectAccumulator.RemoveTextObject(TextObject textObject)
	{
		if (textObject == null)
		{
			throw new global::System.ArgumentNullException("textObject");
		}
		EnsureIsInitialized();
		// Unlike ReplaceTextObject, a missing object is not an error; it returns false and leaves
		// the page clean.
		bool removed = m_textObjectMutableCollection.Remove(textObject);
		if (removed)
		{
			CharacterExtractor.Reset();
			RemoveContentItem(textObject);
			RaiseDirtyFlag();
		}
		return removed;
	}

	bool IGraphicsObjectAccumulator.ContainsTextObject(TextObject textObject)
	{
		if (textObject == null)
		{
			throw new global::System.ArgumentNullException("textObject");
		}
		EnsureIsInitialized();
		// Only the page's own text objects count, not ones drawn inside XObjects.
		return m_textObjectMutableCollection.Contains(textObject);
	}

	void IFontCreator.AddFont(Font font)
	{
		// Registers the font for this page and discards the returned name.
		GetFontPdfMappingName(font);
	}

	XObject IXObjectCreator.CreateImage(ImageSource image)
	{
		// The image is imported into the document under this page's reference.
		return ImageImporter.Import(image, Document, ObjectReference);
	}
}
