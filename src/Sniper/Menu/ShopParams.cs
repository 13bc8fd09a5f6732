/*
 * Serialized asset data holding a window type and a shop tab.
 */
using UnityEngine;

namespace Sniper.Menu
{
    public class ShopParams : ScriptableObject
    {
        public BaseWindow.WindowType windowType;
        public ShopWindow.ShopTab shopType;
    }
}
