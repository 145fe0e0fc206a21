/*
 * Provides the Should() entry point for a ZipArchive. It wraps the archive in ZipArchiveAssertions
 * tied to the current assertion chain.
 */
using System.Diagnostics.CodeAnalysis;
using FluentAssertions;
using FluentAssertions.Execution;
using Xceed.Zip.FluentAssertions;

namespace Xceed.Zip;

[ExcludeFromCodeCoverage]
public static class ZipExtensions
{
    /// <summary>
    /// Returns an <see cref="ZipArchiveAssertions"/> object that can be used to assert the
    /// current <see cref="ZipArchive"/>.
    /// </summary>
    public static ZipArchiveAssertions Should(this ZipArchive instance)
    {
        // GetOrCreate reuses the chain of an enclosing assertion scope when there is one, and
        // otherwise starts a new chain.
        return new ZipArchiveAssertions(instance, AssertionChain.GetOrCreate());
    }
}
