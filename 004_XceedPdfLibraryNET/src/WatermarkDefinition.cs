/*
 * Holds a watermark as ordered lists of text and image items that share one opacity, rotation and
 * placement, and turns them into a form drawing object when the document is saved. TryCreate
 * rebuilds a definition from an existing form object. It reads opacity and rotation from the
 * outermost saved graphics-state level, then collects texts and images from the operators beneath
 * it. CalculateTransformedBounds sizes the content from fixed layout values when they are set, and
 * otherwise from a per-document cache that the dirty setters clear. WriteXObject writes a new form
 * object only when content changed, none exists yet, or a full rewrite has not yet written it
 * during the current save. RemoveContent freezes the current matrix and bounds before it cuts
 * texts into fragments or clips images, so the items that remain keep their place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Equality covers the item sequences in order, opacity, rotation, placement and the frozen
    /// matrix and bounds. The hash code is built from the same mutable state, so it changes
    /// whenever any of these is edited.
    /// </summary>
    public sealed class WatermarkDefinition : IEquatable<WatermarkDefinition>
    {
        /// <summary>
        /// New definitions start at this opacity, while TryCreate starts at 1 so that a loaded form
        /// without a fill alpha reads as fully opaque.
        /// </summary>
        internal const double DefaultOpacity = 0.2;
        /// <summary>
        /// Item order matters both for equality and for drawing; CreateWriteContent still emits all
        /// images before any text.
        /// </summary>
        private readonly List<WatermarkText> m_texts = new List<WatermarkText>();
        private readonly List<WatermarkImage> m_images = new List<WatermarkImage>();
        /// <summary>
        /// Stored already normalized by MathUtils.NormalizeRotationAngle, whether set publicly or
        /// from loading.
        /// </summary>
        private double m_rotationAngle;
        private WatermarkPlacement m_placement = WatermarkPlacement.Center;
        private double m_opacity = DefaultOpacity;
        /// <summary>
        /// Content changed since the last ClearDirtyFlag; reported by IsDirty and set together with
        /// a cleared bounds cache.
        /// </summary>
        private bool m_isDirty;
        /// <summary>
        /// Starts true so that the first WriteXObject on a new definition always writes; cleared
        /// after a write or when a loaded form object is attached.
        /// </summary>
        private bool m_xObjectIsDirty = true;
        /// <summary>
        /// Lets a full-rewrite save write this form object once even when nothing changed;
        /// ClearDirtyFlag resets it for the next save.
        /// </summary>
        private bool m_xObjectWrittenInCurrentSave;
        /// <summary>
        /// The cached bounds are reused only for the same document instance, since text widths and
        /// default styles come from that document.
        /// </summary>
        private PdfDocument m_transformedBoundsCacheDocument;
        private PdfRectangle? m_transformedBoundsCache;
        /// <summary>
        /// When set, this matrix replaces the rotation matrix from GetContentMatrix; TryCreate,
        /// PreserveLayout and Clone set it, and the RotationAngle setter drops it.
        /// </summary>
        private Matrix m_fixedContentMatrix;
        /// <summary>
        /// When set, CalculateTransformedBounds returns this rectangle as is, ignoring items,
        /// rotation and the cache.
        /// </summary>
        private PdfRectangle? m_fixedContentBounds;

        /// <summary>
        /// Starts with one text item at default opacity and center placement, marked dirty through
        /// AddText.
        /// </summary>
        public WatermarkDefinition(string text, TextStyle textStyle = null)
        {
            AddText(text, textStyle);
        }

        /// <summary>
        /// Starts with one image item, marked dirty through AddImage.
        /// </summary>
        public WatermarkDefinition(ImageSource imageSource)
        {
            AddImage(imageSource);
        }

        /// <summary>
        /// Starts empty; CreateWriteContent throws until at least one text or image is added.
        /// </summary>
        public WatermarkDefinition()
        {
        }

        public ReadOnlyCollection<WatermarkImage> Images
        {
            // AsReadOnly wraps the live list, so a collection already returned shows items added
            // or removed later.
            get { return m_images.AsReadOnly(); }
        }

        public ReadOnlyCollection<WatermarkText> Texts
        {
            get { return m_texts.AsReadOnly(); }
        }

        public double Opacity
        {
            get { return m_opacity; }
            set
            {
                // Validation runs before the equality check, so an out-of-range value throws even
                // when no change would follow.
                GraphicsState.ValidateAlpha(value);
                if (m_opacity == value)
                {
                    return;
                }
                // Setting the current value returns early and leaves both dirty flags untouched.
                SetOpacity(value);
                SetIsDirty(true);
            }
        }

        public WatermarkPlacement Placement
        {
            get { return m_placement; }
            // A placement change marks only content dirty and clears the bounds cache; it leaves
            // the form-object flag alone, because placement takes no part in the written
            // operators.
            set
            {
                if (m_placement == value)
                {
                    return;
                }

                m_placement = value;
                SetContentDirty(true);
            }
        }

        public double RotationAngle
        {
            get { return m_rotationAngle; }
            set
            {
                // Normalizing first means any angle that normalizes to the stored value counts as
                // no change.
                value = MathUtils.NormalizeRotationAngle(value);
                if (m_rotationAngle == value)
                {
                    return;
                }

                m_rotationAngle = value;
                // Dropping the frozen matrix and bounds makes a loaded or trimmed watermark fall
                // back to rotating around the center of its own items.
                m_fixedContentMatrix = null;
                m_fixedContentBounds = null;
                // Also clears the bounds cache through SetContentDirty.
                SetIsDirty(true);
            }
        }

        /// <summary>
        /// Null until a form object is loaded or written; while it is null, WriteXObject always
        /// writes.
        /// </summary>
        internal XObject XObject { get; private set; }
        /// <summary>
        /// True when the loaded form had a fill alpha at its outer level; TryCreate then divides
        /// child opacities by it so writing back does not apply it twice.
        /// </summary>
        internal bool HasLoadedSourceOpacity { get; private set; }
        internal bool HasLoadedSourceRotationAngle { get; private set; }

        internal bool IsEmpty
        {
            get
            {
                // A definition left in this state cannot be written, because CreateWriteContent
                // throws.
                return m_texts.Count == 0 && m_images.Count == 0;
            }
        }

        public WatermarkText AddText(string text, TextStyle textStyle = null)
        {
            // The item is added first and both dirty flags are set afterwards, which also clears
            // the bounds cache.
            var result = AddTextCore(text, textStyle);
            SetIsDirty(true);
            return result;
        }

        public WatermarkImage AddImage(ImageSource imageSource)
        {
            var result = AddImageCore(imageSource);
            SetIsDirty(true);
            return result;
        }

        public Size GetContentSize(PdfDocument pdfDocument)
        {
            // With no items the bounds are PdfRectangle.Empty, and the size is taken from that
            // rectangle.
            var bounds = CalculateTransformedBounds(pdfDocument);
            return new Size(bounds.Width, bounds.Height);
        }

        #region Equals() / Hash code

        public static bool operator ==(WatermarkDefinition watermarkDefinition1, WatermarkDefinition watermarkDefinition2)
        {
            // Routed through the static Equals, which settles null operands by reference before
            // comparing any content.
            return Equals(watermarkDefinition1, watermarkDefinition2);
        }

        public static bool operator !=(WatermarkDefinition watermarkDefinition1, WatermarkDefinition watermarkDefinition2)
        {
            return !(watermarkDefinition1 == watermarkDefinition2);
        }

        public static bool Equals(WatermarkDefinition watermarkDefinition1, WatermarkDefinition watermarkDefinition2)
        {
            // Two nulls are the same reference and compare equal; a single null compares unequal.
            if (ReferenceEquals(watermarkDefinition1, watermarkDefinition2))
            {
                return true;
            }

            if (ReferenceEquals(watermarkDefinition1, null) || ReferenceEquals(watermarkDefinition2, null))
            {
                return false;
            }

            return watermarkDefinition1.Equals(watermarkDefinition2);
        }

        public override bool Equals(object obj)
        {
            // A non-watermark object becomes null through the cast and then compares unequal.
            return Equals(obj as WatermarkDefinition);
        }

        public bool Equals(WatermarkDefinition other)
        {
            // The null test goes through operator ==, which settles it by reference, so it never
            // calls back into this method.
            if (other == null)
            {
                return false;
            }

            // SequenceEqual compares items by position, so the same items in a different order are
            // unequal; two definitions without frozen bounds match on that field because both
            // nullables are empty.
            return Texts.SequenceEqual(other.Texts) &&
                   Images.SequenceEqual(other.Images) &&
                   Opacity == other.Opacity &&
                   RotationAngle == other.RotationAngle &&
                   Placement == other.Placement &&
                   Equals(m_fixedContentMatrix, other.m_fixedContentMatrix) &&
                   m_fixedContentBounds.Equals(other.m_fixedContentBounds);
        }

        public override int GetHashCode()
        {
            // Uses the usual 17/31 mixing; items are folded in order, which matches the
            // position-based equality.
            var hashCode = 17;

            foreach (var text in Texts)
            {
                hashCode = (hashCode * 31) + text.GetHashCode();
            }

            foreach (var image in Images)
            {
                hashCode = (hashCode * 31) + image.GetHashCode();
            }

            hashCode = (hashCode * 31) + Opacity.GetHashCode();
            hashCode = (hashCode * 31) + RotationAngle.GetHashCode();
            hashCode = (hashCode * 31) + Placement.GetHashCode();
            hashCode = (hashCode * 31) + (m_fixedContentMatrix?.GetHashCode() ?? 0);
            // A nullable with no value hashes to 0, the same as the null matrix on the line above.
            hashCode = (hashCode * 31) + m_fixedContentBounds.GetHashCode();
            return hashCode;
        }

        #endregion


        /// <summary>
        /// Returns false with a null result when the form yields no text and no image. Otherwise it
        /// returns a clean definition bound to the given form object, whose frozen matrix and
        /// bounds reproduce the original layout.
        /// </summary>
        internal static bool TryCreate(Page page, XObject xObject, IList<PageContentOperator> operators, out WatermarkDefinition watermarkDefinition)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            if (xObject == null)
            {
                throw new ArgumentNullException("xObject");
            }

            if (operators == null)
            {
                throw new ArgumentNullException("operators");
            }

            watermarkDefinition = null;

            var result = new WatermarkDefinition();
            // Fully opaque is the starting point so that a form without a fill alpha does not
            // inherit the 0.2 default.
            result.SetLoadedOpacity(1d);
            // Reads the fill alpha and the concatenated matrix found at the outer graphics-state
            // level of the form.
            var sourceState = GetLoadedSourceState(xObject, operators);
            if (sourceState.HasOpacity)
            {
                result.SetLoadedSourceOpacity(sourceState.Opacity);
            }

            if (sourceState.HasRotationAngle)
            {
                result.SetLoadedSourceRotationAngle(sourceState.RotationAngle);
            }

            // The processor works on the operators with the outer matrix removed, so the texts and
            // images it collects carry only their own positions.
            var glyphCollector = new PageContentOperatorProcessor(page.Document.ResourceRepository, page.PageSpace, xObject.ObjectReference, null, page);
            glyphCollector.ProcessAll(GetChildOperators(operators));

            foreach (var segment in FormXObjectContentExtractor.ReadTextSegments(page, xObject, glyphCollector.TextObjects))
            {
                var text = TextExtractor.GetTextWithSpacings(segment, false);
                // Segments that produce no characters are skipped instead of becoming empty text
                // items.
                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }

                // The first glyph's style stands for the whole segment; when it has none, the
                // default style at the watermark font size is used.
                var textStyle = segment[0].TextSegment.TextStyle ??
                    TextStyle.GetDefault(page.Document).SetFontSize(WatermarkText.DefaultTextStyleFontSize);
                if (result.HasLoadedSourceOpacity)
                {
                    // Divides out the outer opacity: with an outer alpha of 0.5 and a brush at
                    // 0.25, the stored brush opacity becomes 0.5, and writing back yields 0.5 ×
                    // 0.5 = 0.25.
                    textStyle = GetLoadedChildTextStyle(textStyle, result.Opacity);
                }

                var textItem = result.AddTextCore(text, textStyle);
                // The glyph position found on the baseline is converted into the offset that
                // WatermarkText stores as its location.
                var location = FormXObjectGeometry.GetTextOffsetFromBaseline(segment[0].PdfLocation, text, textStyle);
                textItem.SetLoadedLocation(location);
            }

            foreach (var image in glyphCollector.Images)
            {
                // Image opacity follows the same division as text, so with an outer alpha of 0.4
                // an image drawn at 0.2 is stored as 0.5.
                var opacity = result.HasLoadedSourceOpacity ? GetLoadedChildOpacity(image.Opacity, result.Opacity) : image.Opacity;
                var rotationAngle = image.RotationAngle;
                // The private AddImage keeps the loaded opacity and rotation and does not touch
                // the dirty flags.
                var imageItem = result.AddImage(image, opacity, rotationAngle);
                imageItem.SetLoadedBounds(FormXObjectGeometry.GetLoadedImageBounds(image, page.UserSpace, WatermarkImage.GetDisplaySize(image)));
                var userSpaceOrigin = Point.Origin.ToUserSpace(page.UserSpace);
                // The clipping path is shifted by the user-space origin, with Y negated, to bring
                // it from page space into the form's content space.
                imageItem.SetClippingPath(image.ClippingPath.Translate(userSpaceOrigin.X, -userSpaceOrigin.Y));
            }

            if (result.Texts.Count == 0 && result.Images.Count == 0)
            {
                return false;
            }

            // The outer matrix is kept exactly as read, identity when the form had none, so a
            // rewrite draws the children in the same place.
            result.m_fixedContentMatrix = sourceState.ContentMatrix;
            // A form without a readable bounding box leaves bounds unfrozen, and they are then
            // computed from the items.
            if (FormXObjectGeometry.TryGetBBox(xObject, out var bounds))
            {
                result.m_fixedContentBounds = bounds;
            }

            // Attaching the form object clears every dirty flag, so a loaded watermark that is not
            // edited is never rewritten.
            result.SetLoadedXObject(xObject);
            watermarkDefinition = result;
            return true;
        }

        /// <summary>
        /// Moves the source rectangle's bottom-left corner to the origin, scales by the
        /// target-to-source width and height ratios, and moves it to the target's bottom-left
        /// corner. It then rotates around the target center, applying the matrices left to right. A
        /// target 100 wide placed at left 200 has its center X at 250. Only the source size is
        /// checked; a zero or negative source width or height throws.
        /// </summary>
        internal static Matrix CreatePlacementMatrix(PdfRectangle sourceBounds, PdfRectangle targetBounds, double rotationAngle)
        {
            if (sourceBounds.Width <= 0 ||
                sourceBounds.Height <= 0)
            {
                throw new InvalidOperationException("WatermarkDefinition bounds must have a positive size.");
            }

            var scaleX = targetBounds.Width / sourceBounds.Width;
            var scaleY = targetBounds.Height / sourceBounds.Height;

            var centerX = targetBounds.Left + (targetBounds.Width / 2);
            var centerY = targetBounds.Bottom + (targetBounds.Height / 2);

            return Matrix.Translate(-sourceBounds.Left, -sourceBounds.Bottom)
                .Multiply(new Matrix(scaleX, scaleY, 0, 0, 0, 0))
                .Multiply(Matrix.Translate(targetBounds.Left, targetBounds.Bottom))
                .Multiply(Matrix.Translate(-centerX, -centerY))
                .Multiply(Matrix.Rotate(rotationAngle))
                .Multiply(Matrix.Translate(centerX, centerY));
        }

        /// <summary>
        /// Returns the indirect objects written during this call, which is an empty list when the
        /// existing form object is still current.
        /// </summary>
        internal IList<ObjectToken> WriteXObject(Stream stream, Page page, SaveOptions saveOptions)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            if (saveOptions == null)
            {
                throw new ArgumentNullException("saveOptions");
            }

            var existingXObject = XObject;
            var additionalObjects = new List<ObjectToken>();
            // Writes when content changed, when no form object exists yet, or on a full rewrite
            // that has not written this definition yet in the current save.
            if (m_xObjectIsDirty ||
                XObject == null ||
                (saveOptions.FullRewrite() && !m_xObjectWrittenInCurrentSave))
            {
                // Reuses the existing object number so references to the form stay valid; a new
                // number is taken only for the first write.
                var xObjectObjectReference = XObject?.ObjectReference ?? page.Document.GetNewIndirectObjectReference();
                var writeContent = CreateWriteContent(page, xObjectObjectReference);
                // The settings dictionary goes out as its own object, since PieceInfo refers to it
                // indirectly.
                var graphicsSettingsObject = WriterHelper.WriteObjectToken(stream,
                    page.Document.GetNewIndirectObjectReference(),
                    new DictionaryToken(writeContent.Settings),
                    saveOptions.WriteContext);
                additionalObjects.Add(graphicsSettingsObject);

                // Tags the form in its PieceInfo as a watermark and links it to the settings
                // object.
                var acroformCompoundData = new DictionaryToken(new Dictionary<NameToken, IToken>
                {
                    { NameToken.Private, NameToken.Watermark },
                    { NameToken.DocSettings, new IndirectObjectReferenceToken(graphicsSettingsObject.IndirectObjectReference) }
                });
                var pieceInfo = new DictionaryToken(new Dictionary<NameToken, IToken>
                {
                    { NameToken.AdobeCompoundType, acroformCompoundData }
                });
                // An isolated, non-knockout transparency group keeps the watermark's opacity from
                // mixing with content inside its own group.
                var group = new DictionaryToken(new Dictionary<NameToken, IToken>
                {
                    { NameToken.GroupSubtype, NameToken.Transparency },
                    { NameToken.Isolated, BooleanToken.True },
                    { NameToken.Knockout, BooleanToken.False }
                });

                var streamDictionary = new Dictionary<NameToken, IToken>
                {
                    { NameToken.Subtype, NameToken.Form },
                    { NameToken.BBox, writeContent.BBox },
                    { NameToken.Resources, writeContent.Resources },
                    { NameToken.Group, group },
                    { NameToken.PieceInfo, pieceInfo }
                };

                using (var contentStream = new MemoryStream())
                {
                    // Operators are serialized into memory first so the finished bytes can be
                    // written as the stream body.
                    PageContentOperatorWriter.WriteAll(writeContent.Operators, contentStream, 1.7);
                    var xObjectToken = WriterHelper.WriteXObjectToken(stream,
                        xObjectObjectReference,
                        contentStream.ToArray(),
                        streamDictionary,
                        saveOptions.WriteContext);
                    additionalObjects.Add(xObjectToken);
                    // Wraps the written stream as the new current form object for this definition.
                    var newXObject = new XObject(page.Document, xObjectToken.Data as StreamToken, xObjectToken.IndirectObjectReference);
                    if (existingXObject != null)
                    {
                        // Every page of the document that holds this definition drops the previous
                        // form object before it is replaced.
                        foreach (var existingPage in page.Document.Pages)
                        {
                            if (existingPage.ContainsWatermarkDefinition(this))
                            {
                                existingPage.RemoveXObject(existingXObject);
                            }
                        }
                    }

                    XObject = newXObject;
                    m_xObjectIsDirty = false;
                    // Marks the form as written for this save, so a later call in the same full
                    // rewrite skips it until ClearDirtyFlag runs.
                    m_xObjectWrittenInCurrentSave = true;
                }
            }

            return additionalObjects;
        }

        internal bool IsDirty()
        {
            return m_isDirty;
        }

        internal void SetIsDirty(bool isDirty)
        {
            // Sets both flags together; passing false clears them without touching the bounds
            // cache, while passing true also clears the cache.
            m_xObjectIsDirty = isDirty;
            SetContentDirty(isDirty);
        }

        internal void ClearDirtyFlag()
        {
            // Leaves the form-object flag as it is, so an edit that has not been written yet stays
            // pending for the next save.
            m_isDirty = false;
            m_xObjectWrittenInCurrentSave = false;
        }

        internal WatermarkDefinition Clone()
        {
            // Goes through the public setters, so the clone starts dirty and has no form object,
            // and its first save writes a new one.
            var clone = new WatermarkDefinition
            {
                Opacity = Opacity,
                RotationAngle = RotationAngle,
                Placement = Placement
            };

            foreach (var text in m_texts)
            {
                // AddText copies the style, and the location is set afterwards because the item
                // starts at its default location.
                clone.AddText(text.Text, text.TextStyle).Location = text.Location;
            }

            foreach (var image in m_images)
            {
                // Images are copied through CloneInto and added directly to the list, bypassing
                // AddImage.
                var clonedImage = image.CloneInto(clone);
                clone.m_images.Add(clonedImage);
            }

            // Copied last because the RotationAngle setter above clears the frozen values on the
            // clone.
            clone.m_fixedContentMatrix = m_fixedContentMatrix;
            clone.m_fixedContentBounds = m_fixedContentBounds;
            return clone;
        }

        /// <summary>
        /// Frozen bounds win. Otherwise the cached value is used when it belongs to the same
        /// document. Otherwise the item bounds are computed, their four corners are passed through
        /// the content matrix, and the box around them is kept. For items spanning 0..100 by 0..20
        /// and a 90 degree turn around (50, 10), the corners reach X 40..60 and Y -40..60.
        /// </summary>
        internal PdfRectangle CalculateTransformedBounds(PdfDocument pdfDocument)
        {
            if (pdfDocument == null)
            {
                throw new ArgumentNullException("pdfDocument");
            }

            if (m_fixedContentBounds.HasValue)
            {
                return m_fixedContentBounds.Value;
            }

            if (m_transformedBoundsCache.HasValue &&
                ReferenceEquals(m_transformedBoundsCacheDocument, pdfDocument))
            {
                return m_transformedBoundsCache.Value;
            }

            var sourceBounds = CalculateChildTransformedBounds(pdfDocument);
            // Empty content is cached too, so repeated calls on an empty definition do no layout
            // work.
            if (sourceBounds.IsEmpty)
            {
                m_transformedBoundsCacheDocument = pdfDocument;
                m_transformedBoundsCache = PdfRectangle.Empty;
                return PdfRectangle.Empty;
            }

            var contentMatrix = GetContentMatrix(pdfDocument);
            m_transformedBoundsCacheDocument = pdfDocument;
            m_transformedBoundsCache = FormXObjectGeometry.GetTransformedBounds(
                contentMatrix.Multiply(sourceBounds.BottomLeft),
                contentMatrix.Multiply(sourceBounds.BottomRight),
                contentMatrix.Multiply(sourceBounds.TopLeft),
                contentMatrix.Multiply(sourceBounds.TopRight));
            return m_transformedBoundsCache.Value;
        }

        /// <summary>
        /// Also sets HasLoadedSourceOpacity, so TryCreate divides child opacities by this value;
        /// neither dirty flag changes.
        /// </summary>
        internal void SetLoadedSourceOpacity(double opacity)
        {
            SetOpacity(opacity);
            HasLoadedSourceOpacity = true;
        }

        /// <summary>
        /// Used during loading: it neither marks the definition dirty nor drops the frozen layout,
        /// but it does clear the bounds cache.
        /// </summary>
        internal void SetLoadedSourceRotationAngle(double rotationAngle)
        {
            m_rotationAngle = MathUtils.NormalizeRotationAngle(rotationAngle);
            HasLoadedSourceRotationAngle = true;
            m_transformedBoundsCacheDocument = null;
            m_transformedBoundsCache = null;
        }

        /// <summary>
        /// Placement is taken as read, without marking dirty or clearing the bounds cache.
        /// </summary>
        internal void SetLoadedPlacement(WatermarkPlacement placement)
        {
            m_placement = placement;
        }

        /// <summary>
        /// Returns true when any text or image was removed or cut, and then marks the definition
        /// dirty so the form is rewritten. Only the content types selected in the options are
        /// visited. The area and the image bounds are compared in page space.
        /// </summary>
        internal bool RemoveContent(Page page, Rectangle area, Matrix contentToPage, ContentRemovalOptions options)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            if (contentToPage == null)
            {
                throw new ArgumentNullException("contentToPage");
            }

            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            // Freezes the current matrix and bounds first, so removing items neither recenters the
            // rotation nor shrinks the bounding box under what remains.
            PreserveLayout(page.Document);
            // Maps page points back into content space for the fragment locations and the clipping
            // rectangles.
            var pageToContent = contentToPage.Invert();
            bool hasChanges = false;
            if ((options.ContentTypes & PageContentTypes.Text) == PageContentTypes.Text)
            {
                // Walks backwards so that replacing one text with several fragments never shifts
                // indices that are still to be visited.
                for (var i = m_texts.Count - 1; i >= 0; i--)
                {
                    ICollection<WatermarkText> remainingFragments = GetRemainingTextFragments(page,
                        m_texts[i],
                        area,
                        contentToPage,
                        pageToContent,
                        options.PartialElementHandling);
                    // A null result means the text lies outside the area and stays as it is; an
                    // empty list removes the text completely.
                    if (remainingFragments == null)
                    {
                        continue;
                    }

                    m_texts.RemoveAt(i);
                    m_texts.InsertRange(i, remainingFragments);
                    hasChanges = true;
                }
            }

            if ((options.ContentTypes & PageContentTypes.Images) == PageContentTypes.Images)
            {
                for (var i = m_images.Count - 1; i >= 0; i--)
                {
                    var image = m_images[i];
                    // The image matrix maps the unit square onto the image bounds, and
                    // contentToPage carries that square onto the page.
                    var unitSquareToPage = FormXObjectGeometry.CreateImageMatrix(image.Bounds, image.RotationAngle).Multiply(contentToPage);
                    // Images whose page bounds cannot be computed are left alone.
                    if (!FormXObjectGeometry.TryGetBounds(new PdfRectangle(0d, 0d, 1d, 1d), unitSquareToPage, page.PageSpace, out var imageBounds))
                    {
                        continue;
                    }

                    ContentRemovalAction action = Page.GetContentRemovalAction(imageBounds, area, options.PartialElementHandling, true);
                    if (action == ContentRemovalAction.None)
                    {
                        continue;
                    }

                    if (action == ContentRemovalAction.Remove)
                    {
                        m_images.RemoveAt(i);
                    }
                    else
                    {
                        // For a partial hit, only the overlap is clipped away and the rest of the
                        // image stays visible.
                        var removedArea = imageBounds.Intersect(area);
                        image.SetClippingPath(RemoveImageArea(image.ClippingPath, imageBounds, removedArea, page, pageToContent));
                    }

                    hasChanges = true;
                }
            }

            if (hasChanges)
            {
                SetIsDirty(true);
            }

            return hasChanges;
        }

        internal Matrix GetContentMatrix(PdfDocument document)
        {
            // The frozen matrix wins; otherwise the rotation is centered on the item bounds, and
            // it is identity when the angle is close to zero.
            return m_fixedContentMatrix ?? CreateSourceRotationMatrix(CalculateChildTransformedBounds(document), RotationAngle);
        }

        /// <summary>
        /// Follows Resources, then ExtGState, then the named state, then its fill alpha. A missing
        /// entry or a wrong token type at any step returns false with opacity 1, and a found value
        /// is clamped to the valid alpha range.
        /// </summary>
        private static bool TryGetXObjectFillAlpha(XObject xObject, string graphicsStateName, out double opacity)
        {
            if (xObject == null)
            {
                throw new ArgumentNullException("xObject");
            }

            if (string.IsNullOrEmpty(graphicsStateName))
            {
                throw new ArgumentNullException("graphicsStateName");
            }

            opacity = 1d;
            if (!xObject.StreamToken.StreamDictionary.TryGetValue(NameToken.Resources, out var resourcesToken) ||
                !(resourcesToken is DictionaryToken resources) ||
                !resources.Data.TryGetValue(NameToken.ExtGState, out var extGStateToken) ||
                !(extGStateToken is DictionaryToken extGStates) ||
                !extGStates.Data.TryGetValue(new NameToken(graphicsStateName), out var graphicsStateToken) ||
                !(graphicsStateToken is DictionaryToken graphicsState) ||
                !graphicsState.Data.TryGetValue(NameToken.FillAlpha, out var fillAlphaToken) ||
                !(fillAlphaToken is NumberToken fillAlpha))
            {
                return false;
            }

            opacity = ExternalGraphicsState.ClampAlpha(fillAlpha.Data);
            return true;
        }

        /// <summary>
        /// Tracks save and restore depth and reads only operators at depth 1, the level the writer
        /// uses for the whole watermark; nested item states are ignored. When several graphics
        /// states set a fill alpha, the last one wins. Each matrix is multiplied into the running
        /// content matrix, and the last matrix with a non-zero rotation sets the angle.
        /// </summary>
        private static LoadedSourceState GetLoadedSourceState(XObject xObject, IEnumerable<PageContentOperator> operators)
        {
            if (xObject == null)
            {
                throw new ArgumentNullException("xObject");
            }

            if (operators == null)
            {
                throw new ArgumentNullException("operators");
            }

            var result = new LoadedSourceState
            {
                ContentMatrix = Matrix.Identity
            };
            var stateDepth = 0;
            foreach (var operatorToken in operators)
            {
                if (operatorToken is SaveGraphicStateOperator)
                {
                    stateDepth++;
                    continue;
                }

                if (operatorToken is RestoreGraphicStateOperator)
                {
                    stateDepth--;
                    continue;
                }

                if (stateDepth != 1)
                {
                    continue;
                }

                if (operatorToken is GraphicsStateParameterOperator graphicsStateParameter &&
                    TryGetXObjectFillAlpha(xObject, graphicsStateParameter.Name, out var opacity))
                {
                    result.HasOpacity = true;
                    result.Opacity = opacity;
                }
                else if (operatorToken is ConcatenateMatrixOperator concatenateMatrixOperator)
                {
                    // New matrices are multiplied in front of the accumulated one, so the matrix
                    // seen first ends up applied last.
                    result.ContentMatrix = concatenateMatrixOperator.Matrix.Multiply(result.ContentMatrix);
                    var rotationAngle = MathUtils.GetRotationAngle(concatenateMatrixOperator.Matrix);
                    if (!MathUtils.AreClose(rotationAngle, 0d))
                    {
                        result.HasRotationAngle = true;
                        result.RotationAngle = rotationAngle;
                    }
                }
            }

            return result;
        }

        private static Dictionary<NameToken, IToken> CreateArtifactProperties()
        {
            // Used by the opening marked-content operator to tag the whole watermark as a
            // pagination artifact with a watermark subtype.
            return new Dictionary<NameToken, IToken>
            {
                { NameToken.Subtype, NameToken.Watermark },
                { NameToken.Type, NameToken.Pagination }
            };
        }

        /// <summary>
        /// Rotates around the center of the source bounds, so the content turns in place; for
        /// bounds spanning 0..100 by 0..20 the pivot is (50, 10).
        /// </summary>
        private static Matrix CreateSourceRotationMatrix(PdfRectangle sourceBounds, double rotationAngle)
        {
            if (MathUtils.AreClose(rotationAngle, 0d))
            {
                return Matrix.Identity;
            }

            var centerX = sourceBounds.Left + (sourceBounds.Width / 2d);
            var centerY = sourceBounds.Bottom + (sourceBounds.Height / 2d);
            return Matrix.Translate(-centerX, -centerY)
                .Multiply(Matrix.Rotate(rotationAngle))
                .Multiply(Matrix.Translate(centerX, centerY));
        }

        private static TextStyle GetTextStyleOrDefault(WatermarkText text, PdfDocument pdfDocument)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            // A text without its own style falls back to the document default style at the
            // watermark font size.
            return text.TextStyle ?? TextStyle.GetDefault(pdfDocument).SetFontSize(WatermarkText.DefaultTextStyleFontSize);
        }

        /// <summary>
        /// Unions the box of each text with the box of each image's unit square after its image
        /// matrix. The result is empty when there are no items or their union is empty; otherwise
        /// it is also unioned with a zero-size rectangle at the origin.
        /// </summary>
        private PdfRectangle CalculateChildTransformedBounds(PdfDocument pdfDocument)
        {
            if (pdfDocument == null)
            {
                throw new ArgumentNullException("pdfDocument");
            }

            var result = PdfRectangle.Empty;
            foreach (var text in m_texts)
            {
                var textStyle = GetTextStyleOrDefault(text, pdfDocument);
                var textWidth = FormXObjectGeometry.CalculateTextWidth(text.Text, textStyle);
                var textBounds = FormXObjectGeometry.CalculateTextBounds(text.Location, textWidth, textStyle);
                result = result.Union(textBounds);
            }

            foreach (var image in m_images)
            {
                var imageMatrix = FormXObjectGeometry.CreateImageMatrix(image.Bounds, image.RotationAngle);
                var bottomLeft = imageMatrix.Multiply(new Point(0, 0));
                var bottomRight = imageMatrix.Multiply(new Point(1, 0));
                var topLeft = imageMatrix.Multiply(new Point(0, 1));
                var topRight = imageMatrix.Multiply(new Point(1, 1));
                var transformedBounds = FormXObjectGeometry.GetTransformedBounds(
                    bottomLeft,
                    bottomRight,
                    topLeft,
                    topRight);
                result = result.Union(transformedBounds);
            }

            if ((result.IsEmpty))
            {
                return PdfRectangle.Empty;
            }

            return result.Union(new PdfRectangle(Point.Origin, Size.Empty));
        }

        private void SetOpacity(double opacity)
        {
            GraphicsState.ValidateAlpha(opacity);
            // Every opacity path, including the loading setters, validates here, so an
            // out-of-range value throws.
            m_opacity = opacity;
        }

        internal void SetLoadedOpacity(double opacity)
        {
            // Sets opacity without marking dirty or setting HasLoadedSourceOpacity.
            SetOpacity(opacity);
        }

        internal void SetLoadedRotationAngle(double rotationAngle)
        {
            // Sets rotation without marking dirty; the cache is cleared because bounds depend on
            // the angle.
            m_rotationAngle = MathUtils.NormalizeRotationAngle(rotationAngle);
            m_transformedBoundsCacheDocument = null;
            m_transformedBoundsCache = null;
        }

        private void SetContentDirty(bool isDirty)
        {
            // Passing false clears only the flag and keeps any cached bounds.
            m_isDirty = isDirty;
            if (isDirty)
            {
                m_transformedBoundsCacheDocument = null;
                m_transformedBoundsCache = null;
            }
        }

        private void SetLoadedXObject(XObject xObject)
        {
            // A null form object throws before any flag changes.
            XObject = xObject ?? throw new ArgumentNullException("xObject");
            m_isDirty = false;
            m_xObjectIsDirty = false;
            m_xObjectWrittenInCurrentSave = false;
        }

        // Use AddTextCore to avoid calling SetIsDirty() if not yet initialized
        private WatermarkText AddTextCore(string text, TextStyle textStyle)
        {
            // The item is created with this definition as its owner before it is added to the
            // list.
            var textItem = new WatermarkText(this, text, textStyle);
            m_texts.Add(textItem);
            return textItem;
        }

        // Use AddImageCore to avoid calling SetIsDirty() if not yet initialized
        private WatermarkImage AddImageCore(ImageSource image)
        {
            var imageItem = new WatermarkImage(this, image);
            m_images.Add(imageItem);
            return imageItem;
        }

        private WatermarkImage AddImage(Image image, double opacity, double rotationAngle)
        {
            // Used only while loading: it keeps the loaded opacity and rotation and leaves both
            // dirty flags as they are.
            var imageItem = new WatermarkImage(this, image, opacity, rotationAngle);
            m_images.Add(imageItem);
            return imageItem;
        }

        /// <summary>
        /// Builds the form operators: a watermark artifact marked-content block around one outer
        /// saved state, which holds the shared opacity and content matrix. Inside it, each image
        /// and then each text gets its own saved state. Fonts, images and graphics states are
        /// collected as resources, each group only when it is non-empty, and the bounding box comes
        /// from CalculateTransformedBounds. Throws when there are no items.
        /// </summary>
        private FormXObjectWriteContent CreateWriteContent(Page page, IndirectObjectReference objectReference)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            if (objectReference == null)
            {
                throw new ArgumentNullException("objectReference");
            }

            if (m_texts.Count == 0 && m_images.Count == 0)
            {
                throw new InvalidOperationException("Watermark must contain at least one text or image.");
            }

            var fonts = new Dictionary<NameToken, IToken>();
            var operators = new List<PageContentOperator>();
            var xObjects = new Dictionary<NameToken, IToken>();
            var graphicsStates = new Dictionary<NameToken, IToken>();
            var extGStates = new Dictionary<NameToken, IToken>();
            var nextGraphicsStateIndex = 0;
            operators.Add(new BeginPropertiesMarkedContentOperator("Artifact", CreateArtifactProperties()));
            operators.Add(SaveGraphicStateOperator.Instance);
            // The shared opacity is applied to both fill and stroke at the outer level.
            FormXObjectContentWriter.AppendOpacityOperator(operators, extGStates, ref nextGraphicsStateIndex, Opacity, Opacity);
            var contentMatrix = GetContentMatrix(page.Document);
            // An identity matrix is left out, since it would not change any coordinate.
            if (!Matrix.IsIdentity(contentMatrix))
            {
                operators.Add(new ConcatenateMatrixOperator(contentMatrix));
            }

            foreach (var image in m_images)
            {
                var imageObject = image.GetImageXObject(page.Document, objectReference);
                // When the lookup returns false, the image is registered under the key it
                // produced, so later lookups reuse that name.
                if (!page.Document.ResourceRepository.GetXObjectPdfMappingName(objectReference, imageObject, out var imageKey))
                {
                    page.Document.ResourceRepository.AddXObjectResource(imageKey, objectReference, imageObject, page.Document);
                }

                xObjects[new NameToken(imageKey)] = new IndirectObjectReferenceToken(imageObject.ObjectReference);
                operators.Add(SaveGraphicStateOperator.Instance);
                if (image.Opacity != 1d)
                {
                    // A graphics state fill alpha replaces the current one instead of multiplying
                    // it, so the product is written: an outer 0.5 and an image at 0.4 give 0.2.
                    FormXObjectContentWriter.AppendOpacityOperator(operators, extGStates, ref nextGraphicsStateIndex, Opacity * image.Opacity, null);
                }

                var rotationAngle = image.RotationAngle;
                var imageMatrix = FormXObjectGeometry.CreateImageMatrix(image.Bounds, rotationAngle);
                // Clipping shapes are emitted in the form's local space before the image matrix,
                // so they are not scaled with the image.
                foreach (var shape in image.ClippingPath.Shapes)
                {
                    operators.AddRange(PageContentOperatorGenerator.Deconstruct(shape, FormXObjectGeometry.LocalSpace));
                }
                // Images draw into the unit square, and this matrix stretches and rotates that
                // square onto the image bounds.
                operators.Add(new ConcatenateMatrixOperator(imageMatrix));
                operators.Add(new DrawObjectOperator(imageKey));
                operators.Add(RestoreGraphicStateOperator.Instance);
            }

            foreach (var text in m_texts)
            {
                var textStyle = GetTextStyleOrDefault(text, page.Document);
                var textWidth = FormXObjectGeometry.CalculateTextWidth(text.Text, textStyle);
                if (!page.Document.ResourceRepository.GetFontPdfMappingName(objectReference, textStyle.Font, out var fontKey))
                {
                    page.Document.ResourceRepository.AddFontResource(fontKey, objectReference, textStyle.Font, page.Document);
                }

                var font = page.Document.ResourceRepository.GetFont(fontKey, objectReference);
                // A font with no object reference gets one and is marked dirty, so it is written
                // and the resource entry below can point at it.
                if (font.ObjectReference == null)
                {
                    font.ObjectReference = page.Document.GetNewIndirectObjectReference();
                    font.IsDirty = true;
                }

                fonts[new NameToken(fontKey)] = new IndirectObjectReferenceToken(font.ObjectReference);
                var textMatrix = FormXObjectGeometry.CreateTextMatrix(text.Location, textWidth, textStyle);
                var textString = TextStringObject.Create(font, text.Text);
                operators.Add(SaveGraphicStateOperator.Instance);
                double? fillOpacity = null;
                double? strokeOpacity = null;
                // Only a brush or pen opacity that differs from 1 gets its own state, multiplied
                // by the shared opacity, for example 0.2 × 0.5 = 0.1; otherwise the outer value
                // applies.
                if (textStyle.Brush != null && !MathUtils.AreClose(textStyle.Brush.Opacity, 1d))
                {
                    fillOpacity = Opacity * textStyle.Brush.Opacity;
                }

                if (textStyle.Pen != null && !MathUtils.AreClose(textStyle.Pen.Opacity, 1d))
                {
                    strokeOpacity = Opacity * textStyle.Pen.Opacity;
                }

                FormXObjectContentWriter.AppendOpacityOperator(operators, extGStates, ref nextGraphicsStateIndex, fillOpacity, strokeOpacity);
                operators.Add(BeginTextOperator.Instance);
                FormXObjectContentWriter.AppendTextStyleOperators(operators, fontKey, textStyle);
                operators.Add(new TextMatrixOperator(textMatrix));
                operators.Add(ShowTextOperator.Create(textString.CharacterCodes));
                operators.Add(EndTextOperator.Instance);
                operators.Add(RestoreGraphicStateOperator.Instance);
            }

            // Closes the outer saved state and the artifact block in reverse order of opening.
            operators.Add(RestoreGraphicStateOperator.Instance);
            operators.Add(EndMarkedContentOperator.Instance);

            if (fonts.Count > 0)
            {
                graphicsStates[NameToken.Font] = new DictionaryToken(fonts);
            }

            if (xObjects.Count > 0)
            {
                graphicsStates[NameToken.XObject] = new DictionaryToken(xObjects);
            }

            if (extGStates.Count > 0)
            {
                graphicsStates[NameToken.ExtGState] = new DictionaryToken(extGStates);
            }

            // The box uses the transformed bounds, so rotated content fits; a loaded or trimmed
            // watermark uses its frozen bounds.
            var bounds = CalculateTransformedBounds(page.Document);
            var xObjectBBox = new ArrayToken(new List<IToken>
            {
                new NumberToken(bounds.Left),
                new NumberToken(bounds.Bottom),
                new NumberToken(bounds.Right),
                new NumberToken(bounds.Top)
            });
            // The settings object stores the watermark subtype and the same bounding box as the
            // form.
            var graphicsSettings = new Dictionary<NameToken, IToken>
            {
                { NameToken.Subtype, NameToken.Watermark },
                { NameToken.BBox, xObjectBBox }
            };

            return new FormXObjectWriteContent(xObjectBBox, new DictionaryToken(graphicsStates), graphicsSettings, operators);
        }

        /// <summary>
        /// Recovers a child opacity by dividing out the watermark opacity, clamped to 0..1: 0.1 /
        /// 0.2 gives 0.5, while 0.3 / 0.2 gives 1.5, clamped to 1. A watermark opacity close to
        /// zero returns 1 instead of dividing.
        /// </summary>
        private static double GetLoadedChildOpacity(double opacity, double watermarkDefinitionOpacity)
        {
            if (MathUtils.AreClose(watermarkDefinitionOpacity, 0d))
            {
                return 1d;
            }

            var result = opacity / watermarkDefinitionOpacity;
            if (result < 0d)
            {
                return 0d;
            }

            return result > 1d ? 1d : result;
        }

        /// <summary>
        /// Removes the watermark rotation from a child angle, then normalizes: 50 minus 30 gives
        /// 20.
        /// </summary>
        private static double GetLoadedChildRotationAngle(double rotationAngle, double watermarkRotationAngle)
        {
            return MathUtils.NormalizeRotationAngle(rotationAngle - watermarkRotationAngle);
        }

        /// <summary>
        /// Divides out the watermark opacity from the brush and the pen separately; a missing brush
        /// or pen is left missing.
        /// </summary>
        private static TextStyle GetLoadedChildTextStyle(TextStyle textStyle, double watermarkDefinitionOpacity)
        {
            if (textStyle == null)
            {
                throw new ArgumentNullException("textStyle");
            }

            if (textStyle.Brush != null)
            {
                var opacity = GetLoadedChildOpacity(textStyle.Brush.Opacity, watermarkDefinitionOpacity);
                textStyle = textStyle.SetBrush(textStyle.Brush.SetOpacity(opacity));
            }

            if (textStyle.Pen != null)
            {
                var opacity = GetLoadedChildOpacity(textStyle.Pen.Opacity, watermarkDefinitionOpacity);
                textStyle = textStyle.SetPen(textStyle.Pen.SetOpacity(opacity));
            }

            return textStyle;
        }

        /// <summary>
        /// Lays the text out as page-space characters and asks which runs survive the area. A null
        /// result means no change; otherwise each surviving run becomes one fragment.
        /// </summary>
        private List<WatermarkText> GetRemainingTextFragments(Page page,
            WatermarkText text,
            Rectangle area,
            Matrix contentToPage,
            Matrix pageToContent,
            PartialElementHandling partialElementHandling)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            var textStyle = GetTextStyleOrDefault(text, page.Document);
            var textWidth = FormXObjectGeometry.CalculateTextWidth(text.Text, textStyle);
            var sourceMatrix = FormXObjectGeometry.CreateTextMatrix(text.Location, textWidth, textStyle);
            var characters = FormXObjectContentExtractor.GetCharacters(text.Text, textStyle, sourceMatrix, contentToPage, page.PageSpace);
            var remainingRuns = FormXObjectContentExtractor.GetRemainingCharacterRuns(characters, area, partialElementHandling);

            if (remainingRuns == null)
            {
                return null;
            }

            var fragments = new List<WatermarkText>(remainingRuns.Count);
            foreach (var remainingRun in remainingRuns)
            {
                AddTextFragment(fragments, remainingRun, pageToContent);
            }

            return fragments;
        }

        /// <summary>
        /// Turns one surviving run into a text item in content space. It throws
        /// NotSupportedException when a glyph has no character value, or when re-encoding the run's
        /// text does not reproduce its original character codes. A run from index 3 up to 7 is
        /// checked against codes 3 through 6. The whole fragment takes its style from the first
        /// glyph.
        /// </summary>
        private void AddTextFragment(List<WatermarkText> fragments, List<PageCharacter> run, Matrix pageToContent)
        {
            if (fragments == null)
            {
                throw new ArgumentNullException("fragments");
            }

            if (run == null)
            {
                throw new ArgumentNullException("run");
            }

            if (pageToContent == null)
            {
                throw new ArgumentNullException("pageToContent");
            }

            if (run.Any(c => string.IsNullOrEmpty(c.Value)))
            {
                throw new NotSupportedException("The surviving glyphs cannot be represented as watermark text.");
            }

            var textValue = string.Concat(run.Select(c => c.Value));
            var textStyle = run[0].TextStyle;
            var canRoundTripValue = TextStringObject.Create(textStyle.Font, textValue);
            var sourceCharacterCodes = run[0].TextString.CharacterCodes.Data;
            var startIndex = run[0].TextStringStartIndex;
            var endIndex = run[run.Count - 1].TextStringEndIndex;
            var sourceRunCharacterCodes = sourceCharacterCodes.Skip(startIndex).Take(endIndex - startIndex);
            if (!canRoundTripValue.CharacterCodes.Data.SequenceEqual(sourceRunCharacterCodes))
            {
                throw new NotSupportedException("The font cannot preserve this text as watermark fragments.");
            }

            // The first glyph's page position is mapped back into content space and then turned
            // into a stored baseline offset.
            var location = pageToContent.Multiply(run[0].PdfLocation);
            var fragment = new WatermarkText(this, textValue, textStyle)
            {
                Location = FormXObjectGeometry.GetTextOffsetFromBaseline(location, textValue, textStyle)
            };
            fragments.Add(fragment);
        }

        /// <summary>
        /// Splits the image bounds minus the removed part into rectangles, turns each into a closed
        /// four-segment subpath in local content space, and intersects the existing clip with them
        /// under the nonzero rule, so only areas outside the removed part stay visible.
        /// </summary>
        private static ClippingPath RemoveImageArea(ClippingPath clippingPath,
            Rectangle bounds,
            Rectangle intersection,
            Page page,
            Matrix pageToContent)
        {
            if (clippingPath == null)
            {
                throw new ArgumentNullException("clippingPath");
            }

            var removedSubpaths = new List<SubpathObject>(4);
            foreach (var area in Rectangle.GetRemainingAreas(bounds, intersection))
            {
                var topLeft = ToContentPoint(area.TopLeft, page, pageToContent);
                var topRight = ToContentPoint(area.TopRight, page, pageToContent);
                var bottomRight = ToContentPoint(area.BottomRight, page, pageToContent);
                var bottomLeft = ToContentPoint(area.BottomLeft, page, pageToContent);
                var segments = new SegmentObject[]
                {
                    new LineSegmentObject(topLeft, topRight),
                    new LineSegmentObject(topRight, bottomRight),
                    new LineSegmentObject(bottomRight, bottomLeft),
                    new LineSegmentObject(bottomLeft, topLeft)
                };
                removedSubpaths.Add(new SubpathObject(true, Array.AsReadOnly(segments)));
            }

            return clippingPath.Intersect(FillingRule.NonZeroWindingNumber, removedSubpaths.AsReadOnly());
        }

        private static Point ToContentPoint(Point pagePoint, Page page, Matrix pageToContent)
        {
            if (page == null)
            {
                throw new ArgumentNullException("page");
            }

            if (pageToContent == null)
            {
                throw new ArgumentNullException("pageToContent");
            }

            // Converts from page space to user space, applies the inverse content matrix, then
            // converts into the form's local space where clipping paths live.
            return pageToContent.Multiply(pagePoint.ToUserSpace(page.UserSpace)).ToPageSpace(FormXObjectGeometry.LocalSpace);
        }

        /// <summary>
        /// Drops only the matrices at the outer level, which TryCreate keeps separately as the
        /// frozen content matrix, so children are read in their own positions. All other operators
        /// pass through unchanged.
        /// </summary>
        private static IList<PageContentOperator> GetChildOperators(IEnumerable<PageContentOperator> operators)
        {
            if (operators == null)
            {
                throw new ArgumentNullException("operators");
            }

            var result = new List<PageContentOperator>();
            var stateDepth = 0;
            foreach (var operatorToken in operators)
            {
                if (operatorToken is SaveGraphicStateOperator)
                {
                    // Depth changes before the test, so a save operator itself is always kept and
                    // only matrices at depth 1 are dropped.
                    stateDepth++;
                }
                else if (operatorToken is RestoreGraphicStateOperator)
                {
                    stateDepth--;
                }

                if (stateDepth == 1 && operatorToken is ConcatenateMatrixOperator)
                {
                    continue;
                }

                result.Add(operatorToken);
            }

            return result;
        }

        private void PreserveLayout(PdfDocument document)
        {
            // The matrix is frozen first, so the bounds computed next use that same matrix.
            if (m_fixedContentMatrix == null)
            {
                m_fixedContentMatrix = GetContentMatrix(document);
            }

            if (m_fixedContentBounds == null)
            {
                m_fixedContentBounds = CalculateTransformedBounds(document);
            }
        }

        /// <summary>
        /// Results of scanning a loaded form's outer level; the flags stay false when no fill alpha
        /// or rotation was found.
        /// </summary>
        private struct LoadedSourceState
        {
            internal bool HasOpacity;
            internal double Opacity;
            internal bool HasRotationAngle;
            internal double RotationAngle;
            internal Matrix ContentMatrix;
        }
    }
}
