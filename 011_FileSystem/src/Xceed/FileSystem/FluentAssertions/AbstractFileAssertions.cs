/*
 * Fixes the generic file assertions to AbstractFile and to itself, so chained calls keep the file
 * members.
 */
using FluentAssertions.Execution;

namespace Xceed.FileSystem.FluentAssertions
{
  public class AbstractFileAssertions : AbstractFileAssertions<AbstractFile, AbstractFileAssertions>
  {
    public AbstractFileAssertions( AbstractFile subject, AssertionChain assertionChain )
    : base( subject, assertionChain )
    {
    }
  }
}
