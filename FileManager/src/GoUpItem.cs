/*
 * A '..' entry whose double-click drops the last part of its browser's path, e.g. C:\Data becomes
 * C:\ and 1\LOGS becomes 1, then passes on to the base handler.
 */
using System.IO;
using System.Windows.Forms;

namespace FileManager
{
    class GoUpItem : BrowserItem
    {
        public GoUpItem(Browser browser)
            : base(browser, ItemTypeEnum.Parent)
        {
            Name = "..";
        }

        public override ListViewItem CreateItem()
        {
            return base.CreateItem();
        }

        public override int GetImageIndex()
        {
            return (int)Browser.ImageEnum.Parent;
        }

        public override void ItemDoubleClick()
        {
            this.Owner.BrowserPath = Path.GetDirectoryName(this.Owner.BrowserPath);
            base.ItemDoubleClick();
        }
    }
}
