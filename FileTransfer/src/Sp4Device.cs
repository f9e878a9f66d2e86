using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GarviRo.Diagnostics;

namespace FileTransfer
{
    /// <summary>
    /// Implements the Sp4 device.
    /// </summary>
    public class Sp4Device : Device
    {
        /// <summary>
        /// Sp4 memory types.
        /// </summary>
        public enum Sp4MemoryEnum
        {
            /// <summary>
            /// Unknown memory type.
            /// </summary>
            None = -1,

            /// <summary>
            /// Internal memory numbered 0.
            /// </summary>
            Internal_User_Data = 0,

            /// <summary>
            /// Memory card numbered 1.
            /// </summary>
            SD_Card = 1,

            /// <summary>
            /// USB stick memory numbered 2.
            /// </summary>
            USB_Memory = 2,

            /// <summary>
            /// Internal memory numbered 3.
            /// </summary>
            Internal_Log_File = 3
        };

        /// <summary>
        /// SP80 device name
        /// </summary>
        public const string SP80_DeviceName = "SP80";

        /// <summary>
        /// MB1 device name
        /// </summary>
        public const string MB1_DeviceName = "MB1";

        /// <summary>
        /// SP60 device name
        /// </summary>
        public const string SP60_DeviceName = "SP60";

        /// <summary>
        /// MB2 device name
        /// </summary>
        public const string MB2_DeviceName = "MB2";

        /// <summary>
        /// SMAX device name
        /// </summary>
        public const string SMAX_DeviceName = "SMAX";

        /// <summary>
        /// FileGetRequest is defined as a class scope to maintain requirement of one instance only
        /// </summary>
        private Sp4FileGetRequest _fileGetRequest;

        /// <summary>
        /// Constructor for Sp4Device.
        /// </summary>
        /// <param name="connection">Connection to use.</param>
        public Sp4Device(AsyncConnection connection)
            : base("SP4", connection)
        {
        }

        #region Instance methods

        /// <summary>
        /// Translate memory type to Sp4MemoryEnum.
        /// </summary>
        /// <param name="memoryType"></param>
        /// <returns>Memory type</returns>
        public Sp4MemoryEnum MemoryType(int memoryType)
        {
            // Maps a raw drive number to the enum. Any value outside 0 to 3, including -1, gives
            // None.
            foreach (Sp4MemoryEnum memory in Enum.GetValues(typeof(Sp4MemoryEnum)))
            {
                if ((int)memory == memoryType)
                {
                    return memory;
                }
            }
            return Sp4MemoryEnum.None;
        }
        #endregion

        #region implementation of abstract Device members

        /// <summary>
        /// Gets Sp4Device identification.
        /// </summary>
        /// <returns></returns>
        public override AsyncRequest GetIdentificationAsync()
        {
            // The returned request must be sent and completed before GetIdentification can read
            // ProductName.
            return new Sp4IdentificationRequest(Connection);
        }

        /// <summary>
        /// Gets Sp4Device identification.
        /// </summary>
        /// <param name="request">Identification request. Obtained by call to GetIdentificationAsync.</param>
        /// <returns>Whether identification was obtained or not.</returns>
        public override bool GetIdentification(AsyncRequest request)
        {
            Sp4IdentificationRequest identificationRequest = request as Sp4IdentificationRequest;

            // An empty product name counts as not identified, and Name keeps its previous value.
            if ((identificationRequest != null) && (!string.IsNullOrEmpty(identificationRequest.ProductName)))
            {
                LogFile.Default.WriteLine("Device: Identified: Product: {0}", identificationRequest.ProductName);

                // Name decides which drive numbers the drive list uses later, so identification
                // must run first.
                Name = identificationRequest.ProductName;

                return true;
            }

            LogFile.Default.WriteLine("Device: Not Identified");

            return false;
        }

        /// <summary>
        /// Gets list of drives
        /// </summary>
        /// <returns></returns>
        public override AsyncRequest GetDriveListAsync()
        {
            string driveIndex;
            // The status query goes to the removable drive of each model: drive 1 (SD card) on
            // SP80, drive 2 (USB) otherwise. Unknown models get 2.
            switch (Name)
            {
                case MB1_DeviceName:
                case SP60_DeviceName:
                case MB2_DeviceName:
                case SMAX_DeviceName:
                    driveIndex = ((int)Sp4MemoryEnum.USB_Memory).ToString();
                    break;
                case SP80_DeviceName:
                    driveIndex = ((int)Sp4MemoryEnum.SD_Card).ToString();
                    break;
                default:
                    driveIndex = ((int)Sp4MemoryEnum.USB_Memory).ToString();
                    break;
            }

            return new Sp4FileStatusRequest(Connection, driveIndex);
        }

