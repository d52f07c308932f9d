namespace daldenia.PSResourceLib.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("daldenia.PSResourceLib.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   現在のスレッドの CurrentUICulture プロパティをすべての
        ///   リソース参照に対してオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Abs75CEh0 に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string ControlTestText {
            get {
                return ResourceManager.GetString("ControlTestText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   中断 に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string Msg_Abort {
            get {
                return ResourceManager.GetString("Msg_Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   取消 に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string Msg_Cancel {
            get {
                return ResourceManager.GetString("Msg_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   起動 に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string Msg_DialogOpen {
            get {
                return ResourceManager.GetString("Msg_DialogOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   無視 に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string Msg_Ignore {
            get {
                return ResourceManager.GetString("Msg_Ignore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力された日付は指定可能な範囲外です に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string Msg_InputDateRangeError {
            get {
                return ResourceManager.GetString("Msg_InputDateRangeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   日付には数字を入力する必要があります に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string Msg_InputDateValidNum {
            get {
                return ResourceManager.GetString("Msg_InputDateValidNum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   いいえ に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string Msg_No {
            get {
                return ResourceManager.GetString("Msg_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   OK に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string Msg_OK {
            get {
                return ResourceManager.GetString("Msg_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   再試行 に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string Msg_Retry {
            get {
                return ResourceManager.GetString("Msg_Retry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   はい に類似した型付きのローカライズされた文字列を検索します。
        /// </summary>
        internal static string Msg_Yes {
            get {
                return ResourceManager.GetString("Msg_Yes", resourceCulture);
            }
        }
    }
}
