using System;
using System.Linq;
using System.IO;
using GarviRo.Diagnostics;
using System.Threading;
using System.Runtime.CompilerServices;

namespace FileTransfer
{
	/// <summary>
	/// Starts and transfers bytes from a remote file to a local file or from a local file to a remote file, allowing a completed event to
	/// be handled by the client.
	/// </summary>
	public class RemoteFileCopy : RemoteFileOperation
	{
		// Maximum number of times to requests the failed block.
		private const int DownloadRetriesMax = 10;
		/// <summary>
		/// Downloads retry any failed block up to 10 times. Uploads retry at most 3 times and only
		/// on write error 20. Both budgets reset after every good block.
		/// </summary>
		private const int UploadRetriesMax = 3;

		/// <summary>
		/// Constructs a <see cref="RemoteFileCopy">RemoteFileCopy</see> object specifying the source (downloaded) and destination
		/// (local) files to transfer and the copy direction.
		/// </summary>
		/// <param name="remoteFile">The remote file to download.</param>
		/// <param name="localFile">The local file to receive the downloaded data.</param>
		public RemoteFileCopy(RemoteFileInfo remoteFile, FileInfo localFile) :
			base(remoteFile)
		{
			LocalFile = localFile;
			// CopyFileSize comes from the listed remote size. A download still ends early when the
			// device reports end of file.
			CopyDirection = RemoteFileCopyDirectionEnum.Download;

			// Get size of remote file to notify listener of operation progress.
			CopyFileSize = RemoteFile.FileSize;
		}

		/// <summary>
		/// Constructs a <see cref="RemoteFileCopy">RemoteFileCopy</see> object specifying the source (downloaded) and destination
		/// (local) files to transfer and the direction to copy, <see cref="CopyDirection">CopyDirection</see>.
		/// </summary>
		/// <param name="localFile">The local file to send to the remote device.</param>
		/// <param name="remoteFile">The remote file to receive the sent data.</param>
		public RemoteFileCopy(FileInfo localFile, RemoteFileInfo remoteFile) :
			base(remoteFile)
		{
			LocalFile = localFile;
			CopyDirection = RemoteFileCopyDirectionEnum.Upload;

			// Get size of local file to notify listener of operation progress.
			try
			{
				CopyFileSize = LocalFile.Length;
			}
			catch
			{
				// Length throws if the file is missing. A value of -1 turns off progress reports,
				// and Start then fails when it cannot open the file.
				CopyFileSize = -1;
			}
		}

		/// <summary>
		/// The direction the copy is occurring, either <see cref="RemoteFileCopyDirectionEnum.Download">RemoteFileCopyDirectionEnum.Download</see> or
		/// <see cref="RemoteFileCopyDirectionEnum.Upload">RemoteFileCopyDirectionEnum.Upload</see>
		/// </summary>
		public RemoteFileCopyDirectionEnum CopyDirection { get; private set; }
		
		/// <summary>
		/// The local file name, either the destination file when <see cref="CopyDirection">CopyDirection</see> is <see cref="RemoteFileCopyDirectionEnum.Download">RemoteFileCopyDirectionEnum.Download</see>
		/// or the source file when <see cref="CopyDirection">CopyDirection</see> is <see cref="RemoteFileCopyDirectionEnum.Upload">RemoteFileCopyDirectionEnum.Upload</see>.
		/// </summary>
		public FileInfo LocalFile { get; private set; }

		/// <summary>
		/// The size of the file to transfer.
		/// </summary>
		public long CopyFileSize { get; private set; }

