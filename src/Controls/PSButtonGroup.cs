/*
 * Draws a group of image buttons described by a resource control and turns mouse input into hover,
 * press and click state. SetButtons builds one ButtonData per sub-control and sizes the control to
 * the resource. The mouse handlers update the buttons' Hilite and Press flags and repaint, and a
 * left release over a pressed button calls the OnButtonClicked hook. OnPaint draws the background
 * image, then every visible button's resting stage, then every visible button's overlay stage
 * followed by the OnPaintButtonFace hook. Subclasses supply the resource through SetButtons and
 * override the two hooks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Controls {
	internal partial class PSButtonGroup : Control {
		ResControl			baseCtrl_;
		ImageElement		bkgndImg_;
		List<ButtonData>	buttons_ = new List<ButtonData>();
		IContainer			components;

		/// <summary>
		/// The control never takes focus or a tab stop. Double buffering, painting only in WM_PAINT
		/// and the empty OnPaintBackground together leave all painting, background included, to
		/// OnPaint.
		/// </summary>
		public PSButtonGroup() {
			InitializeComponent();
			SetStyle( ControlStyles.Selectable, false );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			this.DoubleBuffered	= true;
			this.TabStop = false;
		}
		protected ResControl BaseControl { get { return baseCtrl_; } }

		protected void SetButtons( ResControl ctrl ) {
			// Passing the control that is already applied does nothing, so the buttons are not
			// rebuilt and their flags are kept.
			if( baseCtrl_ != ctrl ) {
				ImageElement bkgnd = ctrl.GetImage( "bkgnd" );
				List<ButtonData> l = new List<ButtonData>();
				foreach( ResControl r in ctrl.GetSubControls() ) {
					l.Add( new ButtonData( this, r ) );
				}
				// The control, background and list are replaced after the list is built, so a
				// failure while building a button leaves the old ones in place.
				baseCtrl_ = ctrl;
				bkgndImg_ = bkgnd;
				buttons_ = l;
				// The control takes the resource's size but keeps its current position.
				this.Size = ctrl.Bounds.Size;
			}
		}
		
		#region パブリック関数
		/// <summary>チェック状態を設定します</summary>
		/// <param name="id">ボタンのＩＤ</param>
		/// <param name="chk">チェック状態</param>
		/// <returns>true:成功 false:ボタンが見つからなかった</returns>
		public bool SetCheck( string id, bool chk ) {
			return SetCheck( id, chk, true );
		}
		/// <summary>チェック状態を設定します</summary>
		/// <param name="id">ボタンのＩＤ</param>
		/// <param name="chk">チェック状態</param>
		/// <param name="refresh">true:再描画を行う</param>
		/// <returns>true:成功 false:ボタンが見つからなかった</returns>
		public bool SetCheck( string id, bool chk, bool refresh ) {
			// Matching is by ID and stops at the first button with that ID. False comes back both
			// when no button matches and when the button already has the requested state; only a
			// real change returns true and refreshes.
			foreach( ButtonData bd in buttons_ ) {
				if( bd.ID == id ) {
					if( bd.Checked != chk ) {
						bd.Checked = chk;
						if( refresh ) { Refresh(); }
						return true;
					}
					return false;
				}
			}
			return false;
		}
		/// <summary>有効・無効を取得します</summary>
		/// <param name="id">ボタンのＩＤ</param>
		/// <returns>指定したボタンの有効無効の状態</returns>
		public bool GetButtonEnable( string id ) {
			// An unknown ID reads as disabled.
			foreach( ButtonData bd in buttons_ ) {
				if( bd.ID == id ) {
					return bd.Enabled;
				}
			}
			return false;
		}
		/// <summary>有効・無効を設定します</summary>
		/// <param name="id">ボタンのＩＤ</param>
		/// <param name="ena">true:有効 false:無効</param>
		/// <returns>true:成功 false:ボタンが見つからなかった</returns>
		public bool SetButtonEnable( string id, bool ena ) {
			return SetButtonEnable( id, ena, true );
		}
		/// <summary>有効・無効を設定します</summary>
		/// <param name="id">ボタンのＩＤ</param>
		/// <param name="ena">true:有効 false:無効</param>
		/// <param name="refresh">true:再描画を行う</param>
		/// <returns>true:成功 false:ボタンが見つからなかった</returns>
		public bool SetButtonEnable( string id, bool ena, bool refresh ) {
			foreach( ButtonData bd in buttons_ ) {
				if( bd.ID == id ) {
					// While the group is disabled every button reads disabled, so the flag is
					// stored whatever it reads.
					if( bd.Enabled != ena || !Enabled ) {
						bd.Enabled = ena;
						if( refresh ) { Refresh(); }
						return true;
					}
					return false;
				}
			}
			return false;
		}
		#endregion

		#region プロテクテッド関数
		/// <summary>
		/// Returns the first button in list order whose bounds contain the point, or null over
		/// empty space. Visible and Enabled are not checked here.
		/// </summary>
		protected ButtonData GetPosButton( Point pos ) {
			foreach( ButtonData bd in buttons_ ) {
				if( bd.Bounds.Contains( pos ) ) {
					return bd;
				}
			}
			return null;
		}
		#endregion

		#region オーバーライトされたコール バック
		protected override void OnMove( EventArgs e ) {
			base.OnMove( e );
			Refresh();
		}
		protected override void OnPaintBackground( PaintEventArgs e ) {
		}
		protected override void OnPaint( PaintEventArgs e ) {
			if( this.DesignMode ) {
				if ( this.Font != null ) {
					// In the designer no resource images are drawn; the control shows its back
					// colour and a fixed caption instead.
					e.Graphics.FillRectangle( new SolidBrush( this.BackColor ), this.ClientRectangle );
					e.Graphics.DrawString( "ButtonGroup", this.Font, new SolidBrush( this.ForeColor ), new Point( 0, 0 ) );
				}
			} else {
				// The two passes put every press or hilite image and every label above all resting
				// images. OnPaintButtonFace runs after each button's overlay, so subclass drawing
				// lands on top of it.
				GraphicsLib.DrawImage( e.Graphics, this.ClientRectangle, bkgndImg_ );
				foreach( ButtonData bd in buttons_ ) {
					if( bd.Visible ) {
						bd.Draw( e.Graphics, 0 );
					}
				}
				foreach( ButtonData bd in buttons_ ) {
					if( bd.Visible ) {
						bd.Draw( e.Graphics, 1 );
						OnPaintButtonFace( e.Graphics, bd );
					}
				}
			}
		}

		protected virtual void OnPaintButtonFace( Graphics g, ButtonData butData ) {
		}
		#endregion

		#region オーバーライトされたイベント処理
		private void ButtonGroup_MouseDown( object sender, MouseEventArgs e ) {
			bool refresh = false;
			ButtonData d;
			d = GetPosButton( e.Location );
			if( d != null && d.Visible && d.Enabled ) {
				// Only the left button presses. Any other mouse button over a button that is
				// already pressed clears its Press flag.
				bool prs = e.Button == MouseButtons.Left;
				if( d.Press != prs ) {
					d.Press = prs;
					refresh = true;
				}
			}
			if( refresh ) {
				Refresh();
				// Capture is taken only when the press state changed, so the matching MouseUp
				// reaches this control even if the pointer has left it.
				this.Capture = true;
			}
		}

		private void ButtonGroup_MouseUp( object sender, MouseEventArgs e ) {
			// Every Press flag is cleared on release. A click is raised only for a button that was
			// pressed, is under the pointer, is still visible and enabled, and was released with
			// the left button. Example: pressing "close" and releasing outside it clears the press
			// and raises nothing.
			this.Capture = false;
			bool refresh = false;
			ButtonData	pressBut = null;
			foreach( ButtonData bd in buttons_ ) {
				if( bd.Bounds.Contains( e.Location ) && bd.Visible && bd.Enabled && e.Button == MouseButtons.Left && bd.Press ) {
					pressBut = bd;
				}
				if( bd.Press ) {
					bd.Press = false;
					refresh = true;
				}
			}
			// The repaint happens before the hook, so the released look is drawn before click
			// handling runs.
			if( refresh ) {
				Refresh();
			}
			if( pressBut != null ) {
				OnButtonClicked( pressBut.ID );
			}
		}
		protected virtual void OnButtonClicked( string id ) {
		}
		private void ButtonGroup_MouseEnter( object sender, EventArgs e ) {
		}

		private void ButtonGroup_MouseLeave( object sender, EventArgs e ) {
			// While the mouse is captured during a press, leaving the control keeps the highlight.
			if( ! Capture ) {
				bool refresh = false;
				foreach( ButtonData bd in buttons_ ) {
					if( bd.Hilite ) {
						bd.Hilite = false;
						refresh = true;
					}
				}
				if( refresh ) {
					Refresh();
				}
			}
		}

		private void ButtonGroup_MouseMove( object sender, MouseEventArgs e ) {
			bool	refresh = false;
			// Each button under the pointer gains Hilite if it is visible and enabled, and each
			// button away from it loses Hilite. One Refresh covers all the changes.
			foreach( ButtonData bd in buttons_ ) {
				if( bd.Bounds.Contains( e.Location ) ) {
					if( bd.Visible && bd.Enabled && !bd.Hilite ) {
						bd.Hilite = true;
						refresh = true;
					}
				} else {
					if( bd.Hilite ) {
						bd.Hilite = false;
						refresh = true;
					}
				}
			}
			if( refresh ) {
				Refresh();
			}
		}
		#endregion

		protected override void Dispose( bool disposing ) {
			if( disposing && ( components != null ) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Wires the mouse handlers. The size set here holds only until SetButtons applies a
		/// resource size.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// ButtonGroup
			// 
			this.Name = "ButtonGroup";
			this.Size = new System.Drawing.Size(161, 73);
			this.MouseLeave += new System.EventHandler(this.ButtonGroup_MouseLeave);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ButtonGroup_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ButtonGroup_MouseDown);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ButtonGroup_MouseUp);
			this.MouseEnter += new System.EventHandler(this.ButtonGroup_MouseEnter);
			this.ResumeLayout(false);
		}
	}
}
