using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CsvHandler {
	/// <summary>
	/// Splits the whole text into lines up front, then parses one line per ReadRow call, so a
	/// quoted field never spans lines.
	/// </summary>
	public class CsvAssetReader
	{
		public List<string> lines;
		public int index;
		
		public CsvAssetReader(string text)
		{
			index = 0;
			lines = new List<string>();
			
			Byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(text);
			
			using (MemoryStream stream = new MemoryStream(byteArray))
			using (StreamReader sr = new StreamReader(stream))
			{
				// Peek returns -1 at the end, so a trailing newline adds no empty line.
				while (sr.Peek() >= 0)
				{
					lines.Add(sr.ReadLine());
				}
			}
		}
		
		public bool ReadRow(CsvRow row)
		{
			// Returns false only after the last stored line; an empty line still returns true with
			// zero columns.
			if (index == lines.Count)
				return false;
			else
				row.LineText = lines[index++];
			
			int colCount = 0;
			int pos = 0;
			while(pos <= row.LineText.Length && row.LineText.Length > 0)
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
							// A quote followed by another quote is an escaped quote and stays in
							// the value; anything else closes the field.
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
				// Skips any characters after a closing quote, up to the next comma.
				while (pos < row.LineText.Length && row.LineText[pos] != ',')
				{
					pos++;
				}
				// Steps over the comma, or past the end when there is none, so a line ending in a
				// comma still reads its empty last field.
				pos++;
			}
			// The row object is reused, so columns left over from a longer previous row are
			// dropped.
			while (row.Count > colCount)
				row.RemoveAt(colCount);
			return true;
		}
		
		/// <summary>
		/// Returns the trimmed value, or logs and returns null when col is null, empty or
		/// whitespace.
		/// </summary>
		public string ReadColWithCheck(string col, string attr, string funcName)
		{
			try
			{
				var convertedCol = col.Trim();
				if(string.IsNullOrEmpty(convertedCol))
					throw new ArgumentException();
				else
					return convertedCol;
			}
			catch(Exception ex)
			{
				if(ex.GetBaseException() is NullReferenceException
				   || ex.GetBaseException() is ArgumentException)
					Debug.LogError("Error parsing '" + attr + "' from '" + funcName + "'. Passed string was null or empty");
			}
			
			// Function will return null on catch/fail.
			return null;
		}
	}
}
