namespace FileTransfer
{
    /// <summary>
    /// Defines whether the transfer is downlaod or upload
    /// </summary>
    public enum RemoteFileCopyDirectionEnum
    {
        Download,
        Upload
    }

    /// <summary>
    /// Defines what the file is: an ordinary file or a directory
    /// </summary>
    public enum RemoteFileTypeEnum
    {
        File,
        Folder
    }

    /// <summary>
    /// Defines the file transfer status
    /// </summary>
    public enum RemoteFileOperationStatusEnum
    {
        Pending,
        Started,
        Succeeded,
        Cancelled,
        Failed
    }

    /// <summary>
    /// Defines type of device that the file is on, example: removable, such as USB or SD.
    /// </summary>
    public enum RemoteDriveTypeEnum
    {
        Fixed,
        Removable,
        /// <summary>
        /// Negative so it stays apart from the values counted up from Fixed at zero.
        /// </summary>
        Unknown = -1
    };
}
