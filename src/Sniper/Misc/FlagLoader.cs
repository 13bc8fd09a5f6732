/*
 * Loads country flag textures from Resources by numeric id and caches each result in a dictionary
 * created on first use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sniper.Misc
{
    public static class FlagLoader
    {
        private const string _flagFolderPath = "Textures/Flags/";

        private static Dictionary<int, Texture2D> _loadedFlags;

        public static Texture2D GetFlag(int id)
        {
            if (_loadedFlags == null)
            {
                _loadedFlags = new Dictionary<int, Texture2D>();
            }

            if (!_loadedFlags.ContainsKey(id))
            {
                Texture2D flag = Resources.Load(_flagFolderPath + id) as Texture2D;
                _loadedFlags.Add(id, flag);
            }

            // A missing flag is logged once and replaced by a cached blank 4x4 texture, so later
            // calls for that id return it without a warning.
            if (_loadedFlags[id] != null)
            {
                return _loadedFlags[id];
            }

            Debug.LogWarning("Country " + id + " not found.");
            return _loadedFlags[id] = new Texture2D(4, 4);
        }
    }
}
