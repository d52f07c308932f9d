using System;
using System.Drawing;
using System.Xml;

namespace daldenia.PSResourceLib.Loader
{
	/// <summary>
	/// リソースとしてロードするXMLドキュメント、画像を実装すべきクラス
	/// </summary>
	internal interface IResourceLoader : IDisposable
	{
		/// <summary>
		/// XMLドキュメントをロードする
		/// </summary>
		XmlDocument LoadResourceDocument(string name);
		/// <summary>
		/// 画像をロードする
		/// </summary>
		Bitmap LoadImage(string name);
	}
}
