/*
 * The dialog shares the main form's openFileDialog, so that dialog's FileName is both what the
 * label shows at first and what OK passes to openFile. Browse only changes that name and the
 * label; nothing is opened until OK.
 */
using System;
using System.Windows.Forms;

namespace AD_Users
{
	/// <summary>
	/// The dialog behind "Select File": Browse picks the users file with the main form's
	/// openFileDialog, and OK opens it through the main form.
	/// </summary>
	public class FormOpen : System.Windows.Forms.Form
	{
		private FormMain parent;
		private System.Windows.Forms.Label labelFile;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public FormOpen(FormMain parent)
		{
			InitializeComponent();
			this.parent = parent;
			this.labelFile.Text = parent.openFileDialog.FileName;
		}

		private void InitializeComponent()
		{
			this.labelFile = new System.Windows.Forms.Label();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelFile
			// 
			this.labelFile.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelFile.Location = new System.Drawing.Point(8, 8);
			this.labelFile.Name = "labelFile";
			this.labelFile.Size = new System.Drawing.Size(296, 20);
			this.labelFile.TabIndex = 0;
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowse.Location = new System.Drawing.Point(312, 6);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.TabIndex = 1;
			this.buttonBrowse.Text = "&Browse";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(8, 40);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(88, 40);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// FormOpen
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(394, 72);
			this.Controls.Add(this.labelFile);
			this.Controls.Add(this.buttonBrowse);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOpen";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select File";
			this.ResumeLayout(false);
		}

		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			if (parent.openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				this.labelFile.Text = parent.openFileDialog.FileName;
			}
		}

		/// <summary>
		/// Opens whatever FileName the shared dialog holds, not the label's text. Because
		/// buttonOK's DialogResult is OK, a modal display also closes after this handler runs.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			parent.openFile(parent.openFileDialog.FileName);
		}
	}
}