		/// <summary>
		/// Starts the transfer by opening the source and destination files and asynchronously copying bytes from the
		/// source file to the destination file.
		/// </summary>
		public override void Start()
		{
			if (CopyDirection == RemoteFileCopyDirectionEnum.Download)
			{
				LogFile.Default.WriteLine("Remote file copy: Start: Download: File: {0} Size: {1}", RemoteFile.FileName, RemoteFile.FileSize);

				// Create destination file and then request data from current file position, starting at 0.
				if (CreateLocalDestinationFile())
				{
					// This sets Status to Started, which Cancel requires before it touches Request.
					// It comes before the request, as a failed send completes the copy at once.
					OnStarted();

					// The first block starts at offset 0. Later blocks resume from
					// LocalStream.Position, which equals the bytes written so far.
					RequestDownloadFromCurrentPosition(0, DownloadRetriesMax);
				}
				else
				{
					OnCompleted(RemoteFileOperationStatusEnum.Failed);
				}
			}
			else  // == RemoteFileCopyDirectionEnum.Upload
			{
				LogFile.Default.WriteLine("Remote file copy: Start: Upload: File: {0}", RemoteFile.FileName);

				// Open source file first, 
				if (OpenLocalSourceFile())
				{
					OnStarted();

					// Then open destination file.
					RequestOpenToUpload();
				}
				else
				{
					OnCompleted(RemoteFileOperationStatusEnum.Failed);
				}
			}
		}

		/// <summary>
		/// Cancels the existing transfer. If its status is <see cref="RemoteFileOperationStatusEnum.Started">RemoteFileOperationStatusEnum.Started</see>, the
		/// reply to the associated asynchronous request is still read, then ignored. The local file received from the remote device is closed, but it is left to user
		/// to decide if it should be kept or thrown away, buffered data is flushed to the file, if any.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public override void Cancel()
		{
			// Cancel does nothing once the operation has succeeded, failed or already been
			// cancelled.
			if (Status == RemoteFileOperationStatusEnum.Pending ||
				Status == RemoteFileOperationStatusEnum.Started)
			{
				LogFile.Default.WriteLine("Remote file copy: Cancel: File: {0}", RemoteFile.FileName);

				// A pending operation has sent nothing, so it only reports Cancelled.
				if (Status == RemoteFileOperationStatusEnum.Started)
				{
					// Notify device that file is closed at current number of bytes uploaded.
					if (CopyDirection == RemoteFileCopyDirectionEnum.Upload)
					{
						Thread.Sleep(500);
						// The block in flight stops listening before the close request takes its place.
						Request.Acknowledge();
						// The device is told to close the file at the local read position, which
						// is the end of the last block read.
						Request = RemoteFile.Location.CloseFileOnCancelAsync(RemoteFile.FileName, LocalStream.Position);
						// The close request stops listening only once it has read its reply, so
						// that reply is not left in the port for the next request.
						Request.AsyncResponseReceived += (sender, e) => ((AsyncRequest)sender).Acknowledge();
						Request.Send();
					}

					// With the local file closed, the handler of a download's block in flight
					// acknowledges that block once its reply has been read, and ignores it.
					CloseLocalFile();
				}

				OnCompleted(RemoteFileOperationStatusEnum.Cancelled);
			}
		}

		/// <summary>
		/// Renames the local file, replacing it if it exists.
		/// </summary>
		/// <param name="destFileName">The new file name.</param>
		/// <returns><c>True</c> if the file is successfully renamed, <c>False</c> otherwise.</returns>
		public bool RenameLocalFile(string destFileName)
		{
			try
			{
				// Delete any existing file, then move.
				if (File.Exists(destFileName)) File.Delete(destFileName);

				File.Move(LocalFile.FullName, destFileName);

				return true;
			}
			catch (Exception e)
			{
				LogFile.Default.WriteLine("Remote file copy: Rename local file: {0} Failed: {1}", LocalFile.Name, e.Message);
				// A failed rename marks the whole operation Failed, even after a successful
				// transfer.
				Status = RemoteFileOperationStatusEnum.Failed;
				return false;
			}
		}

		/// <summary>
		/// Deletes the local file. Call after failure to remove the partial file.
		/// </summary>
		/// <returns><c>True</c> if the file is successfullly deleted, <c>False</c> otherwise.</returns>
		public bool DeleteLocalFile()
		{
			try
			{
				// A file that does not exist counts as deleted and returns true.
				if (File.Exists(LocalFile.FullName)) File.Delete(LocalFile.FullName);
				return true;
			}
			catch (Exception e)
			{
				LogFile.Default.WriteLine("Remote file copy: Delete local file: {0} Failed: {1}", LocalFile.Name, e.Message);
				Status = RemoteFileOperationStatusEnum.Failed;
				return false;
			}
		}

