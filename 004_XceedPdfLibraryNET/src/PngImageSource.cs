/*
 * Presents a decoded PNG descriptor as a Bitmap, taking width and height from its header,
 * reporting the format "png", and dispatching visitors to VisitPngImageSource.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	internal sealed class PngImageSource : Bitmap
	{
		internal PngImageSource(PngImageDescriptor descriptor)
		{
			if (descriptor == null)
				throw new ArgumentNullException(nameof(descriptor));

			Descriptor = descriptor;
		}

		public override string Format => "png";
		public override int Height => Descriptor.Header.Height;
		public override int Width => Descriptor.Header.Width;

		internal PngImageDescriptor Descriptor { get; }

		/// <summary>
		/// Double dispatch: the visitor receives this instance through its PNG-specific method.
		/// </summary>
		internal override void Accept(IImageSourceVisitor visitor)
		{
			if (visitor == null)
				throw new ArgumentNullException(nameof(visitor));

			visitor.VisitPngImageSource(this);
		}
	}
}
