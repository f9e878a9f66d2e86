using System;
using System.IO;
using System.Linq;

namespace FileTransfer
{
	/// <summary>
	/// Defines methods for opening and closing a <see cref="AsyncConnection">AsyncConnection</see> object,
	/// and provides access to the connection's input and output streams. The stream objects are
	/// buffered to maximize speed and minimize I/O operations to the OS. You <b>must</b> close an
	/// <b>AsyncConnection</b> to flush its streams when you are finished with it.
	/// </summary>
	public abstract class AsyncConnection
	{
		/// <summary>
		/// The event that notifies client objects when data has been asynchonously received by the connection's 
		/// input stream.
		/// </summary>
		public event EventHandler AsyncDataReceived;

		/// <summary>
		/// A buffered input stream of bytes received from the device.
		/// </summary>
		public Stream InputStream { get; protected set; }

		/// <summary>
		/// A buffered output of bytes being written to the device.
		/// </summary>
		public Stream OutputStream { get; protected set; }

		/// <summary>
		/// Opens the connection so that data can be transferred.
		/// </summary>
		public abstract void Open();
		
		/// <summary>
		/// Closes the connection and flushes the streams so that no data is lost.
		/// </summary>
		public abstract void Close();

		/// <summary>
		/// Indicates whether the connection is currently open or closed.
		/// </summary>
		public abstract bool IsOpen { get; }
		
		/// <summary>
		/// Calls client objects when the OnAsyncDataReceived event is raised.
		/// </summary>
		protected virtual void OnAsyncDataReceived()
		{
			// The event is raised only when at least one client has subscribed, because invoking a
			// null event would throw a NullReferenceException.
			if (AsyncDataReceived != null)
			{
				// The connection itself is passed as the sender, so one handler can serve several
				// connections and still tell them apart.
				AsyncDataReceived(this, new EventArgs());
			}
		}
	}
}
