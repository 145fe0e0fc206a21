/*
 * Runs a page's content stream from the default graphics state, processing each operator in
 * sequence and then closing the stream with EndContentStream.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
	internal sealed class PageContentOperatorProcessor : PageContentOperatorProcessorBase
	{
		internal PageContentOperatorProcessor( IResourceProvider resourceProvider, IPageSpace pageSpace, IndirectObjectReference context,
			MarkedContentScope markedContentScope, Page page )
			: base( page?.Document, resourceProvider, pageSpace, context, GraphicsState.Default, markedContentScope, page )
		{
		}

		[DebuggerStepThrough]
		internal void ProcessAll( IEnumerable<PageContentOperator> ops )
		{
			if( ops == null )
				throw new ArgumentNullException( "ops" );

			foreach( PageContentOperator pco in ops )
				this.Process( pco );

			// This is skipped if any operator throws, because it runs only after the loop
			// finishes.
			this.EndContentStream();
		}
	}
}
