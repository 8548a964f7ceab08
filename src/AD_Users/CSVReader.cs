using System;
using System.Collections;
using System.IO;
using System.Text;

namespace AD_Users
{
	/// <summary>
	/// Reads a CSV file or stream one record at a time. A field may be quoted with '"'; inside the
	/// quotes the separator and line ends are part of the field and "" stands for one quote.
	/// </summary>
	public class CSVReader : IDisposable
	{
		private TextReader reader;
		private char separator = ',';

		public CSVReader(string fileName, Encoding encoding)
		{
			reader = new StreamReader(fileName, encoding);
		}

		public CSVReader(Stream stream, Encoding encoding)
		{
			reader = new StreamReader(stream, encoding);
		}

		public void setSeparator(char separator)
		{
			this.separator = separator;
		}

		/// <summary>
		/// The fields of the next record, or null at the end of the input.
		/// </summary>
		public string[] GetCSVLine()
		{
			int c = reader.Read();
			if (c < 0)
				return null;
			ArrayList fields = new ArrayList();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			for (; c >= 0; c = reader.Read())
			{
				char ch = (char)c;
				if (quoted)
				{
					if (ch != '"')
						field.Append(ch);
					else if (reader.Peek() == '"')
						field.Append((char)reader.Read());
					else
						quoted = false;
				}
				else if (ch == '"')
					quoted = true;
				else if (ch == separator)
				{
					fields.Add(field.ToString());
					field.Length = 0;
				}
				else if (ch == '\r' || ch == '\n')
				{
					if (ch == '\r' && reader.Peek() == '\n')
						reader.Read();
					break;
				}
				else
					field.Append(ch);
			}
			fields.Add(field.ToString());
			return (string[])fields.ToArray(typeof(string));
		}

		public void Dispose()
		{
			reader.Close();
		}
	}
}
