namespace daldenia.PSResourceLib.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;

	/// <summary>
	/// フリーズイベントデータ
	/// </summary>
	public class BoundsChangeEventArgs : EventArgs
	{
		#region Propaties
		/// <summary>
		/// リサイズ後の枠情報
		/// </summary>
		public Rectangle Bounds;
		#endregion	// Propaties
	}
	
	/// <summary>
	/// Freeze状態管理シーケンスの基本クラス
	/// </summary>
	public class FreezableRectangle<KeyType> : IPSFreezableObject
	{
		/// <summary>
		/// リサイズ前の枠情報
		/// </summary>
		private Rectangle baseRec_;

		/// <summary>
		/// リサイズ比率
		/// </summary>
		private float sizeRatio_;

		/// <summary>
		/// KeyType型を持つ枠情報
		/// </summary>
		private Dictionary< KeyType,Rectangle > recs_;

		/// <summary>
		/// リサイズイベント発生時
		/// </summary>
		public EventHandler<BoundsChangeEventArgs> BoundsChanged;

		#region Constructor
		/// <summary>
		/// パラメータ未定義のコンストラクタ
		/// </summary>
		/// <remarks>
		/// サイズ比率は1倍で、Boundsにrecを指定する。
		/// </remarks>
		public FreezableRectangle(Rectangle rec) : this(rec, 1.0F)
		{
		}

		/// <summary>
		/// 枠情報とサイズ比率を指定するコンストラクタ
		/// </summary>
		/// <param name="rec">現在の解像比における枠情報</param>
		/// <param name="sizeRatio">１倍時を基準とした解像比</param>
		/// <remarks>recをsizeRatioで割り1倍時基準の枠情報として保持する。</remarks>
		public FreezableRectangle(Rectangle rec, float sizeRatio)
		{
			// The rectangle is kept at ratio 1; with ratio 0.5, a 50x20 rectangle is stored as
			// 100x40.
			baseRec_ = rec.Multiply(1.0F / sizeRatio);

			// Assigning through the property raises BoundsChanged, though no handler can be
			// attached yet inside the constructor.
			SizeRatio = sizeRatio;
		}
		#endregion	// Constructor
		
		#region PublicMethod
		/// <summary>
		/// 子要素となるRectangleの枠情報の追加
		/// </summary>
		/// <param name="key">参照キー</param>
		/// <param name="rec">枠情報</param>
		/// <remarks>
		/// 既に同じキーが存在する場合は枠情報を置き換える。
		/// </remarks>
		public void AddRectangles(KeyType key, Rectangle rec)
		{
			if (recs_ == null)
				recs_ = new Dictionary<KeyType, Rectangle>();

			if (recs_.ContainsKey(key))
				recs_[key] = rec;
			else
				recs_.Add(key, rec);
		}

		/// <summary>
		/// 子要素となるRectangleの枠情報の除外
		/// </summary>
		/// <param name="key">参照キー</param>
		public void RemoveRectangle(KeyType key)
		{
			if (recs_ != null && recs_.ContainsKey(key))
				recs_.Remove(key);
		}
		#endregion	//PublicMethod

		#region Propaties
		/// <summary>
		/// リサイズ比率
		/// </summary>
		public float SizeRatio
		{
			get { return this.sizeRatio_; }
			set
			{
				sizeRatio_ = value;

				// SizeRatioを更新したら、コンテナへ通知
				if (BoundsChanged != null)
					BoundsChanged(this, new BoundsChangeEventArgs { Bounds = this.Rectangle });
			}
		}

		/// <summary>
		/// リサイズ前の枠情報
		/// </summary>
		public Rectangle BaseBounds 
		{
			get { return baseRec_; }
			set { baseRec_ = value; }
		}

		/// <summary>
		/// Freeze状態か
		/// </summary>
		public bool Freezed { get; private set; }

		/// <summary>
		/// リサイズ比率を指定してFreeze状態にする
		/// </summary>
		/// <param name="sizeRatio">リサイズ比率</param>
		public void Freeze(float sizeRatio)
		{
			// The ratio is set before Freezed becomes true, so BoundsChanged handlers still see
			// the old state.
			SizeRatio = sizeRatio;
			Freezed = true;
		}

		/// <summary>
		/// Rectangle枠情報
		/// </summary>
		public Rectangle Rectangle
		{
			get { return this.baseRec_.Multiply(SizeRatio); }
		}

		/// <summary>
		/// recs_の枠情報
		/// </summary>
		/// <param name="key">参照キー</param>
		/// <returns>枠情報</returns>
		/// <exception cref="System.ArgumentException">
		/// recs_に値が存在しない場合。
		/// </exception>
		public Rectangle this[KeyType key]
		{
			get 
			{
				if(null == recs_)
					throw new ArgumentException();

				// 枠情報はリサイズ比率を反映したものを返す
				return this.recs_[key].Multiply(SizeRatio); 
			} 
		}
		#endregion	//Propaties
	}
}
