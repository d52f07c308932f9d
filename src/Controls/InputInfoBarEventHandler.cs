/*
 * Declares the handler signature for events raised with InputInfoBarEventArgs.
 */
namespace daldenia.PSResourceLib.Controls
{
	public delegate void InputInfoBarEventHandler(object sender, InputInfoBarEventArgs args);
}
