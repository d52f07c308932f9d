/*
 * Holds the loaded UI resources in one process-wide instance: named images, named control
 * definitions and global properties. Initialize builds a fresh instance through
 * PSResourceXmlLoader and publishes it only after loading succeeds, and Instance then serves it.
 * The nested PSResourceEditor is the write path the loader uses to fill the private dictionaries.
 * Other members draw a cropped wallpaper, and copy control data into caller objects by matching
 * public field names to control, image and property names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using daldenia.PSResourceLib.Drawing;
using daldenia.PSResourceLib.Loader;

namespace daldenia.PSResourceLib
{
    public sealed class PSResource
    {
        #region インスタンス
        Dictionary<string, ImageElement> images_ = new Dictionary<string, ImageElement>();
        Dictionary<string, ResControl> ctrls_ = new Dictionary<string, ResControl>();

        GlobalProperty globalProp_ = new GlobalProperty();
        /// <summary>
        /// Filled from the "Wallpaper" control's "wallpaper" image on the first wallpaper request
        /// made without an image, then reused.
        /// </summary>
        Bitmap backgndImage_;

        /// <summary>
        /// Null until Initialize completes.
        /// </summary>
        static PSResource instance_;

        private PSResource()
        {
        }

        /// <summary>
        /// Gives the loader write access to an instance that is not yet published; reads are
        /// forwarded to the target's own methods.
        /// </summary>
        public sealed class PSResourceEditor {
            PSResource target_;
            internal PSResourceEditor(PSResource target)
            {
                this.target_ = target;
            }

            public PSResource Target
            {
                get { return target_; }
            }

            public void AddImage(string id, ImageElement ie)
            {
                if (target_.images_ == null)
                    target_.images_ = new Dictionary<string, ImageElement>();
                // Throws ArgumentException if the id is already registered, for example when an
                // included file and its includer both define it.
                target_.images_.Add(id, ie);
            }

            public bool HasImage(string id)
            {
                return target_.HasImage(id);
            }

            public ImageElement GetImage(string id)
            {
                return target_.GetImage(id);
            }

            public ImageElement TryGetImage(string id)
            {
                return target_.TryGetImage(id);
            }

            public void AddResControl(string id, ResControl ctrl)
            {
                if (target_.ctrls_ == null)
                    target_.ctrls_ = new Dictionary<string, ResControl>();
                target_.ctrls_.Add(id, ctrl);
            }

            public ResControl[] GetControls()
            {
                return target_.GetControls();
            }

            public ResControl GetControl(string id)
            {
                return target_.GetControl(id);
            }

            public GlobalProperty GlobalProp
            {
                get{ return target_.GlobalProp; }
            }
            public void SetGlobalProp(string name, object value)
            {
                // GetProperty returns null for a name GlobalProperty does not declare, and
                // SetValue then throws NullReferenceException. The value must also be assignable
                // to the property's type.
                PropertyInfo pi = GlobalProp.GetType().GetProperty(name);
                pi.SetValue(target_.globalProp_, value, null);
            }
        };

        /// <summary>
        /// Runs the normal XML load with a ResourceBallWriter as the loader, then has the writer
        /// write the package to outPath. The PSResource filled along the way is discarded.
        /// </summary>
        public static void MakeResourcePackage(string outPath, string resDir, string resName)
        {
            var target = new PSResource();
            ResourceBallWriter writer = new ResourceBallWriter(resDir);
            PSResourceXmlLoader loader = new PSResourceXmlLoader();
            loader.Load(writer, new PSResourceEditor(target), resName);
            writer.WriteResource(outPath);
        }

        #endregion
        
        #region インスタンス初期化/静的リファレンス
        public static void Initialize(string resName)
        {
            PSResource target = new PSResource();

            IResourceLoader loader;

            string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
            // A packed "<resName>.psxres" next to the executable is used before loose files. With
            // an empty resName the path is ".psxres", while the document loaded is still
            // "Control".
            string packPath = Path.Combine(exeDir, resName + ".psxres");

            if (File.Exists(packPath))
                loader = new PackedResourceLoader(packPath);
            else
                loader = new DiskResourceLoader();

            var xml = new PSResourceXmlLoader();
            try
            {
                xml.Load(loader, new PSResourceEditor(target), resName);
            }
            finally
            {
                loader.Dispose();
            }

            // Assigned last, so a failed load leaves the previous instance, or none, in place.
            instance_ = target;
        }

        public static bool Initialized
        {
            get
            {
                return instance_ != null;
            }
        }

        public static PSResource Instance
        {
            get
            {
                // Throws InvalidOperationException until Initialize has succeeded; Initialized
                // lets callers check first.
                if (instance_ == null)
                    throw new InvalidOperationException();
                return instance_;
            }
        }
        #endregion
        #region 壁紙
        public void PaintWallpaper(Graphics g, Image bkgndImg, Size sz)
        {
            // 壁紙は絵柄の中心にフォーカスして、スクリーン全体にフルコピーする
            if (bkgndImg == null)
            {
                // Used only when no image is passed. The cached wallpaper is loaded once from the
                // resource, and without one the area is painted black.
                if (backgndImage_ == null && ctrls_.ContainsKey("Wallpaper"))
                {
                    ResControl wall = ctrls_["Wallpaper"];
                    backgndImage_ = wall.GetImage("wallpaper").Image;
                }

                bkgndImg = backgndImage_;
            }

            if (bkgndImg == null)
            {
                g.FillRectangle(Brushes.Black, new Rectangle(0, 0, sz.Width, sz.Height));
                return;
            }

            // 壁紙の位置を調節する
            Rectangle srec = new Rectangle();
            Rectangle drec = new Rectangle(0, 0, sz.Width, sz.Height);
            float wx = (float)sz.Width / bkgndImg.Width;
            float wy = (float)sz.Height / bkgndImg.Height;
            // Crops the source to the destination's aspect ratio, centred, so the image fills the
            // area without distortion. For a 1000x1000 image on 1920x1080, wx = 1.92 > wy = 1.08,
            // so srec keeps width 1000. Its height becomes 1000 * 1.08 / 1.92 = 562 and Y = (1000
            // - 562) / 2 = 219, trimming the top and bottom.
            if (wx > wy)
            {
                srec.Width = bkgndImg.Width;
                srec.Height = (int)(bkgndImg.Height * wy / wx);
                srec.X = 0;
                srec.Y = (bkgndImg.Height - srec.Height) / 2;

            }
            else
            {
                srec.Width = (int)(bkgndImg.Width * wx / wy);
                srec.Height = bkgndImg.Height;
                srec.X = (bkgndImg.Width - srec.Width) / 2;
                srec.Y = 0;
            }

            g.DrawImage(bkgndImg, drec, srec, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Same image choice and crop as PaintWallpaper, but renders into a new 24-bit bitmap; the
        /// caller owns the returned Bitmap and must dispose it.
        /// </summary>
        public Bitmap CreateWallpaper(Image bkgndImg, Size sz)
        {
            if (bkgndImg == null)
            {
                if (backgndImage_ == null && ctrls_.ContainsKey("Wallpaper"))
                {
                    ResControl wall = ctrls_["Wallpaper"];
                    backgndImage_ = wall.GetImage("wallpaper").Image;
                }

                bkgndImg = backgndImage_;
            }

            if (bkgndImg == null)
            {
                Bitmap bitmap1 = new Bitmap(sz.Width, sz.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(bitmap1))
                {
                    g.FillRectangle(Brushes.Black, new Rectangle(0, 0, sz.Width, sz.Height));
                }
                return bitmap1;
            }
            else
            {
                // 壁紙の位置を調節する
                Rectangle srec = new Rectangle();
                Rectangle drec = new Rectangle(0, 0, sz.Width, sz.Height);
                float wx = (float)sz.Width / bkgndImg.Width;
                float wy = (float)sz.Height / bkgndImg.Height;
                if (wx > wy)
                {
                    srec.Width = bkgndImg.Width;
                    srec.Height = (int)(bkgndImg.Height * wy / wx);
                    srec.X = 0;
                    srec.Y = (bkgndImg.Height - srec.Height) / 2;

                }
                else
                {
                    srec.Width = (int)(bkgndImg.Width * wx / wy);
                    srec.Height = bkgndImg.Height;
                    srec.X = (bkgndImg.Width - srec.Width) / 2;
                    srec.Y = 0;
                }

                Bitmap bitmap1 = new Bitmap(drec.Width, drec.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(bitmap1))
                {
                    g.DrawImage(bkgndImg, drec, srec, GraphicsUnit.Pixel);
                }
                return bitmap1;
            }
        }
        #endregion
        #region プロパティ
        public bool HasImage(string id)
        {
            return images_.ContainsKey(id);
        }
        public ImageElement GetImage(string id)
        {
            // Throws KeyNotFoundException for an unknown id; TryGetImage returns null instead.
            return images_[id];
        }

        public ImageElement TryGetImage(string id)
        {
            if (!images_.ContainsKey(id))
                return null;
            return images_[id];
        }

        public ResControl[] GetControls()
        {
            var list = new List<ResControl>();
            foreach(ResControl ctrl in ctrls_.Values){
                list.Add(ctrl);
            }
            return list.ToArray();
        }

        public ResControl GetControl(string id)
        {
            try
            {
                // A plain id is looked up only at top level and throws KeyNotFoundException if
                // absent.
                if (!id.Contains("/"))
                    return ctrls_[id];

                // Empty segments are dropped, so "A//B" and "/A/B" resolve like "A/B". Each later
                // segment goes through GetSubControl, and a null there ends the walk and returns
                // null. An id made only of slashes also returns null.
                string[] levels = id.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                ResControl rc = null;

                if (levels.Length > 0)
                {
                    rc = ctrls_[levels[0]];
                    for (var i = 1; rc != null && i < levels.Length; i++)
                    {
                        rc = rc.GetSubControl(levels[i]);
                    }
                }

                return rc;

            }
            catch (Exception e)
            {
                PSDebug.Log("PSResources.GetControl failed '{0}'", id);
                PSDebug.LogException(e);
                // Any failure, including a null id, is logged with the id and then rethrown
                // unchanged.
                throw;
            }
        }

        public GlobalProperty GlobalProp
        {
            get { return globalProp_; }
        }
        #endregion
        #region インスタンスへの各要素の流し込み1
        // 全てのパブリックオブジェクトをチェックし、
        // 型情報と名前情報から自動的にプロパティを流し込む
        public void AttachObjects(object target)
        {
            Type t = target.GetType();
            // Only public fields are inspected. The test uses the runtime type of each field's
            // value, so null fields are skipped.
            foreach (var it in t.GetFields())
            {
                object obj = it.GetValue(target);
                if (obj == null) continue;
                Type ot = obj.GetType();

                // ResControl
                if (ot.IsNestedPublic && ot.Name.EndsWith("Control"))
                {
                    // Field names cannot contain '/', so only top-level controls are found here,
                    // and a missing one surfaces as KeyNotFoundException from GetControl.
                    ResControl rc = GetControl(it.Name);
                    if (rc == null)
                        throw new ResourceException("reflection control not founded  type='{0}' name='{1}'",ot.Name,it.Name);
                    attachControlObject(obj, rc);
                }
            }
        }

        private void attachControlObject(object target, ResControl rc)
        {
            Type t = target.GetType();
            foreach (var it in t.GetFields())
            {
                // Checks run in order. A ResControl field named "ResControl" gets the control
                // itself, a public nested "...Control" type recurses into the sub-control of that
                // name, and a Rectangle named "Bounds" gets the control's bounds. An ImageElement
                // field gets the image of the same name, and other fields fall through to the
                // property list below.
                if (it.FieldType == typeof(ResControl) && it.Name == typeof(ResControl).Name)
                {
                    it.SetValue(target, rc);
                }
                else if (it.FieldType.IsNestedPublic && it.FieldType.Name.EndsWith("Control"))
                {
                    ResControl nrc = rc.GetSubControl(it.Name);
                    if (nrc == null){
                        throw new ResourceException("reflection control not founded  type='{0}' name='{1}' ", it.FieldType.Name, it.Name);
                    }

                    // Recursion works on the object already stored in the field, so that field
                    // must be set before AttachObjects runs.
                    attachControlObject(it.GetValue(target), nrc);
                }
                else if (it.FieldType == typeof(Rectangle) && it.Name == "Bounds")
                {
                    it.SetValue(target, rc.Bounds);
                }
                else if (it.FieldType == typeof(ImageElement))
                {
                    ImageElement ie = rc.GetImage(it.Name);
                    if (ie == null)
                    {
                        throw new ResourceException("reflection image not founded  ctrl='{0}' name='{1}'",rc.ID, it.Name);
                    }
                    it.SetValue(target, ie);
                }
                else
                {
                    // A field's type must equal a listed type exactly; a field of a derived type
                    // such as SolidBrush, or of any other type, is left unchanged.
                    foreach (var type in propertyTypes)
                    {
                        if (it.FieldType == type)
                        {
                            it.SetValue(target, rc.Props.GetProperty(it.Name));
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Types whose fields are filled from the control's Props by field name; Rectangle fields
        /// other than Bounds also come from here.
        /// </summary>
        static readonly Type[] propertyTypes = new Type[]{
            typeof(int),
            typeof(string),
            typeof(Point),
            typeof(Size),
            typeof(Padding),
            typeof(Rectangle),
            typeof(Color),
            typeof(Brush),
            typeof(PSFont),
            typeof(Pen),
        };
        #endregion
    }
}
