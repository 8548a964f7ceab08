/*
 * Main window of a bulk user tool for Active Directory. It loads user rows from a delimited file
 * or through FormODBC and shows one user at a time in Property controls built from gui.xml. It
 * then creates, modifies or deletes each user over LDAP. Rows become User objects in users, with
 * the header row in headers; saveUser and displayUser copy values between the selected User and
 * the controls, so saveUser must run before selectedUser changes or an import starts.
 * buttonImport_Click runs testConnection, optionally testDestinationOUs, then finds each user by
 * sAMAccountName and hands it to updateUser, which writes attributes one by one. Every message
 * goes into stringBuilder, which the log box, Save, Print and the /log file all read, and
 * Form1_Load's command-line switches can preset settings, load data and run the import unattended.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.DirectoryServices;
using System.IO;
using System.Text;
using System.Reflection;
using System.Xml; 
using System.Drawing.Printing;



namespace AD_Users
{
	public class FormMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Log buffer shared by the whole form. log and debugLog only append here; the log box
		/// shows it after flushLog or an explicit assignment, and Save, Print and the /log file
		/// read it directly, so clearing the log box does not empty it.
		/// </summary>
		private StringBuilder stringBuilder = new StringBuilder();
		private PrintDocument printDoc = new PrintDocument();
		private PageSettings pgSettings = new PageSettings();

		/// <summary>
		/// Windows-1252 code page, used to read input files and to turn cell values back into bytes
		/// when multi-valued cells are reparsed.
		/// </summary>
		public static System.Text.Encoding defaultEncoding = System.Text.Encoding.GetEncoding(1252);
		/// <summary>
		/// True while the window is narrowed to hide the log panel; buttonShowLog_Click toggles it.
		/// </summary>
		private bool large = false;
		/// <summary>
		/// Set by /validate; buttonImport_Click then runs testDestinationOUs first and skips the
		/// import entirely if any user fails.
		/// </summary>
		private bool validate = false;
		/// <summary>
		/// Path from /log:; when non-empty the whole log buffer is written there at the end of
		/// every import, including one that ends early.
		/// </summary>
		private string logFile = "";
		/// <summary>
		/// Splits multi-valued cells such as memberOf and homeFolder, which must differ from the
		/// comma inside distinguished names; /subseparator: replaces it and pushes the new value
		/// into every Property.
		/// </summary>
		public char subSeparator = ';';
		/// <summary>
		/// Field separator for the input file and for reparsing multi-valued attributes such as
		/// proxyAddresses; /separator: replaces it before any file is read.
		/// </summary>
		public char separator = ',';
		public bool debug = false;
		/// <summary>
		/// Fixed target for the home-folder list, set by /foldersfile:; while it is empty
		/// saveFolders asks for a file name with a save dialog.
		/// </summary>
		private string defaultFilename = "";

		/// <summary>
		/// Bit values of the userAccountControl attribute. updateUser sets or clears one bit at a
		/// time with | and &amp; ~, so the other bits keep the value read from the directory.
		/// </summary>
		const int SCRIPT = 0x00001;
		const int ACCOUNTDISABLE = 0x0002;
		const int HOMEDIR_REQUIRED = 0x0008;
		const int LOCKOUT = 0x0010;
		const int PASSWD_NOTREQD = 0x0020;
		const int PASSWD_CANT_CHANGE =  0x00000040;
		const int ENCRYPTED_TEXT_PWD_ALLOWED = 0x0080;
		const int TEMP_DUPLICATE_ACCOUNT = 0x0100;
		const int NORMAL_ACCOUNT = 0x0200;
		const int INTERDOMAIN_TRUST_ACCOUNT = 0x0800;
		const int WORKSTATION_TRUST_ACCOUNT = 0x1000;
		const int SERVER_TRUST_ACCOUNT = 0x2000;
		const int DONT_EXPIRE_PASSWORD = 0x10000;
		const int MNS_LOGON_ACCOUNT = 0x20000;
		const int SMARTCARD_REQUIRED = 0x40000;
		const int TRUSTED_FOR_DELEGATION = 0x80000;
		const int NOT_DELEGATED = 0x100000;
		const int USE_DES_KEY_ONLY = 0x200000;
		const int DONT_REQ_PREAUTH = 0x400000;
		const int PASSWORD_EXPIRED = 0x800000;
		const int TRUSTED_TO_AUTH_FOR_DELEGATION = 0x1000000;

		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageSettings;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Button buttonSelect;
		private System.Windows.Forms.Button buttonPrevious;
		private System.Windows.Forms.Button buttonNext;
		private System.Windows.Forms.Button buttonImport;
		private System.Windows.Forms.Button buttonShowLog;
		public System.Windows.Forms.OpenFileDialog openFileDialog;
		/// <summary>
		/// Column names from the first line of the file; index i names the i-th field of every
		/// later row.
		/// </summary>
		public System.Collections.ArrayList headers;
		/// <summary>
		/// User objects, one per data row in file order; selectedUser indexes into it and the
		/// import walks it from the start.
		/// </summary>
		public System.Collections.ArrayList users;
		private System.Windows.Forms.RichTextBox richTextBoxLog;
		private System.Windows.Forms.ProgressBar progress;
		private System.Windows.Forms.Label file;
		private System.Windows.Forms.Label labelStatus;
		/// <summary>
		/// Index of the user shown in the controls. saveUser writes back to this index, so it must
		/// only change after saveUser has run.
		/// </summary>
		private int selectedUser;
		/// <summary>
		/// Property controls built by parseXml; each name is the key for User values and, for text
		/// and other types, also the LDAP attribute written by updateUser.
		/// </summary>
		public System.Collections.ArrayList properties;
		private System.Windows.Forms.TextBox textBoxContainer;
		public System.Windows.Forms.TextBox textBoxUsername;
		private System.Windows.Forms.TextBox textBoxServer;
		public System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Button buttonTestConnection;
		private System.Windows.Forms.Label labelResults;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label11;
		/// <summary>
		/// Key handed to EncDec for the stored username and password; Form1_Load sets it before
		/// reading them and FormMain_Closing reuses it when writing them.
		/// </summary>
		public string encpassword;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.RichTextBox richTextBoxHomeMDB;
		/// <summary>
		/// Print job for the log; Form1_Load attaches PrintPageHandler to it.
		/// </summary>
		private System.Drawing.Printing.PrintDocument m_pd = null;
		/// <summary>
		/// Wrapped log lines produced by SplitUpText and consumed in order by PrintPageHandler.
		/// </summary>
		private System.Collections.ArrayList m_al = null;
		Font font = null;
		float fTopMargin = 0;
		float fLeftMargin = 0;
		float fPosition = 0;
		float fHeight= 0;
		/// <summary>
		/// Lines per page, total wrapped lines and next line to print. m_nCurrentLine carries over
		/// between PrintPage calls, so buttonPrint_Click resets it before each job.
		/// </summary>
		int m_nLineCount =0;
		int m_nCurrentLine =0;
		int m_nRowCount = 0;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonPrint;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		/// <summary>
		/// Command-line arguments; only stored by the constructor and read switch by switch in
		/// Form1_Load.
		/// </summary>
		private string[] args;
		/// <summary>
		/// Whether the form stays open after an import. Form1_Load clears it when data comes from
		/// /file: or a database, /leaveOpen sets it again, and buttonImport_Click closes the form
		/// when it is false.
		/// </summary>
		bool leaveOpen ;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemSave;
		private System.Windows.Forms.MenuItem menuItemPrint;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItemContents;
		private System.Windows.Forms.MenuItem menuItemAbout;
		/// <summary>
		/// Home folders queued by CreateDir during an import; a new list is made at the start of
		/// each import and saveFolders writes it out at the end.
		/// </summary>
		ArrayList folders ;
		private System.Windows.Forms.Button buttonValidate;
		private System.Windows.Forms.Button buttonSelectDB;
		private System.Windows.Forms.CheckBox checkBoxNoDestinationOuNoMove;
		private System.Windows.Forms.CheckBox checkBoxCreateInsteadOfDelete;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public FormMain(string[] args)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Controls exist once InitializeComponent returns; the arguments are only read later,
			// when Load fires.
			this.args = args;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormMain));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageSettings = new System.Windows.Forms.TabPage();
			this.checkBoxNoDestinationOuNoMove = new System.Windows.Forms.CheckBox();
			this.buttonValidate = new System.Windows.Forms.Button();
			this.buttonBrowse = new System.Windows.Forms.Button();
			this.label12 = new System.Windows.Forms.Label();
			this.richTextBoxHomeMDB = new System.Windows.Forms.RichTextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.buttonTestConnection = new System.Windows.Forms.Button();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.labelResults = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.textBoxContainer = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxUsername = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.checkBoxCreateInsteadOfDelete = new System.Windows.Forms.CheckBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.progress = new System.Windows.Forms.ProgressBar();
			this.file = new System.Windows.Forms.Label();
			this.labelStatus = new System.Windows.Forms.Label();
			this.buttonSelect = new System.Windows.Forms.Button();
			this.buttonPrevious = new System.Windows.Forms.Button();
			this.buttonNext = new System.Windows.Forms.Button();
			this.buttonImport = new System.Windows.Forms.Button();
			this.buttonShowLog = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.richTextBoxLog = new System.Windows.Forms.RichTextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.button1 = new System.Windows.Forms.Button();
			this.buttonPrint = new System.Windows.Forms.Button();
			this.buttonSave = new System.Windows.Forms.Button();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemSave = new System.Windows.Forms.MenuItem();
			this.menuItemPrint = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemContents = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.buttonSelectDB = new System.Windows.Forms.Button();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.tabPageSettings.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Anchor = ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left );
			this.tabControl.Location = new System.Drawing.Point(8, 8);
			this.tabControl.Multiline = true;
			this.tabControl.Name = "tabControl";
			this.tabControl.Padding = new System.Drawing.Point(15, 3);
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(448, 424);
			this.tabControl.SizeMode = System.Windows.Forms.TabSizeMode.FillToRight;
			this.tabControl.TabIndex = 0;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPageSettings
			// 
			this.tabPageSettings.Controls.Add(this.checkBoxNoDestinationOuNoMove);
			this.tabPageSettings.Controls.Add(this.buttonValidate);
			this.tabPageSettings.Controls.Add(this.buttonBrowse);
			this.tabPageSettings.Controls.Add(this.label12);
			this.tabPageSettings.Controls.Add(this.richTextBoxHomeMDB);
			this.tabPageSettings.Controls.Add(this.label6);
			this.tabPageSettings.Controls.Add(this.buttonTestConnection);
			this.tabPageSettings.Controls.Add(this.textBoxPassword);
			this.tabPageSettings.Controls.Add(this.label7);
			this.tabPageSettings.Controls.Add(this.labelResults);
			this.tabPageSettings.Controls.Add(this.label5);
			this.tabPageSettings.Controls.Add(this.textBoxContainer);
			this.tabPageSettings.Controls.Add(this.label4);
			this.tabPageSettings.Controls.Add(this.label3);
			this.tabPageSettings.Controls.Add(this.textBoxUsername);
			this.tabPageSettings.Controls.Add(this.label2);
			this.tabPageSettings.Controls.Add(this.textBoxServer);
			this.tabPageSettings.Controls.Add(this.label1);
			this.tabPageSettings.Controls.Add(this.label11);
			this.tabPageSettings.Controls.Add(this.checkBoxCreateInsteadOfDelete);
			this.tabPageSettings.Location = new System.Drawing.Point(4, 22);
			this.tabPageSettings.Name = "tabPageSettings";
			this.tabPageSettings.Size = new System.Drawing.Size(440, 497);
			this.tabPageSettings.TabIndex = 0;
			this.tabPageSettings.Text = "Settings";
			this.tabPageSettings.Click += new System.EventHandler(this.tabPageSettings_Click);
			// 
			// checkBoxNoDestinationOuNoMove
			// 
			this.checkBoxNoDestinationOuNoMove.BackColor = System.Drawing.SystemColors.Control;
			this.checkBoxNoDestinationOuNoMove.Checked = true;
			this.checkBoxNoDestinationOuNoMove.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxNoDestinationOuNoMove.Location = new System.Drawing.Point(8, 330);
			this.checkBoxNoDestinationOuNoMove.Name = "checkBoxNoDestinationOuNoMove";
			this.checkBoxNoDestinationOuNoMove.Size = new System.Drawing.Size(250, 24);
			this.checkBoxNoDestinationOuNoMove.TabIndex = 26;
			this.checkBoxNoDestinationOuNoMove.Text = "Modify property: Do not move User";
			// 
			// buttonValidate
			// 
			this.buttonValidate.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonValidate.Location = new System.Drawing.Point(8, 275);
			this.buttonValidate.Name = "buttonValidate";
			this.buttonValidate.Size = new System.Drawing.Size(96, 23);
			this.buttonValidate.TabIndex = 25;
			this.buttonValidate.Text = "Validate";
			this.buttonValidate.Click += new System.EventHandler(this.buttonValidate_Click);
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonBrowse.Location = new System.Drawing.Point(352, 144);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.TabIndex = 24;
			this.buttonBrowse.Text = "Browse";
			this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
			// 
			// label12
			// 
			this.label12.BackColor = System.Drawing.SystemColors.Control;
			this.label12.Location = new System.Drawing.Point(24, 264);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(56, 16);
			this.label12.TabIndex = 23;
			this.label12.Text = "Example:";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label12.Visible = false;
			// 
			// richTextBoxHomeMDB
			// 
			this.richTextBoxHomeMDB.Location = new System.Drawing.Point(8, 200);
			this.richTextBoxHomeMDB.Name = "richTextBoxHomeMDB";
			this.richTextBoxHomeMDB.Size = new System.Drawing.Size(424, 70);
			this.richTextBoxHomeMDB.TabIndex = 22;
			this.richTextBoxHomeMDB.Text = "";
			this.richTextBoxHomeMDB.TextChanged += new System.EventHandler(this.richTextBoxHomeMDB_TextChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 184);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(296, 16);
			this.label6.TabIndex = 21;
			this.label6.Text = "Exchange Store:";
			// 
			// buttonTestConnection
			// 
			this.buttonTestConnection.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonTestConnection.Location = new System.Drawing.Point(110, 275);
			this.buttonTestConnection.Name = "buttonTestConnection";
			this.buttonTestConnection.Size = new System.Drawing.Size(96, 23);
			this.buttonTestConnection.TabIndex = 10;
			this.buttonTestConnection.Text = "Test Connection";
			this.buttonTestConnection.Click += new System.EventHandler(this.buttonTestConnection_Click);
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(8, 104);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(424, 20);
			this.textBoxPassword.TabIndex = 5;
			this.textBoxPassword.Text = "";
			// 
			// label7
			// 
			this.label7.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.label7.BackColor = System.Drawing.SystemColors.Control;
			this.label7.Location = new System.Drawing.Point(8, 483);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(296, 16);
			this.label7.TabIndex = 19;
			this.label7.Visible = false;
			// 
			// labelResults
			// 
			this.labelResults.Location = new System.Drawing.Point(8, 303);
			this.labelResults.Name = "labelResults";
			this.labelResults.Size = new System.Drawing.Size(424, 32);
			this.labelResults.TabIndex = 9;
			this.labelResults.Text = "Result:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(180, 168);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(250, 16);
			this.label5.TabIndex = 8;
			this.label5.Text = "Example: CN=Users,DC=Domain,DC=Com";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxContainer
			// 
			this.textBoxContainer.Location = new System.Drawing.Point(8, 144);
			this.textBoxContainer.Name = "textBoxContainer";
			this.textBoxContainer.Size = new System.Drawing.Size(336, 20);
			this.textBoxContainer.TabIndex = 7;
			this.textBoxContainer.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 128);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(296, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Active Directory Container:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 88);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(296, 16);
			this.label3.TabIndex = 4;
			this.label3.Text = "Active Directory Password:";
			// 
			// textBoxUsername
			// 
			this.textBoxUsername.Location = new System.Drawing.Point(8, 64);
			this.textBoxUsername.Name = "textBoxUsername";
			this.textBoxUsername.Size = new System.Drawing.Size(424, 20);
			this.textBoxUsername.TabIndex = 3;
			this.textBoxUsername.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(296, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Active Directory Username:";
			// 
			// textBoxServer
			// 
			this.textBoxServer.Location = new System.Drawing.Point(8, 24);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Size = new System.Drawing.Size(424, 20);
			this.textBoxServer.TabIndex = 1;
			this.textBoxServer.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(296, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Active Directory Server Name:";
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(96, 264);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(336, 64);
			this.label11.TabIndex = 21;
			this.label11.Text = "CN=Mailbox Store (Your Server),CN=Your Storage Group, CN=InformationStore, CN=You" +
				"r Server,CN=Servers,CN=Your Administrative Group,CN=Administrative Groups,CN=You" +
				"r Org, CN=Microsoft Exchange,CN=Services,CN=Configuration, DC=Yourdomain, DC=Co" +
				"m";
			this.label11.Visible = false;
			// 
			// checkBoxCreateInsteadOfDelete
			// 
			this.checkBoxCreateInsteadOfDelete.BackColor = System.Drawing.SystemColors.Control;
			this.checkBoxCreateInsteadOfDelete.Location = new System.Drawing.Point(8, 350);
			this.checkBoxCreateInsteadOfDelete.Name = "checkBoxCreateInsteadOfDelete";
			this.checkBoxCreateInsteadOfDelete.Size = new System.Drawing.Size(330, 24);
			this.checkBoxCreateInsteadOfDelete.TabIndex = 26;
			this.checkBoxCreateInsteadOfDelete.Text = "Delete property: Create User if it does not exist";
			// 
			// label8
			// 
			this.label8.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.label8.Location = new System.Drawing.Point(8, 440);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(56, 16);
			this.label8.TabIndex = 11;
			this.label8.Text = "Progress:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label9
			// 
			this.label9.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.label9.Location = new System.Drawing.Point(6, 464);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(56, 16);
			this.label9.TabIndex = 12;
			this.label9.Text = " Status:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label10
			// 
			this.label10.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.label10.Location = new System.Drawing.Point(8, 488);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(56, 16);
			this.label10.TabIndex = 13;
			this.label10.Text = " File:";
			this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// progress
			// 
			this.progress.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.progress.Location = new System.Drawing.Point(64, 440);
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(384, 16);
			this.progress.TabIndex = 14;
			// 
			// file
			// 
			this.file.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.file.Location = new System.Drawing.Point(64, 488);
			this.file.Name = "file";
			this.file.Size = new System.Drawing.Size(384, 32);
			this.file.TabIndex = 16;
			// 
			// labelStatus
			// 
			this.labelStatus.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.labelStatus.BackColor = System.Drawing.SystemColors.Control;
			this.labelStatus.Location = new System.Drawing.Point(64, 464);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(384, 16);
			this.labelStatus.TabIndex = 15;
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonSelect
			// 
			this.buttonSelect.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonSelect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonSelect.Location = new System.Drawing.Point(8, 521);
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.Size = new System.Drawing.Size(80, 24);
			this.buttonSelect.TabIndex = 17;
			this.buttonSelect.Text = "&Select File";
			this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
			// 
			// buttonPrevious
			// 
			this.buttonPrevious.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonPrevious.Enabled = false;
			this.buttonPrevious.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonPrevious.Location = new System.Drawing.Point(168, 521);
			this.buttonPrevious.Name = "buttonPrevious";
			this.buttonPrevious.Size = new System.Drawing.Size(72, 24);
			this.buttonPrevious.TabIndex = 18;
			this.buttonPrevious.Text = "Pre&vious";
			this.buttonPrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
			// 
			// buttonNext
			// 
			this.buttonNext.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonNext.Enabled = false;
			this.buttonNext.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonNext.Location = new System.Drawing.Point(240, 521);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new System.Drawing.Size(72, 24);
			this.buttonNext.TabIndex = 19;
			this.buttonNext.Text = "&Next";
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// buttonImport
			// 
			this.buttonImport.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonImport.Enabled = false;
			this.buttonImport.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonImport.Location = new System.Drawing.Point(312, 521);
			this.buttonImport.Name = "buttonImport";
			this.buttonImport.Size = new System.Drawing.Size(72, 24);
			this.buttonImport.TabIndex = 20;
			this.buttonImport.Text = "&Import";
			this.buttonImport.Click += new System.EventHandler(this.buttonImport_Click);
			// 
			// buttonShowLog
			// 
			this.buttonShowLog.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonShowLog.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonShowLog.Location = new System.Drawing.Point(384, 521);
			this.buttonShowLog.Name = "buttonShowLog";
			this.buttonShowLog.Size = new System.Drawing.Size(72, 24);
			this.buttonShowLog.TabIndex = 21;
			this.buttonShowLog.Text = "Hide &Log";
			this.buttonShowLog.Click += new System.EventHandler(this.buttonShowLog_Click);
			// 
			// richTextBoxLog
			// 
			this.richTextBoxLog.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right );
			this.richTextBoxLog.Location = new System.Drawing.Point(8, 16);
			this.richTextBoxLog.Name = "richTextBoxLog";
			this.richTextBoxLog.Size = new System.Drawing.Size(432, 480);
			this.richTextBoxLog.TabIndex = 22;
			this.richTextBoxLog.Text = "";
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom )
				| System.Windows.Forms.AnchorStyles.Left )
				| System.Windows.Forms.AnchorStyles.Right );
			this.groupBox1.Controls.Add(this.button1);
			this.groupBox1.Controls.Add(this.buttonPrint);
			this.groupBox1.Controls.Add(this.buttonSave);
			this.groupBox1.Controls.Add(this.richTextBoxLog);
			this.groupBox1.Location = new System.Drawing.Point(464, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(448, 537);
			this.groupBox1.TabIndex = 23;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Log";
			// 
			// button1
			// 
			this.button1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(224, 504);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(72, 24);
			this.button1.TabIndex = 25;
			this.button1.Text = "Clear";
			this.button1.Click += new System.EventHandler(this.button1_Click_2);
			// 
			// buttonPrint
			// 
			this.buttonPrint.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonPrint.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonPrint.Location = new System.Drawing.Point(368, 504);
			this.buttonPrint.Name = "buttonPrint";
			this.buttonPrint.Size = new System.Drawing.Size(72, 24);
			this.buttonPrint.TabIndex = 24;
			this.buttonPrint.Text = "Print";
			this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
			// 
			// buttonSave
			// 
			this.buttonSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.buttonSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonSave.Location = new System.Drawing.Point(296, 504);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(72, 24);
			this.buttonSave.TabIndex = 23;
			this.buttonSave.Text = "Save";
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItemFile,
																					 this.menuItemHelp,
																					 this.menuItem11});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemSave,
																						 this.menuItemPrint,
																						 this.menuItem10,
																						 this.menuItemExit});
			this.menuItemFile.Text = "&File";
			// 
			// menuItemSave
			// 
			this.menuItemSave.Index = 0;
			this.menuItemSave.Text = "&Save Log File";
			this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
			// 
			// menuItemPrint
			// 
			this.menuItemPrint.Index = 1;
			this.menuItemPrint.Text = "&Print Log File";
			this.menuItemPrint.Click += new System.EventHandler(this.menuItemPrint_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 2;
			this.menuItem10.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 3;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 1;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemContents,
																						 this.menuItem5,
																						 this.menuItem7,
																						 this.menuItem4,
																						 this.menuItem1,
																						 this.menuItem2,
																						 this.menuItem3,
																						 this.menuItemAbout,
																						 this.menuItem8});
			this.menuItemHelp.Text = "Help";
			// 
			// menuItemContents
			// 
			this.menuItemContents.Index = 0;
			this.menuItemContents.Text = "Contents";
			this.menuItemContents.Visible = false;
			this.menuItemContents.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "Help";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 2;
			this.menuItem7.Text = "Attributes List";
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 3;
			this.menuItem4.Text = "-";
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 4;
			this.menuItem1.Text = "Support";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 5;
			this.menuItem2.Text = "Dalterex Software";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click_1);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 6;
			this.menuItem3.Text = "-";
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 7;
			this.menuItemAbout.Text = "About AD Bulk Users";
			this.menuItemAbout.Visible = false;
			this.menuItemAbout.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 8;
			this.menuItem8.Text = "About AD Bulk Users";
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// buttonSelectDB
			// 
			this.buttonSelectDB.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.buttonSelectDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonSelectDB.Location = new System.Drawing.Point(88, 521);
			this.buttonSelectDB.Name = "buttonSelectDB";
			this.buttonSelectDB.Size = new System.Drawing.Size(80, 24);
			this.buttonSelectDB.TabIndex = 24;
			this.buttonSelectDB.Text = "&ODBC";
			this.buttonSelectDB.Click += new System.EventHandler(this.buttonSelectDB_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 2;
			this.menuItem11.Text = "Buy Now";
			this.menuItem11.Click += new System.EventHandler(this.menuItem11_Click);
			// 
			// FormMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(920, 553);
			this.Controls.Add(this.buttonSelectDB);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonShowLog);
			this.Controls.Add(this.buttonImport);
			this.Controls.Add(this.buttonNext);
			this.Controls.Add(this.buttonPrevious);
			this.Controls.Add(this.buttonSelect);
			this.Controls.Add(this.file);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.progress);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.tabControl);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "FormMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "AD Bulk Users 2.7 Trial Version";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.FormMain_Closing);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.tabPageSettings.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			
			// Visual styles must be enabled before the first control is created, which is why this
			// precedes constructing FormMain.
			Application.EnableVisualStyles();
			
			Application.DoEvents();
			// Runs the message loop until FormMain closes; an unattended import ends the program
			// by closing the form from buttonImport_Click.
			Application.Run(new FormMain(args)); 
		
		
		}
		/// <summary>
		/// Startup order matters here: gui.xml is parsed first because /subseparator: walks the
		/// Property list, separators are read before /file: so the file is split with them, and
		/// /log:, /leaveOpen and /validate are all set before /import starts the import at the end.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			// Must be set before the stored credentials below are decoded; FormMain_Closing uses
			// the same value when saving them again.
			encpassword = "ENCRYPTION_KEY_PLACEHOLDER";
			
			parseXml();
		
			// InitializeComponent does not place the Settings page in the tab control, so adding
			// it after parseXml makes it the last tab; buttonImport_Click relies on that when it
			// jumps to it on a connection error.
			tabControl.Controls.Add(tabPageSettings);
		

			try
			{
				// Prefills the server with the first domain controller found; outside a domain, or
				// with no controller returned, the exception is swallowed and the box stays empty.
				this.textBoxServer.Text = (string)this.getDomainControllers()[0];
			}
			catch (Exception ex) 
			{ 
			}
			try
			{	
                
				Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
				
				// OpenSubKey returns null when the key has not been created yet, so the next line
				// throws and the catch leaves the boxes empty; FormMain_Closing creates the key on
				// the way out.
				rk = rk.OpenSubKey("Software\\Dalterex\\AD Bulk Users",true);
				

				textBoxUsername.Text = EncDec.Decrypt((String)(rk.GetValue("Username")).ToString(),this.encpassword);
				textBoxPassword.Text = EncDec.Decrypt((String)(rk.GetValue("Password")).ToString(),this.encpassword);
				richTextBoxHomeMDB.Text = rk.GetValue("homeMDB").ToString();
				rk.Close();
			
			}
			catch(Exception ex) { }
			m_pd= new PrintDocument();
			m_pd.PrintPage+=new PrintPageEventHandler(PrintPageHandler);
			m_al =new ArrayList();
			// Monospaced font measured in pixels; PrintPageHandler uses its height as the line
			// pitch, starting at the 50-unit top and left margins set below.
			font =new Font("Courier New"
				,12
				,FontStyle.Regular
				,GraphicsUnit.Pixel);
			fTopMargin =50;
			fLeftMargin =50;
			fPosition=0;
			fHeight=0;
			foreach(string s in args)
			{
				// The value is everything after the first six characters, so /path: has to open
				// the argument, e.g. /path:OU=Staff,DC=corp,DC=com fills the container box with
				// OU=Staff,DC=corp,DC=com.
				if(s.IndexOf("/path:")>=0)
				{
					this.textBoxContainer.Text = s.Substring(6,s.Length-6);
				}
			}
			foreach(string s in args)
			{
				if(s.IndexOf("/separator:")>=0)
				{
					// Only the first character after the prefix is kept, so /separator:; gives ';'
					// and anything after it is ignored.
					separator = s.Substring("/separator:".Length,s.Length-"/separator:".Length)[0];
				}
				if(s.IndexOf("/subseparator:")>=0 || s.IndexOf("/subSeparator:")>=0)
				{
					// Both spellings have the same length, so slicing with the lower-case prefix
					// works for either; the new value is pushed into every Property so their own
					// splitting matches the form's.
					subSeparator = s.Substring("/subseparator:".Length,s.Length-"/subseparator:".Length)[0];		
					foreach(Property p in this.properties)
					{
						p.setSubSeparator(subSeparator);
					}
				}
			}
			// Interactive use stays open after an import by default; a file or database given on
			// the command line below switches to closing afterwards unless /leaveOpen follows.
			leaveOpen = true;
			bool validRead = false;
			foreach (string s in args)
			{
				if(s.IndexOf("/file:")>=0)
				{
					// The file is read with the separators given on the command line, parsed above.
					validRead = openFile(s.Substring(6,s.Length-6));
					leaveOpen = false;
				}
			}
			// Database switches are collected in their own pass first, so their position relative
			// to /sqlServer: or /connectionString: on the command line does not matter.
			string connectionString = "";
			string sqlServer = "";
			string dbUsername = "";
			string dbPassword = "";
			string dbDatabase = "";
			string dbTable = "";
			foreach (string s in args)
			{
				if(s.IndexOf("/dbUsername:")>=0)
					dbUsername = s.Substring(12,s.Length-12);
				if(s.IndexOf("/dbPassword:")>=0)
					dbPassword = s.Substring(12,s.Length-12);
				if(s.IndexOf("/database:")>=0)
					dbDatabase = s.Substring(10,s.Length-10);
				if(s.IndexOf("/table:")>=0)
					dbTable = s.Substring(7,s.Length-7);
			}
		
			try
			{
				// The break means only the first /sqlServer: or /connectionString: switch is used;
				// either path fills users through FormODBC.ReadData and shows the first user.
				foreach (string s in args)
				{
					// The server name is what follows "/sqlServer:".
					if(s.IndexOf("/sqlServer:")>=0)
					{
						sqlServer = s.Substring("/sqlServer:".Length,s.Length-"/sqlServer:".Length);
						FormODBC formODBC = new FormODBC(this);
						formODBC.SetSqlServer(sqlServer,dbUsername,dbPassword, dbDatabase,dbTable);
						formODBC.ReadData();
						leaveOpen = false;
						validRead = true;
						displayUser();
						this.buttonImport.Enabled = true;
						break;
					}
				 
					if(s.IndexOf("/connectionString:")>=0)
					{
						connectionString = s.Substring("/connectionString:".Length,s.Length-"/connectionString:".Length);
						FormODBC formODBC = new FormODBC(this);
						formODBC.SetConnectionString(connectionString,dbUsername,dbPassword,dbTable);
						formODBC.ReadData();
						leaveOpen = false;
						validRead = true;
						displayUser();
						this.buttonImport.Enabled = true;
						this.progress.Maximum = users.Count;
						this.progress.Value = this.progress.Maximum;
						break;
					}
				}
			}catch (Exception ex)
			{
				// Any database failure clears validRead, which also cancels a pending /import.
				this.log("Error reading from database:" + ex.Message);
				validRead = false;
			}


			foreach(string s in args)
			{
				// /foldersfile:"filename"
				if(s.IndexOf("/foldersfile:")>=0)
				{
					// Substring(13) drops the /foldersfile: prefix; with this set, saveFolders
					// writes straight to that file and shows no dialog.
					defaultFilename = s.Substring(13,s.Length-13);
				}
				// Keep form open after import is comple e.g. when all files read from database
				if(s.IndexOf("/leaveOpen") >= 0 || s.IndexOf("/leaveopen") >= 0)
				{
					leaveOpen = true;
				} 
				// add lots of debugging into the log
				if(s.IndexOf("/debug") >= 0 )
				{
					// /debug is read only after the file or database load above, so debugLog calls
					// made during that load are dropped.
					debug = true;
					debugLog("Debug mode activated");
				}
				// validate the users before importing
				if(s.IndexOf("/validate") >= 0 )
				{
					validate = true;
					debugLog("Force validate mode activated");
				}
			}

			foreach (string s in args)
			{
				if(s.IndexOf("/log:") >= 0)
				{
					// Read before /import is handled below, so that import can already write its
					// log to this path.
					logFile = s.Substring(5,s.Length-5);	
				}	
			}
			

			// /import fires the same handler as the Import button, and only after a file or
			// database read reported success.
			if(validRead)
				foreach(string s in args)
				{
					if(s.IndexOf("/import")>= 0)
					{
						this.buttonImport_Click(this,new System.EventArgs());
					}
				}
			// Shows everything logged during startup, since log only appends to the buffer.
			this.richTextBoxLog.Text = stringBuilder.ToString();
		}

		/// <summary>
		/// Builds one TabPage per child of the first interface element in gui.xml, read from the
		/// working directory, and one Property per grandchild; the order in the file fixes tab
		/// order and the order in which updateUser writes attributes.
		/// </summary>
		private void parseXml()
		{
			properties = new ArrayList();
			XmlDocument xmlDocument = new XmlDocument();	
			xmlDocument.Load("gui.xml");
			XmlNodeList xmlNodeList = xmlDocument.GetElementsByTagName("interface");
			XmlNode xmlNode = xmlNodeList[0];
			foreach (XmlNode pageNode in xmlNode.ChildNodes)
			{
				
				TabPage tabPage = new TabPage((string)pageNode.Attributes["name"].Value);
				this.tabControl.TabPages.Add(tabPage);
				foreach (XmlNode propertyNode in pageNode.ChildNodes)
				{
					int len = 0;
					try
					{
						// length, textlength, height and defaultValue are optional: a missing
						// attribute, or a number Convert.ToInt16 rejects such as 40000, leaves 0
						// or an empty string.
						len = System.Convert.ToInt16(propertyNode.Attributes["length"].Value);
					}
					catch(Exception a)
					{}
					int textlen = 0;
					try
					{
						textlen = System.Convert.ToInt16(propertyNode.Attributes["textlength"].Value);
					}
					catch(Exception a)
					{}
					int height = 0;
					try
					{
						height = System.Convert.ToInt16(propertyNode.Attributes["height"].Value);
					}
					catch(Exception a)
					{}
					string d = "";
					try
					{
						d = propertyNode.Attributes["defaultValue"].Value;
					}
					catch(Exception a)
					{}
					// name, text, type, x and y are required; a missing or non-numeric one throws
					// out of parseXml and out of Form1_Load, which has no handler around this
					// call.
					Property p = new Property(
						this
						,tabPage 
						,propertyNode.Attributes["name"].Value
						,propertyNode.Attributes["text"].Value
						,propertyNode.Attributes["type"].Value
						,System.Convert.ToInt16(propertyNode.Attributes["x"].Value)
						,System.Convert.ToInt16(propertyNode.Attributes["y"].Value)
						,len
						,textlen
						,height
						,d
						,this.subSeparator
					);
					properties.Add(p);
				}
			}
		}

		private void radioButtonConnect_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}
		public void log(string s)
		{
			// Each entry is prefixed with '-' and ends with a newline; nothing reaches the screen
			// until flushLog or a direct assignment to richTextBoxLog.Text.
			this.stringBuilder.Append('-' + s + '\n');
		
		}
		public void debugLog(string s)
		{
			// Debug messages are dropped unless /debug was given.
			if(! this.debug)
				return;
			this.stringBuilder.Append("-Debug:" + s + '\n');
		}

		private void button1_Click(object sender, System.EventArgs e)
		{

		 
	
		} 

		/// <summary>
		/// Reads a delimited file into headers and users, shows the first user and enables
		/// navigation and import; any exception is logged, shown, and turned into a false result.
		/// </summary>
		public bool openFile(string  filename)
		{
			// Trial Version
			this.log("** Trial version restricted to importing 10 Users **");
			// End Trial Version

			log("Opening users file :" + filename);
			
			try
			{
				using (CSVReader csvReader = new CSVReader(filename, defaultEncoding))
				{
					csvReader.setSeparator(this.separator);
					string[] strValues ;
					bool isHeader = true;
					// Both lists are replaced, so opening a new file discards the previous users
					// together with any edits made to them.
					headers= new ArrayList();
					users = new ArrayList();
					while  ((strValues = csvReader.GetCSVLine()) != null)
					{
						// Only the first line is a header; isHeader is cleared at the end of every
						// pass.
						if(isHeader)
						{
							foreach (string s in strValues)
							{
								headers.Add(s);
							}
						}
						else
						{
							// Fields map to headers by position: with headers sAMAccountName,CN
							// and the row jdoe,John the user gets sAMAccountName=jdoe and CN=John.
							// A row with more fields than headers makes headers[i] throw, failing
							// the whole open in the catch below; a shorter row leaves the
							// remaining columns undefined.
							int i = -1;
							User u = new User(this);
							foreach(string s in strValues)
							{
								i ++;
								u.setDefined((string)headers[i]);
								u.setVal((string)headers[i],s);
							}
							users.Add(u);
						}
						isHeader = false;
					}

			
					this.log("Total users:" + users.Count);
					this.file.Text = filename;
					
					this.progress.Maximum = users.Count;
					// The bar starts full to show every user loaded; displayUser then moves it to
					// the current position.
					this.progress.Value = this.progress.Maximum;
					this.labelStatus.Text = users.Count + " users found in file.";
			
					
					selectedUser = 0;

					this.buttonPrevious.Enabled = false;

					// With no data rows users[0] throws inside displayUser, so an empty file also
					// ends in the catch and returns false.
					displayUser();	
				}
				// Next is only needed when there are at least two users; Import needs at least
				// one.
				if(users.Count >1)
				{
					this.buttonNext.Enabled = true;
				}
				if(users.Count > 0)
				{
					this.buttonImport.Enabled = true;
				}

				this.richTextBoxLog.Text = stringBuilder.ToString();
				return true;
			}
			catch(Exception e)
			{
				log("Error opening file: " + e.Message);
				flushLog();
				return false;
			}
			
			
		}
		private void flushLog()
		{
			// Rewrites the whole log box from the buffer, not just the new entries.
			this.richTextBoxLog.Text = stringBuilder.ToString();
		}
		private void buttonSelect_Click(object sender, System.EventArgs e)
		{
			FormOpen formOpen = new FormOpen(this);
			formOpen.ShowDialog();
			
		}

		private void buttonNext_Click(object sender, System.EventArgs e)
		{
			// Edits are stored before the index moves; displayUser redraws the controls from the
			// next user, so skipping this would lose them.
			saveUser();
			this.selectedUser ++;
			displayUser();
		}

		/// <summary>
		/// Copies every Property's current value into the selected User, including controls that
		/// displayUser disabled because the row had no such column.
		/// </summary>
		private void saveUser()
		{
			if(selectedUser <0)
				return;
			User u = (User)users[selectedUser];
			foreach( Property p in properties)
			{
				u.setVal(p.name,p.getValue());
			}
		}
	

		/// <summary>
		/// Shows users[selectedUser]: with index 2 of 10 the status reads 'User 3 from 10' and the
		/// bar is set to 3, Previous is off at index 0 and Next off at the last index. Controls
		/// whose name is not defined for this user are disabled, not given a value; users must not
		/// be empty.
		/// </summary>
		private void displayUser()
		{
			this.labelStatus.Text = "User " + (this.selectedUser + 1) + " from " + users.Count;
			this.progress.Value = this.selectedUser+1;
			this.buttonPrevious.Enabled = (selectedUser != 0);
			this.buttonNext.Enabled = (selectedUser != users.Count -1);

			User u = (User)users[selectedUser];
			foreach(Property p in properties)
			{
				if(u.getDefined(p.name))
				{
					p.setEnabled(true);
					p.displayValue(u.getVal(p.name));
				}
				else
				{
					p.setEnabled(false);
				}
			}
		}

		

		private void buttonPrevious_Click(object sender, System.EventArgs e)
		{
			saveUser();
			this.selectedUser --;
			displayUser();
		}

		private void button1_Click_1(object sender, System.EventArgs e)
		{
		
		}
		/// <summary>
		/// Checks every loaded user against the directory and the input rules without stopping at
		/// the first problem, logging each one, and returns true only if all pass. A failed
		/// connection test returns false before any user is checked, and an empty user list returns
		/// true.
		/// </summary>
		private bool testDestinationOUs()
		{
			log("Validating users");
			string errorMessage;
			bool warning;
			if(!testConnection(out errorMessage,out warning))
			{
				log("Validation was not performed because Connection Test failed");
				this.labelResults.Text = "Validation was not performed because Connection Test failed";
				flushLog();
				return false;
			}
			if(this.users == null || this.users.Count == 0)
			{
				this.log("No users found");
				this.labelResults.Text = "No users found";
				flushLog();
				return true;
			}
			bool success = true;

			// Picks up unsaved edits of the displayed user so they are validated too.
			this.saveUser();
			DirectoryEntry testDestinationOUEntry = new DirectoryEntry();
			DirectoryEntry testGroupEntry = new DirectoryEntry();
			
		
			int x = -1 ;
			
			foreach (User u in this.users)
			{
				x++;
				this.progress.Value = x+1;
				this.labelStatus.Text = "Validating User " + (x+1) + " from " + users.Count + ", Please Wait";
				this.labelStatus.Refresh();
				this.progress.Refresh();
				string destinationOU = u.getVal("destinationOU");
				if(destinationOU != null && destinationOU.Length !=0)
				{
					// The previous entry is released before reuse; reading Name forces the bind,
					// so a wrong path throws here instead of later.
					testDestinationOUEntry.Dispose();
					testDestinationOUEntry = new DirectoryEntry("LDAP://" + this.textBoxServer.Text + "/" + destinationOU , this.textBoxUsername.Text , this.textBoxPassword.Text);
					try
					{
						string name = testDestinationOUEntry.Name;
					}
					catch(Exception ex)
					{
						log("Validating user: " + u.getValConvert("CN") + " failed: Destination container (" + destinationOU + ") is invalid");
						success = false;
					}
				}
				ArrayList a = new ArrayList();
				
				try
				{
					
					System.Text.Encoding encoding = defaultEncoding;
					byte[] bytes = encoding.GetBytes(u.getValConvert("proxyAddresses"));
					
					MemoryStream memoryStream = new MemoryStream(bytes);
					using (CSVReader csvReader = new CSVReader(memoryStream, defaultEncoding))
					{
						csvReader.setSeparator(this.separator);
						string[] strValues ;
						while  ((strValues = csvReader.GetCSVLine()) != null)
						{
							foreach(string s in strValues)
								a.Add(s);
						}
					}
				}
				catch(Exception ex)
				{}

				foreach(string s in a)
				{
					bool bad = false;
					if(s.Length >0)
					{
						if(s.Length <5)
						{
							bad = true;
						}
						else
						{
							if( s.Substring(0,5).ToUpper() != "SMTP:") 
							{
								bad = true;
							}
						}
					}
					if(bad)
					{
						log("Validating user: " + u.getValConvert("CN") + " failed: proxyAddresses property value (" + s + ") does not start with \"SMTP:\"");
						success = false;
					}
				}
				string sAMAccoutName = u.getValConvert("sAMAccountName");
				// sAMAccountName must be present and contain no '@'; userPrincipalName is checked
				// only when the column exists, and then must contain '@'.
				if(sAMAccoutName.Length <=0 )
				{
					log("Validating user: (" + (x+1) + ") " + u.getValConvert("CN") + " failed: sAMAccountName property value is empty");
					success = false;
				}
				else
					if(sAMAccoutName.IndexOf("@") >=0)
				{
					log("Validating user: " + u.getValConvert("CN") + " failed: sAMAccountName property value (" + sAMAccoutName + ") contains @");
					success = false;
				}
				if(u.getDefined("userPrincipalName"))
				{
					string userPrincipalName = u.getValConvert("userPrincipalName");
					if(userPrincipalName.IndexOf("@") <0)
					{
						log("Validating user: " + u.getValConvert("CN") + " failed: userPrincipalName property value (" + userPrincipalName + ") does not contain @");
						success = false;
					}

				}
				char[] sep = new char[1];
				sep[0] = this.subSeparator;
				// Groups are split on subSeparator, e.g. CN=A,OU=G,DC=x;CN=B,OU=G,DC=x gives two
				// distinguished names, each bound to prove it exists; empty pieces are skipped.
				string[] s2  = u.getValConvert("memberOf").Split(sep);
				foreach(string group in s2)
				{
					if(group.Length>0)
					{
						testGroupEntry.Dispose();
						testGroupEntry = new DirectoryEntry("LDAP://" +this.textBoxServer.Text + "/"  + group ,this.textBoxUsername.Text ,this.textBoxPassword.Text);
						try
						{
							string name = testGroupEntry.Name;
						}
						catch(Exception ex)
						{
							log("Validating user: " + u.getValConvert("CN") + " failed: Group (" + group + ") is invalid");
							success = false;
						}
					}

				}
				
				
			}
			this.labelStatus.Text = "";	

			if(success)
			{
                this.labelResults.Text = "Users validated succesfully";
				log("Users validated succesfully");
			}
			else
			{
				this.labelResults.Text = "At least one user's validation failed";
				log("At least one user's validation failed");
			}
			this.flushLog();
			return success;

		}

		/// <summary>
		/// Checks the settings in order and stops at the first hard failure, returning false with
		/// errorMessage set: an empty field, an unqualified username outside a domain, a failed
		/// bind, a missing container or an unreachable homeMDB. When no mail-enabled user is found
		/// it returns true with warning set. Along the way it fills blank settings: a domain prefix
		/// on the username, CN=Users as the container and homeMDB from the first mail-enabled user.
		/// </summary>
		private bool testConnection(out string errorMessage, out bool warning)
		{
			warning = false;
			errorMessage = "";
			if(this.textBoxServer.Text.Length == 0)
			{
				errorMessage = "No Active Directory Server was specified for the connection";
				return false;
		
			}
			if(this.textBoxUsername.Text.Length == 0)
			{
				errorMessage = "No Username was specified for the connection";
				return false;
			}
			if(this.textBoxPassword.Text.Length == 0)
			{
				errorMessage = "No Password was specified for the connection";
				return false;
			}

			// A bare name such as jdoe becomes DOMAIN\jdoe using the local machine's domain; the
			// text box itself is changed, so later binds use it and FormMain_Closing stores it.
			if(this.textBoxUsername.Text.IndexOf('\\') <0 && this.textBoxUsername.Text.IndexOf('@') <0 )
			{
				try
				{
					ActiveDs.ADSystemInfo username = new ActiveDs.ADSystemInfoClass();
					this.textBoxUsername.Text = username.DomainShortName + '\\' + this.textBoxUsername.Text;
				}
				catch (Exception ex)
				{
					errorMessage = "Username is not in the form Domain\\Username and machine is not in a domain";
					return false;
				}
			}
			DirectoryEntry entry = new DirectoryEntry("LDAP://" + this.textBoxServer.Text);

			DirectoryEntry childEntry;
			string path;
			int index;
			try
			{
				entry.Password =  this.textBoxPassword.Text;
				entry.Username =  this.textBoxUsername.Text;

				// Finding CN=Users forces an authenticated bind with the supplied credentials, so
				// bad credentials or an unreachable server fail here.
				childEntry = entry.Children.Find("CN=Users");
				path = childEntry.Path;
				index = path.LastIndexOf('/') + 1;
				path = path.Substring(index,path.Length-index);
				if(this.textBoxContainer.Text == "")
				{
					this.textBoxContainer.Text = path;
				}
			}
			catch (Exception e)
			{
				errorMessage = "Unable to connect to the Active Directory Server (" + this.textBoxServer.Text + ") with the specified credentials";
				return false;
			}
			try
			{
				// Reading Name binds the container, so a distinguished name that does not exist
				// fails at this point.
				DirectoryEntry childEntry1 = new DirectoryEntry("LDAP://" + this.textBoxServer.Text + "/" +this.textBoxContainer.Text,entry.Username, this.textBoxPassword.Text);
				string sName = childEntry1.Name;
			}
			catch (Exception e)
			{
				errorMessage = "The specified Active Directory Container (" + this.textBoxContainer.Text + ") is not present on the Active Directory Server (" + this.textBoxServer.Text + ")";
				return false;
			}
			// Look for Exchange and check the homeMDB only when Exchange is present
			try
			{
				// The filter matches any person/user object with a mailnickname, whether or not it
				// has homeMDB or msExchHomeServerName, since its two alternatives cover both
				// cases.
				DirectorySearcher ds = new DirectorySearcher("(&(&(& (mailnickname=*) (| (&(objectCategory=person)(objectClass=user)(!(homeMDB=*))(!(msExchHomeServerName=*)))(&(objectCategory=person)(objectClass=user)(|(homeMDB=*)(msExchHomeServerName=*))) ))))");
				ds.SearchRoot = entry;
				ds.SearchScope = SearchScope.Subtree;
				// FindOne returns null when nothing matches; that null, or a result without
				// homeMDB, throws into the outer catch and becomes a warning rather than a
				// failure.
				SearchResult result  = ds.FindOne();
				if(this.richTextBoxHomeMDB.Text == "")
					this.richTextBoxHomeMDB.Text = (string) result.Properties["homeMDB"][0] ;
				try
				{
					// Only a homeMDB that fails to bind is a hard failure; this inner catch
					// returns before the outer one could turn it into a warning.
					DirectoryEntry childEntry1 = new DirectoryEntry("LDAP://" + this.richTextBoxHomeMDB.Text);
					childEntry1.Password =  this.textBoxPassword.Text;
					childEntry1.Username =  this.textBoxUsername.Text;
					string sName = childEntry1.Name;
				}
				catch (Exception e)
				{
					errorMessage = "The specified homeMDB is invalid";
					return false;
				}
			}
			catch(Exception ex)
			{
				errorMessage = "No Exchange server was detected";
				warning = true;
			}
			return true;
		}
		/// <summary>
		/// Refresh paints the waiting text before the synchronous test blocks the UI thread; the
		/// outcome is shown as ERROR, success, or success with the warning text.
		/// </summary>
		private void buttonTestConnection_Click(object sender, System.EventArgs e)
		{
			this.labelResults.Text =  "Test in progress. Please wait ...";
			this.labelResults.Refresh();
			
			string errorMessage;
			bool warning;
			bool brc = this.testConnection(out errorMessage,out warning);
			if(!brc)
			{
				this.labelResults.Text =  "ERROR: " + errorMessage;
				return;
			}
			else
			{
				if(warning)
				{
                    this.labelResults.Text = "Test successful; Warning: " + errorMessage;
					return ;
				}
			
                this.labelResults.Text = "Test successful";
				return;

			}
		}


		private ArrayList getDomainControllers()
		{
			ActiveDs.ADSystemInfoClass systemInfo = new ActiveDs.ADSystemInfoClass();
			string domainName = systemInfo.DomainDNSName;
			string[] arrParts = domainName.Split('.');

			string ldapPath = "LDAP://OU=Domain Controllers";
			foreach(string part in arrParts)
			{
				ldapPath = ldapPath + ",DC=" + part;
			}

			DirectoryEntry de = new DirectoryEntry(ldapPath);
			DirectorySearcher ds= new DirectorySearcher(de);
			// Computer accounts carry objectClass user, so this filter returns the controllers'
			// own accounts; each name is returned with its CN= prefix removed.
			ds.Filter = "(objectClass=user)";
			SearchResultCollection srchRes = ds.FindAll();
			ArrayList servers = new ArrayList();
			foreach(SearchResult res in srchRes)
			{
				DirectoryEntry d = new DirectoryEntry(res.Path);
				servers.Add(d.Name.Replace("CN=",""));
			}
			return servers;

		}

		private void tabPageSettings_Click(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Saves the username and password through EncDec.Encrypt, plus the homeMDB text, under the
		/// program's key in HKEY_CURRENT_USER. CreateSubKey makes sure the key exists before it is
		/// reopened writable; errors are swallowed so a failed save does not stop the form from
		/// closing.
		/// </summary>
		private void FormMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser;
				rk.CreateSubKey("Software\\Dalterex\\AD Bulk Users").Close();
				
				
				
				rk = Microsoft.Win32.Registry.CurrentUser;
				rk = rk.OpenSubKey("Software\\Dalterex\\AD Bulk Users",true);
				rk.SetValue("Username", EncDec.Encrypt(this.textBoxUsername.Text, this.encpassword));
				rk.SetValue("Password", EncDec.Encrypt(this.textBoxPassword.Text, this.encpassword));
                rk.SetValue("homeMDB", this.richTextBoxHomeMDB.Text);
				rk.Close();
			}
			catch(Exception ex) {}
		}

		/// <summary>
		/// Skips users without a password value or with %nochange in it. Otherwise tries up to four
		/// ways in turn and stops at the first SetPassword that succeeds: a fresh entry with the
		/// import credentials, the caller's entry, then Secure and then Delegation authentication.
		/// Each failure is logged, the last one pointing at the password policy.
		/// </summary>
		private void setPassword(User user ,ref DirectoryEntry usr, ref DirectoryEntry entry)
		{
			if(user.getVal("password") == null)
				return;
			if(user.getVal("password").IndexOf("%nochange") > -1)
				return;
			bool success = false;
			if(!success)
			{
				try
				{
					DirectoryEntry newEntry = new DirectoryEntry(usr.Path, entry.Username, this.textBoxPassword.Text);
					object[] args = new object[1] { user.getVal("password")};
					newEntry.Invoke("SetPassword", args);
					success = true;
				}
				catch(Exception ex)
				{
					log("User: " + user.getVal("sAMAccountName") + ", Error setting password using method 1, trying method 2");
				}
			}

			if(!success)
			{
				try
				{
					object[] args = new object[1] { user.getVal("password")};
					usr.Invoke("SetPassword", args);
					success = true;
				}
				catch(Exception ex)
				{
					log("User: " + user.getVal("sAMAccountName") + ", Error setting password using method 2, trying method 3");
				}
			}
			if(!success)
			{
				try
				{
					DirectoryEntry newEntry = new DirectoryEntry(usr.Path, entry.Username, this.textBoxPassword.Text,AuthenticationTypes.Secure);
					object[] args = new object[1] { user.getVal("password")};
					newEntry.Invoke("SetPassword", args);
					success = true;
				}
				catch(Exception ex)
				{
					log("User: " + user.getVal("sAMAccountName") + ", Error setting password using method 3, trying method 4");
				}
			}

			if(!success)
			{
				try
				{
					DirectoryEntry newEntry = new DirectoryEntry(usr.Path, entry.Username, this.textBoxPassword.Text,AuthenticationTypes.Delegation);
					object[] args = new object[1] { user.getVal("password")};
					newEntry.Invoke("SetPassword", args);
					success = true;
				}
				catch(Exception ex)
				{
					log("User: " + user.getVal("sAMAccountName") + ", Error setting password, please check your password policy");
				}
			}
		}
		/// <summary>
		/// Removes every value of an attribute without committing. Each RemoveAt(0) shifts the rest
		/// down, so removing index 0 as many times as there were values empties it: three values
		/// take three passes.
		/// </summary>
		public void delete(ref DirectoryEntry usr, string pname) 
		{
			if(usr.Properties[pname] !=null) 
			{
				int range = usr.Properties[pname].Count;
				for(int i= 0; i < range;i++) 
				{
					usr.Properties[pname].RemoveAt(0);
				}

			}
		}
		/// <summary>
		/// Writes one User's values to an existing or just-created entry: password first, then
		/// TerminalServices, then each defined Property in gui.xml order. Most branches commit on
		/// their own, so one attribute failing does not undo those already written.
		/// </summary>
		void updateUser(User user ,ref DirectoryEntry usr, ref DirectoryEntry entry)
		{
			if(user.getDefined("password")) 
			{
				setPassword(user,ref usr,ref entry);
			}
			try
			{
				string path = usr.Path;
				// Only construction is used; the TerminalServices instance gets the path, entry
				// and User and is not kept afterwards.
				TerminalServices terminalServices1 = new TerminalServices(this, path, usr, user);
			}
			catch(Exception ex)
			{			
				log("User: " + user.getValConvert("sAMAccountName") + ", Error: " + ex.Message + " " + ex.StackTrace + ex.Source  + " , Key: Terminal Services");
				// RefreshCache reloads the entry from the directory, dropping pending changes so
				// they are not committed along with a later property.
				usr.RefreshCache();
			}

			foreach(Property p in this.properties)
			{
				if(user.getDefined(p.name))
				{
					try
					{
						if(p.name == "mailboxEnabled")
						{
							// Only a true value acts, creating the mailbox through
							// MailBoxCreation; false leaves the entry as it is.
							if(bool.Parse(user.getValConvert(p.name)))
							{
								try
								{
									log("User: " + user.getValConvert("sAMAccountName") + ", Creating Mailbox");
									// MailBoxCreation receives the entry and User by reference
									// together with the homeMDB setting; the commit after it
									// writes whatever was staged on usr.
									MailBoxCreation mailboxCreation = new MailBoxCreation(this, usr.Path, this.richTextBoxHomeMDB.Text, ref usr, ref user);
									usr.CommitChanges(); 
								}
								catch(Exception ex)
								{			
									log("User: " + user.getValConvert("sAMAccountName") + ", Error: " + ex.Message + " " + ex.StackTrace + ex.Source  + " , Key: Mailbox");
									usr.RefreshCache();
								}
							}					
						}
				
						else
						{
							if(p.name =="homeFolder")
							{
								// if it is blank, just delete the entry
								char[] sep = new char[1];
								sep[0] = this.subSeparator;
								// The value is path[;drive]: \\srv\home\jdoe;H: sets homeDirectory
								// and homeDrive, a lone path sets only homeDirectory, an empty
								// value clears both, and ;H: clears homeDirectory but still sets
								// the drive.
								string[] strH = user.getValConvert(p.name).Split(sep);
							
								if(strH.Length == 1)
								{
									if(user.getValConvert(p.name) == "")
									{
										this.delete(ref usr,"homeDrive");
										this.delete(ref usr,"homeDirectory");
									}
									else
									{


										usr.Properties["homeDirectory"].Value = user.getValConvert(p.name);
										// createHomeDirectory must parse as a boolean; when true
										// the path is only queued through CreateDir for the folder
										// file written after the import.
										if(bool.Parse(user.getValConvert("createHomeDirectory")))
										{
											this.debugLog("Checkbox set to create dir");
											this.CreateDir(user.getValConvert(p.name),user.getVal("sAMAccountName") );
										}
									}
								}
								else
								{
									if(strH[0].Length >0 )
									{
										usr.Properties["homeDirectory"].Value = strH[0];
										if(bool.Parse(user.getValConvert("createHomeDirectory")))
										{
											this.debugLog("Checkbox set to create dir");
											this.CreateDir(strH[0],user.getVal("sAMAccountName") );
										}
									}
									else
									{
										this.delete(ref usr,"homeDirectory");
									}
									 
									// Only the first two parts are used; anything after a second
									// subSeparator is ignored.
									usr.Properties["homeDrive"].Value = strH[1];
								}
								usr.CommitChanges();
							}
							else
							{
								if(p.name == "memberOf")
								{
									char[] sep = new char[1];
									sep[0] = this.subSeparator;

									string[] groups  = user.getValConvert(p.name).Split(sep);
									foreach(string group in groups)
									{
										if(group.Length>0)
										{
											try
											{
												DirectoryEntry destDIR = new DirectoryEntry("LDAP://" +this.textBoxServer.Text + "/"  + group,entry.Username ,this.textBoxPassword.Text);

												// Membership is added on the group side, appending
												// the user's distinguished name to member; a failing
												// group is logged and the rest still run, and
												// existing memberships are left in place.
												destDIR.Properties["member"].Add(usr.Properties["distinguishedName"].Value);
												destDIR.CommitChanges();
											}
											catch(Exception er)
											{			
												log("User: " + user.getValConvert("sAMAccountName") + ", Error: " + er.Message + ", key: memberOf, group: " + group);
												usr.RefreshCache();
											}

										}
									}

								}
								else
								{
									
									if(p.name == "expires")
									{
										// AccountExpirationDate is set by late binding on the
										// native directory object; an empty value sends 1/1/1970
										// instead.
										Type userType = usr.NativeObject.GetType();
										object account = usr.NativeObject;
										if(user.getValConvert(p.name).ToString() != "") 
										{
											userType.InvokeMember("AccountExpirationDate", BindingFlags.SetProperty,null,account,new Object[]{user.getValConvert(p.name).ToString()});
										}

										else 
										{
											userType.InvokeMember("AccountExpirationDate", BindingFlags.SetProperty,null,account,new Object[]{"1/1/1970"});
										}
									
										
										usr.CommitChanges();
									}
									else
									{
										if(p.name =="useDES")
										{
											// Read-modify-write of userAccountControl: with 0x200
											// and true the result is 0x200 | 0x200000 = 0x200200;
											// false clears only that bit.
											int accCtrl = (int) usr.Properties["userAccountControl"].Value;
											if(bool.Parse(user.getValConvert(p.name)))
											{
												
												usr.Properties["userAccountControl"].Value = accCtrl | USE_DES_KEY_ONLY;
											}
											else
											{
												
												usr.Properties["userAccountControl"].Value = accCtrl & ~ USE_DES_KEY_ONLY;
											}
											
											usr.CommitChanges();
										}
										else
										{
											if(p.name == "mustChangePassword")
											{
												if(bool.Parse(user.getValConvert(p.name)))
												{
													// pwdLastSet 0 makes the user change the password at
													// next logon; -1 sets it to the current time,
													// removing that requirement.
													usr.Properties["pwdLastSet"].Value = 0;
												}
												else
												{
													usr.Properties["pwdLastSet"].Value = -1;
												}
												usr.CommitChanges();
											}
											else
											{
												if(p.name == "noChangePassword")
												{
													int accCtrl = (int) usr.Properties["userAccountControl"].Value;
													if(bool.Parse(user.getValConvert(p.name)))
													{
							
														usr.Properties["userAccountControl"].Value = accCtrl | PASSWD_CANT_CHANGE;
													}
													else
													{						
														usr.Properties["userAccountControl"].Value = accCtrl & ~ PASSWD_CANT_CHANGE;
													}
						
													usr.CommitChanges();
												}
												else
												{
													if(p.name == "accountDisabled")
													{
														int accCtrl = (int) usr.Properties["userAccountControl"].Value;
														if(bool.Parse(user.getValConvert(p.name)))
														{
							
															// With a normal account 0x200, true gives 0x202;
															// false turns 0x202 back into 0x200.
															usr.Properties["userAccountControl"].Value = accCtrl | ACCOUNTDISABLE;
														}
														else
														{						
															usr.Properties["userAccountControl"].Value = accCtrl & ~ ACCOUNTDISABLE;
														}
						
														usr.CommitChanges();
													}
													else
													{
														// The remaining checkbox attributes follow the same
														// read-modify-write pattern, each owning a single
														// bit.
														if(p.name == "notRequireKerberos")
														{
															int accCtrl = (int) usr.Properties["userAccountControl"].Value;
															if(bool.Parse(user.getValConvert(p.name)))
															{							
																usr.Properties["userAccountControl"].Value = accCtrl | DONT_REQ_PREAUTH;
															}
															else
															{						
																usr.Properties["userAccountControl"].Value = accCtrl & ~ DONT_REQ_PREAUTH;
															}						
															usr.CommitChanges();
														}
														else
														{
															if(p.name == "passwordNeverExpires")
															{
																int accCtrl = (int) usr.Properties["userAccountControl"].Value;
																if(bool.Parse(user.getValConvert(p.name)))
																{														
																	usr.Properties["userAccountControl"].Value = accCtrl | DONT_EXPIRE_PASSWORD;
																}
																else
																{						
																	usr.Properties["userAccountControl"].Value = accCtrl & ~ DONT_EXPIRE_PASSWORD;
																}
						
																usr.CommitChanges();
															}
															else
															{
																if(p.name == "trustedForDelegation")
																{
																	int accCtrl = (int) usr.Properties["userAccountControl"].Value;
																	if(bool.Parse(user.getValConvert(p.name)))
																	{
							
																		usr.Properties["userAccountControl"].Value = accCtrl | TRUSTED_FOR_DELEGATION;
																	}
																	else
																	{						
																		usr.Properties["userAccountControl"].Value = accCtrl & ~ TRUSTED_FOR_DELEGATION;
																	}
						
																	usr.CommitChanges();
																}
																else
																{
																	if(p.name == "smartCardRequired")
																	{
																		int accCtrl = (int) usr.Properties["userAccountControl"].Value;
																		if(bool.Parse(user.getValConvert(p.name)))
																		{							
																			usr.Properties["userAccountControl"].Value = accCtrl | SMARTCARD_REQUIRED;
																		}
																		else
																		{						
																			usr.Properties["userAccountControl"].Value = accCtrl & ~ SMARTCARD_REQUIRED;
																		}
						
																		usr.CommitChanges();
																	}
																	else
																	{
																		if(p.name == "sensitiveForDelegation")
																		{
																			int accCtrl = (int) usr.Properties["userAccountControl"].Value;
																			if(bool.Parse(user.getValConvert(p.name)))
																			{							
																				usr.Properties["userAccountControl"].Value = accCtrl | NOT_DELEGATED;
																			}
																			else
																			{						
																				usr.Properties["userAccountControl"].Value = accCtrl & ~ NOT_DELEGATED;
																			}
						
																			usr.CommitChanges();
																		}
																		else
																		{
																			if(p.name == "passwordReversable")
																			{
																				int accCtrl = (int) usr.Properties["userAccountControl"].Value;
																				if(bool.Parse(user.getValConvert(p.name)))
																				{							
																					usr.Properties["userAccountControl"].Value = accCtrl | ENCRYPTED_TEXT_PWD_ALLOWED;
																				}
																				else
																				{						
																					usr.Properties["userAccountControl"].Value = accCtrl & ~ ENCRYPTED_TEXT_PWD_ALLOWED;
																				}						
																				usr.CommitChanges();
																			}
																			else
																			{
																				if(p.name == "sAMAccountName")
																				{
																					// This branch does not commit on its own; new users
																					// already get sAMAccountName when created in
																					// buttonImport_Click.
																					usr.Properties["samaccountname"].Value = user.getVal(p.name);
																				}
																				else
																				{
																					// Plain text attributes: an empty value clears the
																					// attribute, %nochange anywhere leaves it untouched,
																					// anything else replaces it with a single value.
																					if(p.type == "text" || p.type == "textarea")
																					{	
																					if(user.getValConvert(p.name) == "")
																					{
																						delete(ref usr, p.name);
																					}
																					else if(user.getValConvert(p.name).IndexOf("%nochange") > -1)
																					{
																						// skip %nochange values
																					}
																						else
																					{
																						usr.Properties[p.name].Value = user.getValConvert(p.name);
																					}
																						
																					
																					usr.CommitChanges();
																					}
																					else
																					{
																						// 'other' attributes are multi-valued: the cell is
																						// reparsed with the field separator and stored as a
																						// string array, so a,b,c replaces the old values
																						// with three new ones.
																						if(p.type == "other")
																						{
																							ArrayList a = new ArrayList();
																							
																							System.Text.Encoding encoding = defaultEncoding;
																							byte[] bytes = encoding.GetBytes(user.getValConvert(p.name));
																							
																							MemoryStream memoryStream = new MemoryStream(bytes);
																							using (CSVReader csvReader = new CSVReader(memoryStream, defaultEncoding))
																							{
																								csvReader.setSeparator(this.separator);
																								string[] strValues ;
																								while  ((strValues = csvReader.GetCSVLine()) != null)
																								{
																									foreach(string s in strValues)
																										a.Add(s);
																								}
																							}
																							usr.Properties[p.name].Value = a.ToArray(typeof(string));
																							usr.CommitChanges();
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					catch (Exception e)
					{
						log("User: " + user.getValConvert("sAMAccountName") + ", Error: " + e.Message + ", Key: " + p.name );
						// Dropping the failed uncommitted change keeps it from being sent again by
						// the next property's CommitChanges.
						usr.RefreshCache();
					}
				}
			}
		}
		/// <summary>
		/// true stores Modify=True on the displayed user and enables only the controls whose column
		/// that user defines; false enables every control but leaves the stored Modify value as it
		/// is. Does nothing before any users are loaded.
		/// </summary>
		public void setModify(bool modify)
		{
			if(this.users == null)
				return;
			User user = (User)users[selectedUser];
			if(modify)
			{
				user.setVal("Modify","True");
				foreach(Property p in this.properties)
				{
					if(user.getDefined(p.name))
					{
						p.setEnabled(true);
					}
					else
					{
						p.setEnabled(false);
					}
				}
			}
			else
			{
				foreach(Property p in this.properties)
				{
					p.setEnabled(true);
				}
			}
		}

		/// <summary>
		/// Escapes filter metacharacters as a backslash and two hex digits, so j*doe becomes
		/// j\2adoe and cannot widen the sAMAccountName search; null gives an empty string.
		/// </summary>
		private static string escapeLdapFilter(string value)
		{
			if(value == null)
				return "";
			StringBuilder sb = new StringBuilder();
			foreach(char c in value)
			{
				switch(c)
				{
					case '\\': sb.Append("\\5c"); break;
					case '*': sb.Append("\\2a"); break;
					case '(': sb.Append("\\28"); break;
					case ')': sb.Append("\\29"); break;
					case '\0': sb.Append("\\00"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Runs the import. Per user it resolves the target container, searches the whole domain
		/// for the sAMAccountName, and then deletes, moves, renames and updates, or creates
		/// according to the Delete and Modify values. Queued home folders are saved, the log is
		/// flushed and optionally written to file, and the form closes when leaveOpen is false.
		/// </summary>
		private void buttonImport_Click(object sender, System.EventArgs e)
		{
		
		
			string errorMessage;
			bool warning;
			// Runs before anything else because it can fill in the username prefix, container and
			// homeMDB that the loop below uses.
			bool brc = this.testConnection(out errorMessage,out warning);
			this.labelStatus.Text = "Importing, Please Wait";
			this.labelStatus.Refresh();
			log("Import started " + System.DateTime.Now.ToLongTimeString() + " " + System.DateTime.Now.ToLongDateString());
			// Stores edits to the displayed user so they take part in the import.
			this.saveUser();
			this.labelResults.Text = "Result: ";
			

			if(!brc)
			{
				
				this.labelResults.Text = "ERROR: " + errorMessage;
				// Jumps to the Settings tab, which Form1_Load added after the gui.xml tabs, so it
				// is the last one.
				this.tabControl.SelectedIndex = this.tabControl.TabPages.Count -1;
				MessageBox.Show(this, "ERROR: " + errorMessage,"AD Bulk Users - Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				log("ERROR: " + errorMessage);
                flushLog();
			}

			else if((this.validate && testDestinationOUs()) || ! this.validate)
			{
				// Reached only when the connection test passed and, under /validate,
				// testDestinationOUs passed too.
				try
				{
					this.folders = new ArrayList();

					// Root for the user search and the source of the username for every other bind
					// in the loop.
					DirectoryEntry entry = new DirectoryEntry("LDAP://" + this.textBoxServer.Text);
					entry.Password =  this.textBoxPassword.Text;
					entry.Username =  this.textBoxUsername.Text;
					int x = -1;

					DirectoryEntry destDIR = new DirectoryEntry();
				
					DirectoryEntry usr = new DirectoryEntry();
					DirectorySearcher ds = new DirectorySearcher();
					foreach (User u in this.users)
					{
						x++;
						this.progress.Value = x+1;
						this.labelStatus.Text = "Importing User " + (x+1) + " from " + users.Count + ", Please Wait";
						this.labelStatus.Refresh();
						this.progress.Refresh();
		
						//Max Users for Trial Version..............
						if(x >9 ) 
						{
							// x is zero-based, so this fires on the eleventh user, once, just
							// before the loop breaks; the first ten users are processed.
							MessageBox.Show("This is a trial version and is restricted to importing 10 users.\nThis program is designed for evaluation purposes only.","Trial Version",MessageBoxButtons.OK,MessageBoxIcon.Information );
						}

						if(x >9 ) 
						{
							break;
						}
		

						// Forces a collection at x = 0, 100, 200 and so on, releasing directory
						// objects during long runs.
						if(x%100 == 0)
						{
							GC.Collect();
						}
						// Delete and Modify must hold values bool.Parse accepts, such as True or
						// false; anything else throws out of the loop into the outer catch and
						// ends the import.
						bool user = false;

						usr = new DirectoryEntry();
						// An empty destinationOU falls back to the container from Settings, e.g.
						// CN=Users,DC=corp,DC=com.
						string OU = u.getVal("destinationOU");	
						//Check for default Destination OU	
						if(OU == null || OU.Length ==0 )
						{
							OU = textBoxContainer.Text;
						}
						destDIR.Dispose();
						destDIR = new DirectoryEntry("LDAP://" +this.textBoxServer.Text + "/"  + OU ,entry.Username ,this.textBoxPassword.Text);
		
						try
						{
							// Reading Name binds the container; if that fails this user is logged
							// and skipped and the loop continues.
							string name = destDIR.Name;
						}
						catch(Exception ex )
						{
							log("User: " + u.getValConvert("sAMAccountName") + ", Critical Error: Destination container (" + OU + ") is invalid");
							continue;
						}
						//end check for default Destination OU
						user = false; 
						
						try
						{
							ds.Dispose();
							// Searched from the domain root over the whole subtree, so a user is
							// found wherever it lives, not only under OU. When nothing matches
							// FindOne returns null and the next line throws, leaving user false.
							ds = new DirectorySearcher("(&(objectCategory=person)(objectClass=user)(samaccountname=" + escapeLdapFilter(u.getVal("sAMAccountName")) + "))");
							ds.SearchRoot = entry;
							ds.SearchScope = SearchScope.Subtree;
							SearchResult result  = ds.FindOne();
							usr.Dispose();
							usr = result.GetDirectoryEntry();
							string name = usr.Name;
							user = true;
						}
						
						catch(Exception eee)
						{
							user = false;
						}
				
						//1. user exists and delete checked
						if(user && bool.Parse(u.getVal("Delete")))
						{
							log("User: " + u.getValConvert("sAMAccountName") + ", Deleting");
							// DeleteTree removes the user object together with any child objects
							// under it.
							usr.DeleteTree();
						}
							//2. user exists and modify checked
						else if( user && bool.Parse(u.getVal("Modify")))
						{
							string destinationOU = u.getVal("destinationOU");
							// Moves when the row names a destination, or whenever the 'Do not
							// move' checkbox is cleared, in which case an empty destinationOU
							// sends the user to the Settings container.
							if((destinationOU != null && destinationOU.Length !=0) || !this.checkBoxNoDestinationOuNoMove.Checked)
							{
								try
								{									
									usr.MoveTo(destDIR);
								}
								catch(Exception ex)
								{
									log("User: " + u.getValConvert("sAMAccountName") + ", Critical Error while moving :" + ex.Message);
								}
							
							} else {
								log("User: " + u.getValConvert("sAMAccountName") + ", found user");
							}				
							// Rename user
							try
							{
								// Renames to the CN column unless it is absent or contains
								// %nochange; a failed rename is logged and the update below still
								// runs.
								if((u.getDefined("CN"))	&& u.getVal("CN").IndexOf("%nochange") < 0 )
								{
									usr.Rename("CN=" + u.getValConvert("CN"));
								}
							}
							catch(Exception ex)
							{
								log("User: " + u.getValConvert("sAMAccountName") + ", Critical Error while renaming :" + ex.Message);
							}



							log("User: " + u.getValConvert("sAMAccountName") + ", Modifying");
							this.updateUser(u,ref usr,ref entry);

						}
						//3. user exists and modify unchecked
						else if (user) 
						{
							log("User: " + u.getValConvert("sAMAccountName") + ", Critical Error: Modify flag is not set and user already exists");
						}
						//4.  user does not exists and delete checked
						else if (bool.Parse(u.getVal("Delete")))
						{
							log("User: " + u.getValConvert("sAMAccountName") + ", Critical Error: Delete flag is set and user does not exist");
						}
						//5. user does not exist
						if(!user)
						{
							// A missing user with Delete set and the create checkbox ticked is
							// logged as an error above and then created below. Creation with
							// Modify set has no try of its own, so a failure there reaches the
							// outer catch and ends the whole import.
							if(bool.Parse(u.getVal("Modify")))
							{
								// A new user gets only CN and sAMAccountName at creation; every
								// other attribute is written by updateUser afterwards.
								DirectoryEntry uNew = destDIR.Children.Add("CN=" + u.getValConvert("CN") , "user");
								uNew.Properties["sAMAccountName"].Value =  u.getVal("sAMAccountName");
								uNew.CommitChanges();
								log("User: " + u.getValConvert("sAMAccountName") + ", Creating");
								this.updateUser(u,ref uNew,ref entry);
							}
							else if(!bool.Parse(u.getVal("Delete")) || this.checkBoxCreateInsteadOfDelete.Checked) 
								// if no User and no delete, or force user creation is checked
							{
								try
								{
									DirectoryEntry uNew = destDIR.Children.Add("CN=" + u.getValConvert("CN") , "user");
									uNew.Properties["sAMAccountName"].Value =  u.getVal("sAMAccountName");
									uNew.CommitChanges();
									log("User: " + u.getValConvert("sAMAccountName") + ", Creating");
									this.updateUser(u,ref uNew,ref entry);
								}
								catch(Exception ex)
								{
									log("User: " + u.getValConvert("sAMAccountName") + ", Critical Error while creating:" + ex.Message);
								}
							}
						}
					}
					// The folder file is written only if createHomeDirectory queued at least one
					// path.
					if(this.folders.Count != 0)
					{
						this.saveFolders();
					}
					this.labelStatus.Text = "Import Complete";
					log("Import complete " + System.DateTime.Now.ToLongTimeString() + " " + System.DateTime.Now.ToLongDateString());
					this.richTextBoxLog.Text = stringBuilder.ToString();
					if(logFile.Length > 0)
					{
						logToFile(logFile);
					}
					// Closing here ends Application.Run for unattended command-line imports.
					if(!leaveOpen)
					{
						this.Close();
					}
				}
				catch(Exception exx)
				{
					// On a premature end the queued folders and the log are still saved, so the
					// work done before the error is recorded.
					if(this.folders.Count != 0)
					{
						this.saveFolders();
					}
				
					log("Import ended prematurely " + System.DateTime.Now.ToLongTimeString() + " " + System.DateTime.Now.ToLongDateString() + ". Error: " + exx.Message);
					this.richTextBoxLog.Text = stringBuilder.ToString();
					flushLog();
					if(logFile.Length > 0)
					{
						logToFile(logFile);
					}
					if(!leaveOpen)
					{
						this.Close();
					}
				}
			}
			flushLog();
			
		}
		private void logToFile(string logFile)
		{
			// FileMode.Create overwrites any existing file with the full log buffer, not just what
			// the log box shows.
			FileStream fs = new FileStream(logFile, FileMode.Create, FileAccess.Write);
			StreamWriter sw = new StreamWriter(fs);
			sw.Write(stringBuilder.ToString());
			sw.Close();
			fs.Close();
		}
		/// <summary>
		/// Writes one 'username,path' line per queued folder, e.g. jdoe,\\srv\home\jdoe. Cancelling
		/// the dialog skips writing for this run, and write errors are logged rather than thrown.
		/// </summary>
		private void saveFolders()
		{
			string filename;
			if(this.defaultFilename.Length == 0)
			{
				this.saveFileDialog.Title = "Save import file for Home Folder Creator";
				this.saveFileDialog.Filter = "Import file (*.csv)|*.csv|All files (*.*)|*.*";
				if(this.saveFileDialog.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				filename = this.saveFileDialog.FileName;
			}
			else
				filename = this.defaultFilename;
			try
			{
				FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write);
				StreamWriter w = new StreamWriter(fs);
				foreach(Folder f in this.folders)
				{
					w.WriteLine(f.username + "," + f.path );
				}
				w.Close();
				fs.Close();
				log("Folders saved to file :" + filename);
			}
			catch (Exception ex)
			{
				log("Error saving folders to file: " + filename + ", Error: " + ex.Message);
			}
		}
	

	
		/// <summary>
		/// Saves the whole log buffer, including text already cleared from the log box.
		/// </summary>
		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			this.saveFileDialog.Title = "Save application log file as ... ";
			this.saveFileDialog.Filter = "Log file (*.log)|*.log|All files (*.*)|*.*";
					

			if(this.saveFileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			logToFile(saveFileDialog.FileName);

		}
		/// <summary>
		/// Word-wraps text into m_al lines of about nMaxCount characters: spaces and line breaks
		/// end a word, a word that would overflow starts a new line, and a line break ends the
		/// line. With nMaxCount 10, 'aaaa bbbb cccc\n' gives 'aaaa bbbb ' and 'cccc '.
		/// </summary>
		private void SplitUpText(string strText, int nMaxCount)
		{
			char[] chrText = strText.ToCharArray();
			char cc;

			string strLine = "";
			string strToken = "";
			m_al.Clear();
			for(int nIndex =0;nIndex <chrText.Length;nIndex ++)
			{
				cc = chrText[nIndex];

				if(cc == ' ' || cc=='\r' || cc=='\n' || cc=='\r')
				{
					strToken = strToken.Trim();
					if(strLine.Length + strToken.Length + 1 > nMaxCount)
					{
						m_al.Add(strLine);
						strLine = strToken +" ";
					}
					else if(cc =='\n' || cc == '\r')
					{
						strLine  = strLine + strToken + " ";
						m_al.Add(strLine);
						strLine="";
					}
					else
					{
						strLine = strLine + strToken +" ";
					}

					strToken ="";
				}
				else
				{
					strToken =strToken.Trim();
					// A word longer than the line is cut: once it reaches the limit the line plus
					// the partial word is emitted and the word continues on the next line.
					if(strLine.Length + strToken.Length + 1 >nMaxCount)
					{
						m_al.Add(strLine + strToken);
						strLine="";
						strToken =cc +"";
					}
					else
					{
						strToken = strToken +  cc ;
					}
				}
			}
			// Any remaining line text is added trimmed.
			if(strLine.Length >0)
			{
				strToken = strLine.Trim();
				m_al.Add(strToken);
			}

		}
		/// <summary>
		/// Wraps the log at 100 characters, prints 72 lines per page and resets m_nCurrentLine so
		/// each job starts at the top; an empty log prints nothing and print errors are shown in a
		/// message box.
		/// </summary>
		private void buttonPrint_Click(object sender, System.EventArgs e)
		{
		
			PrintDialog pDialog = new PrintDialog();
			string s = "";
			try
			{
				s = this.stringBuilder.ToString();
				if(s.Length >0)
				{
					this.SplitUpText(s,100);
					m_nRowCount = m_al.Count;
					m_nLineCount =72;
					m_nCurrentLine =0;
					this.m_pd.DocumentName = "AD Users Log " + System.DateTime.Now.ToLongTimeString() + " " + System.DateTime.Now.ToLongDateString();
					pDialog.Document = m_pd;
					if (pDialog.ShowDialog() == DialogResult.OK)
					{
						m_pd.Print();
					}
				}
			}
			catch(Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(this, ex.Message, "Print Text");
			}
		}

		/// <summary>
		/// Called once per page: draws up to m_nLineCount lines starting at m_nCurrentLine, each
		/// one font height below the last from the top margin, and asks for another page while
		/// lines remain, so 150 lines print as pages of 72, 72 and 6.
		/// </summary>
		private void PrintPageHandler(object sender,
			System.Drawing.Printing.PrintPageEventArgs e)
		{
			
			for(int i =0 ; i < m_nLineCount && m_nCurrentLine < m_nRowCount; i++)
			{
				
				string s =(string) m_al[m_nCurrentLine];
				fHeight = font.GetHeight(e.Graphics);

				fPosition=fTopMargin+i *fHeight;
				e.Graphics.DrawString(
					s
					,font
					,Brushes.Black
					,fLeftMargin
					,fPosition
					,new StringFormat());
				m_nCurrentLine++;
			}

			if(m_nCurrentLine <m_nRowCount)
			{
				e.HasMorePages = true;
			}
			else
			{
				e.HasMorePages=false;
			}

		}

		private void buttonShowLog_Click(object sender, System.EventArgs e)
		{
			// large means the narrow 472-pixel window, which cuts off the log group box at x=464;
			// 928 pixels shows it again.
			this.large = !this.large;
			if (this.large)
			{
				this.Width = 472;
				this.buttonShowLog.Text = "Show Log";
			}
			else
			{
				this.Width = 928;
				this.buttonShowLog.Text = "Hide Log";
			}
		}

		private void richTextBoxHomeMDB_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		
		}

		private void buttonBrowse_Click(object sender, System.EventArgs e)
		{
			// The container box is overwritten only when FormOUs reports a non-null result;
			// nothing else is read from the form.
			SelectOU.FormOUs form = new SelectOU.FormOUs();
			if(form.result != null)
			{
				this.textBoxContainer.Text = form.result;
			}
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void menuItemSave_Click(object sender, System.EventArgs e)
		{
			this.buttonSave_Click(sender, e);
		}

		private void menuItemPrint_Click(object sender, System.EventArgs e)
		{
			this.buttonPrint_Click(sender, e);
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			// Shows instructions.txt from the working directory in FormHelp, or a not-found
			// message when it cannot be read.
			string s = "instructions.txt file not found";
			try
			{
				StreamReader sr = File.OpenText("instructions.txt");
				s = sr.ReadToEnd();
				sr.Close();
			}
			catch(Exception ex)
			{
			
			}
			FormHelp form1 = new FormHelp(s);
			form1.ShowDialog();
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(this, "AD Bulk Users\nDalterex Software Ltd\nVersion 2.7.1c", "About AD Bulk Users",MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// Does not touch the file system: it only queues the path and account for saveFolders at
		/// the end of the import.
		/// </summary>
		public void CreateDir(string strSitePath, string strUserName )
		{
			Folder f = new Folder(strSitePath,strUserName);
			this.folders.Add(f);
		}

		private void buttonValidate_Click(object sender, System.EventArgs e)
		{
			testDestinationOUs();
		}

		/// <summary>
		/// Once the dialog returns OK this uses whatever users holds, mirroring the end of openFile
		/// with the source shown as Database. A displayUser failure, e.g. with no rows, is logged,
		/// but the users.Count checks below run outside that try.
		/// </summary>
		private void buttonSelectDB_Click(object sender, System.EventArgs e)
		{
			FormODBC formODBC = new FormODBC(this);

			if(formODBC.ShowDialog() == DialogResult.OK)
			{
				try
				{
					this.log("Total users:" + users.Count);
					this.file.Text = "Database";
					this.progress.Maximum = users.Count;
					this.progress.Value = this.progress.Maximum;
					this.labelStatus.Text = users.Count + " users found in database.";
			
					selectedUser = 0;

					this.buttonPrevious.Enabled = false;

					displayUser();	
				}catch(Exception ex)
				{
					log("Error reading from database:" + ex.Message);
				}
				if(users.Count >1)
				{
					this.buttonNext.Enabled = true;
				}
				if(users.Count > 0)
				{
					this.buttonImport.Enabled = true;
				}
				this.richTextBoxLog.Text = stringBuilder.ToString();
			}
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Help.ShowHelp(  this,"adbulkusers.chm" );
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("IExplore"," http://www.vendor.example/support.asp");
		}

		private void menuItem2_Click_1(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("IExplore"," http://www.vendor.example/");
		}

		private void button1_Click_2(object sender, System.EventArgs e)
		{
			// Clears only the text box; the buffer keeps everything, so the next flush, Save or
			// Print brings it back.
			this.richTextBoxLog.Clear();
		}

		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("IExplore","http://www.vendor.example/products/Active_Directory_Users_Attribute_Print.asp");
		}

		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			FormAbout fAbout = new FormAbout();
			// Shown modeless, so Show returns at once and the main window stays usable.
			fAbout.Show();
		}

		private void menuItem9_Click(object sender, System.EventArgs e)
		{
		
		}

		private void menuItem11_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("IExplore"," http://www.vendor.example/purchase.asp");
		}
	}
}
