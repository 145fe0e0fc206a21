/*
 * Pairs a bookmark with the start and end page numbers it covers.
 */
using System;

namespace Xceed.PdfLibrary.NET
{	
	internal class BookmarkPageRange
	{
		#region Properties

		internal Bookmark Bookmark
		{
			get;
			set;
		}

		internal Int32 StartPage
		{
			get;
			set;
		}

		internal Int32 EndPage
		{
			get;
			set;
		}

		#endregion Properties	
	} 
}
