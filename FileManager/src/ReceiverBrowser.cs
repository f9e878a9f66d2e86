/*
 * Browses the storage of a connected device, where every listing is an asynchronous request rather
 * than a direct read. Each Fill method clears ItemList, stores the new request in
 * GetDriveListRequest or GetFileListRequest, and sends it. The matching response handler then
 * fills ItemList and shows it through InvokePopulateList. Each request replaces the stored one, so
 * a reply that arrives after a newer request has been sent is dropped and only the latest listing
 * reaches the screen. Both handlers acknowledge every reply, whether used or not.
 */
using FileTransfer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace FileManager
{
    class ReceiverBrowser : Browser
    {
        #region Constructors

        public ReceiverBrowser(ListView listView, TextBox localPathTextBox, Device device)
            : base(listView, localPathTextBox, DeviceTypeEnum.Receiver)
        {
            ConnectedDevice = device;
        }

        #endregion

        #region Public properties

        public Device ConnectedDevice { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// After the base start-up, the device is asked for its drives; the list stays empty until
        /// the reply is handled.
        /// </summary>
        public override void Start()
        {
            base.Start();

            try
            {
                FillDriveListAsync(true);
            }
            catch(Exception e)
            {
                GarviRo.Diagnostics.LogFile.Default.WriteLine("Receiver browser: Start: Failed: {0}", e.Message);
            }
        }

        /// <summary>
        /// Drives and folders both fetch the file list for the current BrowserPath; the view
        /// changes only when the reply arrives.
        /// </summary>
        public override void ItemDoubleClick(BrowserItem item)
        {
            switch (item.ItemType)
            {
                case ItemTypeEnum.Drive:
                    FillFileListAsync(true);
                    break;
                case ItemTypeEnum.Folder:
                    FillFileListAsync(true);
                    break;
                case ItemTypeEnum.Parent:
                    // An empty path means the go-up entry has left the drive, e.g. going up from
                    // 1, so the drive list is requested again.
                    if (String.IsNullOrEmpty(BrowserPath))
                    {
                        FillDriveListAsync(true);
                    }
                    else
                    {
                        FillFileListAsync(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs on the list view's thread and re-requests whatever BrowserPath points to. The list
        /// is cleared at once, but the new items appear only when the reply comes.
        /// </summary>
        public override void Refresh()
        {
            if (FileListView.InvokeRequired)
            {
                FileListView.BeginInvoke(new Action(() =>
                {
                    this.Refresh();
                }));
                return;
            }

            if (String.IsNullOrEmpty(BrowserPath))
            {
                FillDriveListAsync(true);
            }
            else
            {
                FillFileListAsync(true);
            }
        }

        public override string DisplayFolderName
        {
            get
            {
                if (String.IsNullOrEmpty(BrowserPath))
                {
                    return Properties.Resources.ReceiverRootPath;
                }

                return base.DisplayFolderName;
            }
        }

        /// <summary>
        /// For an Sp4Device, a name equal to the decimal text of one of four Sp4MemoryEnum members
        /// gets that member's resource label. Any other name, or any other device, passes through
        /// unchanged.
        /// </summary>
        public override string GetDisplayFolderName(string systemName)
        {
            if (ConnectedDevice is Sp4Device)
            {
                if (systemName == ((int)Sp4Device.Sp4MemoryEnum.Internal_User_Data).ToString())
                {
                    return Properties.Resources.InternalMemoryFolder;
                }
                else if (systemName == ((int)Sp4Device.Sp4MemoryEnum.Internal_Log_File).ToString())
                {
                    return Properties.Resources.LogFilesFolder;
                }
                else if (systemName == ((int)Sp4Device.Sp4MemoryEnum.SD_Card).ToString())
                {
                    return Properties.Resources.SdCardFolder;
                }
                else if (systemName == ((int)Sp4Device.Sp4MemoryEnum.USB_Memory).ToString())
                {
                    return Properties.Resources.UsbMemoryFolder;
                }
            }

            return systemName;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Returns true once the request is sent, not when the drives arrive; it returns false only
        /// when building or sending throws.
        /// </summary>
        private bool FillDriveListAsync(bool clearList)
        {
            try
            {
                GarviRo.Diagnostics.LogFile.Default.WriteLine("Receiver browser: {0}: Getting drive list", ConnectedDevice.Name);

                if (clearList)
                {
                    this.ClearList();
                }

                // The request is stored before it is sent, so its reply already matches
                // GetDriveListRequest when the handler checks.
                GetDriveListRequest = ConnectedDevice.GetDriveListAsync();
                GetDriveListRequest.AsyncResponseReceived += GetDriveListRequest_AsyncResponseReceived;
                GetDriveListRequest.Send();
                                
                return true;
            }
            catch (Exception e)
            {
                GarviRo.Diagnostics.LogFile.Default.WriteLine("Receiver browser: Fill drive list async: Failed: {0}", e.Message);
            }
            return false;
        }

        private bool FillFileListAsync(bool clearList)
        {
            try
            {
                // The log shows the display label, while the request itself carries the raw
                // BrowserPath.
                GarviRo.Diagnostics.LogFile.Default.WriteLine("Receiver browser: {0}: Getting file list: Path: {1}", ConnectedDevice.Name, this.DisplayFolderName);

                if (clearList)
                {
                    this.ClearList();
                }

                GetFileListRequest = ConnectedDevice.GetFileListAsync(BrowserPath);
                GetFileListRequest.AsyncResponseReceived += GetFileListRequest_AsyncResponseReceived;
                GetFileListRequest.Send();

                return true;
            }
            catch (Exception e)
            {
                GarviRo.Diagnostics.LogFile.Default.WriteLine("Receiver browser: Fill file list async: Failed: {0}", e.Message);
            }

            return false;
        }

        void GetDriveListRequest_AsyncResponseReceived(object sender, EventArgs e)
        {
            // A request that a newer one has replaced is only acknowledged, so that it stops
            // listening and its reply is not shown.
            if (sender != GetDriveListRequest)
            {
                (sender as AsyncRequest).Acknowledge();
                return;
            }

            // Drive items are appended to the list that was cleared when the request was made. A
            // failed request adds nothing but still raises DriveListRequestReceived.
            if (GetDriveListRequest.Succeeded)
            {
                List<RemoteDriveInfo> driveList = ConnectedDevice.GetDriveList(GetDriveListRequest);

                foreach (RemoteDriveInfo driveInfo in driveList)
                {
                    BrowserItem item = new ReceiverDriveItem(this, driveInfo);
                    this.ItemList.Add(item);
                }

                InvokePopulateList();
            }

            // Raised for every reply to the current drive request, successful or not, before the
            // request is acknowledged.
            if (DriveListRequestReceived != null)
            {
                DriveListRequestReceived(this, EventArgs.Empty);
            }

            GetDriveListRequest.Acknowledge();
        }

        void GetFileListRequest_AsyncResponseReceived(object sender, EventArgs e)
        {
            // As for the drive list, a replaced request is only acknowledged.
            if (sender != GetFileListRequest)
            {
                (sender as AsyncRequest).Acknowledge();
                return;
            }

            if (GetFileListRequest.Succeeded)
            {
                List<RemoteFileInfo> fileList = ConnectedDevice.GetFileList(GetFileListRequest);

                // Two lists keep the go-up entry first, then all folders, then all files, whatever
                // order the device sends; entries of other types are skipped.
                List<BrowserItem> folderItemList = new List<BrowserItem>();
                List<BrowserItem> fileItemList = new List<BrowserItem>();

                // Add "Go up to parent" item
                folderItemList.Add(new GoUpItem(this));

                foreach (RemoteFileInfo fileInfo in fileList)
                {
                    BrowserItem item = null;
                    switch (fileInfo.FileType)
                    {
                        case RemoteFileTypeEnum.Folder:
                            item = new ReceiverFolderItem(this, fileInfo);
                            folderItemList.Add(item);
                            break;
                        case RemoteFileTypeEnum.File:
                            item = new ReceiverFileItem(this, fileInfo);
                            fileItemList.Add(item);
                            break;
                    }
                }

                this.ItemList.AddRange(folderItemList);
                this.ItemList.AddRange(fileItemList);

                InvokePopulateList();
            }

            GetFileListRequest.Acknowledge();
        }

        /// <summary>
        /// Response handlers may run off the list view's thread, so population is posted to that
        /// thread; when called on that thread, it runs at once.
        /// </summary>
        private void InvokePopulateList()
        {
            if (FileListView.InvokeRequired)
            {
                FileListView.BeginInvoke(new Action(() =>
                {
                    this.PopulateListView();
                }));
            }
            else
            {
                this.PopulateListView();
            }
        }

        #endregion

        #region Public events

        public event EventHandler DriveListRequestReceived;

        #endregion

        #region Public properties

        /// <summary>
        /// The most recent drive request; each FillDriveListAsync call replaces it, and earlier
        /// requests become stale.
        /// </summary>
        public AsyncRequest GetDriveListRequest { get; private set; }

        public AsyncRequest GetFileListRequest { get; private set; }

        #endregion
    }
}
