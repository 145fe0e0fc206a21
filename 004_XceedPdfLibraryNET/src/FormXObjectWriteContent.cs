/*
 * Holds the bounding box, resources dictionary, extra settings and operator list that make up a
 * form XObject, and the constructor rejects null for any of them.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
	internal sealed class FormXObjectWriteContent
	{
		internal FormXObjectWriteContent(ArrayToken bBox, DictionaryToken resources, Dictionary<NameToken, IToken> settings, IList<PageContentOperator> operators)
		{
			BBox = bBox ?? throw new ArgumentNullException("bBox");
			Resources = resources ?? throw new ArgumentNullException("resources");
			Settings = settings ?? throw new ArgumentNullException("settings");
			Operators = operators ?? throw new ArgumentNullException("operators");
		}

		internal ArrayToken BBox { get; }
		internal DictionaryToken Resources { get; }
		internal Dictionary<NameToken, IToken> Settings { get; }
		internal IList<PageContentOperator> Operators { get; }
	}
}
