/*
 * Exercises the three-state check tree list through a subclass that calls its protected key, mouse
 * and paint handlers directly, so no window or message loop is involved. The constructor builds
 * the same five-node tree for every test, and xUnit makes a new test instance for each one, so no
 * check state carries over between tests. Each test drives the tree by a click, the Space key or
 * SetNodeCheckState, then reads the result back through GetCheckState. The asserts cover cascading
 * to children, Indeterminate parents, the ReadOnly and CustomCheckEnabled vetoes, the FireOnce
 * event count, insertion order and the painting of highlighted text.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using MELVITIA.Common.Controls;
using Xunit;

namespace MELVITIA.Tests.Controls
{
    /// <summary>
    /// CtrlCheckTreeList on the tree Shenzhen > (Nanshan > (Shekou, Science Park), Futian), no columns
    /// unless a test adds one: each row is 20 pixels high, its check image 18 pixels in per level.
    /// </summary>
    public class CtrlCheckTreeListTests
    {
        /// <summary>Raises the keys, clicks and paints the window would.</summary>
        private class Tree : CtrlCheckTreeList
        {
            /// <summary>
            /// OnKeyDown, OnMouseDown and OnPaint are protected, so these wrappers expose them; the
            /// events reach the control's handlers straight away, not through window messages.
            /// </summary>
            public void Press(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
            /// <summary>
            /// A single left-button press at client coordinates (x, y) with zero wheel delta; only
            /// OnMouseDown is raised, with no matching mouse-up.
            /// </summary>
            public void Click(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
            /// <summary>
            /// Paints the whole client area onto any Graphics, such as one made from a bitmap, so a
            /// test can read the pixels afterwards.
            /// </summary>
            public void PaintOn(Graphics g) { OnPaint(new PaintEventArgs(g, ClientRectangle)); }
        }

        private readonly Tree tree = new Tree();
        private readonly TreeListNode city, nanshan, shekou, park, futian;

        public CtrlCheckTreeListTests()
        {
            // Parent id -1 makes Shenzhen a root, and every later node names the Id of a node
            // already appended, so the tree has to be built top-down; each node's data is an
            // object[] holding one value per column.
            city = tree.AppendNode(new object[] { "Shenzhen" }, -1);
            nanshan = tree.AppendNode(new object[] { "Nanshan" }, city.Id);
            shekou = tree.AppendNode(new object[] { "Shekou" }, nanshan.Id);
            park = tree.AppendNode(new object[] { "Science Park" }, nanshan.Id);
            futian = tree.AppendNode(new object[] { "Futian" }, city.Id);
        }

        private CheckState State(TreeListNode node) { return tree.GetCheckState(node); }

        [Fact]
        public void ClickOnCheckImageCascadesAndMakesMixedParentIndeterminate()
        {
            // With no columns and 20-pixel rows, y=30 lies in the second row (y 20 to 39), which
            // is Nanshan; x=60 is past its check image, so a click on the text must leave it
            // unchecked.
            tree.Click(60, 30);     // Nanshan's text
            Assert.Equal(CheckState.Unchecked, State(nanshan));
            // Nanshan sits on level 1, so its check image starts 18 pixels in and x=28 falls on
            // it; this click toggles the node.
            tree.Click(28, 30);     // Nanshan's check image
            Assert.Equal(CheckState.Checked, State(nanshan));
            // Checking a node checks its whole subtree, but not its sibling; Shenzhen then has one
            // checked child and one unchecked child, so it becomes Indeterminate rather than
            // Checked.
            Assert.Equal(CheckState.Checked, State(shekou));
            Assert.Equal(CheckState.Checked, State(park));
            Assert.Equal(CheckState.Unchecked, State(futian));
            Assert.Equal(CheckState.Indeterminate, State(city));
        }

        [Fact]
        public void SpaceTogglesFocusedNode()
        {
            // Setting a leaf also recomputes its ancestors: Nanshan now has one of its two
            // children checked.
            tree.SetNodeCheckState(shekou, CheckState.Checked);
            Assert.Equal(CheckState.Indeterminate, State(nanshan));
            tree.FocusedNode = nanshan;
            // Space acts on the focused node: Nanshan goes from Indeterminate to Checked and
            // cascades to Park, while the unchecked Futian keeps Shenzhen mixed.
            tree.Press(Keys.Space);
            Assert.Equal(CheckState.Checked, State(park));
            Assert.Equal(CheckState.Indeterminate, State(city));
            // A second Space unchecks Nanshan and its subtree; with no child checked anywhere,
            // Shenzhen falls back to Unchecked, not Indeterminate.
            tree.Press(Keys.Space);
            Assert.Equal(CheckState.Unchecked, State(shekou));
            Assert.Equal(CheckState.Unchecked, State(city));
        }

        [Fact]
        public void NewTreeKeepsCheckImagesAndIgnoresSpaceWithNoFocusedNode()
        {
            Tree empty = new Tree();
            // the designer writes CheckBoxes only when it differs from its default
            Assert.False(System.ComponentModel.TypeDescriptor.GetProperties(empty)["CheckBoxes"].ShouldSerializeValue(empty));
            Assert.Null(empty.FocusedNode);
            // There is no assert: the test passes as long as Space with no focused node does not
            // throw.
            empty.Press(Keys.Space);
        }

        [Fact]
        public void ReadOnlyAndCustomCheckEnabledBlockChange()
        {
            tree.ReadOnly = true;
            tree.FocusedNode = nanshan;
            tree.Press(Keys.Space);
            Assert.Equal(CheckState.Unchecked, State(nanshan));
            tree.ReadOnly = false;
            // The handler returns false only for Nanshan, so its change is vetoed even through
            // SetNodeCheckState, while Futian can still be checked.
            tree.CustomCheckEnabled += node => node != nanshan;
            tree.SetNodeCheckState(nanshan, CheckState.Checked);
            Assert.Equal(CheckState.Unchecked, State(nanshan));
            tree.SetNodeCheckState(futian, CheckState.Checked);
            Assert.Equal(CheckState.Checked, State(futian));
        }

        [Fact]
        public void FireOnceRaisesCustomCheckChangedOnce()
        {
            int calls = 0;
            // Toggling Nanshan also changes its two children and Shenzhen, yet with FireOnce set
            // the handler must run exactly once.
            tree.FireOnce = true;
            tree.CustomCheckChanged += (node, check) => calls++;
            tree.FocusedNode = nanshan;
            tree.Press(Keys.Space);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void InsertNodePutsNodeAtItsIndex()
        {
            // Index 1 places Luohu between Nanshan and Futian and pushes Futian to index 2.
            TreeListNode luohu = tree.InsertNode(new object[] { "Luohu" }, city.Id, 1);
            Assert.Same(nanshan, city.Nodes[0]);
            Assert.Same(luohu, city.Nodes[1]);
            Assert.Same(futian, city.Nodes[2]);
        }

        [Fact]
        public void HighlightSplitsCellTextIntoSections()
        {
            // One column adds a 20-pixel header, so Nanshan's row moves down to y 40 to 59.
            tree.Columns.Add();
            tree.HighlightColor = Color.Red;
            tree.HighlightText = "an";
            tree.Size = new Size(200, 120);
            string seen = "";   // Nanshan's row (under the header and Shenzhen), column by column: d dark, r red
            using (Bitmap bitmap = new Bitmap(200, 120))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    tree.PaintOn(g);
                }
                // Each pixel column of the band is classed as red if any pixel in it is strongly
                // red, otherwise as dark if any pixel is dark; a class equal to the previous
                // letter is not appended again, so seen records the order of the red and dark
                // stretches from left to right.
                for (int x = 0; x < 200; x++)
                {
                    char kind = ' ';
                    for (int y = 40; y < 60; y++)
                    {
                        Color p = bitmap.GetPixel(x, y);
                        if (p.R > 200 && p.G < 80 && p.B < 80) kind = 'r';
                        else if (kind == ' ' && p.R < 100 && p.G < 100 && p.B < 100) kind = 'd';
                    }
                    if (kind != ' ' && (seen.Length == 0 || seen[seen.Length - 1] != kind)) seen += kind;
                }
            }
            Assert.Equal("drdr", seen);     // N, an, sh, an
        }
    }
}
