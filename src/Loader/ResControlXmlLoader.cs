/*
 * Builds one ResControl through its editor from an XML control element. Load creates a loader that
 * holds the resource, the editor and the resource loader, then parseControl runs in a fixed order:
 * attribute check and id, inheritance, images, bounds, then the remaining child elements as
 * sub-controls and typed properties. Inheritance comes first so that the inherited bounds and
 * properties are in place before this element's own values are applied. Images are loaded before
 * bounds because a size attribute may name an image instead of giving numbers. Nested ctrl
 * elements recurse through Load with a fresh editor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Xml;
using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Loader
{
    /// <summary>
    /// Each instance serves one Load call, and parseControl works through its three fields rather
    /// than its own parameters.
    /// </summary>
    internal class ResControlXmlLoader
    {
        /// <summary>
        /// Set once by Load; images on direct image children are read through this.
        /// </summary>
        IResourceLoader resLoader_;
        PSResource res_;
        /// <summary>
        /// Editor of the control being filled; every add and bounds change goes through it.
        /// </summary>
        ResControl.ResControlEditor target_;

        /// <summary>
        /// Attribute tables that XmlLib.CheckAttr checks each element kind against; the attributes
        /// the code then reads directly through Attributes[...].Value, such as id, are the ones
        /// flagged true.
        /// </summary>
        static readonly AttrData[] ctrlAttrs = {
            new AttrData("id", true),
            new AttrData("name", false),
            new AttrData("inherit", false),
            new AttrData("rect", false),
            new AttrData("pos", false),
            new AttrData("size", false),
            new AttrData("noResParse", false),
        };
        static readonly AttrData[] ctrlImgAttr = {
            new AttrData("id", true),
            new AttrData("value", false),
        };
        static readonly AttrData[] ctrlPropAttr = {
            new AttrData("id", true),
            new AttrData("value", true),
        };
        static readonly AttrData[] ctrlFontPropAttr = {
            new AttrData("id", true),
            new AttrData("height", true),
            new AttrData("face", false),
            new AttrData("bold", false),
            new AttrData("italic", false),
            new AttrData("pixel", false),
        };
        static readonly AttrData[] ctrlPenPropAttr = {
            new AttrData("id", true),
            new AttrData("weight", false),
            new AttrData("color", true),
        };
        static readonly AttrData[] ctrlSubCtrlAttr = {
            new AttrData("id", true),
        };
        static readonly AttrData[] ctrlFontAttr = {
            new AttrData("height", true),
            new AttrData("face", false),
            new AttrData("bold", false),
            new AttrData("italic", false),
            new AttrData("color", false),
        };

        /// <summary>
        /// Private so that instances are only made by Load, which sets the fields parseControl
        /// depends on.
        /// </summary>
        private ResControlXmlLoader()
        {
        }

        /// <summary>
        /// Entry point, also used recursively for nested ctrl elements, each with its own loader
        /// and editor.
        /// </summary>
        internal static void Load(PSResource res, ResControl.ResControlEditor target, IResourceLoader resLoader, XmlNode n)
        {
            ResControlXmlLoader loader = new ResControlXmlLoader();
            loader.resLoader_ = resLoader;
            loader.res_ = res;
            loader.target_ = target;
            loader.parseControl(res, resLoader, n);
        }

        private void parseControl(PSResource res, IResourceLoader resLoader, XmlNode n)
        {
            XmlLib.CheckAttr(n, ctrlAttrs);
            target_.ID = n.Attributes["id"].Value;

            if (n.HasAttribute("inherit"))
            {
                string inhCtrlID = n.Attributes["inherit"].Value;
                bool found = false;
                // Walks the parent chain nearest first, so a sub-control of the closest ancestor
                // wins over a top-level resource control with the same id.
                for (ResControl p = target_.Parent; p != null; p = p.Parent)
                {
                    ResControl chctrl = p.GetSubControl(inhCtrlID);
                    if (chctrl != null)
                    {
                        inheritFrom(chctrl);
                        found = true;
                        break;
                    }
                }
                // Falls back to the resource's top-level controls and throws only when neither
                // search finds the id.
                if (!found)
                {
                    ResControl inhCtrl = res_.GetControl(inhCtrlID);
                    if (inhCtrl == null)
                        throw new ResourceParseException(n, "inherit control not found {0}", inhCtrlID);
                    inheritFrom(inhCtrl);
                }
            }

            // Direct image children are loaded whole and each returned id is added to this
            // control.
            foreach (XmlNode nn in n.SelectNodes("./image"))
            {
                Dictionary<string, ImageElement> imgs =
                    ImageElementXmlLoader.LoadImages(resLoader, nn);
                foreach (KeyValuePair<string, ImageElement> kv in imgs)
                    addImage(kv.Key, kv.Value);
            }

            foreach(XmlNode nns in n.SelectNodes("./images"))
            {
                foreach (XmlNode nn in nns.SelectNodes("./image"))
	            {
                    XmlLib.CheckAttr(nn, ctrlImgAttr);
                    string ids = nn.Attributes["id"].Value;
                    // The id list expands a value pattern, e.g. id "a, b" with value "btn_*" gives
                    // ids "a" and "b" and looks up images "btn_a" and "btn_b". With an empty or
                    // missing value, null is added under each id.
                    string[] idss = ids.Split(
                        new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
                    string val = XmlLib.GetAttrVal(nn, "value");
                    foreach (string id in idss)
                    {
                        ImageElement img = null;
                        if (!string.IsNullOrEmpty(val))
                        {
                            string imgID = val.Replace("*", id.Trim());
                            // The control's own images are tried first, so an image added earlier
                            // in this element or inherited shadows a resource image of the same
                            // id.
                            if ((img = target_.TryGetImage(imgID)) == null)
                                img = res_.GetImage(imgID);
                        }
                        addImage(id.Trim(), img);
                    }
	            }
            }

            // Starts from the current bounds, which may already be inherited. A rect attribute
            // replaces them whole and takes precedence over pos and size. pos and size each
            // replace only their own half, so pos alone keeps the inherited size.
            Rectangle rect = target_.Bounds;
            bool modified = false;
            if (n.HasAttribute("rect"))
            {
                rect = XmlLib.ParseRect(n, n.Attributes["rect"].Value);
                modified = true;
            }
            else
            {
                if (n.HasAttribute("pos"))
                {
                    rect.Location = XmlLib.ParsePoint(n, n.Attributes["pos"].Value);
                    modified = true;
                }
                if (n.HasAttribute("size"))
                {
                    // getSizeOrImage may read an image of this control, which is why the image
                    // sections above run first.
                    rect.Size = getSizeOrImage(n, n.Attributes["size"].Value);
                    modified = true;
                }
            }
            // Bounds are written back only when an attribute changed them, leaving inherited or
            // existing bounds untouched otherwise.
            if (modified)
                target_.Bounds = rect;

            // Child elements are handled in document order, so properties and sub-controls are
            // added in the order they appear.
            foreach (XmlNode nn in n.SelectNodes("./*"))
            {
                switch (nn.Name)
                {
                    case "ctrl":
                        {
                            // The child shares this control's resource and Target and is fully
                            // loaded before it is added as a sub-control.
                            ResControl child = new ResControl(res_, target_.Target);
                            ResControl.ResControlEditor ch = new ResControl.ResControlEditor(child);
                            Load(res_, ch, resLoader, nn);
                            addSubCtrl(child);
                        }
                        break;
                    case "linkctrl":
                        {
                            // linkctrl adds sub-controls by id only; ids are comma separated and
                            // trimmed, with empty entries dropped.
                            XmlLib.CheckAttr(nn, ctrlSubCtrlAttr);
                            string ids = nn.Attributes["id"].Value;
                            string[] idss = ids.Split(
                                new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            for (int i = 0; i < idss.Length; i++)
			                {
                                string id = idss[i];
                                addSubCtrl(id.Trim());
			                }
                        }
                        break;
                    case "font":
                        {
                            XmlLib.CheckAttr(nn, ctrlFontPropAttr);
                            string id = nn.Attributes["id"].Value;
                            addProperties(id, PropertyType.Font, parseFont(nn));
                        }
                        break;
                    case "pen":
                        {
                            XmlLib.CheckAttr(nn, ctrlPenPropAttr);
                            string id = nn.Attributes["id"].Value;
                            string weight = XmlLib.GetAttrVal(nn, "weight");
                            string color = XmlLib.GetAttrVal(nn, "color");

                            // A pen without a weight gets width 1.
                            if (string.IsNullOrEmpty(weight))
                                weight = "1";
                            Pen pen = new Pen(
                                XmlLib.ParseColor(nn, color),
                                XmlLib.ParseInt(nn, weight));
                            addProperties(id, PropertyType.Pen, pen);
                        }
                        break;
                    // Already consumed by the image passes above; listed here so they don't reach
                    // the property default.
                    case "image":
                    case "images":
                        break;
                    default:
                        {
                            // Every other element must carry both id and value, and its name
                            // selects how value is parsed.
                            XmlLib.CheckAttr(nn, ctrlPropAttr);
                            string id = nn.Attributes["id"].Value;
                            string val = nn.Attributes["value"].Value;
                            switch (nn.Name)
                            {
                                case "bool":
                                    // Booleans are kept as Int properties with 1 for true and 0
                                    // for false.
                                    addProperties(id, PropertyType.Int, XmlLib.ParseBool(nn, val) ? 1 : 0);
                                    break;
                                case "int":
                                    addProperties(id, PropertyType.Int, XmlLib.ParseInt(nn, val));
                                    break;
                                case "string":
                                    addProperties(id, PropertyType.String, val);
                                    break;
                                case "point":
                                    addProperties(id, PropertyType.Point, XmlLib.ParsePoint(nn, val));
                                    break;
                                case "size":
                                    addProperties(id, PropertyType.Size, XmlLib.ParseSize(nn, val));
                                    break;
                                case "padding":
                                case "margin":
                                    addProperties(id, PropertyType.Margin, XmlLib.ParseMargin(nn, val));
                                    break;
                                case "rect":
                                    addProperties(id, PropertyType.Rect, XmlLib.ParseRect(nn, val));
                                    break;
                                case "color":
                                    // The integer is packed ARGB for Color.FromArgb with alpha in
                                    // the top byte, so a value of 255 gives a fully transparent
                                    // blue. pen and brush parse the same attribute through
                                    // ParseColor instead.
                                    addProperties(id, PropertyType.Color, Color.FromArgb(XmlLib.ParseInt(nn, val)));
                                    break;
                                case "brush":
                                    addProperties(id, PropertyType.Brush, new SolidBrush(XmlLib.ParseColor(nn, val)));
                                    break;
                                default:
                                    // Unknown element names abort parsing of the whole control.
                                    throw new ResourceParseException(nn, "invalid property type specified {0}", nn.Name);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The id is split by ResourceLoaderLib.SplitIDToArray, and the same object is added under
        /// each resulting id, so one Pen or brush instance can back several properties.
        /// </summary>
        private void addProperties(string name, PropertyType type, object obj)
        {
            string[] ids = ResourceLoaderLib.SplitIDToArray(name);
            foreach (string id in ids)
                target_.AddProperty(id, type, obj);
        }

        /// <summary>
        /// Builds a PSFont from a font element. The height must lie between 8 and 500 inclusive, so
        /// 7.5 throws. bold and italic add style flags only when present and true. pixel switches
        /// the unit from points to pixels.
        /// </summary>
        private PSFont parseFont(XmlNode n)
        {
            float fontHeight = XmlLib.ParseFloat(n, n.Attributes["height"].Value);
            string fontFace = XmlLib.GetAttrVal(n, "face");
            string fontItalic = XmlLib.GetAttrVal(n, "italic");
            string fontBold = XmlLib.GetAttrVal(n, "bold");
            string fontPixel = XmlLib.GetAttrVal(n, "pixel");

            if (fontHeight < 8 || 500 < fontHeight)
                throw new ResourceParseException(n, "invalid font height {0}", fontHeight);

            FontStyle style = FontStyle.Regular;
            if (fontBold != null && XmlLib.ParseBool(n, fontBold))
                style |= FontStyle.Bold;
            if (fontItalic != null && XmlLib.ParseBool(n, fontItalic))
                style |= FontStyle.Italic;

            GraphicsUnit unit = GraphicsUnit.Point;
            if (fontPixel != null && XmlLib.ParseBool(n, fontPixel))
                unit = GraphicsUnit.Pixel;

            // Without a face attribute the font uses SpecialFontType.ResourceDefault.
            if (fontFace == null)
                return new daldenia.PSResourceLib.Drawing.PSFont(SpecialFontType.ResourceDefault, fontHeight, style, unit);
            else
                return new daldenia.PSResourceLib.Drawing.PSFont(fontFace, fontHeight, style, unit);
        }

        /// <summary>
        /// Takes over the source's bounds and records it as InheritControl. Props is replaced by a
        /// new ResProperty built from the source's properties, so the element's own properties are
        /// added to that new object afterwards.
        /// </summary>
        private void inheritFrom(ResControl org)
        {
            target_.Bounds = org.Bounds;
            target_.InheritControl = org;
            target_.Props = new ResProperty(org.Props);
        }

        private void addSubCtrl(string resId)
        {
            target_.AddSubControl(resId);
        }

        private void addSubCtrl(ResControl chCtrl)
        {
            target_.AddSubControl(chCtrl);
        }

        private void addImage(string id, ImageElement ie)
        {
            target_.AddImage(id, ie);
        }

        /// <summary>
        /// A value such as "100,200" is parsed as a size. Anything else is taken as an image id of
        /// this control, e.g. "bg" yields the size of the rectangle of image bg. A missing image
        /// throws.
        /// </summary>
        private Size getSizeOrImage(XmlNode n, string sz)
        {
            Regex rx = new Regex(@"\s*\d+\s*,\s*\d+\s*", RegexOptions.IgnorePatternWhitespace);
            if (rx.IsMatch(sz)) // sz like 100,200
                return XmlLib.ParseSize(n, sz);
            ImageElement img = target_.GetImage(sz);
            if (img == null)
                throw new ResourceParseException(n, "size base image not found {0}", sz);
            return img.Rect.Size;
        }
    }
}
