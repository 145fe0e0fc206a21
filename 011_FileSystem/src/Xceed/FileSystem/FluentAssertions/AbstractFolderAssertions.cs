/*
 * Closes the generic folder assertions over AbstractFolder and itself, giving the folder Should()
 * overload a concrete return type with no added members.
 */
using FluentAssertions;
using FluentAssertions.Collections;
using FluentAssertions.Execution;
using FluentAssertions.Formatting;
using FluentAssertions.Numeric;

namespace Xceed.FileSystem.FluentAssertions
{
  public class AbstractFolderAssertions : AbstractFolderAssertions<AbstractFolder, AbstractFolderAssertions>
  {
    public AbstractFolderAssertions( AbstractFolder subject, AssertionChain assertionChain )
    : base( subject, assertionChain )
    {
    }
  }
}
