using System;
using System.Linq;
using System.IO;

namespace FileTransfer
{
    /// <summary>
    /// Defines a request to delete specified file.
    /// </summary>
    public class Sp4FileDeleteRequest : AsyncRequest
    {
        /// <summary>
        /// Constructor for Sp4FileDeleteRequest. This class implements the common logic of asynchronous request. 
        /// Create an instance of FileDeleteRequest via call of Device.DeleteFileAsync method.
        /// </summary>
        /// <param name="connection">The connection to use.</param>
        /// <param name="filename">The specified full file pathname to delete.</param>
        public Sp4FileDeleteRequest(AsyncConnection connection, string filename)
            : base(connection)
        {
            // If the path cannot be parsed, Command is left unset and the request has nothing
            // valid to send.
            Filename = filename;
            string command;
            if (GetCommand(filename, out command))
            {
                Command = command;
            }

            // Instantiate response stream
            ResponseStream = new MemoryStream();

            //
            // Restore time-out to 5 seconds
            // After that application has to show a message box to tell end user that remote server doesn't respond
            RequestTimeOut = 5000;
        }

        #region public properties
        /// <summary>
        /// Gets the specified full file pathname to delete.
        /// </summary>
        public string Filename
        {
            get;
            private set;
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Reads the delete response.
        /// </summary>
        protected override void OnAsyncResponseReceived()
        {
            try
            {
                // Read response
                if (Connection.IsOpen)
                {
                    // Wait for data received
                    System.Threading.Thread.Sleep(500);

                    // Try to read a byte
                    byte[] buffer = new byte[1024];
                    int bytesRead = Connection.InputStream.Read(buffer, 0, 1024);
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
                    ResponseStream.Seek(0, System.IO.SeekOrigin.Begin);
                    StreamReader responseReader = new StreamReader(ResponseStream);
                    string responseData = responseReader.ReadToEnd();

                    // If ack
                    if (responseData.Contains("ACK"))
                    {
                        Failed = false;
                    }
                    else
                    {
                        // No ack. Error
                        Failed = true;
                    }
                }
            }
            catch(Exception exc)
            {
                // Catch timeout error
                Failed = true;
                // A timeout marks the request as both Failed and TimedOut, so callers can tell a
                // silent receiver apart from an error reply.
                if (exc is TimeoutException)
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


        /// <summary>
        /// Gets the delete command
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="command"></param>
        /// <returns></returns>
        private bool GetCommand(string filename, out string command)
        {
            command = string.Empty;
            try
            {
                string destPathName = Path.GetDirectoryName(filename);
                string destFilename = Path.GetFileName(filename);
                // The field order is path, an empty field, then file name.
                command = "$PASHS,FIL,DEL," + destPathName + "," + "" + "," + destFilename;
                
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
    }
}
