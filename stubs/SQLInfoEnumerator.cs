// Stand-in for Moletrator.SQLDocumentor.SQLInfoEnumerator, which lists Microsoft SQL Server
// instances and their databases. Here the servers are those named by unixODBC's data sources
// (the files that ODBCINI and ODBCSYSINI point at) whose driver is "SQL Server", and the
// databases are read over ODBC from that server's master database, as the stand-in server in
// stubs/sqlserver.sh serves it.
using System;
using System.Collections;
using System.Data.Odbc;
using System.IO;

namespace Moletrator.SQLDocumentor
{
	public class SQLInfoEnumerator
	{
		public string SQLServer = "";
		public string Username = null;
		public string Password = null;

		public string[] EnumerateSQLServers()
		{
			ArrayList servers = new ArrayList();
			string sysDir = Environment.GetEnvironmentVariable("ODBCSYSINI");
			string[] files = { Environment.GetEnvironmentVariable("ODBCINI"), sysDir == null ? null : Path.Combine(sysDir, "odbc.ini") };
			foreach (string file in files)
			{
				if (file == null || !File.Exists(file))
					continue;
				string driver = null;
				string server = null;
				foreach (string raw in File.ReadAllLines(file))
				{
					string line = raw.Trim();
					if (line.StartsWith("["))
					{
						addServer(servers, driver, server);
						driver = null;
						server = null;
						continue;
					}
					int eq = line.IndexOf('=');
					if (eq < 0 || line.StartsWith("#") || line.StartsWith(";"))
						continue;
					string key = line.Substring(0, eq).Trim().ToLower();
					string val = line.Substring(eq + 1).Trim();
					if (key == "driver")
						driver = val;
					else if (key == "server" || key == "servername")
						server = val;
				}
				addServer(servers, driver, server);
			}
			return (string[])servers.ToArray(typeof(string));
		}

		private static void addServer(ArrayList servers, string driver, string server)
		{
			if (driver != null && server != null && server.Length > 0 && string.Compare(driver, "SQL Server", true) == 0 && !servers.Contains(server))
				servers.Add(server);
		}

		public string[] EnumerateSQLServersDatabases()
		{
			string connectionString = "Driver={SQL Server};Server=" + SQLServer + ";Database=master;";
			if (Username != null)
				connectionString += "UID=" + Username + ";";
			if (Password != null)
				connectionString += "PWD=" + Password + ";";
			ArrayList databases = new ArrayList();
			using (OdbcConnection connection = new OdbcConnection(connectionString))
			{
				connection.Open();
				OdbcCommand command = new OdbcCommand("select name from sysdatabases", connection);
				using (OdbcDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
						databases.Add(reader.GetString(0));
				}
			}
			return (string[])databases.ToArray(typeof(string));
		}
	}
}