		private Stream LocalStream { get; set; }

		/// <summary>
		/// Opens the local file for write, creating it it does not exist.
		/// </summary>
		/// <returns><c>True</c> if the file is successfullly opened, <c>False</c> otherwise.</returns>
		private bool CreateLocalDestinationFile()
		{
			try
			{
				// FileMode.Create truncates an existing file, so every download starts writing
				// into an empty file.
				LocalStream = LocalFile.Open(FileMode.Create);
				return LocalStream != null;
			}
			catch (Exception e)
			{
				LogFile.Default.WriteLine("Remote file copy: Create local destination file: {0} Failed: {1}", LocalFile.Name, e.Message);
				return false;
			}
		}

		/// <summary>
		/// Opens the existing local file for read.
		/// </summary>
		/// <returns><c>True</c> if the file is successfullly opened, <c>False</c> otherwise.</returns>
		private bool OpenLocalSourceFile()
		{
			try
			{
				LocalStream = LocalFile.Open(FileMode.Open, FileAccess.Read);
				return LocalStream != null;
			}
			catch (Exception e)
			{
				LogFile.Default.WriteLine("Remote file copy: Open local source file: {0} Failed: {1}", LocalFile.Name, e.Message);
				return false;
			}
		}
		
		/// <summary>
		/// Closes the local file.
		/// </summary>
		private void CloseLocalFile()
		{
			if (LocalStream != null)
			{
				LocalStream.Close();
				// Null marks the copy as closed. The download and upload handlers ignore late
				// responses when they see null, and a second close does nothing.
				LocalStream = null;
			}
		}

		private void RequestDownloadFromCurrentPosition(long currentPosition, int retriesLeft)
		{
			// RetryCount holds the retries left for this block, counting down to 0. A fresh block
			// allows 10 retries, which means 11 attempts in all.
			RetryCount = retriesLeft;
			Request = RemoteFile.Location.GetFileBlockAsync(RemoteFile.FileName, currentPosition);
			Request.AsyncResponseReceived += Download_Request_AsyncResponseReceived;
			Request.Send();
		}

