using System.IO;

namespace MineTra
{
	/// <summary>
	/// File helpers.
	/// </summary>
	public class UtilFile
	{
		/// <summary>
		/// The lines of a text file; a missing file gives no lines.
		/// </summary>
		static public string[] ReadAllLines(string strPath)
		{
			if (!File.Exists(strPath))
			{
				return new string[0];
			}
			return File.ReadAllLines(strPath);
		}
	}
}
