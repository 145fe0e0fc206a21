/*
 * Holds a comment's text, storing a null argument as an empty string, and writes that stored text
 * unchanged.
 */
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class CommentToken : IDataToken<string>
    {
        internal CommentToken(string data)
        {
            this.Data = data ?? string.Empty;
        }

        public string Data { get; }

        public override string ToString()
        {
            return this.Data;
        }

        public void Write(Stream stream)
        {
            WriterHelper.WriteText(stream, this.Data);
        }
    }
}
