// Stands in for DevExpress.XtraTreeList.TreeList (DevExpress WinForms, not served by any registry):
// the members CtrlCheckTreeList calls, on a plain Control. Every node shows expanded, one row each:
// the select image (asked for through GetSelectImage), the state image (GetStateImage), then the
// cells, each drawn by CustomDrawNodeCell unless a handler sets Handled.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public delegate void GetSelectImageEventHandler(object sender, GetStateImageEventArgs e);
    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);

    public enum HitInfoType { None, Cell, SelectImage }

    public class GetStateImageEventArgs : EventArgs
    {
        private readonly TreeListNode node;
        private int nodeImageIndex = -1;

        public GetStateImageEventArgs(TreeListNode node) { this.node = node; }

        public TreeListNode Node { get { return node; } }
        /// <summary>The image to draw; -1 draws none.</summary>
        public int NodeImageIndex { get { return nodeImageIndex; } set { nodeImageIndex = value; } }
    }

    public class CustomDrawNodeCellEventArgs : EventArgs
    {
        private readonly Graphics graphics;
        private readonly Rectangle bounds;
        private readonly AppearanceObject appearance;
        private readonly TreeListNode node;
        private readonly string cellText;
        private bool handled;

        public CustomDrawNodeCellEventArgs(Graphics graphics, Rectangle bounds, AppearanceObject appearance, TreeListNode node, string cellText)
        {
            this.graphics = graphics;
            this.bounds = bounds;
            this.appearance = appearance;
            this.node = node;
            this.cellText = cellText;
        }

        public Graphics Graphics { get { return graphics; } }
        public Rectangle Bounds { get { return bounds; } }
        public AppearanceObject Appearance { get { return appearance; } }
        public TreeListNode Node { get { return node; } }
        public string CellText { get { return cellText; } }
        /// <summary>True when the handler has drawn the cell itself.</summary>
        public bool Handled { get { return handled; } set { handled = value; } }
    }

    public class TreeListHitInfo
    {
        private readonly TreeListNode node;
        private readonly HitInfoType hitInfoType;

        public TreeListHitInfo(TreeListNode node, HitInfoType hitInfoType)
        {
            this.node = node;
            this.hitInfoType = hitInfoType;
        }

        public TreeListNode Node { get { return node; } }
        public HitInfoType HitInfoType { get { return hitInfoType; } }
    }

    public class TreeListOptionsView
    {
        private bool showIndicator = true;

        /// <summary>The stand-in draws no indicator column either way.</summary>
        public bool ShowIndicator { get { return showIndicator; } set { showIndicator = value; } }
    }

    public class TreeList : Control, ISupportInitialize
    {
        private const int RowHeight = 20;
        private const int LevelIndent = 18;

        private readonly TreeListNodes nodes = new TreeListNodes();
        private readonly List<TreeListNode> byId = new List<TreeListNode>();
        private readonly TreeListColumnCollection columns = new TreeListColumnCollection();
        private readonly TreeListOptionsView optionsView = new TreeListOptionsView();
        private TreeListNode focusedNode;
        private object selectImageList;
        private object stateImageList;

        public event GetSelectImageEventHandler GetSelectImage;
        public event GetStateImageEventHandler GetStateImage;
        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;

        public TreeList()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Window;
        }

        public TreeListNodes Nodes { get { return nodes; } }
        public TreeListColumnCollection Columns { get { return columns; } }
        public TreeListOptionsView OptionsView { get { return optionsView; } }
        public TreeListNode FocusedNode { get { return focusedNode; } set { focusedNode = value; Invalidate(); } }
        /// <summary>An ImageList holding the check images, or null for none.</summary>
        public object SelectImageList { get { return selectImageList; } set { selectImageList = value; Invalidate(); } }
        /// <summary>An ImageList holding the state images, or null for none.</summary>
        public object StateImageList { get { return stateImageList; } set { stateImageList = value; Invalidate(); } }

        /// <summary>Adds a node as the last child of the node with id parentNodeId (-1: the top level).</summary>
        public TreeListNode AppendNode(object nodeData, int parentNodeId)
        {
            TreeListNode parent = parentNodeId < 0 ? null : byId[parentNodeId];
            TreeListNode node = new TreeListNode(byId.Count, nodeData, parent);
            byId.Add(node);
            (parent == null ? nodes : parent.Nodes).Add(node);
            Invalidate();
            return node;
        }

        /// <summary>Moves the node to index among its siblings (past the end: last).</summary>
        public void SetNodeIndex(TreeListNode node, int index)
        {
            TreeListNodes siblings = node.ParentNode == null ? nodes : node.ParentNode.Nodes;
            siblings.Remove(node);
            siblings.Insert(Math.Min(index, siblings.Count), node);
            Invalidate();
        }

        /// <summary>
        /// BeginUpdate does nothing in this stub, so each change made before EndUpdate still
        /// repaints; in DevExpress it holds off repainting until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate() { }

        public void EndUpdate() { Invalidate(); }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }

        /// <summary>
        /// This stub reports only None, Cell and SelectImage: a click on a column header gives None
        /// and a click on the state image gives Cell, where DevExpress reports Column and
        /// StateImage.
        /// </summary>
        public TreeListHitInfo CalcHitInfo(Point point)
        {
            List<TreeListNode> rows = Rows();
            int row = (point.Y - HeaderHeight) / RowHeight;
            if (point.Y < HeaderHeight || row >= rows.Count) return new TreeListHitInfo(null, HitInfoType.None);
            int x = 2 + Level(rows[row]) * LevelIndent;
            ImageList images = selectImageList as ImageList;
            bool onImage = images != null && point.X >= x && point.X < x + images.ImageSize.Width;
            return new TreeListHitInfo(rows[row], onImage ? HitInfoType.SelectImage : HitInfoType.Cell);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            TreeListNode node = CalcHitInfo(e.Location).Node;
            if (node != null) FocusedNode = node;
            base.OnMouseDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int width = columns.Count == 0 ? 0 : ClientSize.Width / columns.Count;
            for (int i = 0; i < columns.Count; i++)
            {
                Rectangle header = new Rectangle(i * width, 0, width, RowHeight);
                ControlPaint.DrawButton(g, header, ButtonState.Normal);
                AppearanceObject look = columns[i].AppearanceHeader;
                g.DrawString(columns[i].Caption, look.Font, SystemBrushes.ControlText, Rectangle.Inflate(header, -4, 0), look.GetStringFormat());
            }
            List<TreeListNode> rows = Rows();
            for (int r = 0; r < rows.Count; r++)
            {
                TreeListNode node = rows[r];
                int y = HeaderHeight + r * RowHeight;
                bool focused = node == focusedNode;
                if (focused) g.FillRectangle(SystemBrushes.Highlight, 0, y, ClientSize.Width, RowHeight);
                int x = 2 + Level(node) * LevelIndent;
                GetStateImageEventArgs select = new GetStateImageEventArgs(node), state = new GetStateImageEventArgs(node);
                if (GetSelectImage != null) GetSelectImage(this, select);
                if (GetStateImage != null) GetStateImage(this, state);
                x = DrawImage(g, selectImageList as ImageList, select.NodeImageIndex, x, y);
                x = DrawImage(g, stateImageList as ImageList, state.NodeImageIndex, x, y);
                AppearanceObject appearance = new AppearanceObject(Font, focused ? SystemColors.HighlightText : ForeColor);
                for (int i = 0; i < columns.Count; i++)
                {
                    int left = i == 0 ? x : i * width;
                    Rectangle bounds = new Rectangle(left, y, (i + 1) * width - left, RowHeight);
                    CustomDrawNodeCellEventArgs args = new CustomDrawNodeCellEventArgs(g, bounds, appearance, node, node.GetDisplayText(i));
                    if (CustomDrawNodeCell != null) CustomDrawNodeCell(this, args);
                    if (!args.Handled)
                        g.DrawString(args.CellText, Font, new SolidBrush(appearance.ForeColor), bounds, appearance.GetStringFormat());
                }
            }
            base.OnPaint(e);
        }

        /// <summary>Draws image index of the list at x (none for -1) and returns where the next part starts.</summary>
        private int DrawImage(Graphics g, ImageList images, int index, int x, int y)
        {
            if (images == null) return x;
            if (index >= 0 && index < images.Images.Count)
                images.Draw(g, x, y + (RowHeight - images.ImageSize.Height) / 2, index);
            return x + images.ImageSize.Width + 2;
        }

        private int HeaderHeight { get { return columns.Count == 0 ? 0 : RowHeight; } }

        private static int Level(TreeListNode node)
        {
            return node.ParentNode == null ? 0 : Level(node.ParentNode) + 1;
        }

        /// <summary>The nodes in the order they show, one row each.</summary>
        private List<TreeListNode> Rows()
        {
            List<TreeListNode> rows = new List<TreeListNode>();
            AddRows(nodes, rows);
            return rows;
        }

        private static void AddRows(TreeListNodes level, List<TreeListNode> rows)
        {
            foreach (TreeListNode node in level)
            {
                rows.Add(node);
                AddRows(node.Nodes, rows);
            }
        }
    }
}
