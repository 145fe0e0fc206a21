/*
 * Wraps a host file so that reads pass through BZip2 decompression and writes through BZip2
 * compression. Each open override gets the host's own stream and then layers a
 * BZip2CompressedStream over it. The compression level is read only when a write stream is
 * created, so a later change affects only streams opened afterward.
 */
using System.IO;

using Xceed.Compression;
using Xceed.Compression.Formats;
using Xceed.FileSystem;

namespace Xceed.BZip2
{
    ////<summary>
    ////Represents a BZip2File that manages BZip2 compressed streams when opening and writing.
    ////Reading is supported and will decompress data on-the fly.
    ////Writing is supported and will compress data on-the-fly.
    ////</summary>
    ////<seealso cref="Xceed.FileSystem.AbstractFileMetadataWrapper"/>
    ////<remarks>
    ////Opening a BZip2File for appending is not supported.
    ////</remarks>
    public class BZip2File : AbstractFileMetadataWrapper
    {
        public BZip2File( AbstractFile hostFile )
          : this( hostFile, null )
        {
        }

        public BZip2File( AbstractFile hostFile, CompressionLevel? level )
          : base( hostFile )
        {
            // Goes through the property setter, so a null level becomes DefaultCompressionLevel.
            this.CompressionLevel = level;
        }

        public BZip2File( FileSystemEvents events, object userData, AbstractFile hostFile )
          : this( events, userData, hostFile, null )
        {
        }

        public BZip2File( FileSystemEvents events, object userData, AbstractFile hostFile, CompressionLevel? level )
          : base( events, userData, hostFile )
        {
            this.CompressionLevel = level;
        }

        /// <summary>
        /// The getter never yields null, because the setter stores into a non-nullable field and
        /// turns a null value into Normal.
        /// </summary>
        public CompressionLevel? CompressionLevel
        {
            get
            {
                return m_compressionLevel;
            }
            set
            {
                value = value ?? DefaultCompressionLevel;

                m_compressionLevel = value.Value;
            }
        }
               
        protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
        {
            Stream stream = this.HostFileInternal.OpenRead( session.Events, session.UserData, share, fileOptions );

            try
            {
                // The host stream variable is replaced only once the wrapper has been built.
                stream = new BZip2CompressedStream( stream );
            }
            catch
            {
                // If wrapping fails, the variable still refers to the host stream, so it is closed
                // here rather than left open, and the original exception is rethrown.
                stream?.Close();
                throw;
            }

            return stream;
        }

        protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions )
        {
            // These checks run before the host stream is opened, so a rejected call opens nothing.
            // An overwrite value of false means appending, which is refused.
            if( !overwrite )
            {
                throw new FileSystemNotSupportedException( "Cannot open a BZip2File for appending.", this );
            }

            if( share != FileShare.None )
            {
                throw new FileSystemNotSupportedException( "Cannot open a BZip2File for writing with sharing.", this );
            }

            Stream stream = this.HostFileInternal.OpenWrite( session.Events, session.UserData, overwrite, share, fileOptions );

            try
            {
                // Passes the level current at open time, with the same cleanup on failure as for
                // reading.
                stream = new BZip2CompressedStream( stream, m_compressionLevel );
            }
            catch
            {
                stream?.Close();
                throw;
            }

            return stream;
        }

        protected override Stream DoCreateWrite( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
        {
            // Creating a file has no append case, so only the sharing rule applies.
            if( share != FileShare.None )
            {
                throw new FileSystemNotSupportedException( "Cannot open a BZip2File for writing with sharing.", this );
            }

            Stream stream = this.HostFileInternal.CreateWrite( session.Events, session.UserData, share, fileOptions );

            try
            {
                stream = new BZip2CompressedStream( stream, m_compressionLevel );
            }
            catch
            {
                stream?.Close();
                throw;
            }

            return stream;
        }

        /// <summary>
        /// Used whenever null is given as a level, including by the constructors that take no
        /// level.
        /// </summary>
        public const CompressionLevel DefaultCompressionLevel = Xceed.Compression.CompressionLevel.Normal;

        private CompressionLevel m_compressionLevel;
    }
}
