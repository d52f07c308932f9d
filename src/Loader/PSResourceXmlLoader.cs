/*
 * Reads a resource XML document and its includes into a PSResource through its editor. Images are
 * registered first, then global properties, then controls, and last each registered control links
 * its sub-controls. Load sets the loader and editor fields that every later step reads, so it must
 * run before loadResourceXML.
 */
using System.Collections.Generic;
using System.Xml;
using daldenia.PSResourceLib.Controls;

namespace daldenia.PSResourceLib.Loader {
	/// <summary>
	/// リソースをXMLから読み込みを行うクラス
	/// </summary>
	class PSResourceXmlLoader {
		/// <summary>
		/// include 要素の属性定義です。
		/// </summary>
		static readonly AttrData[] includeAttrs = new AttrData[] {
			new AttrData("file", true),
		};

		/// <summary>
		/// インクルード等に利用する
		/// </summary>
		IResourceLoader resLoader_;
		/// <summary>
		/// 値を代入して保持しておくクラスです
		/// </summary>
		PSResource.PSResourceEditor res_;

		/// <summary>
		/// XMLファイルからリソース情報の読み込みを行います
		/// IResourceLoaderを用いてリソースの読み込みを行います。
		/// </summary>
		/// <param name="resLoader">リソースのテキストを取得したりするクラス</param>
		/// <param name="res">値を代入して保持しておくクラスです。</param>
		/// <param name="resName">読み込むリソース名です。空の場合は "Control" になります。</param>
		public void Load(IResourceLoader resLoader, PSResource.PSResourceEditor res, string resName) {
			resLoader_	= resLoader;
			res_		= res;
			// An empty or null name falls back to the document named "Control".
			if (string.IsNullOrEmpty(resName)) {
				resName	= "Control";
			}
			XmlDocument	doc = resLoader.LoadResourceDocument(resName);
			loadResourceXML(doc, true);
		}

		/// <summary>
		/// ResourceParseExceptionを通知に利用します。
		/// XMLファイルからリソース情報の読み込みを行います。
		/// include されたリソースも IResourceLoaderを用いて再帰的に読み込みます。
		/// </summary>
		/// <exception cref="ResourceParseException">XMLリソースのエラー詳細を通知します。</exception>
		/// <param name="doc">XMLリソースドキュメント</param>
		/// <param name="loadGlobalProp">include 先の読み込みに引き継がれるフラグ</param>
		internal void loadResourceXML(XmlDocument doc, bool loadGlobalProp) {
			// Includes are processed depth first, before this document's own entries, so included
			// images and controls are registered earlier. An id that appears in both places makes
			// the editor's Dictionary.Add throw ArgumentException.
			foreach (XmlNode include in doc.SelectNodes("/psres/include")) {
				XmlLib.CheckAttr(include, includeAttrs);
				XmlDocument innerDoc = resLoader_.LoadResourceDocument(include.Attributes["file"].Value);
				loadResourceXML(innerDoc, loadGlobalProp);
			}

			// 画像を読み込む。
			parseImages(doc.SelectNodes("/psres/images/image"));
			// グローバルプロパティ設定を読込
			if (doc.SelectSingleNode("/psres/globalProp") != null) {
				parseGlobalProperties(doc.SelectNodes("/psres/globalProp/prop"));
			}
			// xml の情報からコントロールとレイアウトを作成します
			parseControls(doc.SelectNodes("/psres/ui/ctrl"));
		}


		/// <summary>
		/// グローバルプロパティを設定するのだ
		/// </summary>
		/// <param name="nodes">グローバルプロパティのノードリストなのだ
		/// XmlRead にて ArgumentNullExceptionか ResourceParseExceptionを送出します。
		/// 使ってるだけなのでドキュメント自体を外部に公開しなくてもいいです。</param>
		private void parseGlobalProperties(XmlNodeList nodes) {
			foreach (XmlNode node in nodes) {
				XmlAttribute idAttr = node.Attributes["id"];
				XmlAttribute valAttr = node.Attributes["value"];
				string id = idAttr != null ? idAttr.Value : null;
				string val = valAttr != null ? valAttr.Value : null;
				// Both attributes are required; a missing one aborts the whole load with
				// ResourceParseException.
				if (id == null) throw new ResourceParseException(node, "global property id is null");
				if (val == null) throw new ResourceParseException(node, "global property value is null");
				switch (id) {
					case "MouseHoldDetectTime":
						// The editor sets the GlobalProperty member with this exact name by
						// reflection, so the case label and the property name must stay in step.
						res_.SetGlobalProp("MouseHoldDetectTime", XmlLib.ParseInt(node, val));
						break;
					default:
						throw new ResourceParseException(node, "unknown global property name '{0}'", id);
				}
			}
		}

		/// <summary>
		/// 画像の読み込みを行う（仮）
		/// XmlRead にて ArgumentNullExceptionか ResourceParseExceptionを送出します
		/// 使ってるだけなのでドキュメント自体を外部に公開しなくてもいいです。
		/// </summary>
		/// <param name="images">imageタグが示すXMLノード</param>
		private void parseImages(XmlNodeList images) {
			if (images != null) {
				foreach (XmlNode node in images) {
					// One image node can yield several named images, and each one is registered
					// under the key the image loader returned.
					Dictionary<string, ImageElement> imgDic = ImageElementXmlLoader.LoadImages(resLoader_, node);
					foreach (KeyValuePair<string, ImageElement> kp in imgDic) {
						res_.AddImage(kp.Key, kp.Value);
					}
				}
			}
		}

		/// <summary>
		/// コントロールとレイアウトの解析を行います。
		/// レイアウトは補足情報として利用し、コントロールは実際に作成します
		/// XmlRead にて ArgumentNullExceptionか ResourceParseExceptionを送出します
		/// 使ってるだけなのでドキュメント自体を外部に公開しなくてもいいです。
		/// </summary>
		/// <param name="ctrls">ctrlの持つXmlノードです。</param>
		private void parseControls(XmlNodeList ctrls) {
			foreach (XmlNode node in ctrls) {
				// コントロールを作成
				ResControl cur = new ResControl(res_.Target, null);
				ResControl.ResControlEditor curEditor = new ResControl.ResControlEditor(cur);
				ResControlXmlLoader.Load(res_.Target, curEditor, resLoader_, node);
				// 読み込んだコントロールを追加
				res_.AddResControl(cur.ID, cur);
			}

			// 直列的にすると、子だけど親のレイアウトに影響されているコントロールが
			// Base座標を取得する前に、親コントロールの座標更新に影響を受けるため
			// すべてのコントロールを読み込んだ後で、リンクされたサブコントロールを関連付ける。
			foreach (ResControl cur in res_.GetControls()) {
				// GetControls returns every control registered so far. So when an including
				// document finishes, controls that came from its included documents have
				// AttachLinkedSubControls called a second time.
				cur.AttachLinkedSubControls();
			}
		}
	}
}
