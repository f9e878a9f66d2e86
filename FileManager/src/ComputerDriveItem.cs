/*
 * Represents one local drive as a browser row, named by its root such as "C:\". Its icon depends
 * on the drive type, and a fixed drive that holds the system folder gets a separate OS disk icon.
 * Double-clicking makes the drive root the owner's current path and then forwards to the owner.
 * The row has an empty size column followed by the type.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace FileManager
{
    class ComputerDriveItem : BrowserItem
    {
        public ComputerDriveItem(Browser browser, DriveInfo drive) :
            base(browser, ItemTypeEnum.Drive)
        {
            Drive = drive;
            this.Name = drive.Name;
        }

        public DriveInfo Drive { get; private set; }
        
        public override ListViewItem CreateItem()
        {
            ListViewItem lvi = base.CreateItem();
            // The empty size cell keeps the type in the same column that file and folder rows use.
            lvi.SubItems.Add("");
            lvi.SubItems.Add(GetDisplayType());
            return lvi;
        }

        public override int GetImageIndex()
        {
            // Any exception while reading the drive falls back to the Unknown icon.
            try
            {
                switch (Drive.DriveType)
                {
                    case DriveType.Fixed:
                        // Compares first letters case-insensitively: a system folder of
                        // "C:\Windows\system32" and a drive named "c:\" both give "C", so the
                        // drive gets the OS disk icon.
                        if (Drive.Name.Substring(0, 1).ToUpper() == Environment.GetFolderPath(Environment.SpecialFolder.System).Substring(0, 1).ToUpper())
                            return (int)Browser.ImageEnum.OSDisk;
                        else
                            return (int)Browser.ImageEnum.FixedDisk;

                    case DriveType.Network:
                        return (int)Browser.ImageEnum.Network;

                    case DriveType.Removable:
                        return (int)Browser.ImageEnum.Removable;

                    default:
                        return (int)Browser.ImageEnum.Unknown;
                }
            }
            catch (Exception)
            {
                return (int)Browser.ImageEnum.Unknown;
            }

        }

        public override string GetDisplayType()
        {
            switch (this.ItemType)
            {
                case ItemTypeEnum.Drive:
                    // CD-ROM, RAM, no-root and unknown drive types fall through to the generic
                    // drive text.
                    switch (this.Drive.DriveType)
                    {
                        case DriveType.Fixed:
                            return Properties.Resources.FixedDrive;
                        case DriveType.Network:
                            return Properties.Resources.NetworkDrive;
                        case DriveType.Removable:
                            return Properties.Resources.RemovableDrive;
                    }
                    return Properties.Resources.Drive;
            }
            return this.ItemType.ToString();
        }

        public override void ItemDoubleClick()
        {
            // Set before forwarding so the owner reads the new path while handling the double
            // click.
            Owner.BrowserPath = Drive.Name;
            base.ItemDoubleClick();
        }
    }
}
