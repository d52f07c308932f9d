/*
 * A resource loader that delegates to a DiskResourceLoader and records every document and image
 * requested, so WriteResource can pack exactly those into one .resources file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using System.ComponentModel.Design;
using System.Resources;

namespace daldenia.PSResourceLib.Loader
{
	internal class ResourceBallWriter : IResourceLoader, IDisposable
	{
		private List<string> loadedDocuments_ = new List<string>();
		private Dictionary<string, Bitmap> loadedImages_ = new Dictionary<string,Bitmap>();

		private DiskResourceLoader diskLoader_;

		internal ResourceBallWriter(string resDir)
		{
			diskLoader_ = new DiskResourceLoader(resDir);
		}


		public void  Dispose()
		{
			if (diskLoader_ != null)
			{
				diskLoader_.Dispose();
				diskLoader_ = null;
			}
			loadedDocuments_.Clear();
			loadedImages_.Clear();
		}

		public XmlDocument LoadResourceDocument(string name)
		{
			XmlDocument doc = diskLoader_.LoadResourceDocument(name);
			// Names are normalized to end in .xml (checked case-insensitively), so a name
			// requested with and without the extension is recorded once.
			if (name.ToLower().EndsWith(".xml") == false)
			{
				name += ".xml";
			}
			if (loadedDocuments_.Contains(name) == false)
			{
				loadedDocuments_.Add(name);
			}
			return doc;
		}

		public Bitmap LoadImage(string name)
		{
			Bitmap btmp = diskLoader_.LoadImage(name);
			// Repeat requests keep the first bitmap stored under that name.
			if (loadedImages_.ContainsKey(name) == false)
			{
				loadedImages_.Add(name, btmp);
			}
			return btmp;
		}


		public void WriteResource(string path)
		{
			string name;
			using (ResourceWriter rw = new ResourceWriter(path))
			{
				foreach (KeyValuePair<string, Bitmap> pair in loadedImages_)
				{
					// Backslashes become underscores in resource keys, so a name like skin\btn.png
					// is stored as skin_btn.png.
					name = pair.Key.Replace('\\', '_');
					rw.AddResource(name, pair.Value);
				}
				foreach (string docPath in loadedDocuments_)
				{
					// Documents are stored as raw file text read again from the root directory,
					// not as the parsed XmlDocument.
					using (StreamReader r = new StreamReader(Path.Combine(diskLoader_.RootDirectory, docPath)))
					{
						string docName = docPath.Replace('\\', '_');
						rw.AddResource(docName, r.ReadToEnd());
					}
				}
				rw.Close();
			}
		}
	}
}
