/*
 * Decides from the scope chain around a content item whether the content may be shown or changed.
 * Both checks walk from the given scope out through every parent, and a null scope passes both.
 */
namespace Xceed.PdfLibrary.NET
{
    // Marked content tags dictate how content should be viewed or not.
    // For example, a content labelled as artifact will not appear when extracting an HTML.
    internal static class MarkedContentVisibility
    {
        internal const string ArtifactTag = "Artifact";
        internal const string OptionalContentTag = "OC";

        internal static bool IsViewAccessible(MarkedContentScope scope)
        {
            for (var current = scope; current != null; current = current.Parent)
            {
                if (IsHidingScope(current))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Write access is stricter: an ActualText entry at any level blocks it too, besides
        /// artifact and optional-content tags.
        /// </summary>
        internal static bool IsContentWriteAccessible(MarkedContentScope scope)
        {
            for (var current = scope; current != null; current = current.Parent)
            {
                if (IsHidingScope(current) || HasActualText(current))
                    return false;
            }

            return true;
        }

        private static bool IsHidingScope(MarkedContentScope scope)
        {
            // The match is exact and case-sensitive on the tag name only; e.g. an OC scope hides
            // content whatever its properties hold.
            return scope.Name == ArtifactTag || scope.Name == OptionalContentTag;
        }

        private static bool HasActualText(MarkedContentScope scope)
        {
            // A scope whose properties are Null never counts as having ActualText.
            return scope.Properties.HasActualText;
        }
    }
}
