/*
 * Implements check boxes and radio boxes drawn from resource images; PSCheckBox and PSRadioBox
 * only choose the mode. ResourceChanged loads parallel five-entry arrays of box images, checked
 * images and text brushes, all indexed by one state order, plus the gap between box and text.
 * Paint lays out the box and the measured text according to TextAlign and draws both for the
 * current state. Mouse and key handlers arm press_ on press and act on release. The Checked setter
 * and this control's own input go through setCheck, which raises CheckStateChanged and, for radio
 * boxes, clears the other radio boxes under the same parent.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace daldenia.PSResourceLib.Controls {
    #region PSCheckBoxBase
    /// <summary>
    /// The two modes differ only on release: a radio box always checks itself and never unchecks,
    /// while a check box flips its state.
    /// </summary>
    [
    DefaultEvent( "CheckStateChanged" )
    ]
    public class PSCheckBoxBase : PSControl {
        public enum CheckBoxTextAlign {
            Left,
            Top,
            Right,
            Bottom
        }


        bool isRadioBox_;
        bool checked_;
        bool press_;
        /// <summary>
        /// Gap in pixels between box and text; the initial 4 is replaced by the resource's
        /// checkInterval value on each ResourceChanged.
        /// </summary>
        int checkInterval_ = 4;
        /// <summary>
        /// Indexed 0 normal, 1 hilite, 2 focus, 3 pressed, 4 disabled; the same index also picks
        /// the text brush.
        /// </summary>
        ImageElement[] boxImgs_;
        ImageElement[] checkImgs_;
        Brush[] textBrushes_;
        CheckBoxTextAlign textAlign_ = CheckBoxTextAlign.Right;

        protected PSCheckBoxBase( bool isRadioBox ) {
            SetControlOption( PSControlOption.NeedHilite, true );
            isRadioBox_ = isRadioBox;
            DefaultResourceName = isRadioBox_ ? "RadioBox" : "CheckBox";
        }

        protected override void ResourceChanged( ResControl rc ) {
            boxImgs_ = rc.GetImages( new string[] { "box_nrm", "box_hil", "box_focus", "box_prs", "box_dis" } );
            checkImgs_ = rc.GetImages( new string[] { "chk_nrm", "chk_hil", "chk_focus", "chk_prs", "chk_dis" } );
            textBrushes_ = rc.Props.GetBrushArray( new String[] { "textBrush_nrm", "textBrush_hil", "textBrush_focus", "textBrush_prs", "textBrush_dis" } );
            checkInterval_ = rc.Props.GetInt( "checkInterval" );
        }
        /// <summary>
        /// Text size drives the layout in OnPaintFullImage, so a text change forces an immediate
        /// repaint.
        /// </summary>
        protected override void OnTextChanged( EventArgs e ){
            base.OnTextChanged( e );
            Refresh();
        }
        [DefaultValue( false )]
        public bool Checked {
            get { return checked_; }
            set { setCheck( value ); }
        }
        
        [DefaultValue( CheckBoxTextAlign.Right )]
        public CheckBoxTextAlign TextAlign {
            get { return textAlign_; }
            set { textAlign_ = value; Invalidate(); }
        }

        [
        Browsable(true),
        DefaultValue( "" ),
        System.ComponentModel.Editor( typeof( daldenia.PSResourceLib.Controls.Design.PSMultilineTextEditor ), typeof( System.Drawing.Design.UITypeEditor ) ),
        ]
        public new string ToolTipText {
            get { return base.ToolTipText; }
            set { base.ToolTipText = value; }
        }

        public event EventHandler CheckStateChanged;

        protected override void OnGotFocus( EventArgs e ) {
            base.OnGotFocus( e );
            Refresh();
        }
        /// <summary>
        /// Cancels any press started before focus moved, so the box neither toggles on the later
        /// release nor stays drawn pressed.
        /// </summary>
        protected override void OnLostFocus( EventArgs e ) {
            base.OnLostFocus( e );
            press_ = false;
            Capture = false;
            Refresh();
        }
        protected override void OnKeyDown( KeyEventArgs e ) {
            base.OnKeyDown( e );
            if ( e.KeyCode == Keys.Space || e.KeyCode == Keys.Return ) {
                press_ = true;
            }
        }
        protected override void OnKeyUp( KeyEventArgs e ) {
            base.OnKeyUp( e );
            if ( e.KeyCode == Keys.Space || e.KeyCode == Keys.Return ) {
                if ( press_ ) {
                    press_ = false;
                    if ( isRadioBox_ ) {
                        setCheck( true );
                    } else {
                        setCheck( !checked_ );
                    }
                }
            }
        }

        protected override void OnMouseDown( MouseEventArgs e ) {
            base.OnMouseDown( e );
            if ( e.Button == MouseButtons.Left ) {
                press_ = true;
                Capture = true;
                Refresh();
            }
        }
        protected override void OnMouseUp( MouseEventArgs e ) {
            base.OnMouseUp( e );
            if ( e.Button == MouseButtons.Left ) {
                if ( press_ ) {
                    press_ = false;
                    // A release outside the client area leaves the state unchanged, though the
                    // press is still cleared and the box repainted.
                    if ( ClientRectangle.Contains( e.Location ) ) {
                        if ( isRadioBox_ ) {
                            setCheck( true );
                        } else {
                            setCheck( !checked_ );
                        }
                    }
                    Refresh();
                }
                Capture = false;
            }
        }
        protected override void OnMouseCaptureChanged( EventArgs e ) {
            press_ = false;
            Refresh();
            base.OnMouseCaptureChanged( e );
        }

        /// <summary>
        /// Example with TextAlign Right, a 100x30 rectangle at 0,0, a 16x16 box, text measured as
        /// 50x14 and checkInterval 4: the box goes to (0,7) and the text to (20,8). Left puts the
        /// box against the right edge and the text at the left. Top stacks the text above the box
        /// and Bottom the box above the text, both centred horizontally with the gap between them.
        /// </summary>
        protected override void OnPaintFullImage( Graphics g, Rectangle rec ) {
            var crec = rec;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            Rectangle imgrec = new Rectangle();
            Rectangle txtrec = new Rectangle();
            // Before resources are initialised, a 40x40 placeholder box size is used, so the
            // layout does not read boxImgs_.
            if ( PSResource.Initialized ) {
                imgrec.Size = boxImgs_[0].Rect.Size;
            } else {
                imgrec.Size = new Size( 40, 40 );
            }
            // The text size is rounded up to whole pixels; with no font or with empty text it
            // stays 0x0, and the box alone is placed.
            if ( Font != null && !String.IsNullOrEmpty( Text ) ) {
                var sz = g.MeasureString( Text, Font );
                txtrec.Width = ( int )Math.Ceiling( sz.Width );
                txtrec.Height = ( int )Math.Ceiling( sz.Height );
            }

            switch ( TextAlign ) {
                case CheckBoxTextAlign.Left:
                    imgrec.X = crec.Right - imgrec.Width;
                    imgrec.Y = crec.Top + ( crec.Height - imgrec.Height ) / 2;


                    txtrec.X = crec.Left;
                    txtrec.Y = crec.Top + ( crec.Height - txtrec.Height ) / 2;


                    break;
                case CheckBoxTextAlign.Right:
                    imgrec.X = crec.Left;
                    imgrec.Y = crec.Top + ( crec.Height - imgrec.Height ) / 2;

                    txtrec.X = crec.Left + imgrec.Width + checkInterval_;
                    txtrec.Y = crec.Top + ( crec.Height - txtrec.Height ) / 2;

                    break;
                case CheckBoxTextAlign.Top:
                    imgrec.X = crec.Left + ( crec.Width - imgrec.Width ) / 2;
                    imgrec.Y = crec.Top + checkInterval_ + txtrec.Height;

                    txtrec.X = crec.Left + ( crec.Width - txtrec.Width ) / 2;
                    txtrec.Y = crec.Top;

                    break;
                case CheckBoxTextAlign.Bottom:
                    imgrec.X = crec.Left + ( crec.Width - imgrec.Width ) / 2;
                    imgrec.Y = crec.Top;

                    txtrec.X = crec.Left + ( crec.Width - txtrec.Width ) / 2;
                    txtrec.Y = imgrec.Bottom + checkInterval_;

                    break;
            }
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
            if ( !Checked ) {
                GraphicsLib.DrawImage( g, imgrec, boxImgs_[index] );
            } else {
                GraphicsLib.DrawImage( g, imgrec, checkImgs_[index] );
            }
            if ( Font != null ) {
                g.DrawString( Text, Font, textBrushes_[index], txtrec );
            }
        }
        /// <summary>
        /// Acts only on an actual change; the other radio boxes are cleared before the event fires,
        /// so handlers see the whole group already updated.
        /// </summary>
        void setCheck( bool check ) {
            if ( check != checked_ ) {
                checked_ = check;
                if ( isRadioBox_ ) {
                    if ( check ) {
                        uncheckOtherRadioBox();
                    }
                }
                if ( CheckStateChanged != null ) {
                    CheckStateChanged.Invoke( this, EventArgs.Empty );
                }
                Refresh();
            }
        }
        /// <summary>
        /// Every PSRadioBox under the same parent is cleared by writing its field directly, so
        /// those controls repaint but raise no CheckStateChanged.
        /// </summary>
        void uncheckOtherRadioBox() {
            if ( Parent != null ) {
                foreach ( Control con in Parent.Controls ) {
                    if ( con is PSRadioBox && con != this ) {
                        ( ( PSRadioBox )con ).checked_ = false;
                        con.Refresh();
                    }
                }
            }
        }
    }
    #endregion
    #region PSCheckBox
    public class PSCheckBox : PSCheckBoxBase {
        public PSCheckBox() : base( false ) { }
    }
    #endregion
    #region PSRadioBox
    public class PSRadioBox : PSCheckBoxBase {
        public PSRadioBox() : base( true ) { }
    }
    #endregion
}
