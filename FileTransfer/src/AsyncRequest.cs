using System;
using System.Linq;
using System.IO.Ports;
using System.IO;
using GarviRo.Diagnostics;
using System.Timers;

namespace FileTransfer
{
	/// <summary>
	/// Manages an asynchronous request and response received from a device. Clients can begin the request immediately and
	/// register the <see cref="AsyncResponseReceived">AsyncResponseReceived</see> event to receive notification that the
	/// request has completed and a response is available.
	/// </summary>
	public class AsyncRequest
	{
		/// <summary>
		/// Creates a new instance and specifies the type of connection used to transfer data to and from the remote device.
		/// </summary>
		/// <param name="connection">The type of connection used to transfer data to and from a remote device.</param>
		public AsyncRequest(AsyncConnection connection)
			: this(connection, string.Empty)
		{
		}

		/// <summary>
		/// Creates a new instance and specifies the type of connection and the command to transfer to the remote device.
		/// </summary>
		/// <param name="connection">The type of connection used to transfer data to and from a remote device.</param>
		/// <param name="command">The command to transfer to the remote device.</param>
		public AsyncRequest(AsyncConnection connection, string command)
		{
			Connection = connection;
			Command = command;
			// An empty binary command means the text Command is sent instead. Send tests its
			// Length, so this must never be null.
			BinaryCommand = new byte[0];

			Failed = false;
			TimedOut = false;

			// Zero means no write error. The upload path retries a failed block only when this
			// value is 20.
			FilWriteError = 0;

			// Create request timeout and watchdog timer,
			timer = new Timer();
			// The timer is one-shot: each Start arms a single timeout, and it is not re-armed
			// after it fires.
			timer.AutoReset = false;
			timer.Elapsed += timer_Elapsed;

			// Use timer only if request timeout specified.
			RequestTimeOut = -1;
		}

		/// <summary>
		/// The AsyncConnection object that provides a medium for transferring data to and from the remote device.
		/// </summary>
		public AsyncConnection Connection { get; private set; }

		/// <summary>
		/// The command to transfer to the device.
		/// </summary>
		public virtual string Command { get; protected set; }

		/// <summary>
		/// The binary command to transfer to the device.
		/// If the buffer is not empty, this value overrides <see cref="Command">Command</see>.
		/// </summary>
		public virtual byte[] BinaryCommand { get; protected set; }

		/// <summary>
		/// Indicates whether the request completed successfully.
		/// </summary>
		public bool Succeeded { get { return !Failed; } }

		/// <summary>
		/// Indicates whether the request failed to complete successfully.
		/// </summary>
		public virtual bool Failed { get; protected set; }

		/// <summary>
		/// Indicates whether the request failed to complete successfully because of a time out.
		/// </summary>
		public virtual bool TimedOut { get; protected set; }

		/// <summary>
		/// Indicates whether the request failed to write to the remote file.
		/// 20 ~ failed blocked write.
		/// </summary>
		public virtual int FilWriteError { get; protected set; }

		/// <summary>
		/// An output stream, corresponding to options supplied with the request.
		/// </summary>
		public Stream ResponseStream { get; protected set; }

		/// <summary>
		/// The maximum amount of time in milliseconds that a receiver waits while receiving the response from a sent request
		/// before the request fails with a time out.
		/// The value -1 indicates no time out.
		/// </summary>
		/// <remarks>
		/// A value of -1 removes the time out and checking is left to the caller by polling <see cref="Failed">Failed</see>
		/// or <see cref="TimedOut">TimedOut</see>. Requests should not be left unchecked and should time out. This causes the
		/// entire chained request to fail and release the associated event.
		/// </remarks>
		public virtual int RequestTimeOut { get; set; }
		protected Timer timer;

		/// <summary>
		/// System.Timers raises Elapsed on a thread-pool thread. A timeout completes the request
		/// through the same event as a response, so listeners must check Failed or TimedOut.
		/// </summary>
		private void timer_Elapsed(object sender, ElapsedEventArgs e)
		{
			LogFile.Default.WriteLine("Request: Timeout: Command: {0}", Command);

			timer.Stop();
			Failed = TimedOut = true;
			OnAsyncResponseReceived();
		}

