/*
 * Represents a special folder such as Desktop, Personal or MyPictures as a browser row. Its name
 * is the last segment of the folder's path, e.g. "Desktop" from "C:\Users\Public\Desktop". Icon
 * and type text are chosen per folder kind, and the type text uses the enum names rather than
 * resources. A double click replaces the owner's path with the folder's full path rather than
 * combining with it.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace FileManager
{
    class ComputerSpecialFolderItem : BrowserItem
    {
        public ComputerSpecialFolderItem(Browser browser, Environment.SpecialFolder specialFolderType) :
            base(browser, ItemTypeEnum.SpecialFolder)
        {
            SpecialFolderType = specialFolderType;
            this.Name = Path.GetFileName(Environment.GetFolderPath(SpecialFolderType));
        }

        public Environment.SpecialFolder SpecialFolderType { get; private set; }

        public override ListViewItem CreateItem()
        {
            ListViewItem lvi = base.CreateItem();
            // Only an empty size cell and the type are added; no date column.
            lvi.SubItems.Add("");
            lvi.SubItems.Add(GetDisplayType());
            return lvi;
        }

        public override int GetImageIndex()
        {
            switch (SpecialFolderType)
            {
                case Environment.SpecialFolder.Desktop:
                    return (int)Browser.ImageEnum.Desktop;
                case Environment.SpecialFolder.Personal:
                    return (int)Browser.ImageEnum.MyDocuments;
                case Environment.SpecialFolder.MyPictures:
                    // MyPictures has no dedicated icon and uses the plain folder image.
                    return (int)Browser.ImageEnum.Folder;
                    
                default:
                    return (int)Browser.ImageEnum.Unknown;
            }
        }

        public override string GetDisplayType()
        {
            switch (this.ItemType)
            {
                case ItemTypeEnum.SpecialFolder:
                    switch (this.SpecialFolderType)
                    {
                        case Environment.SpecialFolder.Desktop:
                            return Environment.SpecialFolder.Desktop.ToString();
                        case Environment.SpecialFolder.Personal:
                            // Shows the enum name, so Personal appears as "Personal".
                            return Environment.SpecialFolder.Personal.ToString();
                        case Environment.SpecialFolder.MyPictures:
                            return Environment.SpecialFolder.MyPictures.ToString();
                    }
                    // Special folders other than the three handled get the generic drive text.
                    return Properties.Resources.Drive;
            }
            return this.ItemType.ToString();
        }

        public override void ItemDoubleClick()
        {
            // Set before forwarding so the owner reads the new absolute path while handling the
            // double click.
            Owner.BrowserPath = Environment.GetFolderPath(SpecialFolderType);
            base.ItemDoubleClick();
        }
    }
}
