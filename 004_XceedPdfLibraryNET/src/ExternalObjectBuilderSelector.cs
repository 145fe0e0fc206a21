/*
 * Picks the builder for a draw-object operator by resolving the named external object once and
 * testing it in a fixed order: watermark, header or footer, image, then form. The first three
 * tests run only when a page is given, while form content can be built without one. Header and
 * footer objects are placed by where their transformed bounding box sits on the page, and fall
 * back to their own header or footer kind when the box can't be measured.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	internal static class ExternalObjectBuilderSelector
	{
		private enum HeaderFooterPlacement
		{
			Header,
			Footer
		}

		/// <summary>
		/// The order of tests sets precedence, so an object that passes several tests gets the
		/// earliest builder. When no test matches, it returns false with a null builder.
		/// </summary>
		internal static bool TrySelect(
			IResourceProvider resourceProvider,
			IPageSpace pageSpace,
			IndirectObjectReference context,
			IGraphicsState state,
			MarkedContentScope markedContentScope,
			Page page,
			DrawObjectOperator op,
			out ExternalObjectBuilder builder)
		{
			if (resourceProvider == null)
				throw new ArgumentNullException("resourceProvider");

			if (context == null)
				throw new ArgumentNullException("context");

			if (op == null)
				throw new ArgumentNullException("op");

			// The resolved object is shared by every test below.
			var xObject = resourceProvider.GetXObject( op.DrawObjectName, context );

			if( ( page != null ) &&
				WatermarkBuilder.IsWatermarkObject( xObject ) )
			{
				builder = WatermarkBuilder.Create(
					resourceProvider,
					pageSpace,
					state,
					markedContentScope,
					xObject,
					page);

				return true;
			}

			if( ( page != null ) &&
				TrySelectHeaderFooterBuilder(
					resourceProvider,
					pageSpace,
					state,
					markedContentScope,
					xObject,
					page,
					out builder ) )
			{
				return true;
			}

			if( ( page != null ) &&
				ImageBuilder.IsImageObject( xObject ) )
			{
				builder = ImageBuilder.Create(
					resourceProvider,
					pageSpace,
					state,
					markedContentScope,
					xObject,
					page);

				return true;
			}

			if( FormObjectBuilder.IsFormObject( xObject ) )
			{
				builder = FormObjectBuilder.Create(
					resourceProvider,
					pageSpace,
					state,
					markedContentScope,
					xObject,
					page);

				return true;
			}

			builder = null;
			return false;
		}

		private static bool TrySelectHeaderFooterBuilder(
			IResourceProvider resourceProvider,
			IPageSpace pageSpace,
			IGraphicsState state,
			MarkedContentScope markedContentScope,
			XObject xObject,
			Page page,
			out ExternalObjectBuilder builder )
		{
			bool isHeader = HeaderBuilder.IsHeaderObject( xObject );
			bool isFooter = FooterBuilder.IsFooterObject( xObject );

			// An object with neither kind is not claimed here, so the caller goes on to the image
			// and form tests.
			if( !isHeader && !isFooter )
			{
				builder = null;
				return false;
			}

			HeaderFooterPlacement placement;

			// When the geometry can be measured, position overrides the object's own kind, so a
			// footer drawn near the top gets a header builder.
			if( TryGetHeaderFooterPlacement( xObject, state, pageSpace, page, out placement ) )
			{
				if( placement == HeaderFooterPlacement.Footer )
				{
					builder = FooterBuilder.Create(
						resourceProvider,
						pageSpace,
						state,
						markedContentScope,
						xObject,
						page );
				}
				else
				{
					builder = HeaderBuilder.Create(
						resourceProvider,
						pageSpace,
						state,
						markedContentScope,
						xObject,
						page );
				}

				return true;
			}

			// This fallback runs when no bounding box or bounds are available, and the footer kind
			// wins if both kinds are set.
			if( isFooter )
			{
				builder = FooterBuilder.Create(
					resourceProvider,
					pageSpace,
					state,
					markedContentScope,
					xObject,
					page );
			}
			else
			{
				builder = HeaderBuilder.Create(
					resourceProvider,
					pageSpace,
					state,
					markedContentScope,
					xObject,
					page );
			}

			return true;
		}

		private static bool TryGetHeaderFooterPlacement(
			XObject xObject,
			IGraphicsState state,
			IPageSpace pageSpace,
			Page page,
			out HeaderFooterPlacement placement )
		{
			if( state == null )
				throw new ArgumentNullException( "state" );

			if( page == null )
				throw new ArgumentNullException( "page" );

			// Header is assigned first so the out value is set on the failure path.
			placement = HeaderFooterPlacement.Header;

			PdfRectangle bbox;
			Rectangle bounds;

			if( !FormXObjectGeometry.TryGetBBox( xObject, out bbox ) ||
				!FormXObjectGeometry.TryGetBounds(
					bbox,
					state.CurrentTransformationMatrix,
					pageSpace,
					out bounds ) )
			{
				return false;
			}

			// Top is measured from zero and Bottom from the page height. For example, with a
			// height of 792, Top 20 and Bottom 100, topDistance is 20 and bottomDistance is 692,
			// so the result is Header. A tie also gives Header.
			var topDistance = Math.Abs( bounds.Top );
			var bottomDistance = Math.Abs( page.Size.Height - bounds.Bottom );

			placement = bottomDistance < topDistance
				? HeaderFooterPlacement.Footer
				: HeaderFooterPlacement.Header;

			return true;
		}
	}
}
