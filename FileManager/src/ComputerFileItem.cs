/*
 * Represents one file as a browser row. Name, length and last write time are copied once at
 * construction, so later changes on disk show up only when the item is recreated. The row's
 * columns are size, type and date, and a double click is just forwarded to the owner.
 */
using System.Windows.Forms;
using System.IO;

namespace FileManager
{
    class ComputerFileItem : BrowserItem
    {
        public ComputerFileItem(Browser browser, FileInfo file) :
            base(browser, ItemTypeEnum.File)
        {
            File = file;
            this.Name = file.Name;
            this.Size = file.Length;
            this.Date = file.LastWriteTime;
        }

        public FileInfo File { get; private set; }

        public override ListViewItem CreateItem()
        {
            ListViewItem lvi = base.CreateItem();
            // add new subitems
            lvi.SubItems.Add(GetDisplaySize());
            lvi.SubItems.Add(GetDisplayType());
            lvi.SubItems.Add(GetDisplayDate());
            return lvi;
        }

        public override int GetImageIndex()
        {
            return (int)Browser.ImageEnum.File;
        }
    }


}