		/// <summary>
		/// Sends the request to the connected device. When a response has been received, clients are notified
		/// and can examine the details about the response, if it succeeded.
		/// </summary>
		public virtual void Send()
		{
			// Listen for incoming data
			Connection.AsyncDataReceived += Connection_AsyncDataReceived;

			try
			{
				// Watchdog timer, if specified.
				if (RequestTimeOut != -1)
				{
					// Interval is in milliseconds; for example, 5000 fails the request 5 s after
					// sending unless data arrives first. Any value of 0 or less other than -1
					// makes the setter throw, and the catch below turns that into a failed
					// request.
					timer.Interval = RequestTimeOut;
					timer.Start();
				}

				// Serial Connection
				if (Connection is SerialConnection)
				{
					SerialPort port = (Connection as SerialConnection).ComPort;

					// Command exists ~ write it
					if (BinaryCommand.Length == 0)
					{
						System.Diagnostics.Trace.WriteLine("AsyncRequest.Send > " + Command);
						// Text commands on the serial port end with CR LF.
						port.NewLine = "\r\n";
						port.WriteLine(Command);
					}
						// Binary Command exists ~ write it
					else
					{
						System.Diagnostics.Trace.WriteLine("AsyncRequest.Send binary command > " + BinaryCommand.Length);
						// Binary commands go out as raw bytes with no line terminator.
						port.Write(BinaryCommand, 0, BinaryCommand.Length);
					}
				}
					// Other connection types
				else
				{
					// Command exists ~ write it
					if (BinaryCommand.Length == 0)
					{
						// Text commands end with CR LF here too, and the writer is flushed so that the
						// command leaves at once.
						new StreamWriter(Connection.OutputStream) { NewLine = "\r\n", AutoFlush = true }.WriteLine(Command);
					}
						// Binary Command exists ~ write it
					else
					{
						Connection.OutputStream.Write(BinaryCommand, 0, BinaryCommand.Length);
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine("!!! ERROR AsyncRequest.Send : " + Command);

				LogFile.Default.WriteLine("Request: Send: Failed: {0} Command: {1}", e.Message, Command);

				Failed = true;
				// Only a TimeoutException from the write counts as a timeout. Other write errors
				// leave TimedOut false.
				if (e is TimeoutException) TimedOut = true;
				// On a send failure, clients are notified before Send returns, so handlers must
				// already be attached.
				OnAsyncResponseReceived();
			}
		}

		/// <summary>
		/// Removes event wireup protocol, allowing a client to acknowledge and process the response later
		/// without causing multiple wireups to the same event. A response received, for example, cannot be enqueued,
		/// dequeued, then requested again to repopulate the queue.
		/// </summary>
		public virtual void Acknowledge()
		{
			// Stopping the watchdog means a late timeout cannot raise a second completion after
			// the client has handled this one.
			timer.Stop();

			// The connection outlives the request. A handler left attached here would complete
			// this request again on any later incoming data.
			Connection.AsyncDataReceived -= Connection_AsyncDataReceived;
		}

		/// <summary>
		/// Event handler that invokes a callback when a response has been received by the connection or timed out.
		/// </summary>
		public event EventHandler AsyncResponseReceived;

		/// <summary>
		/// Calls clients when the request/response cycle is complete and all the response bytes have been received and can be examined.
		/// </summary>
		protected virtual void OnAsyncResponseReceived()
		{
			// Stopping here covers every completion path, so a timeout cannot follow a received
			// response.
			timer.Stop();

			if (AsyncResponseReceived != null)
			{
				AsyncResponseReceived(this, new EventArgs());
			}
		}

		private void Connection_AsyncDataReceived(object sender, EventArgs e)
		{
			// Any data event on the connection completes the request. The content is interpreted
			// later by the device's matching method.
			timer.Stop();

			OnAsyncResponseReceived();
		}
	}
}
