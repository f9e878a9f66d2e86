using System;
using System.Linq;
using System.IO;
using System.Text;

namespace FileTransfer
{
    /// <summary>
    /// Defines a request to write a block of specified file.
    /// </summary>
    public class Sp4FileWriteRequest : AsyncRequest
    {
        /// <summary>
        /// Uploads are split into 2048-byte blocks. This fits under the 16-bit length field.
        /// </summary>
        public const long PREFERRED_BLOCK_LENGTH = 2048;

        /// <summary>
        /// Constructor for Sp4FileWriteRequest. This class implements the common logic of asynchronous request. 
        /// Create an instance of FileWriteRequest via call of Device.OpenFileAsync method.
        /// </summary>
        /// <param name="connection">The cnnection to use.</param>
        /// <param name="fileName">The specified full file pathname to write.</param>
        /// <param name="createNew">True to create a new file. False to open an existing one.</param>
        public Sp4FileWriteRequest(AsyncConnection connection, string fileName, bool createNew)
            : base(connection)
        {
            FileName = fileName;
            Command = String.Format("$PASHS,FIL,WRT,OPN,{0},{1},{2}", Path.GetDirectoryName(fileName),
                Path.GetFileName(fileName), (createNew ? (byte)0 : (byte)1));
            ResponseStream = new MemoryStream(255);
        }

        /// <summary>
        /// Constructor for Sp4FileWriteRequest. This class implements the common logic of asynchronous request. 
        /// Create an instance of FileWriteRequest via call of Device.WriteFileBlockAsync method.
        /// </summary>
        /// <param name="connection">The connection to use.</param>
        /// <param name="fileName">The specified full file pathname to write.</param>
        /// <param name="data">The data to send.</param>
        /// <param name="offset">The position in an uploaded file where the data must be stored - not used for power cycle syle upload.</param>
        /// <param name="length">The length of the block.</param>
        /// <param name="endOfFile">True to send the last empty block. Not used for power cycle style upload.</param>
        public Sp4FileWriteRequest(AsyncConnection connection, string fileName, byte[] data, long offset, long length, bool endOfFile)
            : base(connection)
        {
            FileName = fileName;

            // The extra space is 16 bytes for part of the prefix, 8 for length, flag, offset and
            // the rest of the prefix, 3 for checksum, CR and LF, and 2 spare. The ASCII prefix is
            // 19 bytes.
            BinaryCommand = new byte[length + 16 + 8 + 3 + 2];  // $PASHS,FIL,WRT,DAT, + 2 Bytes + 1 byte + 4 bytes + 3 bytes + 2 bytes
            string command = "$PASHS,FIL,WRT,DAT,";
            byte[] commandBytes = Encoding.ASCII.GetBytes(command);
            int dataOffset = 0;
            for (dataOffset = 0; dataOffset < commandBytes.Length; dataOffset++)
            {
                BinaryCommand[dataOffset] = commandBytes[dataOffset];
            }

            // The length is written big-endian in two bytes. Lengths above 65535 lose their high
            // bits.
            BinaryCommand[dataOffset++] = (byte)((length >> 8) & 0xFF);
            BinaryCommand[dataOffset++] = (byte)((length) & 0xFF);
            // The flag is 0 on the last block and 1 otherwise.
            BinaryCommand[dataOffset++] = endOfFile ? (byte)0 : (byte)1;
            // The offset is big-endian in four bytes. Bits above 32 are dropped.
            BinaryCommand[dataOffset++] = (byte)((offset >> 24) & 0xFF);
            BinaryCommand[dataOffset++] = (byte)((offset >> 16) & 0xFF);
            BinaryCommand[dataOffset++] = (byte)((offset >> 8) & 0xFF);
            BinaryCommand[dataOffset++] = (byte)((offset) & 0xFF);

            for (int index = 0; index < length; index++)
            {
                BinaryCommand[dataOffset++] = data[index];
            }

            byte checkSum = 0;
            // The checksum is the byte sum, modulo 256, of everything after the ASCII prefix:
            // length, flag, offset and data.
            for (int index = commandBytes.Length; index < dataOffset; index++)
            {
                checkSum += BinaryCommand[index];
            }

            // The trailing bytes, including the 2 spare, stay zero and are still sent after CR LF.
            BinaryCommand[dataOffset++] = checkSum;
            BinaryCommand[dataOffset++] = 0x0D;
            BinaryCommand[dataOffset++] = 0x0A;

            ResponseStream = new MemoryStream(255);
        }

        #region public properties
        /// <summary>
        /// Gets the specified full file pathname to write.
        /// </summary>
        public string FileName
        {
            get;
            private set;
        }
        #endregion

        #region event handlers

        /// <summary>
        /// Stores the Response Stream to be accessed later.
        /// </summary>
        protected override void OnAsyncResponseReceived()
        {
            try
            {
                if (Connection.IsOpen == false )
                {
                    return;
                }

                int bytesRead = 0;
                int totalCount = 0;
                int bufferSize = 1024;
                byte[] buffer = new byte[1024];
                StreamReader responseReader = null;
                string responseData;
                int responseIndex;
                string writeResponse = "$PASHR,FIL,WRT,";
                Failed = false;

                bool isFinished = false;
                do
                {
                    // Reads repeat until a full "$PASHR,FIL,WRT," line ending in LF has arrived.
                    bytesRead = Connection.InputStream.Read(buffer, 0, bufferSize);
                    // If no bytes read, the stream has ended before the reply line
                    if (bytesRead == 0)
                    {
                        // Operation failed
                        Failed = true;
                        break;
                    }
                    totalCount += bytesRead;

                    ResponseStream.Seek(0, SeekOrigin.End);
                    for (int index = 0; index < bytesRead; index++)
                    {
                        ResponseStream.WriteByte(buffer[index]);
                    }

                    ResponseStream.Seek(0, SeekOrigin.Begin);
                    responseReader = new StreamReader(ResponseStream);
                    responseData = responseReader.ReadToEnd();

                    responseIndex = responseData.IndexOf(writeResponse);
                    if (responseIndex != -1)
                    {
                        if (responseData.IndexOf('\n', responseIndex) != -1)
                        {
                            // Status 0 means success. The test is a plain substring match on the
                            // text after the header.
                            if (responseData.Contains(writeResponse + "0"))
                            {
                                // Write okay : Isue another write block or a close_no verification
                                isFinished = true;
                            }
                            else if (responseData.Contains(writeResponse + "11"))
                            {
                                // Bad SN
                                Failed = true;
                                // The codes 20, 21 and 22 are local codes for this class, not
                                // values from the receiver.
                                FilWriteError = 20;
                            }
                            else
                            {
                                // Write failed
                                Failed = true;
                                string[] errCode = responseData.Split(new char[] { ',', '*' });
                                // A well-formed error reply splits into 5 parts, and the fourth
                                // holds the receiver's error code.
                                if (errCode.Length == 5)
                                {
                                    FilWriteError = Convert.ToInt32(errCode[3]);
                                }
                                else
                                {
                                    // Return invalid respponse error
                                    FilWriteError = 22;
                                }
                            }
                        }
                    }
                } while (!isFinished && !Failed);
            }
            catch (Exception ex)
            {
                // Any exception, including a timeout, sets error code 21.
                FilWriteError = 21;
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
