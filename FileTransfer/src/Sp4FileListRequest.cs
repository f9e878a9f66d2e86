using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;
using GarviRo.Diagnostics;

namespace FileTransfer
{
    /// <summary>
    /// Defines a request to get a list of archive files and/or directories.
    /// </summary>
    public class Sp4FileListRequest : AsyncRequest
    {
        /// <summary>
        /// Constructor for Sp4FileListRequest. This class implements the common logic of asynchronous request. 
        /// Create an instance of FileListRequest via call of Device.GetFileListAsync method.
        /// </summary>
        /// <param name="connection">The connection to use.</param>
        /// <param name="pathName">The path specification to match with possible multiple * and ? wildcards.</param>
        public Sp4FileListRequest(AsyncConnection connection, string pathName)
            : base(connection)
        {
            PathName = pathName;
            // The path may hold "*" and "?" wildcards that the receiver expands.
            Command = String.Format("$PASHQ,FIL,LST,{0}", PathName);

            // Instantiate response stream
            ResponseStream = new MemoryStream();
        }

        #region properties
        /// <summary>
        /// Gets the path specification to match with possible multiple "*" and "?" wildcards.
        /// </summary>
        public string PathName
        {
            get;
            private set;
        }

        private List<string> ResponseList
        {
            get;
            set;
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Stores the archive list response to be accessed later via GetFileList.
        /// </summary>
        protected override void OnAsyncResponseReceived()
        {
            string responseData = String.Empty;
            try
            {
                // Read response
                if (Connection.IsOpen == false)
                {
                    return;
                }

                int bufferSize = 1024 * 16;
                byte[] buffer = new byte[bufferSize];
                int bytesRead = 0;
                int totalBytesRead = 0;
                int fileCount = -1;
                StreamReader responseReader = null;
                string lastLineHeader = string.Empty;
                // Failed is cleared here, so a reused instance does not carry over an earlier
                // failure.
                Failed = false;

                bool isFinished = false;
                do
                {
                    // Reads repeat until the last listing line arrives. Each pass decodes the
                    // whole stream again from the start.
                    bytesRead = Connection.InputStream.Read(buffer, 0, bufferSize);
                    // If no bytes read, the stream has ended before the last line
                    if (bytesRead == 0)
                    {
                        // Operation failed
                        Failed = true;
                        break;
                    }
                    totalBytesRead += bytesRead;

                    ResponseStream.Seek(0, SeekOrigin.End);
                    for (int index = 0; index < bytesRead; index++)
                    {
                        ResponseStream.WriteByte(buffer[index]);
                    }

                    ResponseStream.Seek(0, SeekOrigin.Begin);
                    responseReader = new StreamReader(ResponseStream);
                    responseData = responseReader.ReadToEnd();
                    if (responseData.Contains("NAK"))
                    {
                        Failed = true;
                        break;
                    }

                    // Response is "$PASHR,FIL,LST,xx,yy,........\r\n"
                    if (fileCount == -1 && totalBytesRead >= 17)
                    {
                        // Parse the file count
                        Regex hdRegex = new Regex(@"PASHR,FIL,LST,([0-9]+),.+");
                        var hdMatch = hdRegex.Match(responseData);
                        if (hdMatch.Success)
                        {
                            fileCount = int.Parse(hdMatch.Groups[1].Value);
                            if (fileCount == 0)
                            {
                                isFinished = true;
                                continue;
                            }
                            // The last entry carries index count-1. Once its line has a newline,
                            // the whole listing has arrived.
                            lastLineHeader = String.Format("$PASHR,FIL,LST,{0},{1},", fileCount, (fileCount - 1));
                        }
                    }

                    if (string.IsNullOrEmpty(lastLineHeader) == false)
                    {
                        int index = responseData.IndexOf(lastLineHeader);
                        if (index != -1)
                        {
                            if (responseData.IndexOf('\n', index) != -1)
                            {
                                isFinished = true;
                            }
                        }
                    }
                } while (!isFinished && !Failed);
                
                // Split the response into lines
                ResponseList = responseData.Split(new char[] { '\r', '\n' }).ToList();
                
                // remove void response
                ResponseList.RemoveAll(str => string.IsNullOrEmpty(str));

                // Check the response data against NMEA protocol and rename the response to valid response
                for (int index = 0; index < ResponseList.Count; index++)
                {
                    string response = ResponseList[index];
                    // A line that fails the checksum sets Failed but is only dropped. Valid lines
                    // are kept.
                    string newResponse = Sp4Device.CheckResponse(response);
                    if (newResponse == null)
                    {
                        // Bad checksum : Log this response
                        LogFile.Default.WriteLine("File list request: Bad checksum: Sent: {0} Received: {1}", Command, response);
                        Failed = true;
                    }

                    ResponseList[index] = newResponse;
                }

                // remove void response
                ResponseList.RemoveAll(str => string.IsNullOrEmpty(str));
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
                // The log runs even on failure. responseData may hold only part of the reply.
                LogFile.Default.WriteLine("File list request: {0}: Sent: {1} Received:\r\n{2}", Failed ? "Failed" : "Succeeded", Command, responseData.Trim());

                // trigger base class event rised by new response received
                base.OnAsyncResponseReceived();
            }
        }

        public List<RemoteFileInfo> GetFileList(Device device)
        {
            List<RemoteFileInfo> fileList = new List<RemoteFileInfo>();

            try
            {
                // Without a path name no entry can be built, so an empty list is returned.
                if (String.IsNullOrEmpty(PathName))
                {
                    // Unexpected response
                    return fileList;
                }

                // A pattern such as "0/*.log" lists files of its folder, "0".
                string folderName = PathName.IndexOfAny(new char[] { '*', '?' }) == -1 ? PathName : Path.GetDirectoryName(PathName);
                int total = -1;
                int returned = 0;
                int index = 0;

                foreach (string responseLine in ResponseList)
                {
                    // Transform the line to fields
                    string[] fields = responseLine.Split(new char[] { ',' });

                    // If response header is valid
                    if (fields[0].Contains("$PASHR") == true &&
                        fields[1].Contains("FIL") == true &&
                        fields[2].Contains("LST") == true &&
                        int.TryParse(fields[3], out returned) &&
                        int.TryParse(fields[4], out index))
                    {
                        // No match found
                        if (returned == 0)
                        {
                            // A count of zero means no files matched, even if other lines were
                            // received.
                            fileList.Clear();
                            return fileList;
                        }
                        else if (fields.Length > 9 && fields[9] == "D")
                        {
                            // File is a directory : Go to next line
                            continue;
                        }

                        // Get the file length
                        long fileLength;
                        DateTime dateTime;

                        // fields[7] holds the date as ddMMyyyy and fields[8] the time as HHmmss.
                        // Both are read as local time.
                        if (long.TryParse(fields[6], out fileLength) && DateTime.TryParseExact(
                            fields[7] + fields[8], "ddMMyyyyHHmmss", CultureInfo.InvariantCulture, 
                            DateTimeStyles.AssumeLocal, out dateTime))
                        {
                            fileList.Add(new RemoteFileInfo(device,
                                (fields[8] == "D") ? (RemoteFileTypeEnum.Folder) : (RemoteFileTypeEnum.File),
                                Path.Combine(folderName, fields[5]), fileLength, dateTime));

                            // The total is taken from the first valid line and used as the
                            // expected count.
                            if (total == -1)
                            {
                                total = returned;
                            }

                            // If this is last file
                            if (index + 1 == total)
                            {
                                break;
                            }
                           
                        }
                        else
                        {
                            // Unable to get file length
                            break;
                        }
                    }
                }

                // If enough files has been returned in response
                if (total == index + 1)
                {
                    return fileList;
                }

                fileList.Clear();
                return fileList;
            }
            catch (Exception)
            {
                fileList.Clear();
                return fileList;
            }
        }
        #endregion
    }
}
