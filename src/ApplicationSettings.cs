/*
 * Persists any serializable object to a file with BinaryFormatter and reports the executable's
 * base name. Load and Save both go through OpenStream, which first creates any missing parent
 * directory. Load returns null rather than throwing when the file does not exist, and Save creates
 * or overwrites the file.
 */
using System.Windows.Forms;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace daldenia.PSResourceLib
{
	public static class ApplicationSettings
	{
		public static string ApplicationName
		{
			get
			{
				return Path.GetFileNameWithoutExtension(Application.ExecutablePath);
			}
		}


		public static object Load(string path)
		{
			object o = null;
			using (Stream s = OpenStream(path, true))
			{
				if (s != null)
				{
					BinaryFormatter bf = new BinaryFormatter();
					o = bf.Deserialize(s);
					s.Close();
				}
			}
			return o;
		}


		public static void Save(string path, object saveObject)
		{
			using (Stream s = OpenStream(path, false))
			{
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(s, saveObject);
				s.Close();
			}
		}


		public static Stream OpenStream(string path, bool load)
		{
			string dir = Path.GetDirectoryName(path);
			if (string.IsNullOrEmpty(dir) == false && Directory.Exists(dir) == false)
			{
				Directory.CreateDirectory(dir);
			}

			if (load)
			{
				// A missing file is not an error here: the null return makes Load return null.
				if (File.Exists(path) == false)
				{
					return null;
				}
				return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			else
			{
				return File.Open(path, FileMode.Create);
			}
		}
	}
}
