using System;
using System.Linq;

namespace FileTransfer
{
	/// <summary>
	/// Manages the asynchronous file operations for starting and performing a transfer from a remote device to a local computer
	/// (<see cref="RemoteFileCopy">RemoteFileCopy</see>) or from a local computer to a remote device, or to start the removal of
	/// a file from a remote device (<see cref="RemoteFileDelete">RemoteFileDelete</see>).
	/// </summary>
	public abstract class RemoteFileOperation
	{
		/// <summary>
		/// Constructs a <see cref="RemoteFileOperation">RemoteFileOperation</see> specifying the remote file to map to a local file for transfer.
		/// The file may be transferred from the remote device to the local source, or from the local source to the remote device, or the file may be deleted
		/// from the remote device (no destination file).
		/// </summary>
		/// <param name="remoteFile">The remote file to copy, either <see cref="RemoteFileCopyDirectionEnum.Download">RemoteFileCopyDirectionEnum.Download</see>
		/// or <see cref="RemoteFileCopyDirectionEnum.Upload">RemoteFileCopyDirectionEnum.Upload</see>, or delete from the remote device.</param>
		protected RemoteFileOperation(RemoteFileInfo remoteFile)
		{
			RemoteFile = remoteFile;
			// Status stays Pending until OnStarted runs. Cancel acts only while it is Pending or
			// Started.
			Status = RemoteFileOperationStatusEnum.Pending;

			TimedOut = false;
			// RetryCount is the retry budget left for the current block. CurrentRetry is the value
			// last reported through RetryPerformed, where 0 means no retry is in progress.
			RetryCount = 0;
			CurrentRetry = 0;
		}

		/// <summary>
		/// The remote file associated with this operation.
		/// </summary>
		public RemoteFileInfo RemoteFile { get; private set; }

		/// <summary>
		/// The asynchronous request/response object to be performed by the background task.
		/// </summary>
		public AsyncRequest Request { get; protected set; }

		/// <summary>
		/// Indicates whether the request failed to complete successfully because of a time out.
		/// </summary>
		public bool TimedOut { get; protected set; }

		/// <summary>
		/// The number of times that failed reads from the remote device are retried.
		/// </summary>
		public int RetryCount { get; protected set; }

		/// <summary>
		/// The current retry number.
		/// </summary>
		public int CurrentRetry { get; protected set; }

		/// <summary>
		/// The current status of the operation; contains a value from <see cref="RemoteFileOperationStatusEnum">RemoteFileOperationStatusEnum</see>.
		/// </summary>
		public RemoteFileOperationStatusEnum Status { get; protected set; }

		/// <summary>
		/// The percentage of a remote file copy that has been completed.
		/// </summary>
		public int Progress { get; private set; }

		/// <summary>
		/// The total number of bytes transferred between the remote device and the local computer.
		/// </summary>
		public long Bytes { get; private set; }

		/// <summary>
		/// Event handler that invokes a callback when the operation has started.
		/// </summary>
		public event EventHandler Started;

		/// <summary>
		/// Event handler that invokes a callback every time value of <see cref="Progress">Progress</see> changes.
		/// </summary>
		public event EventHandler<RemoteFileOperationProgressEventArgs> ProgressChanged;

		/// <summary>
		/// Event handler that invokes a callback every time a retry is attempted after a failure has occurred.
		/// </summary>
		public event EventHandler<RemoteFileOperationRetryEventArgs> RetryPerformed;

		/// <summary>
		/// Event handler that invokes a callback when the operation has succeeded or failed.
		/// </summary>
		public event EventHandler<RemoteFileOperationCompletedEventArgs> Completed;
		
		public abstract void Start();

		public abstract void Cancel();


		protected virtual void OnStarted()
		{
			Status = RemoteFileOperationStatusEnum.Started;
			Progress = 0;
			// Progress and CurrentRetry are reset on every start. Bytes keeps its last value until
			// the next progress report.
			CurrentRetry = 0;

			if (Started != null)
				Started(this, new EventArgs());
		}

		protected virtual void OnProgressChanged(int percent, long bytes)
		{
			Progress = percent;
			Bytes = bytes;
			// A progress report means the previous block got through, which ends any retry
			// sequence.
			CurrentRetry = 0;

			if (ProgressChanged != null)
				ProgressChanged(this, new RemoteFileOperationProgressEventArgs(percent));
		}

		protected virtual void OnRetryPerformed(int retry)
		{
			// This reports the retries left, counting down: the first download retry reports 10
			// and the last reports 1.
			CurrentRetry = retry;

			if (RetryPerformed != null)
				RetryPerformed(this, new RemoteFileOperationRetryEventArgs(retry));
		}

		protected virtual void OnCompleted(RemoteFileOperationStatusEnum status)
		{
			Status = status;
			CurrentRetry = 0;

			// Ensure complete.
			if (Status == RemoteFileOperationStatusEnum.Succeeded)
				Progress = 100;

			// Completed is raised for Succeeded, Failed and Cancelled alike, so handlers must read
			// the status from the event args.
			if (Completed != null)
				Completed(this, new RemoteFileOperationCompletedEventArgs(status));
		}
	}
}
