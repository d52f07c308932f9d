namespace daldenia.PSResourceLib.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Freeze可能な要素のOwnerControl上の座標を計算管理するクラス
	/// </summary>
	internal class FreezeLayoutEngine
	{
		/// <summary>
		/// Only a reference is held; an element's unscaled bounds always come from the element
		/// itself.
		/// </summary>
		private struct FreezedData
		{
			public IPSFreezableObject Object;
		}

		#region Field Members
		/// <summary>
		/// Freeze状態の管理対象コントロール
		/// </summary>
		private System.Windows.Forms.Control ownerControl_;

		/// <summary>
		/// リサイズ前の座標保持
		/// </summary>
		private System.Drawing.Rectangle baseBounds_;

		/// <summary>
		/// Freezeが指定された描画派生要素
		/// </summary>
		private List<FreezedData> freezeObjects_;

		/// <summary>
		/// リサイズ比率を横幅基準で計算するか
		/// </summary>
		/// <remarks>falseなら高さ基準</remarks>
		private bool ratioFromWidth_;

		/// <summary>
		/// 現在のサイズ比率
		/// </summary>
		private float curSizeRatio_ = 1.0F;
		#endregion

		#region Constructor
		/// <summary>
		/// メンバを初期化するコンストラクタ
		/// </summary>
		/// <param name="owner">freeze操作を行うコントロール</param>
		/// <exception cref="System.ArgumentNullException">
		/// owner引数がnull参照です。
		/// </exception>
		public FreezeLayoutEngine(Control owner,bool ratioFromWidth)
		{
			if (owner == null)
				throw new ArgumentNullException();

			this.ownerControl_ = owner;
			this.ratioFromWidth_ = ratioFromWidth;
		}
		#endregion	// Constructor

		#region Public Method
		/// <summary>
		/// Freezeする描画要素の追加
		/// </summary>
		/// <param name="freezeObj">追加対象の描画要素</param>
		/// <exception cref="System.ArgumentNullException">
		/// freezeObj引数がnull参照です。
		/// </exception>
		/// <exception cref="System.ArgumentException">
		/// freezeObjがcontrolで親がnull参照もしくは、ownerControlでは
		/// ありません。
		/// </exception>
		public void AddFreezedObject(IPSFreezableObject freezeObj)
		{
			if (freezeObj == null)
				throw new ArgumentNullException();

			// Controls must already be children of the owner, since their bounds are in the
			// owner's client coordinates.
			if ((freezeObj is Control) &&
				((Control)freezeObj).Parent != ownerControl_)
				throw new ArgumentException(
					"parent control of freezeObj must be owner control"
					);

			if (freezeObjects_ == null)
				freezeObjects_ = new List<FreezedData>();

			// Duplicates are ignored, so one element is never positioned twice in a single resize.
			if (freezeObjects_.FindIndex(fd => fd.Object == freezeObj) == -1)
			{
				freezeObjects_.Add(new FreezedData { Object = freezeObj });
				// A new element takes the current ratio at once, so it matches elements already
				// registered before the next resize.
				freezeObj.SizeRatio = this.curSizeRatio_;
			}
		}

		/// <summary>
		/// Freezeする描画要素の除去
		/// </summary>
		/// <param name="freezeObj">除去対象の描画要素</param>
		public void RemoveFreezedObject(IPSFreezableObject freezeObj)
		{
			int index;

			if (freezeObjects_ != null && 
				(index = freezeObjects_.FindIndex(fd => fd.Object == freezeObj)) != -1)
				freezeObjects_.RemoveAt(index);
		}

		/// <summary>
		/// Freezeされた要素の解除
		/// </summary>
		public void ResetFreezedObjects()
		{
			if (freezeObjects_ != null)
				freezeObjects_.Clear();
		}
		#endregion	// Public Method

		#region Propaties
		/// <summary>
		/// リサイズ後の座標全体への位置補正値
		/// </summary>
		public Point RatioOffset { get; private set; }

		/// <summary>
		/// リサイズ比率
		/// </summary>
		/// <exception cref="System.ArgumentException">
		/// 値が0以下の場合。
		/// </exception>
		public float SizeRatio
		{
			get { return this.curSizeRatio_; }
			set
			{
				if (value <= 0)
					throw new ArgumentException();
				this.curSizeRatio_ = value;
			}
		}
		
		/// <summary>
		/// リサイズ前の大きさ保持用
		/// </summary>
		/// <value>
		/// 指定値はSizeRatioで割った値に補正されて保持されます。
		/// </value>
		public Rectangle BaseBounds 
		{
			get { return this.baseBounds_; }
			set 
			{
				// The stored value is unscaled, so later multiplication by a ratio rebuilds the
				// on-screen size; with ratio 2, a 200x100 value is stored as 100x50.
				baseBounds_ = (value).Multiply(1 / SizeRatio);
			}
		}
		#endregion	// Propaties

		#region Method
		/// <summary>
		/// リサイズイベント発生時の処理
		/// </summary>
		/// <param name="sizeRatio">リサイズ倍率</param>
		public void OnResize(float sizeRatio)
		{
			OnResize(new Point(0, 0), sizeRatio);
		}
		
		/// <param name="offset">リサイズ後の補正値</param>
		public void OnResize(Point offset,float sizeRatio)
		{
			// A ratio of zero or less is rejected before anything changes, which also keeps the
			// division in BaseBounds away from zero.
			if (sizeRatio <= 0F)
				throw new ArgumentException();

			// The offset and ratio are stored even with nothing registered, so elements added
			// later and BaseBounds use them.
			this.RatioOffset = offset;
			this.curSizeRatio_ = sizeRatio;

			if (freezeObjects_ == null || freezeObjects_.Count == 0)
				return;

			// Controls are moved together in one batch; when the owner's window is not yet created
			// no batch is begun, but EndLocate is still called.
			var wl = new WindowLocator();
			if(ownerControl_.Created)
				wl.BeginLocate(this.freezeObjects_.Count);

			Rectangle r;
			foreach (var fd in this.freezeObjects_)
			{
				fd.Object.SizeRatio = sizeRatio;
				// Each element's own unscaled bounds are scaled here; the owner's BaseBounds takes
				// no part in element placement.
				r = fd.Object.BaseBounds.Multiply(fd.Object.SizeRatio);
				// The offset is applied after scaling, so it moves the result in screen pixels and
				// is not itself multiplied by the ratio.
				r.Offset(offset);

				if (fd.Object is Control)
				{
					var c = fd.Object as System.Windows.Forms.Control ;
					// Only position and size change here: z-order, redraw and copying of old
					// pixels are suppressed for each moved control.
					wl.AddControl(c, r,
						WindowLocateOptions.NoZorder | WindowLocateOptions.NoRedraw |
						WindowLocateOptions.NoCopyBits | WindowLocateOptions.NoOwnerZorder );
				}
				else
				{
					(fd.Object as IPSFreezeSelfResizer).SetRatioBounds(r);
				}
			}

			wl.EndLocate();
		}
		#endregion	// Method
	}
}
