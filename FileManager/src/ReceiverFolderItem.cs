/*
 * A device folder in the receiver list, with a blank size column. A double-click steps into it by
 * appending its name to the owner's BrowserPath.
 */
using FileTransfer;
using System.Windows.Forms;

namespace FileManager
{
    class ReceiverFolderItem : BrowserItem
    {
        #region Constructors

        public ReceiverFolderItem(Browser browser, RemoteFileInfo folder)
            : base(browser, ItemTypeEnum.Folder)
        {
            this.Folder = folder;
            this.Name = folder.FileName;
            this.Date = folder.FileDateTime;
        }

        #endregion

        #region Public properties

        public RemoteFileInfo Folder { get; private set; }

        #endregion

        #region Public methods

        public override ListViewItem CreateItem()
        {
            ListViewItem item = base.CreateItem();
            item.SubItems.Add("");
            item.SubItems.Add(GetDisplayType());
            item.SubItems.Add(GetDisplayDate());
            return item;
        }
                
        public override int GetImageIndex()
        {
            return (int)Browser.ImageEnum.Folder;
        }

        public override void ItemDoubleClick()
        {
            // Path.Combine inserts the separator, e.g. 1 and LOGS give 1\LOGS, before the base
            // handler runs.
            this.Owner.BrowserPath = System.IO.Path.Combine(this.Owner.BrowserPath, this.Folder.FileName);
            base.ItemDoubleClick();
        }

        #endregion
    }
}
