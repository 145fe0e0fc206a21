/*
 * Page-level collection of text markup annotations, preloaded with the markups extracted from the
 * page. Every public Add overload goes through AddTextMarkups, which creates one TextMarkup per
 * match and adds it with the base AddCore. The single-match overloads wrap the match in an array
 * and return the first result. InvalidateDocumentCollection invalidates the document-wide text
 * markup collection, and RemoveContent trims or drops markups that overlap an area.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    public class PageTextMarkupCollection : PageMarkupAnnotationCollection<TextMarkup>
    {
        internal PageTextMarkupCollection(Page page)
            : base(page, TextMarkupExtractor.ExtractTextMarkupsFromPage(page)) { }

        #region Public Methods

        public TextMarkup AddHighlight(TextMatch textMatch, Color? color = null)
        {
            if (textMatch == null)
                throw new ArgumentNullException(nameof(textMatch));

            return AddHighlight(new[] { textMatch }, color).FirstOrDefault();
        }

        public IList<TextMarkup> AddHighlight(IEnumerable<TextMatch> textMatches, Color? color = null)
        {
            return AddTextMarkups(textMatches, TextMarkupType.Highlight, color);
        }

        public TextMarkup AddUnderline(TextMatch textMatch, Color? color = null, bool isSquigglyUnderline = false)
        {
            if (textMatch == null)
                throw new ArgumentNullException(nameof(textMatch));

            return AddUnderline(new[] { textMatch }, color, isSquigglyUnderline).FirstOrDefault();
        }

        /// <summary>
        /// isSquigglyUnderline selects the SquigglyUnderline type instead of Underline.
        /// </summary>
        public IList<TextMarkup> AddUnderline(IEnumerable<TextMatch> textMatches, Color? color = null, bool isSquigglyUnderline = false)
        {
            return AddTextMarkups(
                textMatches,
                isSquigglyUnderline ? TextMarkupType.SquigglyUnderline : TextMarkupType.Underline,
                color);
        }

        public TextMarkup AddStrikethrough(TextMatch textMatch, Color? color = null)
        {
            if (textMatch == null)
                throw new ArgumentNullException(nameof(textMatch));

            return AddStrikethrough(new[] { textMatch }, color).FirstOrDefault();
        }

        public IList<TextMarkup> AddStrikethrough(IEnumerable<TextMatch> textMatches, Color? color = null)
        {
            return AddTextMarkups(textMatches, TextMarkupType.Strikethrough, color);
        }

        #endregion

        internal override void InvalidateDocumentCollection()
        {
            this.Page.Document.TextMarkups.Invalidate();
        }

        /// <summary>
        /// The input is materialised and checked for null items before anything is added, so one
        /// null anywhere throws ArgumentException with no markups added. Returns the added markups
        /// in input order; an empty sequence gives an empty list.
        /// </summary>
        internal IList<TextMarkup> AddTextMarkups(
            IEnumerable<TextMatch> textMatches,
            TextMarkupType type,
            Color? color = null)
        {
            if (textMatches == null)
                throw new ArgumentNullException(nameof(textMatches));

            var matches = textMatches.ToList();

            if (matches.Any(textMatch => textMatch == null))
                throw new ArgumentException(
                    $"The collection cannot contain a null {nameof(TextMatch)}.",
                    nameof(textMatches));

            var result = new List<TextMarkup>();

            foreach (var textMatch in matches)
            {
                var addedItem = new TextMarkup(textMatch, type, color);

                AddCore(addedItem);
                
                result.Add(addedItem);
            }

            return result;
        }

        /// <summary>
        /// Returns false at once for an empty or non-positive area. It walks from the last index
        /// down, so removing a markup does not shift the items still to be visited. A markup left
        /// empty is removed, and the result is true if any markup was changed.
        /// </summary>
        internal bool RemoveContent(Rectangle area, PartialElementHandling partialElementHandling)
        {
            if (area.IsEmpty || area.Width <= 0 || area.Height <= 0)
                return false;

            var wasModified = false;

            for (int index = Count - 1; index >= 0; index--)
            {
                var markup = this[index];

                if (!markup.RemoveContent(area, partialElementHandling, out var markupIsEmpty))
                    continue;

                if (markupIsEmpty)
                    Remove(markup);

                wasModified = true;
            }

            return wasModified;
        }
    }
}
