/*
 * Stores named, typed resource values and resolves lookups through an optional parent chain. Each
 * lookup checks this instance's dictionary first and, when the name is absent, asks the parent
 * recursively, so a local entry hides a parent entry with the same name. Getters come in two
 * families: those taking a default return it when no instance in the chain has the name, and those
 * without one throw ResourceException. Array getters take names as an array or as one string split
 * by ResourceLoaderLib.SplitIDToArray, and resolve each name in order. Values are stored as
 * objects and cast on read; only HasProperty(type, name) checks the stored type tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using daldenia.PSResourceLib.Loader;
using daldenia.PSResourceLib.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib {
	public sealed class ResProperty {
		/// <summary>
		/// Pairs a stored value with the PropertyType tag it was added with.
		/// </summary>
		struct PropertyData {
			public PropertyType Type;
			public object Value;
			public PropertyData( PropertyType type, object value ) {
				Type	= type;
				Value	= value;
			}
		}
		/// <summary>
		/// Created on the first AddProperty. While it is null, every lookup treats this instance as
		/// empty and goes straight to the parent.
		/// </summary>
		Dictionary<string, PropertyData> props_;
		/// <summary>
		/// Parent consulted for any name missing here; null ends the chain.
		/// </summary>
		ResProperty inheritProp_;

		public ResProperty() {
		}
		/// <summary>
		/// The parent is held by reference, so properties added to it later are also visible
		/// through this instance.
		/// </summary>
		public ResProperty( ResProperty inheritProp ) {
			inheritProp_	= inheritProp;
		}


		internal void AddProperty( string name, PropertyType type, object value ) {
			if( props_ == null ) {
				props_ = new Dictionary<string, PropertyData>();
			}
			// Dictionary.Add throws ArgumentException for a name already added to this instance.
			// The same name in the parent is allowed and becomes hidden.
			props_.Add( name, new PropertyData( type, value ) );
		}
		#region 投げっぱなし関数

		/// <summary>
		/// Behaves exactly like GetProperty, including the ResourceException when the whole chain
		/// lacks the name.
		/// </summary>
		public object this[ string name ] {
			get {
				return GetProperty( name );
			}
		}
		/// <summary>プロパティが存在するか調べます</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>true:存在する false:存在しない</returns>
		public bool HasProperty( string name ) {
			// True when any instance in the chain has the name, whatever its type.
			return ( ( props_ != null && props_.ContainsKey( name ) ) || 
				     ( inheritProp_ != null && inheritProp_.HasProperty( name ) ) );
		}
		/// <summary>プロパティが存在するか調べます</summary>
		/// <param name="type">プロパティの型</param>
		/// <param name="name">プロパティ名</param>
		/// <returns>true:存在する false:存在しない</returns>
		public bool HasProperty( PropertyType type, string name ) {
			// A local entry with the name but a different type does not end the search; the parent
			// is still asked for the name with that type. The typed getters check no type and
			// return the local value.
			return ( props_ != null && props_.ContainsKey( name ) && props_[name].Type == type) || 
				   ( inheritProp_ != null && inheritProp_.HasProperty( type, name ) );
		}
		/// <summary>整数値プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defVal">プロパティが存在しない場合に返す値</param>
		/// <returns>変換済みプロパティ。存在しない場合はdefValの値を返す</returns>
		public int GetInt( string name, int defVal ) {
			// Default-taking getters return defVal only when no instance in the chain has the
			// name. Example: the child lacks "w" and the parent holds "w" = 5, so GetInt("w", 0)
			// returns 5, while GetInt("h", 0) with "h" in neither returns 0. A name stored with a
			// value of another type fails the cast with InvalidCastException instead.
			return getProperty<int>( name, defVal );
		}
		/// <summary>文字列プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defVal">プロパティが存在しない場合に返す値</param>
		/// <returns>変換済みプロパティ。存在しない場合はdefValの値を返す</returns>
		public string GetString( string name, string defVal ) {
			return getProperty<string>( name, defVal );
		}
		/// <summary>座標プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defVal">プロパティが存在しない場合に返す値</param>
		/// <returns>変換済みプロパティ。存在しない場合はdefValの値を返す</returns>
		public Point GetPoint( string name, Point defVal ) {
			return getProperty<Point>( name, defVal );
		}
		/// <summary>サイズプロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defVal">プロパティが存在しない場合に返す値</param>
		/// <returns>変換済みプロパティ。存在しない場合はdefValの値を返す</returns>
		public Size GetSize( string name, Size defVal ) {
			return getProperty<Size>( name, defVal );
		}
		/// <summary>マージンプロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defVal">プロパティが存在しない場合に返す値</param>
		/// <returns>変換済みプロパティ。存在しない場合はdefValの値を返す</returns>
		public Padding GetMargin( string name, Padding defVal ) {
			return getProperty<Padding>( name, defVal );
		}
		/// <summary>矩形プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defVal">プロパティが存在しない場合に返す値</param>
		/// <returns>変換済みプロパティ。存在しない場合はdefValの値を返す</returns>
		public Rectangle GetRect( string name, Rectangle defVal ) {
			return getProperty<Rectangle>( name, defVal );
		}
		/// <summary>色プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defVal">プロパティが存在しない場合に返す値</param>
		/// <returns>変換済みプロパティ。存在しない場合はdefValの値を返す</returns>
		public Color GetColor( string name, Color defVal ) {
			return getProperty<Color>( name, defVal );
		}
		/// <summary>フォントプロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defVal">プロパティが存在しない場合に返す値</param>
		/// <returns>変換済みプロパティ。存在しない場合はdefValの値を返す</returns>
		public PSFont GetFont( string name, PSFont defVal ) {
			return getProperty<PSFont>( name, defVal );
		}
		/// <summary>ブラシプロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defVal">プロパティが存在しない場合に返す値</param>
		/// <returns>変換済みプロパティ。存在しない場合はdefValの値を返す</returns>
		public Brush GetBrush( string name, Brush defVal ) {
			// A missing name returns the caller's default brush object itself, not a copy.
			return getProperty<Brush>( name, defVal );
		}
		/// <summary>
		/// A missing name, or one stored with a null value, yields a new SolidBrush in defVal's
		/// colour on each call. This object keeps no reference to that brush.
		/// </summary>
		public Brush GetBrush( string name, Color defVal ) {
			Brush ret = getProperty<Brush>( name, null );
			return ret != null ? ret : new SolidBrush(defVal);
		}
		/// <summary>ペンプロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defVal">プロパティが存在しない場合に返す値</param>
		/// <returns>変換済みプロパティ。存在しない場合はdefValの値を返す</returns>
		public Pen GetPen( string name, Pen defVal ) {
			return getProperty<Pen>( name, defVal );
		}
		/// <summary>整数値プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>変換済みプロパティ値</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public int GetInt(string name) {
			// Getters without a default throw ResourceException when the name is missing from
			// every instance in the chain.
			return getProperty<int>(name);
		}
		/// <summary>文字列プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>変換済みプロパティ値</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public string GetString(string name) {
			return getProperty<string>(name);
		}
		/// <summary>座標プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>変換済みプロパティ値</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Point GetPoint(string name) {
			return getProperty<Point>(name);
		}
		/// <summary>サイズプロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>変換済みプロパティ値</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Size GetSize(string name) {
			return getProperty<Size>(name);
		}
		/// <summary>マージンプロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>変換済みプロパティ値</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Padding GetMargin( string name ) {
			return getProperty<Padding>( name );
		}
		/// <summary>矩形プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>変換済みプロパティ値</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Rectangle GetRect(string name) {
			return getProperty<Rectangle>(name);
		}
		/// <summary>色プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>変換済みプロパティ値</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Color GetColor(string name) {
			return getProperty<Color>(name);
		}
		/// <summary>フォントプロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>変換済みプロパティ値</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public PSFont GetFont(string name) {
			return getProperty<PSFont>(name);
		}
		/// <summary>ブラシプロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>変換済みプロパティ値</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Brush GetBrush(string name) {
			return getProperty<Brush>(name);
		}
		/// <summary>ペンプロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>変換済みプロパティ値</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Pen GetPen(string name) {
			return getProperty<Pen>(name);
		}
		/// <summary>整数値プロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public int[] GetIntArray( string ids ) {
			// The string form splits ids with ResourceLoaderLib.SplitIDToArray and passes the
			// resulting names to the array overload; the results keep the order of the names.
			return GetIntArray( ResourceLoaderLib.SplitIDToArray( ids ) );
		}
		/// <summary>整数値プロパティ配列を取得</summary>
		/// <param name="name">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public int[] GetIntArray(string[] name) {
			// Example: names {"a", "b"} with a = 1 and b = 2 give {1, 2}. If "b" is missing, a
			// ResourceException is thrown and no partial array is returned.
			return getProps<int>(name);
		}
		/// <summary>文字列プロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public string[] GetStringArray( string ids ) {
			return GetStringArray( ResourceLoaderLib.SplitIDToArray( ids ) );
		}
		/// <summary>文字列プロパティ配列を取得</summary>
		/// <param name="name">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public string[] GetStringArray(string[] name) {
			return getProps<string>(name);
		}
		/// <summary>座標プロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Point[] GetPointArray( string ids ) {
			return GetPointArray( ResourceLoaderLib.SplitIDToArray( ids ) );
		}
		/// <summary>座標プロパティ配列を取得</summary>
		/// <param name="name">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Point[] GetPointArray(string[] name) {
			return getProps<Point>(name);
		}
		/// <summary>サイズプロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Size[] GetSizeArray( string ids ) {
			return GetSizeArray( ResourceLoaderLib.SplitIDToArray( ids ) );
		}
		/// <summary>サイズプロパティ配列を取得</summary>
		/// <param name="name">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Size[] GetSizeArray(string[] name) {
			return getProps<Size>(name);
		}
		/// <summary>マージンプロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Padding[] GetMarginArray( string ids ) {
			return GetMarginArray( ResourceLoaderLib.SplitIDToArray( ids ) );
		}
		/// <summary>マージンプロパティ配列を取得</summary>
		/// <param name="name">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Padding[] GetMarginArray(string[] name) {
			return getProps<Padding>(name);
		}
		/// <summary>矩形プロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Rectangle[] GetRectArray( string ids ) {
			return GetRectArray( ResourceLoaderLib.SplitIDToArray( ids ) );
		}
		/// <summary>矩形プロパティ配列を取得</summary>
		/// <param name="name">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Rectangle[] GetRectArray(string[] name) {
			return getProps<Rectangle>(name);
		}
		/// <summary>色プロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Color[] GetColorArray( string ids ) {
			return GetColorArray( ResourceLoaderLib.SplitIDToArray( ids ) );
		}
		/// <summary>色プロパティ配列を取得</summary>
		/// <param name="name">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Color[] GetColorArray(string[] name) {
			return getProps<Color>(name);
		}
		/// <summary>フォントプロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public PSFont[] GetFontArray( string ids ) {
			return GetFontArray( ResourceLoaderLib.SplitIDToArray( ids ) );
		}
		/// <summary>フォントプロパティ配列を取得</summary>
		/// <param name="name">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public PSFont[] GetFontArray(string[] name) {
			return getProps<PSFont>(name);
		}
		/// <summary>フォントプロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		public PSFont[] GetFontArray( string ids, Font defValue ) {
			return GetFontArray( ResourceLoaderLib.SplitIDToArray( ids ), defValue );
		}
		/// <summary>フォントプロパティ配列を取得</summary>
		/// <param name="name">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		public PSFont[] GetFontArray(string[] name, Font defValue ) {
			// The Font default is cast to PSFont once, and every missing name receives that same
			// instance.
			return getProps<PSFont>(name, (PSFont)defValue );
		}
		/// <summary>ブラシプロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Brush[] GetBrushArray( string ids ) {
			return GetBrushArray( ResourceLoaderLib.SplitIDToArray( ids ) );
		}
		/// <summary>ブラシプロパティ配列を取得</summary>
		/// <param name="names">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Brush[] GetBrushArray(params string[] names) {
			// params lets the names be passed as separate arguments as well as an array.
			return getProps<Brush>(names);
		}
		/// <summary>ブラシプロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		public Brush[] GetBrushArray( string ids, Brush defValue ) {
			return GetBrushArray( ResourceLoaderLib.SplitIDToArray( ids ), defValue );
		}
		/// <summary>ブラシプロパティ配列を取得</summary>
		/// <param name="names">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		public Brush[] GetBrushArray(string[] names, Brush defValue ) {
			// Every missing name receives the same defValue instance, not a copy.
			return getProps<Brush>(names, defValue );
		}
		/// <summary>ペンプロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Pen[] GetPenArray( string ids ) {
			return GetPenArray( ResourceLoaderLib.SplitIDToArray( ids ) );
		}
		/// <summary>ペンプロパティ配列を取得</summary>
		/// <param name="names">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		public Pen[] GetPenArray(string[] names) {
			return getProps<Pen>(names);
		}
		/// <summary>ペンプロパティ配列を取得</summary>
		/// <param name="ids">プロパティ名(スペース区切り)</param>
		/// <returns>変換済みプロパティ値配列</returns>
		public Pen[] GetPenArray( string ids, Pen defValue ) {
			return GetPenArray( ResourceLoaderLib.SplitIDToArray( ids ), defValue );
		}
		/// <summary>ペンプロパティ配列を取得</summary>
		/// <param name="names">プロパティ名配列</param>
		/// <returns>変換済みプロパティ値配列</returns>
		public Pen[] GetPenArray(string[] names, Pen defValue ) {
			return getProps<Pen>(names, defValue );
		}
		#endregion
		#region プライベート関数
		public object GetProperty( string name ) {
			// Untyped lookup behind the indexer. It returns the stored object without any cast,
			// walking the parent chain, and throws ResourceException when no instance has the
			// name.
			if( props_ == null || !props_.ContainsKey( name ) ) {
				if( inheritProp_ != null ) {
					return inheritProp_.GetProperty( name );
				}
				throw new ResourceException( "property {0} not founded", name );
			}
			return props_[name].Value;
		}

		private T[] getProps<T>(string[] names) {
			// Capacity is set to the name count; an empty name list gives an empty array.
			List<T> ret = new List<T>(names.Length);
			foreach( string s in names ) {
				ret.Add( getProperty<T>( s ) );
			}
			return ret.ToArray();
		}
		private T[] getProps<T>(string[] names, T defValue ) {
			List<T> ret = new List<T>(names.Length);
			foreach( string s in names ) {
				ret.Add( getProperty<T>( s, defValue ) );
			}
			return ret.ToArray();
		}

		/// <summary>プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <returns>プロパティ</returns>
		/// <exception cref="ResourceException">同名のプロパティが存在しない場合の例外</exception>
		private T getProperty<T>(string name) {
			// The lookup recurses one parent per level, and the last instance in the chain is the
			// one that throws.
			if( props_ == null || !props_.ContainsKey( name ) ) {
				if( inheritProp_ != null ) {
					return inheritProp_.getProperty<T>( name );
				}
				throw new ResourceException( "property {0} not founded", name );
			}
			// Casts the stored object to T; a stored value of another type throws
			// InvalidCastException.
			return (T)props_[name].Value;
		}
		/// <summary>プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="defaultVal">プロパティが存在しない場合のデフォルト値</param>
		/// <returns>プロパティ</returns>
		private T getProperty<T>(string name, T defaultVal) {
			// The default is passed down the chain unchanged and is returned by the last instance
			// when no instance has the name.
			if( props_ == null || !props_.ContainsKey( name ) ) {
				if( inheritProp_ != null ) {
					return inheritProp_.getProperty<T>( name, defaultVal );
				}
				return defaultVal;
			}
			return (T)props_[name].Value;
		}
		/// <summary>プロパティを取得</summary>
		/// <param name="name">プロパティ名</param>
		/// <param name="ret">所得値を格納する場所</param>
		/// <returns>true:存在する false:存在しない</returns>
		private bool getProperty<T>(string name, out T ret) {
			// Try-style variant: it returns false with default(T) in ret when the chain lacks the
			// name, and true with the cast value otherwise.
			if( props_ == null || !props_.ContainsKey( name ) ) {
				if( inheritProp_ != null ) {
					return inheritProp_.getProperty<T>( name, out ret );
				}
				ret = default(T);
				return false;
			}
			ret = (T)props_[name].Value;
			return true;
		}

		#endregion
	}

}
