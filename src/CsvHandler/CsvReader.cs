using System;
using System.Linq;
using System.IO;

namespace CsvHandler
{
	/// <summary>
	/// Parses like CsvAssetReader but reads lines one at a time from a stream or file.
	/// </summary>
	public class CsvReader : StreamReader
	{
		public CsvReader(Stream stream) : base(stream) {}
		public CsvReader(string filename) : base(filename) {}
		
		public bool ReadRow(CsvRow row)
		{
			row.LineText = ReadLine();
			// An empty line ends reading just like end of stream, so no row after a blank line is
			// ever read.
			if (String.IsNullOrEmpty(row.LineText))
				return false;
			
			int colCount = 0;
			int pos = 0;
			while(pos <= row.LineText.Length)
			{
				string value;
				if (pos < row.LineText.Length && row.LineText[pos] == '"') // value is quoted
				{
					pos++;
					int start = pos;
					while (pos < row.LineText.Length)
					{
						if (row.LineText[pos] == '"')
						{
							pos++;
							if (pos >= row.LineText.Length || row.LineText[pos] != '"')
							{ // check if its a closing or escaped ("") quote
								pos--;
								break; // its closing quote
							}
						}
						pos++;
					}
					value = row.LineText.Substring(start, pos-start);
					value = value.Replace("\"\"", "\"");
				}
				else // value is not quoted
				{
					int start = pos;
					while (pos < row.LineText.Length && row.LineText[pos] != ',')
					{
						pos++;
					}
					value = row.LineText.Substring(start, pos-start);
				}
				if (colCount < row.Count)
					row[colCount] = value;
				else
					row.Add(value);
				colCount++;
				while (pos < row.LineText.Length && row.LineText[pos] != ',')
				{
					pos++;
				}
				// Steps over the comma, or past the end when there is none, so a line ending in a
				// comma still reads its empty last field.
				pos++;
			}
			while (row.Count > colCount)
				row.RemoveAt(colCount);
			return row.Count > 0;
		}
	}
}