		// Response will hold the data in binary form. Synchronized with Cancel, which closes the
		// local file on another thread, so a block being written is finished first.
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void Download_Request_AsyncResponseReceived(object sender, EventArgs e)
		{
			// Request is replaced for every block, so the handler is detached from this one before
			// the next is issued.
			Request.AsyncResponseReceived -= Download_Request_AsyncResponseReceived;

			// Cache in case status changes.
			TimedOut = Request.TimedOut;
			// A response after Cancel has closed the local file is only acknowledged.
			if (LocalStream == null)
			{
				Request.Acknowledge();
				return;
			}

			if (Request.Succeeded)
			{
				long offset = 0;
				long length = 0;
				bool eof = false;
				Stream stream = Request.ResponseStream;

				// Success returns the memory stream from the GetBlock method .
				if (!RemoteFile.Location.GetFileBlock(Request, out stream, out offset, out length, out eof))
				{

					// A bad block reply is retried from LocalStream.Position. Nothing was written
					// for that reply, so the same offset is requested again.
					LogFile.Default.WriteLine("Remote file copy: Get file block received: Failed: File: {0} Retry: {1}", RemoteFile.FileName, RetryCount);

					// File I/O error on the device.
					if (RetryCount > 0)
					{
						// Decrement the retry counter and request the block again from the current position in the file.
						// Close the invalid request in the chain.
						Request.Acknowledge();

						// Raise event indicating retry is about to occur.
						OnRetryPerformed(RetryCount);

						// Request the block again.
						RequestDownloadFromCurrentPosition(LocalStream.Position, RetryCount - 1);
						return;
					}
					else
					{
						// The file is closed before completion so that Completed handlers can
						// rename or delete it.
						CloseLocalFile();

						// Close the request in the chain.
						Request.Acknowledge();
						OnCompleted(RemoteFileOperationStatusEnum.Failed);
						return;
					}
				}

				// Seek into the block and write bytes to file.
				stream.Seek(offset, SeekOrigin.Begin);

				// offset and length locate the file data inside the reply; for example, offset 12
				// and length 512 copy reply bytes 12 to 523.
				for (int index = 0; index < length; index++)
				{
					// Position grows by one per byte and then drives the progress percent. For
					// example, 1,536 of 4,096 bytes gives 100 × 1536 / 4096 = 37, computed in long
					// arithmetic before the int cast.
					LocalStream.WriteByte((byte)stream.ReadByte());
				}

				// Notify listener of operation progress, guaranteed non-zero.
				if (CopyFileSize > 0)
					OnProgressChanged((int)(100 * LocalStream.Position / CopyFileSize), LocalStream.Position);

				// Copy successful?
				if (eof || LocalStream.Position == CopyFileSize)
				{
					// The copy is done when the device flags end of file or the written size
					// reaches CopyFileSize, whichever comes first.
					LogFile.Default.WriteLine("Remote file copy: Succeeded: File: {0} Bytes transferred: {1}", RemoteFile.FileName, LocalStream.Position);

					// Close and save the local destination file.
					CloseLocalFile();

					// Close the last request in the chain.
					Request.Acknowledge();
					OnCompleted(RemoteFileOperationStatusEnum.Succeeded);
				}
				else
					// Nope, pending, request next block in file.
				{
					// Close the send request in the chain.
					Request.Acknowledge();

					// Request next file block.
					RequestDownloadFromCurrentPosition(LocalStream.Position, DownloadRetriesMax);
				}
			}

			else
			// Request failed o/o remote device error, or comm error.
			{
				LogFile.Default.WriteLine("Remote file copy: Request failed: File: {0} Bytes transferred: {1} Retry: {2}", RemoteFile.FileName, LocalStream.Position, RetryCount);

				// A failed or timed-out request wrote nothing, so the retry asks for the same
				// offset.
				if (RetryCount > 0)
				{
					// Decrement the retry counter and request the block again from the current position in the file.
					// Close the invalid request in the chain.
					Request.Acknowledge();

					// Raise event indicating retry is about to occur.
					OnRetryPerformed(RetryCount);

					// Request the block again.
					RequestDownloadFromCurrentPosition(LocalStream.Position, RetryCount - 1);
				}
				else
				{
					CloseLocalFile();

					// Close the last request in the chain.
					Request.Acknowledge();
					OnCompleted(RemoteFileOperationStatusEnum.Failed);
				}
			}
		}

		/// <summary>
		/// This is the position just past the last block the device accepted. A write retry
		/// re-reads from here.
		/// </summary>
		private long UploadPreviousPosition;
		/// <summary>
		/// This is the block size the device suggests when the file is opened. It sets the upload
		/// buffer size.
		/// </summary>
		private long UploadBlockLength;
		/// <summary>
		/// This is set when a block is read and acted on only after the device accepts that block.
		/// </summary>
		private bool UploadEndOfFile;

		private void RequestOpenToUpload()
		{
			// Passing true asks the device to replace an existing remote file.
			Request = RemoteFile.Location.OpenFileAsync(RemoteFile.FileName, true, out UploadBlockLength);
			Request.AsyncResponseReceived += OpenToUpload_Request_AsyncResponseReceived;
			Request.Send();
		}

		// Response will hold the data in binary form
		private void OpenToUpload_Request_AsyncResponseReceived(object sender, EventArgs e)
		{
			Request.AsyncResponseReceived -= OpenToUpload_Request_AsyncResponseReceived;

			// Cache in case status changes.
			TimedOut = Request.TimedOut;
			if (Request.Succeeded)
			{
				// Close the first request in the chain.
				Request.Acknowledge();

				// Request first file block
				RequestUploadToCurrentPosition(0, out UploadEndOfFile, UploadRetriesMax);
			}

			else
			// Request failed o/o remote device error, or comm error. Close the first request in the chain.
			{
				// Failed.
				CloseLocalFile();

				// Close the last request in the chain.
				Request.Acknowledge();
				OnCompleted(RemoteFileOperationStatusEnum.Failed);
			}
		}

