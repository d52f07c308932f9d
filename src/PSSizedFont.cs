/*
 * Keeps a font scaled to a control's SizeRatio, rebuilding it from a prototype only when the ratio
 * differs from the one last applied. Callers must call Update before drawing to pick up a new
 * ratio, because Font and the implicit conversion return whatever font was built last.
 */
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;
using PSFont = daldenia.PSResourceLib.Drawing.PSFont;

namespace daldenia.PSResourceLib
{
    /// <summary>
    /// Controlのサイズリサイズの管理を行ったフォントクラス
    /// Controlのサイズの変更に伴い、フォントを新たに作り直す
    /// PSControlのSizeRatio変更時にサイズチェックされないので
    /// 描画時に使うべきフォント。 on 2009/2/28
    /// </summary>
    public class PSSizedFont
    {
        PSControl ctrl_;
        PSFont prototype_;
        PSFont curFont_;
        float curRatio_;

        public PSSizedFont(PSControl ctrl, PSFont prototype)
        {
            ctrl_ = ctrl;
            curFont_ = prototype_ = prototype;
            // Starting at ratio 1 with the prototype in use, Update builds a scaled font only if
            // the control's ratio differs.
            curRatio_ = 1;
            Update();
        }

        /// <summary>
        /// Controlのサイズの変更に伴ってFontを再作成する。
        /// </summary>
        public void Update()
        {
            // サイズの更新
            if (ctrl_.SizeRatio != curRatio_)
            {
                if (ctrl_.SizeRatio == 1)
                {
                    if (curFont_ != prototype_)
                    {
                        // Only fonts this class built are disposed; the prototype is never
                        // disposed here.
                        curFont_.Dispose();
                    }
                    curFont_ = prototype_;
                }
                else
                {
                    // 元サイズのフォントと使用中フォントが異なる場合
                    // 古いほうは上書きに注意
                    if (curFont_ != prototype_)
                    {
                        curFont_.Dispose();
                    }
                    // Example: prototype size 9 and ratio 1.5 give size 13.5.
                    curFont_ = new PSFont(prototype_, prototype_.Size * ctrl_.SizeRatio);
                }
                curRatio_ = ctrl_.SizeRatio;
            }
        }

        public PSFont OriginalFont
        {
            get { return prototype_; }
        }

        public PSFont Font { get { return curFont_; } }

        public static implicit operator PSFont(PSSizedFont sf)
        {
            return sf.curFont_;
        }
    }
}
