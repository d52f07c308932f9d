/*
 * Shows a skinned, borderless, top-most replacement for the standard message box. The
 * MessageBoxButtons overloads of Show chain down to one overload and the string[] overloads to
 * another, and each builds a dialog and runs it through showDialog. The private constructors call
 * initObjects, which reads fonts, brushes, margins and images from the "MsgBox" resource and
 * scales them by sizeRatio. It then measures the text, computes the dialog size and every drawing
 * rectangle, renders the background once into a bitmap, lays out the buttons and positions the
 * window. After that, painting only reuses those cached rectangles and the bitmap, while button
 * clicks, the Shown handler, WndProc and ProcessCmdKey handle the result, the initial focus,
 * window commands and arrow-key navigation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using daldenia.PSResourceLib.Drawing;
using daldenia.PSResourceLib.Controls;

namespace daldenia.PSResourceLib
{
    /// <summary>
    /// MessageBox代替実装
    /// </summary>
    public class MessageDialog : Form, IBackgroundPainter
    {
        private System.ComponentModel.IContainer components;
        private MessageBoxDefaultButton defButton_;
        /// <summary>
        /// Buttons in left-to-right display order; index 0, 1 and 2 are what
        /// MessageBoxDefaultButton Button1, Button2 and Button3 refer to in the Shown handler.
        /// </summary>
        private PSButton[] buttons_;
        /// <summary>
        /// Resource source for every size, font, brush and image; it stays null in design mode, and
        /// initObjects and createButton both read from it.
        /// </summary>
        private ResControl res_;
        /// <summary>
        /// Set only when a non-null title was passed; OnPaint skips drawing while it is null or
        /// empty.
        /// </summary>
        private string title_;
        /// <summary>
        /// Set only when a non-null message was passed; like the title, it is drawn only when
        /// non-empty.
        /// </summary>
        private string msg_;
        /// <summary>
        /// Shared by every button; the height is the bottom base margin minus the button margins,
        /// so buttons fill the bottom band of the dialog.
        /// </summary>
        private Size buttonSize_;
        private PSFont buttonFont_;
        private ImageElement icon_;
        private PSFont titleFont_;
        private PSFont msgFont_;
        private Brush titleBrush_;
        private Brush msgBrush_;
        /// <summary>
        /// Drawing rectangles in client coordinates, computed once in initObjects from the final
        /// dialog size and reused on every paint.
        /// </summary>
        private Rectangle titleRec_;
        private Rectangle iconRec_;
        private Rectangle msgRec_;
        private StringFormat titleStrFmt_;
        private StringFormat msgStrFmt_;
        /// <summary>
        /// Background pre-rendered at the exact dialog size; owned by this form and released in
        /// Dispose.
        /// </summary>
        private Bitmap bkgndImg_;

        /// <summary>
        /// Sets up a borderless, top-most window with no control box and a manual start position,
        /// so the Bounds computed in initObjects are used as given; automatic scaling is off
        /// because sizes are scaled by sizeRatio instead.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(304, 146);
            this.ControlBox = false;
            this.Font = new Font("MS UI Gothic", 26.25f, FontStyle.Regular, GraphicsUnit.Point, (byte)128);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Margin = new Padding(10, 9, 10, 9);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "MessageDialog";
            this.TopMost = true;
            this.Load += new EventHandler(this.MessageDialog_Load);
            this.Shown += new EventHandler(this.MessageDialog_Shown);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(string msg)
        {
            // A null title leaves title_ unset, so no title text is drawn and the title adds only
            // its margins to the width.
            return Show(msg, null, MessageBoxButtons.OK);
        }

        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(string msg, string title)
        {
            return Show(msg, title, MessageBoxButtons.OK);
        }

        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="buttons">ボタン</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(string msg, string title, MessageBoxButtons buttons)
        {
            // Defaults to no icon and the first button as the focused default.
            return Show(msg, title, buttons, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="icon">表示するアイコン</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(string msg, string title, MessageBoxIcon icon)
        {
            // Icon-only variant; it always shows a single OK button.
            return Show(msg, title, MessageBoxButtons.OK, icon, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="buttons">ボタン</param>
        /// <param name="icon">表示するアイコン</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(string msg, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Uses whichever form is active as parent; that can be null, which initObjects and
            // showDialog treat as centring on the primary screen and passing no owner.
            return Show(Form.ActiveForm, msg, title, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="buttons">ボタン</param>
        /// <param name="icon">表示するアイコン</param>
        /// <param name="defButton">デフォルトボタン</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(string msg, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
        {
            return Show(Form.ActiveForm, msg, title, buttons, icon, defButton);
        }

        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="buttons">ボタン</param>
        /// <param name="icon">表示するアイコン</param>
        /// <param name="defButton">デフォルトボタン</param>
        /// <param name="lockDialog">背面ウィンドウの操作ロック時にダイアログを表示</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(string msg, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton, bool lockDialog)
        {
            // Same as the overload above but lets the caller turn off the PSAppForm lock around
            // the dialog.
            return Show(Form.ActiveForm, msg, title, buttons, icon, defButton, lockDialog);
        }

        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="parent">親フォーム</param>
        /// <param name="msg">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="buttons">ボタン</param>
        /// <param name="icon">表示するアイコン</param>
        /// <param name="defButton">デフォルトボタン</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(Form parent, string msg, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
        {
            // Without an explicit flag the dialog always locks the windows behind it.
            return Show(parent, msg, title, buttons, icon, defButton, true);
        }
        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="parent">親フォーム</param>
        /// <param name="msg">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="buttons">ボタン</param>
        /// <param name="icon">表示するアイコン</param>
        /// <param name="defButton">デフォルトボタン</param>
        /// <param name="lockDialog">背面ウィンドウの操作ロック時にダイアログを表示</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(Form parent, string msg, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton, bool lockDialog)
        {
            // The using block disposes the dialog, and with it the cached background bitmap, after
            // the modal result has been read.
            using (MessageDialog dlg = new MessageDialog(parent, msg, title, buttons, icon, defButton))
            {
                // The modal result is what Show returns: one of the standard results for
                // MessageBoxButtons, or the position-based value for custom button texts.
                return showDialog(parent, dlg, lockDialog);
            }
        }
        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="buttons">ボタン</param>
        /// <param name="icon">表示するアイコン</param>
        /// <param name="defButton">デフォルトボタン</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(string msg, string title, string[] buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
        {
            // Custom-text variant with the active form as parent; the array must hold one to three
            // labels.
            return Show(Form.ActiveForm, msg, title, buttons, icon, defButton);
        }

        /// <summary>
        /// MessageBoxを模した表示を行います。
        /// </summary>
        /// <param name="parent">親フォーム</param>
        /// <param name="msg">メッセージ</param>
        /// <param name="title">タイトル</param>
        /// <param name="buttons">ボタン</param>
        /// <param name="icon">表示するアイコン</param>
        /// <param name="defButton">デフォルトボタン</param>
        /// <returns>ダイアログ結果</returns>
        public static DialogResult Show(Form parent, string msg, string title, string[] buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
        {
            // The custom-text path has no lockDialog parameter and always locks.
            using (MessageDialog dlg = new MessageDialog(parent, msg, title, buttons, icon, defButton))
            {
                return showDialog(parent, dlg, true);
            }
        }

        /// <summary>
        /// Wraps the modal loop so that PSAppForm.DialogShown and DialogClosed are paired for the
        /// same dialog instance.
        /// </summary>
        private static DialogResult showDialog(Form parent, MessageDialog dlg, bool lockDialog)
        {
            try
            {
                if (lockDialog) PSAppForm.DialogShown(dlg);

                //ShowDialogの引数に非表示・最小化のFormを渡すとメインフォームの上に表示されるので，
                //引数に渡す値の方を調整する必要あり
                return dlg.ShowDialog(parent != null && !parent.IsDisposed ? parent : null);
            }
            finally
            {
                // Runs in finally so DialogClosed is reached even when ShowDialog throws, keeping
                // the lock state balanced.
                if (lockDialog)
                {
                    PSAppForm.DialogClosed(dlg);
                }
            }
        }


        /// <summary>
        /// フォームが初めて表示されているかを表します．
        /// </summary>
        private bool isFirstShown_ = true;
        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        internal MessageDialog()
        {
            // Builds the window first, so the form exists before any resource-driven layout
            // touches it.
            InitializeComponent();

            // Skips the resource lookup under the designer, so the form can be created without the
            // resource system.
            if (!PSDebug.IsDesignMode)
            {
                res_ = PSResource.Instance.GetControl("MsgBox");
            }
        }

        /// <summary>
        /// Delegates to the parameterless constructor first; createButton reads res_, so the
        /// resource must already be loaded when the buttons are built.
        /// </summary>
        private MessageDialog(Form parent, string msg, string title, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
            : this()
        {
            initObjects(parent, msg, title, createButtons(buttons), icon, defButton);
        }

        private MessageDialog(Form parent, string msg, string title, string[] buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
            : this()
        {
            // The array is validated before any buttons are created or any layout is done.
            if (buttons == null) throw new ArgumentNullException("buttons is null");
            // Allows one to three labels only: for example, an array of four throws here before
            // any window layout happens.
            if (buttons.Length == 0 || buttons.Length > 3) throw new ArgumentException("invalid buttons length");

            initObjects(parent, msg, title, createButtons(buttons), icon, defButton);
        }

        /// <summary>
        /// The order of steps matters: sizes and rectangles must be known before the background
        /// bitmap is created, and the dialog size must be known before buttons are placed from the
        /// right edge and the window is positioned.
        /// </summary>
        private void initObjects(Form parent, string msg, string title, PSButton[] buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
        {
            // 親ウィンドウはロード済みの必要アリ
            if (parent != null && !parent.Created)
            {
                // Dropping an unloaded parent makes the positioning below fall back to centring on
                // the primary working area.
                parent = null;
            }

            // Every pixel value read from the resource is multiplied by this ratio, so the dialog
            // scales with the active form.
            sizeRatio = PSAppForm.ActiveFormRatio;

            ImageElement bkgnd = res_.GetImage("bkgnd");
            titleFont_ = createSizedRatioFont(res_.Props.GetFont("titleFont"), sizeRatio);
            titleBrush_ = res_.Props.GetBrush("titleBrush");
            msgFont_ = createSizedRatioFont(res_.Props.GetFont("titleFont"), sizeRatio);
            msgBrush_ = res_.Props.GetBrush("titleBrush");
            buttonFont_ = createSizedRatioFont(res_.Props.GetFont("buttonFont"), sizeRatio);

            // Only Question, Error and Warning get an image; because the enum aliases share
            // values, Hand and Stop also show the error icon and Exclamation shows the warning
            // icon, while every other value leaves icon_ null and the layout takes the no-icon
            // branch.
            switch (icon)
            {
                case MessageBoxIcon.Question:
                    icon_ = res_.GetImage("icon_quastion");
                    break;
                case MessageBoxIcon.Error:
                    icon_ = res_.GetImage("icon_error");
                    break;
                case MessageBoxIcon.Warning:
                    icon_ = res_.GetImage("icon_warning");
                    break;
                default:
                    // アイコンはサポートしない
                    break;
            }

            // サイズ計算
            // margin
            Padding baseMargin = res_.Props.GetMargin("baseMargin").Multiply(sizeRatio);
            Padding titleMargin = res_.Props.GetMargin("titleMargin").Multiply(sizeRatio);
            Padding msgMargin = res_.Props.GetMargin("msgMargin").Multiply(sizeRatio);
            Padding buttonMargin = res_.Props.GetMargin("buttonMargin").Multiply(sizeRatio);
            // The cast truncates after scaling: an interval of 10 at ratio 1.25 gives 12, not
            // 12.5.
            int msgButtonInterval = (int)(res_.Props.GetInt("msgButtonInterval") * sizeRatio);

            Size titleSize, msgSize;
            // This graphics object is used only to measure text, and the using block releases it
            // before the layout arithmetic.
            using (Graphics g = this.CreateGraphics())
            {
                // メッセージエリアの水平サイズ算出
                Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
                // Text is measured against the primary screen's working area minus the base and
                // message margins, so a long message wraps at that width instead of growing the
                // dialog past the screen.
                int msgAreaMaxWidth = workingArea.Width - baseMargin.Horizontal - msgMargin.Horizontal;
                // With an icon, its scaled width is also taken off the wrap width, so the text
                // plus the icon still fits across the screen.
                if (icon_ != null) msgAreaMaxWidth -= (int)(icon_.Width * sizeRatio);

                // タイトルエリアの水平サイズ算出
                if (title != null)
                {
                    title_ = title;
                    // The title is measured with the same maximum width, so a long title caps how
                    // much it can widen the dialog, even though it is later drawn without
                    // wrapping.
                    titleSize = GraphicsLib.CeilSize(g.MeasureString(title, titleFont_, msgAreaMaxWidth));
                }
                else
                {
                    // With no title the title height is zero; the title band height itself comes
                    // from the top base margin, not from this size.
                    titleSize = Size.Empty;
                }

                // メッセージエリアの垂直サイズ算出
                if (msg != null)
                {
                    msg_ = msg;
                    // The message wraps at msgAreaMaxWidth, so this height grows with the number
                    // of wrapped lines.
                    msgSize = GraphicsLib.CeilSize(g.MeasureString(msg, msgFont_, msgAreaMaxWidth));
                }
                else
                {
                    msgSize = Size.Empty;
                }
            }

            // ボタンエリアの垂直サイズ算出
            buttonSize_ = new Size()
            {
                Width = (int)(res_.Props.GetInt("buttonWidth") * sizeRatio),
                Height = baseMargin.Bottom - buttonMargin.Vertical
            };

            // ダイアログ全体のサイズ算出用
            Size dialogSize = new Size();
            
            // インスタンス初期化
            buttons_ = buttons;
            // Kept for the Shown handler, which applies it only once.
            defButton_ = defButton;
            // Adding the buttons to Controls makes the form the owner that disposes them.
            this.Controls.AddRange(buttons_);


            // ボタンエリアサイズ
            Size buttonAreaSize = new Size()
            {
                Width = buttons_.Length * buttonSize_.Width + (buttons_.Length - 1) * msgButtonInterval,
                Height = buttonSize_.Height,
            };

            // Example for the button area above: three buttons 100 wide with an interval of 10
            // give 3*100 + 2*10 = 320 pixels.
            if (icon_ != null)
            {
                // アイコン付きダイアログ

                // アイコンサイズ
                Size iconSize = new Size()
                {
                    Width = (int)(icon_.Width * sizeRatio),
                    Height = (int)(icon_.Height * sizeRatio)
                };



                // ダイアログ全体のサイズ算出（アイコン付きなので調整アリ）
                dialogSize.Width = MathEx.Max(
                    titleMargin.Horizontal + titleSize.Width,       //title
                    baseMargin.Horizontal + msgMargin.Horizontal + iconSize.Width + msgSize.Width,  //body
                    buttonMargin.Horizontal + buttonAreaSize.Width//button
                    );
                // The title band (top base margin) and button band (bottom base margin) sit inside
                // baseMargin.Vertical, so only the body height is added here: the taller of the
                // icon and the message.
                dialogSize.Height = baseMargin.Vertical + msgMargin.Vertical + MathEx.Max(
                    iconSize.Height,    //icon
                    msgSize.Height      //body
                    );


                // ダイアログサイズが決定したのでアイコン部，メッセージ部の描画位置を算出
                titleRec_ = new Rectangle()
                {
                    X = titleMargin.Left,
                    Y = titleMargin.Top,
                    Width = dialogSize.Width - titleMargin.Horizontal,
                    Height = baseMargin.Top - titleMargin.Vertical,
                };
                
                // The icon sits at the body's top-left, inside both the base and message margins.
                iconRec_ = new Rectangle()
                {
                    X = baseMargin.Left + msgMargin.Left,
                    Y = baseMargin.Top + msgMargin.Top,
                    Width = iconSize.Width,
                    Height = iconSize.Height,
                };
                // The message starts right after the icon's scaled width, with no extra gap beyond
                // the margins.
                msgRec_ = new Rectangle()
                {
                    X = baseMargin.Left + msgMargin.Left + iconSize.Width,
                    Y = baseMargin.Top + msgMargin.Top,
                    Width = msgSize.Width,
                    Height = msgSize.Height,
                };
                // For example, a 48-pixel icon and a 20-pixel message move the text down by (48 -
                // 20) / 2 = 14; when the message is taller it stays top-aligned.
                if (msgSize.Height < iconRec_.Height)
                {
                    //アイコンの縦中央にメッセージ文を配置
                    msgRec_.Y += (iconRec_.Height - msgSize.Height) / 2;
                }
            }
            else
            {
                // ダイアログ全体のサイズ算出（アイコン付きではないので簡単）
                dialogSize.Width = MathEx.Max(
                    titleMargin.Horizontal + titleSize.Width,       //title
                    baseMargin.Horizontal + msgMargin.Horizontal + msgSize.Width,  //body
                    buttonMargin.Horizontal + buttonAreaSize.Width//button
                    );
                // Without an icon the body height is just the measured message height plus the
                // margins.
                dialogSize.Height = baseMargin.Vertical + msgMargin.Vertical + msgSize.Height;

                titleRec_ = new Rectangle()
                {
                    X = titleMargin.Left,
                    Y = titleMargin.Top,
                    Width = dialogSize.Width - titleMargin.Horizontal,
                    Height = baseMargin.Top - titleMargin.Vertical,
                };
                msgRec_ = new Rectangle()
                {
                    X = baseMargin.Left + msgMargin.Left,
                    Y = baseMargin.Top + msgMargin.Top,
                    Width = msgSize.Width,
                    Height = msgSize.Height,
                };

            }
            // The title is centred in its band on one line, and HotkeyPrefix.None makes an
            // ampersand appear literally instead of as an underline marker.
            titleStrFmt_ = new StringFormat()
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.None,
                HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None,
                FormatFlags = StringFormatFlags.NoWrap,
            };
            // The message is top-left aligned and may wrap inside msgRec_, whose width matches the
            // width the text was measured at.
            msgStrFmt_ = new StringFormat()
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Near,
                HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None,
            };

            // 背景描画
            // ダイアログサイズが決定したので背景を代替イメージに描画
            bkgndImg_ = new Bitmap(dialogSize.Width, dialogSize.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            // The skin image is drawn once here at the final size, so painting only has to copy
            // this bitmap.
            using (Graphics g = Graphics.FromImage(bkgndImg_))
            {
                // ダイアログサイズに合わせて背景を伸ばすと上下の余白はダイアログメッセージやアイコンにあわせたサイズじゃなくなるので
                Padding backGroundMargin = bkgnd.Margin;
                // Replacing only the top margin makes the skin's title area exactly as tall as the
                // title band laid out above; the other three edges keep the skin's own margins.
                backGroundMargin.Top = baseMargin.Top;   //上の余白 タイトル用

                // Fills the whole bitmap; the margins passed here decide which edges of the skin
                // image keep their size while the rest is stretched.
                GraphicsLib.DrawImage(g, new Rectangle(0, 0, dialogSize.Width, dialogSize.Height), bkgnd, backGroundMargin);
            }

            // ボタンの描画位置決定
            Point buttonPos = new Point()
            {
                //右下に設置
                X = dialogSize.Width - buttonMargin.Right - buttonSize_.Width,
                Y = dialogSize.Height - baseMargin.Bottom + buttonMargin.Top,
            };
            // Walks from the last button to the first so the last button sits at the right edge;
            // with width 400, right margin 10, button width 100 and interval 10, the buttons land
            // at X = 290, 180 and 70.
            for (int i = buttons_.Length - 1; i >= 0; i--)
            {
                buttons_[i].Font = buttonFont_;
                buttons_[i].Size = buttonSize_;
                buttons_[i].Location = buttonPos;
                // Font, size and location are set before this call, which also receives the same
                // scale ratio as the rest of the layout.
                buttons_[i].Freeze(sizeRatio);

                buttonPos.X -= buttonSize_.Width + msgButtonInterval;
            }

            // ダイアロールの表示位置
            Rectangle workArea = Screen.PrimaryScreen.WorkingArea;
            Point location;
            // A minimized parent is ignored, because its bounds do not show where it is on screen.
            if (parent != null && parent.WindowState != FormWindowState.Minimized)
            {
                // Centres the dialog over the parent's outer bounds, which may leave it partly off
                // screen until the clamps below.
                location = new Point()
                {
                    X = parent.Left + (parent.Width - dialogSize.Width) / 2,
                    Y = parent.Top + (parent.Height - dialogSize.Height) / 2,
                };
            }
            else
            {
                // Without a usable parent, the dialog is centred using only the working area's
                // width and height.
                location = new Point()
                {
                    X = (workArea.Width - dialogSize.Width) / 2,
                    Y = (workArea.Height - dialogSize.Height) / 2,
                };
            }
            // The right and bottom edges are clamped first and the left and top edges afterwards,
            // so a dialog larger than the working area ends up pinned to its top-left corner.
            if (location.X + dialogSize.Width > workArea.Right)
            {
                location.X = workArea.Right - dialogSize.Width;
            }
            if (location.Y + dialogSize.Height > workArea.Bottom)
            {
                location.Y = workArea.Bottom - dialogSize.Height;
            }
            // Example: a 500-wide dialog centred over a parent at X = -100 would start negative,
            // and it is moved to the working area's left edge.
            if (location.X < workArea.Left)
            {
                location.X = workArea.Left;
            }
            if (location.Y < workArea.Top)
            {
                location.Y = workArea.Top;
            }

            //ここまでで自身のサイズも決まっているので代入
            this.Bounds = new Rectangle()
            {
                Location = location,
                Size = dialogSize,
            };
        }

        //ダイアログ表示時のサイズ比
        private float sizeRatio { get; set; }

        /// <summary>
        /// Builds one button per label, in the given order, so the first label is the leftmost
        /// button.
        /// </summary>
        private PSButton[] createButtons(string[] buttons)
        {
            List<PSButton> btns = new List<PSButton>();
            for (int i = 0; i < buttons.Length; i++)
            {
                // Custom buttons get DialogResult values from their position: 1 is OK, 2 is Cancel,
                // 3 is Abort, so the caller tells the clicked button apart by that numeric value.
                btns.Add(createButton((DialogResult)(i + 1), buttons[i]));
            }
            // Returns the buttons as an array, because initObjects stores them and passes them to
            // Controls.AddRange.
            return btns.ToArray();
        }
        /// <summary>
        /// Maps each standard button set to its results in left-to-right order; labels come from
        /// createButton's resource strings.
        /// </summary>
        private PSButton[] createButtons(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OK:
                    return new[] { createButton(DialogResult.OK) };
                case MessageBoxButtons.OKCancel:
                    return new[] { createButton(DialogResult.OK), createButton(DialogResult.Cancel) };
                case MessageBoxButtons.YesNo:
                    return new[] { createButton(DialogResult.Yes), createButton(DialogResult.No) };
                case MessageBoxButtons.YesNoCancel:
                    return new[] { createButton(DialogResult.Yes), createButton(DialogResult.No), createButton(DialogResult.Cancel) };
                case MessageBoxButtons.RetryCancel:
                    return new[] { createButton(DialogResult.Retry), createButton(DialogResult.Cancel) };
                case MessageBoxButtons.AbortRetryIgnore:
                    return new[] { createButton(DialogResult.Abort), createButton(DialogResult.Retry), createButton(DialogResult.Ignore) };
                default:
                    // Any value outside the six handled sets, such as an arbitrary integer cast to
                    // the enum, fails before any layout.
                    throw new ApplicationException("unknown message button type");
            }
        }

        /// <summary>
        /// Looks up the localized label for a standard result and delegates the construction to the
        /// text overload.
        /// </summary>
        private PSButton createButton(DialogResult button)
        {
            string text;
            switch (button)
            {
                case DialogResult.OK:
                    text = Properties.Resources.Msg_OK;
                    break;
                case DialogResult.Cancel:
                    text = Properties.Resources.Msg_Cancel;
                    break;
                case DialogResult.Yes:
                    text = Properties.Resources.Msg_Yes;
                    break;
                case DialogResult.No:
                    text = Properties.Resources.Msg_No;
                    break;
                case DialogResult.Retry:
                    text = Properties.Resources.Msg_Retry;
                    break;
                case DialogResult.Abort:
                    text = Properties.Resources.Msg_Abort;
                    break;
                case DialogResult.Ignore:
                    text = Properties.Resources.Msg_Ignore;
                    break;
                default:
                    // Results without a label give null; the standard sets above only pass results
                    // that have a label.
                    return null;
            }
            return createButton(button, text);
        }


        /// <summary>
        /// Creates a button whose click handler captures its own result, so each button reports a
        /// fixed DialogResult.
        /// </summary>
        private PSButton createButton(DialogResult button, string text)
        {
            res_.GetSubControl("button");
            // The new button gets only its text and click handler here; font, size, location and
            // scaling are applied in initObjects.
            PSButton btn = new PSButton();
            btn.Text = text;
            // Setting DialogResult on a modal form ends ShowDialog with that value, and Close then
            // closes the window.
            btn.Click += delegate
            {
                this.DialogResult = button;
                Close();
            };

            return btn;
        }


        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;

                return cp;
            }
        }


        /// <summary>
        /// リソースをクリーンアップします
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false。</param>
        protected override void Dispose(bool disposing)
        {
            // The disposing flag guards only the designer container; the background bitmap below
            // is released in either case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Nulling the field makes OnPaintBackground fall back to default painting and
            // PaintBackground skip copying the bitmap.
            if (bkgndImg_ != null)
            {
                bkgndImg_.Dispose();
                bkgndImg_ = null;
            }

            base.Dispose(disposing);
        }

        private void MessageDialog_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shown can fire again, so the flag limits the default-button focus to the first time
        /// only.
        /// </summary>
        private void MessageDialog_Shown(object sender, EventArgs e)
        {
            if (isFirstShown_)
            {
                // 初回のみデフォルトボタンにフォーカスを移す
                isFirstShown_ = false;

                // A default index beyond the number of buttons falls through to the first button:
                // for example, Button3 with only two buttons focuses buttons_[0].
                if (defButton_ == MessageBoxDefaultButton.Button3 && buttons_.Length > 2)
                {
                    // ３ボタンモード
                    buttons_[2].Focus();
                }
                else if (defButton_ == MessageBoxDefaultButton.Button2 && buttons_.Length > 1)
                {
                    // ２ボタンモード
                    buttons_[1].Focus();
                }
                else
                {
                    // 標準(ボタン1 or 1ボタンモード)
                    buttons_[0].Focus();
                }
            }
        }

        /// <summary>
        /// Stops system commands from changing the window state, and makes the whole client surface
        /// act like a title bar for dragging.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_SYSCOMMAND = 0x0112;
            const int WM_NCLBUTTONDBLCLK = 0x00A3;

            const int SC_MINIMIZE = 0xF020;
            const int SC_MAXIMIZE = 0xF030;
            const int SC_RESTORE = 0xF120;

            const int WM_NCHITTEST = 0x0084;


            // Only minimize, maximize and restore are swallowed; every other system command, such
            // as close or move, still reaches the base handler.
            if (m.Msg == WM_SYSCOMMAND)
            {
                // 最小化・最大化・元に戻すを無効
                int value = m.WParam.ToInt32();
                if (value == SC_MINIMIZE)
                {
                    // Returning without calling the base drops the message, so the window state
                    // never changes.
                    return;
                }
                else if(value == SC_MAXIMIZE)
                {
                    return;
                }
                else if (value == SC_RESTORE)
                {
                    return;
                }
            }
            // A double-click on a non-client area would otherwise maximize or restore the window.
            if (m.Msg == WM_NCLBUTTONDBLCLK)
            {
                // タイトル部のダブルクリックを無効
                return;
            }

            // The base handler must run first, so the hit-test result below is the one Windows
            // Forms computed.
            base.WndProc(ref m);

            //クライアント領域のドラッグでウィンドウを移動可能に
            if (m.Msg == WM_NCHITTEST)
            {
                // Only hits on the form's own client surface become caption hits; the buttons are
                // separate child windows and still receive their own clicks.
                if (m.Result == WinAPI.HTCLIENT)
                {
                    m.Result = WinAPI.HTCAPTION;
                }
            }

        }

        /// <summary>
        /// Handles arrow keys before the buttons see them, so focus moves only along the row of
        /// buttons.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                // Moves focus one button left; for example, with three buttons and focus on index
                // 2 it moves to index 1, and with focus on index 0 nothing changes.
                case Keys.Left:
                    // left
                    for (int i = buttons_.Length - 1; i > 0; i--)
                    {
                        if (buttons_[i].Focused)
                        {
                            buttons_[i - 1].Focus();
                            break;
                        }
                    }
                    // Returning true marks the key as handled, so the default arrow-key focus
                    // change does not also run.
                    return true;
                // Mirror of the left case: focus moves one step right and stops at the last
                // button.
                case Keys.Right:
                    // right
                    for (int i = 0; i < buttons_.Length - 1; i++)
                    {
                        if (buttons_[i].Focused)
                        {
                            buttons_[i + 1].Focus();
                            break;
                        }
                    }
                    return true;
                // Up and Down are swallowed so they cannot move focus off the row of buttons.
                case Keys.Up:
                case Keys.Down:
                    return true;
            }
            // Every other key returns false, so Enter, Tab and similar keys go on to normal key
            // processing.
            return false;
        }

        /// <summary>
        /// Copies the pre-rendered skin instead of filling with the back colour; default painting
        /// is used only when no bitmap exists.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (bkgndImg_ != null)
            {
                e.Graphics.DrawImage(bkgndImg_, 0, 0);
            }
            else
            {
                base.OnPaintBackground(e);
            }
        }


        /// <summary>
        /// ダイアログ表示内容を更新するのでOnPaintに表示処理は書くべき
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws the dynamic parts (title, icon and message) over the cached background, using
            // the rectangles fixed in initObjects.
            Graphics g = e.Graphics;

            // Anti-aliased text is used for both the title and the message.
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            if (!string.IsNullOrEmpty(title_))
            {
                g.DrawString(title_, titleFont_, titleBrush_, titleRec_, titleStrFmt_);
            }


            if (icon_ != null)
            {
                // Draws only the icon_.Rect source region of the image, scaled into iconRec_ by
                // sizeRatio.
                g.DrawImage(icon_.Image, iconRec_, icon_.Rect, GraphicsUnit.Pixel);
            }
            if(!string.IsNullOrEmpty(msg_))
            {
                g.DrawString(msg_, msgFont_, msgBrush_, msgRec_, msgStrFmt_);
            }
        }

        #region IBackgroundPainter メンバ

        /// <summary>
        /// Copies the requested region of the cached background to the origin of the given
        /// graphics; for example, rec (290, 100, 100, 40) draws that 100 x 40 slice at (0, 0).
        /// </summary>
        public bool PaintBackground(Graphics g, Rectangle rec)
        {
            if (!base.DesignMode && bkgndImg_ != null)
            {
                g.DrawImage(bkgndImg_, 0, 0, new Rectangle(rec.X, rec.Y, rec.Width, rec.Height), GraphicsUnit.Pixel);
                return true;
            }
            return true;
        }
        #endregion


        /// <summary>
        /// フォントのサイズを比率分だけ拡大したフォントを返す
        /// </summary>
        private PSFont createSizedRatioFont(PSFont orgFont, float sizeRatio)
        {
            // Scales the point size by the ratio: a 12-point resource font at ratio 1.5 becomes 18
            // points.
            return new PSFont(orgFont, orgFont.Size * sizeRatio);
        }
    }
}