		private void RequestUploadToCurrentPosition(long currentPosition, out bool endOfFile, int retriesLeft)
		{
			RetryCount = retriesLeft;
			// The whole buffer is sent along with length. With 1,024-byte blocks and a 2,500-byte
			// file, the third block has length 452.
			byte[] data = new byte[UploadBlockLength];
			// Seeking first makes a retry re-read exactly the bytes of the failed block.
			LocalStream.Seek(currentPosition, SeekOrigin.Begin);
			long length = LocalStream.Read(data, 0, data.Length);
			endOfFile = false;

			// Test end of file
			if (length < data.Length)
			{
				// A short read can only be the last block.
				endOfFile = true;
			}
			else
			{
				// End of file?
				int nextByte = LocalStream.ReadByte();
				// A full read can still end exactly at end of file, so one byte is peeked. A
				// 2,048-byte file with 1,024-byte blocks therefore ends on the second block
				// instead of sending an empty third.
				if (nextByte == -1)
				{
					endOfFile = true;
				}
				else
				{
					// Undoing the peek keeps Position at the block end, which becomes the next
					// block's offset.
					LocalStream.Seek(-1, SeekOrigin.Current);
				}
			}
			// endOfFile goes with the last block so the device knows the file is being closed.
			Request = RemoteFile.Location.WriteFileBlockAsync(RemoteFile.FileName, data, currentPosition, length, endOfFile);
			Request.AsyncResponseReceived += Upload_Request_AsyncResponseReceived;

			System.Diagnostics.Trace.WriteLine("RemoteFileCopy.RequestUploadToCurrentPosition > " + currentPosition);


			Request.Send();
		}

		// Response will hold the data in binary form. Synchronized with Cancel, like the download
		// handler.
		[MethodImpl(MethodImplOptions.Synchronized)]
		private void Upload_Request_AsyncResponseReceived(object sender, EventArgs e)
		{
			Request.AsyncResponseReceived -= Upload_Request_AsyncResponseReceived;

			// Ignore responses after the local file has been closed.
			if (LocalStream == null) return;

			// Cache in case status changes.
			TimedOut = Request.TimedOut;
			if (Request.Succeeded)
			{
				// Cache the previous position from the good write.
				UploadPreviousPosition = LocalStream.Position;

				// Notify listener of operation progress, guaranteed non-zero.
				if (CopyFileSize > 0)
					OnProgressChanged((int)(100 * LocalStream.Position / CopyFileSize), LocalStream.Position);

				// Upload successful?
				if (UploadEndOfFile)
				{
					// Close the local source file.
					CloseLocalFile();

					// Close the send request in the chain after the last transfer.
					Request.Acknowledge();

					OnCompleted(RemoteFileOperationStatusEnum.Succeeded);
				}
				else
				// Nope, pending, request next block in file.
				{
					// Close the send request in the chain after each transfer.
					Request.Acknowledge();

					// The next block starts where this read stopped, and the retry budget resets.
					RequestUploadToCurrentPosition(LocalStream.Position, out UploadEndOfFile, UploadRetriesMax);
				}
			}

			else
			// Request failed o/o remote device error, or comm error.
			{
				// Log failure.
				if (LocalStream != null) LogFile.Default.WriteLine("Remote file copy: Request failed: File: {0} Bytes transferred: {1} Retry: {2}", RemoteFile.FileName, LocalStream.Position, RetryCount);

				// Retry only on file I/O error, such as remote cable unplugged.
				if (RetryCount > 0 && Request.FilWriteError == 20)
				{
					// Decrement the retry counter and request the block again from the previous good position in the file.
					Request.Acknowledge();

					// Raise event indicating retry is about to occur.
					OnRetryPerformed(RetryCount);

					// The block is re-read from the last accepted position, with one fewer retry
					// left.
					RequestUploadToCurrentPosition(UploadPreviousPosition, out UploadEndOfFile, RetryCount - 1);
				}
				else
				{
					// The file is closed before Completed so that handlers find the source file
					// released.
					CloseLocalFile();

					// Close the last request in the chain.
					Request.Acknowledge();

					OnCompleted(RemoteFileOperationStatusEnum.Failed);
				}
			}
		}
	}
}
