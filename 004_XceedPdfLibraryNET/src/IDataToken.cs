/*
 * A token carrying a typed value; T is covariant, so an IDataToken<string> can be used as an
 * IDataToken<object>.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IDataToken<out T> : IToken
  {
    T Data { get; }
  }
}
