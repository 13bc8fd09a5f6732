/*
 * Popup with no behaviour beyond what BaseMessageBox provides.
 */
using UnityEngine;

namespace Sniper.Menu
{
	public class LvlUpMessageBox : BaseMessageBox
	{
	}
}
