/*
 * A button group whose buttons come from the "WCB_ButGroup" resource control. Clicks on the
 * "minimize", "restore" and "close" buttons are raised as WindowResizeEvent with the matching
 * command. Without initialized resources it has no buttons and paints a bordered box showing its
 * type name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls {
	/// <description>
	/// リソースで管理されたウィンドウザーコントロールボックスを表示します
	/// 使用可能なリソースコントロールは次の通りです。
	/// WCB_ButGroup : 下記ボタンが格納されたボタングループ
	/// close		 : ウィンドウを閉じる
	/// restore		 : ウィンドウのサイズを元に戻す
	/// minimize 	 : ウィンドウを最小化する
	/// </description>
	internal class WindowControlBox : PSButtonGroup {
		#region コンストラクタ/デストラクタ
		internal WindowControlBox() {
			this.Name	= "WindowControlBox";
			// Resources are read only if PSResource is initialized at construction. Otherwise the
			// button list stays empty and every ID lookup finds nothing.
			if( PSResource.Initialized ) {
				SetButtons( PSResource.Instance.GetControl( "WCB_ButGroup" ) );
			}
		}
		#endregion

		#region イベント＆デリゲート
		public event EventHandler<WindowResizeEventArgs> WindowResizeEvent;
		#endregion

		#region その他のイベント ハンドラ
		protected override void OnButtonClicked( string id ) {
			if( WindowResizeEvent != null ) {
				// Other IDs raise nothing, and nothing is raised when there are no subscribers.
				switch( id ) {
				case "minimize": 
					WindowResizeEvent( this, new WindowResizeEventArgs( WindowResizeCommands.Minimize ) ); 
					break;
				case "restore": 
					WindowResizeEvent( this, new WindowResizeEventArgs( WindowResizeCommands.Restore ) ); 
					break;
				case "close": 
					WindowResizeEvent( this, new WindowResizeEventArgs( WindowResizeCommands.Close ) ); 
					break;
				}
			}
		}
		#endregion
		#region オーバーライトされたコール バック

		protected override void OnPaint( PaintEventArgs e ) {
			if( PSResource.Initialized ) {
				base.OnPaint( e );
			}else{
				GraphicsLib.DrawBorderedRectangle( e.Graphics, this.ClientRectangle, Color.White, Color.Gray );
				Rectangle r = this.ClientRectangle;
				r.Inflate( -3, -3 );
				using( Font font = new Font("Arial",10) ) {
					e.Graphics.DrawString( this.GetType().Name, font, Brushes.Black, r );
				}
			}
		}
		#endregion

		#region パブリックメソッド

		public bool GetButtonEnable( WindowResizeCommands cmd ) {
			return GetButtonEnable( resizeCommandToControlName( cmd ) );
		}
		/// <summary>
		/// Uses the overload that repaints immediately when the state changes.
		/// </summary>
		public void SetButtonEnable( WindowResizeCommands cmd, bool ena ) {
			SetButtonEnable( resizeCommandToControlName( cmd ), ena );
		}
		/// <summary>
		/// Maps a command to its button ID; any other value throws ArgumentException.
		/// </summary>
		private string resizeCommandToControlName( WindowResizeCommands cmd ) {
			switch( cmd ) {
			case WindowResizeCommands.Minimize:	return "minimize";
			case WindowResizeCommands.Restore: 	return "restore";
			case WindowResizeCommands.Close: 	return "close";
			default:
				throw new ArgumentException();
			}
		}
		#endregion
	}
}
