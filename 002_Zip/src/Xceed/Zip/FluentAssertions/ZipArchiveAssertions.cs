/*
 * Specializes the zipped-folder assertions for a whole ZipArchive. It passes itself as the self
 * type, so chained calls keep returning ZipArchiveAssertions.
 */
using System.Diagnostics.CodeAnalysis;
using FluentAssertions;
using FluentAssertions.Execution;

namespace Xceed.Zip.FluentAssertions;

[ExcludeFromCodeCoverage]
public class ZipArchiveAssertions
    : ZippedFolderAssertions<ZipArchive, ZipArchiveAssertions>
{
    public ZipArchiveAssertions(
        ZipArchive subject,
        AssertionChain assertionChain) : base(subject, assertionChain)
    {
    }

    /// <summary>
    /// Replaces the inherited "ZippedFolder" identifier, so archives are named as such.
    /// </summary>
    protected override string Identifier => "ZipArchive";
}
