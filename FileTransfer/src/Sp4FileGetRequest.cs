using System;
using System.Linq;
using System.IO;
using GarviRo.Diagnostics;

namespace FileTransfer
{
    /// <summary>
    /// Defines a request to get a block of specified file.
    /// </summary>
    public class Sp4FileGetRequest : AsyncRequest
    {
        /// <summary>
        /// The data byte count from the reply header, set while the response is read. It is reset
        /// to 0 by Initialize.
        /// </summary>
        public int DataLength;

        /// <summary>
        /// The response to an acknowledge command '$PASHS,DCL,ACK', see SP60_User_Guide rev2.3
        /// </summary>
        public static string ACK_RESPONSE = "$PASHR,ACK*3D";

        /// <summary>
        /// '$PASHS,FIL,GET': Request to send a block of data from a file.
        /// Command to be sent" "$PASHS,FIL,GET,FID,FLAGS,LL,LLLL,PPPPPPP,*CS<CR><LF>"
        /// </summary>
        public static string FIL_GET_RESPONSE = "$PASHR,FIL,GET,";
        

        /// <summary>
        /// Length of the acknowledge response including CR LF
        /// </summary>
        public static int ACK_REQUIRED = ACK_RESPONSE.Length + "\r\n".Length;
        
        /// <summary>
        /// Position of the FLAGS byte in the response buffer
        /// </summary>
        public static int FLAGS_POSITION = ACK_REQUIRED + FIL_GET_RESPONSE.Length;

        /// <summary>
        /// Position to begin data: Begin the request is: "begins with 'ACK' then '$PASHS,FIL,GET,'"
        /// </summary>
        public static int DATA_POSITION = FLAGS_POSITION + 7;
    
        /// <summary>
        /// Constructor for Sp4FileGetRequest. This class implements the common logic of asynchronous request. 
        /// Create an instance of FileGetRequest via call of Device.GetFileBlockAsync method.
        /// </summary>
        /// <param name="connection">The connection to use.</param>
        /// <param name="fileName">The specified full file pathname to get.</param>
        /// <param name="startPosition">The file position to get the bytes from.</param>
        public Sp4FileGetRequest(AsyncConnection connection, string fileName, long startPosition)
            : base(connection)
        {
            // The constructor and reuse share Initialize, so a reused request always starts from a
            // fresh stream and cleared flags.
            Initialize(fileName, startPosition);
        }

        /// <summary>
        /// Initializes the request.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="startPosition">The start position.</param>
        public void Initialize(string fileName, long startPosition)
        {
            // Store file he is transfering
            FileName = fileName;

            // Store file offset to get
            StartPosition = startPosition;

            // Set download size
            DownloadSize = 32 * 1024;

            string pathName = Path.GetDirectoryName(FileName);
            string fName = Path.GetFileName(FileName);

            // Set command to send
            Command = String.Format("$PASHS,FIL,GET,{0},{1},{2},{3},{4}", fName, pathName,
                startPosition.ToString(), DownloadSize.ToString(), DownloadSize.ToString());

            // A new stream drops any bytes left from the previous block.
            ResponseStream = new MemoryStream();
            BinaryCommand = new byte[0];
            DataLength = 0;
            Failed = false;
            TimedOut = false;
            FilWriteError = 0;

            //
            // Restore time-out to 1 second
            // After that application has to show a message box to tell end user that remote server doesn't respond
            RequestTimeOut = 1000;
        }

        #region public properties
        /// <summary>
        /// Gets the specified full file pathname to get.
        /// </summary>
        public string FileName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the specified starting file position in bytes to get.
        /// </summary>
        public long StartPosition
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the specification of download size
        /// </summary>
        public int DownloadSize
        {
            get;
            private set;
        }
        #endregion

