/*
 * Shows the local PC in a list view: a root list of the Desktop and documents folders followed by
 * fixed, network and removable drives, and below that one folder's subfolders and files.
 * Double-clicks, refreshes and start-up all choose what to show from BrowserPath, where an empty
 * path means the root list. Each Fill helper either clears the shared ItemList or appends to it.
 * On any exception it logs and returns false. Its result reaches the screen only when
 * PopulateListView runs afterwards.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace FileManager
{
    class ComputerBrowser : Browser
    {
        #region Constructors

        public ComputerBrowser(ListView listView, TextBox localPathTextBox)
            : base(listView, localPathTextBox, DeviceTypeEnum.PC)
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Rebuilds ItemList for the current BrowserPath according to the item's type; other types,
        /// such as files, change nothing here. In each handled case a failed PopulateListView sends
        /// the browser back to the root list through Start.
        /// </summary>
        public override void ItemDoubleClick(BrowserItem item)
        {
            switch (item.ItemType)
            {
                case ItemTypeEnum.Drive:
                    // At a drive only its subfolders are listed, under a go-up entry.
                    FillFolderList(true);
                    if (!PopulateListView())
                    {
                        Start();
                    }
                    break;
                case ItemTypeEnum.Folder:
                case ItemTypeEnum.SpecialFolder:
                    // Files are appended after the folders, with clearList false, and only when
                    // the folder itself could be read.
                    if( FillFolderList(true) )
                    {
                        FillFileList(false);
                        if (!PopulateListView())
                        {
                            Start();
                        }
                    }
                    else
                    {
                        // The folder could not be read, so the browser moves to the folder that
                        // contains it and lists that instead.
                        BrowserPath = (item as ComputerFolderItem).Directory.Parent.FullName;
                        Refresh();
                    }
                    break;
                case ItemTypeEnum.Parent:
                    // BrowserPath becomes empty once the go-up entry climbs past a drive root; for
                    // example, going up from C:\ leaves no parent path, so the root list is shown
                    // again.
                    if (String.IsNullOrEmpty(BrowserPath))
                    {
                        FillRootList(true);
                    }
                    else if (FillFolderList(true))
                    {
                        FillFileList(false);
                    }
                    if (!PopulateListView())
                    {
                        Start();
                    }
                    break;
            }
            
        }

        /// <summary>
        /// An empty path shows the resource label for the root list.
        /// </summary>
        public override string DisplayFolderName
        {
            get
            {
                if (String.IsNullOrEmpty(BrowserPath))
                {
                    return Properties.Resources.ComputerRootPath;
                }

                return base.DisplayFolderName;
            }
        }

        /// <summary>
        /// A call from another thread is re-posted to the list view's thread and returns at once,
        /// and the refresh then runs there. Unlike ItemDoubleClick, a failed PopulateListView does
        /// not reset to the root list.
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
                FillRootList(true);
            }
            else if (FillFolderList(true))
            {
                FillFileList(false);
            }
            PopulateListView();
        }

        /// <summary>
        /// Any exception from building or showing the root list is swallowed, and
        /// PopulateListView's result is ignored.
        /// </summary>
        public override void Start()
        {
            try
            {
                FillRootList(true);
                PopulateListView();
            }
            catch { }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Clears the list once, then appends the drives after the special folders; because of the
        /// &amp;&amp;, the drives are skipped when the special folders fail.
        /// </summary>
        private bool FillRootList(bool clearList)
        {
            return FillSpecialFolderList(clearList) && FillDriveList(false);
        }

        private bool FillDriveList(bool clearList)
        {
            try
            {
                if (clearList)
                {
                    this.ClearList();
                }

                DriveInfo[] drives = DriveInfo.GetDrives();

                foreach (DriveInfo driveInfo in drives)
                {
                    // CD-ROM, RAM, unknown and no-root drives are left out.
                    if( driveInfo.DriveType == DriveType.Fixed ||
                        driveInfo.DriveType == DriveType.Network ||
                        driveInfo.DriveType == DriveType.Removable )
                    {
                        BrowserItem item = new ComputerDriveItem(this, driveInfo);
                        this.ItemList.Add(item);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                GarviRo.Diagnostics.LogFile.Default.WriteLine("Computer browser: Fill drive list: Failed: {0}", e.Message);
            }
            return false;
        }

        private bool FillSpecialFolderList(bool clearList)
        {
            try
            {
                if (clearList)
                {
                    ClearList();
                }

                // Personal resolves to the user's documents folder.
                this.ItemList.Add(new ComputerSpecialFolderItem(this, Environment.SpecialFolder.Desktop));
                this.ItemList.Add(new ComputerSpecialFolderItem(this, Environment.SpecialFolder.Personal));
                
                return true;
            }
            catch (Exception e)
            {
                GarviRo.Diagnostics.LogFile.Default.WriteLine("Computer browser: Fill special folder list: Failed: {0}", e.Message);
            }
            return false;
        }

        private bool FillFolderList(bool clearList)
        {
            try
            {
                if (clearList)
                {
                    this.ClearList();
                }

                // An empty BrowserPath makes the DirectoryInfo constructor throw, which lands in
                // the catch and returns false.
                DirectoryInfo selectedDirectory = new DirectoryInfo(BrowserPath);
                DirectoryInfo[] subDirectories = selectedDirectory.GetDirectories();

                // The go-up entry is added only after the subfolders have been read, so it sits
                // first and is absent when reading fails.
                BrowserItem goUpItem = new GoUpItem(this);
                this.ItemList.Add(goUpItem);

                foreach (DirectoryInfo directoryInfo in subDirectories)
                {
                    BrowserItem item = new ComputerFolderItem(this, directoryInfo);
                    this.ItemList.Add(item);
                }

                return true;
            }
            catch (Exception e)
            {
                GarviRo.Diagnostics.LogFile.Default.WriteLine("Computer browser: Fill folder list: Failed: {0}", e.Message);
            }
            return false;
        }

        private bool FillFileList(bool clearList)
        {
            try
            {
                if (clearList)
                {
                    this.ClearList();
                }

                DirectoryInfo selectedDirectory = new DirectoryInfo(BrowserPath);
                // Takes only the files directly in the folder; subfolders come from
                // FillFolderList.
                FileInfo[] selectedFiles = selectedDirectory.GetFiles("*", SearchOption.TopDirectoryOnly);

                foreach (FileInfo fileInfo in selectedFiles)
                {
                    BrowserItem item = new ComputerFileItem(this, fileInfo);
                    this.ItemList.Add(item);
                }
                return true;
            }
            catch (Exception e)
            {
                GarviRo.Diagnostics.LogFile.Default.WriteLine("Computer browser: Fill file list: Failed: {0}", e.Message);
            }
            return false;
        }

        #endregion
    }
}
