/*
 * A dialog that collects ODBC connection settings, either as a SQL Server, database and table
 * picked from lists or as a typed connection string, plus a user name and password. On Load it
 * restores earlier settings from the current user's registry, and on OK it saves them there and
 * loads every row of the chosen table into the parent form's headers and users lists. Four flags
 * coordinate lazy loading: typing in the server, credential or database boxes clears the dependent
 * lists, so the next drop-down or click loads them again. getConnection is the single place where
 * the controls become a connection string.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.Odbc;
using AD_Users;
using Microsoft.Win32;

namespace AD_Users
{
	public class FormODBC : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.RadioButton radioButtonUseDataSource;
		private System.Windows.Forms.ComboBox comboBoxDataSources;
		private System.Windows.Forms.Button buttonRefresh;
		private System.Windows.Forms.RadioButton radioButtonUseConnectionString;
		private System.Windows.Forms.TextBox textBoxConnectionString;
		private System.Windows.Forms.TextBox textBoxUserName;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.CheckBox checkBoxBlankPassword;
		private System.Windows.Forms.CheckBox checkBoxSavePassword;
		private System.Windows.Forms.Button buttonTestConnection;
		private System.Windows.Forms.ComboBox comboBoxTables;

		/// <summary>
		/// Owning form; ReadData replaces its headers and users lists, and its encpassword is
		/// passed to EncDec when credentials are loaded or saved.
		/// </summary>
		private FormMain parent;
		/// <summary>
		/// Set after a test connection succeeds or tables load; when still false, OK runs a test
		/// before saving to the registry.
		/// </summary>
		private bool connectionValidated;
		/// <summary>
		/// True once the server list has been filled, so the server drop-down enumerates servers
		/// only until one enumeration succeeds.
		/// </summary>
		private bool gotServers;
		/// <summary>
		/// Starts true so the first database drop-down enumerates; any change to server or
		/// credentials sets it again.
		/// </summary>
		private bool serverChanged;
		private bool databaseChanged;
		private System.Windows.Forms.ComboBox comboBoxDatabase;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.GroupBox groupBox1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormODBC(FormMain formMain)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.parent = formMain;
			this.gotServers = false;
			this.serverChanged = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormODBC));
			this.label2 = new System.Windows.Forms.Label();
			this.radioButtonUseDataSource = new System.Windows.Forms.RadioButton();
			this.comboBoxDataSources = new System.Windows.Forms.ComboBox();
			this.buttonRefresh = new System.Windows.Forms.Button();
			this.radioButtonUseConnectionString = new System.Windows.Forms.RadioButton();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxConnectionString = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxUserName = new System.Windows.Forms.TextBox();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.checkBoxBlankPassword = new System.Windows.Forms.CheckBox();
			this.checkBoxSavePassword = new System.Windows.Forms.CheckBox();
			this.buttonTestConnection = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.comboBoxTables = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.comboBoxDatabase = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(328, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "Data Source:";
			// 
			// radioButtonUseDataSource
			// 
			this.radioButtonUseDataSource.Checked = true;
			this.radioButtonUseDataSource.Location = new System.Drawing.Point(8, 40);
			this.radioButtonUseDataSource.Name = "radioButtonUseDataSource";
			this.radioButtonUseDataSource.Size = new System.Drawing.Size(184, 24);
			this.radioButtonUseDataSource.TabIndex = 2;
			this.radioButtonUseDataSource.TabStop = true;
			this.radioButtonUseDataSource.Text = "Use &SQL Server";
			this.radioButtonUseDataSource.Click += new System.EventHandler(this.radioButtonUseDataSource_Click);
			// 
			// comboBoxDataSources
			// 
			this.comboBoxDataSources.Location = new System.Drawing.Point(8, 64);
			this.comboBoxDataSources.Name = "comboBoxDataSources";
			this.comboBoxDataSources.Size = new System.Drawing.Size(288, 21);
			this.comboBoxDataSources.TabIndex = 3;
			this.comboBoxDataSources.DropDown += new System.EventHandler(this.comboBoxDataSources_DropDown);
			this.comboBoxDataSources.TextChanged += new System.EventHandler(this.comboBoxDataSources_TextChanged);
			// 
			// buttonRefresh
			// 
			this.buttonRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRefresh.Location = new System.Drawing.Point(304, 64);
			this.buttonRefresh.Name = "buttonRefresh";
			this.buttonRefresh.Size = new System.Drawing.Size(75, 21);
			this.buttonRefresh.TabIndex = 4;
			this.buttonRefresh.Text = "Refresh";
			this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
			// 
			// radioButtonUseConnectionString
			// 
			this.radioButtonUseConnectionString.Location = new System.Drawing.Point(8, 88);
			this.radioButtonUseConnectionString.Name = "radioButtonUseConnectionString";
			this.radioButtonUseConnectionString.Size = new System.Drawing.Size(184, 24);
			this.radioButtonUseConnectionString.TabIndex = 5;
			this.radioButtonUseConnectionString.Text = "Use c&onnection string";
			this.radioButtonUseConnectionString.CheckedChanged += new System.EventHandler(this.radioButtonUseConnectionString_CheckedChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 112);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(304, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "&Connection string:";
			// 
			// textBoxConnectionString
			// 
			this.textBoxConnectionString.Location = new System.Drawing.Point(8, 128);
			this.textBoxConnectionString.Name = "textBoxConnectionString";
			this.textBoxConnectionString.Size = new System.Drawing.Size(368, 20);
			this.textBoxConnectionString.TabIndex = 7;
			this.textBoxConnectionString.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 160);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(328, 16);
			this.label4.TabIndex = 1;
			this.label4.Text = "Server Logon Credentials:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 176);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(64, 16);
			this.label5.TabIndex = 1;
			this.label5.Text = "User name:";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 216);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(64, 16);
			this.label6.TabIndex = 1;
			this.label6.Text = "Password:";
			// 
			// textBoxUserName
			// 
			this.textBoxUserName.Location = new System.Drawing.Point(8, 192);
			this.textBoxUserName.Name = "textBoxUserName";
			this.textBoxUserName.Size = new System.Drawing.Size(368, 20);
			this.textBoxUserName.TabIndex = 7;
			this.textBoxUserName.Text = "";
			this.textBoxUserName.TextChanged += new System.EventHandler(this.textBoxUserName_TextChanged);
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(8, 232);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(368, 20);
			this.textBoxPassword.TabIndex = 7;
			this.textBoxPassword.Text = "";
			this.textBoxPassword.TextChanged += new System.EventHandler(this.textBoxPassword_TextChanged);
			// 
			// checkBoxBlankPassword
			// 
			this.checkBoxBlankPassword.Location = new System.Drawing.Point(8, 256);
			this.checkBoxBlankPassword.Name = "checkBoxBlankPassword";
			this.checkBoxBlankPassword.Size = new System.Drawing.Size(104, 16);
			this.checkBoxBlankPassword.TabIndex = 8;
			this.checkBoxBlankPassword.Text = "&Blank password";
			this.checkBoxBlankPassword.CheckStateChanged += new System.EventHandler(this.checkBoxBlankPassword_CheckStateChanged);
			// 
			// checkBoxSavePassword
			// 
			this.checkBoxSavePassword.Location = new System.Drawing.Point(112, 256);
			this.checkBoxSavePassword.Name = "checkBoxSavePassword";
			this.checkBoxSavePassword.Size = new System.Drawing.Size(104, 16);
			this.checkBoxSavePassword.TabIndex = 8;
			this.checkBoxSavePassword.Text = "&Save Password";
			// 
			// buttonTestConnection
			// 
			this.buttonTestConnection.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonTestConnection.Location = new System.Drawing.Point(8, 376);
			this.buttonTestConnection.Name = "buttonTestConnection";
			this.buttonTestConnection.Size = new System.Drawing.Size(368, 23);
			this.buttonTestConnection.TabIndex = 9;
			this.buttonTestConnection.Text = "&Test Connection";
			this.buttonTestConnection.Click += new System.EventHandler(this.buttonTestConnection_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(8, 424);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 10;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(88, 424);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 10;
			this.buttonCancel.Text = "Cancel";
			// 
			// comboBoxTables
			// 
			this.comboBoxTables.Location = new System.Drawing.Point(8, 344);
			this.comboBoxTables.Name = "comboBoxTables";
			this.comboBoxTables.Size = new System.Drawing.Size(368, 21);
			this.comboBoxTables.TabIndex = 3;
			this.comboBoxTables.MouseDown += new System.Windows.Forms.MouseEventHandler(this.comboBoxTables_MouseDown);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 328);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(328, 16);
			this.label7.TabIndex = 1;
			this.label7.Text = "Select Table:";
			// 
			// comboBoxDatabase
			// 
			this.comboBoxDatabase.Location = new System.Drawing.Point(8, 304);
			this.comboBoxDatabase.Name = "comboBoxDatabase";
			this.comboBoxDatabase.Size = new System.Drawing.Size(368, 21);
			this.comboBoxDatabase.TabIndex = 3;
			this.comboBoxDatabase.DropDown += new System.EventHandler(this.comboBoxDatabase_DropDown);
			this.comboBoxDatabase.TextChanged += new System.EventHandler(this.comboBoxDatabase_TextChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 288);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(328, 16);
			this.label8.TabIndex = 1;
			this.label8.Text = "Select Database:";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.textBoxConnectionString);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.textBoxUserName);
			this.groupBox1.Controls.Add(this.textBoxPassword);
			this.groupBox1.Controls.Add(this.checkBoxBlankPassword);
			this.groupBox1.Controls.Add(this.checkBoxSavePassword);
			this.groupBox1.Controls.Add(this.buttonTestConnection);
			this.groupBox1.Controls.Add(this.radioButtonUseDataSource);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.comboBoxTables);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.comboBoxDatabase);
			this.groupBox1.Controls.Add(this.comboBoxDataSources);
			this.groupBox1.Controls.Add(this.buttonRefresh);
			this.groupBox1.Controls.Add(this.radioButtonUseConnectionString);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(392, 408);
			this.groupBox1.TabIndex = 11;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "ODBC Data Source";
			// 
			// FormODBC
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(410, 456);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "FormODBC";
			this.Text = "Database Connection";
			this.Load += new System.EventHandler(this.FormODBC_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// Open the database and read the data into the users arraylist
		/// </summary>
		public void ReadData()
		{
			// Both lists are replaced, not appended to, so a second read discards the earlier
			// data.
			parent.log("Opening table file :" + comboBoxTables.Text);
			parent.headers = new System.Collections.ArrayList();
			parent.users = new System.Collections.ArrayList();
			OdbcConnection myConnection = getConnection();
			OdbcCommand myCommand = new OdbcCommand("select * from " + comboBoxTables.Text, myConnection);
			myConnection.Open();
			try
			{
				OdbcDataReader myReader;
				myReader = myCommand.ExecuteReader();
				bool headersRead = false;
				// Header names are taken from the first row only, so a table with no rows leaves
				// headers empty as well as users.
				while(myReader.Read())
				{
					int i;
					if ( !headersRead )
					{
						for (i = 0; i < myReader.FieldCount; i++)
						{
							parent.headers.Add(myReader.GetName(i));
						}
						headersRead = true;
					}
					User user = new User(parent);
					for (i = 0; i < myReader.FieldCount; i++)
					{
						// Null columns are skipped, so the User never sees that field as defined.
						if ( !myReader.IsDBNull(i) )
						{
							try
							{
								// GetString is called before setDefined, so a column it cannot
								// read as a string is logged and left undefined rather than half
								// set.
								string required = myReader.GetString(i);
								user.setDefined(myReader.GetName(i));
								user.setVal(myReader.GetName(i), required);
							}
							catch ( Exception )
							{
								parent.log("Error reading field :" + myReader.GetName(i) );
							}
						}
					}
					parent.users.Add(user);
				}
			}
			finally
			{
				myConnection.Close();
			}
		}

		/// <summary>
		/// Get a connection with the current parameters
		/// </summary>
		/// <returns>OdbcConnection</returns>
		private OdbcConnection getConnection()
		{
			OdbcConnection myConnection = null;
			string connectionString;
			if (!radioButtonUseConnectionString.Checked)
			{
				// Example: server "SRV1" and database "Sales" give "Driver={SQL
				// Server};Server=SRV1;Database=Sales;".
				connectionString = "Driver={SQL Server};Server=" +
					comboBoxDataSources.Text +
					";Database=" +
					comboBoxDatabase.Text +
					";";
				// The built string is copied into the connection-string box, so OK saves it to the
				// registry even in server mode.
				this.textBoxConnectionString.Text = connectionString;
			}
			else
			{
				connectionString = this.textBoxConnectionString.Text;
			}
			// Credentials are added only when a user name is given; a password with no user name
			// is ignored.
			if ( textBoxUserName.Text.Length > 0 )
			{
				// UID and PWD are added as separate keys after a ';', which a typed string may
				// lack. With a blank password only UID is sent.
				if ( !connectionString.EndsWith(";") )
				{
					connectionString = connectionString + ";";
				}
				connectionString = connectionString + "UID=" + quoteValue(textBoxUserName.Text) + ";";
				if ( !checkBoxBlankPassword.Checked )
				{
					connectionString = connectionString + "PWD=" + quoteValue(textBoxPassword.Text) + ";";
				}
			}
			myConnection = new OdbcConnection(connectionString);
			return myConnection;
		}

		/// <summary>
		/// Wrap a connection string value in braces when it holds characters that would end it early
		/// </summary>
		private static string quoteValue(string val)
		{
			// Example: "abc" is returned unchanged, while "x}y;" becomes "{x}}y;}", with the inner
			// brace doubled so the driver reads it literally.
			if ( val.IndexOfAny(new char[] { ';', '{', '}' }) < 0 )
			{
				return val;
			}
			return "{" + val.Replace("}", "}}") + "}";
		}

		public void SetSqlServer(string serverName, string username, string password, string database, string table)
		{
			// Both radio buttons sit in groupBox1, so checking this one clears the other and its
			// CheckedChanged handler enables the server controls. Each later assignment fires its
			// TextChanged handler and clears the dependent lists.
			this.radioButtonUseDataSource.Checked = true;
			this.comboBoxDataSources.Text = serverName;
			this.textBoxUserName.Text = username;
			this.textBoxPassword.Text = password;
			this.comboBoxDatabase.Text = database;
			this.comboBoxTables.Text = table;
		}

		public void SetConnectionString(string connectionString, string username, string password, string table)
		{
			this.radioButtonUseConnectionString.Checked = true;
			this.textBoxConnectionString.Text = connectionString;
			this.textBoxUserName.Text = username;
			this.textBoxPassword.Text = password;
			this.comboBoxTables.Text = table;
		}

		/// <summary>
		/// The command is built but never run, so success means only that the connection opened.
		/// </summary>
		private void testConnection()
		{
			this.comboBoxTables.Items.Clear();
			OdbcConnection myConnection = getConnection();
			OdbcCommand myCommand = new OdbcCommand("select name, user_name(uid) from sysobjects where type='U'", myConnection);
			myConnection.Open();
			myConnection.Close();
		}
	
		/// <summary>
		/// Populate the tables combo box
		/// </summary>
		private void populateTables()
		{
			OdbcConnection myConnection = null;
			try
			{
				this.comboBoxTables.Items.Clear();
				myConnection = getConnection();
				OdbcCommand myCommand = new OdbcCommand("select name, user_name(uid) from sysobjects where type='U'", myConnection);
				myConnection.Open();
				OdbcDataReader myReader;
				myReader = myCommand.ExecuteReader();

				while(myReader.Read())
				{
					for (int i = 0; i < myReader.FieldCount; i++)
					{
						if ( !myReader.IsDBNull(i) )
						{
							// Only the "name" column goes into the list; the owner column returned
							// by the query is ignored.
							if ( myReader.GetName(i).ToUpper() == "NAME" )
							{
								this.comboBoxTables.Items.Add(myReader.GetString(i));
							}
						}
					}
				}
				myConnection.Close();
				this.databaseChanged = false;
			}
			catch ( Exception )
			{
				this.databaseChanged = true;
				if ( myConnection != null )
				{
					myConnection.Close();
				}
				// Rethrown after closing, so callers decide whether the failure is shown.
				throw;
			}
		}

		public void useDataSource(bool val)
		{
			comboBoxDataSources.Enabled = val;
			buttonRefresh.Enabled = val;
			// In server mode the connection-string box is disabled, but getConnection still writes
			// into it.
			textBoxConnectionString.Enabled = !val;
			comboBoxDatabase.Enabled = val;
			label8.Enabled = val;
		}

		private void radioButtonUseDataSource_Click(object sender, System.EventArgs e)
		{
			useDataSource(true);			
		}

		private void radioButtonUseConnectionString_CheckedChanged(object sender, System.EventArgs e)
		{
			// Programmatic Checked changes do not raise Click, so this handler, not the Click one,
			// keeps the enabled state right when code switches modes.
			useDataSource(!radioButtonUseConnectionString.Checked);
		}

		private void FormODBC_Load(object sender, System.EventArgs e)
		{
			try
			{
				this.connectionValidated = false;
				RegistryKey regkey = Registry.CurrentUser;
				// If the key or any value is missing, the exception skips every later line in
				// silence, and controls set before that point keep their values.
				regkey = regkey.OpenSubKey("Software\\Dalterex\\AD Bulk Users",true);
				// Restoring the mode first lets the text assignments below happen with the
				// matching controls enabled.
				if ( System.Convert.ToBoolean(regkey.GetValue("UseConnectionString").ToString()) )
				{
					this.radioButtonUseConnectionString.Checked = true;
				}
				this.textBoxConnectionString.Text = regkey.GetValue("ConnectionString").ToString();
				this.textBoxUserName.Text = AD_Users.EncDec.Decrypt(regkey.GetValue("DBUsername").ToString(),parent.encpassword);
				this.textBoxPassword.Text = AD_Users.EncDec.Decrypt(regkey.GetValue("DBPassword").ToString(),parent.encpassword);
				this.checkBoxBlankPassword.Checked = System.Convert.ToBoolean(regkey.GetValue("BlankPassword").ToString());
				this.checkBoxSavePassword.Checked = System.Convert.ToBoolean(regkey.GetValue("SavePassword").ToString());
				this.comboBoxDataSources.Text = regkey.GetValue("DataSource").ToString();
				this.comboBoxTables.Text = regkey.GetValue("Table").ToString();
				this.comboBoxDatabase.Text = regkey.GetValue("Database").ToString();
				regkey.Close();
			}
			catch ( Exception ) {}
		}

		private void buttonTestConnection_Click(object sender, System.EventArgs e)
		{
			try
			{
				testConnection();
				this.connectionValidated = true;
				MessageBox.Show(this, "Test connection succeeded", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch ( Exception ex )
			{
				MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void comboBoxTables_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The list loads only when empty. Changing the database text empties it, so the next
			// click queries again. Failures are swallowed and the list simply stays empty.
			if ( comboBoxTables.Items.Count == 0 )
			{
				try
				{
					populateTables();
					this.connectionValidated = true;
				}
				catch ( Exception )
				{

				}
				if ( comboBoxTables.Items.Count != 0 )
				{
					comboBoxTables.SelectedIndex = 0;
				}
			}
		}

		private void checkBoxBlankPassword_CheckStateChanged(object sender, System.EventArgs e)
		{
			this.serverChanged = true;
			// Credentials changed, so the database list must be enumerated again with the new
			// login.
			comboBoxDatabase.Items.Clear();
			textBoxPassword.Enabled = !checkBoxBlankPassword.Checked;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// The Cancel button is not wired to this handler. OK's DialogResult closes a modal
			// dialog after this handler returns, whatever happens here.
			if ( !this.connectionValidated )
			{
				try
				{
					testConnection();
					this.connectionValidated = true;
				}
				catch ( Exception ex )
				{
					MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			if ( connectionValidated )
			{
				try
				{
					RegistryKey regkey = Registry.CurrentUser;
					// CreateSubKey makes sure the key exists, so OpenSubKey for writing does not
					// return null on first use.
					regkey.CreateSubKey("Software\\Dalterex\\AD Bulk Users").Close();
					regkey = Registry.CurrentUser;
					regkey = regkey.OpenSubKey("Software\\Dalterex\\AD Bulk Users",true);
					regkey.SetValue("DBUsername",AD_Users.EncDec.Encrypt(textBoxUserName.Text,parent.encpassword));
					regkey.SetValue("SavePassword",checkBoxSavePassword.Checked.ToString());
					regkey.SetValue("UseConnectionString",radioButtonUseConnectionString.Checked.ToString());
					if ( checkBoxSavePassword.Checked )
					{
						regkey.SetValue("BlankPassword",checkBoxBlankPassword.Checked.ToString());
						regkey.SetValue("DBPassword",AD_Users.EncDec.Encrypt(textBoxPassword.Text,parent.encpassword));
					}
					else
					{
						// Without Save Password, a cleared password is stored and the blank flag
						// is reset, so the next Load shows an empty, enabled password box.
						regkey.SetValue("BlankPassword","FALSE");
						regkey.SetValue("DBPassword",AD_Users.EncDec.Encrypt("",parent.encpassword));
					}
					regkey.SetValue("ConnectionString",textBoxConnectionString.Text);
					regkey.SetValue("DataSource",comboBoxDataSources.Text);
					regkey.SetValue("Table",comboBoxTables.Text);
					regkey.SetValue("Database",comboBoxDatabase.Text);
					regkey.Close();
				}
				catch ( Exception ) {}
			}
			// The data is read even when validation failed. Any error then appears in its own
			// message box.
			try
			{
				ReadData();
			}
			catch ( Exception exc )
			{
				MessageBox.Show(this, exc.Message, "Error Reading data", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void buttonRefresh_Click(object sender, System.EventArgs e)
		{
			try
			{
				Moletrator.SQLDocumentor.SQLInfoEnumerator Enumerator = new Moletrator.SQLDocumentor.SQLInfoEnumerator();
				comboBoxDataSources.Items.Clear();
				comboBoxDataSources.Items.AddRange(Enumerator.EnumerateSQLServers());
				this.gotServers = true;
			}
			catch ( Exception )
			{
				MessageBox.Show(this, "Unable to list servers", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Left false after a failure, so the next server drop-down tries again.
				this.gotServers = false;
			}		
		}

		private void comboBoxDataSources_DropDown(object sender, System.EventArgs e)
		{
			if ( !this.gotServers )
			{
				buttonRefresh_Click(sender, e);
			}
		}

		private void comboBoxDataSources_TextChanged(object sender, System.EventArgs e)
		{
			this.serverChanged = true;
			comboBoxDatabase.Items.Clear();
		}

		private void comboBoxDatabase_DropDown(object sender, System.EventArgs e)
		{
			if ( this.serverChanged )
			{
				try
				{
					// Fills the server list first if needed. A failure there shows its own
					// message, and database enumeration still goes on with the typed server text.
					if ( !this.gotServers )
					{
						buttonRefresh_Click(sender, e);
					}
					comboBoxDatabase.Items.Clear();
					Moletrator.SQLDocumentor.SQLInfoEnumerator Enumerator = new Moletrator.SQLDocumentor.SQLInfoEnumerator();
					if ( textBoxUserName.Text.Length > 0 )
					{
						Enumerator.Username=this.textBoxUserName.Text;
					}
					if ( !checkBoxBlankPassword.Checked )
					{
						Enumerator.Password=this.textBoxPassword.Text;
					}
					Enumerator.SQLServer=comboBoxDataSources.Text;
					string [] objDatabases = Enumerator.EnumerateSQLServersDatabases();
					// Any name that also appears in the server list is left out. Example: with
					// "SRV1" listed as a server, a database named "SRV1" is skipped.
					foreach(string objDatabaseName in objDatabases)
					{
						bool found = false;
						foreach(string serverName in comboBoxDataSources.Items)
						{
							if ( objDatabaseName == serverName )
							{
								found = true;
								break;
							}
						}
						if ( !found )
						{
							comboBoxDatabase.Items.Add(objDatabaseName);
						}
					}
					// Cleared only on success, so after an error the next drop-down tries again.
					this.serverChanged = false;
				}
				catch ( Exception )
				{
					MessageBox.Show(this, "Unable to list databases", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void textBoxUserName_TextChanged(object sender, System.EventArgs e)
		{
			this.serverChanged = true;
			comboBoxDatabase.Items.Clear();
		}

		private void textBoxPassword_TextChanged(object sender, System.EventArgs e)
		{
			this.serverChanged = true;
			comboBoxDatabase.Items.Clear();
		}

		private void comboBoxDatabase_TextChanged(object sender, System.EventArgs e)
		{
			// A different database means different tables, so the table list is emptied and
			// reloads on its next click.
			this.databaseChanged = true;
			comboBoxTables.Items.Clear();
		}
	}
}
