/*
 * Provides an image-drawn check-state button and the drop-down used by a designer editor to pick a
 * control alignment. PSImageCheckButton gets five unchecked and five checked state images, either
 * cut from one resource sprite sheet or loaded by name. It tracks a pressed flag from mouse and
 * keyboard input, and on each paint it picks one image by checked flag and state priority.
 * ControlAlignmentEditControl shows a 3x3 grid of buttons plus a None button. A click stores the
 * chosen ControlAlignment and closes the editor service drop-down, after which the caller reads
 * SelectedAlignment.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;

namespace daldenia.PSResourceLib.Controls {
    #region PSImageCheckButton

    /// <summary>
    /// Draws one of ten images: five states, in index order normal, hilite, focus, pressed and
    /// disabled, for each of the unchecked and checked looks. check_ is written only by the Checked
    /// setter; the input handlers change press_ and repaint.
    /// </summary>
    [
    DefaultEvent("Click"),
    ]
    public class PSImageCheckButton : PSControl {

        /// <summary>
        /// Set by a left mouse press or a Space/Return key-down and cleared on release, on loss of
        /// focus or on a capture change; drawObject ranks it above focus and hilite.
        /// </summary>
        bool press_;
        bool check_;
        /// <summary>
        /// After ResourceChanged, entries may alias one another through the fallbacks, and chkImgs_
        /// may be the very same array as nrmImgs_.
        /// </summary>
        ImageElement[] nrmImgs_;
        ImageElement[] chkImgs_;

        public PSImageCheckButton() {
            SetControlOption( PSControlOption.NeedHilite, true );
        }
        [DefaultValue( false )]
        public bool Checked {
            get { return check_; }
            set {
                if ( check_ != value ) {
                    check_ = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// OpaqueImage and NoResize are designer-facing names for the OpaqueFullImage and
        /// DirectDrawing options; NoResize also decides which paint override draws the image.
        /// </summary>
        [DefaultValue( false )]
        public bool OpaqueImage {
            get { return OpaqueFullImage; }
            set { SetControlOption( PSControlOption.OpaqueFullImage, value ); }
        }
        [DefaultValue( false )]
        public bool NoResize {
            get { return DirectDrawing; }
            set { SetControlOption( PSControlOption.DirectDrawing, value ); }
        }
        /// <summary>
        /// Re-declared with new only to attach the multiline text editor for the designer; the
        /// value stays in the base property.
        /// </summary>
        [
        Browsable(true),
        DefaultValue( "" ),
        System.ComponentModel.Editor( typeof( daldenia.PSResourceLib.Controls.Design.PSMultilineTextEditor ), typeof( System.Drawing.Design.UITypeEditor ) ),
        ]
        public new string ToolTipText {
            get { return base.ToolTipText; }
            set { base.ToolTipText = value; }
        }

        /// <summary>
        /// Rebuilds both image arrays from a single sprite sheet named img if the resource has one,
        /// and otherwise from individually named state images, then repaints.
        /// </summary>
        protected override void ResourceChanged( ResControl rc ) {
            if ( rc.HasImage( "img" ) ) {
                ImageElement img = rc.GetImage( "img" );
                nrmImgs_ = new ImageElement[5];
                chkImgs_ = new ImageElement[5];
                bool selectable = Selectable;
                // The sheet has two columns, normal on the left and checked on the right, and one
                // row per state; a non-selectable button has no focus row. Example: a 200x250
                // sheet gives 100x50 cells at y 0, 50, 100, 150 and 200 when Selectable, and
                // 100x62 cells with slots 0, 1, 3 and 4 at y 0, 62, 124 and 186 when not.
                int div = selectable ? 5 : 4;
                Rectangle rec = new Rectangle( 0, 0, img.Rect.Width / 2, img.Rect.Height / div );
                Rectangle recc = new Rectangle( img.Rect.Width / 2, 0, img.Rect.Width / 2, img.Rect.Height / div );
                for ( int i = 0; i < 5; ++i ) {
                    nrmImgs_[i] = new ImageElement();
                    chkImgs_[i] = new ImageElement();
                    // Slot 2 (focus) reuses slot 0 here and does not advance the rectangles, so
                    // only four cells are taken from the sheet.
                    if ( !selectable && i == 2 ) {
                        nrmImgs_[i] = nrmImgs_[0];
                        chkImgs_[i] = chkImgs_[0];
                    } else {
                        nrmImgs_[i].Image = img.Image;
                        nrmImgs_[i].Rect = rec;
                        chkImgs_[i].Image = img.Image;
                        chkImgs_[i].Rect = recc;
                        rec.Y += rec.Height;
                        recc.Y += recc.Height;
                    }
                }

            } else {
                // Without a sprite sheet the nrm image is required and its absence throws
                // ResourceException; any other missing slot falls back as below.
                nrmImgs_ = rc.GetImages( new string[] { "nrm", "hil", "focus", "prs", "dis" }, false );
                if ( nrmImgs_[0] == null ) {
                    throw new ResourceException( "PSImageButton nrm image not found" );
                }
                if ( nrmImgs_[1] == null ) {
                    nrmImgs_[1] = nrmImgs_[0];
                }
                if ( nrmImgs_[2] == null ) {
                    nrmImgs_[2] = nrmImgs_[0];
                }
                // Fallbacks run in index order, so pressed copies the already resolved hilite;
                // with only nrm and hil given, focus and dis use nrm and prs uses hil.
                if ( nrmImgs_[3] == null ) {
                    nrmImgs_[3] = nrmImgs_[1];
                }
                if ( nrmImgs_[4] == null ) {
                    nrmImgs_[4] = nrmImgs_[0];
                }
                // The checked set is optional: if chknrm is missing, a warning is logged and the
                // normal array itself is reused, so checked and unchecked draw alike.
                chkImgs_ = rc.GetImages( new string[] { "chknrm", "chkhil", "chkfocus", "chkprs", "chkdis" }, false );
                if ( chkImgs_[0] == null ) {
                    PSDebug.Log( "Warning : PSImageCheckButton check button image of '{0}' not specified", rc.ID );
                    chkImgs_ = nrmImgs_;
                } else {
                    if ( chkImgs_[1] == null ) {
                        chkImgs_[1] = chkImgs_[0];
                    }
                    if ( chkImgs_[2] == null ) {
                        chkImgs_[2] = chkImgs_[0];
                    }
                    if ( chkImgs_[3] == null ) {
                        chkImgs_[3] = chkImgs_[1];
                    }
                    if ( chkImgs_[4] == null ) {
                        chkImgs_[4] = chkImgs_[0];
                    }
                }
            }
            Invalidate();
        }
        /// <summary>
        /// Cancels a press begun before focus moved, so no pressed image stays drawn.
        /// </summary>
        protected override void OnLostFocus( EventArgs e ) {
            press_ = false;
            Capture = false;
            base.OnLostFocus( e );
        }
        protected override void OnKeyDown( KeyEventArgs e ) {
            bool reqRefresh = false;
            if ( e.KeyCode == Keys.Space || e.KeyCode == Keys.Return ) {
                press_ = true;
                reqRefresh = true;
            }
            base.OnKeyDown( e );
            if ( reqRefresh ) {
                Invalidate();
            }
        }
        protected override void OnKeyUp( KeyEventArgs e ) {
            bool reqRefresh = false;
            if ( e.KeyCode == Keys.Space || e.KeyCode == Keys.Return ) {
                // Only a key-up that follows a key-down on this control raises Click, and it does
                // so before the base handler sees the key.
                if ( press_ ) {
                    press_ = false;
                    OnClick( EventArgs.Empty );
                    reqRefresh = true;
                }
            }
            base.OnKeyUp( e );
            if ( reqRefresh ) {
                Invalidate();
            }
        }
        /// <summary>
        /// Capturing the mouse keeps the mouse-up and capture-change events coming to this control
        /// even if the pointer leaves it while the button is held.
        /// </summary>
        protected override void OnMouseDown( MouseEventArgs e ) {
            bool reqRefresh = false;
            if ( e.Button == MouseButtons.Left ) {
                press_ = true;
                Capture = true;
                reqRefresh = true;
            }
            base.OnMouseDown( e );
            if ( reqRefresh ) {
                Invalidate();
            }
        }
        protected override void OnMouseUp( MouseEventArgs e ) {
            bool reqRefresh = false;
            if ( e.Button == MouseButtons.Left ) {
                if ( press_ ) {
                    press_ = false;
                    reqRefresh = true;

                }
                Capture = false;
            }
            base.OnMouseUp( e );
            if ( reqRefresh ) {
                Invalidate();
            }
        }

        /// <summary>
        /// If capture is taken away while the button is held, the press is cancelled so the button
        /// does not stay drawn pressed.
        /// </summary>
        protected override void OnMouseCaptureChanged( EventArgs e ) {
            bool reqRefresh = false;
            if ( press_ ) {
                press_ = false;
                reqRefresh = true;
            }
            base.OnMouseCaptureChanged( e );
            if ( reqRefresh ) {
                Invalidate();
            }
        }

        protected override void OnPaintFullImage( Graphics g, Rectangle rec ) {
            if ( !DirectDrawing ) {
                drawObject( g, rec );
            }
        }
        protected override void OnPaintOverImage( Graphics g, Rectangle rec, float sizeRate ) {
            if ( DirectDrawing ) {
                drawObject( g, rec );
            }
        }
        /// <summary>
        /// Priority is disabled, pressed, focused, hilite, normal, so a disabled button shows image
        /// 4 even while it is focused.
        /// </summary>
        void drawObject( Graphics g, Rectangle rec ) {
            int index;
            if ( !Enabled ) {
                index = 4;
            } else if ( press_ ) {
                index = 3;
            } else if ( Focused ) {
                index = 2;
            } else if ( Hilite ) {
                index = 1;
            } else {
                index = 0;
            }
            ImageElement img = Checked ? chkImgs_[index] : nrmImgs_[index];
            GraphicsLib.DrawImage( g, rec, img );
        }
    }
    #endregion
}

namespace daldenia.PSResourceLib.Controls.Design {
    /// <summary>
    /// Drop-down content for an alignment editor: SelectedAlignment returns the constructor's align
    /// unchanged until a button is clicked.
    /// </summary>
    public class ControlAlignmentEditControl : UserControl {
        IWindowsFormsEditorService editorService_;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button topLeftButton;
        private System.Windows.Forms.Button topCenterButton;
        private System.Windows.Forms.Button topRightButton;
        private System.Windows.Forms.Button middleLeftButton;
        private System.Windows.Forms.Button middleCenterButton;
        private System.Windows.Forms.Button middleRightButton;
        private System.Windows.Forms.Button bottomLeftButton;
        private System.Windows.Forms.Button bottomCenterButton;
        private System.Windows.Forms.Button bottomRightButton;
        private System.Windows.Forms.Button noneButton;

        public ControlAlignmentEditControl( IWindowsFormsEditorService editorService, ControlAlignment align ) {
            InitializeComponent();
            editorService_ = editorService;
            align_ =align;
        }

        ControlAlignment align_;
        public ControlAlignment SelectedAlignment {
            get { return align_; }
        }

        private void topLeftButton_Click( object sender, EventArgs e ) {
            setAlign( ControlAlignment.TopLeft );
        }

        private void topCenterButton_Click( object sender, EventArgs e ) {
            setAlign( ControlAlignment.TopCenter );
        }

        private void topRightButton_Click( object sender, EventArgs e ) {
            setAlign( ControlAlignment.TopRight );
        }

        private void middleLeftButton_Click( object sender, EventArgs e ) {
            setAlign( ControlAlignment.MiddleLeft );
        }

        private void middleCenterButton_Click( object sender, EventArgs e ) {
            setAlign( ControlAlignment.MiddleCenter );
        }

        private void middleRightButton_Click( object sender, EventArgs e ) {
            setAlign( ControlAlignment.MiddleRight );
        }

        private void bottomLeftButton_Click( object sender, EventArgs e ) {
            setAlign( ControlAlignment.BottomLeft );
        }

        private void bottomCenterButton_Click( object sender, EventArgs e ) {
            setAlign( ControlAlignment.BottomCenter );
        }

        private void bottomRightButton_Click( object sender, EventArgs e ) {
            setAlign( ControlAlignment.BottomRight );
        }

        private void noneButton_Click( object sender, EventArgs e ) {
            setAlign( ControlAlignment.None );
        }
        /// <summary>
        /// Every button funnels here, and the value is stored before the drop-down closes so that
        /// anything reading SelectedAlignment afterwards sees the new choice; without an editor
        /// service the choice is only stored.
        /// </summary>
        void setAlign( ControlAlignment align ) {
            align_ = align;
            if ( editorService_ != null ) {
                editorService_.CloseDropDown();
            }
        }

        protected override void Dispose( bool disposing ) {
            if ( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Places nine 30x28 buttons on a grid with x at 1, 30, 59 and y at 1, 28, 55, so
        /// neighbours overlap by one pixel, plus an 88-wide None button at y 89 inside a 90x118
        /// control; no button is a tab stop.
        /// </summary>
        private void InitializeComponent() {
            this.topLeftButton = new System.Windows.Forms.Button();
            this.topCenterButton = new System.Windows.Forms.Button();
            this.topRightButton = new System.Windows.Forms.Button();
            this.middleLeftButton = new System.Windows.Forms.Button();
            this.middleCenterButton = new System.Windows.Forms.Button();
            this.middleRightButton = new System.Windows.Forms.Button();
            this.bottomLeftButton = new System.Windows.Forms.Button();
            this.bottomCenterButton = new System.Windows.Forms.Button();
            this.bottomRightButton = new System.Windows.Forms.Button();
            this.noneButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // topLeftButton
            // 
            this.topLeftButton.Location = new System.Drawing.Point( 1, 1 );
            this.topLeftButton.Name = "topLeftButton";
            this.topLeftButton.Size = new System.Drawing.Size( 30, 28 );
            this.topLeftButton.TabIndex = 0;
            this.topLeftButton.TabStop = false;
            this.topLeftButton.UseVisualStyleBackColor = true;
            this.topLeftButton.Click += new System.EventHandler( this.topLeftButton_Click );
            // 
            // topCenterButton
            // 
            this.topCenterButton.Location = new System.Drawing.Point( 30, 1 );
            this.topCenterButton.Name = "topCenterButton";
            this.topCenterButton.Size = new System.Drawing.Size( 30, 28 );
            this.topCenterButton.TabIndex = 0;
            this.topCenterButton.TabStop = false;
            this.topCenterButton.UseVisualStyleBackColor = true;
            this.topCenterButton.Click += new System.EventHandler( this.topCenterButton_Click );
            // 
            // topRightButton
            // 
            this.topRightButton.Location = new System.Drawing.Point( 59, 1 );
            this.topRightButton.Name = "topRightButton";
            this.topRightButton.Size = new System.Drawing.Size( 30, 28 );
            this.topRightButton.TabIndex = 0;
            this.topRightButton.TabStop = false;
            this.topRightButton.UseVisualStyleBackColor = true;
            this.topRightButton.Click += new System.EventHandler( this.topRightButton_Click );
            // 
            // middleLeftButton
            // 
            this.middleLeftButton.Location = new System.Drawing.Point( 1, 28 );
            this.middleLeftButton.Name = "middleLeftButton";
            this.middleLeftButton.Size = new System.Drawing.Size( 30, 28 );
            this.middleLeftButton.TabIndex = 0;
            this.middleLeftButton.TabStop = false;
            this.middleLeftButton.UseVisualStyleBackColor = true;
            this.middleLeftButton.Click += new System.EventHandler( this.middleLeftButton_Click );
            // 
            // middleCenterButton
            // 
            this.middleCenterButton.Location = new System.Drawing.Point( 30, 28 );
            this.middleCenterButton.Name = "middleCenterButton";
            this.middleCenterButton.Size = new System.Drawing.Size( 30, 28 );
            this.middleCenterButton.TabIndex = 0;
            this.middleCenterButton.TabStop = false;
            this.middleCenterButton.UseVisualStyleBackColor = true;
            this.middleCenterButton.Click += new System.EventHandler( this.middleCenterButton_Click );
            // 
            // middleRightButton
            // 
            this.middleRightButton.Location = new System.Drawing.Point( 59, 28 );
            this.middleRightButton.Name = "middleRightButton";
            this.middleRightButton.Size = new System.Drawing.Size( 30, 28 );
            this.middleRightButton.TabIndex = 0;
            this.middleRightButton.TabStop = false;
            this.middleRightButton.UseVisualStyleBackColor = true;
            this.middleRightButton.Click += new System.EventHandler( this.middleRightButton_Click );
            // 
            // bottomLeftButton
            // 
            this.bottomLeftButton.Location = new System.Drawing.Point( 1, 55 );
            this.bottomLeftButton.Name = "bottomLeftButton";
            this.bottomLeftButton.Size = new System.Drawing.Size( 30, 28 );
            this.bottomLeftButton.TabIndex = 0;
            this.bottomLeftButton.TabStop = false;
            this.bottomLeftButton.UseVisualStyleBackColor = true;
            this.bottomLeftButton.Click += new System.EventHandler( this.bottomLeftButton_Click );
            // 
            // bottomCenterButton
            // 
            this.bottomCenterButton.Location = new System.Drawing.Point( 30, 55 );
            this.bottomCenterButton.Name = "bottomCenterButton";
            this.bottomCenterButton.Size = new System.Drawing.Size( 30, 28 );
            this.bottomCenterButton.TabIndex = 0;
            this.bottomCenterButton.TabStop = false;
            this.bottomCenterButton.UseVisualStyleBackColor = true;
            this.bottomCenterButton.Click += new System.EventHandler( this.bottomCenterButton_Click );
            // 
            // bottomRightButton
            // 
            this.bottomRightButton.Location = new System.Drawing.Point( 59, 55 );
            this.bottomRightButton.Name = "bottomRightButton";
            this.bottomRightButton.Size = new System.Drawing.Size( 30, 28 );
            this.bottomRightButton.TabIndex = 0;
            this.bottomRightButton.TabStop = false;
            this.bottomRightButton.UseVisualStyleBackColor = true;
            this.bottomRightButton.Click += new System.EventHandler( this.bottomRightButton_Click );
            // 
            // noneButton
            // 
            this.noneButton.Location = new System.Drawing.Point( 1, 89 );
            this.noneButton.Name = "noneButton";
            this.noneButton.Size = new System.Drawing.Size( 88, 28 );
            this.noneButton.TabIndex = 0;
            this.noneButton.TabStop = false;
            this.noneButton.Text = "None";
            this.noneButton.UseVisualStyleBackColor = true;
            this.noneButton.Click += new System.EventHandler( this.noneButton_Click );
            // 
            // ControlAlignmentEditControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add( this.bottomRightButton );
            this.Controls.Add( this.middleRightButton );
            this.Controls.Add( this.topRightButton );
            this.Controls.Add( this.bottomCenterButton );
            this.Controls.Add( this.middleCenterButton );
            this.Controls.Add( this.topCenterButton );
            this.Controls.Add( this.noneButton );
            this.Controls.Add( this.bottomLeftButton );
            this.Controls.Add( this.middleLeftButton );
            this.Controls.Add( this.topLeftButton );
            this.Name = "ControlAlignmentEditControl";
            this.Size = new System.Drawing.Size( 90, 118 );
            this.ResumeLayout( false );
        }
    }
}
