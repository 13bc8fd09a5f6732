/*
 * An empty window type; everything it does comes from BaseWindow.
 */
using Sniper.GameModes;
using Sniper.Misc;
using Sniper.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Sniper.Menu
{
	public class LevelUpWindow : BaseWindow
	{

	}
}
