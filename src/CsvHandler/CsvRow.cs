/*
 * An ArrayList of field values for one CSV line, with the raw line text kept beside them.
 */
using System.Collections;

namespace CsvHandler
{
	public class CsvRow : ArrayList
	{
		public string LineText { get; set; }
	}
}
