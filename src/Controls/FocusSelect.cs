using System;
using System.Windows.Forms;
using System.Drawing;

namespace daldenia.PSResourceLib.Controls {
	/// <summary>
	/// 方向キー設定で、フォーカスを移動する際の結果
	/// </summary>
	internal struct FocusSelectResult {
		/// <summary>
		/// これから去って行くコントロール
		/// </summary>
		public Control	OldFocusControl;

		/// <summary>
		/// これからフォーカスされるコントロール
		/// </summary>
		public Control	NewFocusControl;

		/// <summary>
		/// 引数ありのコンストラクタ
		/// </summary>
		/// <param name="oldFocus">これから去って行くコントロール</param>
		/// <param name="newFocus">これからフォーカスがあたるコントロール</param>
		internal FocusSelectResult(Control oldFocus, Control newFocus) {
			OldFocusControl	= oldFocus;
			NewFocusControl	= newFocus;
		}
	}

	/// <summary>
	/// フォーカス移動クラス
	/// </summary>
	internal class FocusSelector {

		/// <summary>
		/// コントロールを取得する際のハンドラです
		/// 真だったら列挙を続け、偽なら打ち切ります。
		/// </summary>
		/// <param name="ctrl">取得したコントロールです</param>
		/// <returns>列挙を続ける場合 true です。</returns>
		private delegate bool ControlEnumHandler(System.Windows.Forms.Control ctrl);

		/// <summary>
		/// フォーカス移動入力があった際に呼び出される関数です
		/// この関数は最後にCanFocusを使って判定を行うため
		/// そちらも実装すると辻褄があうはずです
		/// </summary>
		/// <param name="mainCtrl">フォーカス探索を行うルートコントロールです</param>
		/// <param name="cmd">入力されたコマンドです</param>
		/// <param name="result">移動すべき情報を返します。</param>
		/// <returns>移動の必要がある場合に trueです。<br />
		/// 真偽によらず、result には参照すべきコントロールが入ってます。</returns>
		public static bool SelectNextFocusControl(ContainerControl mainCtrl, PSCommands cmd, out FocusSelectResult result) {
			Keys key = Keys.None;
			switch(cmd) { // 方向キーの決定のための switch
				case PSCommands.Left:	key = Keys.Left;	break;
				case PSCommands.Up:		key = Keys.Up;		break;
				case PSCommands.Right:	key = Keys.Right;	break;
				case PSCommands.Down:	key = Keys.Down;	break;
				default:
					// For a key that is not an arrow, the result still carries the active control
					// and false means nothing should move.
					result = new FocusSelectResult(null, mainCtrl.ActiveControl);
					return false; // そもそも方向キーが押されてない
			}
			Control cur = mainCtrl.ActiveControl;
			// With no focus, the first focusable control in enumeration order is picked; it can be
			// null, and the result is still true.
			if(cur == null) { // フォーカスがない状態なので、探索する
				enumFocusableControls(mainCtrl.Controls,
					(c) => { cur = c; return false; });
				result = new FocusSelectResult(null, cur);
				return true; // そもそもどこにもフォーカスが当たってないので
			}
			// フォーカスされてるコントロールの検索
			Control subCtrl; // 子フォーカスコントロール用一時変数
			// Descends through nested containers to the innermost focused control, so the search
			// starts from the real leaf.
			while(cur is ContainerControl) {
				subCtrl = ((ContainerControl)cur).ActiveControl;
				if(subCtrl == null) break;
				cur = subCtrl;
			}
			// 探索開始
			Control next = findNextFocusControl(
				cur.Parent, cur, key);
			// When nothing lies in that direction among the leaf's siblings, the whole root is
			// searched instead.
			if(next == null) next = findNextFocusControl(
				mainCtrl, cur, key);
			// next can be null when no control lies in the pressed direction.
			result = new FocusSelectResult(cur, next);
			return true;
		}

		/// <summary>
		/// 方向キーの方向にあるフォーカス可能なコントロールのうち、最も近いものを探す
		/// </summary>
		/// <param name="mainCtrl">フォーカス探索を行うルートコントロールです</param>
		/// <param name="cur">現在フォーカスがあるコントロールです</param>
		/// <param name="key">押された方向キーです</param>
		/// <returns>次にフォーカスすべきコントロールを検索した結果です。<br />
		/// 見つからない場合は null を返します</returns>
		private static Control findNextFocusControl(Control mainCtrl, Control cur, Keys key) {
			// フォーカス要求元の中心位置を得る
			Point srcDirPos = getDirPos(mainCtrl, cur, key, true);
			// 上下の場合 Y座標で比較し、左右の場合 X座標で比較する
			int srcEdgePos = (key == Keys.Left || key == Keys.Right ? srcDirPos.X : srcDirPos.Y);
			// input to anonymous function
			Control mostNear = null; int minArea = int.MaxValue;
			// The lambda keeps the nearest candidate in mostNear and minArea; returning true keeps
			// the whole tree enumerated.
			enumFocusableControls(mainCtrl.Controls,
				(c) => {
					if(c == cur) return true; // 自分は無条件で除く
					Point destDirPos = getDirPos(mainCtrl, c, key, false);
					// 上下の場合 Y座標で比較し、左右の場合 X座標で比較する
					int destEdgePos = (key == Keys.Left || key == Keys.Right ? destDirPos.X : destDirPos.Y);
					// 方向キーの指す方向に座標があるか
					int diff = (key == Keys.Left || key == Keys.Up ? srcEdgePos - destEdgePos : destEdgePos - srcEdgePos);
					// A diff of zero counts, so a candidate whose facing edge is level with the
					// source edge is still reachable.
					if(diff >= 0) {
						// 方向が正しいので計算する
						int curArea;
						if(key == Keys.Left || key == Keys.Right) {
							if(destDirPos.Y == srcDirPos.Y) {
								// Y座標が同じなので誤差補正をしない
								curArea = Math.Abs(destDirPos.X - srcDirPos.X) / 2;
							}
							else {
								// ※ / 2 は 2度重ねて上書き防止
								curArea = Math.Abs((destDirPos.X - srcDirPos.X) * (destDirPos.Y - srcDirPos.Y)) / 2;
							}
						}
						else {
							if(destDirPos.X == srcDirPos.X) {
								// X座標が同じなので誤差補正をしない
								curArea = Math.Abs(destDirPos.Y - srcDirPos.Y) / 2;
							}
							else {
								// ※ / 2 は 2度重ねて上書き防止
								curArea = Math.Abs((destDirPos.X - srcDirPos.X) * (destDirPos.Y - srcDirPos.Y)) / 2;
							}
						}
						// On equal scores the first control found is kept. Example for Right from
						// (100,50): a candidate edge at (150,50) scores 50/2 = 25, while one at
						// (150,80) scores 50*30/2 = 750.
						if(mostNear == null || curArea < minArea) {
							mostNear = c;
							minArea = curArea;
						}
					}
					return true;
				}
			);

			return mostNear;
		}

