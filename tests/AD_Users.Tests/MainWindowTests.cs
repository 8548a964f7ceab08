/*
 * Tests FormMain as a user meets it: tabs and properties built from gui.xml, credentials kept in
 * the registry between runs, and CSV files opened directly, from the command line or through
 * Select File. It also covers the Other property dialog and the User rules for CN escaping,
 * placeholders and Modify. gui.xml is loaded by relative path, so the tests depend on the working
 * folder. Most users are built through the user helper, which sets Modify before any other value.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace AD_Users.Tests
{
	public class MainWindowTests
	{
		[Fact]
		public void StartShowsTheGuiXmlPagesWithSettingsLast()
		{
			FormMain form = Program.Start();
			try
			{
				XmlDocument gui = new XmlDocument();
				gui.Load("gui.xml");
				// Each page element names one tab, in document order.
				string[] pages = gui.GetElementsByTagName("page").Cast<XmlElement>().Select(p => p.GetAttribute("name")).ToArray();
				TabControl tabs = Program.Control<TabControl>(form, "tabControl");
				// Settings must come after every gui.xml page.
				Assert.Equal(pages.Concat(new[] { "Settings" }), tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
				// Every property element in gui.xml yields exactly one Property.
				Assert.Equal(gui.GetElementsByTagName("property").Count, form.properties.Count);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void CredentialsAreKeptEncryptedForTheNextStart()
		{
			FormMain first = Program.Start();
			first.textBoxUsername.Text = "EXAMPLE\\admin";
			// The password holds ';' and '"' to check that both survive storing and reading back.
			first.textBoxPassword.Text = "Pa;ss\"word";
			first.Close();

			// The registry is read only after the first form has closed.
			RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Dalterex\\AD Bulk Users");
			Assert.DoesNotContain("Pa;ss", (string)key.GetValue("Password"));
			// Neither stored value may hold the plain text, yet the second start must get both
			// back exactly.
			Assert.DoesNotContain("admin", (string)key.GetValue("Username"));

			FormMain second = Program.Start();
			try
			{
				Assert.Equal("EXAMPLE\\admin", second.textBoxUsername.Text);
				Assert.Equal("Pa;ss\"word", second.textBoxPassword.Text);
			}
			finally
			{
				second.Close();
			}
		}

		/// <summary>
		/// Writes the text in FormMain.defaultEncoding and opens it in a fresh form; the caller
		/// must close the form.
		/// </summary>
		private static FormMain openFile(string text)
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, text, FormMain.defaultEncoding);
			FormMain form = Program.Start();
			form.openFile(file);
			return form;
		}

		[Fact]
		public void CsvFileGivesItsUsersAndFieldsWithQuotedFieldsWhole()
		{
			// Quoted fields keep their commas and a doubled quote becomes one quote. The empty
			// trailing fields of mjones still count, so both rows have four fields to match the
			// four headers.
			FormMain form = openFile(
				"sAMAccountName,CN,description,memberOf\r\n" +
				"jsmith,\"Smith, John\",\"Says \"\"hi\"\"\",\"CN=Staff,DC=example,DC=com;CN=Sales,DC=example,DC=com\"\r\n" +
				"mjones,Mary Jones,,\r\n");
			try
			{
				Assert.Equal(new[] { "sAMAccountName", "CN", "description", "memberOf" }, form.headers.Cast<string>());
				Assert.Equal(2, form.users.Count);
				User first = (User)form.users[0];
				// CN gets its comma escaped on reading, while description and memberOf keep theirs
				// as read.
				Assert.Equal("Smith\\, John", first.getVal("CN"));
				Assert.Equal("Says \"hi\"", first.getVal("description"));
				Assert.Equal("CN=Staff,DC=example,DC=com;CN=Sales,DC=example,DC=com", first.getVal("memberOf"));
				Assert.Equal("Mary Jones", ((User)form.users[1]).getVal("CN"));

				// The first user is shown in the pages, with its groups split on the sub-separator.
				Property memberOf = form.properties.Cast<Property>().Single(p => p.name == "memberOf");
				// The two groups shown in the page come back joined by ';' in their original
				// order.
				Assert.Equal("CN=Staff,DC=example,DC=com;CN=Sales,DC=example,DC=com", memberOf.getValue());
				Assert.Equal("jsmith", form.properties.Cast<Property>().Single(p => p.name == "sAMAccountName").getValue());
				// The log reports how many users were read.
				Assert.Contains("Total users:2", (string)Program.Get(form, "richTextBoxLog"));

				// The second user has no groups; one added to it is its only group.
				Program.Call(form, "buttonNext_Click", null, EventArgs.Empty);
				// memberOf has its own group text box and Add button, reached through the Property
				// control.
				Program.Control<TextBox>(memberOf, "textBoxGroup").Text = "CN=Staff,DC=example,DC=com";
				Program.Call(memberOf, "buttonAdd_Click", null, EventArgs.Empty);
				// Adding to an empty list gives just that group, with no separator.
				Assert.Equal("CN=Staff,DC=example,DC=com", memberOf.getValue());
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void FileOnTheCommandLineIsSplitOnTheGivenSeparators()
		{
			string file = Path.GetTempFileName();
			// ';' separates fields and '|' separates groups, so the commas inside each group are
			// kept and memberOf holds two groups.
			File.WriteAllText(file, "sAMAccountName;memberOf\r\njsmith;CN=Staff,DC=example,DC=com|CN=Sales,DC=example,DC=com\r\n");
			FormMain form = Program.Start("/file:" + file, "/separator:;", "/subseparator:|");
			try
			{
				Assert.Equal(new[] { "sAMAccountName", "memberOf" }, form.headers.Cast<string>());
				Property memberOf = form.properties.Cast<Property>().Single(p => p.name == "memberOf");
				Assert.Equal(2, Program.Control<ListBox>(memberOf, "listBoxGroups").Items.Count);
			}
			finally
			{
				form.Close();
			}
		}

		/// <summary>
		/// Finds a top-level button by its caption; Single fails if no button or more than one
		/// matches.
		/// </summary>
		private static Button button(Form dialog, string text)
		{
			return dialog.Controls.OfType<Button>().Single(b => b.Text == text);
		}

		[Fact]
		public void SelectFileOpensTheChosenFile()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "sAMAccountName\r\njsmith\r\nmjones\r\n");
			FormMain form = Program.Start();
			try
			{
				// As Browse leaves it after choosing the file.
				form.openFileDialog.FileName = file;
				// The Select File window is answered with OK, which opens the file already named
				// in the shared open dialog.
				Assert.Equal(new[] { "Select File" }, Program.Answering(
					() => Program.Call(form, "buttonSelect_Click", null, EventArgs.Empty),
					dialog => button(dialog, "OK").PerformClick()));
				Assert.Equal(2, form.users.Count);
				// The form records the opened path in its private file field.
				Assert.Equal(file, Program.Get(form, "file"));
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void OtherPropertyIsEditedInItsDialog()
		{
			FormMain form = Program.Start();
			try
			{
				Property proxyAddresses = form.properties.Cast<Property>().Single(p => p.name == "proxyAddresses");
				// proxyAddresses is edited through a button that opens the one-line dialog.
				Button other = Program.Control<Button>(proxyAddresses, "button");
				// The button's parent is its tab page, which is brought to the front before the
				// click.
				Program.Control<TabControl>(form, "tabControl").SelectedTab = (TabPage)other.Parent;
				// Types the value into the dialog's only text box, answers with the named button,
				// and returns the property's value.
				Func<string, string, string> edit = delegate(string value, string answer)
				{
					Program.Answering(() => other.PerformClick(), dialog =>
					{
						dialog.Controls.OfType<TextBox>().Single().Text = value;
						button(dialog, answer).PerformClick();
					});
					return proxyAddresses.getValue();
				};
				Assert.Equal("SMTP:js@example.com,smtp:john@example.com", edit("SMTP:js@example.com,smtp:john@example.com", "OK"));
				// Cancel discards "changed", so the value stays what OK last accepted.
				Assert.Equal("SMTP:js@example.com,smtp:john@example.com", edit("changed", "Cancel"));
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void RowLongerThanTheHeaderIsLoggedAsAnError()
		{
			// A row with three fields under a two-field header is rejected, and the failure
			// appears only in the log.
			FormMain form = openFile("sAMAccountName,CN\r\njsmith,John Smith,extra\r\n");
			try
			{
				Assert.Contains("Error opening file", (string)Program.Get(form, "richTextBoxLog"));
			}
			finally
			{
				form.Close();
			}
		}

		/// <summary>
		/// keysAndValues alternates key and value, so its length must be even. Each key is marked
		/// defined before its value is set, and Modify is set first.
		/// </summary>
		private static User user(FormMain form, bool modify, params string[] keysAndValues)
		{
			User u = new User(form);
			u.setVal("Modify", modify.ToString());
			for (int i = 0; i < keysAndValues.Length; i += 2)
			{
				u.setDefined(keysAndValues[i]);
				u.setVal(keysAndValues[i], keysAndValues[i + 1]);
			}
			return u;
		}

		[Fact]
		public void CnEscapesCommasAndFallsBackToTheAccountName()
		{
			FormMain form = Program.Start();
			try
			{
				// A bare comma is escaped, an already escaped one is left as it is, and commas at
				// either end are escaped too.
				Assert.Equal("Test\\, Bert", user(form, true, "CN", "Test, Bert").getVal("CN"));
				Assert.Equal("Test\\, Bert", user(form, true, "CN", "Test\\, Bert").getVal("CN"));
				Assert.Equal("\\,a\\,b\\,", user(form, true, "CN", ",a,b,").getVal("CN"));
				// Without a CN, CN is taken from the account name with its comma escaped, while
				// sAMAccountName keeps the plain comma.
				User noCn = user(form, true, "sAMAccountName", "smith,j");
				Assert.Equal("smith\\,j", noCn.getVal("CN"));
				Assert.Equal("smith,j", noCn.getVal("sAMAccountName"));
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void PlaceholdersAreReplacedAndMissingValuesAreNotDefined()
		{
			FormMain form = Program.Start();
			try
			{
				User u = user(form, true, "sAMAccountName", "jsmith", "givenName", "John", "sn", "Smith",
					"mail", "%firstname%.%lastname%@example.com", "homeFolder", "\\\\srv\\%username%");
				Assert.Equal("John.Smith@example.com", u.getValConvert("mail"));
				Assert.Equal("\\\\srv\\jsmith", u.getValConvert("homeFolder"));
				// An account name that is itself the placeholder comes back as the same literal
				// text.
				Assert.Equal("%username%", user(form, true, "sAMAccountName", "%username%").getValConvert("sAMAccountName"));
				// A property known neither to the user nor to gui.xml gives the text "Not
				// defined".
				Assert.Equal("Not defined", u.getValConvert("noSuchProperty"));
				// A property that the user lacks falls back to its default in gui.xml.
				Assert.Equal("False", u.getValConvert("accountDisabled"));
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void ModifyLimitsTheDefinedPropertiesToTheInputOnly()
		{
			FormMain form = Program.Start();
			try
			{
				// With Modify true, only the given properties and Modify itself are defined.
				User modify = user(form, true, "sn", "Smith");
				Assert.True(modify.getDefined("sn"));
				Assert.True(modify.getDefined("Modify"));
				Assert.False(modify.getDefined("givenName"));
				// A user that is not modified gets every property written.
				Assert.True(user(form, false, "sn", "Smith").getDefined("givenName"));
				// Without a Modify value, gui.xml's default (False) applies.
				User noModify = new User(form);
				// A user with no properties set is not limited, so every property counts as
				// defined.
				Assert.True(noModify.getDefined("givenName"));
			}
			finally
			{
				form.Close();
			}
		}
	}
}
