/*
 * Holds the details of a digital signature, filled either from a signature dictionary read from a
 * PDF or from SignatureOptions. All properties have private setters, so an instance stays fixed
 * after construction. When reading a dictionary, Init takes the name, modification date, location,
 * reason and contact strings, then checks the first signature reference to choose between a
 * certification with document permissions and a field lock with its method and field names. An
 * entry that is missing or has the wrong token type leaves its property at its default, while
 * unreadable lock or permission parameters throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Represents information about a signature data.
    /// </summary>
    /// <seealso cref="Xceed.PdfLibrary.NET.ISignatureData" />
    public class SignatureInfo : ISignatureData
    {
        /// <summary>
        /// Throws ArgumentNullException through Init when dict is null, and InvalidDataException
        /// when a lock action or permission level cannot be read.
        /// </summary>
        internal SignatureInfo( IDictionary<NameToken, IToken> dict )
        {
            this.Init( dict );
        }

        internal SignatureInfo( SignatureOptions options )
        {
            // A null options object yields an instance with every property at its default: null
            // strings, arrays and date, and no certification.
            if( options == null )
                return;

            this.Author = options.Author;
            this.ContactInfo = options.ContactInfo;
            this.Date = options.Date;
            this.DocumentPermissions = options.DocumentPermissions;
            this.IsCertified = options.IsCertified;
            this.LockFields = options.LockFields;
            this.LockFieldsMethod = options.LockFieldsMethod;
            this.PhysicalLocation = options.PhysicalLocation;
            this.Reason = options.Reason;
        }

        /// <summary>
        /// Gets the author.
        /// </summary>
        /// <value>The author.</value>
        public string Author { get; private set; }

        /// <summary>
        /// Gets the contact information.
        /// </summary>
        /// <value>The contact information.</value>
        public string ContactInfo { get; private set; }

        /// <summary>
        /// Gets the date.
        /// </summary>
        /// <value>The date.</value>
        public Nullable<DateTime> Date { get; private set; }

        /// <summary>
        /// Gets the document permissions.
        /// </summary>
        /// <value>The document permissions.</value>
        public DocumentSignaturePermissions DocumentPermissions { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is certified.
        /// </summary>
        /// <value><c>true</c> if this instance is certified; otherwise, <c>false</c>.</value>
        public bool IsCertified { get; private set; }

        /// <summary>
        /// Gets the lock fields.
        /// </summary>
        /// <value>The lock fields.</value>
        public string[] LockFields { get; private set; }

        /// <summary>
        /// Gets the lock fields method.
        /// </summary>
        /// <value>The lock fields method.</value>
        public LockFieldsMethod LockFieldsMethod { get; private set; }

        /// <summary>
        /// Gets the physical location.
        /// </summary>
        /// <value>The physical location.</value>
        public string PhysicalLocation { get; private set; }

        /// <summary>
        /// Gets the reason.
        /// </summary>
        /// <value>The reason.</value>
        public string Reason { get; private set; }

        #region Private Methods

        private void Init( IDictionary<NameToken, IToken> dict )
        {
            if( dict == null )
                throw new ArgumentNullException( "dict" );

            IToken token;
            StringToken stringToken;
            // The signer's name entry maps to Author.
            if( dict.TryGetValue( NameToken.Name, out token ) )
            {
                stringToken = token as StringToken;
                if( stringToken != null )
                {
                    this.Author = stringToken.Data;
                }
            }

            if( dict.TryGetValue( NameToken.Modified, out token ) )
            {
                stringToken = token as StringToken;
                if( stringToken != null )
                {
                    // WriterHelper converts the PDF date string; Date stays null when the entry is
                    // absent or is not a string.
                    this.Date = WriterHelper.GetDateTimeFromPdfString( stringToken.Data );
                }
            }

            if( dict.TryGetValue( NameToken.Location, out token ) )
            {
                stringToken = token as StringToken;
                if( stringToken != null )
                {
                    this.PhysicalLocation = stringToken.Data;
                }
            }

            if( dict.TryGetValue( NameToken.Reason, out token ) )
            {
                stringToken = token as StringToken;
                if( stringToken != null )
                {
                    this.Reason = stringToken.Data;
                }
            }

            if( dict.TryGetValue( NameToken.ContactInfo, out token ) )
            {
                stringToken = token as StringToken;
                if( stringToken != null )
                {
                    this.ContactInfo = stringToken.Data;
                }
            }

            // Only the first element of the reference array is examined. It must be a dictionary
            // holding both a transform method and a transform-parameters dictionary, or
            // permissions and locks stay at their defaults.
            if( dict.TryGetValue( NameToken.Reference, out token ) )
            {
                var arrayToken = token as ArrayToken;
                if( arrayToken != null && arrayToken.Length > 0 )
                {
                    var sigRefDict = arrayToken.Data[0] as DictionaryToken;
                    IToken tranformMethodToken;
                    IToken tranformParamsToken;

                    if( sigRefDict != null && sigRefDict.Data.TryGetValue( NameToken.TransformMethod, out tranformMethodToken ) && sigRefDict.Data.TryGetValue( NameToken.TransformParams, out tranformParamsToken ) )
                    {
                        var tranformParamsDict = tranformParamsToken as DictionaryToken;
                        if( tranformParamsDict != null )
                        {
                            // DocMDP marks the signature as certifying and reads the
                            // allowed-changes level; FieldMDP reads which fields are locked; any
                            // other method sets nothing.
                            if( tranformMethodToken.Equals( NameToken.DocMDP ) )
                            {
                                this.DocumentPermissions = GetDocumentPermissions( tranformParamsDict.Data );
                                this.IsCertified = true;
                            }
                            else if( tranformMethodToken.Equals( NameToken.FieldMDP ) )
                            {
                                this.LockFieldsMethod = GetLockFieldsMethod( tranformParamsDict.Data );
                                // When the action is All, no field list is read, so LockFields
                                // stays null.
                                if( this.LockFieldsMethod != LockFieldsMethod.All )
                                {
                                    this.LockFields = GetLockFields( tranformParamsDict.Data );
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the Action name to a LockFieldsMethod. A missing action, one that is not a name, or
        /// one other than All, Include or Exclude throws InvalidDataException, which then escapes
        /// the constructor.
        /// </summary>
        private static LockFieldsMethod GetLockFieldsMethod( IDictionary<NameToken, IToken> dict )
        {
            if( dict == null )
                throw new ArgumentNullException( "dict" );

            IToken token;
            if( dict.TryGetValue( NameToken.Action, out token ) )
            {
                var actionToken = token as NameToken;
                if( actionToken != null )
                {
                    switch( actionToken.Data )
                    {
                        case "All":
                            return LockFieldsMethod.All;
                        case "Include":
                            return LockFieldsMethod.Include;
                        case "Exclude":
                            return LockFieldsMethod.Exclude;
                    }
                }
            }

            throw new InvalidDataException( "SignatureInfo can't get LockFields method." );
        }

        /// <summary>
        /// Returns one slot per element of the Fields array, in order; an element that is not a
        /// string leaves its slot null, so ["a", 5, "b"] gives {"a", null, "b"}. Returns null when
        /// Fields is missing or is not an array.
        /// </summary>
        private static string[] GetLockFields( IDictionary<NameToken, IToken> dict )
        {
            if( dict == null )
                throw new ArgumentNullException( "dict" );

            IToken token;
            if( dict.TryGetValue( NameToken.Fields, out token ) )
            {
                var arrayToken = token as ArrayToken;
                if( arrayToken != null )
                {
                    var fieldNames = new string[arrayToken.Length];
                    for( int i=0; i< arrayToken.Length; i++)
                    {
                        var fieldNameToken = arrayToken[i] as StringToken;
                        if( fieldNameToken != null )
                        {
                            fieldNames[i] = fieldNameToken.Data;
                        }
                    }
                    return fieldNames;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps the P number to a permission level: 1 allows no changes, 2 allows form filling, and
        /// 3 allows form filling and annotations. A missing P, a P that is not a number, or any
        /// other value throws InvalidDataException.
        /// </summary>
        private static DocumentSignaturePermissions GetDocumentPermissions( IDictionary<NameToken, IToken> dict )
        {
            if( dict == null )
                throw new ArgumentNullException( "dict" );

            IToken token;
            if( dict.TryGetValue( NameToken.P, out token ) )
            {
                var permissionToken = token as NumberToken;
                if( permissionToken != null )
                {
                    // The values are compared as exact doubles, so a value such as 2.5 matches
                    // none of them and ends in the exception.
                    var doubleToken = permissionToken.Data;
                    if( doubleToken == 1d )
                        return DocumentSignaturePermissions.NoChange;
                    if( doubleToken == 2d )
                        return DocumentSignaturePermissions.AllowFillFormFields;
                    if( doubleToken == 3d )
                        return DocumentSignaturePermissions.AllowsFillFormFieldsAndAnnotations;
                }
            }

            throw new InvalidDataException( "SignatureInfo can't get Document Permissions." );
        }

        #endregion Private Methods
    }
}
