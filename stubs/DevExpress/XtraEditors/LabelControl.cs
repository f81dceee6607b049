// Stand-in for DevExpress.XtraEditors.LabelControl (DevExpress WinForms, not served by any
// registry): a plain Label that sizes itself to its text, as the DevExpress label does.
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class LabelControl : Label
    {
        public LabelControl()
        {
            AutoSize = true;
        }
    }
}
