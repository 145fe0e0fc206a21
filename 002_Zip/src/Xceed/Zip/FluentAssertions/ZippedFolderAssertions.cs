/*
 * Defines zipped-folder assertions in two layers. A generic class plugs ZippedFolder subjects into
 * the shared folder-assertion base, and a closed class covers plain ZippedFolder values.
 * ZipArchiveAssertions reuses the generic layer.
 */
using System.Diagnostics.CodeAnalysis;
using FluentAssertions;
using FluentAssertions.Execution;
using Xceed.FileSystem.FluentAssertions;

namespace Xceed.Zip.FluentAssertions;

[ExcludeFromCodeCoverage]
public class ZippedFolderAssertions : ZippedFolderAssertions<ZippedFolder, ZippedFolderAssertions>
{
    public ZippedFolderAssertions(
        ZippedFolder subject,
        AssertionChain assertionChain) : base(subject, assertionChain)
    {
    }
}

/// <summary>
/// The second type parameter is the derived assertions class itself, which lets inherited methods
/// return the most derived type.
/// </summary>
[ExcludeFromCodeCoverage]
public class ZippedFolderAssertions<TSubject, TZippedFolderAssertions>
    : AbstractFolderAssertions<TSubject, TZippedFolderAssertions>
    where TSubject : ZippedFolder
    where TZippedFolderAssertions : ZippedFolderAssertions<TSubject, TZippedFolderAssertions>
{
    public ZippedFolderAssertions(
        TSubject subject,
        AssertionChain assertionChain) : base(subject, assertionChain)
    {
    }

    /// <summary>
    /// Derived classes can override this, as ZipArchiveAssertions does.
    /// </summary>
    protected override string Identifier => "ZippedFolder";
}
