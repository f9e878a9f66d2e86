/*
 * A device file shown in the receiver list, with name, size and date copied from its
 * RemoteFileInfo when it is built; they appear as size, type and date columns.
 */
using FileTransfer;
using System.IO;
using System.Windows.Forms;

namespace FileManager
{
    class ReceiverFileItem : BrowserItem
    {
        #region Constructors

        public ReceiverFileItem(Browser browser, RemoteFileInfo file)
            : base(browser, ItemTypeEnum.File)
        {
            this.File = file;
            this.Name = file.FileName;
            this.Size = file.FileSize;
            this.Date = file.FileDateTime;
        }

        #endregion

        #region Public properties

        public RemoteFileInfo File { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// The columns follow the name column in the order size, type, date.
        /// </summary>
        public override ListViewItem CreateItem()
        {
            ListViewItem item = base.CreateItem();
            item.SubItems.Add(GetDisplaySize());
            item.SubItems.Add(GetDisplayType());
            item.SubItems.Add(GetDisplayDate());
            return item;
        }

        /// <summary>
        /// Only the last part of the name is shown; for example, 1\LOGS\A.LOG shows A.LOG.
        /// </summary>
        public override string GetDisplayName()
        {
            return Path.GetFileName(this.Name);
        }
                
        public override int GetImageIndex()
        {
            return (int)Browser.ImageEnum.File;
        }

        #endregion
    }
}
