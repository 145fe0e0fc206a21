/*
 * Provides a folder-level assertion layer that adds nothing beyond the shared item checks except
 * its own identifier.
 */
using FluentAssertions;
using FluentAssertions.Execution;

namespace Xceed.FileSystem.FluentAssertions
{
  public class AbstractFolderAssertions<TSubject, TAbstractFolderAssertions>
    : FileSystemItemAssertions<TSubject, TAbstractFolderAssertions>
    where TSubject : AbstractFolder
    where TAbstractFolderAssertions : AbstractFolderAssertions<TSubject, TAbstractFolderAssertions>
  {
    public AbstractFolderAssertions(
    TSubject subject,
    AssertionChain assertionChain
    )
    : base( subject, assertionChain )
    {
    }

    /// <summary>
    /// Names the subject in failure messages when the library cannot take a name from the calling
    /// expression.
    /// </summary>
    protected override string Identifier => "AbstractFolder";
  }
}