        /// <summary>
        /// Gets drive list
        /// </summary>
        /// <param name="request">The list request. Obtained by call to GetDriveListAsync.</param>
        /// <returns></returns>
        public override List<RemoteDriveInfo> GetDriveList(AsyncRequest request)
        {
            // Both internal partitions, 0 and 3, are always listed whatever the status reply says.
            List<RemoteDriveInfo> driveList = new List<RemoteDriveInfo>();
            
            // Add Internal file storage partition as fixed drive
            RemoteDriveInfo rdi = new RemoteDriveInfo(this, RemoteDriveTypeEnum.Fixed, ((int)Sp4MemoryEnum.Internal_User_Data).ToString());
            driveList.Add(rdi);
            // Add Internal log file partition as fixed drive
            rdi = new RemoteDriveInfo(this, RemoteDriveTypeEnum.Fixed, ((int)Sp4MemoryEnum.Internal_Log_File).ToString());
            driveList.Add(rdi);

            // A removable drive is listed only when the status query reported a nonzero total,
            // which means media is present.
            if ((request is Sp4FileStatusRequest) && ((request as Sp4FileStatusRequest).TotalMemory > 0))
            {
                // Add additional drive as removal depend in receiver model
                rdi = new RemoteDriveInfo(this, RemoteDriveTypeEnum.Removable, ((int)Sp4MemoryEnum.SD_Card).ToString());
                // Add external memory
                switch (Name)
                {
                    case MB1_DeviceName:
                    case SP60_DeviceName:
                    case MB2_DeviceName:
                    case SMAX_DeviceName:
                        break;
                    default:
                        driveList.Add(rdi);
                        break;
                }

                // Add external memory
                switch (Name)
                {
                    case MB1_DeviceName:
                    case SP60_DeviceName:
                    case MB2_DeviceName:
                    case SMAX_DeviceName:
                        rdi = new RemoteDriveInfo(this, RemoteDriveTypeEnum.Removable, ((int)Sp4MemoryEnum.USB_Memory).ToString());
                        driveList.Add(rdi);
                        break;
                    default:
                        break;
                }
            }

            return driveList;
        }

        /// <summary>
        /// Gets list of files and directories matching the filter file name.
        /// </summary>
        /// <param name="pathName">The path specification to match with possible multiple "*" and "?" wildcards.</param>
        /// <returns></returns>
        public override AsyncRequest GetFileListAsync(string pathName)
        {
            return new Sp4FileListRequest(Connection, pathName);
        }

        /// <summary>
        /// Gets list of files and directories from remote device.
        /// </summary>
        /// <param name="request">The list request. Obtained by call to GetFileListAsync.</param>
        /// <returns>The list of files.</returns>
        public override List<RemoteFileInfo> GetFileList(AsyncRequest request)
        {
            Sp4FileListRequest fileListRequest = request as Sp4FileListRequest;

            if (fileListRequest != null)
            {
                return fileListRequest.GetFileList(this);
            }

            return new List<RemoteFileInfo>();
        }

        /// <summary>
        /// Gets a request to get a block of a file starting from the specified position.
        /// The actual value of the starting position is implementation defined. It may have aligment to block.
        /// </summary>
        /// <param name="fileName">The full path of the file to get.</param>
        /// <param name="startPosition">The file position to start the bytes to get.</param>
        /// <returns>The request.</returns>
        public override AsyncRequest GetFileBlockAsync(string fileName, long startPosition)
        {
            // Reusing one instance means a new call overwrites the state of any request still in
            // flight.
            if (_fileGetRequest == null)
            {
                // Create a new file get request : Only one FileGetRequest instance must exist at any time
                _fileGetRequest = new Sp4FileGetRequest(Connection, fileName, startPosition);
            }
            else
            {
                // Initialize the existing request with the new file name and the new start position
                _fileGetRequest.Initialize(fileName, startPosition);
            }

            return _fileGetRequest;
        }

