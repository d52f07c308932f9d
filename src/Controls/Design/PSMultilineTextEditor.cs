using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace daldenia.PSResourceLib.Controls.Design {
	/// <summary>
	/// daldenia.PSControlsLib.* で複数行の文字列プロパティに設定出来るようにするエディタ。
	/// </summary>
	[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	class PSMultilineTextEditor : UITypeEditor {
		/// <summary>
		/// デフォルトのコンストラクタです。外部から呼んではなりません。
		/// </summary>
		internal PSMultilineTextEditor()
			: base() {
			// 特になにもしない
		}

		/// <summary>
		/// エディタで使用するエディット スタイルを返します。
		/// </summary>
		/// <param name="context">コンテキスト情報を取得するために使用できる ITypeDescriptorContext</param>
		/// <returns>
		/// このエディタで使用する UITypeEditorEditStyle 値を
		/// 表わす UITypeEditorEditStyle 値
		/// </returns>
		/// <PermissionSet>
		///	<IPermission
		///		class="System.Security.Permissions.SecurityPermission, mscorlib,
		///		Version=1.0.5000.0, Culture=neutral,
		///		PublicKeyToken=b77a5c561934e089"
		///		version="MscorlibMinimumVersion"
		///		Flags="UnmanagedCode"
		///	/>
		/// </PermissionSet>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			// Tells the property grid to show a drop-down arrow, which leads to EditValue.
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// 文字列の値をドロップダウンの複数行テキスト エディタで編集します。
		/// 文字列以外の値はそのまま返します。
		/// </summary>
		/// <param name="context">コンテキスト情報を取得するために使用できる ITypeDescriptorContext</param>
		/// <param name="provider">エディタ サービスを取得するために使用する IServiceProvider</param>
		/// <param name="value">編集する値</param>
		/// <returns>呼び出し編集した後の新しい値を表わします。</returns>
		/// <PermissionSet>
		///	<IPermission
		///		class="System.Security.Permissions.SecurityPermission, mscorlib,
		///		Version=1.0.5000.0, Culture=neutral,
		///		PublicKeyToken=b77a5c561934e089"
		///		version="MscorlibMinimumVersion" Flags="UnmanagedCode"
		///	/>
		/// </PermissionSet>
		public override object EditValue(
			ITypeDescriptorContext context,
			IServiceProvider provider,
			object value) {
			if(value != null && value.GetType() != typeof(string)) return value;
			IWindowsFormsEditorService service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			// Without the editor service the value comes back unchanged.
			if(service != null) {
				TextEditControl te = new TextEditControl();
				te.Text = (string)value;
				// Blocks until the drop-down closes; the text box contents at that moment become
				// the result, even if unchanged.
				service.DropDownControl(te);
				return te.Text;
			}
			return value;
		}

		/// <summary>
		/// ドロップ ダウン テキスト エディタ
		/// </summary>
		internal class TextEditControl : UserControl {
			/// <summary>
			/// 入力用のコントロールです
			/// </summary>
			TextBox textBox_ = new TextBox();

			/// <summary>
			/// デフォルトのコンストラクタです。
			/// </summary>
			public TextEditControl()
				: base() {
				// The fixed size becomes the size of the drop-down area in the property grid.
				this.Width = 300;
				this.Height = 150;

				textBox_.Dock = DockStyle.Fill;
				// Multiline lets the text box keep line breaks, which a single-line property cell
				// cannot show.
				textBox_.Multiline = true;

				this.Controls.Add(textBox_);
			}

			/// <summary>
			/// このコントロールに関連付けられているテキストを取得または設定します。
			/// </summary>
			public override string Text {
				get {
					// Text is routed to the inner text box, so reading it after the drop-down
					// closes returns what the user typed.
					return textBox_.Text;
				}
				set {
					textBox_.Text = value;
				}
			}
		}

	}
	
}
