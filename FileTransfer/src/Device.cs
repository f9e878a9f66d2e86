using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviRo.Diagnostics;

namespace FileTransfer
{
	/// <summary>
	/// Defines methods for connecting and disconnecting  from remote devices.
	/// Defines methods for enumerating remote drives (connected devices) and performing background transfers
	/// of their files to and from remote devices.
	/// </summary>
	public abstract class Device
	{
		// Constructs an instance and assign the type of communications medium used to interface the remote device.
		public Device(AsyncConnection connection)
		{
			// Name defaults to empty rather than null when no name is given.
			this.Name = string.Empty;
			// Every request for this device's files goes over this connection. File operations
			// reach it through RemoteFile.Location.
			this.Connection = connection;
		}

		// Constructs an instance and assign the type of communications medium used to interface the remote device.
		public Device(string name, AsyncConnection connection)
		{
			this.Name = name;
			// Each method ending in Async builds a request to send. The matching method without
			// the suffix reads that request's response once it has completed, as RemoteFileCopy
			// does with GetFileBlockAsync and GetFileBlock.
			this.Connection = connection;
		}

		/// <summary>
		/// The name of this remote device.
		/// </summary>
		public string Name { get; protected set; }

		/// <summary>
		/// The communications medium used to interface the remote device, such as <see cref="FileTransfer.SerialConnection">SerialConnection</see>.
		/// </summary>
		public AsyncConnection Connection { get; private set; }

		/// <summary>
		/// Connects to the remote device.
		/// </summary>
		/// <returns><c>True</c> if a connection is successfully established, <c>False</c> otherwise.</returns>
		public virtual bool Connect()
		{
			try
			{
				// Open is called only when the connection is closed, so Connect can be called
				// repeatedly without reopening.
				if (!Connection.IsOpen) Connection.Open();
				// The result is read back from IsOpen, so an Open that returns without opening
				// still yields false.
				return Connection.IsOpen;
			}
			catch (Exception)
			{
				// Any exception from Open is reported only as false, and its cause is not kept.
				return false;
			}
		}

		/// <summary>
		/// Disconnects from the remote device.
		/// </summary>
		/// <returns><c>True</c> if the connection is successfully closed, <c>False</c> otherwise.</returns>
		public virtual bool Disconnect()
		{
			try
			{
				// Close is called only when the connection is open, so Disconnect can be called
				// repeatedly.
				if (Connection.IsOpen) Connection.Close();
				return !Connection.IsOpen;
			}
			catch (Exception)
			{
				// A failure while closing is reported as false, and the connection's state is left
				// as the connection reports it.
				return false;
			}
		}

		/// <summary>
		/// Indicates whether the connection has been established with the remote device.
		/// </summary>
		public virtual bool IsConnected
		{
			// This reads the connection directly, so a link closed elsewhere shows as
			// disconnected.
			get { return Connection.IsOpen; }
		}

		/// <summary>
		/// Sends the initial request to ask the remote device its name, serial number, encryption, and firmware version.
		/// </summary>
		/// <returns>An asynchronous request object that callers can register to receive notification when the request
		/// and response are complete.</returns>
		public abstract AsyncRequest GetIdentificationAsync();

		/// <summary>
		/// Interprets the response from the remote device about its name, serial number, encryption, and firmware version.
		/// </summary>
		/// <param name="request">The asynchronous request sent to the remove device.</param>
		/// <returns><c>True</c> if the information is received successfully, <c>False</c> otherwise.</returns>
		public abstract bool GetIdentification(AsyncRequest request);

		/// <summary>
		/// Sends the initial request to ask the remote device what types of memory it has: memory card, internal memory, etc.
		/// </summary>
		/// <returns>An asynchronous request object that callers can register to receive notification when the request
		/// and response are complete.</returns>
		public abstract AsyncRequest GetDriveListAsync();

		/// <summary>
		/// Interprets the response from the remote device about the memory types stored on it.
		/// </summary>
		/// <param name="request">The asynchronous request sent to the remove device.</param>
		/// <returns>An object array containing information about the device's drives.</returns>
		public abstract List<RemoteDriveInfo> GetDriveList(AsyncRequest request);

