namespace daldenia.PSResourceLib.Controls
{
  using System;

  /// <summary>
  /// ウィンドウリサイズイベントの引数オブジェクト。
  /// </summary>
  public class WindowResizeEventArgs : EventArgs
  {
    /// <summary>
    /// ウィンドウリサイズコマンド。
    /// </summary>
    public WindowResizeCommands Command;

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    /// <param name="cmd">ウィンドウリサイズコマンド。</param>
    public WindowResizeEventArgs(WindowResizeCommands cmd)
    {
      // Carries the resize command for the event handler.
      Command = cmd;
    }
  }
}
