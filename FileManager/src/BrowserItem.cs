/*
 * Base entry for a Browser: it holds name, size, date and item type, and builds the ListViewItem
 * for one row. The row's Tag points back to the item, so UI handlers can get the BrowserItem back
 * from a clicked row and call its ItemDoubleClick. That call is forwarded to the owning Browser.
 * Subclasses override the icon, the type text and the extra column subitems.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace FileManager
{
    class BrowserItem
    {
        /// <summary>
        /// Name starts empty and Size starts at 0; Date keeps its default DateTime value unless a
        /// subclass sets it.
        /// </summary>
        public BrowserItem(Browser browser, ItemTypeEnum type)
        {
            this.Owner = browser;
            this.ItemType = type;
            this.Name = string.Empty;
            this.Size = 0;
        }

        public Browser Owner {get; private set;}
        public ItemTypeEnum ItemType { get; private set; }
        public DateTime Date { get; protected set; }
        public string Name { get; protected set; }
        public long Size { get; protected set; }

        public virtual ListViewItem CreateItem()
        {
            ListViewItem lvi = new ListViewItem();
            lvi.Text = GetDisplayName();
            lvi.ImageIndex = GetImageIndex();
            // Links the row back to this item so event handlers can recover it from the ListView.
            lvi.Tag = this;
            return lvi;
        }

        public virtual void ItemDoubleClick()
        {
            Owner.ItemDoubleClick(this);
        }

        public virtual int GetImageIndex()
        {
            return (int)Browser.ImageEnum.Unknown;
        }

        public virtual string GetDisplayName()
        {
            return Name;
        }

        public virtual string GetDisplaySize()
        {
            // N0 adds group separators and no decimals, e.g. 1234567 becomes "1,234,567" under an
            // en-US culture.
            return Size.ToString("N0");
        }

        public virtual string GetDisplayType()
        {
            switch (this.ItemType)
            {
                case ItemTypeEnum.Drive:
                    return Properties.Resources.Drive;
                case ItemTypeEnum.Folder:
                    return Properties.Resources.FileFolder;
                case ItemTypeEnum.File:
                    // For "report.txt" this yields ".TXT", then "TXT" after trimming the dot. A
                    // name with no extension gives an empty extension.
                    string extension = Path.GetExtension(this.Name).ToUpper();
                    return string.Format(Properties.Resources.ExtensionFile, extension.TrimStart(new char[] { '.' }));
            }
            // Item types without a case fall back to the enum member name.
            return this.ItemType.ToString();
        }

        public virtual string GetDisplayDate()
        {
            return Date.ToString();
        }
    }
}
