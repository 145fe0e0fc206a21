/*
 * A PDF boolean with exactly two shared instances, True and False, made once through the private
 * constructor. Equality still compares the values, and writing emits the lowercase keyword.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal sealed class BooleanToken : IDataToken<bool>, IEquatable<BooleanToken>
    {
        /// <summary>
        /// The constructor is private, so these two fields are the only instances, and the
        /// reference check in Equals settles most comparisons.
        /// </summary>
        internal static readonly BooleanToken True  = new BooleanToken(true);
        internal static readonly BooleanToken False = new BooleanToken(false);

        private BooleanToken(bool data)
        {
            this.Data = data;
        }

        public bool Data { get; }

        #region Equality members

        public static bool operator == (BooleanToken token1, BooleanToken token2)
        {
            return BooleanToken.Equals(token1, token2);
        }

        public static bool operator != (BooleanToken token1, BooleanToken token2)
        {
            return !BooleanToken.Equals(token1, token2);
        }

        /// <summary>
        /// The same reference, including both null, is equal. A single null is not equal. Otherwise
        /// Data decides.
        /// </summary>
        public static bool Equals(BooleanToken token1, BooleanToken token2)
        {
            if (object.ReferenceEquals(token1, token2))
                return true;

            if (object.ReferenceEquals(token1, null) ||
                object.ReferenceEquals(token2, null))
                return false;

            return (token1.Data == token2.Data);
        }

        public bool Equals(BooleanToken other)
        {
            return BooleanToken.Equals(this, other);
        }

        public override bool Equals(object obj)
        {
            var token = obj as BooleanToken;

            return ((token != null) && BooleanToken.Equals(this, token));
        }

        public override int GetHashCode()
        {
            return this.Data.GetHashCode();
        }

        #endregion Equality members

        public override string ToString()
        {
            return this.Data.ToString();
        }

        public void Write(Stream stream)
        {
            // bool.ToString gives "True" or "False", which is lowered to the PDF keywords "true"
            // and "false".
            WriterHelper.WriteText(stream, this.Data.ToString().ToLowerInvariant());
        }
    }
}
