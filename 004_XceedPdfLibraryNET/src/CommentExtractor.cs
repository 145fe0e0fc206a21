/*
 * Builds the read-only list of sticky-note comments on one page. It walks the annotations the page
 * lists and skips any that cannot be read. It keeps only those whose subtype is Text and whose
 * bounds can be read. Each kept annotation becomes a Comment carrying its contents, title,
 * subject, modified date, color, opacity, icon, reply link, reply type, flags and popup.
 * Annotations of other subtypes are ignored, so the result can be empty.
 */
namespace Xceed.PdfLibrary.NET
{
    internal class CommentExtractor
    {
        internal static System.Collections.ObjectModel.ReadOnlyCollection<Comment> ExtractCommentsFromPage( Page page )
        {
            System.Collections.Generic.List<Comment> comments = new System.Collections.Generic.List<Comment>();

            foreach( IToken annotationToken in AnnotationReader.EnumerateAnnotations( page ) )
            {
                System.Collections.Generic.Dictionary<NameToken, IToken> annotationDictionary;
                IndirectObjectReference annotationReference;

                if( !AnnotationReader.TryReadAnnotation( page, annotationToken, out annotationDictionary, out annotationReference ) )
                {
                    continue;
                }

                NameToken subtypeToken = AnnotationReader.ReadToken<NameToken>( annotationDictionary, NameToken.Subtype );
                Rectangle areaToCheck;

                // Only annotations whose subtype equals Text go on; others are silently passed
                // over.
                if( NameToken.Text.Equals( subtypeToken ))
                {
                    // Bounds are converted into page space; a Text annotation without readable
                    // bounds is dropped rather than given a default position.
                    if( AnnotationReader.TryReadBounds( annotationDictionary, page.PageSpace, out areaToCheck ) )
                    {
                        string title = AnnotationReader.ReadToken<StringToken>( annotationDictionary, NameToken.AnnotationTitle )?.Data;
                        string subject = AnnotationReader.ReadToken<StringToken>( annotationDictionary, NameToken.AnnotationSubject )?.Data;
                        System.DateTime? lastModifiedDate = AnnotationReader.ReadModifiedDate( annotationDictionary );
                        Color color = AnnotationReader.ReadColor( annotationDictionary, Comment.DefaultColor );
                        // Without an opacity entry the value is 1.
                        double opacity = AnnotationReader.ReadToken<NumberToken>( annotationDictionary, NameToken.AnnotationOpacity )?.Data ?? (double)1f;
                        NameToken iconNameToken = AnnotationReader.ReadToken<NameToken>( annotationDictionary, NameToken.Name );
                        // Without an icon name the Note icon is used.
                        CommentIcon icon = iconNameToken != null ? Comment.GetIconFromIconNameToken( iconNameToken.Data ) : CommentIcon.Note;
                        Comment comment = new Comment(
                            AnnotationReader.ReadToken<StringToken>( annotationDictionary, NameToken.Contents )?.Data,
                            title,
                            color,
                            opacity,
                            areaToCheck,
                            icon,
                            subject,
                            lastModifiedDate,
                            annotationReference,
                            page )
                        {
                            LoadedInReplyToReference = AnnotationReader.ReadToken<IndirectObjectReferenceToken>( annotationDictionary, NameToken.InReplyTo )?.Data,
                            LoadedReplyType = AnnotationReader.ReadToken<NameToken>( annotationDictionary, NameToken.ReplyType ),
                            Flags = AnnotationReader.ReadFlags( annotationDictionary )
                        };

                        comment.LoadPopup( annotationDictionary );
                        comments.Add( comment );
                    }
                }
            }

            // Handed back as a read-only wrapper over the list built here.
            return comments.AsReadOnly();
        }
    }
}
