/*
 * Keeps a fixed table of named paper formats, each with a format type, a size and a margin set,
 * and finds entries by type, by size, or by size and margins. The table is generated once into a
 * lookup keyed by type. A second lookup keyed by size is built by flattening the first. A key with
 * no entry yields an empty sequence rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
	/// <summary>
	/// Provides information for PDF page formatting.
	/// </summary>
	[Serializable]
	internal readonly struct PageFormat
	{
		#region Index Check

		/// <summary>
		/// Each size is given with the shorter side first, and each Margins value is built from a
		/// single number.
		/// </summary>
		private static IEnumerable<PageFormat> GenerateAllPageFormatTypes()
		{
			// A Series
			yield return new PageFormat("A2", PageFormatType.A2, new Size(1191, 1684), new Margins(42));
			yield return new PageFormat("A3", PageFormatType.A3, new Size(842, 1191), new Margins(36));
			yield return new PageFormat("A4", PageFormatType.A4, new Size(595, 842), new Margins(28));
			yield return new PageFormat("A5", PageFormatType.A5, new Size(420, 595), new Margins(20));
			yield return new PageFormat("A6", PageFormatType.A6, new Size(298, 420), new Margins(18));

			// B Series
			yield return new PageFormat("B5", PageFormatType.B5, new Size(499, 709), new Margins(25));

			// ANSI/US Series
			yield return new PageFormat("Executive", PageFormatType.Executive, new Size(522, 756), new Margins(24));
			yield return new PageFormat("Legal", PageFormatType.Legal, new Size(612, 1008), new Margins(32));
			yield return new PageFormat("Letter", PageFormatType.Letter, new Size(612, 792), new Margins(28));
			yield return new PageFormat("Tabloid", PageFormatType.Tabloid, new Size(792, 1224), new Margins(36));
		}

		/// <summary>
		/// Allows to access by PageFormatType.          
		/// </summary>
		internal static readonly ILookup<PageFormatType, PageFormat> PageFormatByFormatType =
			GenerateAllPageFormatTypes()
				.
				ToLookup(item => item.FormatType);

		/// <summary>
		/// Allows to access by Size.
		/// </summary> 
		private static readonly ILookup<Size, PageFormat> PageFormatBySize =
			PageFormatByFormatType.SelectMany(entry => entry)
				.
				ToLookup(item => item.Size);

		/// <summary>
		/// Finds the set of <see cref="PageFormat"/> matching the specified <see cref="PageFormatType"/>.
		/// </summary>
		/// <param name="formatType">Page format type.</param>
		/// <returns>The set of <see cref="PageFormat"/> matching the specified <see cref="PageFormatType"/>.</returns>
		internal static IEnumerable<PageFormat> FindPageFormats(PageFormatType formatType)
		{
			// Each type appears once in the table, so this yields one format, or none for a type
			// that is not listed.
			return PageFormatByFormatType[formatType];
		}

		/// <summary>
		/// Finds the set of <see cref="PageFormat"/> matching the specified <see cref="Size"/> (mediabox).
		/// </summary>
		/// <param name="size">The size (mediabox).</param>
		/// <returns>The set of <see cref="PageFormat"/> matching the specified <see cref="Size"/> (mediabox).</returns>
		internal static IEnumerable<PageFormat> FindPageFormats(Size size)
		{
			// The size lookup reads the type lookup during static initialization, so the type
			// lookup must stay declared above it. No two entries here have the same dimensions.
			return PageFormatBySize[size];
		}

		/// <summary>
		/// Finds the set of <see cref="PageFormat"/> matching the specified <see cref="Size"/> (mediabox) and <see cref="Margins"/>.
		/// </summary>
		/// <param name="size">The <see cref="Size"/> (mediabox).</param>
		/// <param name="margins">The margins.</param>
		/// <returns>The set of <see cref="PageFormat"/> matching the specified <see cref="Size"/> (mediabox).</returns>
		internal static IEnumerable<PageFormat> FindPageFormats(Size size, Margins margins)
		{
			// Filters the size matches by margin equality, so a Letter-sized page with other
			// margins matches nothing.
			return
				from pageFormat in FindPageFormats(size)
				where
					(pageFormat.Margins == margins)
				select pageFormat;
		}

		#endregion Index Check

		/// <summary>
		/// Name is required and throws on null. The other values are stored as given, with no check
		/// that the size or margins suit the type.
		/// </summary>
		internal PageFormat(string name, PageFormatType formatType, Size size, Margins margins)
		{
			Name = name ?? throw new ArgumentNullException(nameof(name));
			FormatType = formatType;
			Size = size;
			Margins = margins;
		}

		#region Public Properties

		internal string Name { get; }
		internal PageFormatType FormatType { get; }
		internal Size Size { get; }

		/// <summary>
		/// Identifies the individual portions of the margins for the page format.
		/// </summary>
		internal Margins Margins { get; }

		#endregion Public Properties
	}
}
