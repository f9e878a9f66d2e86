using System;
using GarviRo.Diagnostics;

namespace FileTransfer
{
	/// <summary>
	/// Starts the removal of the associated remote file.
	/// </summary>
	public class RemoteFileDelete : RemoteFileOperation
	{
		/// <summary>
		/// Constructs a <see cref="RemoteFileOperation">RemoteFileOperation</see> specifying the remote file to delete.
		/// </summary>
		/// <param name="remoteFile">The remote file info object specifying its name and size.</param>
		public RemoteFileDelete(RemoteFileInfo remoteFile)
			: base(remoteFile)
		{
		}

		/// <summary>
		/// Starts the deletion by asynchronously requesting that the remote device delete the file.
		/// </summary>
		public override void Start()
		{
			LogFile.Default.WriteLine("Remote file delete: Start: File: {0}", RemoteFile.FileName);

			// The handler is attached, and the delete marked Started, before Send because Send
			// notifies at once if the write fails.
			Request = RemoteFile.Location.DeleteFileAsync(RemoteFile.FileName);
			Request.AsyncResponseReceived += Request_AsyncResponseReceived;
			OnStarted();
			Request.Send();
		}

		private void Request_AsyncResponseReceived(object sender, EventArgs e)
		{
			// Close the first request in the chain.
			Request.Acknowledge();

			if (Request.Succeeded)
			{
				LogFile.Default.WriteLine("Remote file delete: Succeeded: File: {0}", RemoteFile.FileName);

				OnCompleted(RemoteFileOperationStatusEnum.Succeeded);
			}
			else
			// Request failed o/o remote device error, or comm error.
			{
				LogFile.Default.WriteLine("Remote file delete: Failed: File: {0}", RemoteFile.FileName);

				OnCompleted(RemoteFileOperationStatusEnum.Failed);
			}
		}

		/// <summary>
		/// Cancels the existing deletion.
		/// </summary>
		public override void Cancel()
		{
			if (Status == RemoteFileOperationStatusEnum.Pending ||
				Status == RemoteFileOperationStatusEnum.Started)
			{
				LogFile.Default.WriteLine("Remote file delete: Cancel: File: {0}", RemoteFile.FileName);

				// A pending delete has sent nothing, so only a started one has a request to
				// detach.
				if (Status == RemoteFileOperationStatusEnum.Started)
				{
					Request.Acknowledge();
					Request.AsyncResponseReceived -= Request_AsyncResponseReceived;
				}

				// Cancelled is reported even though the device may already have deleted the file.
				OnCompleted(RemoteFileOperationStatusEnum.Cancelled);
			}
		}
	}
}