		/// <summary>
		/// Sends the initial request to ask the remote device what files it contains.
		/// </summary>
		/// <param name="pathName">The drive and optional path (E:, F:) of files to return.</param>
		/// <returns>An asynchronous request object that callers can register to receive notification when the request
		/// and response are complete.</returns>
		public abstract AsyncRequest GetFileListAsync(string pathName);

		/// <summary>
		/// Interprets the response from the remote device about its files.
		/// </summary>
		/// <param name="request">The asynchronous request sent to the remove device.</param>
		/// <returns>A list containing information about the device's files.</returns>
		public abstract List<RemoteFileInfo> GetFileList(AsyncRequest request);


		/// <summary>
		/// Sends the initial request to ask the remote device for the next block of data in the specified file.
		/// </summary>
		/// <param name="fileName">The name of the file to get the next block of data from.</param>
		/// <param name="startPosition">The position in the file of the block's beginning offset.</param>
		/// <returns>An asynchronous request object that callers can register to receive notification when the request
		/// and response are complete.</returns>
		public abstract AsyncRequest GetFileBlockAsync(string fileName, long startPosition);

		/// <summary>
		/// Interprets the response from the remote device about a block of the downloaded file.
		/// </summary>
		/// <param name="request">The asynchronous request sent to the remove device.</param>
		/// <param name="remoteStream">A binary stream containing the block of file data that was downloaded.</param>
		/// <param name="offset">The byte offset in <paramref name="remoteStream"/> identifying the start of a block of file data.</param>
		/// <param name="length">The number of bytes from <paramref name="offset"/> designating the end of a block of file data.</param>
		/// <param name="endOfFile">A value indicating whether <paramref name="remoteStream"/> contains the last block of the file.</param>
		/// <returns><c>True</c> if the information is received successfully, <c>False</c> otherwise.</returns>
		public abstract bool GetFileBlock(AsyncRequest request, out Stream remoteStream, out long offset, out long length, out bool endOfFile);

		/// <summary>
		/// Sends the initial request to ask the remote device to delete the specified file.
		/// </summary>
		/// <param name="fileName">The name of the file to be deleted.</param>
		/// <returns>An asynchronous request object that callers can register to receive notification when the request
		/// and response are complete.</returns>
		public abstract AsyncRequest DeleteFileAsync(string fileName);

		#region Support for Uploading File to Device
		/// <summary>
		/// Sends the initial request to ask the remote device to open a file on the device for writing.
		/// </summary>
		/// <param name="fileName">The name of the file to be written.</param>
		/// <param name="preferredBlockLength">The file block size recommended for best performance (bytes per second).</param>
		/// <param name="createNew">Indicates if a new file should be created. True means that if the file exists, it will be deleted.
		/// If the file does not exist, a new file is created. False means that file must not exist on the device.</param>
		/// <returns>An asynchronous request object that callers can register to receive notification when the request
		/// and response are complete.</returns>
		public abstract AsyncRequest OpenFileAsync(string fileName, bool createNew, out long preferredBlockLength);

		/// <summary>
		/// Sends the initial request to ask the remote device to close a file on the device because of cancellation.
		/// </summary>
		/// <param name="fileName">The name of the file to close.</param>
		/// <param name="offset">The position in the file of the block's ending offset.</param>
		/// <returns>An asynchronous request object that callers can register to receive notification when the request
		/// and response are complete.</returns>
		public abstract AsyncRequest CloseFileOnCancelAsync(string fileName, long offset);

		/// <summary>
		/// Sends the initial request to ask the remote device to write the nexl block of data in the specified file.
		/// </summary>
		/// <param name="fileName">The name of the file to be written.</param>
		/// <param name="data">A binary buffer containing the block of file data to be processed.</param>
		/// <param name="offset">The position in the file of the block's beginning offset.</param>
		/// <param name="length">The number of bytes from <paramref name="offset"/> designating the end of the block of file data.</param>
		/// <param name="endOfFile">A value indicating whether the file is being closed.</param>
		/// <returns>An asynchronous request object that callers can register to receive notification when the request
		/// and response are complete.</returns>
		public abstract AsyncRequest WriteFileBlockAsync(string fileName, byte[] data, long offset, long length, bool endOfFile);
		#endregion Support for Uploading File to Device
	}
}
