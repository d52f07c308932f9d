/*
 * Defines a menu that its host control drives. Each mouse or command handler returns a
 * MenuEventResult that tells the host what to do next, and the interface also covers measuring,
 * item detection and painting.
 */
using System.Windows.Forms;
using System.Drawing;
using daldenia.PSResourceLib;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// メニューとして動作するパネルを持つコントロールのメニューにあわせた
	/// コマンド処理
	/// </summary>
	public interface IPSMenu
	{
		Size MeasureItems(Graphics g);
		MenuEventResult OnMouseEnter();
		MenuEventResult OnMouseLeave();
		MenuEventResult OnMouseMove(MouseEventArgs args);
		MenuEventResult OnMouseDown(MouseEventArgs args);
		MenuEventResult OnMouseUp(MouseEventArgs args);
		MenuEventResult OnPSCommand(PSCommands cmd);

		void DetectItem();
		void OnPaint(Graphics g, Rectangle rec);
	}
}
