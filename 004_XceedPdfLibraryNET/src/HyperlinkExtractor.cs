/*
 * Collects the link annotations on a page as Hyperlink objects. ExtractHyperlinksFromPage walks
 * the page's annotations and keeps each one whose subtype is Link, whose bounds can be read in
 * page space and for which TryReadTarget finds either a URL or a destination. It then adds the
 * border and highlight style. TryReadTarget accepts a Dest entry, a URI action or a GoTo action
 * that has a destination. IsInternalLink runs the same key checks without reading the destination.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xceed.PdfLibrary.NET
{
	internal class HyperlinkExtractor
	{

		/// <summary>
		/// Annotations that fail any check are skipped silently, so a page with no usable links
		/// yields an empty read-only list.
		/// </summary>
		internal static ReadOnlyCollection<Hyperlink> ExtractHyperlinksFromPage(Page page)
		{
			if (page == null)
				throw new ArgumentNullException("page");

			var resultBuilder = new List<Hyperlink>();

			foreach (var token in AnnotationReader.EnumerateAnnotations(page))
			{
				Dictionary<NameToken, IToken> dictionary;
				IndirectObjectReference objectReference;
				if (AnnotationReader.TryReadAnnotation(page, token, out dictionary, out objectReference))
				{
					var subtype = AnnotationReader.ReadToken<NameToken>(dictionary, NameToken.Subtype);
					Rectangle area;
					string url;
					PdfDestination destination;
					if (NameToken.Link.Equals(subtype)
						&& AnnotationReader.TryReadBounds(dictionary, page.PageSpace, out area)
						&& TryReadTarget(page, dictionary, out url, out destination))
					{
						var border = Border.GetBorder<HyperlinkBorder>(dictionary);
						// Invert is used when the annotation has no highlighting entry.
						var highlightStyle = HighlightStyle.Invert;
						var highlightStyleToken = AnnotationReader.ReadToken<NameToken>(dictionary, NameToken.Highlighting);
						if (highlightStyleToken != null)
						{
							highlightStyle = PushButtonFormField.GetHighlightStyle(highlightStyleToken.Data);
						}
						var hyperlink = new Hyperlink(url, destination, area, border, highlightStyle, objectReference, page);
						resultBuilder.Add(hyperlink);

						// Only annotations stored inline as a dictionary are registered with the
						// page; one reached through an indirect reference is not a DictionaryToken
						// here and is not registered.
						var directAnnotationToken = token as DictionaryToken;
						if (directAnnotationToken != null)
						{
							page.RegisterHandledDirectAnnotation(directAnnotationToken.Data);
						}
					}
				}
			}

			return resultBuilder.AsReadOnly();
		}

		/// <summary>
		/// A Dest key alone makes this true, whatever its value, while TryReadTarget also requires
		/// the destination to be readable.
		/// </summary>
		internal static bool IsInternalLink(Page page, IDictionary<NameToken, IToken> dictionary)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			if (dictionary == null)
				throw new ArgumentNullException("dictionary");

			if (dictionary.ContainsKey(NameToken.Dest))
			{
				return true;
			}

			IToken actionDictToken;
			if (!dictionary.TryGetValue(NameToken.Action_Dict, out actionDictToken))
			{
				return false;
			}

			var resolvedDictionaryToken = AnnotationReader.ResolveToken(page, actionDictToken) as DictionaryToken;
			if (resolvedDictionaryToken == null)
			{
				return false;
			}

			var subType = AnnotationReader.ReadToken<NameToken>(resolvedDictionaryToken.Data, NameToken.Action_Subtype);
			return NameToken.GoTo.Equals(subType);
		}

		internal static bool TryReadTarget(Page page, IDictionary<NameToken, IToken> dictionary, out string url, out PdfDestination destination)
		{
			if (page == null)
				throw new ArgumentNullException("page");
			if (dictionary == null)
				throw new ArgumentNullException("dictionary");

			url = null;
			destination = null;

			IToken destToken;
			if (dictionary.TryGetValue(NameToken.Dest, out destToken))
			{
				// A dictionary that has both Dest and an action entry is rejected outright.
				if (dictionary.ContainsKey(NameToken.Action_Dict))
				{
					return false;
				}
				return PdfDestination.TryRead(page.Document, destToken, out destination);
			}

			IToken actionDictToken;
			if (!dictionary.TryGetValue(NameToken.Action_Dict, out actionDictToken))
			{
				return false;
			}

			var resolvedDictionaryToken = AnnotationReader.ResolveToken(page, actionDictToken) as DictionaryToken;
			if (resolvedDictionaryToken == null)
			{
				return false;
			}

			var subType = AnnotationReader.ReadToken<NameToken>(resolvedDictionaryToken.Data, NameToken.Action_Subtype);
			if (NameToken.Link_URI.Equals(subType))
			{
				var uri = AnnotationReader.ReadToken<StringToken>(resolvedDictionaryToken.Data, NameToken.Link_URI);
				// A URI action with a missing or empty string is rejected rather than producing an
				// empty URL.
				if ((uri == null) || string.IsNullOrEmpty(uri.Data))
				{
					return false;
				}
				url = uri.Data;
				return true;
			}
			if (!NameToken.GoTo.Equals(subType))
			{
				return false;
			}
			if (!resolvedDictionaryToken.Data.TryGetValue(NameToken.Action_Dest, out destToken))
			{
				return false;
			}
			return PdfDestination.TryRead(page.Document, destToken, out destination);
		}
	}
}
