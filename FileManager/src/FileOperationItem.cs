/*
 * Turns one queued remote file operation into a row of the operations list view. It keeps the
 * operation, the action shown for it, and a display name built from the receiver folder's label
 * and the file's own name. Each CreateItem call builds a fresh row from the operation's current
 * state, and the row's Tag points back to this record.
 */
using FileTransfer;
using GarviRo.Diagnostics;
using System;
using System.IO;
using System.Windows.Forms;

namespace FileManager
{
    class FileOperationItem
    {
        #region Constructors

        public FileOperationItem(string displayFolderName, RemoteFileOperation operation, ActionEnum action)
        {
            // Keeps only the last part of the remote name; for example, the label Logs and the
            // remote name 1\DATA\A.LOG give Logs\A.LOG.
            this.DisplayFileName = Path.Combine(displayFolderName, Path.GetFileName(operation.RemoteFile.FileName));
            this.FileOperation = operation;
            this.Action = action;
        }

        #endregion

        #region Helper classes
        
        public enum ActionEnum : int
        {
            None = 0,
            Copy,
            Delete
        }

        #endregion

        #region Public properties

        public string DisplayFileName { get; private set; }

        public ActionEnum Action { get; private set; }
        
        public RemoteFileOperation FileOperation { get; private set; }

        #endregion
                
        #region Public methods

        public virtual ListViewItem CreateItem()
        {
            ListViewItem item = new ListViewItem();
            
            item.Text = this.DisplayFileName;
            item.Tag = this;
            
            item.SubItems.Add(FileOperation.RemoteFile.FileSize.ToString("N0"));
            item.SubItems.Add(Action.ToString());
            
            // The retry message with its count replaces the status only while a timed-out
            // operation is retrying; otherwise the name of the status enum is shown.
            if(FileOperation.TimedOut && FileOperation.CurrentRetry > 0)
            {
                item.SubItems.Add(string.Format(Properties.Resources.OperationTimedOutRetrying, FileOperation.CurrentRetry));
            }
            else
            {
                item.SubItems.Add(FileOperation.Status.ToString());
            }
                        
            item.SubItems.Add(string.Format("{0}%", FileOperation.Progress));

            // A zero byte count leaves the column blank.
            if (FileOperation.Bytes > 0)
            {
                item.SubItems.Add(FileOperation.Bytes.ToString("N0"));
            }
            else
            {
                item.SubItems.Add(string.Empty);
            }

            return item;
        }

        #endregion
    }
}