		/// <summary>
		/// 共通の親を探します
		/// </summary>
		/// <param name="cur">比較元のコントロール</param>
		/// <param name="ctrl">比較先のコントロール</param>
		/// <returns>親を共有する ctrl 側のコントロール。見つからない場合は null</returns>
		private static Control getCommonControlRoot(Control cur, Control ctrl) {
			for(; ctrl.Parent != null; ctrl = ctrl.Parent) {
				for(Control ctrl2 = cur; ctrl2.Parent != null; ctrl2 = ctrl2.Parent) {
					if(ctrl.Parent == ctrl2.Parent) return ctrl;
				}
			}
			return null;
		}

		/// <summary>
		/// key の方向が dest にあるか 同じ座標である可能性は排除しない
		/// </summary>
		/// <param name="key">方向キーです</param>
		/// <param name="src">探索する座標</param>
		/// <param name="dest">比較する座標</param>
		/// <returns>次の探索範囲ならば真、でない場合は偽です</returns>
		private static bool isDirOf(Keys key, Point src, Point dest) {
			switch(key) {
				case Keys.Left:	return dest.X <= src.X;
				case Keys.Up:	return dest.Y <= src.Y;
				case Keys.Right:return dest.X >= src.X;
				case Keys.Down:	return dest.Y >= src.Y;
				default: return false;
			}
		}

		/// <summary>
		/// 方向キー入力時の次のフォーカス参照コントロール座標を算出.
		/// </summary>
		/// <param name="mainCtrl">ルートコントロールです</param>
		/// <param name="ctrl">座標を求めるコントロールです</param>
		/// <param name="key">押された方向キーです</param>
		/// <param name="isSourceControl">フォーカス移動元のコントロールの場合 true、候補の場合は方向を反転します</param>
		/// <returns>比較すべき座標です</returns>
		private static Point getDirPos(Control mainCtrl, Control ctrl, Keys key, bool isSourceControl) {
			// Candidates use the opposite edge, so pressing Right compares the source's right edge
			// with each candidate's left edge.
			if(!isSourceControl) switch(key) {
				// key を一つ反転します
				case Keys.Left:		key = Keys.Right;	break;
				case Keys.Up:		key = Keys.Down;	break;
				case Keys.Right:	key = Keys.Left;	break;
				case Keys.Down:		key = Keys.Up;		break;
			}
			// フォーカスされているコントロールの矩形を取得して
			// そのコントロールのルートによる座標に変換
			Rectangle ctrlRect = ctrl.Bounds;
			// mainCtrl must be an ancestor of ctrl; offsets are summed until it is reached, to put
			// every rectangle in the root's coordinates.
			for(Control sub = ctrl.Parent; sub != mainCtrl; sub = sub.Parent)
				ctrlRect.Offset(sub.Location);
			// 4 通りの方向キー分送出しています。
			int centerX = (ctrlRect.Left + ctrlRect.Right) / 2;
			int centerY = (ctrlRect.Top + ctrlRect.Bottom) / 2;
			switch(key) {
				case Keys.Left: return new Point(ctrlRect.Left, centerY);
				case Keys.Up: return new Point(centerX, ctrlRect.Top);
				case Keys.Right: return new Point(ctrlRect.Right, centerY);
				case Keys.Down: return new Point(centerX, ctrlRect.Bottom);
				default: return Point.Empty;
			}
		}

		/// <summary>
		/// フォーカス可能なコントロールを再帰的に列挙します
		/// </summary>
		/// <param name="ctrls">探索を行うコレクション</param>
		/// <param name="proc">探索間に行いたい処理</param>
		/// <returns>proc が false を返して列挙を打ち切った場合 false です</returns>
		private static bool enumFocusableControls(Control.ControlCollection ctrls, ControlEnumHandler proc) {
			foreach(Control c in ctrls) {
				if(c.Enabled && c.Visible) {
					// A control is passed to proc before its children, and disabled or invisible
					// controls hide their whole subtree.
					if(c.CanSelect && !proc(c)) return false;
					if(c.Controls.Count > 0)
						if(!enumFocusableControls(c.Controls, proc)) return false;
				}
			}
			// The result is false only when proc asked to stop, and that stop passes up through
			// every recursion level.
			return true;
		}
	}
}
