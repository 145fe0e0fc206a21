/*
 * Turns a watermark form object met while reading page content into a Watermark on the page.
 * Create checks the page and builds the builder, then Build reads the object's placement
 * rectangle, rotation and fill opacity from the current graphics state. It reuses the document's
 * cached WatermarkDefinition for the object, or creates and registers one, and hands the new
 * Watermark to the base class. The builder keeps its object only until Build ends, so a second
 * Build call does nothing.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal sealed class WatermarkBuilder : ExternalObjectBuilder
    {
        private XObject m_xObject;

        private WatermarkBuilder(IResourceProvider resourceProvider, IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope, XObject xObject, Page page)
            : base(xObject.Document, resourceProvider, pageSpace, xObject.ObjectReference, state, markedContentScope, page)
        {
            m_xObject = xObject ?? throw new ArgumentNullException(nameof(xObject));
        }

        internal override void Build()
        {
            XObject xObject = m_xObject;
            if (xObject == null)
                return;

            try
            {
                Matrix matrix = State.CurrentTransformationMatrix;
                // No watermark is added when no bounds can be computed for the object under the
                // current matrix.
                if (!FormXObjectGeometry.TryGetBounds(xObject, matrix, PageSpace, out Rectangle placementRect))
                    return;
                double rotationAngle = MathUtils.GetRotationAngle(matrix);
                double loadedOpacity = State.FillAlpha;

                // Definitions are cached per object on the document's watermark collection, so an
                // object drawn several times is parsed once; only a newly created definition is
                // registered.
                if (!Page.Document.Watermarks.TryGetLoadedWatermarkDefinition(xObject, out WatermarkDefinition definition))
                {
                    // The definition is built from the object's own content stream operators; if
                    // that fails, nothing is added and nothing is cached.
                    var extractedContentOperators = Xceed.PdfLibrary.NET.Page.ExtractPageContentOperators(Page.Document, xObject.StreamToken);
                    if (!WatermarkDefinition.TryCreate(Page, xObject, extractedContentOperators, out definition))
                        return;

                    Page.Document.Watermarks.AddLoadedWatermarkDefinition(xObject, definition);
                }

                // Rotation, opacity and matrix belong to this placement, so they are set on the
                // Watermark and not on the shared definition.
                var watermark = new Watermark(definition, placementRect);
                watermark.SetLoadedRotationAngle(rotationAngle);
                watermark.SetLoadedOpacity(loadedOpacity);
                watermark.SetLoadedPlacementMatrix(matrix, Page);
                AddWatermark(watermark);
            }
            finally
            {
                // Clearing in finally runs on early returns and exceptions too, which makes the
                // builder single-use.
                m_xObject = null;
            }
        }

        internal static WatermarkBuilder Create(IResourceProvider resourceProvider, IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope, XObject xObject, Page page)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));

            return new WatermarkBuilder(resourceProvider, pageSpace, state, markedContentScope, xObject, page);
        }

        /// <summary>
        /// A null object throws instead of returning false.
        /// </summary>
        internal static bool IsWatermarkObject(XObject xObject)
        {
            if (xObject == null)
                throw new ArgumentNullException(nameof(xObject));

            return xObject.IsWatermark();
        }
    }
}
