/*
 * Describes a run of zero-based page indexes with an inclusive end, where a missing end means
 * through the last page. The public factories validate their arguments and the private constructor
 * checks again, so every instance has a non-negative start no greater than its end. GetEndIndex
 * resolves an open end against a real page count and rejects ranges that don't fit in it. Equality
 * and hashing compare start and end, and an open end never equals a fixed one.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    public readonly struct PageRange : IEquatable<PageRange>
    {
        /// <summary>
        /// default(PageRange) also has start 0 and no end, so it compares equal to All.
        /// </summary>
        public static PageRange All => new PageRange(0, null);

        /// <summary>
        /// First is the single-page range from index 0 to index 0.
        /// </summary>
        public static PageRange First => new PageRange(0, 0);

        public static PageRange FromIndex(int startIndex)
        {
            if (startIndex < 0)
                throw new ArgumentOutOfRangeException("startIndex must be greater or equal to 0.");

            return new PageRange(startIndex, null);
        }

        public static PageRange BetweenIndexes(int startIndex, int endIndexInclusive)
        {
            if (startIndex < 0)
                throw new ArgumentOutOfRangeException("startIndex must be greater or equal to 0.");

            if (endIndexInclusive < 0)
                throw new ArgumentOutOfRangeException("endIndexInclusive must be greater or equal to 0.");

            if (startIndex > endIndexInclusive)
                throw new ArgumentOutOfRangeException("startIndex must be smaller or equal to endIndexInclusive.");

            return new PageRange(startIndex, endIndexInclusive);
        }

        /// <summary>
        /// Null means the range runs to the last page.
        /// </summary>
        internal int? EndIndex => m_endIndex;

        internal int StartIndex { get; }

        public bool Equals(PageRange other)
        {
            return this.StartIndex == other.StartIndex && this.EndIndex == other.EndIndex;
        }

        public override bool Equals(object obj)
        {
            if (obj is PageRange r)
                return Equals(r);

            return false;
        }

        /// <summary>
        /// Standard 17/31 combination, where unchecked lets the products wrap instead of throwing;
        /// e.g. start 2, end 5 gives (17*31+2)*31+5 = 16404. A null end hashes as 0, so All and
        /// First share a hash but are not equal.
        /// </summary>
        public override int GetHashCode()
        {
            const int Seed = 17;
            const int Multiplier = 31;
            unchecked
            {
                int result = Seed;
                result = (result * Multiplier) + this.StartIndex.GetHashCode();
                result = (result * Multiplier) + this.EndIndex.GetHashCode();
                return result;
            }
        }

        public static bool operator ==(PageRange range1, PageRange range2)
        {
            return range1.Equals(range2);
        }

        public static bool operator !=(PageRange range1, PageRange range2)
        {
            return !range1.Equals(range2);
        }

        /// <summary>
        /// e.g. FromIndex(3) with 10 pages returns 9, while BetweenIndexes(2, 12) with 10 pages
        /// throws, as does any range starting at or past the page count.
        /// </summary>
        internal int GetEndIndex(int pageCount)
        {
            if (pageCount <= 0)
                throw new ArgumentOutOfRangeException("pageCount");

            if (StartIndex >= pageCount)
                throw new ArgumentOutOfRangeException("PageRange's StartIndex must be lower than page count.");

            int resultEndIndex = EndIndex.GetValueOrDefault(pageCount - 1);
            if (resultEndIndex >= pageCount)
                throw new ArgumentOutOfRangeException("PageRange's EndIndex must be lower than page count.");

            return resultEndIndex;
        }

        private PageRange(int startIndex, int? endIndex)
        {
            if (startIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(startIndex));

            if (endIndex.HasValue && endIndex.Value < startIndex)
                throw new ArgumentOutOfRangeException(nameof(endIndex));

            StartIndex = startIndex;
            m_endIndex = endIndex;
        }

        private readonly int? m_endIndex;
    }
}
