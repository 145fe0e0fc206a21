/*
 * Holds the caller's choice of profile, passwords and permissions for saving. It converts between
 * Permissions flags and the integer /P value, and checks that a save with restricted permissions
 * has a usable owner password.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    public sealed class EncryptionOptions
    {
        public EncryptionProfile Profile { get; set; }
        public string OwnerPassword { get; set; }
        public string UserPassword { get; set; }
        public Permissions Permissions { get; set; } = Permissions.All;

        /// <summary>
        /// Maps each of eight /P bits to one flag; for example, access 4 | 16 = 20 gives Print and
        /// CopyContent. All other bits are ignored.
        /// </summary>
        internal static Permissions FromAccessPermissions( int access )
        {
            Permissions permissions = Permissions.None;

            if( ( access & 4 ) != 0 )
                permissions |= Permissions.Print;

            if( ( access & 8 ) != 0 )
                permissions |= Permissions.ModifyContents;

            if( ( access & 16 ) != 0 )
                permissions |= Permissions.CopyContent;

            if( ( access & 32 ) != 0 )
                permissions |= Permissions.ModifyAnnotations;

            if( ( access & 256 ) != 0 )
                permissions |= Permissions.FillFormFields;

            if( ( access & 512 ) != 0 )
                permissions |= Permissions.AccessibilityCopyContent;

            if( ( access & 1024 ) != 0 )
                permissions |= Permissions.AssembleDocument;

            if( ( access & 2048 ) != 0 )
                permissions |= Permissions.HighQualityPrint;

            return permissions;
        }

        /// <summary>
        /// Revisions below 3 keep only the four basic flags, so FillFormFields, for example, is
        /// dropped for RC4-40. The enum's integer value is OR-ed into a fixed negative base, so the
        /// bits set in that base stay set whatever the flags are.
        /// </summary>
        internal int GetAccessPermissions( int revision )
        {
            Permissions permissions = Permissions;

            if( revision < 3 )
                permissions &= Permissions.Print | Permissions.ModifyContents | Permissions.CopyContent | Permissions.ModifyAnnotations;

            return -3904 | (int)permissions;
        }

        /// <summary>
        /// A save with unrestricted permissions passes with any passwords. Otherwise the owner
        /// password must be non-empty and must differ, by ordinal comparison, from the user
        /// password, with a null user password counting as empty.
        /// </summary>
        internal void ValidateForSave()
        {
            if( Permissions == Permissions.All )
                return;

            if( string.IsNullOrEmpty( OwnerPassword ) )
                throw new System.InvalidOperationException( "Saving a PDF with restricted permissions requires an owner password. Leave UserPassword empty to allow opening without a password." );

            string userPassword = UserPassword ?? string.Empty;
            if( string.Equals( OwnerPassword, userPassword, System.StringComparison.Ordinal ) )
                throw new System.InvalidOperationException( "The owner password must be different from the user password when saving a PDF with restricted permissions." );
        }
    }
}
