using System;
using System.Linq;
using System.IO;
using GarviRo.Diagnostics;

namespace FileTransfer
{
    /// <summary>
    /// Defines a request to get the memory status of a drive.
    /// </summary>
    class Sp4FileStatusRequest : AsyncRequest
    {
        /// <summary>
        /// Constructor for Sp4FileStatusRequest. This class implements the common logic of asynchronous request.
        /// Create an instance of FileStatusRequest via call of Device.GetDriveListAsync method.
        /// </summary>
        /// <param name="connection">The connection to use.</param>
        /// <param name="pathName">The drive number.</param>
        public Sp4FileStatusRequest(AsyncConnection connection, string pathName)
            : base(connection)
        {
            PathName = pathName;
            TotalMemory = 0;
            FreeMemory = 0;
            Command = String.Format("$PASHQ,FIL,STS,{0}", PathName);

            // Instantiate response stream
            ResponseStream = new MemoryStream();

            // The status query gets a 6-second timeout, longer than the other requests.
            RequestTimeOut = 6 * 1000;
        }

        #region properties
        /// <summary>
        /// Gets the drive number.
        /// </summary>
        public string PathName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the size total of memory in bytes.
        /// </summary>
        public long TotalMemory
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the size of free memory in bytes.
        /// </summary>
        public long FreeMemory
        {
            get;
            private set;
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Reads the file status response and decodes the memory sizes.
        /// </summary>
        protected override void OnAsyncResponseReceived()
        {
            string responseData = String.Empty;
            try
            {
                // Read response
                if (Connection.IsOpen == false || Failed == true)
                {
                    return;
                }

                // Wait for data received
                System.Threading.Thread.Sleep(200);

                // Try to read a byte
                byte[] buffer = new byte[1024 * 4];
                int bytesRead = Connection.InputStream.Read(buffer, 0, 1024 * 4);
                // If no bytes read
                if (bytesRead == 0)
                {
                    // Operation failed
                    Failed = true;
                    return;
                }

                for (int index = 0; index < bytesRead; index++)
                {
                    System.Diagnostics.Trace.Write((char)buffer[index]);
                    ResponseStream.WriteByte(buffer[index]);
                }

                // Read the response
                ResponseStream.Seek(0, SeekOrigin.Begin);
                StreamReader responseReader = new StreamReader(ResponseStream);
                // The trailing CR LF is removed so the checksum check finds the end of the text.
                responseData = responseReader.ReadToEnd().TrimEnd(new char[] { '\r', '\n' });

                // Check if the response is an error (begin with NAK)
                if (responseData.Contains("NAK"))
                {
                    Failed = true;
                    return;
                }

                if (DecodeFileStatus(responseData) == false)
                {
                    // The response is not valid
                    Failed = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                Failed = true;

                // Catch timeout error
                if (ex is TimeoutException)
                {
                    TimedOut = true;
                }
            }
            finally
            {
                LogFile.Default.WriteLine("File status request: {0}: Sent: {1} Received: {2}", Failed ? "Failed" : "Succeeded", Command, responseData);

                // trigger base class event rised by new response received
                base.OnAsyncResponseReceived();
            }
        }

        private bool DecodeFileStatus(string response)
        {
            try
            {
                string responseData = Sp4Device.CheckResponse(response);
                if (responseData == null)
                {
                    // Bad checksum
                    return false;
                }
                string[] responseLine = responseData.Split(new char[] { ',' });

                // If response header is valid
                if (responseLine.Length > 2 && responseLine[0].Contains("$PASHR") == true &&
                    responseLine[1].Contains("FIL") == true &&
                    responseLine[2].Contains("STS") == true)
                {
                    long totalMemory = 0;
                    long freeMemory = 0;
                    int driveNumber;
                    // Field 3 is the drive number and must parse, but its value is not used.
                    // Fields 4 and 5 are total and free memory.
                    if (int.TryParse(responseLine[3], out driveNumber) &&
                        long.TryParse(responseLine[4], out totalMemory) &&
                        long.TryParse(responseLine[5], out freeMemory))
                    {
                        TotalMemory = totalMemory;
                        FreeMemory = freeMemory;

                        return true;
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

    }
}
