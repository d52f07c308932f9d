namespace daldenia.PSResourceLib.Controls
{
	partial class PSTabHeader
	{
		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PSTabHeader
			// 
			this.Name = "PSTabHeader";
			this.Size = new System.Drawing.Size(393, 32);
			this.ResumeLayout(false);
		}

		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
