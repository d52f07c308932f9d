/*
 * A hidden, zero-sized, minimized form that controls the lifetime of a main form. On load it sets
 * the main form's visibility, makes sure its handle exists and subscribes to its Disposed event.
 * When the main form is disposed, this window closes itself. Any close of this window other than a
 * refused user close disposes the main form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
    public partial class PSBootstrapWindow : Form
    {
        private Form mainForm_;
        private bool firstVisible_;
        /// <summary>
        /// Set only by the main form's Disposed handler, so that FormClosing can tell a close
        /// caused by disposal from a user close.
        /// </summary>
        private bool mainFormClosed_;

        public PSBootstrapWindow(Form mainWindow, bool firstVisible)
        {
            InitializeComponent();
            firstVisible_ = firstVisible;
            mainForm_ = mainWindow;
            this.CreateControl();
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.Bounds = new Rectangle(0, 0, 0, 0);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Under Mono without a window manager a minimized window stays active and takes the
            // keys from the main form, so this window is hidden once shown.
            Hide();
        }

        private void BootstrapWindow_Load(object sender, EventArgs e)
        {
            mainForm_.Disposed += (obj, args) =>
            {
                PSDebug.Log("PSBootstrapWindow  MainForm Disposed");
                mainFormClosed_ = true;
                Close();
            };
            mainForm_.Visible = firstVisible_;
            // The Disposed subscription and the Visible assignment above already dereference
            // mainForm_, so the constructor's mainWindow must be non-null.
            if (mainForm_ != null && mainForm_.Created == false)
            {
                mainForm_.CreateControl();
            }
        }

        private void BootstrapWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (mainForm_ != null)
            {
                // Close() called from the Disposed handler also arrives as UserClosing, so only
                // this flag lets that close through; other user closes are cancelled while the
                // main form is alive.
                if (e.CloseReason == CloseReason.UserClosing && mainFormClosed_ == false)
                {
                    e.Cancel = true;
                    return;
                }
                if (mainForm_.IsDisposed == false)
                {
                    PSDebug.Log("PSBootstrapWindow  MainForm Dispose");
                    mainForm_.Dispose();
                }
                // Dropping the reference makes a later FormClosing skip the whole block.
                mainForm_ = null;
            }
        }
    }
}
