/*
 * A fixed-size dialog centred on screen and built entirely in InitializeComponent; buttonOK is
 * also the AcceptButton, so pressing Enter closes it just as a click does.
 */
using System;
using System.Windows.Forms;

namespace AD_Users
{
	/// <summary>
	/// The About window: the program's name, maker and version, and a button that closes it.
	/// </summary>
	public class FormAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelAbout;
		private System.Windows.Forms.Button buttonOK;

		public FormAbout()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.labelAbout = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelAbout
			// 
			this.labelAbout.Location = new System.Drawing.Point(8, 8);
			this.labelAbout.Name = "labelAbout";
			this.labelAbout.Size = new System.Drawing.Size(240, 48);
			this.labelAbout.TabIndex = 0;
			this.labelAbout.Text = "AD Bulk Users\nDalterex Software Ltd\nVersion 2.7.1c";
			// 
			// buttonOK
			// 
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(88, 64);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// FormAbout
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(256, 96);
			this.Controls.Add(this.labelAbout);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormAbout";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About AD Bulk Users";
			this.ResumeLayout(false);
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
