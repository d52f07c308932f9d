/*
 * Pops up a borderless form, hidden from the taskbar, that holds a PSListBox filled with the
 * owning PSComboBox's items. The form shows at most MaxVisibleItems rows and is clamped to the
 * screen space below the combo box, or above it when there is more room there. Arrow keys and
 * Enter are turned into PSCommands for the list. When the list reports a selection, the form
 * raises ItemSelected with the chosen ComboBoxItemData and then closes. Escape, losing activation
 * and a selection all close the form, and each close raises MenuClosed, which the owner uses to
 * reset its pressed look and dispose the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
    partial class PSComboBox
    {
        /// <summary>
        /// メニューアイテムの選択を知らせるイベント引数
        /// </summary>
        private class MenuItemSelectedEventArgs : EventArgs
        {
            /// <summary>
            /// コンボボックス項目
            /// </summary>
            public MenuItemSelectedEventArgs(ComboBoxItemData item)
            {
                SelectedItem = item;
            }

            /// <summary>
            /// 選択された項目
            /// </summary>
            public ComboBoxItemData SelectedItem
            {
                get;
                set;
            }
        }

        /// <summary>
        /// ListBoxで作ったメニュー
        /// </summary>
        private class FormMenuList : Form
        {
            /// <summary>
            /// リストボックス本体
            /// </summary>
            private PSListBox menuList_;

            /// <summary>
            /// 表示座標
            /// </summary>
            private Rectangle formBounds_;

            /// <summary>
            /// 初期化
            /// </summary>
            internal FormMenuList(PSComboBox owner)
            {
                SuspendLayout();
                Text = "velromex.PSResourceLib.menu";

                ShowIcon = false;
                ShowInTaskbar = false;

                // 本体初期化
                ResControl rc = PSResource.Instance.GetControl("ListBox");
                Padding innerMargin = rc.Props.GetMargin("innerMargin");
                Padding itemMargin = rc.Props.GetMargin("itemMargin");
                // Row height is the font height rounded up plus the vertical item margin, and the
                // list shows at most MaxVisibleItems rows, scaled by SizeRatio. For example, font
                // height 15.2 and itemMargin vertical 4 give a row height of 20, so 10 items with
                // innerMargin vertical 6 and ratio 1.5 give ceil((20*8+6)*1.5) = 249.
                int itemHeight = (int)(Math.Ceiling(owner.Font.GetHeight()))
                    + itemMargin.Vertical;
                int listHeight = (int)(Math.Ceiling(
                    ( itemHeight * Math.Min(owner.Items.Count, MaxVisibleItems) 
                    + innerMargin.Vertical) * owner.SizeRatio));

                Rectangle screenRec = Screen.FromControl(owner).WorkingArea;
                Point pt = owner.PointToScreen(new Point(0, 0));

                Rectangle formRec;
                formRec = new Rectangle();
                
                // These are the free spaces above and below the combo box in the screen working
                // area. The list goes above only when it does not fit below and there is more room
                // above, and it is then clipped to that room. For example, with a working area
                // from 0 to 1040 and a combo at Y 900 with height 24, lowSpace is 116 and upSpace
                // is 900, so a 249-high list is placed above at Y 651.
                int upSpace = pt.Y - screenRec.Top;
                int lowSpace = screenRec.Bottom - (pt.Y + owner.Height);
                if (listHeight > lowSpace && upSpace > lowSpace)
                {
                    formRec.Height = Math.Min(listHeight, upSpace);
                    formRec.Y = pt.Y - formRec.Height;
                }
                else
                {
                    formRec.Height = Math.Min(listHeight, lowSpace);
                    formRec.Y = pt.Y + owner.Height;
                }
                formRec.X = pt.X;
                formRec.Width = owner.Width;
                // The listOffset margin from the combo's resource is applied after the up/down
                // choice and the height clamp.
                formRec = GraphicsLib.AddMargin(formRec, owner.listOffset_);
                
                MinimumSize = new Size(0, 0);
                FormBorderStyle = FormBorderStyle.None;
                Bounds = formRec;
                formBounds_ = formRec;

                menuList_ = new PSListBox();
                menuList_.Resource = rc;
                menuList_.Items.AddRange(owner.Items);
                // The list fills the whole client area of the borderless form.
                menuList_.Bounds = new Rectangle(0, 0, formRec.Width, formRec.Height);
                menuList_.SelectionDetected += new EventHandler(menuList__SelectionDetected);
                menuList_.Font = owner.SizedFont;
                menuList_.Freeze(owner.SizeRatio);
                Controls.Add(menuList_);

                ResumeLayout();
            }

            /// <summary>
            /// 選択されているメニュー項目のインデックス
            /// </summary>
            internal int SelectedItemIndex
            {
                get
                {
                    return menuList_.SelectedItemIndex;
                }
                set
                {
                    menuList_.SelectedItemIndex = value;
                    menuList_.VisibleSelection();
                }
            }

            /// <summary>
            /// フォームを表示する前に呼び出されます。
            /// </summary>
            protected override void OnLoad(EventArgs e)
            {
                // Reapplies the rectangle computed in the constructor just before first display,
                // replacing any size or position the form changed in between.
                Bounds = formBounds_; // サイズ調整
                base.OnLoad(e);
            }

            protected override void OnShown(EventArgs e)
            {
                base.OnShown(e);
                menuList_.Focus();
            }

            /// <summary>
            /// キーのプロセスを処理
            /// </summary>
            protected override bool ProcessDialogKey(Keys keyData)
            {                
                // Navigation keys and Enter are consumed here and forwarded to the list as
                // PSCommands rather than moving focus between controls. Any other key gets the
                // default dialog-key handling.
                switch (keyData)
                {
                    case Keys.Left:
                        raiseCommand(PSCommands.Left);
                        return true;
                    case Keys.Right:
                        raiseCommand(PSCommands.Right);
                        return true;
                    case Keys.Up:
                        raiseCommand(PSCommands.Up);
                        return true;
                    case Keys.Down:
                        raiseCommand(PSCommands.Down);
                        return true;
                    case Keys.Enter:
                        raiseCommand(PSCommands.Ok);
                        return true;
                    case Keys.Escape:
                        Close();
                        return true;
                    default:
                        return base.ProcessDialogKey(keyData);
                }
            }

            /// <summary>
            /// コマンドを送る
            /// </summary>
            private void raiseCommand(PSCommands cmd)
            {
                menuList_.OnPSCommand(new PSCommandEventArgs() { Command = cmd });
            }

            /// <summary>
            /// メニュー項目が選択された
            /// </summary>
            void menuList__SelectionDetected(object sender, EventArgs e)
            {
                // 項目選択を知らせる
                if (ItemSelected != null)
                {
                    // ItemSelected is raised before Close, so the owner records the new selection
                    // before the FormClosed path runs its MenuClosed handler, which repaints the
                    // combo and disposes this form.
                    ItemSelected(this, new MenuItemSelectedEventArgs(
                        (ComboBoxItemData)menuList_.SelectedItem));
                }
                Close();
            }

            /// <summary>
            /// コントロールが非アクティブになったときに発生します。
            /// </summary>
            protected override void OnDeactivate(EventArgs e)
            {
                base.OnDeactivate(e);                
                // Clicking anywhere outside the menu, including on the combo box itself,
                // deactivates and closes it.
                Close(); // 閉じる
            }

            /// <summary>
            /// 閉じられた時に呼ばれる
            /// </summary>
            protected override void OnFormClosed(FormClosedEventArgs e)
            {
                base.OnFormClosed(e);
                // Raised for every way the form closes: Escape, deactivation or a selection.
                if (MenuClosed != null)
                {
                    MenuClosed(this, EventArgs.Empty);
                }
            }

            /// <summary>
            /// 最大で表示する項目数
            /// </summary>
            private const int MaxVisibleItems = 8;

            /// <summary>
            /// メニューが閉じると知らせる
            /// </summary>
            public event EventHandler MenuClosed;

            /// <summary>
            /// 項目が選択されたと知らせる
            /// </summary>
            public event EventHandler<MenuItemSelectedEventArgs> ItemSelected;
        }
    }
}
