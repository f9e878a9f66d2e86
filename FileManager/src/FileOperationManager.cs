/*
 * Queues remote copy and delete operations, runs them one at a time, and keeps a virtual list view
 * of every operation added. Each Add method records a FileOperationItem, enqueues the operation,
 * grows VirtualListSize, repaints and subscribes to the operation's events. Nothing starts until
 * Run takes the head of the queue. Each completion handler clears CurrentOperation and calls Run
 * again, so the queue drains one operation after another, and Completed is raised once Run finds
 * nothing left. SetBrowsers must be called before any Add call, because the browsers supply folder
 * labels and are refreshed on completion.
 */
using FileTransfer;
using GarviRo.Diagnostics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FileManager
{
    class FileOperationManager
    {
        #region Constructors

        public FileOperationManager(ListView listView)
        {
            this.OperationListView = listView;
            this.AllOperationItems = new List<FileOperationItem>();
            this.PendingOperations = new Queue<RemoteFileOperation>();
            this.CurrentOperation = null;
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// Holds every operation added, in order, as the rows of the virtual list; nothing here
        /// removes items, so row indexes stay valid.
        /// </summary>
        protected List<FileOperationItem> AllOperationItems { get; set; }

        protected Queue<RemoteFileOperation> PendingOperations { get; set; }
        
        /// <summary>
        /// The operation that Run started and whose Completed event has not yet been handled; null
        /// while idle.
        /// </summary>
        protected RemoteFileOperation CurrentOperation { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Looks up a row by its index for the virtual list; an out-of-range index gives null
        /// instead of an exception.
        /// </summary>
        public FileOperationItem GetListItem(int index)
        {
            try
            {
                return AllOperationItems[index];
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void SetBrowsers(Browser receiverBrowser, Browser computerBrowser)
        {
            ReceiverBrowser = receiverBrowser;
            ComputerBrowser = computerBrowser;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// For example, destFolder C:\Data and the remote name 1\LOGS\LOG1.TXT give
        /// C:\Data\LOG1.TXT.
        /// </summary>
        private string GetCopyDestinationFileName(RemoteFileInfo remoteFileInfo, string destFolder)
        {
            return Path.Combine(destFolder, Path.GetFileName(remoteFileInfo.FileName));
        }
        
        /// <summary>
        /// A successful copy has its temporary local file renamed to the final name; any other
        /// status deletes that file.
        /// </summary>
        private void FinalizeCopyDestinationFile(RemoteFileCopy copyOperation, string destFolder)
        {
            string localFileName = GetCopyDestinationFileName(copyOperation.RemoteFile, destFolder);

            if (copyOperation.Status == RemoteFileOperationStatusEnum.Succeeded)
            {
                copyOperation.RenameLocalFile(localFileName);
            }
            else
            {
                copyOperation.DeleteLocalFile();
            }
        }
        #endregion

        #region Protected properties

        protected ListView OperationListView { get; set; }
        protected Browser ReceiverBrowser { get; set; }
        protected Browser ComputerBrowser { get; set; }

        #endregion

        #region Public events

        public event EventHandler Completed;

        #endregion

        #region Public methods

        void OnCompleted()
        {
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        public void AddCopyOperation(RemoteFileInfo remoteFileInfo, string destinationFolder)
        {
            // A download writes into a .PART file beside the final name, e.g.
            // C:\Data\LOG1.TXT.PART, which the Completed handler later renames or deletes.
            string fileName = GetCopyDestinationFileName(remoteFileInfo, destinationFolder) + ".PART";
            
            RemoteFileOperation remoteFileCopyOperation = new RemoteFileCopy(remoteFileInfo, new FileInfo(fileName));
                        
            // The row label uses the receiver folder shown at the moment the copy is added.
            FileOperationItem operationItem = new FileOperationItem(ReceiverBrowser.DisplayFolderName, remoteFileCopyOperation, FileOperationItem.ActionEnum.Copy);
            AllOperationItems.Add(operationItem);
            PendingOperations.Enqueue(remoteFileCopyOperation);

            OperationListView.VirtualListSize = this.AllOperationItems.Count;
            Refresh();
                        
            // This method does not start the operation; Run does.
            remoteFileCopyOperation.Completed += remoteFileCopyOperation_Completed;
            remoteFileCopyOperation.ProgressChanged += remoteFileCopyOperation_ProgressChanged;
            remoteFileCopyOperation.RetryPerformed += remoteFileCopyOperation_RetryPerformed;
        }

        

        /// <summary>
        /// Uploads a local file; unlike the download, it also repaints the list when the operation
        /// starts.
        /// </summary>
        public void AddCopyOperation(FileInfo localFileInfo, RemoteFileInfo remoteFileInfo)
        {
            RemoteFileOperation remoteFileCopyOperation = new RemoteFileCopy(localFileInfo, remoteFileInfo);

            FileOperationItem operationItem = new FileOperationItem(ReceiverBrowser.DisplayFolderName, remoteFileCopyOperation, FileOperationItem.ActionEnum.Copy);
            AllOperationItems.Add(operationItem);
            PendingOperations.Enqueue(remoteFileCopyOperation);            

            OperationListView.VirtualListSize = this.AllOperationItems.Count;
            Refresh();
                        
            remoteFileCopyOperation.Started += remoteFileOperation_Started;
            remoteFileCopyOperation.ProgressChanged += remoteFileCopyOperation_ProgressChanged;
            remoteFileCopyOperation.Completed += remoteFileCopyOperation_Completed;
            remoteFileCopyOperation.RetryPerformed += remoteFileCopyOperation_RetryPerformed;
        }
                         
        /// <summary>
        /// Only Started and Completed are subscribed for a delete.
        /// </summary>
        public void AddDeleteOperation(RemoteFileInfo remoteFileInfo)
        {
            RemoteFileOperation remoteFileDeleteOperation = new RemoteFileDelete(remoteFileInfo);

            FileOperationItem operationItem = new FileOperationItem(ReceiverBrowser.DisplayFolderName, remoteFileDeleteOperation, FileOperationItem.ActionEnum.Delete);
            AllOperationItems.Add(operationItem);
            PendingOperations.Enqueue(remoteFileDeleteOperation);

            OperationListView.VirtualListSize = this.AllOperationItems.Count;
            Refresh();

            remoteFileDeleteOperation.Started += remoteFileOperation_Started;
            remoteFileDeleteOperation.Completed += remoteFileDeleteOperation_Completed;
        }

        /// <summary>
        /// True while any operation added so far reports Started; it checks all rows rather than
        /// CurrentOperation.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return AllOperationItems.Any(item => item.FileOperation.Status == RemoteFileOperationStatusEnum.Started);
            }
        }

        /// <summary>
        /// Starts the next queued operation only when none is current. Returns true while an
        /// operation is running or has just started, and false when the queue is empty and nothing
        /// runs.
        /// </summary>
        public bool Run()
        {
            if (CurrentOperation == null && PendingOperations.Any())
            {
                CurrentOperation = PendingOperations.Dequeue();
                CurrentOperation.Start();
            }

            return CurrentOperation != null;
        }
                
        /// <summary>
        /// Queued operations are dequeued as they are cancelled, so Run cannot start them later.
        /// CurrentOperation is not cleared here; its completion handler does that if it reports
        /// completion.
        /// </summary>
        public void Cancel()
        {
            // Cancel all pending operations
            while(PendingOperations.Any())
            {
                RemoteFileOperation operation = PendingOperations.Dequeue();                
                operation.Cancel();
            }

            // Cancel current operation
            if (CurrentOperation != null)
            {
                CurrentOperation.Cancel();
            }
        }

        /// <summary>
        /// Re-posts itself to the list view's thread when called from another thread. Invalidate
        /// makes the virtual list redraw and request its visible rows again.
        /// </summary>
        public void Refresh()
        {
            if (OperationListView.InvokeRequired)
            {
                OperationListView.BeginInvoke(new Action(() =>
                {
                    Refresh();
                }));
                return;
            }

            OperationListView.Invalidate();
        }

        #endregion

        #region Event handlers

        private void remoteFileOperation_Started(object sender, EventArgs e)
        {
            Refresh();
        }

        private void remoteFileCopyOperation_ProgressChanged(object sender, RemoteFileOperationProgressEventArgs e)
        {
            Refresh();
        }

        private void remoteFileCopyOperation_RetryPerformed(object sender, RemoteFileOperationRetryEventArgs e)
        {
            Refresh();
        }

        private void remoteFileCopyOperation_Completed(object sender, RemoteFileOperationCompletedEventArgs e)
        {
            // Only a download's .PART file is renamed or deleted; an upload's local file is its
            // source and stays in place. The .PART file's folder is the one chosen when the copy
            // was queued, whatever the PC list shows now.
            RemoteFileCopy copyOperation = sender as RemoteFileCopy;
            if (copyOperation.CopyDirection == RemoteFileCopyDirectionEnum.Download)
                FinalizeCopyDestinationFile(copyOperation, copyOperation.LocalFile.DirectoryName);
            // The PC list is reloaded after every copy, uploads included, so a finished download
            // appears there.
            ComputerBrowser.Refresh();
            Refresh();

            // A completion from an operation that is not current leaves CurrentOperation alone;
            // Run then returns true for the running one, and Completed is not raised.
            if (CurrentOperation == sender)
            {
                CurrentOperation = null;
            }

            // Chains the next queued operation; Completed is raised only once the queue is empty
            // and nothing is current.
            if(!Run())
            {
                OnCompleted();
            }
        }

        private void remoteFileDeleteOperation_Completed(object sender, RemoteFileOperationCompletedEventArgs e)
        {
            Refresh();

            if (CurrentOperation == sender)
            {
                CurrentOperation = null;
            }

            if (!Run())
            {
                // The device list is reloaded only after the last operation, not after each
                // delete.
                ReceiverBrowser.Refresh();
                OnCompleted();
            }
        }

        #endregion
    }
}
