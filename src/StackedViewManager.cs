using System;
using System.Collections.Generic;

namespace daldenia.PSResourceLib {
	/// <summary>
	/// ビューのスタック管理を行います
	/// </summary>
	public class StackedViewManager {

		/// <summary>
		/// ビューが切り替わった際に実行される。
		/// </summary>
		public event ViewChangeHandler ViewChanged;


		/// <summary>
		/// スタック型にビューを積んだリストです。カレント
		/// </summary>
		List<Controls.PSView> curViewStack_ 	= null;

		/// <summary>
		/// スタック型にビューを積んだリストです。再生用
		/// </summary>
		List<Controls.PSView> playingViewStack_	= null;

		/// <summary>
		/// 標準のコンストラクタです
		/// </summary>
		public StackedViewManager() {
		}

		/// <summary>
		/// 現在表示しているビューです。
		/// </summary>
		public Controls.PSView CurrentView {
			get {
				// The last element is the top of the stack.
				if(curViewStack_ != null && curViewStack_.Count > 0)
					return curViewStack_[curViewStack_.Count - 1];
				return null;
			}
		}

		/// <summary>
		/// 再生ビューを返します。存在しない場合は null を返します。
		/// </summary>
		public Controls.PSView PlayView {
			get {
				if(HasPlayView)
					return playingViewStack_[playingViewStack_.Count - 1];
				return null;
			}
		}

		/// <summary>
		/// 再生ビューが存在するか取得します
		/// </summary>
		public bool HasPlayView {
			get {
				// True when a playing stack exists, even an empty one, so PlayView can still index
				// an empty list.
				return playingViewStack_ != null;
			}
		}

		/// <summary>
		/// スタックされているビューの数
		/// </summary>
		public int StackedViewCount {
			get {
				return curViewStack_ == null ? 0 : curViewStack_.Count;
			}
		}

		/// <summary>
		/// 現在開いているビューをすべて破棄して、新しいビューをスタックに push
		/// します
		/// </summary>
		/// <param name="newView">新しく開くビュー。
		/// 失敗時は元のスタックに戻して例外を再送出します。</param>
		/// <param name="isPlayView">再生ビューとして開く場合 true</param>
		/// <returns>ビューの切り替えに成功した場合 true</returns>
		public bool OpenView(Controls.PSView newView, bool isPlayView) {
			List<Controls.PSView> stackedView = curViewStack_;
			try {
				// A new list is installed before the push, so handlers see a one-view stack.
				curViewStack_ = new List<Controls.PSView>();
				// 新しくビューを作成した場合に、再生ビューと一致させる
				// そのあと PushViewで curViewとし、スタックサイズ一つに設定する
				PushView(newView, isPlayView);
			}
			// 失敗した場合は元のスタックに戻す
			catch {
				// On failure the old stack is restored and shown again before the exception is
				// rethrown.
				curViewStack_ = stackedView;
				// 旧シーンを再描画
				viewChanged(CurrentView);
				throw;
			}
			// 成功していたら stackedViewを破棄
			clearViewStack(stackedView, playingViewStack_);
			return true;
		}

		/// <summary>
		/// 現在表示しているビューをすべて破棄します。
		/// </summary>
		public void CloseView() {
			// Listeners get null before disposal, so they stop using the views first.
			viewChanged(null);
			// When both fields hold the same list it is cleared only once.
			if(curViewStack_ != playingViewStack_)
				clearViewStack(playingViewStack_, curViewStack_);
			playingViewStack_ = null;
			clearViewStack(curViewStack_, null);
			curViewStack_ = null;
		}

