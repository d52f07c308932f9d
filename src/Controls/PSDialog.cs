/*
 * Borderless WinForms dialog base that paints a resource-supplied frame image stretched to its
 * size, draws the title text, and turns keys, raw input and app commands into PSCommands through a
 * CommandParser. Commands bubble from the active control up its parents, then to the dialog, which
 * supplies arrow-key focus movement and close/cancel handling. Before display, ShowDialog freezes
 * layout: Freeze records the client rectangle as base bounds and freezes direct freezable
 * children, and FreezeBounds rescales Bounds around their centre. Afterwards OnResize rebuilds the
 * background bitmap and title font from Width / BaseBounds.Width and lets FreezeLayoutEngine
 * reposition children. The parser only exists after Load, so input handling depends on Load having
 * run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using daldenia.PSResourceLib.Controls.Design;
using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Controls {
	/// <summary>
	/// System Dialog に相当する基底クラス
	/// </summary>
	[ToolboxItem( false )]
	public class PSDialog : Form, IBackgroundPainter, IPSCommandReceiver, IPSFreezableContainer, IPSFreezableObject {
		/// <summary>
		/// Close button size in pixels at design ratio 1; the DesignTimeLayoutRatio setter
		/// multiplies these by the new ratio.
		/// </summary>
		private const int DEFAULT_CLOSE_BUTTON_CX	= 48;
		private const int DEFAULT_CLOSE_BUTTON_CY	= 48;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// 閉じるボタン
		/// </summary>
		protected PSImageButton dlgCloseButton;
		/// <summary>
		/// Zero means never assigned; the DesignTimeLayoutRatio getter then reports 1.
		/// </summary>
		private float	designTimeLayoutRatio_	= 0;
		/// <summary>
		/// Whether Load and FormClosed report this dialog to PSAppForm; each ShowDialog overload
		/// sets it before showing.
		/// </summary>
		private bool	lockDialog_				= true;
		/// <summary>
		/// Created in PSDialog_Load outside design mode; every command it produces is passed to
		/// RaiseCommand.
		/// </summary>
		private CommandParser	cmdParser_;
		/// <summary>
		/// Frame image from the "Dialog" resource; its Margin, scaled, is the padding for the
		/// stretched background, and its top margin sets the title strip height.
		/// </summary>
		private ImageElement	dialogFrameImg_;
		/// <summary>
		/// Rebuilt on each frozen resize and painted by OnPaintBackground and PaintBackground; this
		/// dialog disposes it.
		/// </summary>
		private Image			bkgndImg_;
		private PSFont			titleFont_;
		/// <summary>
		/// Unscaled title font; titleFont_ is always recomputed from it, so repeated resizes do not
		/// compound the scaling.
		/// </summary>
		private PSFont			orgTitleFont_;
		private Brush			titleBrush_;
		/// <summary>
		/// Added to the close button position in OnResize: X relative to the right client edge, Y
		/// from the top.
		/// </summary>
		private Point			closeButtonOffset_;
		private StringFormat	titleFormat_;
		/// <summary>
		/// Holds the base bounds and size ratio, and repositions frozen children on resize.
		/// </summary>
		private FreezeLayoutEngine freezeLayout_;
		/// <summary>
		/// Backing field for the new Font property, kept apart from Form.Font.
		/// </summary>
		private PSFont			psFont_;
		/// <summary>
		/// dispose
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing ) {
			if( disposing && (components != null) ) {
				components.Dispose();
			}
			// The bitmap and string format are created by this class, so it releases them here.
			if( disposing ) {
				PSTools.SafeDispose( ref bkgndImg_ );
				PSTools.SafeDispose( ref titleFormat_ );
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.dlgCloseButton = new daldenia.PSResourceLib.Controls.PSImageButton();
			this.SuspendLayout();
			// 
			// dlgCloseButton
			// 
			this.dlgCloseButton.BackColor = System.Drawing.Color.Blue;
			this.dlgCloseButton.Location = new System.Drawing.Point( 224, 12 );
			this.dlgCloseButton.Name = "dlgCloseButton";
			this.dlgCloseButton.ResourceName = "Dialog/closeButton";
			this.dlgCloseButton.Selectable = false;
			this.dlgCloseButton.Size = new System.Drawing.Size( 48, 48 );
			this.dlgCloseButton.TabIndex = 0;
			this.dlgCloseButton.Click += new System.EventHandler( this.closeButton_Click );
			// 
			// PSDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size( 284, 263 );
			this.Controls.Add( this.dlgCloseButton );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.Name = "PSDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler( this.PSDialog_Load );
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.PSDialog_FormClosed );
			this.ResumeLayout( false );

		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PSDialog() {
			// The designer layout runs first so dlgCloseButton exists before the layout engine and
			// resources are set up.
			InitializeComponent();

			freezeLayout_ = new FreezeLayoutEngine( this, true );
			dlgCloseButton.Visible = true;
			// In design mode no resources load, so the frame image, title font, brush and format
			// stay null; OnPaintBackground then draws a gray placeholder title strip.
			if( !PSDebug.IsDesignMode ) {
				// リソース情報取得
				ResControl res = PSResource.Instance.GetControl( "Dialog" );
				dialogFrameImg_ = res.GetImage( "bkgnd" );
				titleFont_ = orgTitleFont_ = res.Props.GetFont( "titleFont" );
				titleBrush_ = res.Props.GetBrush( "titleBrush" );
				closeButtonOffset_ = res.Props.GetPoint( "closeButtonOffset" );

				// Title is a single centred line with no mnemonic underline, wrapping or clipping.
				titleFormat_ = new StringFormat();
				titleFormat_.Alignment = StringAlignment.Center;
				titleFormat_.LineAlignment = StringAlignment.Center;
				titleFormat_.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
				titleFormat_.Trimming = StringTrimming.None;
				titleFormat_.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
			}
		}

		/// <summary>
		/// デザインサイズでフリーズ
		/// </summary>
		protected void FreezeBounds() {
			// Uses the application-wide ratio from PSAppForm.ActiveFormRatio.
			FreezeBounds( PSAppForm.ActiveFormRatio );
		}
		/// <summary>
		/// デザインサイズとLayoutサイズによりクライアントサイズを調整しロックします。
		/// </summary>
		/// <param name="sizeRatio">フォーム実サイズ比</param>
		protected void FreezeBounds( float sizeRatio ) {
			// 親のデザインサイズに合わせて設定
			Freeze( DesignTimeLayoutRatio );

			// Example: Bounds 400x300 at (100,100), DesignTimeLayoutRatio 0.5 and sizeRatio 0.75
			// give width 400*2*0.75=600 and height 450, with X = 100+(400-600)/2 = 0 and Y =
			// 100+(300-450)/2 = 25, so the centre stays fixed.
			if( DesignTimeLayoutRatio != 1 || sizeRatio != 1 ) {
				Rectangle baseRec = Bounds;
				Rectangle newRec = new Rectangle();
				newRec.Width = (int)( baseRec.Width * ( 1f / DesignTimeLayoutRatio ) * sizeRatio );
				newRec.Height = (int)( baseRec.Height * ( 1f / DesignTimeLayoutRatio ) * sizeRatio );
				newRec.X = baseRec.X + ( baseRec.Width - newRec.Width ) / 2;
				newRec.Y = baseRec.Y + ( baseRec.Height - newRec.Height ) / 2;
				Bounds = newRec;
			}
		}

		/// <summary>
		/// デザイン時の基準倍数
		/// </summary>
		[DefaultValue( 1f )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[Browsable( true )]
		public float DesignTimeLayoutRatio {
			get {
				return designTimeLayoutRatio_ == 0 ? 1f : designTimeLayoutRatio_;
			}
			set {
				// Once frozen, the layout engine has already captured the ratio.
				if( Freezed ) {
					throw new InvalidOperationException();
				}
				// At run time the ratio may only be set before the window handle exists.
				if( !PSDebug.IsDesignMode && Created ) {
					throw new InvalidOperationException();
				}
				// Accepted range is above 0.1 up to 1; exactly 0.1 is rejected.
				if( value <= 0.1 || 1 < value ) {
					throw new ArgumentException();
				}
				// At run time only the first assignment takes effect; a later value is ignored
				// without error.
				if( PSDebug.IsDesignMode || designTimeLayoutRatio_ == 0 ) {
					if( value != designTimeLayoutRatio_ ) {
						float beforeRatio = designTimeLayoutRatio_;
						if( beforeRatio == 0 ) beforeRatio = 1f;

						designTimeLayoutRatio_ = value;

						// closeButtonを更新する
						Size closeBtnSize = new Size( (int)( DEFAULT_CLOSE_BUTTON_CX * value ), (int)( DEFAULT_CLOSE_BUTTON_CY * value ) );
						dlgCloseButton.Bounds = new Rectangle( ClientSize.Width - closeBtnSize.Width, 0,
													closeBtnSize.Width, closeBtnSize.Height );

						// ChangeDesignRatio acts as a one-shot request and is cleared after this
						// block.
						if( PSDebug.IsDesignMode && ChangeDesignRatio ) {
							if( beforeRatio > 0 && Created ) {
								string msg = "コントロールを更新しますか？";
								if( System.Windows.Forms.MessageBox.Show( msg , "",
										System.Windows.Forms.MessageBoxButtons.YesNo,
										System.Windows.Forms.MessageBoxIcon.Question,
										System.Windows.Forms.MessageBoxDefaultButton.Button2 )
										== System.Windows.Forms.DialogResult.Yes ) {

									// Scale relative to the previous ratio, e.g. going from 0.5 to
									// 0.75 scales children and the dialog by 1.5.
									float ratio = value / beforeRatio;

									scaleChildrens( this.Controls, ratio );
									Size = new Size( (int)( Width * ratio ), (int)( Height * ratio ) );
								}
							}
							ChangeDesignRatio = false;
							Refresh();
						}
					}
				}
			}
		}
		/// <summary>
		/// 元になるControlSizeRatioの変更時にSizeを強制修正
		/// </summary>
		[DefaultValue( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public bool ChangeDesignRatio {
			get;set;
		}

		/// <summary>
		/// Recursively scales the bounds, and the font of any PSControl, of every control except
		/// the close button; nested children are scaled before their parent's own bounds.
		/// </summary>
		private void scaleChildrens( System.Windows.Forms.Control.ControlCollection ctrls, float r ) {
			if( ctrls != null ) {
				foreach( Control ctrl in ctrls ) {
					// 拡大縮小しないボタンが特殊
					if( ctrl != dlgCloseButton ) {
						// 子コントロールがあれば再帰
						if( ctrl.Controls != null && ctrl.Controls.Count > 0 ) {
							scaleChildrens( ctrl.Controls, r );
						}
						if( ctrl is PSControl ) {
							PSControl psCtrl = ctrl as PSControl;
							if( psCtrl.Font != null ) {
								psCtrl.Font = new PSFont( psCtrl.Font, psCtrl.Font.Size * r );
							}
						}
						ctrl.Bounds = RectangleExtensions.Multiply( ctrl.Bounds, r );
					}
				}
			}
		}

		#region -----

		/// <summary>
		/// Form
		/// </summary>
		protected override CreateParams CreateParams {
			get {
				// Adds the Win32 CS_PARENTDC class style to the window class.
				const int CS_PARENTDC = 0x80;
				CreateParams cp;
				cp	= base.CreateParams;
				cp.ClassStyle |= CS_PARENTDC;
				return cp;
			}
		}

		/// <summary>
		/// このフォームをモードレス ダイアログ ボックスとして表示します。
		/// </summary>
		/// <returns>
		/// ボックスの戻り値で、フォームが closed のときに返される DialogResult の値。
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException"><see cref="P:System.Windows.Forms.Form.Visible"/> には、 true が設定されます。</exception>
		/// <exception cref="T:System.InvalidOperationException">クローンではないスレッドの現在のスレッドで <see cref="M:System.Windows.Forms.Control.Handle"/> を呼び出すことができます。</exception>
		/// <exception cref="T:System.ArgumentException">ウィンドウ ハンドルと既存の最上位ウィンドウが同じです。</exception>
		/// <exception cref="T:System.ComponentModel.Win32Exception">ウィンドウ ハンドルは作成されていません。</exception>
		public DialogResult ShowDialog() {
			 // These overloads hide Form.ShowDialog, so a call through a Form-typed reference
			 // skips the freeze and lock handling.
			 return ShowDialog( true );
		}
		/// <summary>
		/// 指定したオーナーを持つダイアログ ボックスとしてこのフォームを表示します。
		/// </summary>
		/// <param name="owner">このフォームをモーダルで表示する最上位ウィンドウを表す <see cref="T:System.Windows.Forms.IWin32Window"/> 実装。</param>
		/// <returns>
		/// ボックスの戻り値で、フォームが closed のときに返される <see cref="T:System.Windows.Forms.DialogResult"/> の値。
		/// </returns>
		/// <exception cref="T:System.InvalidOperationException"><see cref="P:System.Windows.Forms.Form.Visible"/> には、 true が設定されます。</exception>
		/// <exception cref="T:System.InvalidOperationException">クローンではないスレッドの現在のスレッドで <see cref="M:System.Windows.Forms.Control.Handle"/> を呼び出すことができます。</exception>
		/// <exception cref="T:System.ArgumentException">ウィンドウ ハンドルと既存の最上位ウィンドウが同じです。</exception>
		/// <exception cref="T:System.ComponentModel.Win32Exception">ウィンドウ ハンドルは作成されていません。</exception>
		public DialogResult ShowDialog( IWin32Window owner ) {
			return ShowDialog( owner, true );
		}
		/// <summary>
		/// ロック状態を指定して表示
		/// </summary>
		/// <param name="lockDialog"></param>
		/// <returns></returns>
		public DialogResult ShowDialog( bool lockDialog ) {
			return ShowDialog( null, lockDialog );
		}
		/// <summary>
		/// ロック状態を指定して表示
		/// </summary>
		/// <param name="owner"></param>
		/// <param name="lockDialog"></param>
		/// <returns></returns>
		public DialogResult ShowDialog( IWin32Window owner, bool lockDialog ) {
			// Freezes only once; showing the dialog again keeps the earlier base bounds.
			if( !Freezed ) {
				FreezeBounds();
			}

			// Set before base.ShowDialog because Load and FormClosed read it.
			this.lockDialog_ = lockDialog;
			return base.ShowDialog( owner );
		}

		/// <summary>
		/// 表示時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PSDialog_Load( object sender, EventArgs e ) {
			// コマンドパーサー
			if( !this.DesignMode ) {
				// Commands from the parser enter the same bubbling path as RaiseCommand.
				cmdParser_ = new CommandParser( false, this, new PSCommandHandler( cmd => RaiseCommand( cmd ) ) );
			}

			if( this.lockDialog_ ) {
				// Reported only when locked; FormClosed makes the matching DialogClosed call.
				PSAppForm.DialogShown( this );
			}
			ImeMode = ImeMode.Disable;
		}

		/// <summary>
		/// クローズ時
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PSDialog_FormClosed( object sender, FormClosedEventArgs e ) {
			if( lockDialog_ ) {
				PSAppForm.DialogClosed( this );
			}
		}
		#endregion


		#region ---- サブダイアログ ----

		/// <summary>
		/// サブダイアログを指定してサブダイアログを表示します。
		/// </summary>
		/// <param name="dlg"></param>
		/// <returns></returns>
		public DialogResult ShowSubDialog( Form dlg ) {
			// dlg is typed Form, so this binds to Form.ShowDialog even for a PSDialog, bypassing
			// the freezing overloads above.
			return dlg.ShowDialog();
		}
		#endregion


		#region ---- フォント情報 ----

		/// <summary>
		/// フォント
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
		[Editor( typeof( PSFontEditor ), typeof( UITypeEditor ) )]
		[Browsable( true )]
		public new PSFont Font {
			get {
				return psFont_;
			}
			set {
				psFont_ = value;
				// Raises FontChanged without passing the value to the base Form.Font.
				OnFontChanged( EventArgs.Empty );
			}
		}
		#endregion


		#region ---- Input Command ---

		/// <summary>
		/// キー処理をPSCommandで包くる
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		protected override bool ProcessCmdKey( ref Message msg, Keys key ) {
			// Keyコードで見てるので横取り
			if( msg.Msg == WinAPI.WM_KEYDOWN ) {
				PSDebug.Log( "PSAppForm::ProcessCmdKey    " + msg.Msg + "  " + key );

				// Consumes the key when the parser turns it into a handled command; otherwise
				// normal key processing continues.
				if( cmdParser_.ProcessKeyDown( key ) ) // コマンド変換
					return true;
			}
			return base.ProcessCmdKey(ref msg, key);
		}

		/// <summary>
		/// Affects the message before it is sent to the destination window.
		/// </summary>
		/// <param name="m"></param>
		protected override void WndProc( ref Message m ) {
			const int WM_INPUT = 0xFF;
			switch( m.Msg ) {

			// 入力メッセージの処理
			case WM_INPUT:
				// Only the active dialog handles raw input; otherwise default processing runs.
				if( ActiveForm != this ) break;
				// Low byte of wParam is the raw input code, passed with the raw input handle in
				// lParam.
				int key = m.WParam.ToInt32() & 0xff;
				cmdParser_.ProcessInput( key, m.LParam );
				return;

			// タイトルバーのダブルクリックを無効化
			case WinAPI.WM_NCLBUTTONDBLCLK:
				// Without a maximize box the double-click is swallowed, so the window cannot be
				// maximized that way.
				if( !this.MaximizeBox ) {
					return;
				}
				break;

			case WinAPI.WM_APPCOMMAND:
				// AppCommandを横取り
				if( ActiveForm == this ) {
					// Extracts the app command from the high word of lParam, masking off the
					// device bits, and returns without default processing.
					cmdParser_.ProcessAppCommand( (m.LParam.ToInt32() >> 16) & 0xfff );
					return;
				}
				break;
			}

			base.WndProc( ref m );

			// ドラッグ移動補正
			if( m.Msg == WinAPI.WM_NCHITTEST && m.Result == WinAPI.HTCLIENT ) {
				m.Result = WinAPI.HTCAPTION;
			}
		}

		/// <summary>
		/// PSCommandにて受ける
		/// </summary>
		public bool RaiseCommand( PSCommands cmd ) {
			PSCommandEventArgs e = new PSCommandEventArgs();
			e.Command = cmd;
			if( ProcessPSCommand( e ) ) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// PSCommandEvaluationreceiverの処理
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		public bool ProcessPSCommand( PSCommandEventArgs args ) {
			PSCommands cmd = args.Command;
			PSDebug.Log( "PSDialog.ProcessPSCommand  {0}", cmd.ToString() );

			// アクティブコントロールからParentに向かってPSCommandReceiverであれば中継
			Control ctrl;
			// Walks from the active control up its parents, stopping at the dialog and skipping
			// hidden or disabled receivers: Done returns true, StopEvent returns false without
			// dialog handling, Pass continues upward.
			for( ctrl = ActiveControl; ctrl != null && ctrl != this; ctrl = ctrl.Parent ) {

				// 非表示・非有効はスルー
				if( ctrl is IPSCommandReceiver && ctrl.Visible && ctrl.Enabled ) {
					PSCommandResult psRet = ((IPSCommandReceiver)ctrl).OnPSCommand( args );
					if( psRet == PSCommandResult.Done ) {
						return true;
					}else if( psRet == PSCommandResult.StopEvent ) {
						return false;
					}
				}
			}
			// The dialog's own handler runs next; the built-in defaults apply only when it returns
			// Pass.
			PSCommandResult fmRet = OnPSCommand( args );
			if( fmRet == PSCommandResult.Pass ) {
				switch( cmd ) {
				// 方向キーによるFocus移動
				case PSCommands.Right:
				case PSCommands.Left:
				case PSCommands.Down:
				case PSCommands.Up:
					OnMoveFocus( cmd );
					return true;
				case PSCommands.Close:
				case PSCommands.Cancel:
					// Close and Cancel both close with a Cancel result; the close button reaches
					// here through RaiseCommand(Close).
					this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
					this.Close();
					return true;
				}
			}
			// Any other command counts as handled only if the dialog's handler returned Done.
			return fmRet == PSCommandResult.Done;
		}
		/// <summary>
		/// Focus移動
		/// </summary>
		/// <param name="cmd"></param>
		protected virtual void OnMoveFocus( PSCommands cmd ) {
			FocusSelectResult ret;
			// When the selector yields a new control, a subclass can veto the move by returning
			// true from FocusControlChanging.
			if( FocusSelector.SelectNextFocusControl( this, cmd, out ret ) ) {
				if( ret.NewFocusControl != null ) {
					if( !FocusControlChanging( ret.OldFocusControl, ret.NewFocusControl ) ) {
						ret.NewFocusControl.Focus();
					}
				}
			}
		}

		/// <summary>
		/// 大本のフォームの Focusｺﾝﾄﾛｰﾙが変更される/変更後
		/// </summary>
		/// <param name="oldFocusControl"></param>
		/// <param name="newFocucsControl"></param>
		/// <returns></returns>
		protected virtual bool FocusControlChanging( Control oldFocusControl, Control newFocucsControl ) { return false; }

		/// <summary>
		/// PSCommandEvaluation
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		public virtual PSCommandResult OnPSCommand( PSCommandEventArgs e ) {
			return OnPSCommand( e.Command );
		}
		/// <summary>
		/// PSCommandEvaluation
		/// </summary>
		/// <param name="cmd"></param>
		/// <returns></returns>
		public virtual PSCommandResult OnPSCommand( PSCommands cmd ) {
			// Default Pass lets ProcessPSCommand apply its built-in focus and close handling.
			return PSCommandResult.Pass;
		}
		#endregion

		#region ---- 画面描画 ----

		/// <summary>
		/// サイズ変更処理
		/// </summary>
		protected override void OnResize( EventArgs e ) {
			base.OnResize( e );

			if( !PSDebug.IsDesignMode && Freezed ) {
				// Example: base width 400 and current Width 600 give 1.5, which scales frame
				// margins, title font and child layout.
				float sizeRatio = (float)Width / BaseBounds.Width;		// 比率

				// フレーム画像にあわせて拡大画像を生成
				if( dialogFrameImg_ != null ) {

					// 背景画像生成
					if( bkgndImg_ != null ) { bkgndImg_.Dispose(); }
					// Full-size 24-bit bitmap rebuilt on each resize; the previous one is disposed
					// just above.
					bkgndImg_ = new Bitmap( Width, Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb );

					using( Graphics g1 = Graphics.FromImage( bkgndImg_ ) ) {
						// 拡大比にあわせて
						Padding padding = dialogFrameImg_.Margin.Multiply( sizeRatio );
						GraphicsLib.DrawImage( g1, ClientRectangle, dialogFrameImg_, padding );
					}
				}

				// フォント
				titleFont_ = new PSFont( orgTitleFont_, orgTitleFont_.Size * sizeRatio );
				if( freezeLayout_ != null ) {
					// The engine repositions frozen children from origin (0,0) while window
					// updates are locked.
					using( new WindowUpdateLock( this ) ) {
						freezeLayout_.OnResize( new Point( 0, 0 ), sizeRatio );
					}
				}
			}

			// サイズ継続する処理
			dlgCloseButton.Location = new Point( ClientRectangle.Right - dlgCloseButton.Width + closeButtonOffset_.X, closeButtonOffset_.Y );
		}

		/// <summary>
		/// 背景描写
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaintBackground( PaintEventArgs e ) {
			// The bitmap exists only after a frozen resize with a frame image loaded.
			if( bkgndImg_ != null ) {
				e.Graphics.DrawImage( bkgndImg_, 0, 0 );
			}else {
				base.OnPaintBackground( e );

				if( PSDebug.IsDesignMode ) {
					// タイトル領域を描画する
					Rectangle rec = ClientRectangle;
					// Placeholder title strip is 96 pixels at ratio 1, scaled by
					// DesignTimeLayoutRatio.
					rec.Height = (int)( 96 * DesignTimeLayoutRatio );
					e.Graphics.FillRectangle( Brushes.LightGray, rec );
				}
			}
		}
		/// <summary>
		/// Paint
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint( PaintEventArgs e ) {
			if( PSResource.Initialized && !string.IsNullOrEmpty( Text ) ) {
				Graphics g = e.Graphics;
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

				// Title strip height is the frame's top margin times SizeRatio.
				Rectangle r = ClientRectangle; r.Height = (int)( dialogFrameImg_.Margin.Top * SizeRatio );
				g.DrawString( Text, titleFont_, titleBrush_, r, titleFormat_ );
			}
		}
		/// <summary>
		/// 背景描写
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rec"></param>
		/// <returns></returns>
		public bool PaintBackground( Graphics g, Rectangle rec ) {
			// デザインモードで背景がNULLになるエラー逃げ
			if( !DesignMode ) {
				if( bkgndImg_ != null ) { // クリックされた時のCapture解除で背景がNULLでエラーになるのを黙らせる
					// Draws the part of the background that lies under rec at the graphics origin;
					// the method returns true whether or not anything was drawn.
					g.DrawImage( bkgndImg_, 0, 0, rec, GraphicsUnit.Pixel );
				}
			}
			return true;
		}

		#endregion


		#region ウィンドウイベント

		private void closeButton_Click( object sender, EventArgs e ) {
			// The close button takes the same path as a Close command.
			RaiseCommand( PSCommands.Close );
		}
		#endregion

		/// <summary>
		/// Offset
		/// </summary>
		public Size RatioOffset {
			get {
				return new Size(0, 0);
			}
		}

		/// <summary>
		/// Freezed
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
		public bool Freezed {
			// Set only by Freeze and never cleared.
			get;private set;
		}
		/// <summary>
		/// SizeRatio
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public float SizeRatio {
			get {
				// Before the layout engine exists the design ratio is reported.
				if( freezeLayout_ == null ) {
					return DesignTimeLayoutRatio;
				}
				return freezeLayout_.SizeRatio;
			}
			set {
				if( freezeLayout_ != null ) {
					// Ignored while no layout engine exists.
					freezeLayout_.SizeRatio = value;
				}
			}
		}

		/// <summary>
		/// BaseBounds
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public Rectangle BaseBounds {
			get {
				// Before freezing this is the live Bounds; afterwards the client rectangle Freeze
				// recorded. The setter always throws.
				if( !Freezed ) {
					return Bounds;
				}
				return freezeLayout_.BaseBounds;
			}
			set {
				throw new NotSupportedException();
			}
		}
		/// <summary>
		/// RatioOffsetを取得し、FreezeLayoutを使用して、リサイズレイアウトを初期化
		/// </summary>
		/// <param name="sizeRatio"></param>
		public void Freeze( float sizeRatio ) {
			// Records the ratio and client rectangle and clears previously frozen objects before
			// re-registering, so repeated calls do not duplicate entries.
			freezeLayout_.SizeRatio = sizeRatio;
			freezeLayout_.BaseBounds = ClientRectangle;
			freezeLayout_.ResetFreezedObjects();

			// Only direct children are visited; each IPSFreezableObject is frozen with the same
			// ratio and registered for resize layout.
			foreach( System.Windows.Forms.Control ctrl in Controls ) {
				if( ctrl is IPSFreezableObject ) {
					IPSFreezableObject fr = ctrl as IPSFreezableObject;
					fr.Freeze( sizeRatio );
					freezeLayout_.AddFreezedObject( fr );
				}
			}

			Freezed = true;
		}
	}
}
