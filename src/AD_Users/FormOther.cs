/*
 * Edits one string. setValue fills both the saved value and the text box. OK copies the box into
 * the saved value, and Cancel copies the saved value back into the box, so getValue returns the
 * last accepted text.
 */
using System;
using System.Windows.Forms;

namespace AD_Users
{
	/// <summary>
	/// The dialog behind a property of type "other": the value as one line of text, kept on OK and
	/// restored on Cancel. The caller sets the caption.
	/// </summary>
	public class FormOther : System.Windows.Forms.Form
	{
		/// <summary>
		/// Starts empty, so getValue returns "" if setValue is never called.
		/// </summary>
		private string value = "";
		private System.Windows.Forms.TextBox textBoxValue;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public FormOther()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.textBoxValue = new System.Windows.Forms.TextBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textBoxValue
			// 
			this.textBoxValue.Location = new System.Drawing.Point(8, 8);
			this.textBoxValue.Name = "textBoxValue";
			this.textBoxValue.Size = new System.Drawing.Size(376, 20);
			this.textBoxValue.TabIndex = 0;
			this.textBoxValue.Text = "";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(8, 40);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(88, 40);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// FormOther
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(394, 72);
			this.Controls.Add(this.textBoxValue);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOther";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		public void setValue(string value)
		{
			this.value = value;
			this.textBoxValue.Text = value;
		}

		public string getValue()
		{
			return value;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			value = textBoxValue.Text;
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			textBoxValue.Text = value;
		}
	}
}
