/*
 * Provides a fixed-length window onto a range of an existing list, addressed from zero, without
 * copying its items. The struct keeps the source list, a start offset and a length. The indexer
 * adds the offset and reads or writes straight through to the source, and Slice narrows the window
 * further by adding offsets. Only indexing and Count work through the IList interface; every other
 * interface member throws NotSupportedException. AsSubList builds such a window over an array.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{

    internal readonly struct SubList<T> : IList<T>
    {
        internal SubList(IList<T> source, int start, int length)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // start may equal Count, which allows an empty window at the very end; e.g. on 10
            // items, start 10 with length 0 is accepted.
            if (start < 0 || start > source.Count)
                throw new ArgumentOutOfRangeException("start");

            // Together with the start check this keeps every index from Start to Start + Length -
            // 1 inside the source; e.g. a source of 10 with start 3 and length 4 covers items 3 to
            // 6.
            if (length < 0 || start + length > source.Count)
                throw new ArgumentOutOfRangeException("length");

            Source = source;
            Start = start;
            Length = length;
        }

        public int Length { get; }
        private IList<T> Source { get; }
        private int Start { get; }

        public T this[int index]
        {
            get
            {
                if (index < 0 || index >= Length)
                    throw new ArgumentOutOfRangeException("index");

                // Indexes are relative to the window: with Start 3, index 2 reads Source[5].
                return Source[Start + index];
            }

            set
            {
                if (index < 0 || index >= Length)
                    throw new ArgumentOutOfRangeException("index");

                // Writes change the underlying list, so any other window over the same range sees
                // them.
                Source[Start + index] = value;
            }
        }

        public SubList<T> Slice(int start)
        {
            if (start < 0 || start > Length)
                throw new ArgumentOutOfRangeException("start");

            // Takes the rest of the window from start on; start equal to Length gives an empty
            // window.
            return Slice(start, Length - start);
        }

        public SubList<T> Slice(int start, int length)
        {
            if (start < 0 || start > Length)
                throw new ArgumentOutOfRangeException("start");

            if (length < 0 || start + length > Length)
                throw new ArgumentOutOfRangeException("length");

            // Offsets add up against the original source: slicing (1, 2) from a window with Start
            // 3 gives a window with Start 4 over items 4 and 5.
            return new SubList<T>(Source, Start + start, length);
        }

        int ICollection<T>.Count
        {
            get { return Length; }
        }

        bool ICollection<T>.IsReadOnly
        {
            // Reports writable because the indexer setter changes items, even though the size
            // cannot change.
            get { return false; }
        }

        int IList<T>.IndexOf(T item)
        {
            throw new NotSupportedException();
        }

        void IList<T>.Insert(int index, T item)
        {
            throw new NotSupportedException();
        }

        void IList<T>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        void ICollection<T>.Add(T item)
        {
            throw new NotSupportedException();
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<T>.Contains(T item)
        {
            throw new NotSupportedException();
        }

        void ICollection<T>.CopyTo(T[] array, int arrayIndex)
        {
            throw new NotSupportedException();
        }

        bool ICollection<T>.Remove(T item)
        {
            throw new NotSupportedException();
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            throw new NotSupportedException();
        }
    }

    internal static class SubListExtensions
    {
        internal static SubList<T> AsSubList<T>(this T[] source)
        {
            return new SubList<T>(source, 0, source.Length);
        }

        internal static SubList<T> AsSubList<T>(this T[] source, int start)
        {
            // The window runs to the end of the array; e.g. a 10-item array with start 4 gives
            // length 6.
            return new SubList<T>(source, start, source.Length - start);
        }

        internal static SubList<T> AsSubList<T>(this T[] source, int start, int length)
        {
            return new SubList<T>(source, start, length);
        }
    }
}
