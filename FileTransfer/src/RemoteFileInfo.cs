using System;

namespace FileTransfer
{
    /// <summary>
    /// Describes a remote file/directory
    /// </summary>
    public class RemoteFileInfo
    {
        /// <summary>
        /// Constructor to build RemoteFileInfo
        /// </summary>
        /// <param name="location"></param>
        /// <param name="fileType"></param>
        /// <param name="fileName"></param>
        /// <param name="fileSize"></param>
        /// <param name="fileDateTime"></param>
        public RemoteFileInfo(Device location, RemoteFileTypeEnum fileType, string fileName, long fileSize, DateTime fileDateTime)
        {
            Location = location;
            FileType = fileType;
            FileName = fileName;
            FileSize = fileSize;
            FileDateTime = fileDateTime;
        }

        /// <summary>
        /// Constructor to build RemoteFileInfo
        /// </summary>
        /// <param name="location"></param>
        /// <param name="fileName"></param>
        public RemoteFileInfo(Device location, string fileName)
        {
            // This overload marks the size as unknown with -1 and stamps the entry with the local
            // time at construction, not a time from the receiver.
            Location = location;
            FileType = RemoteFileTypeEnum.File;
            FileName = fileName;
            // FileSize stays publicly settable so a caller can fill in the real size once it is
            // known.
            FileSize = -1;
            FileDateTime = DateTime.Now;
        }

        #region Properties
        /// <summary>
        /// The device that holds this file, so later requests go to the same receiver.
        /// </summary>
        public Device Location
        {
            get;
            private set;
        }

        /// <summary>
        /// Type of remote file: File or Directory
        /// </summary>
        public RemoteFileTypeEnum FileType
        {
            get;
            private set;
        }

        /// <summary>
        /// Name of the remote file
        /// </summary>
        public string FileName
        {
            get;
            private set;
        }

        /// <summary>
        /// Size of remote file
        /// </summary>
        public long FileSize
        {
            get;
            set;
        }

        /// <summary>
        /// Date time of remote file
        /// </summary>
        public DateTime FileDateTime
        {
            get;
            private set;
        }
        #endregion
    }
}
