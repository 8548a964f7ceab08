/*
 * Builds one labelled editor on a tab page for a single setting and converts that setting's value
 * to and from a string. The type string picks which controls the constructor creates, and
 * displayValue, getValue and setEnabled branch on the same strings, so only the controls for that
 * type are non-null. Multi-part values (group lists and network home folders) are joined and split
 * with subSeparator. Control events keep related controls in step, and a checkbox named "Modify"
 * calls back into formMain.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace AD_Users
{
	/// <summary>
	/// Creates a generic property with the given parameters.
	///
	/// The public fields are the identifier (name), the type and the default value.
	///
	/// The constructor creates a Label with the text and, depending on the type, a TextBox, RichTextBox,
	///	DateTimePicker, CheckBox, group list or home folder box. Values are read through getValue
	///	and set through displayValue.
	/// </summary>
	public class Property
	{
		#region Variables
		public string name;
		/// <summary>
		/// Selects the controls to build and every later branch; a type that matches no branch gets
		/// only the label, and getValue then returns "".
		/// </summary>
		public string type;
		private string text;
		private int x;
		private int y;
		private int length;
		private int height;
		private int textlength;

		private TabPage tabPage;
		private FormOther formOther;

		/// <summary>
		/// Variables for components
		/// </summary>
		private TextBox textBox;
		private RichTextBox richTextBox;
		private DateTimePicker dateTimePicker;
		private CheckBox checkBox;
		private Label label;
		private ListBox listBoxGroups;
		/// <summary>
		/// Shared by the "group" and "homefolder" layouts; a Property has a single type, so only
		/// one of them ever assigns it.
		/// </summary>
		private Label label1;
		private Button buttonAdd;
		private Button buttonRemove;
		private Label label2;
		private TextBox textBoxGroup;
		private GroupBox groupBox1;
		private ComboBox comboBoxConnect;
		private TextBox textBoxConnect;
		private TextBox textBoxLocalPath;
		private RadioButton radioButtonConnect;
		private RadioButton radioButtonLocalPath;
		#endregion
		public string defaultValue;

		private Button button;
		private FormMain formMain;
		/// <summary>
		/// Overwritten by the constructor argument; it affects only the "group" and "homefolder"
		/// string formats.
		/// </summary>
		private char subSeparator =';';
	
	
		public Property(FormMain formMain, TabPage tabPage, string name, string text, string type, int x, int y, int length, int textlength, int height, string defaultValue, char subSeparator)
		{
			this.formMain = formMain;
			this.subSeparator = subSeparator;
			this.tabPage = tabPage;
			this.name = name;
			this.text = text;
			this.type = type;
			this.x = x;
			this.y = y;
			this.length = length;
			this.textlength = textlength;
			this.height = height;
			this.defaultValue = defaultValue;

			// Must run before displayValue, which writes into the controls created here; with the
			// order swapped the editor fields would still be null.
			createComponent();
			displayValue(defaultValue);
		}

		/// <summary>
		/// Only later getValue and displayValue calls use the new separator; values already shown
		/// are not re-split.
		/// </summary>
		public void setSubSeparator(char newSubSeparator)
		{
			subSeparator = newSubSeparator;
		}

		private void createComponent()
		{
			//Create labels
			label = new Label();
			label.Text = text;
			label.Height = 15;
			label.Width = textlength;
			tabPage.Controls.Add(label);
			// Editors are placed textlength pixels right of x, so the label occupies the left
			// column.
			label.Location = new Point(x,y);



			if (type == "text" || type == "specialtext")
			{
				textBox = new TextBox();
				textBox.Width = length;
				tabPage.Controls.Add(textBox);
				textBox.Location = new Point(x+textlength,y);
			}

			if (type == "OU")
			{
				textBox = new TextBox();
				textBox.Width = length;
				tabPage.Controls.Add(textBox);
				textBox.Location = new Point(x+textlength,y);

				button = new Button();
				button.Text = "Browse";
				tabPage.Controls.Add(button);
				// Placed 5 pixels past the right edge of the text box.
				button.Location = new Point(x+textlength+length+5,y);
				button.Click += new EventHandler(button_Click_Browse);
				button.FlatStyle = FlatStyle.System;
				
			}
			
			if (type == "textarea")
			{
				richTextBox = new RichTextBox();
				richTextBox.Width = length;
				richTextBox.Height=height;
				tabPage.Controls.Add(richTextBox);
				richTextBox.Location = new Point(x+textlength,y);
			}

			if (type == "date")
			{
				checkBox = new CheckBox();
				checkBox.Width = textlength;
				tabPage.Controls.Add(checkBox);
				checkBox.Location = new Point(x,y);

				// The checkbox carries the caption instead, so the label is blanked and given zero
				// width.
				label.Text="";
				label.Width = 0;

				checkBox.Text = text;
				checkBox.CheckedChanged += new EventHandler(checkBox_CheckedChanged);

				dateTimePicker = new DateTimePicker();
				dateTimePicker.Width = length;
				tabPage.Controls.Add(dateTimePicker);
				dateTimePicker.Location = new Point(x+textlength,y);
				// Stays disabled until the checkbox is ticked; checkBox_CheckedChanged switches
				// it.
				dateTimePicker.Enabled = false;
			}

			if (type == "boolean" || type== "redBoolean")
			{

				checkBox = new CheckBox();
				checkBox.Width = length;
				tabPage.Controls.Add(checkBox);
				checkBox.Location = new Point(x,y);
				label.Text="";

				checkBox.CheckedChanged += new EventHandler(checkBox_CheckedChanged);
				if (type == "redBoolean")
				checkBox.EnabledChanged += new EventHandler(checkBox_EnabledChanged);

				checkBox.Text = text;
			}

			if (type == "other")
			{
				button = new Button();
				button.Text = "Other...";
				button.FlatStyle = FlatStyle.System;
				tabPage.Controls.Add(button);
				button.Location = new Point(x,y);
				button.Click += new EventHandler(button_Click);

				// Created once here and reused for every button click, so values persist between
				// dialogs.
				formOther = new FormOther();
				formOther.Text = text;
			}

			if (type == "group")
			{
				textBoxGroup = new TextBox();
				listBoxGroups = new ListBox();
				label1 = new Label();
				buttonAdd = new Button();
				buttonRemove = new Button();
				label2 = new Label();

				// 
				// textBoxGroup
				// 
				textBoxGroup.Location = new Point(56, 16);
				textBoxGroup.Name = "textBoxGroup";
				textBoxGroup.Size = new Size(372, 20);
				textBoxGroup.TabIndex = 1;
				textBoxGroup.Text = "";
				// 
				// listBoxgroups
				// 
				listBoxGroups.Location = new Point(8, 96);
				listBoxGroups.Name = "listBoxGroups";
				listBoxGroups.Size = new Size(420, 190);
				listBoxGroups.TabIndex = 2;
				// 
				// label1
				// 
				label1.Location = new Point(8, 16);
				label1.Name = "label1";
				label1.Size = new Size(48, 16);
				label1.TabIndex = 3;
				label1.Text = "Group:";
				// 
				// buttonAdd
				// 
				buttonAdd.Location = new Point(228, 64);
				buttonAdd.Name = "buttonAdd";
				buttonAdd.Size = new Size(96, 24);
				buttonAdd.TabIndex = 4;
				buttonAdd.Text = "Add Group";
				buttonAdd.Click += new EventHandler(buttonAdd_Click);
				buttonAdd.FlatStyle = FlatStyle.System;
				// 
				// buttonRemove
				// 
				buttonRemove.Location = new Point(332, 64);
				buttonRemove.Name = "buttonRemove";
				buttonRemove.Size = new Size(96, 23);
				buttonRemove.TabIndex = 5;
				buttonRemove.Text = "Remove Group";
				buttonRemove.Click += new EventHandler(buttonRemove_Click);
				buttonRemove.FlatStyle = FlatStyle.System;
				// 
				// label2
				// 
				label2.Location = new Point(56, 45);
				label2.Name = "label2";
				label2.Size = new Size(336, 16);
				label2.TabIndex = 6;
				label2.Text = "Example: CN=GroupName,OU=Managers,DC=Domain,DC=Com";

				tabPage.Controls.Add(label2);
				tabPage.Controls.Add(buttonRemove);
				tabPage.Controls.Add(buttonAdd);
				tabPage.Controls.Add(label1);
				tabPage.Controls.Add(listBoxGroups);
				tabPage.Controls.Add(textBoxGroup);


			}

			if (type == "homefolder" || type == "TShomefolder")
			{
				groupBox1 = new System.Windows.Forms.GroupBox();
				comboBoxConnect = new System.Windows.Forms.ComboBox();
				label1 = new System.Windows.Forms.Label();
				textBoxConnect = new System.Windows.Forms.TextBox();
				textBoxLocalPath = new System.Windows.Forms.TextBox();
				radioButtonConnect = new System.Windows.Forms.RadioButton();
				radioButtonLocalPath = new System.Windows.Forms.RadioButton();
				// Layout stays suspended while the children are set up; no matching ResumeLayout
				// is called in this method.
				groupBox1.SuspendLayout();
				groupBox1.Controls.Add(this.comboBoxConnect);
				groupBox1.Controls.Add(this.label1);
				groupBox1.Controls.Add(this.textBoxConnect);
				groupBox1.Controls.Add(this.textBoxLocalPath);
				groupBox1.Controls.Add(this.radioButtonConnect);
				groupBox1.Controls.Add(this.radioButtonLocalPath);
				groupBox1.Location = new System.Drawing.Point(x, y);
				groupBox1.Name = "groupBox1";
				groupBox1.Size = new System.Drawing.Size(440, 96);
				groupBox1.TabIndex = 1;
				groupBox1.TabStop = false;
       
				if (type == "homefolder")
				groupBox1.Text = "Home folder";
				else if (type == "TShomefolder")
				groupBox1.Text = "Terminal Services home folder";
				else 
				groupBox1.Text = "Undefinied home folder";
				// 
				// comboBoxConnect
				// 
				comboBoxConnect.Items.AddRange(new object[] {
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
				comboBoxConnect.Location = new System.Drawing.Point(104, 56);
				comboBoxConnect.Name = "comboBoxConnect";
				comboBoxConnect.Size = new System.Drawing.Size(48, 21);
				comboBoxConnect.TabIndex = 5;
				// Only the shown text; the selected index is set by homefolderSetValue.
				comboBoxConnect.Text = "D:";
				// 
				// label1
				// 
				label1.Location = new System.Drawing.Point(152, 64);
				label1.Name = "label1";
				label1.Size = new System.Drawing.Size(24, 16);
				label1.TabIndex = 4;
				label1.Text = "To:";
				// 
				// textBoxConnect
				// 
				textBoxConnect.Location = new System.Drawing.Point(176, 56);
				textBoxConnect.Name = "textBoxConnect";
				textBoxConnect.Size = new System.Drawing.Size(248, 20);
				textBoxConnect.TabIndex = 3;
				textBoxConnect.Text = "";
				textBoxConnect.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textBoxConnect_MouseDown);
				// 
				// textBoxLocalPath
				// 
				textBoxLocalPath.Location = new System.Drawing.Point(104, 24);
				textBoxLocalPath.Name = "textBoxLocalPath";
				textBoxLocalPath.Size = new System.Drawing.Size(320, 20);
				textBoxLocalPath.TabIndex = 2;
				textBoxLocalPath.Text = "";
				textBoxLocalPath.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textBoxLocalPath_MouseDown);
				// 
				// radioButtonConnect
				// 
				radioButtonConnect.Location = new System.Drawing.Point(16, 56);
				radioButtonConnect.Name = "radioButtonConnect";
				radioButtonConnect.Size = new System.Drawing.Size(72, 24);
				radioButtonConnect.TabIndex = 1;
				radioButtonConnect.Text = "Connect:";
				comboBoxConnect.MouseDown += new System.Windows.Forms.MouseEventHandler(this.comboBoxConnect_MouseDown);
				// 
				// radioButtonLocalPath
				// 
				radioButtonLocalPath.Location = new System.Drawing.Point(16, 24);
				radioButtonLocalPath.Name = "radioButtonLocalPath";
				radioButtonLocalPath.Size = new System.Drawing.Size(80, 24);
				radioButtonLocalPath.TabIndex = 0;
				radioButtonLocalPath.TabStop = true;
				radioButtonLocalPath.Text = "Local Path:";
				radioButtonLocalPath.CheckedChanged += new System.EventHandler(this.radioButtonLocalPath_CheckedChanged);
				// The radio starts unchecked, so this assignment raises CheckedChanged and sets
				// the initial colours.
				radioButtonLocalPath.Checked = true;

				tabPage.Controls.Add(groupBox1);

			}
		}

		/// <summary>
		/// Attached only for redBoolean. Unticking here raises CheckedChanged, which also resets
		/// the red background.
		/// </summary>
		private void checkBox_EnabledChanged(object sender, EventArgs e)
		{
			if (!checkBox.Enabled)
			{
				checkBox.Checked=false;
			}
		}

		/// <summary>
		/// Shared by date, boolean and redBoolean checkboxes. dateTimePicker exists only for type
		/// "date", so the null check limits the picker toggle to that type.
		/// </summary>
		private void checkBox_CheckedChanged(object sender, EventArgs e)
		{
		
			if (type == "redBoolean")
			{
				if (checkBox.Checked) 
					checkBox.BackColor = Color.Red;
				else 
					checkBox.BackColor = this.formMain.BackColor;
			}

			if (dateTimePicker != null) 
				dateTimePicker.Enabled = checkBox.Checked;

			if (this.name == "Modify")
				this.formMain.setModify(checkBox.Checked);

		}

		/// <summary>
		/// Attached only to the local path radio, but both radios sit in one group box, so
		/// selecting either one unchecks the other and raises this event. The inactive fields get
		/// the tab background as text colour, which hides their text.
		/// </summary>
		private void radioButtonLocalPath_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonConnect.Checked)
			{
				textBoxLocalPath.ForeColor = tabPage.BackColor;
				textBoxConnect.ForeColor = tabPage.ForeColor;
				comboBoxConnect.ForeColor = tabPage.ForeColor;
			}
			else
			{
				textBoxLocalPath.ForeColor = tabPage.ForeColor;
				textBoxConnect.ForeColor = tabPage.BackColor;
				comboBoxConnect.ForeColor = tabPage.BackColor;
			}
		}

		/// <summary>
		/// With nothing selected, SelectedIndices[0] throws; the empty catch makes the click do
		/// nothing.
		/// </summary>
		private void buttonRemove_Click(object sender, EventArgs e)
		{
			try
			{
				listBoxGroups.Items.RemoveAt(listBoxGroups.SelectedIndices[0]);
			}
			catch(Exception){}
		}

		/// <summary>
		/// An empty box is ignored; duplicate group names are not checked and are added again.
		/// </summary>
		private void buttonAdd_Click(object sender, EventArgs e)
		{
			if (textBoxGroup.Text.Length > 0) 
			{
				listBoxGroups.Items.Add(textBoxGroup.Text);
				this.textBoxGroup.Clear();
			}
		}

		private void button_Click(object sender, EventArgs e)
		{
			formOther.ShowDialog();
		}

		/// <summary>
		/// A null result leaves the text box unchanged.
		/// </summary>
		private void button_Click_Browse(object sender, EventArgs e)
		{
			SelectOU.FormOUs formOUs= new SelectOU.FormOUs();
			if (formOUs.result != null) 
			{
				textBox.Text = formOUs.result;
			}
		}

		/// <summary>
		/// Clicking into a field selects its radio button, which in turn recolours the fields.
		/// </summary>
		private void textBoxLocalPath_MouseDown(object sender, MouseEventArgs e)
		{
			radioButtonLocalPath.Checked = true;
		}

		private void textBoxConnect_MouseDown(object sender, MouseEventArgs e)
		{
			radioButtonConnect.Checked = true;
		}

		private void comboBoxConnect_MouseDown(object sender, MouseEventArgs e)
		{
			radioButtonConnect.Checked = true;
		}

		/// <summary>
		/// Called by the constructor with defaultValue and later to load stored values; each branch
		/// writes only into the controls its type created.
		/// </summary>
		public void displayValue(string val)
		{
			if (type == "text" || type== "specialtext" || type == "OU")
			{
				textBox.Text = val;
			}

			if (type == "textarea")
			{
				this.richTextBox.Text = val;
			}

			if (type == "date")
			{
				// Reset to the current time first, so a value that fails to convert leaves the
				// picker at now with the box unticked.
				dateTimePicker.Value = Convert.ToDateTime(DateTime.Now.ToString());
				try 
				{
					dateTimePicker.Value = Convert.ToDateTime(val);
					checkBox.Checked = true; 
				}
				catch(Exception){checkBox.Checked=false;}
			}

			if (type == "boolean" || type == "redBoolean")
			{
				// An empty value falls back to defaultValue, which must then read "True" or
				// "False" in any case; Convert.ToBoolean throws on other text and nothing catches
				// it here.
				if (val == "")
				val = this.defaultValue; 
				checkBox.Checked=Convert.ToBoolean(val);
			}

			if (type == "other")
			{
				formOther.setValue(val);
			}

			if (type == "group")
			{
				this.groupSetValue(val);
			}

			if (type == "homefolder" || type == "TShomefolder")
			{
				this.homefolderSetValue(val);
			}
		}


		/// <summary>
		/// Only the controls of the current type are touched, since the others are null.
		/// </summary>
		public void setEnabled(bool enabled)
		{
			label.Enabled = enabled;
			if (type == "text" || type == "specialtext" || type == "OU")
			{
				textBox.Enabled = enabled;
			}

			if (type == "textarea")
			{
				richTextBox.Enabled = enabled;
			}

			if (type == "date")
			{
				checkBox.Enabled = enabled;
				// The picker is usable only while the date is set.
				dateTimePicker.Enabled = enabled && checkBox.Checked;
			}

			if (type == "boolean" || type == "redBoolean")
			{
				checkBox.Enabled=enabled;
			}

			if (type == "other")
			{
				button.Enabled = enabled;
			}

			if (type == "group")
			{
				textBoxGroup.Enabled = enabled;
				listBoxGroups.Enabled = enabled;
				label1.Enabled = enabled;
				buttonAdd.Enabled = enabled;
				buttonRemove.Enabled = enabled;
				label2.Enabled = enabled;

				// 
				// textBoxGroup
				// 
				textBoxGroup.Location = new Point(56, 16);
				textBoxGroup.Name = "textBoxGroup";
				textBoxGroup.Size = new Size(372, 20);
				textBoxGroup.TabIndex = 1;
				// Enabling or disabling a group editor also clears any group name typed but not
				// yet added.
				textBoxGroup.Text = "";
			}

			if (type == "homefolder" || type == "TShomefolder")
			{
				this.groupBox1.Enabled = enabled;
				comboBoxConnect.Enabled = enabled;
				label1.Enabled = enabled;
				textBoxConnect.Enabled = enabled;
				textBoxLocalPath.Enabled = enabled;
				radioButtonConnect.Enabled = enabled;
				radioButtonLocalPath.Enabled = enabled;
				groupBox1.Enabled = enabled;

			}
		}

		/// <summary>
		/// Returns the string form that displayValue accepts, so a value read here can be shown
		/// again unchanged, except that dates keep only the day.
		/// </summary>
		public string getValue()
		{
			if (type == "text" || type == "specialtext" || type == "OU")
			{
				return textBox.Text;
			}
			
			if (type == "textarea")
			{
				return richTextBox.Text;
			}

			if (type == "date")
			{
				if (checkBox.Checked)
				return dateTimePicker.Value.ToShortDateString();
				return "";
			}

			if (type == "boolean" || type == "redBoolean")
			{
				return checkBox.Checked.ToString();
			}

			if (type == "other")
			{
				return formOther.getValue();
			}

			if (type == "group")
			{
				return groupGetValue();
			}

			if (type == "homefolder" || type == "TShomefolder")
			{
				return homefolderGetValue();
			}

			return "";
		}

		/// <summary>
		/// The network form is path, separator, drive: path "share" with drive "H:" and separator
		/// ';' gives "share;H:". A null SelectedItem adds nothing after the separator.
		/// </summary>
		public string homefolderGetValue()
		{
			if (radioButtonLocalPath.Checked)
			{
				return textBoxLocalPath.Text;
			}
			else
			{
				return textBoxConnect.Text+this.subSeparator+comboBoxConnect.SelectedItem;
			}
		}

		public void homefolderSetValue(string val)
		{
			// Starts at "D:" so a drive letter with no match in the list falls back to the first
			// entry.
			this.comboBoxConnect.SelectedIndex=0;

			string[] val2 = val.Split(this.subSeparator);

			//Check if it's a local path
			if (val2.Length == 1)
			{
				this.radioButtonLocalPath.Checked=true;

				textBoxConnect.Text = "";
				textBoxLocalPath.Text = val;
			}
			else //is any kind of net path
			{
				this.radioButtonConnect.Checked=true;

				textBoxLocalPath.Text="";
				// Only the first two parts are read; anything after a second separator is dropped.
				textBoxConnect.Text=val2[0];
				int index=-1;
				foreach(string s in comboBoxConnect.Items)
				{
					index++;
					// Case-insensitive, so "share;h:" selects "H:". The loop has no break, but the
					// drive letters are unique, so at most one entry matches.
					if (s.ToUpper() == val2[1].ToUpper())
					{
						this.comboBoxConnect.SelectedIndex=index;
					}
				}
			}
		}

		/// <summary>
		/// Joins the list entries with the separator and drops the final one: entries A and B give
		/// "A;B;", then "A;B". An empty list gives "".
		/// </summary>
		public string groupGetValue()
		{
			string result = "";
			foreach (string s in listBoxGroups.Items)
			{
				result = result + s + this.subSeparator;
			}
			if (result.Length > 0) 
			result = result.Substring(0,result.Length-1);
			return result;
		}

		public void groupSetValue(string s)
		{
			// Empty entries, such as the one an empty string yields, are not listed. A group name
			// that contains the separator becomes several entries.
			string[] group = s.Split(this.subSeparator);
			// Replaces the whole list rather than merging with what was shown.
			this.listBoxGroups.Items.Clear();
			foreach (string g in group)
			{
				if (g.Length > 0)
				this.listBoxGroups.Items.Add(g);
			}
		}
	}
}
