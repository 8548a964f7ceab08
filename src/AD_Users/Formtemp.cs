/*
 * Builds a form with a "Home folder" group where one radio button picks a local path text box and
 * the other picks a drive letter from D: to Z: plus a target text box. It has no event handlers
 * and holds no logic beyond building and disposing its controls.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
namespace AD_Users {
	/// <summary>
	/// Summary description for Formtemp.
	/// </summary>
	public class Formtemp : System.Windows.Forms.Form 
	{
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary>
		/// Lists drive letters D: through Z: and starts on D:. DropDownStyle is left at its
		/// default, so the user can also type a value outside the list.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBoxConnect;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxConnect;
		private System.Windows.Forms.TextBox textBoxLocalPath;
		/// <summary>
		/// This shares groupBox1 with radioButtonLocalPath, so WinForms lets only one of the two be
		/// checked; the local path option starts checked.
		/// </summary>
		private System.Windows.Forms.RadioButton radioButtonConnect;
		private System.Windows.Forms.RadioButton radioButtonLocalPath;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Formtemp() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.comboBoxConnect = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxConnect = new System.Windows.Forms.TextBox();
			this.textBoxLocalPath = new System.Windows.Forms.TextBox();
			this.radioButtonConnect = new System.Windows.Forms.RadioButton();
			this.radioButtonLocalPath = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.comboBoxConnect);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.textBoxConnect);
			this.groupBox1.Controls.Add(this.textBoxLocalPath);
			this.groupBox1.Controls.Add(this.radioButtonConnect);
			this.groupBox1.Controls.Add(this.radioButtonLocalPath);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(440, 96);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Home folder";
			// 
			// comboBoxConnect
			// 
			this.comboBoxConnect.Items.AddRange(new object[] {
																 "D:",
																 "E:",
																 "F:",
																 "G:",
																 "H:",
																 "I:",
																 "J:",
																 "K:",
																 "L:",
																 "M:",
																 "N:",
																 "O:",
																 "P:",
																 "Q:",
																 "R:",
																 "S:",
																 "T:",
																 "U:",
																 "V:",
																 "W:",
																 "X:",
																 "Y:",
																 "Z:"});
			this.comboBoxConnect.Location = new System.Drawing.Point(104, 56);
			this.comboBoxConnect.Name = "comboBoxConnect";
			this.comboBoxConnect.Size = new System.Drawing.Size(48, 21);
			this.comboBoxConnect.TabIndex = 5;
			this.comboBoxConnect.Text = "D:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(152, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(24, 16);
			this.label1.TabIndex = 4;
			this.label1.Text = "To:";
			// 
			// textBoxConnect
			// 
			this.textBoxConnect.Location = new System.Drawing.Point(176, 56);
			this.textBoxConnect.Name = "textBoxConnect";
			this.textBoxConnect.Size = new System.Drawing.Size(248, 20);
			this.textBoxConnect.TabIndex = 3;
			this.textBoxConnect.Text = "";
			// 
			// textBoxLocalPath
			// 
			this.textBoxLocalPath.Location = new System.Drawing.Point(104, 24);
			this.textBoxLocalPath.Name = "textBoxLocalPath";
			this.textBoxLocalPath.Size = new System.Drawing.Size(320, 20);
			this.textBoxLocalPath.TabIndex = 2;
			this.textBoxLocalPath.Text = "";
			// 
			// radioButtonConnect
			// 
			this.radioButtonConnect.Location = new System.Drawing.Point(16, 56);
			this.radioButtonConnect.Name = "radioButtonConnect";
			this.radioButtonConnect.Size = new System.Drawing.Size(72, 24);
			this.radioButtonConnect.TabIndex = 1;
			this.radioButtonConnect.Text = "Connect:";
			// 
			// radioButtonLocalPath
			// 
			this.radioButtonLocalPath.Checked = true;
			this.radioButtonLocalPath.Location = new System.Drawing.Point(16, 24);
			this.radioButtonLocalPath.Name = "radioButtonLocalPath";
			this.radioButtonLocalPath.Size = new System.Drawing.Size(80, 24);
			this.radioButtonLocalPath.TabIndex = 0;
			this.radioButtonLocalPath.TabStop = true;
			this.radioButtonLocalPath.Text = "Local Path:";
			// 
			// Formtemp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 268);
			this.Controls.Add(this.groupBox1);
			this.Name = "Formtemp";
			this.Text = "Formtemp";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
