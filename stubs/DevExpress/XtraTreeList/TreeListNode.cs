// Stands in for DevExpress.XtraTreeList.Nodes and .Columns (DevExpress WinForms, not served by any
// registry): a node and a column of the TreeList stand-in, with the members their callers use.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNodes : List<TreeListNode>
    {
    }

    public class TreeListNode
    {
        private readonly int id;
        private readonly object data;
        private readonly TreeListNode parentNode;
        private readonly TreeListNodes nodes = new TreeListNodes();
        private object tag;

        internal TreeListNode(int id, object data, TreeListNode parentNode)
        {
            this.id = id;
            this.data = data;
            this.parentNode = parentNode;
        }

        public int Id { get { return id; } }
        public TreeListNodes Nodes { get { return nodes; } }
        public TreeListNode ParentNode { get { return parentNode; } }
        public object Tag { get { return tag; } set { tag = value; } }

        /// <summary>The node's value in a column: nodeData is an object[] of column values.</summary>
        internal string GetDisplayText(int column)
        {
            object[] values = data as object[];
            if (values == null) return column == 0 ? Convert.ToString(data) : "";
            return column < values.Length ? Convert.ToString(values[column]) : "";
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumnCollection : List<TreeListColumn>
    {
        public TreeListColumn Add()
        {
            TreeListColumn column = new TreeListColumn();
            base.Add(column);
            return column;
        }
    }

    public class TreeListColumn
    {
        private string caption;
        private readonly AppearanceObject appearanceHeader = new AppearanceObject(SystemFonts.DefaultFont, SystemColors.ControlText);

        public string Caption { get { return caption; } set { caption = value; } }
        public AppearanceObject AppearanceHeader { get { return appearanceHeader; } }
    }
}
