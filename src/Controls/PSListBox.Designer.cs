namespace daldenia.PSResourceLib.Controls
{
    partial class PSListBox
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナで生成されたコード

        private void InitializeComponent()
        {
            this.vScrollBar = new PSVScrollBar();
            this.SuspendLayout();
            // 
            // vScrollBar
            // 
            this.vScrollBar.LargeChange = 0;
            this.vScrollBar.Location = new System.Drawing.Point(164, 9);
            this.vScrollBar.Margin = new System.Windows.Forms.Padding(0);
            this.vScrollBar.Maximum = 0;
            this.vScrollBar.Minimum = 0;
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(24, 149);
            this.vScrollBar.SmallChange = 0;
            this.vScrollBar.TabIndex = 0;
            this.vScrollBar.Value = 0;
            this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
            // 
            // PSListBox
            // 
            this.Controls.Add(this.vScrollBar);
            this.Name = "PSListBox";
            this.Size = new System.Drawing.Size(199, 166);
            this.ResumeLayout(false);
        }

        #endregion

        private PSVScrollBar vScrollBar;
    }
}
