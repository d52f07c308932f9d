/*
 * Loads XML documents and bitmaps from a resource directory on disk, by default the res folder
 * beside the executable. Images are cached by name for the loader's lifetime and handed out as
 * shared instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Loader
{
	/// <summary>
	/// ディスクからリソースを読み込むクラス。
	/// </summary>
	internal class DiskResourceLoader : IResourceLoader, IDisposable
	{
		private string resDir_;
		/// <summary>
		/// Keys are the exact names passed in, so names differing only in case are loaded
		/// separately. Entries are never removed, and Dispose does not release them.
		/// </summary>
		private Dictionary<string, System.Drawing.Bitmap> cachedImage_ = new Dictionary<string, Bitmap>();

		/// <summary>
		/// 実行ファイルのあるディレクトリの res フォルダをリソースルートディレクトリとしてリソースを読み込むインスタンスを初期化します。
		/// </summary>
		internal DiskResourceLoader()
		{
			resDir_ = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "res");
		}

		/// <summary>
		/// 指定されたパスをリソースルートディレクトリとしてリソースを読み込むインスタンスを初期化します。
		/// </summary>
		/// <param name="resDir">リソースルートディレクトリ。</param>
		internal DiskResourceLoader(string resDir)
		{
			resDir_ = resDir;
		}

		public void Dispose()
		{
			// マネージドオブジェクトは特にDisposeしなくてOK
		}

		public string RootDirectory
		{
			get
			{
				return resDir_;
			}
		}

		/// <summary>
		/// XMLドキュメントを読み込みます。
		/// </summary>
		/// <param name="name">ファイル名。</param>
		/// <returns>
		/// 開いたXmlDocumentオブジェクト。
		/// </returns>
		public System.Xml.XmlDocument LoadResourceDocument(string name)
		{
			// The .xml test ignores case, so "Main.XML" is used as is while "Main" becomes
			// "Main.xml".
			if(!name.ToLower().EndsWith(".xml")) name += ".xml";

			string path = Path.Combine(resDir_, name);
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// With no resolver, external references in the document are not fetched.
			doc.XmlResolver = null;
			doc.Load(path);
			return doc;
		}

		/// <summary>
		/// ディスクから画像を読み込みます。
		/// </summary>
		/// <param name="name">読み込む画像ファイル名。</param>
		/// <returns>読み込んだ画像インスタンス。</returns>
		public System.Drawing.Bitmap LoadImage(string name)
		{
			if(cachedImage_.ContainsKey(name)) {
				return cachedImage_[name];
			}

			string path = Path.Combine(resDir_, name);
			if(!File.Exists(path)) throw new System.IO.FileNotFoundException();
			
			// The file image is redrawn into a new 32-bit ARGB bitmap and then disposed, so the
			// cached copy no longer depends on the file and the file is not held open.
			using(var b = (Bitmap)Bitmap.FromFile(path)) {
				var newbmp = new Bitmap(b.Width, b.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				using(var g = Graphics.FromImage(newbmp)) {
					g.DrawImage(b, 0, 0, b.Width, b.Height);
				}
				cachedImage_[name] = newbmp;
				return newbmp;
			}
		}
	}
}
