/*
 * Helper types for writing user objects to the directory. TerminalServices and MailBoxCreation do
 * all their work in their constructors. Each writes a VBScript file next to the executable, starts
 * it as a separate process, waits up to ten seconds and then deletes it. MailBoxCreation also
 * learns the script's outcome from a success or error file the script writes, and on success sets
 * mail attributes through the DirectoryEntry. Both read values through User, which stores
 * attributes by key, tracks which keys were explicitly defined, and falls back to default values
 * from the form's property list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.DirectoryServices;
using System.IO;
using System.Collections;

namespace AD_Users
{
    /// <summary>
    /// Plain key/value holder with public fields and no validation.
    /// </summary>
    public class Pair
    {
        public string key;
        public string val;

        public Pair(string key, string val)
        {
            this.key = key;
            this.val = val;
        }
    }

    /// <summary>
    /// Writes and runs a script that sets the terminal services attributes of a user.
    /// </summary>
    public class TerminalServices
    {
        /// <summary>
        /// Directory path of the user object, copied into the script as the bind target.
        /// </summary>
        private string path;
        private DirectoryEntry usr;
        private User user;
        private FormMain parent;
        private string filename;

        /// <summary>
        /// Construction does the whole job: it writes the script and then runs it, and the
        /// credentials are read from the form's text boxes at that moment.
        /// </summary>
        public TerminalServices(FormMain parent, string path, DirectoryEntry usr, User user)
        {
            this.parent = parent;
            this.path = path;
            this.usr = usr;
            this.user = user;
            terminalServices();
            execute();
        }

        /// <summary>
        /// Escapes a value for use inside a quoted script string.
        /// </summary>
        private static string escape(string value)
        {
            // A null value passes through as null, which string concatenation then writes as empty
            // text inside the quotes.
            if (value == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                // In a VBScript literal a quote is doubled, so a"b becomes a""b. A control or
                // line/paragraph separator character closes the literal and is spliced back with
                // ChrW, so a tab becomes " & ChrW(9) & ". This keeps each written line a single
                // valid statement.
                if (c == '"') sb.Append("\"\"");
                else if (char.IsControl(c) || c == '\u2028' || c == '\u2029') sb.Append("\" & ChrW(" + (int)c + ") & \"");
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Replaces characters that are not allowed in a file name.
        /// </summary>
        private static string fileNamePart(string value)
        {
            // A null value gives an empty part, so the file name simply lacks the account segment.
            if (value == null) return "";
            // Each character the platform forbids in file names becomes an underscore, so "a\b"
            // turns into "a_b".
            foreach (char c in Path.GetInvalidFileNameChars())
                value = value.Replace(c, '_');
            return value;
        }

        /// <summary>
        /// Creates the script.
        /// </summary>
        private void terminalServices()
        {
            // The random suffix below 9999999 makes it unlikely that two runs for the same account
            // pick the same script name.
            Random r = new Random();
            // Kept in a field because execute starts and deletes this same file afterwards.
            filename = Application.StartupPath + "\\TSscript" + fileNamePart(user.getVal("sAMAccountName")) + r.Next(9999999) + ".vbs";

            StreamWriter sw = new StreamWriter(filename);
            // With errors resumed, a failing step does not stop the script and nothing is reported
            // back to this class.
            sw.WriteLine("On Error Resume Next");
            sw.WriteLine("Const Enabled = 1");
            sw.WriteLine("Const Disabled = 0");
            sw.WriteLine("Const ADS_SECURE_AUTHENTICATION = &H1");
            sw.WriteLine("Const ADS_SERVER_BIND = &H200");
            // Binds to the user object with the credentials typed into the main form, passing the
            // two flags added together as the bind options.
            sw.WriteLine("Set dso = GetObject(\"LDAP:\")");
            sw.WriteLine("Set objUser = dso.OpenDSObject( _");
            sw.WriteLine("\"" + escape(path) + "\", _");
            sw.WriteLine("\"" + escape(parent.textBoxUsername.Text) + "\", _");
            sw.WriteLine("\"" + escape(parent.textBoxPassword.Text) + "\", _");
            sw.WriteLine("ADS_SECURE_AUTHENTICATION + ADS_SERVER_BIND)");
            // getDefined is true for every key outside modify mode, so new users get this line
            // whenever a value resolves.
            if (user.getDefined("TSProfilePath")) sw.WriteLine("objUser.TerminalServicesProfilePath = " + '"' + escape(user.getValConvert("TSProfilePath")) + '"');
            if (user.getDefined("TSHomeFolder")) // TerminalServicesHomeFolder
            {
                String val = user.getValConvert("TSHomeFolder");
                if (val != null)
                {
                    String path = "";
                    String drive = "";
                    String[] tmp = val.Split(parent.subSeparator);
                    if (tmp.Length == 1)
                    {
                        if(val != "")
                            path = val;
                    }
                    else
                        if (tmp[0].Length>0)
                    {
                        path = tmp[0];
                        drive = tmp[1];
                    }
                    // bool.Parse accepts only true/false in any case. Any other text, such as "Not
                    // defined" for a missing key, throws out of the constructor before execute
                    // runs.
                    if (bool.Parse(user.getValConvert("TSCreateHomeDirectory")))
                    {
                        parent.debugLog("Checkbox set to create TS dir");
                        // The folder is created from this process before the script runs, using
                        // the path after placeholder substitution.
                        parent.CreateDir(path, user.getVal("sAMAccountName"));
                    }
                    // Both lines are written whenever the home folder is defined, even when path
                    // or drive is an empty string.
                    sw.WriteLine("objUser.TerminalServicesHomeDirectory = " + '"' + escape(path) + '"');
                    sw.WriteLine("objUser.TerminalServicesHomeDrive = " + '"' + escape(drive) + '"');
                }
            }

            // True means logon is denied, so it maps to Disabled. Convert.ToBoolean turns a null
            // string into false, giving Enabled, and throws on other non-boolean text. The else
            // belongs to the inner if.
            if (user.getDefined("TSDenyLogon"))
                if (!Convert.ToBoolean(user.getVal("TSDenyLogon")))
                    sw.WriteLine("objUser.AllowLogon = Enabled");
                else
                    sw.WriteLine("objUser.AllowLogon = Disabled");
            // One SetInfo writes every property set above in a single update.
            sw.WriteLine("objUser.SetInfo");
            sw.Close();
        }

        /// <summary>
        /// Run the script.
        /// </summary>
        private void execute()
        {
            // Starts the .vbs file itself, so the operating system's file association decides
            // which host runs it.
            System.Diagnostics.Process p = null;
            p = new System.Diagnostics.Process();
            p.StartInfo.FileName = filename;
            p.Start();
            // Waits at most 10000 ms and kills the script on timeout. The kill error is ignored
            // because the process may exit between the wait and the kill.
            if (!p.WaitForExit(10000))
                try { p.Kill(); }
                catch (Exception ex1) { }
            // The script holds the typed password in plain text, so it is removed once the process
            // has finished or been killed.
            File.Delete(filename);
        }
    }

    public class MailBoxCreation
    {
        private string path;
        private string homeMDB;
        private DirectoryEntry usr;
        private User user;
        private FormMain parent;

        /// <summary>
        /// Construction runs createMailbox at once, so all arguments must be ready when the object
        /// is created.
        /// </summary>
        public MailBoxCreation(FormMain parent, string path, string homeMDB, ref DirectoryEntry usr, ref User user)
        {
            this.parent = parent;
            this.path = path;
            this.homeMDB = homeMDB;
            this.usr = usr;
            this.user = user;

            createMailbox();
        }

        /// <summary>
        /// Escapes a value for use inside a quoted script string.
        /// </summary>
        private static string escape(string value)
        {
            if (value == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '"') sb.Append("\"\"");
                else if (char.IsControl(c) || c == '\u2028' || c == '\u2029') sb.Append("\" & ChrW(" + (int)c + ") & \"");
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Replaces characters that are not allowed in a file name.
        /// </summary>
        private static string fileNamePart(string value)
        {
            if (value == null) return "";
            foreach (char c in Path.GetInvalidFileNameChars())
                value = value.Replace(c, '_');
            return value;
        }

        /// <summary>
        /// This function executes a vb-script that fixes the bug in the AD-API.
        /// </summary>
        private void createMailbox()
        {
            // Success is decided only by whether the script left its success file behind.
            bool success = false;
            string errorText = "";

            Random r = new Random();
            // One random number is shared by the script, error and success names so the result
            // files can be matched to this run.
            long filenumber = r.Next(9999999);
            string filename = Application.StartupPath + "\\script" + fileNamePart(user.getVal("sAMAccountName")) + filenumber + ".vbs";
            string ERRORfilename = Application.StartupPath + "\\error" + fileNamePart(user.getVal("sAMAccountName")) + filenumber + ".vbs";
            string SUCCESSfilename = Application.StartupPath + "\\success" + fileNamePart(user.getVal("sAMAccountName")) + filenumber + ".vbs";

            StreamWriter sw = new StreamWriter(filename);
            sw.WriteLine("on error resume next");
            // Binds with GetObject and no credentials, so this step runs under the account of the
            // current process, unlike the terminal services script.
            sw.WriteLine("Set oContainer=GetObject(" + '"' + escape(path) + '"' + ")");
            sw.WriteLine("Set objMailbox = oContainer");
            sw.WriteLine("objMailbox.CreateMailbox " + '"' + escape(homeMDB) + '"');
            sw.WriteLine("oContainer.SetInfo");
            #region log ERROR or SUCCESS
            // Under resume-on-error, a failure in any earlier step leaves err set. The error
            // branch then writes the description and number on one line; otherwise an empty
            // success file is created.
            sw.WriteLine("If err.number <> \"0\" Then");
            sw.WriteLine("	set oLogObject = CreateObject(\"Scripting.FileSystemObject\")"); // från http://support.microsoft.com/kb/298937/en-us
            sw.WriteLine("	set oLogOutput = oLogObject.CreateTextFile(\"" + escape(ERRORfilename) + "\")");
            sw.WriteLine("	oLogOutput.WriteLine err.description & \", Error number=\" & err.number"); // from http://technet.microsoft.com/en-us/library/ee198926.aspx 
            sw.WriteLine("	oLogOutput.Close");
            sw.WriteLine("  Else");
            sw.WriteLine("	set oLogObject = CreateObject(\"Scripting.FileSystemObject\")"); // från http://support.microsoft.com/kb/298937/en-us
            sw.WriteLine("	set oLogOutput = oLogObject.CreateTextFile(\"" + escape(SUCCESSfilename) + "\")");
            sw.WriteLine("	oLogOutput.Close");
            sw.WriteLine("  End If");
            #endregion
            sw.Close();

            System.Diagnostics.Process p = null;
            p = new System.Diagnostics.Process();
            p.StartInfo.FileName = filename;
            p.Start();
            if (!p.WaitForExit(10000))
                try { p.Kill(); }
                catch (Exception ex1) { }

            #region Kontrollera om loggfilen finns
            // A missing or undeletable success file leaves success false; exceptions are
            // swallowed.
            try
            {
                if (File.Exists(SUCCESSfilename))
                {
                    success = true;
                    File.Delete(SUCCESSfilename); // Och radera sen.
                }
            }
            catch (Exception ex100) { }
            #endregion
            #region Läs loggfilen
            try
            { // Läs texten från loggfilen i.f.a felmeddelande.
                // Only the first line is read. If no error file exists the exception is swallowed
                // and errorText stays empty, which is what gets logged after a timeout.
                TextReader tr = new StreamReader(ERRORfilename);
                errorText = tr.ReadLine();
                tr.Close();
                File.Delete(ERRORfilename);
            }
            catch (Exception ex100) { }
            #endregion
            #region Ta bort vbs scriptet
            try
            {
                File.Delete(filename);
            }
            catch (Exception ex100) { }
            #endregion

            #region Operationer som ska göras i.f.a. mailbox är skapad
            // On failure the cache is refreshed to drop pending changes, and none of the mail
            // attributes below are written.
            if (!success)
            {
                parent.log("User: " + user.getValConvert("sAMAccountName") + ", Error: " + errorText + " , Key: mail-enable script");
                usr.RefreshCache();
                return; // Misslyckades att skapa mailboxen
            }

            try
            {
                // Each attribute gets its own try and commit, so one failure does not stop the
                // rest. An empty value removes the attribute through parent.delete. After an
                // error, RefreshCache discards the uncommitted value so the next CommitChanges
                // does not send it again.
                if (user.getValConvert("displayNamePrintable") == "")
                    parent.delete(ref usr, "displayNamePrintable");
                else usr.Properties["displayNamePrintable"].Value = user.getValConvert("displayNamePrintable");

                usr.CommitChanges();
            }
            catch (Exception ex)
            {
                parent.log("User: " + user.getValConvert("sAMAccountName") + ", Error: " + ex.Message + " , Key: displayNamePrintable");
                usr.RefreshCache();
            }
            try
            {
                // The proxyAddresses text is parsed as CSV with the form's separator, and every
                // field of every line becomes one value of the multi-valued attribute. With ',' as
                // separator, "p1,p2" gives two values.
                ArrayList val = new ArrayList();
                Encoding enc = FormMain.defaultEncoding;
                // Encoding and decoding use the same defaultEncoding, so the text reaches the
                // reader unchanged.
                byte[] data = enc.GetBytes(user.getValConvert("proxyAddresses"));
                MemoryStream stream = new MemoryStream(data);
                using (CSVReader reader = new CSVReader(stream, FormMain.defaultEncoding))
                {
                    reader.setSeparator(parent.separator);
                    string[] lineofwords;
                    while ((lineofwords = reader.GetCSVLine()) != null)
                    {
                        foreach (string word in lineofwords)
                        {
                            val.Add(word);
                        }
                    }
                }
                usr.Properties["proxyAddresses"].Value = val.ToArray(typeof(string));
                usr.CommitChanges();
            }
            catch (Exception ex)
            {
                parent.log("User: " + user.getValConvert("sAMAccountName") + ", Error: " + ex.Message + " , Key: proxyAddresses");
                usr.RefreshCache();
            }
            try
            {
                // Same pattern as above: an empty value removes altRecipient, anything else
                // replaces it.
                if (user.getValConvert("altRecipient") == "")
                    parent.delete(ref usr, "altRecipient");
                else usr.Properties["altRecipient"].Value = user.getValConvert("altRecipient");
                usr.CommitChanges();
            }
            catch (Exception ex)
            {
                parent.log("User: " + user.getValConvert("sAMAccountName") + ", Error: " + ex.Message + " , Key: altRecipient");
                usr.RefreshCache();
            }
            try
            {
                // Same pattern again for mailNickname, committed on its own.
                if (user.getValConvert("mailNickname") == "")
                    parent.delete(ref usr, "mailNickname");
                else usr.Properties["mailNickname"].Value = user.getValConvert("mailNickname");
                usr.CommitChanges();
            }
            catch (Exception ex)
            {
                parent.log("User: " + user.getValConvert("sAMAccountName") + ", Error: " + ex.Message + " , Key: mailNickname");
                usr.RefreshCache();
            }
            #endregion
        }
    }

    /// <summary>
    /// Pairs a folder path with the account name it belongs to.
    /// </summary>
    public class Folder
    {
        public string path;
        public string username;
        public Folder(string path, string username)
        {
            this.path = path;
            this.username = username;
        }
    }

    public class User
    {
        /// <summary>
        /// Values are stored as object but cast to string in getVal, so a stored non-string value
        /// makes that read throw.
        /// </summary>
        private Hashtable attributes = new Hashtable();
        /// <summary>
        /// Used as a set: only the keys matter and every value is null.
        /// </summary>
        private Hashtable defined = new Hashtable();
        private FormMain formMain;
                
        public User(FormMain formMain)
        {
            this.formMain = formMain;
        }

        /// <summary>
        /// Marking the same key twice has no further effect.
        /// </summary>
        public void setDefined(string key)
        {
            if (!defined.ContainsKey(key))
                defined.Add(key, null);
        }

        /// <summary>
        /// Outside modify mode every key counts as defined, so all attributes are written. In
        /// modify mode only keys passed to setDefined count, plus "Modify" itself. bool.Parse
        /// throws if Modify resolves to null or non-boolean text. getVal("Modify") does not call
        /// back here, so there is no recursion.
        /// </summary>
        public bool getDefined(string key)
        {
            if (!bool.Parse(getVal("Modify"))) return true;
            return defined.ContainsKey(key) || key == "Modify";
        }

        /// <summary>
        /// Replaces any earlier value, so the last write for a key wins.
        /// </summary>
        public void setVal(string key, object val)
        {
            if (attributes.ContainsKey(key))
                attributes.Remove(key);
            attributes.Add(key, val);
        }

        /// <summary>
        /// Convert variables to their value. Only to be used on sn, givenName and sAMAccountName directly from a textfile.
        /// </summary>
        public string getValConvert(string key)
        {
            if (key != "sAMAccountName" && key != "sn" && key != "givenName")
            {
                string val = getVal(key);
                if (val == null) return "Not defined";
                val = val.Replace("%username%", getVal("sAMAccountName"));
                val = val.Replace("%lastname%", getVal("sn"));
                val = val.Replace("%firstname%", getVal("givenName"));
                return val;
            }
            else return getVal(key);
        }

        /// <summary>
        /// Main function to get val. Used for all key values, regardless of textfile or GUI. Escapes "," and "\" correctly.
        /// </summary>
        public string getVal(string key)
        {
            // In modify mode an undefined CN reads the sAMAccountName value instead. Outside
            // modify mode getDefined is true, so CN is read as itself.
            string t_key = key; //Framtvinga 'CN'-export
            if (key == "CN" && !getDefined("CN"))
                t_key = "sAMAccountName";
            // Escape chars
            if (attributes.ContainsKey(t_key))
            {
                string val = (string)attributes[t_key];
                if (key == "CN") // Hack to escape \ and , in CN
                {
                    // Only commas are escaped, and a comma already preceded by a backslash is left
                    // alone. Tracing "Smith,John": the comma at 5 gets a backslash, giving
                    // "Smith\,John" and pos 6. The comma now at 6 is skipped and pos becomes 7,
                    // then the search finds nothing and the loop ends. A leading comma gets a
                    // prefix and scanning resumes at 2.
                    int pos = 0;
                    int tmp = 0;
                    while (pos >= 0)
                    {
                        tmp = val.IndexOf(",", pos);
                        if (tmp == 0) // , significant, "Test\, Bert" vs "Test,Bert".
                        {
                            val = "\\" + val;
                            pos = 2;
                        }
                        else
                            if (tmp > 0)
                            {
                                if (val[tmp - 1] != '\\') // Do not escape if already escaped.
                                    val = val.Insert(tmp, "\\");

                                pos = tmp + 1;
                            }
                            else
                                pos = -1;
                    }
                }
                return val;
            }
            // Without a stored value, the first form property with a matching name supplies its
            // default, unescaped even for CN. With no match the result is null.
            foreach (Property p in formMain.properties)
            {
                if (p.name == t_key) return p.defaultValue;
            }
            return null;
        }
    }
}
