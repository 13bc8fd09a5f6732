/*
 * Popup with no behaviour beyond what BaseMessageBox provides.
 */
namespace Sniper.Menu
{
	public class ContextMenuMessageBox : BaseMessageBox
	{
	}
}
