/*
 * Tests loading users from a SQL Server table into FormMain, both from command-line options and
 * through the FormODBC dialog, using the login held in SQLSERVER_USER and SQLSERVER_PASSWORD. The
 * command-line tests share assertSampleUsersShown as their picture of the loaded table. The dialog
 * tests set controls directly and call private handlers by name. They then check which windows pop
 * up, compared by their titles through Program.Answering. Every form and dialog is closed in
 * finally, except in the settings test, which closes them as it goes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace AD_Users.Tests
{
	/// <summary>
	/// Reads users from the SQL Server stand-in that run.sh starts (stubs/sqlserver.sh), whose
	/// sample database adusers holds the table users.
	/// </summary>
	public class DatabaseTests
	{
		/// <summary>
		/// Read once from the environment; if a variable is unset, the options below get an empty
		/// value after the colon.
		/// </summary>
		private static readonly string login = Environment.GetEnvironmentVariable("SQLSERVER_USER");
		private static readonly string password = Environment.GetEnvironmentVariable("SQLSERVER_PASSWORD");
		/// <summary>
		/// The exact header order expected from the table; it is compared element by element with
		/// form.headers.
		/// </summary>
		private static readonly string[] columns = { "sAMAccountName", "CN", "givenName", "sn", "password", "Modify", "destinationOU", "memberOf" };

		private static void assertSampleUsersShown(FormMain form)
		{
			Assert.Equal(columns, form.headers.Cast<string>());
			// Users must appear in the table's row order, so mjones is at index 1.
			Assert.Equal(new[] { "jsmith", "mjones", "pbrown" }, form.users.Cast<User>().Select(u => u.getVal("sAMAccountName")));
			// mjones is modified, and its NULL password is no property of it.
			User mjones = (User)form.users[1];
			// destinationOU counts as defined for this modified user even though password does
			// not.
			Assert.True(mjones.getDefined("destinationOU"));
			Assert.False(mjones.getDefined("password"));
			// The status counts from 1: the first of three users is shown.
			Assert.Equal("User 1 from 3", Program.Get(form, "labelStatus"));
			// The first user's CN is shown with its comma escaped by a backslash.
			Assert.Equal("Smith\\, John", form.properties.Cast<Property>().Single(p => p.name == "CN").getValue());
			// Import is enabled once users are loaded.
			Assert.True(Program.Control<Button>(form, "buttonImport").Enabled);
		}

		[Fact]
		public void ConnectionStringOnTheCommandLineLoadsTheTable()
		{
			// The login is added after the string, which may end without a ';'.
			foreach (string end in new[] { ";", "" })
			{
				// Each pass starts a fresh form and closes it in finally, so a failing first pass
				// still closes its window.
				FormMain form = Program.Start("/connectionString:Driver={SQL Server};Server=127.0.0.1;Database=adusers" + end,
					"/table:users", "/dbUsername:" + login, "/dbPassword:" + password);
				try
				{
					assertSampleUsersShown(form);
				}
				finally
				{
					form.Close();
				}
			}
		}

		[Fact]
		public void SqlServerOnTheCommandLineLoadsTheTable()
		{
			// Here the server and database come as separate options instead of a whole connection
			// string.
			FormMain form = Program.Start("/sqlServer:127.0.0.1", "/database:adusers", "/table:users",
				"/dbUsername:" + login, "/dbPassword:" + password);
			try
			{
				assertSampleUsersShown(form);
			}
			finally
			{
				form.Close();
			}
		}

		/// <summary>
		/// Show, then one DoEvents pass, lets the new dialog handle its pending window messages
		/// before the test reads or sets its controls.
		/// </summary>
		private static FormODBC openDialog(FormMain form)
		{
			FormODBC dialog = new FormODBC(form);
			dialog.Show();
			Application.DoEvents();
			return dialog;
		}

		/// <summary>
		/// Chooses the data-source mode and fills login, password, server and database. The table
		/// is left to each test, and only the password varies, so a test can pass a wrong one.
		/// </summary>
		private static void logOn(FormODBC dialog, string server, string database, string password)
		{
			Program.Control<RadioButton>(dialog, "radioButtonUseDataSource").Checked = true;
			Program.Control<TextBox>(dialog, "textBoxUserName").Text = login;
			Program.Control<TextBox>(dialog, "textBoxPassword").Text = password;
			Program.Control<ComboBox>(dialog, "comboBoxDataSources").Text = server;
			Program.Control<ComboBox>(dialog, "comboBoxDatabase").Text = database;
		}

		private static string[] items(FormODBC dialog, string comboBox)
		{
			return Program.Control<ComboBox>(dialog, comboBox).Items.Cast<string>().ToArray();
		}

		[Fact]
		public void DialogListsTheServersDatabasesAndTablesOfTheServer()
		{
			FormMain form = Program.Start();
			FormODBC dialog = openDialog(form);
			try
			{
				logOn(dialog, "127.0.0.1", "adusers", password);
				// The three handlers run in the order a user would take them: refresh the server
				// list, drop down the databases, then click the table box. None of them may raise
				// a window.
				Assert.Empty(Program.Answering(delegate
				{
					Program.Call(dialog, "buttonRefresh_Click", null, EventArgs.Empty);
					Program.Call(dialog, "comboBoxDatabase_DropDown", null, EventArgs.Empty);
					Program.Call(dialog, "comboBoxTables_MouseDown", null, null);
				}));
				// Exactly one server must be listed.
				Assert.Equal(new[] { "127.0.0.1" }, items(dialog, "comboBoxDataSources"));
				Assert.Contains("adusers", items(dialog, "comboBoxDatabase"));
				Assert.Contains("master", items(dialog, "comboBoxDatabase"));
				Assert.Equal(new[] { "users" }, items(dialog, "comboBoxTables"));
				// The only table is also chosen as the box's text.
				Assert.Equal("users", Program.Control<ComboBox>(dialog, "comboBoxTables").Text);
			}
			finally
			{
				dialog.Close();
				form.Close();
			}
		}

		[Fact]
		public void WrongPasswordEndsInTheDialogsErrorPaths()
		{
			FormMain form = Program.Start();
			FormODBC dialog = openDialog(form);
			try
			{
				logOn(dialog, "127.0.0.1", "adusers", password + "-wrong");
				// A wrong password makes both the connection test and the database list raise one
				// window titled Error.
				Assert.Equal(new[] { "Error" }, Program.Answering(() => Program.Call(dialog, "buttonTestConnection_Click", null, EventArgs.Empty)));
				Assert.Equal(new[] { "Error" }, Program.Answering(() => Program.Call(dialog, "comboBoxDatabase_DropDown", null, EventArgs.Empty)));
				// The table box raises no window and loads nothing.
				Assert.Empty(Program.Answering(() => Program.Call(dialog, "comboBoxTables_MouseDown", null, null)));
				Assert.Empty(items(dialog, "comboBoxTables"));
			}
			finally
			{
				dialog.Close();
				form.Close();
			}
		}

		[Fact]
		public void OkSavesTheSettingsForTheNextDialog()
		{
			FormMain form = Program.Start();
			FormODBC first = openDialog(form);
			logOn(first, "127.0.0.1", "adusers", password);
			Program.Control<ComboBox>(first, "comboBoxTables").Text = "users";
			Program.Control<CheckBox>(first, "checkBoxSavePassword").Checked = true;
			// OK with Save Password checked loads the table into the main form (three users) and
			// stores the settings that the next dialog starts with.
			Assert.Empty(Program.Answering(() => Program.Call(first, "buttonOK_Click", null, EventArgs.Empty)));
			first.Close();
			Assert.Equal(3, form.users.Count);

			FormODBC second = openDialog(form);
			Assert.Equal(login, Program.Get(second, "textBoxUserName"));
			Assert.Equal(password, Program.Get(second, "textBoxPassword"));
			Assert.Equal("127.0.0.1", Program.Get(second, "comboBoxDataSources"));
			Assert.Equal("adusers", Program.Get(second, "comboBoxDatabase"));
			Assert.Equal("users", Program.Get(second, "comboBoxTables"));
			// The stored connection string ends with ';' and carries no UID or PWD, although a
			// login was used.
			Assert.Equal("Driver={SQL Server};Server=127.0.0.1;Database=adusers;", Program.Get(second, "textBoxConnectionString"));

			// Without Save Password, the next dialog starts with a blank one.
			Program.Control<CheckBox>(second, "checkBoxSavePassword").Checked = false;
			Assert.Empty(Program.Answering(() => Program.Call(second, "buttonOK_Click", null, EventArgs.Empty)));
			second.Close();
			// Only the password is dropped; the user name still carries over.
			FormODBC third = openDialog(form);
			Assert.Equal("", Program.Get(third, "textBoxPassword"));
			Assert.Equal(login, Program.Get(third, "textBoxUserName"));
			third.Close();
			form.Close();
		}
	}
}
