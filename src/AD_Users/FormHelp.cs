/*
 * InitializeComponent must run before the constructor sets the text, because it creates
 * textBoxHelp. Close carries DialogResult.OK and is both the accept and cancel button, so Enter or
 * Escape ends a modal display.
 */
using System;
using System.Windows.Forms;

namespace AD_Users
{
	/// <summary>
	/// Shows the text it is given, read-only.
	/// </summary>
	public class FormHelp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxHelp;
		private System.Windows.Forms.Button buttonClose;

		public FormHelp(string text)
		{
			InitializeComponent();
			this.textBoxHelp.Text = text;
		}

		private void InitializeComponent()
		{
			this.textBoxHelp = new System.Windows.Forms.TextBox();
			this.buttonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textBoxHelp
			// 
			this.textBoxHelp.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right );
			this.textBoxHelp.Location = new System.Drawing.Point(8, 8);
			this.textBoxHelp.Multiline = true;
			this.textBoxHelp.Name = "textBoxHelp";
			this.textBoxHelp.ReadOnly = true;
			this.textBoxHelp.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxHelp.Size = new System.Drawing.Size(576, 384);
			this.textBoxHelp.TabIndex = 0;
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(509, 400);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.TabIndex = 1;
			this.buttonClose.Text = "Close";
			// 
			// FormHelp
			// 
			this.AcceptButton = this.buttonClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonClose;
			this.ClientSize = new System.Drawing.Size(592, 432);
			this.Controls.Add(this.textBoxHelp);
			this.Controls.Add(this.buttonClose);
			this.Name = "FormHelp";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Help";
			this.ResumeLayout(false);
		}
	}
}
