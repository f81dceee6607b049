/*
 * Fills and configures the tree first, then wires a text box and a menu button to it, docks both
 * in a form and runs the message loop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList.Nodes;
using MELVITIA.Common.Controls;

/// <summary>
/// One window with a CtrlCheckTreeList: a few nested districts, the text typed above the tree
/// highlighted in red, and a right-button menu whose one button checks every node.
/// </summary>
static class Program
{
    [STAThread]
    static void Main()
    {
        CtrlCheckTreeList tree = new CtrlCheckTreeList();
        tree.Dock = DockStyle.Fill;
        tree.Columns.Add().Caption = "District";
        // A parent id of -1 makes Shenzhen a top-level node, and each later call passes its
        // parent's Id to nest under it.
        TreeListNode city = tree.AppendNode(new object[] { "Shenzhen" }, -1);
        TreeListNode nanshan = tree.AppendNode(new object[] { "Nanshan" }, city.Id);
        tree.AppendNode(new object[] { "Shekou" }, nanshan.Id);
        tree.AppendNode(new object[] { "Science Park" }, nanshan.Id);
        TreeListNode futian = tree.AppendNode(new object[] { "Futian" }, city.Id);
        tree.AppendNode(new object[] { "Huaqiang" }, futian.Id);
        tree.InsertNode(new object[] { "Luohu" }, city.Id, 1);
        tree.HighlightColor = Color.Red;

        BarButtonItem checkAll = new BarButtonItem();
        checkAll.Caption = "Check all";
        checkAll.ItemClick += delegate { tree.SetNodeCheckState(city, CheckState.Checked); };
        tree.InsertButtonItem(null, new List<BarButtonItem>(new BarButtonItem[] { checkAll }));

        TextBox highlight = new TextBox();
        highlight.Dock = DockStyle.Top;
        highlight.TextChanged += delegate { tree.HighlightText = highlight.Text; };
        // The text is set after the handler is attached, so the handler runs once and the tree
        // opens with "an" highlighted.
        highlight.Text = "an";

        Form form = new Form();
        form.Text = "CtrlCheckTreeList";
        form.ClientSize = new Size(320, 240);
        // The tree is added before the text box, and docking lays out the control added last
        // first, so the box takes the top edge and the tree fills the rest.
        form.Controls.Add(tree);
        form.Controls.Add(highlight);
        Application.Run(form);
    }
}
