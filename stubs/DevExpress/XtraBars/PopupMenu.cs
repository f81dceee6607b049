// Stands in for DevExpress.XtraBars (DevExpress WinForms, not served by any registry): a popup menu
// with buttons and submenus, with the members CtrlCheckTreeList and its callers use, on a plain
// ContextMenuStrip.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        private readonly BarItem item;

        public ItemClickEventArgs(BarItem item) { this.item = item; }

        public BarItem Item { get { return item; } }
    }

    public class BarManager
    {
        private Control form;

        /// <summary>The control whose menus this manager runs.</summary>
        public Control Form { get { return form; } set { form = value; } }
    }

    public class BarItem
    {
        internal readonly ToolStripMenuItem MenuItem = new ToolStripMenuItem();

        public event ItemClickEventHandler ItemClick;

        public BarItem()
        {
            MenuItem.Click += delegate { if (ItemClick != null) ItemClick(this, new ItemClickEventArgs(this)); };
        }

        public string Caption { get { return MenuItem.Text; } set { MenuItem.Text = value; } }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarSubItem : BarItem
    {
        public BarSubItem(BarManager manager, string caption) { Caption = caption; }

        public void AddItem(BarItem item) { MenuItem.DropDownItems.Add(item.MenuItem); }

        public void ClearLinks() { MenuItem.DropDownItems.Clear(); }
    }

    public class PopupMenu
    {
        private readonly ContextMenuStrip menu = new ContextMenuStrip();

        public PopupMenu(BarManager manager) { }

        public void AddItem(BarItem item) { menu.Items.Add(item.MenuItem); }

        /// <summary>Opens the menu at a point on the screen.</summary>
        public void ShowPopup(Point point) { menu.Show(point); }
    }
}