        #region event handlers
        protected override void OnAsyncResponseReceived()
        {
            int totalCount = 0;
            int ackRequired = ACK_REQUIRED;
            bool isFinished = false;

            try
            {
                // 40 spare bytes leave room for the ACK line and the header in a single read.
                int bufferSize = DownloadSize + 40;
                byte[] buffer = new byte[bufferSize];
                char[] response = new char[FIL_GET_RESPONSE.Length];
                
                int bytesRead = 0;
                BinaryReader responseReader = null;
                // Reading continues until the whole expected length has arrived. The target grows
                // in stages: first the ACK line, then the header, then the full block.
                do
                {
                    // The read byte is equal to the count in $PASHR, but you must read the bytes equal to
                    // "BYTECOUNT" of $PASHR, so the read test data is ending in incompletion except 4KB block. 
                    // cf SP60 User Guide rev 2.3 Pa56.
                    bytesRead = Connection.InputStream.Read(buffer, 0, bufferSize);
                    // If no bytes read, the stream has ended before the whole reply
                    if (bytesRead == 0)
                    {
                        // Operation failed
                        Failed = true;
                        break;
                    }

                    totalCount += bytesRead;
                    // New bytes go to the end of the stream. The position is then rewound so
                    // header parsing reads from the start.
                    ResponseStream.Seek(0, SeekOrigin.End);
                    for (int index = 0; index < bytesRead; index++)
                    {
                        ResponseStream.WriteByte(buffer[index]);
                    }

                    ResponseStream.Seek(0, SeekOrigin.Begin);

                    // Read response header once to perform the loop end condition by function of requested response text 
                    if (responseReader == null)
                    {
                        responseReader = new BinaryReader(ResponseStream);
                    }

                    // ackRequired designate minimum size containing check for ACK phrase
                    if (ackRequired == ACK_REQUIRED && totalCount >= ackRequired)
	                {
                        // Both markers are looked for in the first ACK_REQUIRED characters. If
                        // neither is there, the reply is not an answer to this request.
                        responseReader.Read(response, 0, ACK_REQUIRED);

                        string ackLine = new string(response);
                        if (ackLine.Contains("NAK"))
                        {
                            // NAK : Invalid Command
                            LogFile.Default.WriteLine("File get request: NAK: Command: {0}", Command);
                            Failed = true;
                        }
                        else if (ackLine.Contains(ACK_RESPONSE))
                        {
                            // Next, the bytes up to the data are needed before the two length
                            // bytes can be read.
                            ackRequired = DATA_POSITION;
                        }
                        else
                        {
                            Failed = true;
                        }
	                }

                    if (ackRequired == DATA_POSITION && totalCount >= ackRequired)
                    {
                        // Position stream after the acknowledge response
                        ResponseStream.Seek(ACK_REQUIRED, SeekOrigin.Begin);

                        responseReader.Read(response, 0, FIL_GET_RESPONSE.Length);

                        string header = new string(response);
                        if (header.IndexOf(FIL_GET_RESPONSE) != -1)
                        {
                            // Calculate computed length from the two bytes after the FLAGS byte
                            responseReader.ReadByte();
                            DataLength = responseReader.ReadByte() * 256 + responseReader.ReadByte();

                            // The whole reply: the bytes up to the data, the data, the checksum byte, CR
                            // and LF.
                            ackRequired = DATA_POSITION + DataLength + 3;
                        }
                        else
                        {
                            // Command is valid but fail to resolve data
                            LogFile.Default.WriteLine("File get request: Cannot find response: {0} Command: {1}",
                                FIL_GET_RESPONSE, Command);
                            Failed = true;
                        }
                    }
                    
                    // Finished is decided by byte count only. The checksum is checked later in
                    // GetFileBlock.
                    if (totalCount >= ackRequired)
                    {
                        isFinished = true;
                    }
                } while (!isFinished && !Failed);

                // The stream is rewound so GetFileBlock can seek to absolute positions.
                ResponseStream.Seek(0, SeekOrigin.Begin);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("!!! FAILED TotalCount : {0}", totalCount));
                System.Diagnostics.Trace.WriteLine(ex.Message);

                LogFile.Default.WriteLine("File get request: Failed: {0} Command: {1} Bytes read: {2} Bytes required: {3}", 
                    ex.Message, Command, totalCount, ackRequired);
                Failed = true;

                // Catch timeout error
                if (ex is TimeoutException)
                {
                    TimedOut = true;
                }
            }
            finally
            {
                // trigger base class event rised by new response received
                base.OnAsyncResponseReceived();
            }
        }
        #endregion
    }
}
