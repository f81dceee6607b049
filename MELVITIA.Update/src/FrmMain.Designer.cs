namespace MELVITIA.Update
{
    partial class FrmMain
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.prgDownLoad = new DevExpress.XtraEditors.ProgressBarControl();
            this.lblStepName = new DevExpress.XtraEditors.LabelControl();
            this.lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.updateTime = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.prgStep = new DevExpress.XtraEditors.ProgressBarControl();
            this.lblDownLoadTitle = new DevExpress.XtraEditors.LabelControl();
            this.downLoadTime = new System.Windows.Forms.Timer(this.components);
            this.chkAutoRun = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.prgDownLoad.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.prgStep.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoRun.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // prgDownLoad
            // 
            this.prgDownLoad.EditValue = 2;
            this.prgDownLoad.Location = new System.Drawing.Point(12, 43);
            this.prgDownLoad.Name = "prgDownLoad";
            this.prgDownLoad.Size = new System.Drawing.Size(358, 18);
            this.prgDownLoad.TabIndex = 0;
            // 
            // lblStepName
            // 
            this.lblStepName.Location = new System.Drawing.Point(12, 67);
            this.lblStepName.Name = "lblStepName";
            this.lblStepName.Size = new System.Drawing.Size(24, 14);
            this.lblStepName.TabIndex = 1;
            this.lblStepName.Text = "安装";
            // 
            // lblTitle
            // 
            this.lblTitle.Location = new System.Drawing.Point(126, 67);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(0, 14);
            this.lblTitle.TabIndex = 2;
            // 
            // updateTime
            // 
            this.updateTime.Interval = 500;
            this.updateTime.Tick += new System.EventHandler(this.updateTimer_Tick);
            // 
            // timer2
            // 
            this.timer2.Interval = 1000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // prgStep
            // 
            this.prgStep.Location = new System.Drawing.Point(12, 87);
            this.prgStep.Name = "prgStep";
            this.prgStep.Size = new System.Drawing.Size(358, 18);
            this.prgStep.TabIndex = 3;
            // 
            // lblDownLoadTitle
            // 
            this.lblDownLoadTitle.Location = new System.Drawing.Point(12, 23);
            this.lblDownLoadTitle.Name = "lblDownLoadTitle";
            this.lblDownLoadTitle.Size = new System.Drawing.Size(48, 14);
            this.lblDownLoadTitle.TabIndex = 4;
            this.lblDownLoadTitle.Text = "正在下载";
            // 
            // downLoadTime
            // 
            this.downLoadTime.Interval = 30000;
            this.downLoadTime.Tick += new System.EventHandler(this.downLoadTime_Tick);
            // 
            // chkAutoRun
            // 
            this.chkAutoRun.EditValue = true;
            this.chkAutoRun.Location = new System.Drawing.Point(225, 115);
            this.chkAutoRun.Name = "chkAutoRun";
            this.chkAutoRun.Properties.Caption = "更新完成自动启动程序";
            this.chkAutoRun.Size = new System.Drawing.Size(145, 19);
            this.chkAutoRun.TabIndex = 5;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(382, 146);
            this.Controls.Add(this.chkAutoRun);
            this.Controls.Add(this.lblDownLoadTitle);
            this.Controls.Add(this.prgStep);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblStepName);
            this.Controls.Add(this.prgDownLoad);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "自动更新";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.prgDownLoad.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.prgStep.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkAutoRun.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.ProgressBarControl prgDownLoad;
        private DevExpress.XtraEditors.LabelControl lblStepName;
        private DevExpress.XtraEditors.LabelControl lblTitle;
        private System.Windows.Forms.Timer updateTime;
        private System.Windows.Forms.Timer timer2;
        private DevExpress.XtraEditors.ProgressBarControl prgStep;
        private DevExpress.XtraEditors.LabelControl lblDownLoadTitle;
        private System.Windows.Forms.Timer downLoadTime;
        private DevExpress.XtraEditors.CheckEdit chkAutoRun;

    }
}
