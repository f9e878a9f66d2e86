using System.IO.Ports;
using System.Threading;

namespace FileTransfer
{
    /// <summary>
    /// Implementation of serial asynchronous connection.
    /// </summary>
    public class SerialConnection : AsyncConnection
    {
        /// <summary>
        /// Constructor for SerialConnection.
        /// </summary>
        /// <param name="portName">The port to use (for example, COM1).</param>
        /// <param name="baudRate">The baud rate.</param>
        public SerialConnection(string portName, int baudRate)
        {
            // A failure while creating or configuring the port is swallowed, so ComPort can be
            // left null and later members will throw on first use.
            try
            {
                // Close but don't dispose the serial port
                if ((ComPort != null) && (ComPort.IsOpen))
                {
                    ComPort.Close();
                }

                // If port name is specified
                if (!string.IsNullOrEmpty(portName))
                {
                    ComPort = new SerialPort(portName, baudRate);
                }

                // Set the read/write timeouts
                ComPort.RtsEnable = true;
                // Reads and writes that stall for 4 seconds raise TimeoutException, which the
                // requests turn into TimedOut.
                ComPort.ReadTimeout = 4000;
                ComPort.WriteTimeout = 4000;
                // A large receive buffer keeps a full 32 KB get block plus its header from
                // overflowing the driver buffer.
                ComPort.ReadBufferSize = 50000;
            }
            catch
            {
                // Failed to create SerialPort instance
            }
        }

        #region internal properties
        /// <summary>
        /// Gets Serial port used for connection.
        /// </summary>
        public SerialPort ComPort
        {
            get;
            private set;
        }
        #endregion

        #region implementation of AsyncConnection members

         /// <summary>
        /// Gets a value indicating whether the connection is open.
        /// </summary>
        public override bool IsOpen
        {
            get
            {
                return ComPort.IsOpen;
            }
        }

        /// <summary>
        /// Opens the connection. At this moment behind the sceens the call to SerialPort.Open is performed.
        /// </summary>
        public override void Open()
        {
            ComPort.Open();
            InputStream = ComPort.BaseStream;
            OutputStream = ComPort.BaseStream;

            // Discard inbuffer as soon as port is open
            Thread.Sleep(500);
            ComPort.DiscardInBuffer();
            
            // Start async data received monitor thread
            Thread asyncDataMonitorThread = new Thread(ListenDataReceived);
            asyncDataMonitorThread.Start();
        }

        /// <summary>
        /// Closes the connection. At this moment behind the sceens the call to SerialPort.Close is performed.
        /// </summary>
        public override void Close()
        {
            // Clearing the streams after closing makes later reads fail rather than use a closed
            // port.
            ComPort.Close();
            InputStream = null;
            OutputStream = null;
        }
        #endregion

        #region Utility methods
        /// <summary>
        /// Async event monitor
        /// </summary>
        private void ListenDataReceived()
        {
            // Loop while port is open
            do
            {
                try
                {
                    // If port is open and bytes avaialable to read. ReceivedBytesThreshold is never
                    // set, so its default of 1 is used: Mono does not implement that property.
                    if (ComPort.IsOpen && ComPort.BytesToRead >= 1)
                    {
                        // Trigger async event
                        OnAsyncDataReceived();
                    }
                }
                catch (System.Exception) when (!ComPort.IsOpen)
                {
                    // Close on another thread can shut the port between IsOpen and BytesToRead;
                    // the loop then ends.
                }
            }
            while (ComPort.IsOpen);
        }
        #endregion
    }
}
