/*
 * Closes the generic item assertions over FileSystemItem and itself, so Should() on any item
 * returns a concrete type usable in chains.
 */
using FluentAssertions;
using FluentAssertions.Execution;
using FluentAssertions.Formatting;
using FluentAssertions.Primitives;

namespace Xceed.FileSystem.FluentAssertions
{
  public class FileSystemItemAssertions : FileSystemItemAssertions<FileSystemItem, FileSystemItemAssertions>
  {
    public FileSystemItemAssertions( FileSystemItem subject, AssertionChain assertionChain )
    : base( subject, assertionChain )
    {
    }
  }
}
