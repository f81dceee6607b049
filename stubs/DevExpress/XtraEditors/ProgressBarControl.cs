// Stand-in for DevExpress.XtraEditors.ProgressBarControl and its RepositoryItemProgressBar
// (DevExpress WinForms, not served by any registry): a plain ProgressBar whose Position and
// EditValue stay between Minimum and Maximum, as the DevExpress control keeps them.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ProgressBarControl : ProgressBar
    {
        private RepositoryItemProgressBar properties;

        public ProgressBarControl()
        {
            properties = new RepositoryItemProgressBar(this);
        }

        public RepositoryItemProgressBar Properties
        {
            get { return properties; }
        }

        public int Position
        {
            get { return Value; }
            set { Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        public object EditValue
        {
            get { return Position; }
            set { Position = Convert.ToInt32(value); }
        }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemProgressBar : ISupportInitialize
    {
        private ProgressBar owner;

        public RepositoryItemProgressBar(ProgressBar owner)
        {
            this.owner = owner;
        }

        public int Maximum
        {
            get { return owner.Maximum; }
            set { owner.Maximum = value; }
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
