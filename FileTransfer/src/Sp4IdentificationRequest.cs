/*
 * Identifies a device over an asynchronous connection by sending query commands in turn and
 * parsing each reply. The constructor queues the RID query and then the PRT query. Each reply is
 * read, traced, checked for NAK and validated through Sp4Device.CheckResponse, then decoded
 * according to the current Command. A successful PRT reply stores PortName and queues a command
 * that turns output off on that port. Any problem sets Failed, and every handled reply is logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GarviRo.Diagnostics;

namespace FileTransfer
{
    internal class Sp4IdentificationRequest : AsyncRequestChain
    {
        #region Constructors
        public Sp4IdentificationRequest(AsyncConnection connection)
            : base(connection)
        {
            // The order matters: the OUT command is queued only after PRT decodes, because it
            // embeds PortName.
            Add(PASHQ_RID);
            Add(PASHQ_PRT);
            ProductName = string.Empty;
            PortName = string.Empty;

            ResponseStream = new MemoryStream();
            RequestTimeOut = 6000;
        }
        #endregion

        #region Private properties
        private string PASHQ_RID
        {
            get { return "$PASHQ,RID"; }
        }
        private string PASHQ_PRT
        {
            get { return "$PASHQ,PRT"; }
        }
        private string PASHS_OUT_OFF
        {
            // This is built from PortName each time it is read, so the comparison in the handler
            // matches only after PortName is set.
            get { return string.Format("$PASHS,OUT,{0},OFF", PortName); }
        }
        #endregion

        #region Public properties
        public string ProductName { get; private set; }
        public string PortName { get; private set; }
        #endregion

        #region Protected methods
        protected override void OnAsyncResponseReceived()
        {

            string response = string.Empty;
            // Clears the buffer so bytes from the previous reply don't mix into this one.
            ResponseStream.SetLength(0);

            try
            {
                if (!Connection.IsOpen || Failed)
                {
                    return;
                }

                // The handler waits 200 ms and then does one read of up to 4096 bytes, so anything
                // arriving later is not part of this reply.
                Thread.Sleep(200);
                Byte[] bytes = new Byte[4096];
                int countRead = Connection.InputStream.Read(bytes, 0, 4096);
                if (countRead == 0)
                {
                    Failed = true;
                    return;
                }
                for (int i = 0; i < countRead; i++)
                {
                    Trace.Write((char)bytes[i]);
                    ResponseStream.WriteByte(bytes[i]);
                }

                ResponseStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(ResponseStream);
                // Trailing CR/LF is trimmed so field parsing and the exact ACK comparison below
                // are not thrown off.
                response = reader.ReadToEnd().TrimEnd('\r', '\n');

                if (response.Contains("NAK"))
                {
                    Failed = true;
                    return;
                }

                // A null result is treated as an invalid reply; otherwise the returned core is
                // what the decoders parse.
                string responseCore = Sp4Device.CheckResponse(response);
                if (responseCore == null)
                {
                    Failed = true;
                    return;
                }

                if (Command == PASHQ_RID)
                {
                    if (!DecodeRID(responseCore))
                        Failed = true;
                    return;
                }

                if (Command == PASHQ_PRT)
                {
                    if (!DecodePRT(responseCore))
                    {
                        Failed = true;
                    }
                    else
                    {
                        Add(PASHS_OUT_OFF);
                    }
                    return;
                }

                if (Command == PASHS_OUT_OFF)
                {
                    // The reply must equal the ACK string exactly; any other text marks failure.
                    Failed = !(responseCore == "$PASHR,ACK");
                    return;
                }
            }
            catch (Exception ex)
            {
                Failed = true;
                // Timeouts also set TimedOut, so callers can tell them apart from other failures.
                if (ex is TimeoutException)
                    TimedOut = true;
            }
            finally
            {
                // Runs even on early returns; response is still empty if the failure came before
                // the read.
                LogFile.Default.WriteLine("Identification request: {0}: Sent: {1} Received: {2}",
                    Failed ? "Failed" : "Succeeded",
                    Command,
                    response);
            }

        }

        private bool DecodeRID(string response)
        {
            try
            {
                string[] fields = response.Split(',');
                // For example, "$PASHR,RID,ABC" splits into three fields and sets ProductName to
                // "ABC". Contains is used, so surrounding characters in the first two fields are
                // accepted.
                if (fields.Length < 3 || !fields[0].Contains("$PASHR") || !fields[1].Contains("RID"))
                    return false;

                ProductName = fields[2].Trim();
                return !string.IsNullOrEmpty(ProductName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private bool DecodePRT(string response)
        {
            try
            {
                string[] fields = response.Split(',');
                if (fields.Length < 3 || !fields[0].Contains("$PASHR") || !fields[1].Contains("PRT"))
                    return false;

                // A blank third field yields an empty PortName and a false result.
                PortName = fields[2].Trim();
                return !string.IsNullOrEmpty(PortName);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
