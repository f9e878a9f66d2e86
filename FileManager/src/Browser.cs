/*
 * Shows one folder's contents for a receiver or PC side in a WinForms ListView and writes that
 * folder's display name into a text box. Derived browsers fill ItemList. PopulateListView turns
 * each BrowserItem into a row through the item's CreateItem and appends it. PopulateListView never
 * clears the view, so a reload has to call ClearList first, refill ItemList, then call
 * PopulateListView; otherwise rows pile up. Items change BrowserPath and then call back into the
 * owning browser's ItemDoubleClick.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FileManager
{
    class Browser
    {
        public enum DeviceTypeEnum
        {
            Receiver,
            PC
        }

        /// <summary>
        /// Items cast these values to int and use them as ListView ImageIndex values (Unknown = 0
        /// through MyDocuments = 9), so reordering or inserting members changes which icon each row
        /// shows.
        /// </summary>
        public enum ImageEnum
        {
            Unknown,
            Parent,
            OSDisk,
            FixedDisk,
            Network,
            Removable,
            Folder,
            File,
            Desktop,
            MyDocuments
        }

        /// <summary>
        /// ItemList starts empty and BrowserPath stays null until an item or caller sets it.
        /// </summary>
        public Browser(ListView listView, TextBox localPathTextBox, DeviceTypeEnum type)
        {
            FileListView = listView;
            LocalPathTextBox = localPathTextBox;
            DeviceType = type;
            
            ItemList = new List<BrowserItem>();
        }

        public DeviceTypeEnum DeviceType { get; private set; }
        
        protected List<BrowserItem> ItemList { get; private set; }
        protected ListView FileListView { get; private set; }
        /// <summary>
        /// Drive, folder and special-folder items write this before forwarding a double click, so
        /// the owner sees the new location when handling it.
        /// </summary>
        public string BrowserPath { get; set; }
        protected TextBox LocalPathTextBox { get; private set; }

        public virtual string DisplayFolderName
        {
            get { return GetDisplayFolderName(BrowserPath); }
        }

        /// <summary>
        /// Maps a system path to the text shown in the path box; the base version returns the path
        /// unchanged.
        /// </summary>
        public virtual string GetDisplayFolderName(string systemName)
        {
            return systemName;
        }

        public virtual void Start()
        {

        }

        public virtual void ItemDoubleClick(BrowserItem item)
        {

        }

        public virtual void ItemClick(BrowserItem item)
        {

        }

        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Returns false and leaves the view and text box untouched when there are no items. If
        /// CreateItem throws partway, the rows added so far stay in the view, the text box keeps
        /// its old text, and false is returned.
        /// </summary>
        protected bool PopulateListView()
        {
            try
            {
                if (ItemList.Count == 0) return false;

                ListViewItem item = null;
                foreach (BrowserItem browserItem in ItemList)
                {
                    item = browserItem.CreateItem();
                    FileListView.Items.Add(item);
                }
                // The path box is updated only after every row is added, so it changes only on a
                // full success.
                LocalPathTextBox.Text = DisplayFolderName;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clears both collections together so ItemList and the rows in the view stay in step.
        /// </summary>
        protected void ClearList()
        {
            ItemList.Clear();
            FileListView.Items.Clear();
        }
    }
}
