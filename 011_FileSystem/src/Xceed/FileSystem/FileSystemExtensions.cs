/*
 * Supplies the Should() entry points, each pairing its receiver with an assertion chain from the
 * library.
 */
using FluentAssertions.Execution;
using Xceed.FileSystem.FluentAssertions;

namespace Xceed.FileSystem
{
  public static class FileSystemExtensions
  {
    /// <summary>
    /// Overload resolution picks the most specific static type, so a file held in a FileSystemItem
    /// variable gets only the general item assertions.
    /// </summary>
    public static FileSystemItemAssertions
    Should( this FileSystemItem instance )
    {
      return new FileSystemItemAssertions( instance, AssertionChain.GetOrCreate() );
    }

    public static AbstractFileAssertions
    Should( this AbstractFile instance )
    {
      return new AbstractFileAssertions( instance, AssertionChain.GetOrCreate() );
    }

    public static AbstractFolderAssertions
    Should( this AbstractFolder instance )
    {
      return new AbstractFolderAssertions( instance, AssertionChain.GetOrCreate() );
    }
  }
}
