/*
 * Represents one subfolder as a browser row, with an empty size column, type and date. Size stays
 * 0. Double-clicking descends into the folder by extending the owner's current path before
 * forwarding.
 */
using System.Windows.Forms;
using System.IO;

namespace FileManager
{
    class ComputerFolderItem : BrowserItem
    {
        public ComputerFolderItem(Browser browser, DirectoryInfo directory) :
            base(browser, ItemTypeEnum.Folder)
        {
            Directory = directory;
            this.Name = directory.Name;
            this.Date = directory.LastWriteTime;
        }

        public DirectoryInfo Directory { get; private set; }

        public override ListViewItem CreateItem()
        {
            ListViewItem lvi = base.CreateItem();
            // add new subitems
            lvi.SubItems.Add("");
            lvi.SubItems.Add(GetDisplayType());
            lvi.SubItems.Add(GetDisplayDate());
            return lvi;
        }

        public override int GetImageIndex()
        {
            return (int)Browser.ImageEnum.Folder;
        }

        public override void ItemDoubleClick()
        {
            // For example, "C:\Users" combined with "Public" gives "C:\Users\Public". Path.Combine
            // throws if the owner's path is still null.
            Owner.BrowserPath = Path.Combine(Owner.BrowserPath, Directory.Name);
            base.ItemDoubleClick();
        }
    }
}