        /// <summary>
        /// Gets the file block.
        /// </summary>
        /// <param name="request">The request obtained from a call to GetFileBlockAsync.</param>
        /// <param name="remoteStream">Contains the read data as response stream.</param>
        /// <param name="offset">Contains offset in the remote stream where the block begins.</param>
        /// <param name="length">Contains the length of the block. Actual length can be shorted in case of last 
        /// block of the file.</param>
        /// <param name="endOfFile">True if the returned block is the last block of the file.</param>
        /// <returns>Whether the operation succeeded.</returns>
        public override bool GetFileBlock(AsyncRequest request, out System.IO.Stream remoteStream,
            out long offset, out long length, out bool endOfFile)
        {
            offset = 0;
            // This cast is not checked, so a request of another type throws a
            // NullReferenceException here, before the try block.
            length = (request as Sp4FileGetRequest).DataLength;
            endOfFile = false;
            remoteStream = request.ResponseStream;

            try
            {
                Sp4FileGetRequest fileGetRequest = request as Sp4FileGetRequest;

                // The caller's block starts after the ACK line, the GET header, the FLAGS byte, the
                // two length bytes and the four offset bytes.
                offset = Sp4FileGetRequest.DATA_POSITION;
                BinaryReader remoteStreamReader = new BinaryReader(fileGetRequest.ResponseStream);
                // Response: $PASHR,ACK*3D\r\n$PASHR,FIL,GET,FID,FLAGS,LL,LLLL,.....,CRC\r\n
                // Position stream position at the beginning of FLAGS field
                fileGetRequest.ResponseStream.Seek(Sp4FileGetRequest.FLAGS_POSITION, SeekOrigin.Begin);
                // the last byte is reserved for checksum so we read DataLength + 7
                byte[] data = remoteStreamReader.ReadBytes(fileGetRequest.DataLength + 7);
                // Calculate the checksum
                byte checksum = data.Aggregate((byte total, byte next) => (byte)(total + next));
                // Read the checksum
                byte crc = remoteStreamReader.ReadByte();

                // Test checkum
                if (checksum != crc)
                {
                    LogFile.Default.WriteLine("Device: Get file block: Bad checksum: {0:X2}: Expected checksum: {1:X2}", checksum, crc);
                    return false;
                }
            
                // We define END_OF_FILE if transfered data is less than the download size
                if (endOfFile == false)
                {
                    // A short block ends the file. For example, a 1000-byte reply to a 32768-byte
                    // request is the last block. A file whose size is an exact multiple of 32 KB
                    // needs one more request that comes back shorter.
                    endOfFile = length < fileGetRequest.DownloadSize;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogFile.Default.WriteLine("Device: Get file block: Failed: {0}", ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets a request to delete the specified file.
        /// </summary>
        /// <param name="fileName">The full name of the file, including the path specification, to delete.</param>
        /// <returns>The request.</returns>
        public override AsyncRequest DeleteFileAsync(string fileName)
        {
            return new Sp4FileDeleteRequest(Connection, fileName);
        }

        /// <summary>
        /// Gets a request to open the specified file.
        /// </summary>
        /// <param name="fileName">The full name of the file to open.</param>
        /// <param name="createNew">True to create a new file. False to open an existing file.</param>
        /// <param name="preferredBlockLength">The read ahead length is just a preffered value because sometimes 
        /// the read ahead length is not constant.</param>
        /// <returns>The request.</returns>
        public override AsyncRequest OpenFileAsync(string fileName, bool createNew, out long preferredBlockLength)
        {
            // Preferred block length
            preferredBlockLength = Sp4FileWriteRequest.PREFERRED_BLOCK_LENGTH;

            // The receiver must reply to the open before any data blocks are written.
            return new Sp4FileWriteRequest(Connection, fileName, createNew);
        }

        /// <summary>
        /// Gets a request to close the specified file without verification
        /// </summary>
        /// <param name="fileName">The full name of the file to close.</param>
        /// <param name="offset">The position of the file stream.</param>
        /// <returns>The request.</returns>
        public override AsyncRequest CloseFileOnCancelAsync(string fileName, long offset)
        {
            // A zero-length block with the end-of-file flag set closes the file at offset. The
            // buffer contents are never sent.
            byte[] buffer = new byte[1024];
            return new Sp4FileWriteRequest(Connection, fileName, buffer, offset, 0, true);
        }

        /// <summary>
        /// Gets a request to write a block of the specified file with the specified data.
        /// The actual length of data block is implementation defined and can be less than that the 
        /// data parameter dimension. If a file is partially uploaded - 1 to n data blocks are withen 
        /// on the remote device, the upload can be resumed starting from an offset rounded down
        /// to a block boundary. In others words the transfert of data block must respect a block dimension.
        /// </summary>
        /// <param name="fileName">The full path of the file to write.</param>
        /// <param name="data">The data to write.</param>
        /// <param name="offset">The block offset type of long.</param>
        /// <param name="length">The length of the block.</param>
        /// <param name="endOfFile">True if the specified data block is the last empty block of the file.</param>
        /// <returns>The request.</returns>
        public override AsyncRequest WriteFileBlockAsync(string fileName, byte[] data, 
            long offset, long length, bool endOfFile)
        {
            // offset is packed into 4 bytes and length into 2, so offsets must stay below 4 GB and
            // blocks below 64 KB.
            return new Sp4FileWriteRequest(Connection, fileName, data, offset, length, endOfFile);
        }

        /// <summary>
        /// Checks the response against the rules of NMEA communication protocol.
        /// </summary>
        /// <param name="source">The string to test.</param>
        /// <returns>The string containign a valid response.</returns>
        public static string CheckResponse(string source)
        {
            // NMEA replies from this receiver start with "$PASHR" and end their body at "*".
            return CheckResponse(source, "$PASHR", "*");
        }

        /// <summary>
        /// Checks the response against the rules of NMEA communication protocol.
        /// NMEA response strings are enclosed in '$' and '*' characters, for example, $PASHS,FIL,INF,ROVER/LOGS/,*44. /
        /// The response contains a two-character checksum.  The checksum is preceded by an '*' character. /
        /// The complete response is terminated with CR/LF.
        /// </summary>
        /// <param name="source">The string to test.</param>
        /// <param name="begin">The string, presumably, begins the response in the source string.</param>
        /// <param name="end">The string, presumably, ends the response in the source string.</param>
        /// <returns>The string containign a valid response.</returns>
        public static string CheckResponse(string source, string begin, string end)
        {
            // If source string is empty
            if (source.Length == 0)
            {
                // No valid response
                return null;
            }

            // Find the position of the begin of response
            int beginPosition = source.IndexOf(begin);
            if (beginPosition == -1)
            {
                // There is not beginning marker of a valid response
                return null;
            }

            // Now find the end of the response string
            int start = beginPosition + begin.Length;
            // If the checksum after the first "*" does not match, the search moves on to a later
            // "*". This lets a "*" inside the body be skipped.
            do
            {
                int endPosition = source.IndexOf(end, start);
                if (endPosition == -1)
                {
                    // This is not a complete response string. No valid response
                    return null;
                }

                // Calculate the length of the response string
                string response = source.Substring(beginPosition, endPosition - beginPosition);

                // CRC checksum must follow the end of the response. If not it is not valid response string
                if (endPosition + end.Length + 2 > source.Length)
                {
                    return null;
                }

                // Get the checksum after the end of resonse and test if it is valid. If yes, then we have a valid response
                string crc = source.Substring(endPosition + end.Length, 2);
                // The leading "$" is left out of the checksum. The hex comparison ignores case.
                string checksum = GetCheckSum(response.Substring(1)).ToString("X2");
                if (string.Compare(checksum, crc, true) == 0)
                {
                    // Return a valid response
                    return response;
                }

                start = endPosition + end.Length;
            }
            while (true);
        }

        /// <summary>
        /// Gets the checksum of the specified string.
        /// </summary>
        /// <param name="source">The source string.</param>
        /// <returns>The checksum.</returns>
        protected static byte GetCheckSum(string source)
        {
            // NMEA checksum: the XOR of all characters. Characters above 255 are truncated to
            // their low byte.
            byte checkSum = 0;

            // Calculate the checksum
            foreach (char c in source)
            {
                checkSum ^= (byte)c;
            }

            return checkSum;
        }
        #endregion
    }
}
