/*
 * Tests FormMain's log (saving and printing), the Settings tab's connection test and the actions
 * that depend on it, the home-folder queue written to the folders file, and LDAP filter escaping.
 * Most tests call private handlers by name through Program.Call and read private fields and
 * controls through Program.Get, so renaming those members breaks the tests. Each form a test
 * starts is closed in a finally block.
 */
using System;
using System.Collections;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace AD_Users.Tests
{
	public class LogAndDirectoryTests
	{
		[Fact]
		public void SaveWritesTheLogThroughTheSaveDialog()
		{
			// A fresh name in the temp folder, so the path typed into the save dialog names a file
			// that does not exist yet.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
			FormMain form = Program.Start();
			try
			{
				form.log("Import started");
				form.log("User: jsmith, Creating");
				// The save dialog is answered by typing the path into its only empty combo box and
				// clicking Save, both found by searching every nested control.
				Assert.Equal(new[] { "Save application log file as ... " }, Program.Answering(
					() => Program.Call(form, "menuItemSave_Click", null, EventArgs.Empty),
					dialog =>
					{
						Control[] controls = all(dialog).ToArray();
						controls.OfType<ComboBox>().Single(c => c.Text == "").Text = file;
						controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
					}));
				// Each entry is written in order, with a leading '-' and a '\n' ending.
				Assert.Equal("-Import started\n-User: jsmith, Creating\n", File.ReadAllText(file));
			}
			finally
			{
				form.Close();
			}
		}

		/// <summary>
		/// Yields every descendant depth first, each control before its own children.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<Control> all(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control child in all(c))
					yield return child;
			}
		}

		[Fact]
		public void PrintingWrapsAtAHundredCharactersAndPagesAfter72Lines()
		{
			FormMain form = Program.Start();
			try
			{
				// This gives 149 short entries plus one of 250 characters. With its leading '-'
				// the long one is 251 characters and wraps into lines of 100, 100 and 51, for 152
				// lines in all.
				for (int i = 1; i <= 149; i++)
					form.log("entry " + i);
				form.log(new string('x', 250));
				// The print dialog is cancelled; the pages are drawn by a preview controller.
				Assert.Single(Program.Answering(() => Program.Call(form, "buttonPrint_Click", null, EventArgs.Empty)));
				// m_al holds the wrapped lines the pages are printed from.
				ArrayList lines = (ArrayList)Program.Get(form, "m_al");
				Assert.Equal(152, lines.Count);
				Assert.Equal("-entry 1", ((string)lines[0]).Trim());
				Assert.All(lines.Cast<string>(), line => Assert.True(line.Length <= 100, line));
				// Joining the trimmed last three lines rebuilds the long entry, so wrapping loses
				// no character.
				Assert.Equal("-" + new string('x', 250), string.Concat(lines.Cast<string>().Skip(149).Select(line => line.Trim())));

				PrintDocument document = (PrintDocument)Program.Get(form, "m_pd");
				PreviewPrintController preview = new PreviewPrintController();
				document.PrintController = preview;
				// The preview controller records each page instead of sending it to a printer. At
				// 72 lines a page, the 152 lines fill 72, 72 and 8, which makes three pages.
				document.Print();
				Assert.Equal(3, preview.GetPreviewPageInfo().Length);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void TestConnectionAnswersWhatIsMissing()
		{
			FormMain form = Program.Start();
			try
			{
				// Runs the handler and returns the results label, so each check below sees the
				// first problem reported.
				Func<string> test = delegate
				{
					Program.Call(form, "buttonTestConnection_Click", null, EventArgs.Empty);
					return (string)Program.Get(form, "labelResults");
				};
				// The fields are filled one at a time. Each message shows the order of the checks:
				// server, then username, then password.
				Program.Control<TextBox>(form, "textBoxServer").Text = "";
				Assert.Equal("ERROR: No Active Directory Server was specified for the connection", test());
				Program.Control<TextBox>(form, "textBoxServer").Text = "dc1";
				form.textBoxUsername.Text = "";
				Assert.Equal("ERROR: No Username was specified for the connection", test());
				form.textBoxUsername.Text = "admin";
				form.textBoxPassword.Text = "";
				Assert.Equal("ERROR: No Password was specified for the connection", test());
				form.textBoxPassword.Text = "secret";
				// With all three filled, a name with no domain part still fails on a machine
				// outside a domain.
				Assert.Equal("ERROR: Username is not in the form Domain\\Username and machine is not in a domain", test());
				// The failed test leaves the username as typed.
				Assert.Equal("admin", form.textBoxUsername.Text);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void ValidateIsNotPerformedWhenTheConnectionTestFails()
		{
			FormMain form = Program.Start();
			try
			{
				// An empty server fails the connection test, which stops validation; the message
				// goes to both the results label and the log.
				Program.Control<TextBox>(form, "textBoxServer").Text = "";
				Program.Call(form, "buttonValidate_Click", null, EventArgs.Empty);
				Assert.Equal("Validation was not performed because Connection Test failed", Program.Get(form, "labelResults"));
				Assert.Contains("-Validation was not performed because Connection Test failed\n", (string)Program.Get(form, "richTextBoxLog"));
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void ImportFromTheCommandLineStopsAtTheConnectionTestOnTheSettingsTab()
		{
			string file = Path.GetTempFileName();
			// A valid two-column file, so only the missing server can stop the import.
			File.WriteAllText(file, "sAMAccountName,CN\r\njsmith,John Smith\r\n");
			FormMain form = null;
			// The import fails during start-up with a single error window.
			Assert.Equal(new[] { "AD Bulk Users - Error" }, Program.Answering(() => form = Program.Start("/file:" + file, "/import")));
			try
			{
				Assert.Equal("ERROR: No Active Directory Server was specified for the connection", Program.Get(form, "labelResults"));
				TabControl tabs = Program.Control<TabControl>(form, "tabControl");
				// The failure leaves the Settings tab selected.
				Assert.Equal("Settings", tabs.SelectedTab.Text);
				Assert.Contains("-ERROR: No Active Directory Server was specified for the connection\n", (string)Program.Get(form, "richTextBoxLog"));
			}
			finally
			{
				form.Close();
			}

			// A file that can't be read is not imported.
			Assert.Empty(Program.Answering(() => form = Program.Start("/file:" + file + ".missing", "/import")));
			try
			{
				string log = (string)Program.Get(form, "richTextBoxLog");
				Assert.Contains("-Error opening file", log);
				Assert.DoesNotContain("Import started", log);
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void FoldersFileHoldsTheQueuedHomeFolders()
		{
			// A unique name, so the folders file starts out absent.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
			FormMain form = Program.Start("/foldersfile:" + file);
			try
			{
				// The import starts each run with an empty queue.
				form.GetType().GetField("folders", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(form, new ArrayList());
				// Each call queues the path together with its account name.
				form.CreateDir("\\\\srv\\home\\jsmith", "jsmith");
				form.CreateDir("\\\\srv\\ts\\mjones", "mjones");
				Program.Call(form, "saveFolders");
				// The file gets one line per queued folder, in call order, as account name, comma,
				// then path.
				Assert.Equal(new[] { "jsmith,\\\\srv\\home\\jsmith", "mjones,\\\\srv\\ts\\mjones" }, File.ReadAllLines(file));
			}
			finally
			{
				form.Close();
			}
		}

		[Fact]
		public void LdapFilterValuesAreEscaped()
		{
			// Each of '*', '(', ')', '\' and NUL becomes a backslash plus its two lowercase hex
			// digits, so '*' turns into \2a. A null value gives an empty string.
			Assert.Equal("a\\2a\\28b\\29\\5cc\\00", Program.Call(typeof(FormMain), "escapeLdapFilter", "a*(b)\\c\0"));
			Assert.Equal("", Program.Call(typeof(FormMain), "escapeLdapFilter", new object[] { null }));
		}
	}
}
