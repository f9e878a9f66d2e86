/*
 * A device drive shown in the receiver list. Its raw drive name is kept as Name and becomes the
 * new BrowserPath on double-click, while the text shown comes from the owner's
 * GetDisplayFolderName. The row has a blank size column and a type label, and the icon follows the
 * drive type.
 */
using FileTransfer;
using System;
using System.Windows.Forms;

namespace FileManager
{
    class ReceiverDriveItem : BrowserItem
    {
        #region Constructors

        public ReceiverDriveItem(Browser browser, RemoteDriveInfo drive)
            : base(browser, ItemTypeEnum.Drive)
        {
            this.Drive = drive;
            this.Name = drive.Name;
        }

        #endregion

        #region Public properties

        public RemoteDriveInfo Drive { get; private set; }

        #endregion

        #region Public methods

        public override ListViewItem CreateItem()
        {
            ListViewItem item = base.CreateItem();
            item.SubItems.Add("");
            item.SubItems.Add(GetDisplayType());
            return item;
        }

        public override int GetImageIndex()
        {
            // Drive types other than fixed and removable fall back to the fixed-disk icon.
            switch (Drive.DriveType)
            {
                case RemoteDriveTypeEnum.Fixed:
                    return (int)Browser.ImageEnum.FixedDisk;
                case RemoteDriveTypeEnum.Removable:
                    return (int)Browser.ImageEnum.Removable;
            }

            return (int)Browser.ImageEnum.FixedDisk;
        }

        public override string GetDisplayName()
        {
            return Owner.GetDisplayFolderName(Drive.Name);
        }

        /// <summary>
        /// Picks a type label by ItemType; for a drive, the drive type decides, with a generic
        /// drive label for types other than fixed and removable.
        /// </summary>
        public override string GetDisplayType()
        {
            switch (ItemType)
            {
                case ItemTypeEnum.Drive:
                    {
                        switch (Drive.DriveType)
                        {
                            case RemoteDriveTypeEnum.Fixed:
                                return Properties.Resources.FixedDrive;
                            case RemoteDriveTypeEnum.Removable:
                                return Properties.Resources.RemovableDrive;
                        }
                        return Properties.Resources.Drive;
                    }
                case ItemTypeEnum.Folder:
                    return Properties.Resources.FileFolder;
                case ItemTypeEnum.File:
                    // Extensions are compared in upper case; for example, a.log gives .LOG and the
                    // log-file label, while a.txt gives TXT in the generic format.
                    string extension = System.IO.Path.GetExtension(this.Name).ToUpper();
                    switch (extension)
                    {
                        case "":
                            return Properties.Resources.File;
                        case ".EXE":
                            return Properties.Resources.ExeFile;
                        case ".LOG":
                            return Properties.Resources.LogFile;
                        default:
                            return string.Format(Properties.Resources.ExtensionFile, extension.TrimStart('.'));
                    }
                default:
                    return this.ItemType.ToString();
            }
        }

        public override void ItemDoubleClick()
        {
            // The raw name, not the display label, becomes the path sent to the device.
            Owner.BrowserPath = Drive.Name;
            base.ItemDoubleClick();
        }

        #endregion
    }
}