		/// <summary>
		/// ビューをスタックに積みます
		/// </summary>
		/// <param name="view">新しいビュー</param>
		/// <param name="isPlayerView">再生ビューとして積む場合 true</param>
		public void PushView(Controls.PSView view, bool isPlayerView) {
			// Precondition: curViewStack_ is non-null, which OpenView ensures by creating it
			// first.
			curViewStack_.Add(view);
			try {
				viewChanged(view);
			}
			// キャンセルした場合
			catch {
				// If a handler throws, the view is removed and disposed, and the stack is as it
				// was before.
				curViewStack_.RemoveAt(curViewStack_.Count - 1);
				view.Dispose();
				throw;
			}
			// 成功していたら、再生ビューを入れ替える。
			if(isPlayerView && curViewStack_ != playingViewStack_) {
				List<Controls.PSView> playingView = playingViewStack_;
				// The playing stack is a copy, so later pushes and pops on the current stack do
				// not change it.
				playingViewStack_ = new List<Controls.PSView>(curViewStack_);
				// 入れ替え後の古い動画再生 stackView を破棄
				clearViewStack(playingView, curViewStack_);
			}
		}

		/// <summary>
		/// スタック上のビューを 取り出して破棄します。
		/// </summary>
		public void PopView() {
			if(curViewStack_ != null && curViewStack_.Count > 0) {
				Controls.PSView old = curViewStack_[curViewStack_.Count - 1];
				curViewStack_.RemoveAt(curViewStack_.Count - 1);
				// Popping the last view notifies null, so listeners stop using it before disposal.
				if(curViewStack_.Count > 0) {
					viewChanged(curViewStack_[curViewStack_.Count - 1]);
				} else {
					viewChanged(null);
				}
				// A view still on the playing stack is left alive because that stack still owns
				// it.
				if(playingViewStack_ == null || !playingViewStack_.Contains(old))
					old.Dispose();
			}
		}

		/// <summary>
		/// 現在のビューカテゴリスタックを、再生対象の状態に戻します。
		/// </summary>
		/// <returns>再生ビューが存在する場合 true（既に再生対象の状態の場合も含む）、
		/// 再生ビューが存在しない場合 false。</returns>
		public bool RevertPlayingView() {
			if(playingViewStack_ != null) {
				// 既に再生対象の状態か調べる
				if(curViewStack_.Count == playingViewStack_.Count) {
					int i = 0;
					for(; i < curViewStack_.Count; i++) {
						if(curViewStack_[i] != playingViewStack_[i]) break;
					}
					if(i == curViewStack_.Count) return true;
				}
				List<Controls.PSView> oldViewStack = curViewStack_;
				// The current stack is a copy, so the playing stack is never modified through it.
				curViewStack_ = new List<Controls.PSView>(playingViewStack_);
				// 再生シーンを再描画
				try {
					viewChanged(CurrentView);
				}
				// 失敗した場合は元のスタックに戻す
				catch {
					curViewStack_ = oldViewStack;
					throw;
				}
				// 成功していたら旧スタックを破棄
				clearViewStack(oldViewStack, curViewStack_);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 動画を再生していたカテゴリを解放します。
		/// </summary>
		public void ClearPlayingView() {
			if(playingViewStack_ != null) {
				clearViewStack(playingViewStack_, curViewStack_);
				playingViewStack_ = null;
			}
		}

		/// <summary>
		/// ビューのスタックをまとめて破棄を行います
		/// </summary>
		/// <param name="viewStack">破棄するスタック</param>
		/// <param name="safeStack">破棄禁止リストです。</param>
		private void clearViewStack(List<Controls.PSView> viewStack, List<Controls.PSView> safeStack) {
			// Views are disposed from the top down. A Dispose that throws is logged and does not
			// stop the rest, and each entry is removed either way.
			if(viewStack != null) {
				while(viewStack.Count > 0) {
					// 例外を無視しないと進まなくなるので				
					try {
						// Views found in safeStack are removed from the list but not disposed.
						if(safeStack == null || !safeStack.Contains(viewStack[viewStack.Count - 1]))
							viewStack[viewStack.Count - 1].Dispose();
					}
					catch(Exception exception) {
						PSDebug.LogException(exception);
					}
					viewStack.RemoveAt(viewStack.Count - 1);
				}
			}
		}

		/// <summary>
		/// ビューが切り替わったことを通知します。
		/// </summary>
		/// <param name="view">書き換わったビューです</param>
		private void viewChanged(Controls.PSView view) {
			// With no subscribers, a view change succeeds silently.
			if(ViewChanged != null) {
				ViewChanged(view);
			}
		}
	}
}
