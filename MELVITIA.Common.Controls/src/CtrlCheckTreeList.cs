/*
 * A DevExpress TreeList that draws a three-state check box beside each node, can highlight a
 * search string inside cell text, and can show a right-click popup menu. Each node's check state
 * lives in its Tag as a CheckState, and a null Tag reads as Unchecked. A left click on the select
 * image, or Space on the focused node, toggles that node. The change can spread to all descendants
 * and recompute every ancestor, raising CustomCheckChanged once per touched node or once in total,
 * depending on FireOnce. Cell painting is taken over completely so highlighted fragments can be
 * drawn in HighlightColor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraBars;

namespace MELVITIA.Common.Controls
{	
	/// <summary>
	/// 可支持"CheckBox"(可选)的"TreeList"
	/// </summary>
	public class CtrlCheckTreeList : TreeList
	{
        #region 内部类，记录高亮显示的片段

        /// <summary>
        /// One piece of a cell's text, in drawing order; IsRegular true means the normal brush is
        /// used and false means HighlightColor.
        /// </summary>
        private class WordSection
        {
            public WordSection(string section, bool isRegular)
            {
                Section = section;
                IsRegular = isRegular;
            }

            private string _section; //此段文字

            public string Section
            {
                get { return _section; }
                set { _section = value; }
            }
            private bool _isRegular;    //是否非高亮显示

            public bool IsRegular
            {
                get { return _isRegular; }
                set { _isRegular = value; }
            }
        }

        #endregion

        /// <summary>
        /// Mirrors CheckBoxes; the setter also swaps SelectImageList, which is what makes the boxes
        /// appear or disappear.
        /// </summary>
        private bool m_checkboxes = true;  //checkbox是否可见的标记
        
        /// <summary>
        /// An empty or null value turns highlighting off, because CheckTreeListCustomDrawNodeCell
        /// then draws the cell text in one piece.
        /// </summary>
        private string m_highlightText; //需要高亮显示的文字
        
        /// <summary>
        /// Raised with the node and the state it is being given; see FireOnce for how many times
        /// one user action raises it.
        /// </summary>
        public delegate void CustomCheckChangedHandler(TreeListNode node, CheckState check); // 自定义"CheckChanged"委托
		/// <summary>
		/// Returning false for a node blocks both SetNodeCheckState and SetCheckedNode from
		/// changing it.
		/// </summary>
		public delegate bool CustomCheckEnabledHandler(TreeListNode node);  // 自定义"CheckEneble"委托
		/// <summary>
		/// Lets a subscriber replace the state image index before it is used for a node.
		/// </summary>
		public delegate void CustomImageIndexHandler(TreeListNode node, ref int ImageIndex); // 自定义"ImageIndex"委托
        
        public event CustomCheckEnabledHandler CustomCheckEnabled; //自定义"CheckEneble"事件
        public event CustomImageIndexHandler CustomImageIndex;  //自定义"ImageIndex"事件
        public event CustomCheckChangedHandler CustomCheckChanged;  //自定义"NodeCheckChanged"事件
        /// <summary>
        /// Raised after the control has painted a cell; if the handler leaves Handled false, the
        /// text is drawn once more in the appearance's ForeColor.
        /// </summary>
        public event CustomDrawNodeCellEventHandler CheckedCustomDrawNodeCell; //自定义"CheckedCustomDrawNodeCell"事件

        private bool m_readOnly;

        /// <summary>
        /// When true, both check-setting paths return before touching any node or raising any
        /// event.
        /// </summary>
        public bool ReadOnly
        {
            get { return m_readOnly; }
            set { m_readOnly = value; }
        }

        private bool m_recursive = true;

        /// <summary>
        /// Only SetCheckedNode (mouse and keyboard toggles) honours this; SetNodeCheckState always
        /// updates descendants and ancestors.
        /// </summary>
        [DefaultValue(true)]
        public bool Recursive
        {
            get { return m_recursive; }
            set { m_recursive = value; }
        }

        private bool m_fireOnce = false;

        [DefaultValue(false)]
        public bool FireOnce    //新添加属性，是否只触发一次事件
        {
            get { return m_fireOnce; }
            set { m_fireOnce = value; }
        }

        private BarManager barManager;
        private Hashtable subItemList;
        private PopupMenu popupMenu;
        
		private ImageList ilState;
		
		 //必需的设计器变量。
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// The select image list shows the check box, so the mouse, key and image handlers below
        /// have to be attached here for toggling to work at all.
        /// </summary>
        public CtrlCheckTreeList()
        {
            InitializeComponent();
            this.SelectImageList = ilState;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(CheckTreeListMouseDown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(CheckTreeListKeyDown);
            this.GetSelectImage += new GetSelectImageEventHandler(CheckTreeListGetSelectImage);
            this.GetStateImage += new GetStateImageEventHandler(CheckTreeListGetStateImage);
            this.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(CheckTreeListCustomDrawNodeCell);
            m_highlightText = string.Empty;
            Recursive = true;
            this.OptionsView.ShowIndicator = false;
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(OnMouseClick);
        }

        #region 自定义右键菜单

        /// <summary>
        /// Creates the bar manager and popup menu on first use and is called before any menu item
        /// is added; it always returns true.
        /// </summary>
        private bool InitManager()
        {
            if (null == this.barManager)
            {
                this.barManager = new BarManager();
                this.barManager.Form = this;
                this.popupMenu = new DevExpress.XtraBars.PopupMenu(barManager);
            }
            if (null == this.subItemList) subItemList = new Hashtable();
            return true;
        }

        /// <summary>
        /// 右键弹出菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Until InsertButtonItem has been given a non-empty list, popupMenu is null and a
            // right click does nothing.
            if (System.Windows.Forms.MouseButtons.Right == e.Button)
            {
                if (null == popupMenu) return;
                popupMenu.ShowPopup(Cursor.Position);
            }
        }

        /// <summary>
        /// A null or empty key yields null, meaning the caller adds its buttons straight to the
        /// top-level menu. An existing key clears the submenu's links, so each call replaces that
        /// submenu's buttons rather than adding to them.
        /// </summary>
        private BarSubItem GetBarSubItem(string key)
        {
            BarSubItem subItem = null;
            if (key == string.Empty || null == key) return null;
            if (subItemList.ContainsKey(key))
            {
                subItem = (BarSubItem)subItemList[key];
                subItem.ClearLinks();
            }
            else
            {
                subItem = new BarSubItem(barManager, key);
                popupMenu.AddItem(subItem);
                subItemList.Add(key, subItem);
            }
            return subItem;
        }

        public void InsertButtonItem(string key, List<BarButtonItem> ButtonItemList)
        {
            // Returning before InitManager means an empty list never creates the menu.
            if (null == ButtonItemList) return;
            if (ButtonItemList.Count == 0) return;
            this.InitManager();
            BarSubItem subItem = this.GetBarSubItem(key);
            if (null == subItem)	//无子菜单时直接加入顶层菜单中
            {
                foreach (BarButtonItem button in ButtonItemList)
                {
                    popupMenu.AddItem(button);
                }
            }
            else
            {
                foreach (BarButtonItem button in ButtonItemList)
                {
                    subItem.AddItem(button);
                }
            }
        }

        #endregion 

        /// <summary>
        /// 新添加方法：用于再"CheckBoxes"为"TRUE"的情况下，Column的显示位置
        /// </summary>
        /// <param name="value"></param>
        public void ShowColumnCenter(bool value)
        {
            // Turning UseTextOptions on lets the header's HAlignment take effect; passing false
            // restores default alignment for every column.
            foreach (TreeListColumn col in this.Columns)
            {
                col.AppearanceHeader.Options.UseTextOptions = value; //开启"TextOptions"的权限
                if (value) col.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                else col.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Default;
            }
        }


		#region CheckEditTreeList 方法
		/// <summary>
		/// Depth-first: each child's Tag is set before its own children are visited, so the whole
		/// subtree ends with the same state.
		/// </summary>
		private void SetCheckedChildNodes(TreeListNode node, CheckState check) 
		{
			for(int i = 0; i < node.Nodes.Count; i++) 
			{
				if (CustomCheckChanged != null && !FireOnce)  
					CustomCheckChanged(node.Nodes[i], check);
				node.Nodes[i].Tag = check;
				SetCheckedChildNodes(node.Nodes[i], check);
			}
		}

		/// <summary>
		/// Works upward one level per call. The parent becomes the requested state only if every
		/// sibling's Tag already equals it; otherwise it becomes Indeterminate. The state passed on
		/// to the next level is the original request, not the parent's computed state.
		/// </summary>
		private void SetCheckedParentNodes(TreeListNode node, CheckState check) 
		{
			if(node.ParentNode != null) 
			{
				bool hasDifferentSibling = false;
				for(int i = 0; i < node.ParentNode.Nodes.Count; i++) 
				{
					// A sibling that has never been checked has a null Tag and counts as
					// Unchecked.
					CheckState state = 
						node.ParentNode.Nodes[i].Tag == null ? 
						CheckState.Unchecked:(CheckState)node.ParentNode.Nodes[i].Tag;

					if(!check.Equals(state)) 
					{
						// The flag starts false and the loop stops at the first mismatch, so this
						// always leaves it true.
						hasDifferentSibling = !hasDifferentSibling;
						break;
					}
				}
				CheckState parentCheckState = hasDifferentSibling ? CheckState.Indeterminate: check;
				if (CustomCheckChanged != null && !FireOnce) 
					CustomCheckChanged(node.ParentNode, parentCheckState);
				node.ParentNode.Tag = parentCheckState;

				this.SetCheckedParentNodes(node.ParentNode, check);
			}
		}

		public CheckState GetCheckState(TreeListNode node) 
		{
			if (node == null)
				return CheckState.Unchecked;
			if (node.Tag != null)
				return (CheckState)node.Tag;
			else 
				return CheckState.Unchecked;
        }
        /// <summary>
        /// 设置Node的CheckState
        /// </summary>
        /// <param name="node"></param>
        /// <param name="checkState"></param>
        public void SetNodeCheckState(TreeListNode node, CheckState checkState)
        {
            // Sets a state directly, such as from code, rather than toggling; the enable check and
            // ReadOnly are tested before any event is raised.
            if ((null != CustomCheckEnabled && !CustomCheckEnabled(node)) || ReadOnly) return;
            if (CustomCheckChanged != null && !FireOnce)
                CustomCheckChanged(node, checkState);
            // BeginUpdate and EndUpdate wrap the node and its relatives so the tree repaints once;
            // the finally block keeps the control from staying locked if a handler throws.
            this.BeginUpdate();
            try
            {
                node.Tag = checkState;

                this.SetCheckedChildNodes(node, checkState);
                this.SetCheckedParentNodes(node, checkState);
            }
            finally
            {
                this.EndUpdate();
            }
            if (null != CustomCheckChanged && FireOnce) CustomCheckChanged(node, checkState);
        }
        /// <summary>
        /// Toggles one node: Unchecked or Indeterminate becomes Checked, and Checked becomes
        /// Unchecked, so a partly checked parent is always checked fully on the first click.
        /// </summary>
        private void SetCheckedNode(TreeListNode node)
        {
            if ((null != CustomCheckEnabled && !CustomCheckEnabled(node)) || ReadOnly) return;
            
            CheckState checkState = GetCheckState(node);
            if (checkState == CheckState.Indeterminate || checkState == CheckState.Unchecked)
                checkState = CheckState.Checked;
            else
                checkState = CheckState.Unchecked;
            
            if (CustomCheckChanged != null && !FireOnce) 
				CustomCheckChanged(node, checkState);

			this.BeginUpdate();
			try
			{
				node.Tag = checkState;
                if (Recursive)
			    {
				    this.SetCheckedChildNodes(node, checkState);
				    this.SetCheckedParentNodes(node, checkState);
                }
			}
			finally
			{
				this.EndUpdate();
			}
			if (CustomCheckChanged != null && FireOnce) CustomCheckChanged(node, checkState);
		}
		#endregion

        #region CheckEditTreeList  事件Sub
        /// <summary>
        /// The node is appended under parentNodeId and then moved to position nodeIndex among its
        /// siblings.
        /// </summary>
        public TreeListNode InsertNode(object nodeData, int parentNodeId, int nodeIndex)
        {
			TreeListNode node = AppendNode(nodeData, parentNodeId);
			this.SetNodeIndex(node, nodeIndex);
			return node;
        }

        private void CheckTreeListKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyData == Keys.Space && null != this.FocusedNode) this.SetCheckedNode(this.FocusedNode);
        }

        private void CheckTreeListMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Only a hit on the select image, which holds the check box, toggles; a click
                // elsewhere on the row just selects as usual.
                TreeListHitInfo info = this.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
                if (info.HitInfoType == HitInfoType.SelectImage) SetCheckedNode(info.Node);
            }
        }

        /// <summary>
        /// Picks the check box picture from ilState: index 0 for Unchecked, 1 for Checked, and 2
        /// for any other state, which in practice is Indeterminate.
        /// </summary>
        private void CheckTreeListGetSelectImage(object sender, GetStateImageEventArgs e)
        {
            CheckState cs = this.GetCheckState(e.Node);
            if (cs == CheckState.Unchecked) 
                e.NodeImageIndex = 0;
            else if (cs == CheckState.Checked) 
                e.NodeImageIndex = 1;
            else 
                e.NodeImageIndex = 2;
        }

        /// <summary>
        /// With no subscriber the control's own index is kept unchanged.
        /// </summary>
        private void CheckTreeListGetStateImage(object sender, GetStateImageEventArgs e)
        {
            if (null == CustomImageIndex) return;
            int imageIndex = e.NodeImageIndex;
            CustomImageIndex(e.Node, ref imageIndex);
            e.NodeImageIndex = imageIndex;
        }
        #endregion

        #region 高亮显示
        /// <summary>
        /// 需要高亮显示的文字
        /// </summary>
        public string HighlightText
        {
            get { return m_highlightText; }
            // Refresh repaints at once so every visible cell re-runs the highlight search with the
            // new text.
            set 
            { 
                m_highlightText = value;
                this.Refresh();
            }
        }

        private Color m_highlightColor;

        /// <summary>
        /// 高亮显示的颜色
        /// </summary>
        public Color HighlightColor
        {
            get { return m_highlightColor; }
            set { m_highlightColor = value; }
        }

        #endregion

        #region DrawString宽度修正
        private const int DEFAULT_WIDTH_TRIM = 3; // DrawString时会截去最右边的一点点 

        /// <summary>
        /// Both DrawRegularText and DrawHighlightText subtract this from each measured width, which
        /// also moves the start of the next section left by the same amount.
        /// </summary>
        private readonly int WIDTH_TRIM =DEFAULT_WIDTH_TRIM;
        #endregion

        [DefaultValue(true)]
        public bool CheckBoxes
        {
            get { return m_checkboxes; }
            set { 
                m_checkboxes = value;
                if (value) this.SelectImageList = ilState;
                else this.SelectImageList = null;
            }            
        }
        /// <summary>
        /// Exposes the state image list, whose indices CustomImageIndex can adjust per node.
        /// </summary>
        public object ImageList
        {
            get { return this.StateImageList; }
            set { this.StateImageList = value; }
        }

        private void DrawRegularText(CustomDrawNodeCellEventArgs e, ref int start, string text)
        {
            Brush myBrush;
            // Text on the focused node is drawn white, and on all other nodes black, matching the
            // unhighlighted path in CheckTreeListCustomDrawNodeCell.
            if (e.Node == this.FocusedNode) 
                myBrush = new SolidBrush(System.Drawing.Color.White);
            else myBrush = new SolidBrush(System.Drawing.Color.Black);

            // The measured width is truncated and then reduced by WIDTH_TRIM. For example, 40.7
            // becomes 40 - 3 = 37, and a negative result is clamped to 0. The value of start
            // accumulates so that the next section begins where this one ended.
            int strWidth = (int)e.Graphics.MeasureString(text, e.Appearance.Font).Width - WIDTH_TRIM;
            strWidth = strWidth < 0 ? 0 : strWidth;
            // The rectangle is inset 2 pixels from the cell's left and top and is 4 pixels shorter
            // than the cell.
            Rectangle rect = new Rectangle(e.Bounds.X + 2 + start, e.Bounds.Y + 2, strWidth, e.Bounds.Height - 4);
            e.Graphics.DrawString(text, e.Appearance.Font, myBrush, rect, e.Appearance.GetStringFormat());
            myBrush.Dispose();
            start = start + strWidth;
        }

        /// <summary>
        /// Same layout as DrawRegularText, but uses HighlightColor regardless of focus.
        /// </summary>
        private void DrawHighlightText(CustomDrawNodeCellEventArgs e, ref int start, string text)
        {
            Brush myBrush = new SolidBrush(this.HighlightColor);
            
            int strWidth = (int)e.Graphics.MeasureString(text, e.Appearance.Font).Width - WIDTH_TRIM;
            strWidth = strWidth < 0 ? 0 : strWidth;
            Rectangle rect = new Rectangle(e.Bounds.X + 2 + start, e.Bounds.Y + 2, strWidth, e.Bounds.Height - 4);
            e.Graphics.DrawString(text, e.Appearance.Font, myBrush, rect, e.Appearance.GetStringFormat());
            myBrush.Dispose();
            start = start + strWidth;
        }

        /// <summary>
        /// 绘制一段字符串，高亮显示其中的一段。
        /// </summary>
        /// <param name="e"></param>
        /// <param name="text"></param>
        private void DrawLineOfString(CustomDrawNodeCellEventArgs e, string text)
        {
            // Only called when the highlight text is non-empty and occurs in the cell, so IndexOf
            // always advances. Example: text "abcab" with highlight "ab" gives highlighted "ab",
            // regular "c", highlighted "ab", and no tail because startIndex ends at 5, the text
            // length.
            List<WordSection> sections = new List<WordSection>();
            int startIndex = 0;
            int index = text.IndexOf(m_highlightText, startIndex);
            while (index != -1)
            {
                // A gap before the match becomes a regular section; startIndex is moved to the
                // match so the highlighted substring starts there.
                if (index != startIndex)
                {
                    sections.Add(new WordSection(text.Substring(startIndex, index - startIndex), true));
                    startIndex = index;
                }
                sections.Add(new WordSection(text.Substring(startIndex, m_highlightText.Length), false));
                startIndex += m_highlightText.Length;
                index = text.IndexOf(m_highlightText, startIndex);
            }
            // Any text after the last match is drawn normally.
            if (text.Length != startIndex) sections.Add(new WordSection(text.Substring(startIndex, text.Length - startIndex), true));

            // Passed by reference so each draw helper advances it by the width it used, placing
            // the sections side by side.
            int startLocation = 0;
            foreach (WordSection section in sections)
            {
                if (section.IsRegular) this.DrawRegularText(e, ref startLocation, section.Section);
                else this.DrawHighlightText(e, ref startLocation, section.Section);
            }
        }

        /// <summary>
        /// 加入自定义CustomDrawNodeCell事件，以实现高亮显示功能
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckTreeListCustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            if (null == e.Node)
                return;
            
            // Plain text is drawn 4 pixels in from the left and right edges, while sectioned text
            // starts 2 pixels in, so the two paths do not line up exactly.
            Rectangle bound = new Rectangle(e.Bounds.X + 4, e.Bounds.Y + 2, e.Bounds.Width - 8, e.Bounds.Height - 2);
            Brush myBrush;
            if (e.Node == this.FocusedNode)
                myBrush = new SolidBrush(System.Drawing.Color.White);
            else myBrush = new SolidBrush(System.Drawing.Color.Black);

            // Without a highlight string, or when the cell doesn't contain it, the whole text is
            // drawn in one call; otherwise it is split into sections.
            if (string.IsNullOrEmpty(m_highlightText) || e.CellText.IndexOf(m_highlightText) == -1)
                e.Graphics.DrawString(e.CellText, e.Appearance.Font, myBrush, bound, e.Appearance.GetStringFormat());
            else DrawLineOfString(e, e.CellText);
            myBrush.Dispose();

             if (CheckedCustomDrawNodeCell != null)
             {
                 CheckedCustomDrawNodeCell(sender, e);
                 if (e.Handled)
                     return;
                 using (Brush foreBrush = new SolidBrush(e.Appearance.ForeColor))
                     e.Graphics.DrawString(e.CellText, e.Appearance.Font, foreBrush, bound, e.Appearance.GetStringFormat());
             }
             // Marking the event handled stops the grid from painting the cell text again over the
             // custom drawing.
             e.Handled = true;
        }

		/// <summary>
		/// Loads the three check box pictures from the control's resources into ilState, with
		/// magenta drawn as transparent; the constructor then assigns this list as SelectImageList.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtrlCheckTreeList));
			this.ilState = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// ilState
			// 
			this.ilState.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilState.ImageStream")));
			this.ilState.TransparentColor = System.Drawing.Color.Magenta;
			this.ilState.Images.SetKeyName(0, "");
			this.ilState.Images.SetKeyName(1, "");
			this.ilState.Images.SetKeyName(2, "");
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
	}

}
