/*
 * Holds the images, label and interaction flags of one button in a PSButtonGroup, and paints that
 * button in two stages. The constructor reads everything from the button's ResControl and fills in
 * fallbacks for optional images. The owning group sets Hilite, Press, Checked, Enabled and Visible
 * from its mouse handlers and public methods. It then calls Draw with stage 0 for every visible
 * button before calling it with stage 1 for every visible button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Controls {
	internal partial class PSButtonGroup : Control {
		protected class ButtonData {
			private enum ButtonType {
				Normal,
				Check,
			}
			PSButtonGroup	owner_;
			ResControl		res_;
			ButtonType		type_;
			ImageElement	nrm_;
			ImageElement	hil_;
			ImageElement	prs_;
			ImageElement	dis_;
			ImageElement	chk_;
			ImageElement	chkhil_;
			ImageElement	chkprs_;
			ImageElement	chkdis_;
			bool			ena_;
			string			text_;
			Brush			textBrush_;
			PSFont			font_;
			bool			check_;
			public ButtonData( PSButtonGroup owner, ResControl res ) {
				owner_				= owner;
				Enabled				= true;
				Visible				= true;
				res_				= res;
				nrm_				= res_.GetImage( "nrm" );
				hil_				= res_.TryGetImage( "hil" );
				dis_				= res_.TryGetImage( "dis" );
				// Missing highlight and disabled images fall back to the normal image, so those
				// states draw nrm instead.
				if( hil_ == null ) { hil_ = nrm_; }
				if( dis_ == null ) { dis_ = nrm_; }
				prs_				= res_.GetImage( "prs" );
				string t = null;
				if( res_.Props.HasProperty( PropertyType.String, "type" ) ) {
					t = res_.Props.GetString( "type" );
				}
				// Only the string "check" makes a check button. An absent or different type leaves
				// the Normal default; the chk images then stay null and Draw never reaches them.
				if( t == "check" ) {
					type_ = ButtonType.Check;
					chk_ = res_.GetImage( "chk" );
					// Each checked variant falls back to the unchecked image of the same state,
					// which may itself already be nrm. Example: with neither "hil" nor "chkhil", a
					// checked, hilited button draws nrm.
					if( ( chkhil_ = res_.TryGetImage( "chkhil" ) ) == null ) { chkhil_ = hil_; }
					if( ( chkprs_ = res_.TryGetImage( "chkprs" ) ) == null ) { chkprs_ = prs_; }
					if( ( chkdis_ = res_.TryGetImage( "chkdis" ) ) == null ) { chkdis_ = dis_; }
				}
				// Font and brush are read only when a text property exists. Without text, the
				// stage 1 label check fails and no label is drawn.
				if( res_.Props.HasProperty( PropertyType.String, "text" ) ) {
					text_				= res_.Props.GetString( "text" );
					font_				= res_.Props.GetFont( "textFont" );
					textBrush_			= res.Props.GetBrush( "textBrush" );
				}
				
			}
			public string ID { get { return res_.ID; } }
			public Rectangle Bounds { get { return res_.Bounds; } }
			/// <summary>
			/// Reads true only when both this button's own flag and the owning control are enabled.
			/// The setter stores just the button's own flag.
			/// </summary>
			public bool Enabled {
				get {
					return ena_ && owner_.Enabled;
				}
				set {
					ena_ = value;
				}
			}
			public bool Visible { get; set; }
			public bool Hilite { get; set; }
			public bool Press { get; set; }
			public bool Checked {
				get {
					return check_;
				}
				set {
					check_ = value;
				}
			}
			/// <summary>
			/// Stage 0 draws the resting image: the disabled image for a disabled button, or the
			/// normal or checked image when the button is neither pressed nor hilited. A pressed or
			/// hilited button draws nothing here. Stage 1 draws the press or hilite image for an
			/// enabled button, then the label, even on a disabled button.
			/// </summary>
			public void Draw( Graphics g, int stage ) {
				if( Visible ) {
					if( stage == 0 ) {
						if( !Enabled ) {
							if( type_ == ButtonType.Normal || !check_ ) {
								dis_.Draw( g, res_.Bounds.Location );
							} else {
								chkdis_.Draw( g, res_.Bounds.Location );
							}
							return;
						}
						if( !Press && !Hilite ) {
							if( type_ == ButtonType.Normal || !check_ ) {
								nrm_.Draw( g, res_.Bounds.Location );
							} else {
								chk_.Draw( g, res_.Bounds.Location );
							}
						}
					} else {
						if( Enabled ) {
							if( Press ) {
								if( type_ == ButtonType.Normal || !check_ ) {
									prs_.Draw( g, res_.Bounds.Location );
								} else {
									chkprs_.Draw( g, res_.Bounds.Location );
								}
							} else if( Hilite ) {
								if( type_ == ButtonType.Normal || !check_ ) {
									hil_.Draw( g, res_.Bounds.Location );
								} else {
									chkhil_.Draw( g, res_.Bounds.Location );
								}
							}
						}
						// The label is centred in Bounds with HotkeyPrefix.None, so an ampersand
						// is drawn as written. The anti-alias hint stays on the shared Graphics
						// for any later drawing in the same paint.
						if( font_ != null && text_ != null ) {
							StringFormat sf = new StringFormat();
							sf.Alignment = StringAlignment.Center;
							sf.LineAlignment = StringAlignment.Center;
							sf.Trimming = StringTrimming.None;
							sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
							g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
							g.DrawString( text_, font_, textBrush_, res_.Bounds, sf );
							sf.Dispose();
						}
					}
				}
			}
		}
	}
}
