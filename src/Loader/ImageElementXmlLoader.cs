/*
 * Turns one image node into a dictionary from id to ImageElement. A node without children names
 * one file and a list of ids; each id gets its own image, loaded from the file name with '*'
 * replaced by that id's value. A node with element children loads one bitmap that all its elements
 * share, each cutting out its own rect. Attributes are checked against the two lists first, and
 * load failures come out as ResourceParseException naming the node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace daldenia.PSResourceLib.Loader
{
    /// <summary>
    /// 画像定義ノードをロードしdictionary&lt;id名, ImageElement&gt;で返すクラス
    /// </summary>
    class ImageElementXmlLoader
    {
        #region 定義
        /// <summary>
        /// Attribute lists for XmlLib.CheckAttr: the first for the images node, the second for each
        /// element child.
        /// </summary>
        static readonly AttrData[] imageAttrs =
              {
                  new AttrData("file", true),
                  new AttrData("id", false),
                  new AttrData("center", false),
                  new AttrData("margin", false)
              };
        static readonly AttrData[] imgElementAttrs =
              {
                  new AttrData("id", true),
                  new AttrData("rect", true),
                  new AttrData("center", false),
                  new AttrData("margin", false)
              };
        #endregion

        /// <summary>
        /// resLoaderは、セットアップされている必要がある
        /// src/xpath
        /// </summary>
        /// <returns></returns>
        internal static Dictionary<string, ImageElement> LoadImages(IResourceLoader resLoader, XmlNode images)
        {
            XmlLib.CheckAttr(images, imageAttrs);
            Dictionary<string, ImageElement> dic = new Dictionary<string, ImageElement>();

            if (!images.HasChildNodes)
            {
                if (!images.HasAttribute("id")) throw new ResourceParseException(images, "image id not founded");
                string ids = images.Attributes["id"].Value;
                string fname = images.Attributes["file"].Value;
                foreach (KeyValuePair<string, string> pair in ResourceLoaderLib.SplitIDToMap(ids))
                {
                    ImageElement ie = null;
                    string id = pair.Key;
                    // An empty file attribute stores a null entry under the id instead of an
                    // element.
                    if (!String.IsNullOrEmpty(fname))
                    {
                        ie = new ImageElement();
                        ie.ID = id;
                        // Each id gets its own load: file 'btn_*.png' with value 'nrm' loads
                        // 'btn_nrm.png'; a name without '*' loads the same file for every id.
                        ie.Image = loadImage(resLoader, fname.Replace("*", pair.Value), images);
                        if (ie.Image != null)
                        {
                            // Rect covers the whole image; with the file 'null' the image is null
                            // and Rect keeps its default.
                            ie.Rect = new Rectangle(0, 0, ie.Image.Width, ie.Image.Height);
                        }
                        if (images.HasAttribute("margin"))
                        {
                            ie.Margin = XmlLib.ParseMargin(images, images.Attributes["margin"].Value);
                        }
                    }
                    // Dictionary.Add throws on a repeated id rather than replacing the earlier
                    // entry.
                    dic.Add(id, ie);
                }
            }
            else
            {
                // One bitmap is loaded and shared by reference among the element children.
                Bitmap img = loadImage(resLoader, images.Attributes["file"].Value, images);
                foreach (XmlNode imageNode in images.SelectNodes("./element"))
                {
                    XmlLib.CheckAttr(imageNode, imgElementAttrs);
                    string rect = imageNode.Attributes["rect"].Value;
                    ImageElement ie = new ImageElement();
                    ie.ID = imageNode.Attributes["id"].Value;
                    ie.Image = img;
                    if (rect == "*")
                    {
                        // With the file "null" there is no image, and Rect is left unset.
                        if (img != null)
                            ie.Rect = new Rectangle(0, 0, img.Width, img.Height);
                    }
                    else
                    {
                        ie.Rect = XmlLib.ParseRect(imageNode, imageNode.Attributes["rect"].Value);
                    }
                    if (imageNode.HasAttribute("margin"))
                    {
                        ie.Margin = XmlLib.ParseMargin(imageNode, imageNode.Attributes["margin"].Value);
                    }

                    dic.Add(ie.ID, ie);
                }
            }
            return dic;
        }


        /// <summary>
        /// 画像ファイル読み込み
        /// </summary>
        /// <param name="resLoader"></param>
        /// <param name="fn">画像名</param>
        /// <param name="imageNode">エラー時に表示する行情報用</param>
        /// <returns></returns>
        static Bitmap loadImage(IResourceLoader resLoader, string fn, XmlNode imageNode)
        {
            try
            {
                // The literal name 'null' means no image, and the loader is not called.
                if (fn == "null") return null;
                return resLoader.LoadImage(fn);
            }
            catch (System.IO.FileNotFoundException)
            {
                // Not-found gets its own message; any other failure from the loader falls to the
                // general catch. Both carry the node for the error's line information.
                throw new ResourceParseException(imageNode, "image file not founded {0} ", fn);
            }
            catch (Exception)
            {
                throw new ResourceParseException(imageNode, "load image failed {0} ", fn);
            }
        }



    }
}
